/*
 * Carries a lightweight connection record: counts, IDs, an opaque Data string and a metadata
 * object that is created on first use. Group, GroupMain and Groups read through that metadata.
 * MetaDataString converts the metadata to and from XML text. Setting IntelligentCacheAction to
 * Delete clears Data and several metadata fields, so a delete entry stays small. Clone and Copy
 * duplicate the record with its own metadata, and ToConnectionInfoEntity maps the record onto the
 * fuller ConnectionInfoEntity.
 */
using Daldevel.Utils;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// Very light weight version of ConnectionInfo
    /// </summary>
    [Serializable]
    [XmlSerializerAssembly("Core.XmlSerializers")]
    public class RDMOConnectionInfo
    {
        private IntelligentCacheAction intelligentCacheAction;
        /// <summary>
        /// Null until first read through MetaData, which then creates an empty instance.
        /// </summary>
        private RDMOConnectionMetaData metaData;

        public RDMOConnectionInfo()
        {
            // ID starts as Guid.Empty and Data as empty text, so IsValid is false until both are
            // set.
            this.ID = Guid.Empty;
            this.SecurityGroup = Guid.Empty;
            this.Data = String.Empty;
        }

        [DefaultValue(0)]
        public int AttachmentCount { get; set; }

        [DefaultValue(0)]
        public int AttachmentPrivateCount { get; set; }

        [XmlIgnore]
        public ConnectionType ConnectionType { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        /// <summary>
        /// Reading any of these group properties creates an empty metadata object if none was set.
        /// </summary>
        public string Group
        {
            get
            {
                return this.MetaData.Group;
            }
        }

        public string GroupMain
        {
            get
            {
                return this.MetaData.GroupMain;
            }
        }

        public string[] Groups
        {
            get
            {
                return this.MetaData.Groups;
            }
        }

        [DefaultValue(0)]
        public int HandbookCount { get; set; }

        /// <summary>
        /// Gets or sets the ID that can uniquely identify the connection.
        /// </summary>
        /// <value>The ID of the connection</value>
        public Guid ID { get; set; }

        /// <summary>
        /// Flags to apply in the manager when dealing with a intelligent cache (DataStore.Connections)
        /// </summary>
        [DefaultValue(IntelligentCacheAction.AddUpdate)]
        public IntelligentCacheAction IntelligentCacheAction
        {
            get { return this.intelligentCacheAction; }
            set
            {
                this.intelligentCacheAction = value;

                // Only Delete trims the record; setting another action later does not restore the
                // cleared values.
                if (this.intelligentCacheAction == IntelligentCacheAction.Delete)
                    this.TrimData();
            }
        }

        /// <summary>
        /// Gets or sets the meta data.
        /// </summary>
        /// <value>The meta data.</value>
        public RDMOConnectionMetaData MetaData
        {
            get { return this.metaData ?? (this.metaData = new RDMOConnectionMetaData()); }
            set { this.metaData = value; }
        }

        [XmlIgnore]
        public string MetaDataString
        {
            get
            {
                // Empty metadata gives null rather than XML text.
                if (this.MetaData.IsEmpty)
                    return null;

                return this.MetaData.ToXml();
            }
            set
            {
                // Null or empty text replaces the metadata with a fresh object instead of keeping
                // the previous one.
                if (String.IsNullOrEmpty(value))
                {
                    this.MetaData = new RDMOConnectionMetaData();
                    return;
                }

                this.MetaData = value.FromXml<RDMOConnectionMetaData>(false);
            }
        }

        [DefaultValue("")]
        public string RepositoryID { get; set; }

        /// <summary>
        /// Gets or sets the ID of the the security group that determine which user has access to the connection.
        /// </summary>
        /// <value>The ID of the security group.</value>
        public Guid SecurityGroup { get; set; }

        [DefaultValue(0)]
        public int TodoOpenCount { get; set; }

        [XmlIgnore]
        public byte[] Version { get; set; }

        public RDMOConnectionInfo Clone()
        {

            // MemberwiseClone copies fields shallowly, so the clone would otherwise share this
            // instance's metadata object.
            RDMOConnectionInfo info = this.MemberwiseClone() as RDMOConnectionInfo;
            if (info == null)
                return null;

            info.ConnectionType = this.ConnectionType;
            info.Version = this.Version;
            // With its own metadata copy, changes to the clone (such as Copy calling
            // ResetGroupMain) leave the original untouched.
            info.MetaData = this.MetaData.Clone();

            return info;
        }

        public RDMOConnectionInfo Copy(bool resetGroupName)
        {
            RDMOConnectionInfo connection = this.Clone();

            if (resetGroupName)
                connection.MetaData.ResetGroupMain();

            return connection;
        }

        public bool IsValid()
        {
            // Needs a non-empty ID and non-empty Data, so a record trimmed by a Delete action
            // fails this check.
            return this.ID != Guid.Empty && !String.IsNullOrEmpty(this.Data);
        }
        
        public ConnectionInfoEntity ToConnectionInfoEntity()
        {
            ConnectionInfoEntity conn = new ConnectionInfoEntity();
            conn.ID = this.ID;
            conn.AttachmentCount = this.AttachmentCount;
            conn.AttachmentPrivateCount = this.AttachmentPrivateCount;
            conn.ConnectionType = this.ConnectionType;
            conn.Data = this.Data;
            conn.SecurityGroup = this.SecurityGroup;
            conn.IntelligentCacheAction = this.IntelligentCacheAction;
            conn.MetaData = this.MetaData.ToConnectionMetaDataEntity();
            conn.TodoOpenCount = this.TodoOpenCount;
            conn.HandbookCount = this.HandbookCount;
            // An empty RepositoryID maps to null. Any other text must parse as a Guid, or the Guid
            // constructor throws FormatException.
            conn.RepositoryID = String.IsNullOrEmpty(this.RepositoryID) ? (Guid?) null : new Guid(this.RepositoryID);
            conn.Version = this.Version;
            return conn;
        }

        /// <summary>
        /// Reset the value for smaller IntelligentCacheData
        /// </summary>
        private void TrimData()
        {
            // Clears the bulky parts of the record, while ID, counts and security group stay, so
            // the entry still carries its ID.
            this.Data = string.Empty;
            this.MetaData.Image = null;
            this.MetaData.ImageName = string.Empty;
            this.MetaData.Url = string.Empty;
            this.MetaData.Name = string.Empty;
            this.MetaData.Description = string.Empty;
        }
    }

}
