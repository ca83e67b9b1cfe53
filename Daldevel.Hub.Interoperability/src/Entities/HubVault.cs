using System;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities
{
    /// <summary>
    /// Data structure for a Hub Vault.
    /// The information is limited to some important fields, although many are missing like its Hub Local Path.
    /// </summary>
    public class HubVault
    {
        /// <summary>
        /// Creates an empty HubVault instance.
        /// </summary>
        public HubVault() { }

        /// <summary>
        /// Creates a new HubVault instance from an AssetRepository.
        /// </summary>
        /// <param name="assetRepository">An AssetRepository which contains a Vault.</param>
        public HubVault(AssetRepository assetRepository)
        {
            // A null source leaves every property at its default value, with an empty Guid ID and
            // null strings and arrays.
            if (assetRepository == null) return;

            ID = assetRepository.ID;
            Name = assetRepository.Name;
            Type = assetRepository.RepositoryTypeID;
            Description = assetRepository.Description;
            VaultSecurityRightKeys = assetRepository.SecurityRightKeys;
        }

        /// <summary>
        /// Creates a new HubVault instance from an AssetRepositorySummary.
        /// </summary>
        /// <param name="assetRepositorySummary">An AssetRepositorySummary which contains a Vault data.</param>
        public HubVault(AssetRepositorySummary assetRepositorySummary)
        {
            // A null source leaves every property at its default value, with an empty Guid ID and
            // null strings and arrays.
            if (assetRepositorySummary == null) return;

            ID = assetRepositorySummary.ID;
            Name = assetRepositorySummary.Name;
            Type = assetRepositorySummary.RepositoryTypeID;
            Description = assetRepositorySummary.Description;
            VaultSecurityRightKeys = assetRepositorySummary.SecurityRightKeys;
        }

        /// <summary>
        /// The description of the Vault.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// The ID of the Vault.
        /// </summary>
        public Guid ID { get; set; }

        /// <summary>
        /// The name of the Vault.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// An array of the security rights keys of the Vault object.
        /// </summary>
        public string[] VaultSecurityRightKeys { get; set; }

        /// <summary>
        /// An array of the security rights keys of the Folder objects in the Vault.
        /// </summary>
        public string[] FolderSecurityRightKeys { get; set; }

        /// <summary>
        /// The Type of the Vault.
        /// </summary>
        public AssetRepositoryType Type { get; set; }
        
        /// <summary>
        /// Converts this class to an AssetRepository instance.
        /// </summary>
        /// <returns>The converted class instance.</returns>
        public AssetRepository ToAssetRepository()
        {
            // FolderSecurityRightKeys is not carried over here. Only the vault-level keys reach
            // the repository.
            return new AssetRepository
            {
                ID = ID,
                Name = Name,
                Description = Description,
                RepositoryTypeID = Type,
                SecurityRightKeys = VaultSecurityRightKeys
            };
        }

        /// <summary>
        /// Converts this HubVault instance to an AssetRepository with current values.
        /// </summary>
        /// <param name="assetRepositoryToUpdate">An AssetRepository that we need to update for the HubVault's values.</param>
        /// <returns>The AssetRepository with updated values.</returns>
        public AssetRepository ToAssetRepository(AssetRepository assetRepositoryToUpdate)
        {
            // The passed repository is changed in place and returned, so the caller's object is
            // altered. ID is left untouched so the target keeps its identity.
            assetRepositoryToUpdate.Name = Name;
            assetRepositoryToUpdate.Description = Description;
            assetRepositoryToUpdate.SecurityRightKeys = VaultSecurityRightKeys;
            assetRepositoryToUpdate.RepositoryTypeID = Type;
            return assetRepositoryToUpdate;
        }

        /// <summary>
        /// Converts this class to an AssetFolder instance.
        /// </summary>
        /// <returns>The converted class instance.</returns>
        public AssetFolder ToAssetFolder()
        {
            // The vault's ID and text fields are reused for the folder, together with the
            // folder-level right keys instead of the vault-level ones.
            return new AssetFolder
            {
                ID = ID,
                Name = Name,
                Description = Description,
                SecurityRightKeys = FolderSecurityRightKeys
            };
        }
    }
}
