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

        public DateTime ModifiedDate { get; set; }

        public string ModifiedUsername { get; set; }

        public string ModifiedLoggedUsername { get; set; }
    }
}
