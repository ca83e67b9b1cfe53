/*
 * Defines the manager rights as the contributor rights plus extra vault and entry keys, returning
 * new lists on each get.
 */
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security.RoleModels
{
    public class ManagerRole : CustomRole
    {
        public static new List<SecurityRightDefinition> VaultRights
        {
            get
            {
                List<SecurityRightDefinition> list = new List<SecurityRightDefinition>
                {
                    SecurityRightDefinition.EditRightKey,
                    SecurityRightDefinition.DeleteRightKey,
                    SecurityRightDefinition.ViewLogsRightKey,
                    SecurityRightDefinition.ViewHistoryRightKey
                };
                
                // Four own keys plus the three reader vault keys give seven, the same set
                // VaultSecurityOverride seeds.
                list.AddRange(ContributorRole.VaultRights);

                return list;
            }
        }


        public static new List<SecurityRightDefinition> EntryRights
        {
            get
            {
                List<SecurityRightDefinition> list = new List<SecurityRightDefinition>
                {
                    SecurityRightDefinition.ClearPasswordHistoryKey
                };

                // ClearPasswordHistory plus ContributorRole's fifteen give sixteen, matching every
                // right EntrySecurityOverride seeds.
                list.AddRange(ContributorRole.EntryRights);
                return list;
            }
        }

        public new static CustomRole ToHubSecurityRights()
        {
            // Because both getters rebuild their lists, each call returns a CustomRole with lists
            // of its own.
            return CustomRole.ToHubSecurityRights(VaultRights, EntryRights);
        }
    }
}
