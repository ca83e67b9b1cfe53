/*
 * Holds a user record with access flags that default to enabled, group and role lists, and
 * permission settings kept as XML. CustomSecurity holds the XML text, and CustomSecurityValue
 * parses it lazily into a cached object, granting five permissions on that object for
 * administrators. Setting either property drops the cache, and UpdateCustomSecurity writes the
 * cached object back to text. The ShouldSerialize methods pick which of the two forms is written,
 * driven by SerializeCustomSecurityValue, and skip empty arrays. GetMetaData copies the profile,
 * permissions and access flags into a UserMetaData.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using Daldevel.RemoteDesktopManager.Business.Info;
using Daldevel.Utils;
using Type = System.Type;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class UserInfoEntity : ICloneable
    {
        /// <summary>
        /// Static, so one value is shared by every instance.
        /// </summary>
        public static string ColumnIncludedName;

        /// <summary>
        /// Access flags and IsEnabled start true, so a new user can use every product until a flag
        /// is cleared; strings start empty and the ID is a fresh GUID.
        /// </summary>
        public UserInfoEntity()
        {
            ConnectionOverrides = string.Empty;
            ConnectionOverridesCacheID = string.Empty;
            Email = string.Empty;
            FullName = string.Empty;
            ID = Guid.NewGuid();
            SecurityKey = string.Empty;

            HasAccessLauncher = true;
            HasAccessPVM = true;
            HasAccessRDM = true;
            HasAccessWeb = true;
            HasAccessWebLogin = true;

            IsEnabled = true;
            LoginEmail = string.Empty;
            Name = string.Empty;
            Repositories = string.Empty;
            UPN = string.Empty;
        }

        /// <summary>
        /// Stored as a raw number; ServerUserType reads a null here as SqlServer.
        /// </summary>
        public int? AuthenticationType { get; set; }

        [DefaultValue(false)]
        public bool CanAdd { get; set; }

        [DefaultValue(false)]
        public bool CanDelete { get; set; }

        [DefaultValue(false)]
        public bool CanEdit { get; set; }

        [DefaultValue("")]
        public string ConnectionOverrides
        {
            get;
            set;
        }

        [DefaultValue("")]
        public string ConnectionOverridesCacheID
        {
            get;
            set;
        }

        public DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public string Email { get; set; }

        [DefaultValue("")]
        public string FullName { get; set; }

        // When set to false, the access to Launcher will be disabled.
        [DefaultValue(true)]
        public bool HasAccessLauncher { get; set; }

        // When set to false, the access to PVM will be disabled.
        [DefaultValue(true)]
        public bool HasAccessPVM { get; set; }

        // When set to false, the access to RDM will be disabled.
        [DefaultValue(true)]
        public bool HasAccessRDM
        {
            get;
            set;
        }

        // When set to false, the access to Web will be disabled.
        [DefaultValue(true)]
        public bool HasAccessWeb { get; set; }

        // When set to false, the access to web login will be disabled.
        [DefaultValue(true)]
        public bool HasAccessWebLogin { get; set; }

        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsAdministrator { get; set; }

        [DefaultValue(true)]
        public bool IsEnabled { get; set; }

        [DefaultValue(false)]
        public bool IsOwner { get; set; }

        [DefaultValue(false)]
        public bool IsTemplate { get; set; }

        [DefaultValue("")]
        public string LoginEmail { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }

        // If not set default is Identity V1
        [DefaultValue(0)]
        public int PasswordFormat { get; set; }

        [DefaultValue("")]
        public string Repositories { get; set; }

        [DefaultValue(false)]
        public bool ResetTwoFactor { get; set; }

        [DefaultValue("")]
        public string SecurityKey { get; set; }

        [DefaultValue("")]
        public string UPN { get; set; }

        [DefaultValue(false)]
        public bool UserMustChangePasswordAtNextLogon { get; set; }

        #region CustomSecurity

        private string customSecurity;

        public string CustomSecurity
        {
            get
            {
                return customSecurity;
            }

            // Replacing the XML drops the parsed cache, so the next CustomSecurityValue read
            // parses the new text.
            set
            {
                customSecurity = value;
                customSecurityValue = null;
            }
        }

        private CustomSecurity customSecurityValue; 
 
        [Obfuscation(Exclude = true, Feature = "try_serialize:public")]
        public CustomSecurity CustomSecurityValue
        {
            get
            {
                // Parsed only when no cached object exists. For administrators, AllowDragAndDrop,
                // CanExport, CanImport, CanViewDetails and CanViewInformations are forced true on
                // the cached object, but the CustomSecurity text is not changed until
                // UpdateCustomSecurity runs.
                if (customSecurityValue == null)
                {
                    customSecurityValue = XmlUtils.FromXml<CustomSecurity>(CustomSecurity, true);

                    if (IsAdministrator)
                    {
                        customSecurityValue.AllowDragAndDrop = true;
                        customSecurityValue.CanExport = true;
                        customSecurityValue.CanImport = true;
                        customSecurityValue.CanViewDetails = true;
                        customSecurityValue.CanViewInformations = true;
                    }
                }

                return customSecurityValue;
            }

            // Stores the value as XML text and clears the cache, so the next read parses that text
            // again and reapplies the administrator overrides; null clears the text.
            set 
            {
                customSecurityValue = null;
                customSecurity = value == null ? null : value.ToXml();
            }
        }

        #endregion
        
        private Guid[] groupInfos;
        private Guid[] roleGroupInfos;
        private string[] roles;

        public Guid[] GroupInfos
        {
            // Null and empty arrays both come back as a new empty array, so callers never get
            // null; that empty array is not stored, so each such read returns a different
            // instance.
            get
            {
                if (ArrayUtils.IsNullOrEmpty(groupInfos))
                {
                    return new Guid[0];
                }

                return groupInfos;
            }

            set
            {
                groupInfos = value;
            }
        }

        [DefaultValue(false)]
        public bool IsChangePasswordAllowed { get; set; }

        [DefaultValue(false)]
        public bool IsGroupLoaded { get; set; }

        [DefaultValue(false)]
        public bool IsRoleLoaded
        {
            get;
            set;
        }

        public Guid[] RoleGroupInfos
        {
            // Same null-to-empty rule as GroupInfos.
            get
            {
                if (ArrayUtils.IsNullOrEmpty(roleGroupInfos))
                {
                    return new Guid[0];
                }

                return roleGroupInfos;
            }

            set
            {
                roleGroupInfos = value;
            }
        }

        public string[] Roles
        {
            // Same null-to-empty rule as GroupInfos, returning an empty string array.
            get
            {
                if (ArrayUtils.IsNullOrEmpty(roles))
                {
                    return new String[0];
                }

                return roles;
            }

            set
            {
                roles = value;
            }
        }

        [DefaultValue(false)]
        public bool SerializeCustomSecurityValue { get; set; }

        [XmlIgnore]
        public ServerUserType ServerUserType
        {
            // Reads a null AuthenticationType as SqlServer; setting stores the enum's numeric
            // value.
            get => AuthenticationType.HasValue ? (ServerUserType)AuthenticationType.Value : ServerUserType.SqlServer;
            set => AuthenticationType = (int)value;
        }

        [XmlIgnore]
        public ServerUserType UserType
        {
            // Alias of ServerUserType, sharing the same AuthenticationType storage.
            get => ServerUserType;
            set => ServerUserType = value;
        }

        #region ICloneable Members

        /// <summary>
        /// MemberwiseClone is shallow: the clone shares the group, role-group and role arrays and
        /// the cached CustomSecurity object with the original, so changing their contents in one
        /// shows in the other.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        #endregion

        /// <summary>
        /// Overridable; the UserType text is always User, and the arrays come through the getters,
        /// so they are never null.
        /// </summary>
        public virtual UserMetaData GetMetaData()
        {
            return new UserMetaData
            {
                Name = Name, 
                FullName = FullName, 
                Email = Email, 
                IsAdministrator = IsAdministrator, 
                CanAdd = CanAdd, 
                CanDelete = CanDelete, 
                CanEdit = CanEdit, 
                CustomSecurity = CustomSecurity, 
                IsTemplate = IsTemplate, 
                IsEnabled = IsEnabled, 
                ServerUserType = UserType, 
                GroupInfos = GroupInfos, 
                SecurityKey = SecurityKey, 
                Roles = Roles,
                UserType = "User",
                HasAccessRDM = HasAccessRDM,
                HasAccessPVM = HasAccessPVM, 
                HasAccessWeb = HasAccessWeb,
                HasAccessWebLogin = HasAccessWebLogin,
                HasAccessLauncher = HasAccessLauncher
            };
        }
        

        #region ShouldSerialize

        /// <summary>
        /// With SerializeCustomSecurityValue false the XML string is serialized, and with true the
        /// parsed object is, so exactly one of the two appears.
        /// </summary>
        public bool ShouldSerializeCustomSecurity()
        {
            return !SerializeCustomSecurityValue;
        }

        public bool ShouldSerializeCustomSecurityValue()
        {
            return SerializeCustomSecurityValue;
        }

        public bool ShouldSerializeGroupInfos()
        {
            // The getters never return null, so these checks amount to skipping empty arrays.
            return !ArrayUtils.IsNullOrEmpty(GroupInfos);
        }

        public bool ShouldSerializeRoleGroupInfos()
        {
            return !ArrayUtils.IsNullOrEmpty(RoleGroupInfos);
        }

        public bool ShouldSerializeRoles()
        {
            return !ArrayUtils.IsNullOrEmpty(Roles);
        }

        #endregion

        public override string ToString()
        {
            // Lists and debug views show the user by Name.
            return this.Name;
        }

        public void UpdateCustomSecurity()
        {
            // Reading CustomSecurityValue here parses the text first if needed, so the
            // administrator overrides end up in the stored XML.
            customSecurity = CustomSecurityValue == null ? null : CustomSecurityValue.ToXml();
        }

        private bool IsIncluded(Guid groupID)
        {
            // Returns false for Guid.Empty; otherwise checks whether the ID appears in GroupInfos,
            // using a linear search.
            if ((groupID == Guid.Empty) || (GroupInfos == null))
                return false;

            return (Array.IndexOf(GroupInfos, groupID) > -1);
        }
    }
}
