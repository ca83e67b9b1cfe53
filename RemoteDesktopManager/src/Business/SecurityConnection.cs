/*
 * Holds a connection's security overrides: offline and check-out modes, password complexity,
 * time-based usage windows, view roles and per-right permissions. Permissions live in a private
 * list that callers only see as array copies. SetInheritableSecuritySettings passes a
 * SecurityUsage to SetRoles, which either writes the view fields or hands it to SetPermission, and
 * SetPermission replaces the entry for that right. The clone methods copy the permission list
 * entry by entry. GetInheritableSecurityString serializes a sorted subset to JSON, so the same
 * settings in a different order give the same text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Daldevel.Cryptography;
using Daldevel.Utils;

using Newtonsoft.Json;

using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    [Serializable]
    public partial class SecurityConnection : BaseConnection
    {
        /// <summary>
        /// Dispose sets this to null, so the object must not be used again after Dispose.
        /// </summary>
        private List<ConnectionPermission> permissions = new List<ConnectionPermission>();

        [XmlIgnore]
        public bool PermissionsSpecified { get { return this.ShouldSerializePermissions(); } set { } }

        [XmlIgnore]
        public bool ViewRolesSpecified { get { return this.ShouldSerializeViewRoles(); } set { } }

        [DefaultValue(AllowOffline.Default)]
        public AllowOffline AllowOffline { get; set; }

        [DefaultValue(CheckOutCommentMode.Default)]
        public CheckOutCommentMode CheckOutCommentMode { get; set; }

        [DefaultValue(CheckOutMode.Default)]
        public CheckOutMode CheckOutMode { get; set; }

        [DefaultValue(CredentialInheritedMode.Default)]
        public CredentialInheritedMode ComplexityInheritedMode { get; set; }

        /// <summary>
        /// True only when every tested override is at its default, no complexity id is set, usage
        /// is any day and any time, and there are no permissions. Fields not tested here, such as
        /// ViewRoles, the custom minimum counts, the start and end times and the validation
        /// override, do not affect the result.
        /// </summary>
        public bool IsEmpty
        {
            get 
            {
                if (AllowOffline != AllowOffline.Default)
                    return false;

                if (CheckOutMode != CheckOutMode.Default)
                    return false;

                if (CheckOutCommentMode != CheckOutCommentMode.Default)
                    return false;

                if (RoleOverride != SecurityRoleOverride.Default)
                    return false;

                if (ViewOverride != SecurityRoleOverride.Default)
                    return false;

                if (PasswordComplexityUsageOverride != PasswordComplexityUsage.Default)
                    return false;

                if (!String.IsNullOrEmpty(PasswordComplexityId))
                    return false;
                
                if (TimeBasedUsageDays != TimeBasedConnectionUsageDays.AnyDay)
                    return false;

                if (TimeBasedUsageHours != TimeBasedConnectionUsageHours.AnyTime)
                    return false;
                if (PasswordPwnedUsage != PasswordPwnedUsage.Default)
                    return false;

                // The Permissions getter builds an array from the list, so this is true exactly
                // when the list has no entries.
                return ArrayUtils.IsNullOrEmpty(Permissions); 
            }
        }

        [DefaultValue(0)]
        public int PasswordComplexityCustomMinimumLength { get; set; }

        [DefaultValue(0)]
        public int PasswordComplexityCustomMinimumLowerCase { get; set; }

        [DefaultValue(0)]
        public int PasswordComplexityCustomMinimumNumeric { get; set; }

        [DefaultValue(0)]
        public int PasswordComplexityCustomMinimumSymbol { get; set; }

        [DefaultValue(0)]
        public int PasswordComplexityCustomMinimumUpperCase { get; set; }

        [DefaultValue("")]
        public string PasswordComplexityId { get; set; }

        [DefaultValue(CredentialInheritedMode.Default)]
        public CredentialInheritedMode PasswordComplexityUsageInheritedMode { get; set; }

        [DefaultValue(PasswordComplexityUsage.Default)]
        public PasswordComplexityUsage PasswordComplexityUsageOverride { get; set; }

        [DefaultValue(PasswordComplexityValidation.Default)]
        public PasswordComplexityValidation PasswordComplexityValidationOverride { get; set; }

        [DefaultValue(PasswordPwnedUsage.Default)]
        public PasswordPwnedUsage PasswordPwnedUsage { get; set; }

        public ConnectionPermission[] Permissions
        {
            // Each call returns a new array, so changing the array leaves the list unchanged,
            // though its elements are the same objects.
            get { return this.permissions.ToArray(); }
            set
            {
                // Clearing first means a null or empty value leaves no permissions. Entries are
                // added as given, including any null ones.
                this.permissions.Clear();

                if (ArrayUtils.IsNullOrEmpty(value))
                    return;

                this.permissions.AddRange(value);
            }
        }

        [DefaultValue(SecurityRoleOverride.Default)]
        public SecurityRoleOverride RoleOverride { get; set; }

        [DefaultValue(0)]
        public int SelectedDayOfWeek { get; set; }

        [DefaultValue(TimeBasedConnectionUsageDays.AnyDay)]
        public TimeBasedConnectionUsageDays TimeBasedUsageDays { get; set; }

        [DefaultValue("")]
        public string TimeBasedUsageEndTime { get; set; }

        [DefaultValue(TimeBasedConnectionUsageHours.AnyTime)]
        public TimeBasedConnectionUsageHours TimeBasedUsageHours { get; set; }

        [DefaultValue("")]
        public string TimeBasedUsageStartTime { get; set; }

        [DefaultValue(SecurityRoleOverride.Default)]
        public SecurityRoleOverride ViewOverride { get; set; }

        public string[] ViewRoles { get; set; }

        /// <summary>
        /// These values match the DefaultValue attributes, so elements omitted in XML read back as
        /// defaults. ViewRoles starts as an empty array, not null.
        /// </summary>
        public SecurityConnection()
        {
            PasswordComplexityUsageOverride = PasswordComplexityUsage.Default;
            PasswordComplexityValidationOverride = PasswordComplexityValidation.Default;

            this.ViewRoles = ArrayUtils.Empty;

            this.PasswordComplexityId = string.Empty;
            this.CheckOutMode = CheckOutMode.Default;
            this.CheckOutCommentMode = CheckOutCommentMode.Default;
            this.AllowOffline = AllowOffline.Default;

            this.TimeBasedUsageStartTime = string.Empty;
            this.TimeBasedUsageEndTime = string.Empty;
            this.TimeBasedUsageDays = TimeBasedConnectionUsageDays.AnyDay;
            this.TimeBasedUsageHours = TimeBasedConnectionUsageHours.AnyTime;
        }

        protected internal override void Dispose()
        {
            // The base class is disposed first, then the permission list is emptied and dropped.
            base.Dispose();

            this.permissions.Clear();
            this.permissions = null;
        }

        public SecurityConnection CloneSecurityConnection()
        {
            var connection = this.MemberwiseClone() as SecurityConnection;

            // MemberwiseClone would leave both objects sharing one list, so the copy gets a new
            // list of cloned permissions. The ViewRoles array is still shared.
            if (connection != null)
                connection.permissions = CloneConnectionPermissions();

            return connection;
        }

        /// <summary>
        /// The copy that a shared summary carries; FillEmptyValues then completes it.
        /// </summary>
        public SecurityConnection Export()
        {
            return CloneSecurityConnection();
        }

        /// <summary>
        /// Gives every text and list that is null its empty value, so a reader of the summary meets none.
        /// </summary>
        public void FillEmptyValues()
        {
            // The ??= assignments replace only nulls; values already set are kept.
            ViewRoles ??= ArrayUtils.Empty;
            PasswordComplexityId ??= string.Empty;
            TimeBasedUsageStartTime ??= string.Empty;
            TimeBasedUsageEndTime ??= string.Empty;
            // This walks the private list directly, so it runs no Permissions getter copy.
            foreach (var permission in permissions)
            {
                permission.Roles ??= ArrayUtils.Empty;
            }
        }

        private List<ConnectionPermission> CloneConnectionPermissions()
        {
            var result = new List<ConnectionPermission>();

            foreach (var permission in this.permissions)
            {
                // Null entries are dropped, so the clone can hold fewer permissions than the
                // original.
                if (permission == null)
                    continue;

                result.Add(permission.Clone());
            }

            return result;
        }

        public SecurityUsage GetSecurityUsage(SecurityRoleRight right)
        {
            var usage = new SecurityUsage(right);

            // The View right is read from the separate view fields, not from the permission list.
            if (right == SecurityRoleRight.View)
            {
                usage.Override = this.ViewOverride;
                usage.Roles = this.ViewRoles;
            }
            else
            {
                // The first permission with a matching right wins. If none matches, the usage
                // keeps what its constructor gave.
                foreach (var permission in this.Permissions)
                {
                    if (permission.Right == right)
                    {
                        usage.Override = permission.Override;
                        usage.Roles = permission.Roles;
                        break;
                    }
                }
            }

            return usage;
        }

        public string GetInheritableSecurityString()
        {
            // Create sorts the role lists and the permissions, so two connections holding the same
            // settings in different orders serialize to the same string.
            var connection = InheritedSecurityConnection.Create(this);
            return JsonConvert.SerializeObject(connection);
        }

        public void SetInheritableSecuritySettings(SecurityUsage right)
        {
            if (right == null)
                return;

            // A Custom override with no roles is changed to Default on the caller's own object
            // before storing, so an empty custom list is never kept.
            if (right.Override == SecurityRoleOverride.Custom)
            {
                if (right.Roles.IsEmpty())
                    right.Override = SecurityRoleOverride.Default;
            }
            

            SetRoles(right);
        }

        private void SetRoles(SecurityUsage right)
        {
            if (right == null)
                return;

            // View settings are kept only while RoleOverride is Custom; otherwise the view fields
            // fall back to Default and an empty list. Other rights reach SetPermission whatever
            // RoleOverride is.
            if (right.Right == SecurityRoleRight.View)
            {
                if (this.RoleOverride == SecurityRoleOverride.Custom)
                {
                    this.ViewOverride = right.Override;
                    this.ViewRoles = right.Roles;
                }
                else
                {
                    this.ViewOverride = SecurityRoleOverride.Default;
                    this.ViewRoles = ArrayUtils.Empty;
                }

                return;
            }

            this.SetPermission(right);
        }

        /// <summary>
        /// Resets the custom minimums to 0, the id to empty and both overrides to Default. The
        /// inherited modes are left unchanged.
        /// </summary>
        public void SetPasswordComplexityDefaultValues()
        {
            this.PasswordComplexityCustomMinimumLength = 0;
            this.PasswordComplexityCustomMinimumLowerCase = 0;
            this.PasswordComplexityCustomMinimumNumeric = 0;
            this.PasswordComplexityCustomMinimumSymbol = 0;
            this.PasswordComplexityCustomMinimumUpperCase = 0;
            this.PasswordComplexityId = string.Empty;

            this.PasswordComplexityUsageOverride = PasswordComplexityUsage.Default;
            this.PasswordComplexityValidationOverride = PasswordComplexityValidation.Default;
        }

        private void SetPermission(SecurityUsage right)
        {
            if (right == null)
                return;

            // Removing the old entry first keeps at most one entry per right from this path. When
            // the new permission is empty, the right ends up with no entry, which clears it.
            this.RemovePermission(right.Right);

            var permission = right.GetConnectionPermission();
            if (permission.IsEmpty)
                return;

            this.permissions.Add(permission);
        }

        /// <summary>
        /// Only the first entry with this right is removed, and the loop stops there.
        /// </summary>
        private void RemovePermission(SecurityRoleRight right)
        {
            for (var i = 0; i < this.permissions.Count; i++)
            {
                if (this.permissions[i].Right == right)
                {
                    this.permissions.RemoveAt(i);
                    return;
                }
            }
        }

        public bool ShouldSerializePermissions()
        {
            // Permissions are written only when RoleOverride is Custom and at least one exists.
            if (this.RoleOverride != SecurityRoleOverride.Custom)
            {
                return false;
            }

            return !(this.Permissions == null || this.Permissions.Length == 0);
        }

        /// <summary>
        /// View roles are written only when RoleOverride and ViewOverride are both Custom and the
        /// list is non-empty.
        /// </summary>
        public bool ShouldSerializeViewRoles()
        {
            if (this.RoleOverride != SecurityRoleOverride.Custom)
            {
                return false;
            }

            if (this.ViewOverride == SecurityRoleOverride.Custom)
            {
                return !ArrayUtils.IsNullOrEmpty(ViewRoles);
            }

            return false;
        }

        public TimeBasedUsageSettings GetTimeBasedUsage()
        {
            // Copies the time fields into a new settings object. The strings are shared, but they
            // cannot be changed.
            return new TimeBasedUsageSettings
            {
                TimeBasedUsageDays = this.TimeBasedUsageDays,
                TimeBasedUsageEndTime = this.TimeBasedUsageEndTime,
                TimeBasedUsageHours = this.TimeBasedUsageHours,
                TimeBasedUsageStartTime = this.TimeBasedUsageStartTime,
                SelectedDayOfWeek = this.SelectedDayOfWeek,
            };
        }

        /// <summary>
        /// The private constructor means that, in code, only Create builds instances. It carries
        /// just the fields that GetInheritableSecurityString serializes.
        /// </summary>
        public sealed class InheritedSecurityConnection
        {
            private InheritedSecurityConnection()
            {
            }

            public ConnectionPermission[] Permissions { get; set; }

            [DefaultValue(SecurityRoleOverride.Default)]
            public SecurityRoleOverride RoleOverride { get; set; }

            [DefaultValue(SecurityRoleOverride.Default)]
            public SecurityRoleOverride ViewOverride { get; set; }

            public string[] ViewRoles { get; set; }

            internal static InheritedSecurityConnection Create(SecurityConnection con)
            {
                // ViewRoles must not be null here, because OrderBy throws ArgumentNullException on
                // a null source. OrderBy returns a sorted copy and leaves the connection's array
                // as it is.
                var connection = new InheritedSecurityConnection
                {
                    Permissions = ClonePermissions(con.Permissions),
                    RoleOverride = con.RoleOverride,
                    ViewOverride = con.ViewOverride,
                    ViewRoles = con.ViewRoles.OrderBy(r => r).ToArray()
                };

                return connection;
            }

            private static ConnectionPermission[] ClonePermissions(ConnectionPermission[] source)
            {
                // Unlike CloneConnectionPermissions, this does not skip null entries; a null in
                // source would throw when Clone is called on it.
                var permissions = new ConnectionPermission[source.Length];

                for (var i = 0; i < source.Length; i++)
                {
                    permissions[i] = source[i].Clone();
                    // Sorts the clone's role array in place, so role order never changes the JSON.
                    Array.Sort(permissions[i].Roles);
                }

                // Permissions are ordered by Override, then Right (enum values compare by their
                // underlying numbers), then RoleValues ignoring case. For example, with equal
                // Override and Right, "admins" sorts before "Users".
                Array.Sort(permissions, new Comparison<ConnectionPermission>((x, y) => {

                    var result = x.Override.CompareTo(y.Override);
                    if (result != 0)
                        return result;

                    result = x.Right.CompareTo(y.Right);
                    if (result != 0)
                        return result;

                    return string.Compare(x.RoleValues, y.RoleValues, StringComparison.OrdinalIgnoreCase);
                }));

                return permissions;
            }
        }
    }
}
