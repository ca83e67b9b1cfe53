/*
 * Defines the contributor rights as the operator rights plus further entry keys; its vault rights
 * are the operator's, which are ReaderRole's static list.
 */
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security.RoleModels
{
    public class ContributorRole : CustomRole
    {
        /// <summary>
        /// Returns ReaderRole's static list itself, so a change made through it reaches every role
        /// that reuses that list.
        /// </summary>
        public static new List<SecurityRightDefinition> VaultRights => OperatorRole.VaultRights;

        public static new List<SecurityRightDefinition> EntryRights
        {
            get
            {
                List<SecurityRightDefinition> list = new List<SecurityRightDefinition>
                {
                    SecurityRightDefinition.AddRightKey,
                    SecurityRightDefinition.EditRightKey,
                    SecurityRightDefinition.DeleteRightKey,
                    SecurityRightDefinition.ViewPasswordRightKey,
                    SecurityRightDefinition.ViewPasswordHistoryKey,
                    SecurityRightDefinition.ManageAttachmentsRightKey,
                    SecurityRightDefinition.ManageHandbookRightKey,
                    SecurityRightDefinition.ViewLogsRightKey,
                    SecurityRightDefinition.ViewHistoryRightKey
                };

                // Nine own keys plus OperatorRole's six (UsePassword and the five reader keys)
                // give fifteen distinct entry rights, in a new list on each get.
                list.AddRange(OperatorRole.EntryRights);
                return list;
            }
        }

        public new static CustomRole ToHubSecurityRights()
        {
            return CustomRole.ToHubSecurityRights(VaultRights, EntryRights);
        }
    }
}
