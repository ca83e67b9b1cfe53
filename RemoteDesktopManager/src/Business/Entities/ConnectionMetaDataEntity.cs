using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// The summary of an entry that a data source stores beside the entry's own data, so that lists and
    /// searches need not read the whole entry.
    /// </summary>
    [Serializable]
    public class ConnectionMetaDataEntity
    {
        public BrowserExtensionMetaData BrowserExtensionMetaData { get; set; }
        public string ConnectionMasterSubType { get; set; }
        public string ConnectionSubType { get; set; }
        public ConnectionType ConnectionType { get; set; }
        public DataSourcePermission[] DataSourcePermissions { get; set; }
        public string Description { get; set; }
        public DateTime? Expiration { get; set; }
        public string Group { get; set; }
        public string GroupMain { get; set; }
        public string Host { get; set; }
        public byte[] Image { get; set; }
        public string ImageName { get; set; }
        public string Keywords { get; set; }
        public string Name { get; set; }
        public SecurityConnection Security { get; set; }
        public bool SharedTemplate { get; set; }
        public int SortPriority { get; set; }
        public string Status { get; set; }
        public string StatusMessage { get; set; }
        public string Url { get; set; }

        /// <summary>
        /// The folders of Group, outermost first.
        /// </summary>
        [XmlIgnore]
        public string[] Groups => string.IsNullOrEmpty(Group) ? [] : Group.Split('\\', StringSplitOptions.RemoveEmptyEntries);

        [XmlIgnore]
        public bool IsEmpty => string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Group) && string.IsNullOrEmpty(Host);

        public ConnectionMetaDataEntity Clone()
        {
            return (ConnectionMetaDataEntity)MemberwiseClone();
        }

        public void ResetGroupMain()
        {
            GroupMain = string.Empty;
        }
    }
}
