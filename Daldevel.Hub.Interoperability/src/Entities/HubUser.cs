using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Security.RoleModels;
using Newtonsoft.Json;

namespace Daldevel.Hub.Interoperability.Entities
{
    /// <summary>
    /// Data structure for an user present in Hub. 
    /// </summary>
    public class HubUser
    {
        /// <summary>
        /// Creates a new HubUser instance.
        /// </summary>
        public HubUser(AssetUserID assetUserId)
        {
            // This constructor only copies ID and DisplayName. IsAdministrator stays false and
            // Roles stays null.
            ID = assetUserId.ID;
            DisplayName = assetUserId.DisplayName;
        }

        /// <summary>
        /// Creates a new HubUser instance from an AssetUser.
        /// </summary>
        public HubUser(AssetUser assetUser)
        {
            ID = assetUser.ID;
            DisplayName = assetUser.DisplayName;
            IsAdministrator = assetUser.IsAdministrator;
            // Roles shares the AssetUser's array reference instead of copying it. RoleCount is
            // never set from it and stays 0.
            Roles = assetUser.Roles;
        }

        /// <summary>
        /// The user's display name in Hub.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The user id.
        /// </summary>
        public System.Guid ID { get; set; }

        /// <summary>
        /// Whether or not the user is an administrator on the Hub instance.
        /// </summary>
        public bool IsAdministrator { get; set; }

        /// <summary>
        /// The count of roles for this user.
        /// </summary>
        public int RoleCount { get; set; }

        /// <summary>
        /// An array of roles the user has access to.
        /// </summary>
        public AssetRoleID[] Roles { get; set; }

        /// <summary>
        /// The custom security rights of this user.
        /// </summary>
        [JsonIgnore]
        public CustomRole SecurityRights { get; set; }

        /// <summary>
        /// Converts this class to an AssetUserID instance.
        /// </summary>
        /// <returns>The converted class instance.</returns>
        public AssetUserID ToAssetUserId()
        {
            // Only ID and DisplayName survive this conversion. Administrator status and roles are
            // dropped.
            return new AssetUserID { DisplayName = DisplayName, ID = ID };
        }
    }
}
