using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Entries being imported, with the attachments and handbook pages that go with them.
    /// </summary>
    [Serializable]
    public class RDMImport
    {
        public AttachmentItem[] AttachmentItems { get; set; } = Array.Empty<AttachmentItem>();

        public ConnectionHandbookPage[] ConnectionHandbookPages { get; set; } = Array.Empty<ConnectionHandbookPage>();

        public Connection[] Connections { get; set; } = Array.Empty<Connection>();
    }
}
