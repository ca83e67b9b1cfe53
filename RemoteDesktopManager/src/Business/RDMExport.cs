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

        /// <summary>
        /// The export that brings deleted entries back: their last saved versions.
        /// </summary>
        public static RDMExport GetResurrectionParameters(Connection[] connections)
        {
            return new RDMExport { Connections = connections ?? Array.Empty<Connection>() };
        }
    }
}
