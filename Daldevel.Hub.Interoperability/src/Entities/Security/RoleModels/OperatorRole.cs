/*
 * Defines the operator rights as the reader rights plus UsePassword on entries; vault rights are
 * ReaderRole's static list unchanged.
 */
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security.RoleModels
{
    public class OperatorRole : CustomRole
    {
        public static new List<SecurityRightDefinition> VaultRights => ReaderRole.VaultRights;

        public static new List<SecurityRightDefinition> EntryRights
        {
            get
            {
                List<SecurityRightDefinition> list = new List<SecurityRightDefinition>
                {
                    SecurityRightDefinition.UsePasswordRightKey,
                };

                // UsePassword plus the five reader entry keys give six, in a new list on each get.
                list.AddRange(ReaderRole.EntryRights);
                return list;
            }
        }

        public new static CustomRole ToHubSecurityRights()
        {
            return CustomRole.ToHubSecurityRights(VaultRights, EntryRights);
        }
    }
}
