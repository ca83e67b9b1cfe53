/*
 * Models the security of one entry as a Permission per right, each listing the users who hold it.
 * The base constructor loads any permissions the server returned; when there are none, sixteen
 * empty entry permissions are seeded here. UpdateSecurityRights then rebuilds each user's
 * membership from the EntryRights of their SecurityRights, and HubSecurity turns the result back
 * into server form.
 */
using System.Collections.Generic;
using System.Linq;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security
{
    public class EntrySecurityOverride : HubSecurity
    {
        /// <summary>
        /// The full set of entry-level rights, used only to seed permissions when the server sent
        /// none; being static, one list is shared by all instances.
        /// </summary>
        private static List<SecurityRightDefinition> EntrySecurityRightDefinitions { get; set; } = new List<SecurityRightDefinition>
        {
            SecurityRightDefinition.ViewRightKey,
            SecurityRightDefinition.AddRightKey,
            SecurityRightDefinition.EditRightKey,
            SecurityRightDefinition.DeleteRightKey,
            SecurityRightDefinition.UsePasswordRightKey,
            SecurityRightDefinition.ViewPasswordRightKey,
            SecurityRightDefinition.ViewPasswordHistoryKey,
            SecurityRightDefinition.ClearPasswordHistoryKey,
            SecurityRightDefinition.ViewSecurityRightKey,
            SecurityRightDefinition.EditSecurityRightKey,
            SecurityRightDefinition.ViewAttachmentsRightKey,
            SecurityRightDefinition.ManageAttachmentsRightKey,
            SecurityRightDefinition.ViewHandbookRightKey,
            SecurityRightDefinition.ManageHandbookRightKey,
            SecurityRightDefinition.ViewLogsRightKey,
            SecurityRightDefinition.ViewHistoryRightKey
        };

        public EntrySecurityOverride(AssetPermission[] assetPermissions, string[] securityRights, SecurityRoleOverride securityOverride) : base(assetPermissions, securityRights)
        {
            SecurityOverride = securityOverride;

            // Seeding happens only when the array is empty, so a partial server list is kept as it
            // is and not filled in with the missing rights.
            if (assetPermissions.Length > 0) return;

            foreach (SecurityRightDefinition securityRightDefinition in EntrySecurityRightDefinitions)
            {
                Permissions.Add(new Permission(securityRightDefinition));
            }
        }
        public override void UpdateSecurityRights(HubUser user)
        {
            foreach (Permission permission in Permissions)
            {
                // Removal matches by ID, so the wrapped copy that Permission made of a server
                // user is removed too.
                permission.Users.RemoveAll(x => x.ID == user.ID);
                // SecurityRights must be set before this call, and a user whose EntryRights lack
                // this key is left removed. ContributorRole's entry list holds fifteen of the
                // sixteen seeded keys, missing only ClearPasswordHistory, so only that permission
                // would not receive such a user.
                if (user.SecurityRights.EntryRights.Contains(permission.SecurityRightKey))
                {
                    permission.Users.Add(user);
                }
            }
        }

        public override void UpdateSecurityRights(List<HubUser> users)
        {
            foreach (Permission permission in Permissions)
            {
                // Each permission is checked against every user in turn; if the list holds the
                // same ID twice, the later entry replaces the earlier one.
                foreach (HubUser user in users)
                {
                    permission.Users.RemoveAll(x => x.ID == user.ID);
                    if (user.SecurityRights.EntryRights.Contains(permission.SecurityRightKey))
                    {
                        permission.Users.Add(user);
                    }
                }
            }
        }
    }
}
