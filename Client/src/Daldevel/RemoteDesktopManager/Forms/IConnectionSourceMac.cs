/*
 * Extends a connection source with a notification after connections load, the current connection
 * model, a loading flag, the selected nodes with their key, and a way to select the clicked row.
 */
using System;
using Client;
using Client.Scaffolds;

namespace Daldevel.RemoteDesktopManager.Forms
{
    public interface IConnectionSourceMac : IConnectionSource
    {
        event EventHandler OnAfterLoadConnections;

        ConnectionModel CurrentConnectionModel { get; }
        
        ITreeListNode[] CurrentSelectedNodes { get; }
          
        bool Loading { get; }
        
        TreeListNode SelectedNode { get; }
                
        string SelectedNodeKey { get; }
        
        void SelectClickedRow();
    }
}
