/*
 * Holds a connection record as a mutable property bag that other code fills and reads. The
 * constructor sets every string property to empty text and draws a new Guid for ID, so freshly
 * built entities get distinct IDs and no string starts null. The DefaultValue attributes match
 * those starting values, so serializers that honour them, such as XmlSerializer, can leave
 * unchanged members out.
 */
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class ConnectionEntity
    {
        /// <summary>
        /// Members not set here keep language defaults: the counts start at 0, the flags at false,
        /// the nullable members at null, and CreationDate and Version at DateTime.MinValue.
        /// </summary>
        public ConnectionEntity()
        {
            ConnectionMasterSubType = string.Empty;
            ConnectionSubType = string.Empty;
            Data = string.Empty;
            Description = string.Empty;
            GroupName = string.Empty;
            Groups = string.Empty;
            ID = Guid.NewGuid();
            Keywords = string.Empty;
            MetaData = string.Empty;
            ModifiedLoggedUserName = string.Empty;
            ModifiedUsername = string.Empty;
            Name = string.Empty;
            Status = string.Empty;
            StatusMessage = string.Empty;
            UnsafePassword = string.Empty;
            UrlLink = string.Empty;
        }

        [DefaultValue(0)]
        public int AttachmentCount { get; set; }

        [DefaultValue(0)]
        public int AttachmentPrivateCount { get; set; }

        [DefaultValue("")]
        public string ConnectionMasterSubType { get;  set; }

        [DefaultValue("")]
        public string ConnectionSubType { get; set; }

        /// <summary>
        /// Nullable, so a connection with no type set can be told apart from one whose type is 0.
        /// </summary>
        public Int32? ConnectionType { get; set; }

        public DateTime CreationDate { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        public DateTime? Expiration { get; set; }

        [DefaultValue("")]
        public string GroupName { get; set; }

        [DefaultValue("")]
        public string Groups { get; set; }

        [DefaultValue(0)]
        public int HandbookCount { get; set; }

        public Guid ID { get; set; }

        public byte[] Image { get; set; }

        [DefaultValue(0)]
        public int InventoryReportCount { get; set; }

        [DefaultValue(false)]
        public bool IsSubConnection { get; set; }

        [DefaultValue(false)]
        public bool IsTemplate { get; set; }

        [DefaultValue("")]
        public string Keywords { get; set; }

        [DefaultValue("")]
        public string MetaData { get; set; }

        public DateTime? ModifiedDate { get; set; }

        [DefaultValue("")]
        public string ModifiedLoggedUserName { get; set; }

        [DefaultValue("")]
        public string ModifiedUsername { get; set; }

        [DefaultValue("")]
        public string Name { get; set; }
        /// <summary>
        /// Unlike RepositoryID and SecurityGroup, PermissionCacheID is not nullable, so an unset
        /// value reads as Guid.Empty rather than null.
        /// </summary>
        public Guid PermissionCacheID { get; set; }
        public int? RecordingCount { get; set; }
        public Guid? RepositoryID { get; set; }
        public Guid? SecurityGroup { get; set; }

        [DefaultValue(0)]
        public int SortPriority { get; set; }

        [DefaultValue("")]
        public string Status { get; set; }

        [DefaultValue("")]
        public string StatusMessage { get; set; }

        [DefaultValue(0)]
        public int TodoOpenCount { get; set; }

        [DefaultValue("")]
        public string UnsafePassword { get; set; }

        [DefaultValue("")]
        public string UrlLink { get; set; }

        /// <summary>
        /// Version is a DateTime rather than a number, and the constructor leaves it unset.
        /// </summary>
        public DateTime Version { get; set; }
    }
}
