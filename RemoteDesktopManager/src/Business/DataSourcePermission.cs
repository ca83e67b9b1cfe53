/*
 * Describes a role-based permission on a data source: an override mode, a data-source right, two
 * extra stored settings and a list of role names. JSON carries Roles as an array. XML carries the
 * list only as the "||"-joined RoleValues string, which stays empty unless Override is Custom and
 * Roles is set.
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
    public class DataSourcePermission
    {
        public bool IsEmpty
        {
            get
            {
                // Right and the two DataSourcePermission members take no part here; only no roles
                // together with a Default override counts as empty.
                return (ArrayUtils.IsNullOrEmpty(this.Roles)) && this.Override == SecurityRoleOverride.Default;
            }
        }
        [DefaultValue((SecurityRoleOverride.Default))]
        public SecurityRoleOverride Override { get; set; }

        [DefaultValue((SecurityRoleDataSourceRight.User))]
        public SecurityRoleDataSourceRight Right { get; set; }

        [DefaultValue(false)]
        public bool DataSourcePermissionDefaultValue { get; set; }

        [DefaultValue((SecurityRoleOverride.Default))]
        public SecurityRoleOverride DataSourcePermissionValue { get; set; }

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
                Roles = value.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
            }
            get
            {
                if (this.Override != SecurityRoleOverride.Custom || Roles == null)
                    return string.Empty;

                // Roles are sorted ignoring case before joining, so {"users","Admin"} is written
                // with Admin first, and the output stays the same whatever order the roles were
                // added in.
                return StringUtils.Concat(Roles.OrderBy(x => x, StringComparer.OrdinalIgnoreCase).ToArray(), "||");
            }
        }

        public DataSourcePermission()
        {
            Roles = ArrayUtils.Empty;
        }

        public DataSourcePermission Clone()
        {
            var clone = this.MemberwiseClone() as DataSourcePermission;

            return clone;
        }
    }
}
