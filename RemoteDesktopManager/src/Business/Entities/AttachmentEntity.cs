/*
 * Holds one attachment's record as a plain property bag with no behaviour beyond construction. The
 * constructor gives each string an empty text and the record a new ID, so a fresh instance has no
 * null strings; the byte arrays, dates and optional Guid links stay at their defaults until a
 * caller sets them.
 */
using System;
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    public class AttachmentEntity
    {
        public AttachmentEntity()
        {
            Data = string.Empty;
            Description = string.Empty;
            GroupName = string.Empty;
            ID = Guid.NewGuid();
            PrivateSubType = string.Empty;
            Username = string.Empty;
        }

        public byte[] AttachmentData { get; set; }
        public Guid? ConnectionID { get; set; }
        /// <summary>
        /// CreationDate is a plain DateTime and starts at DateTime.MinValue, while CreationDateTime
        /// is nullable and starts null; nothing in this class keeps the two in step.
        /// </summary>
        public DateTime CreationDate { get; set; }
        public DateTime? CreationDateTime { get; set; }

        [DefaultValue("")]
        public string Data { get; set; }

        [DefaultValue("")]
        public string Description { get; set; }

        public byte[] EncryptionKey { get; set; }

        [DefaultValue(0)]
        public int FileSize { get; set; }

        [DefaultValue(0)]
        public int Flags { get; set; }

        [DefaultValue("")]
        public string GroupName { get; set; }

        public Guid? HistoryID { get; set; }
        public Guid ID { get; set; }

        [DefaultValue(false)]
        public bool IsPrivate { get; set; }

        [DefaultValue("")]
        public string PrivateSubType { get; set; }

        public Guid? SecurityGroup { get; set; }
        public Guid? TodoID { get; set; }

        [DefaultValue("")]
        public string Username { get; set; }
    }
}
