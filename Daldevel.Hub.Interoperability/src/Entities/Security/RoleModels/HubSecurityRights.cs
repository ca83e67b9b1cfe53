/*
 * Pairs a list of vault-level rights with a list of entry-level rights, the same shape CustomRole
 * holds.
 */
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security.RoleModels
{
    public class HubSecurityRights
    {
        public List<SecurityRightDefinition> VaultRights { get; set; }
        public List<SecurityRightDefinition> EntryRights { get; set; }
    }
}
