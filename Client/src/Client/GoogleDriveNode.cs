using System;
using AppKit;

namespace Client
{
    /// <summary>
    /// A Google Drive file or folder in the Google Drive explorer's remote tree: an FtpNode that also keeps the Drive
    /// item's ID. Children are filled by the explorer (RefreshChildren with the listed nodes).
    /// </summary>
    public class GoogleDriveNode : FtpNode
    {
        /// <summary>
        /// The root ("My Drive").
        /// </summary>
        public GoogleDriveNode(string name, string path, string id, NSImage icon) : base(name, path, icon, null)
        {
            ID = id;
        }

        public GoogleDriveNode(string name, string path, string id, NSImage icon, GoogleDriveNode parent, EventHandler onRefreshChildrenHandle, EventHandler<RenameEventArgs> onRenameHandle)
            : base(name, path, icon, parent, onRefreshChildrenHandle, onRenameHandle)
        {
            ID = id;
        }

        public GoogleDriveNode(string name, string path, string id, NSImage icon, GoogleDriveNode parent, long size, DateTime lastModified, EventHandler onRefreshChildrenHandle, EventHandler<RenameEventArgs> onRenameHandle)
            : base(name, path, icon, parent, size, lastModified, onRefreshChildrenHandle, onRenameHandle)
        {
            ID = id;
        }

        public string ID { get; }

        public new GoogleDriveNode Parent => (GoogleDriveNode)base.Parent;

        public NSImage Image => Icon;
    }
}
