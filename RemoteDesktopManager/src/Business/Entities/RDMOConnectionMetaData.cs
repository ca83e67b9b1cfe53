using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Meta data for RDMOConnectionInfo
    /// </summary>    
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOConnectionMetaData
    {
        #region To clone
        /// <summary>
        /// These fields are shallow-copied by MemberwiseClone, so a clone shares this list and any
        /// group value unless Clone replaces them.
        /// </summary>
        private string groupMain;
        private List<DataSourcePermission> permissions;
        private SecurityConnection security;
        #endregion

        /// <summary>
        /// Every string starts empty instead of null, which matches the empty-string DefaultValue
        /// attributes so untouched fields are left out of the XML.
        /// </summary>
        public RDMOConnectionMetaData()
        {
            // Created up front because ShouldSerializeBrowserExtensionMetaData reads Enabled on it
            // without a null check.
            BrowserExtensionMetaData = new BrowserExtensionMetaData { };
            ConnectionSubType = string.Empty;
            ConnectionMasterSubType = string.Empty;
            Description = string.Empty;
            Name = string.Empty;
            Group = string.Empty;
            // Undefined here is also what makes IsEmpty report true for a freshly built instance.
            ConnectionType = ConnectionType.Undefined;
            ImageName = string.Empty;
            Url = string.Empty;
            Host = string.Empty;
            Status = string.Empty;
            StatusMessage = string.Empty;
            Keywords = string.Empty;
        }

        /// <summary>
        /// Setting this to null makes ShouldSerializeBrowserExtensionMetaData throw during
        /// serialization.
        /// </summary>
        public BrowserExtensionMetaData BrowserExtensionMetaData { get; set; }

        /// <summary>
        /// Gets or sets the connection master sub type.
        /// </summary>
        /// <value>
        /// The connection master sub type.
        /// </value>
        [DefaultValue("")]
        public string ConnectionMasterSubType { get; set; }

        /// <summary>
        /// Gets or sets the type of the connection sub.
        /// </summary>
        /// <value>
        /// The type of the connection sub.
        /// </value>
        [DefaultValue("")]
        public string ConnectionSubType { get; set; }

        /// <summary>
        /// Gets or sets the type of the connection.
        /// </summary>
        /// <value>
        /// The type of the connection.
        /// </value>
        [DefaultValue(ConnectionType.Undefined)]
        public ConnectionType ConnectionType { get; set; }

        /// <summary>
        /// Gets or sets the data source permission for the current connection
        /// </summary>
        /// <value>
        /// The data source permission.
        /// </value>
        public DataSourcePermission[] DataSourcePermissions
        {
            // Always returns a new array, so changing the returned elements' slots does not change
            // the stored list.
            get
            {
                // No list yet reads as an empty array rather than null, so callers never have to
                // null-check.
                if (permissions == null)
                    return new DataSourcePermission[0];

                // A copy of the list, so callers cannot add or remove stored permissions through
                // it.
                return permissions.ToArray();
            }
            set
            {
                // The list is created lazily, and only when a non-empty value arrives, so
                // assigning null or empty to a fresh instance allocates nothing.
                if (permissions == null)
                {
                    if (ArrayUtils.IsNullOrEmpty(value))
                        return;
                    permissions = new List<DataSourcePermission>();
                }

                // Assignment replaces the contents rather than appending, so setting the same
                // array twice does not duplicate entries.
                permissions.Clear();

                // A null or empty value leaves an existing list cleared, which then makes
                // ShouldSerializeDataSourcePermissions return false.
                if (ArrayUtils.IsNullOrEmpty(value))
                    return;
                permissions.AddRange(value);
            }
        }


        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        [DefaultValue("")]
        public string Description { get; set; }

        /// <summary>
        /// Null means no expiration; ShouldSerializeExpiration then omits the element.
        /// </summary>
        public DateTime? Expiration { get; set; }

        /// <summary>
        /// Gets or sets the group.
        /// </summary>
        /// <value>
        /// The group.
        /// </value>
        [DefaultValue("")]
        public string Group { get; set; }

        /// <summary>
        /// Gets or sets the group main.
        /// </summary>
        /// <value>
        /// The group main.
        /// </value>
        [XmlIgnore]
        public string GroupMain
        {
            // Falls back to Group until a main group has been stored, and never returns null; for
            // example groupMain null and Group "A;B" gives "A;B".
            get { return StringUtils.NullToEmpty(groupMain ?? Group); }
            set
            {
                // Write-once: once a non-empty value is held, later assignments are ignored until
                // ResetGroupMain clears it.
                if (string.IsNullOrEmpty(groupMain))
                    groupMain = value;
            }
        }

        /// <summary>
        /// Gets the groups.
        /// </summary>
        /// <value>
        /// The groups.
        /// </value>
        public string[] Groups
        {
            get
            {
                // Group holds several groups separated by semicolons; "A;B" yields two entries,
                // and an empty Group yields an empty array rather than one empty entry.
                return string.IsNullOrEmpty(Group) ? ArrayUtils.Empty : Group.Split(';');
            }
        }

        /// <summary>
        /// Gets or sets the host.
        /// </summary>
        /// <value>
        /// The host.
        /// </value>
        [DefaultValue("")]
        public string Host { get; set; }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>
        /// The image.
        /// </value>
        [DefaultValue(null)]
        public byte[] Image { get; set; }

        /// <summary>
        /// Gets or sets the name of the image.
        /// </summary>
        /// <value>
        /// The name of the image.
        /// </value>
        [DefaultValue("")]
        public string ImageName { get; set; }

        /// <summary>
        /// Determines whether this instance is empty.
        /// </summary>
        /// <returns>True if is empty, otherwise, false.</returns>
        public bool IsEmpty
        {
            // Only the connection type decides emptiness; a named entry with an Undefined type
            // still counts as empty.
            get { return ConnectionType == ConnectionType.Undefined; }
        }

        /// <summary>
        /// Gets or sets the keywords.
        /// </summary>
        /// <value>
        /// The keywords.
        /// </value>
        [DefaultValue("")]
        public string Keywords { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [DefaultValue("")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the security.
        /// </summary>
        /// <value>
        /// The security.
        /// </value>
        public SecurityConnection Security
        {
            // Never returns null: a missing value is replaced by a new instance, so reading this
            // property also fills the field.
            get 
            {
                if (security == null)
                    security = new SecurityConnection();
                return security;
            }
            set
            {
                // Null is accepted and stored; the next read creates a new instance.
                security = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [shared template].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [shared template]; otherwise, <c>false</c>.
        /// </value>
        [DefaultValue(false)]
        public bool SharedTemplate { get; set; }

        /// <summary>
        /// Gets or sets the sort priority.
        /// </summary>
        /// <value>
        /// The sort priority.
        /// </value>
        [DefaultValue(0)]
        public int SortPriority { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [DefaultValue("")]
        public string Status { get; set; }

        /// <summary>
        /// Gets or sets the status message.
        /// </summary>
        /// <value>
        /// The status message.
        /// </value>
        [DefaultValue("")]
        public string StatusMessage { get; set; }

        /// <summary>
        /// Gets or sets the URL.
        /// </summary>
        /// <value>
        /// The URL.
        /// </value>
        [DefaultValue("")]
        public string Url { get; set; }

        /// <summary>
        /// Class type is MemberwiseClone
        /// </summary>
        public RDMOConnectionMetaData Clone()
        {
            // The as-cast guards the result type; a null result is passed straight back to the
            // caller.
            var clone = MemberwiseClone() as RDMOConnectionMetaData;
            if (clone == null)
                return null;
            // Security and the permissions list are replaced with their own copies so the clone
            // does not share them; browser extension data stays shared with the original.
            clone.Security = Security.Clone();
            if (permissions != null)
                clone.permissions = new List<DataSourcePermission>(permissions);
            return clone;
        }

        /// <summary>
        /// Resets the group main.
        /// </summary>
        public void ResetGroupMain()
        {
            // Clearing to null lets the GroupMain setter accept a new value and makes the getter
            // fall back to Group again.
            groupMain = null;
        }

        /// <summary>
        /// Determines whether [should serialize browser extension meta data].
        /// </summary>
        /// <returns><c>true</c> if [should serialize browser extension meta data]; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeBrowserExtensionMetaData()
        {
            // Throws if BrowserExtensionMetaData was set to null, since Enabled is read directly.
            return BrowserExtensionMetaData.Enabled;
        }

        /// <summary>
        /// Determines whether [should serialize data source permissions].
        /// </summary>
        /// <returns><c>true</c> if [should serialize data source permissions]; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeDataSourcePermissions()
        {
            // Checks the field and not the property, because the property getter allocates an
            // empty array on every call.
            if (permissions == null)
                return false;
            return permissions.Count > 0;
        }

        /// <summary>
        /// Determines whether [should serialize expiration].
        /// </summary>
        /// <returns><c>true</c> if [should serialize expiration]; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeExpiration()
        {
            return Expiration.HasValue;
        }

        /// <summary>
        /// Determines whether [should serialize security].
        /// </summary>
        /// <returns><c>true</c> if [should serialize security]; otherwise, <c>false</c>.</returns>
        public bool ShouldSerializeSecurity()
        {
            // Checks the field first so that deciding whether to serialize does not create a
            // Security instance through the lazy getter.
            return security != null && false == Security.IsEmpty;
        }

        /// <summary>
        /// To connection meta data entity
        /// </summary>
        /// <returns></returns>
        public ConnectionMetaDataEntity ToConnectionMetaDataEntity()
        {
#pragma warning disable 612
            return new ConnectionMetaDataEntity
            {
                Name = Name,
                ConnectionMasterSubType = ConnectionMasterSubType,
#pragma warning restore
                ConnectionSubType = ConnectionSubType,
                ConnectionType = ConnectionType,
                Description = Description,
                Group = Group,
                GroupMain = GroupMain,
                Image = Image,
                ImageName = ImageName,
                Url = Url,
                SharedTemplate = SharedTemplate,
                SortPriority = SortPriority,
                Host = Host,
                Security = Security.Clone(),
                BrowserExtensionMetaData = BrowserExtensionMetaData,
                DataSourcePermissions = DataSourcePermissions,
                Status = Status,
                StatusMessage = StatusMessage,
                Keywords = Keywords,
                Expiration = Expiration,
            };
        }
    }
}
