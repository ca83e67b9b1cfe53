/*
 * Describes a role-based permission on a connection: an override mode, a right and a list of role
 * names. JSON carries Roles as an array, while XML carries the same list as the "||"-joined
 * RoleValues string, which is filled only when Override is Custom.
 */
using Daldevel.Utils;
using System;
using System.Security;
using System.ComponentModel;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    [SecurityCritical]
    public class ConnectionPermission
    {
        public bool IsEmpty
        {
            get
            {
                // Right is not considered here; only no roles together with a Default override
                // counts as empty.
                return (ArrayUtils.IsNullOrEmpty(this.Roles)) && this.Override == SecurityRoleOverride.Default;
            }
        }

        [DefaultValue((SecurityRoleOverride.Default))]
        public SecurityRoleOverride Override { get; set; }

        [DefaultValue((SecurityRoleRight.View))]
        public SecurityRoleRight Right { get; set; }

        [XmlIgnore]
        public string[] Roles { get; set; }

        [JsonIgnore]        
        [DefaultValue("")]
        public string RoleValues
        {
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    Roles = null;
                    return;
                }
                // RemoveEmptyEntries drops gaps, so "Admin||||Users" gives two roles. Null or
                // empty input sets Roles to null, not to an empty array.
                Roles = value.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            }
            get
            {
                if (this.Override != SecurityRoleOverride.Custom || this.Roles == null)
                    return string.Empty;

                return StringUtils.Concat(Roles.OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToArray(), "||");
            }
        }

        public ConnectionPermission()
        {
            Roles = ArrayUtils.Empty;
        }

        public ConnectionPermission Clone()
        {
            // Shallow copy, so the clone shares the original's Roles array instance.
            var clone = this.MemberwiseClone() as ConnectionPermission;

            return clone;
        }
    }
}
