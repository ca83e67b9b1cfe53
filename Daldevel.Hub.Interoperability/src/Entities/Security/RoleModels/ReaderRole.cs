/*
 * Defines the base read-level rights that OperatorRole, ContributorRole and ManagerRole build on.
 */
using System.Collections.Generic;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security.RoleModels
{
    public class ReaderRole : CustomRole
    {
        /// <summary>
        /// Unlike the other roles these are static fields, created once and shared; OperatorRole
        /// and ContributorRole return this same vault list.
        /// </summary>
        public static List<SecurityRightDefinition> VaultRights = new List<SecurityRightDefinition>
        {
            SecurityRightDefinition.ViewRightKey,
            SecurityRightDefinition.ViewSecurityRightKey,
            SecurityRightDefinition.EditSecurityRightKey
        };

        public static List<SecurityRightDefinition> EntryRights = new List<SecurityRightDefinition>
        {
            SecurityRightDefinition.ViewRightKey,
            SecurityRightDefinition.ViewSecurityRightKey,
            SecurityRightDefinition.EditSecurityRightKey,
            SecurityRightDefinition.ViewHandbookRightKey,
            SecurityRightDefinition.ViewAttachmentsRightKey
        };

        public new static CustomRole ToHubSecurityRights()
        {
            // The returned CustomRole holds these static lists themselves, so editing its rights
            // edits ReaderRole's for every caller.
            return CustomRole.ToHubSecurityRights(VaultRights, EntryRights);
        }
    }
}
