using System;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The content of an exported entries file: the entries, their attachments and handbook pages.
    /// </summary>
    [Serializable]
    public class RDMExport
    {
        public AttachmentItem[] AttachmentItems { get; set; } = Array.Empty<AttachmentItem>();

        public ConnectionHandbookPage[] ConnectionHandbookPages { get; set; } = Array.Empty<ConnectionHandbookPage>();

        public Connection[] Connections { get; set; } = Array.Empty<Connection>();
    }
}
