using System;
using System.Linq;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an entry keeps of its documentation (pages and attachments) and of its embedded
    /// document (the data, its file name and kind) for offline use.
    /// </summary>
    [Serializable]
    public class OfflineEmbeddedDataInfo
    {
        public byte[] Data { get; set; }

        /// <summary>
        /// The document was read and is empty, as opposed to not read yet (null Data).
        /// </summary>
        public bool IsEmptyBytes { get; set; }

        public AttachmentItem[] OfflineDocumentationAttachments { get; set; }

        public ConnectionHandbookPage[] OfflineDocumentationPages { get; set; }

        public string Path { get; set; }

        public string SubType { get; set; }

        public void ClearDocumentInformation()
        {
            this.Data = null;
            this.IsEmptyBytes = false;
            this.Path = null;
            this.SubType = null;
        }

        public bool HasDocumentInformation()
        {
            return this.IsEmptyBytes || (this.Data != null && this.Data.Length > 0);
        }

        public void RemoveDocumentationAttachment(string id)
        {
            this.OfflineDocumentationAttachments = this.OfflineDocumentationAttachments?.Where(a => a.ID.ToString() != id).ToArray();
        }

        public void RemoveDocumentationPage(string id)
        {
            this.OfflineDocumentationPages = this.OfflineDocumentationPages?.Where(p => p.ID != id).ToArray();
        }
    }
}
