/*
 * Holds a vault-right list and an entry-right list; the security override classes read them from
 * HubUser.SecurityRights to decide which permissions a user joins.
 */
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security.RoleModels
{
    public class CustomRole
    {
        public List<SecurityRightDefinition> VaultRights { get; set; }
        public List<SecurityRightDefinition> EntryRights { get; set; }

        /// <summary>
        /// The lists are stored as given, not copied.
        /// </summary>
        protected static CustomRole ToHubSecurityRights(List<SecurityRightDefinition> VaultRightsRole,
            List<SecurityRightDefinition> EntryRightsRole)
        {
            return new CustomRole()
            {
                VaultRights = VaultRightsRole,
                EntryRights = EntryRightsRole,
            };
        }
    }
}
