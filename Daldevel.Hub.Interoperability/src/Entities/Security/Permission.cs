/*
 * Holds one security right with the users and roles granted it, built either empty for seeding or
 * from a server AssetPermission.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Daldevel.Hub.Interoperability.Common;
using Daldevel.Hub.Interoperability.Entities.Security.Definitions;

namespace Daldevel.Hub.Interoperability.Entities.Security
{
    public class Permission
    {
        public List<HubUser> Users { get; set; } = new List<HubUser>();

        public SecurityRightDefinition SecurityRightKey { get; set; }

        /// <summary>
        /// Null for seeded permissions; from a server permission it is the same array the
        /// AssetPermission held, passed back as is by HubSecurity.
        /// </summary>
        public AssetRoleID[] Roles;

        [DefaultValue(SecurityRoleOverride.InheritFromParent)]
        public SecurityRoleOverride SecurityOverride;

        public Permission(SecurityRightDefinition securityRightDefinition)
        {
            SecurityRightKey = securityRightDefinition;
        }

        /// <summary>
        /// The users are wrapped as new HubUser objects, so later removals match them by ID, not
        /// by reference.
        /// </summary>
        public Permission(AssetPermission assetPermission)
        {
            // The string key is resolved to a definition; the server permission's own override
            // value is not copied.
            SecurityRightKey = SecurityRightDefinition.GetSecurityRightDefinition(assetPermission.SecurityRightKey);

            foreach (AssetUserID user in assetPermission.Users)
            {
                Users.Add(new HubUser(user));
            }

            Roles = assetPermission.Roles;
        }
    }
}
