/*
 * Base for vault and entry security: holds the per-right permissions and the right keys of the
 * secured object, both built from server data in the constructor. Subclasses seed default
 * permissions and keep user membership in step with role rights. The two To methods turn this
 * state back into server objects, writing each kept permission as an override.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security
{
    public abstract class HubSecurity
    {
        public List<Permission> Permissions { get; set; } = new List<Permission>();

        public List<SecurityRightDefinition> SecurityRightKeys { get; set; }

        /// <summary>
        /// DefaultValue only describes a default to serializers and designers; the field is not
        /// assigned here, and VaultSecurityOverride leaves it unassigned too.
        /// </summary>
        [DefaultValue(SecurityRoleOverride.InheritFromParent)]
        public SecurityRoleOverride SecurityOverride;

        protected HubSecurity(AssetPermission[] assetPermissions, string[] securityRights)
        {
            if (assetPermissions.Length > 0)
            {
                foreach (AssetPermission assetPermission in assetPermissions)
                {
                    Permissions.Add(new Permission(assetPermission));
                }
            }

            // Each string key is resolved to a definition; the list is created even for an empty
            // array, so it is never null once construction succeeds.
            SecurityRightKeys = new List<SecurityRightDefinition>();
            foreach (string securityRight in securityRights)
            {
                SecurityRightKeys.Add(SecurityRightDefinition.GetSecurityRightDefinition(securityRight));
            }
        }

        public AssetRepositorySecurity ToAssetRepositorySecurity()
        {
            AssetPermission[] permissions = ToAssetPermissions(Permissions);
            string[] securityRightKeys = SecurityRightKeys.Select(securityRightKey => securityRightKey.ToString()).ToArray();

            return new AssetRepositorySecurity(permissions) { SecurityRightKeys = securityRightKeys };
        }

        public AssetElementSecurity ToAssetElementSecurity()
        {
            AssetPermission[] permissions = ToAssetPermissions(Permissions);
            string[] securityRightKeys = SecurityRightKeys.Select(securityRightKey => securityRightKey.ToString()).ToArray();

            // Unlike the repository form, element security is always flagged Override, whatever
            // this object's SecurityOverride holds.
            return new AssetElementSecurity(permissions) { SecurityRightKeys = securityRightKeys, SecurityOverride = SecurityRoleOverride.Override };
        }

        private AssetPermission[] ToAssetPermissions(List<Permission> permissions)
        {
            // Permissions without users are dropped, so a right granted only through Roles is not
            // sent, and users are reduced to ID and display name. Seven seeded vault permissions
            // with one reader-level user would give three AssetPermissions.
            return Permissions
                .Where(p => p.Users.Count > 0)
                .Select(permission => new AssetPermission
                {
                    SecurityRightKey = permission.SecurityRightKey.ToString(),
                    Roles = permission.Roles,
                    SecurityOverride = SecurityRoleOverride.Override,
                    Users = permission.Users.Select(user => user.ToAssetUserId()).ToArray()
                })
                .ToArray();
        }

        public abstract void UpdateSecurityRights(HubUser user);
        public abstract void UpdateSecurityRights(List<HubUser> users);
    }
}
