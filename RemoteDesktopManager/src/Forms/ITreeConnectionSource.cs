/*
 * Contract for a connection source backed by a tree list: it exposes the selected nodes and
 * whether, and which, custom folder is selected. It collapses or expands the tree, gathers the
 * connections under a node, and marks a connection connected or disconnected.
 */
using System;

namespace Daldevel.RemoteDesktopManager.Forms
{
    using Business;
    using ITreeListNode = Client.ITreeListNode;
    using ITreeList = Client.ITreeList;

    public interface ITreeConnectionSource: IConnectionSource
    {
        string CurrentSelectedCustomFolder { get; }
        ITreeListNode[] CurrentSelectedNodes { get; }
        bool IsCustomFolderSelected { get; }
        ITreeList TreeView { get; }

        void CollapseAll();
        void ExpandAll();
        Connection[] GetGroupConnections(ITreeListNode nodeParam, bool includeConnectionGroup);
        void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName);
        void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName);
    }
}
