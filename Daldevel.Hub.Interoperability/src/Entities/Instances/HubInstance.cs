using System;
using System.Linq;
using System.Reflection;
using Daldevel.Hub.Interoperability.Api;
using Daldevel.Hub.Interoperability.Attributes;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Authentication;
using Daldevel.Hub.Interoperability.Entities.Entries;

namespace Daldevel.Hub.Interoperability.Entities.Instances
{
    /// <summary>
    /// A connection to one Hub. The version-specific subclasses sign in and encrypt; this base reads and
    /// writes vaults and entries through the REST APIs, encrypting on the way out and decrypting on the way in.
    /// </summary>
    public abstract class HubInstance
    {
        protected readonly AssetServerInformation serverInformation;
        // Its token ID and session key are what RestoreConnection takes back.
        protected internal RestClient restClient;
        protected InteroperabilityApi interoperabilityComponent;
        protected HubUser currentUser;

        protected HubInstance(AssetServerInformation serverInformation)
        {
            this.serverInformation = serverInformation;
        }

        public abstract void Connect(string baseAddress, string masterkey, LucidContext lucidContext);

        public abstract void Restore(string baseAddress, string tokenId, byte[] sessionKey, LucidContext lucidContext);

        public abstract byte[] DecryptFile(byte[] fileToDecrypt);

        public abstract string DecryptPassword(string password);

        public abstract byte[] EncryptFile(byte[] fileToEncrypt);

        public abstract string EncryptPassword(string password);

        protected abstract void DecryptAssetPropertySensitiveData(AssetEntry entry);

        protected abstract void EncryptAssetPropertySensitiveData(AssetEntry entry);

        #region Entries

        /// <summary>
        /// Reads an entry as the typed entry its definition key names; sensitive values come only when
        /// getPassword is true.
        /// </summary>
        public HubRequestResult<HubEntry> GetEntry(Guid entryID, bool getPassword)
        {
            var result = this.interoperabilityComponent.Entry.Get(entryID, new GetEntryQueryArguments { IgnoreSensitiveProperties = !getPassword });
            if (result.Result != SaveResult.Success)
            {
                return ToRequestResult<HubEntry>(result, null);
            }

            this.DecryptAssetPropertySensitiveData(result.Data);

            var entryType = typeof(HubEntry).Assembly.GetTypes()
                .FirstOrDefault(t => t.GetCustomAttribute<EntryDefinitionKeyAttribute>()?.EntryDefinitionKey == result.Data.EntryDefinitionKey);
            if (entryType == null)
            {
                return new HubRequestResult<HubEntry> { Result = SaveResult.InvalidData, Message = "Unsupported entry type " + result.Data.EntryDefinitionKey };
            }

            var hubEntry = (HubEntry)Activator.CreateInstance(entryType, result.Data);
            hubEntry.Decrypt(this);

            return ToRequestResult(result, hubEntry);
        }

        /// <summary>
        /// Adds the entry to the folder named by its VaultID, and its documentation as the entry's handbook page.
        /// </summary>
        public HubRequestResult<HubEntry> AddEntry(HubEntry hubEntry, string documentation)
        {
            var assetEntry = this.ToEncryptedAsset(hubEntry, hubEntry.ToAsset);

            var result = this.interoperabilityComponent.Folder.CreateEntry(hubEntry.VaultID ?? Guid.Empty, assetEntry, new CreateEntryQueryArguments { IgnoreWarnings = true });
            if (result.Result == SaveResult.Success)
            {
                hubEntry.ID = result.Data.ID;
                this.UpdateDocumentation(hubEntry, documentation);
            }

            return ToRequestResult(result, hubEntry);
        }

        /// <summary>
        /// Writes the entry's values over the given asset entry and saves it.
        /// </summary>
        public HubRequestResult<HubEntry> UpdateEntry(HubEntry hubEntry, AssetEntry assetEntry, string documentation, bool ignoreWarnings)
        {
            var assetEntryUpdated = this.ToEncryptedAsset(hubEntry, () => hubEntry.ToAsset(assetEntry));

            var result = this.interoperabilityComponent.Entry.Update(assetEntryUpdated, new UpdateEntryQueryArguments { IgnoreWarnings = ignoreWarnings });
            if (result.Result == SaveResult.Success)
            {
                this.UpdateDocumentation(hubEntry, documentation);
            }

            return ToRequestResult(result, hubEntry);
        }

        /// <summary>
        /// Downloads a document entry's file and decrypts it.
        /// </summary>
        public HubRequestResult<DocumentEntry> GetDocument(Guid documentEntryID)
        {
            var result = this.interoperabilityComponent.Entry.DownloadDocument(documentEntryID);
            if (result.Result != SaveResult.Success)
            {
                return ToRequestResult<DocumentEntry>(result, null);
            }

            var documentEntry = new DocumentEntry(result.Data, this.serverInformation);
            documentEntry.Decrypt(this);

            return ToRequestResult(result, documentEntry);
        }

        /// <summary>
        /// The entry's secrets are encrypted only for the asset built from it: the caller's entry keeps its
        /// plain values.
        /// </summary>
        private AssetEntry ToEncryptedAsset(HubEntry hubEntry, Func<AssetEntry> toAsset)
        {
            hubEntry.Encrypt(this);
            var assetEntry = toAsset();
            hubEntry.Decrypt(this);

            this.EncryptAssetPropertySensitiveData(assetEntry);
            return assetEntry;
        }

        private void UpdateDocumentation(HubEntry hubEntry, string documentation)
        {
            if (string.IsNullOrEmpty(documentation))
            {
                return;
            }

            this.interoperabilityComponent.HandbookPage.Update(new AssetHandbookPage
            {
                ID = hubEntry.ID,
                Title = hubEntry.Name,
                Content = documentation,
                Format = AssetHandbookPageFormat.Markdown
            });
        }

        #endregion

        #region Vaults

        public HubRequestResult<HubVault[]> GetVaults()
        {
            var result = this.interoperabilityComponent.Repositories.Get();
            return ToRequestResult(result, result.Data?.Select(repository => new HubVault(repository)).ToArray());
        }

        public HubRequestResult<HubVault> GetVault(Guid vaultID)
        {
            var result = this.interoperabilityComponent.Repository.Get(vaultID);
            return ToRequestResult(result, result.Data == null ? null : new HubVault(result.Data));
        }

        public HubRequestResult<HubVault> AddVault(HubVault vault)
        {
            var result = this.interoperabilityComponent.Repositories.Create(vault.ToAssetRepository());
            return ToRequestResult(result, result.Data == null ? null : new HubVault(result.Data));
        }

        public HubRequestResult<HubVault> UpdateVault(HubVault hubVault, AssetRepository assetRepository)
        {
            var result = this.interoperabilityComponent.Repository.Update(hubVault.ToAssetRepository(assetRepository));
            return ToRequestResult(result, result.Data == null ? null : new HubVault(result.Data));
        }

        public HubRequestResult<bool> DeleteVault(Guid vaultID)
        {
            var result = this.interoperabilityComponent.Repository.Delete(vaultID);
            return ToRequestResult(result, result.Result == SaveResult.Success);
        }

        #endregion

        private static HubRequestResult<T> ToRequestResult<T>(BaseResultEntity result, T data)
        {
            return new HubRequestResult<T>
            {
                Result = result.Result,
                Success = result.Result == SaveResult.Success,
                Message = result.ErrorMessage ?? string.Empty,
                DetailedMessage = result.DetailedErrorMessage ?? string.Empty,
                Data = data
            };
        }
    }
}
