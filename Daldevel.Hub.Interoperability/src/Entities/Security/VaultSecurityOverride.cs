/*
 * Models the security of a vault as a Permission per vault right. The base constructor loads
 * server permissions; when none exist, seven empty permissions are seeded from the list here.
 * UpdateSecurityRights then sets each user's membership from the VaultRights of their
 * SecurityRights.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security
{
    public class VaultSecurityOverride : HubSecurity
    {
        private static List<SecurityRightDefinition> VaultSecurityRightDefinitions { get; set; } = new List<SecurityRightDefinition>
        {
            SecurityRightDefinition.ViewRightKey,
            SecurityRightDefinition.EditRightKey,
            SecurityRightDefinition.DeleteRightKey,
            SecurityRightDefinition.ViewSecurityRightKey,
            SecurityRightDefinition.EditSecurityRightKey,
            SecurityRightDefinition.ViewHistoryRightKey,
            SecurityRightDefinition.ViewLogsRightKey
        };


        public VaultSecurityOverride(AssetPermission[] assetPermissions, string[] securityRights) : base(assetPermissions, securityRights)
        {
            // Seeding happens only for an empty array, so partial server permissions are not
            // completed with missing rights; this constructor does not set SecurityOverride.
            if (assetPermissions.Length > 0) return;

            foreach (SecurityRightDefinition securityRightDefinition in VaultSecurityRightDefinitions)
            {
                Permissions.Add(new Permission(securityRightDefinition));
            }
        }

        public override void UpdateSecurityRights(HubUser user)
        {
            foreach (Permission permission in Permissions)
            {
                // The user's ID is removed first, so repeated calls add no duplicates and lost
                // rights are taken away. Manager vault rights cover all seven seeded keys; reader
                // rights cover View, ViewSecurity and EditSecurity.
                permission.Users.RemoveAll(x => x.ID == user.ID);
                if (user.SecurityRights.VaultRights.Contains(permission.SecurityRightKey))
                {
                    permission.Users.Add(user);
                }
            }
        }

        public override void UpdateSecurityRights(List<HubUser> users)
        {
            foreach (Permission permission in Permissions)
            {
                foreach (HubUser user in users)
                {
                    permission.Users.RemoveAll(x => x.ID == user.ID);
                    if (user.SecurityRights.VaultRights.Contains(permission.SecurityRightKey))
                    {
                        permission.Users.Add(user);
                    }
                }
            }
        }
    }
}
