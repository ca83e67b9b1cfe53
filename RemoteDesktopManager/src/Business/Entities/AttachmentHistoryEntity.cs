using System;

namespace Daldevel.RemoteDesktopManager.Business.Entities
{
    /// <summary>
    /// One saved version of an attachment (its history row), as the attachment history lists it.
    /// </summary>
    public class AttachmentHistoryEntity
    {
        public int ID { get; set; }

        public Guid AttachmentID { get; set; }

        public string Title { get; set; }

        public string FileName { get; set; }

        /// <summary>The saved version's bytes, as AttachmentEntity.AttachmentData holds the current ones.</summary>
        public byte[] AttachmentData { get; set; }

        public DateTime ModifiedDate { get; set; }

        public string ModifiedUsername { get; set; }

        public string ModifiedLoggedUsername { get; set; }

        // Read and written by the macOS editors (Client.Scaffolds models).
        public DateTime CreationDate { get; set; }
        public string Data { get; set; }
        public string Description { get; set; }
        public int FileSize { get; set; }
        public int Flags { get; set; }
        public string GroupName { get; set; }
        public string HistoryType { get; set; }
        public string HistoryTypeDescription { get; set; }
        public bool IsDeletedByConnection { get; set; }
        public bool IsPrivate { get; set; }
        public string PrivateSubType { get; set; }
        public string Username { get; set; }
    }
}
