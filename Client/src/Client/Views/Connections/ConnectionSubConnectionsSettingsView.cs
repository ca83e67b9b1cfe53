/*
 * Lists one connection's sub-connections in a tree view and lets the user add, edit and remove
 * them. Additions and removals are held in two pending lists until SaveInConnection runs.
 * RefreshTree rebuilds the list store from the stored children, filtered against those lists, and
 * is called after every change. SaveInConnection writes every connection left in the store and
 * then deletes each pending removal. Editing a pending addition saves it at once and drops it from
 * the pending list, so it is no longer treated as new.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GtkBuilderAttribute = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
    public class ConnectionSubConnectionsSettingsView : BaseConnectionSettingsView
    {
        #region Widget
        
        /// <summary>
        /// Column indexes of storeSubConnections: display name, small icon pixbuf, and the
        /// Connection object itself, which CurrentConnection and SaveInConnection read back.
        /// </summary>
        private const int SUB_CONN_TV_NAME = 0;
        private const int SUB_CONN_TV_IMAGE = 1;
        private const int SUB_CONN_TV_CONNECTION = 2;

        [GtkBuilderAttribute] private readonly TreeView tvSubConnections;
        [GtkBuilderAttribute] private readonly ListStore storeSubConnections;
        [GtkBuilderAttribute] private readonly Button butRemove;
        [GtkBuilderAttribute] private readonly Button butEdit;
        
        #endregion
        
        #region Members
        
        /// <summary>
        /// Sub-connections added here but not yet saved. RefreshTree appends them after the stored
        /// children and hides any stored child with the same ID.
        /// </summary>
        private List<Connection> newSubConnections = new List<Connection>();
        /// <summary>
        /// Stored sub-connections the user removed. They are hidden from the tree and deleted from
        /// the engine only when SaveInConnection runs.
        /// </summary>
        private List<Connection> deletedSubConnections = new List<Connection>();
        
        #endregion
        
        #region Constructors
        
        /// <summary>
        /// The base view is always given Creation mode here, whatever mode the caller edits in; the
        /// tree is filled once at construction.
        /// </summary>
        public ConnectionSubConnectionsSettingsView(ConnectionEngine engine, Connection connection) : base(engine, connection, ConnectionEditMode.Creation)
        {
            RefreshTree();
        }
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// Connection object of the selected row, or null when nothing is selected; it is read from
        /// the selection on each access.
        /// </summary>
        private Connection CurrentConnection
        {
            get
            {
                if (tvSubConnections.Selection.GetSelected(out TreeIter iter))
                {
                    return storeSubConnections.GetValue(iter, SUB_CONN_TV_CONNECTION) as Connection;
                }
                
                return null;
            }
        }
        
        #endregion
        
        #region Functions
        
        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Every row's connection is saved, stored or new, not only the changed ones; returning
            // false from the callback keeps Foreach walking all rows.
            storeSubConnections.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, SUB_CONN_TV_CONNECTION) is Connection connection)
                {
                    ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, connection);
                }
                return false;
            });
            
            // Deletions run after the saves. Only previously stored connections reach this list,
            // because removing a pending addition just drops it from newSubConnections.
            foreach (var deletedSubConnection in deletedSubConnections)
            {
                ConnectionManager.DeleteConnection(Engine, deletedSubConnection);
            }
            
            return true;
        }
        
        /// <summary>
        /// Legacy parents supply their sorted children; otherwise the current UI engine is asked
        /// for the sub-connections of Connection.
        /// </summary>
        private void RefreshTree()
        {
            storeSubConnections.Clear();
            
            ((Connection.HasChildrenLegacy) ? Connection.GetChildrenSorted(Engine) : EngineCurrencyManager.CurrentUIEngine.FindSubConnections(Connection)).ForEach(c =>
            {
                // Removed children are skipped, as are children whose ID matches a pending
                // addition, so no connection is listed twice; matching by ID also catches a
                // separate object for the same connection.
                if (!deletedSubConnections.Contains(c) && !newSubConnections.Exists(subConnection => c.ID == subConnection.ID))
                {
                    storeSubConnections.AppendValues(c.Name, c.GetSmallImage(Engine).ToPixbuf(), c);
                }
            });

            // Pending additions always go last, after the stored children.
            newSubConnections.ForEach(c => storeSubConnections.AppendValues(c.Name, c.GetSmallImage(Engine).ToPixbuf(), c));
        }
        
        private void AddConnection(Connection parentConnection)
        {
            using var window = new AddConnectionWindow(Engine)
            {
                IsSubConnection = true,
                IsChildLegacy = false,
                CanLoadImportTypes = false
            };
            
            if (window.Run() != (int)ResponseType.Accept)
                return;
            
            var connection = window.SelectedConnection;
                        
            if (connection == null)
                return;

            // The new connection takes the parent's group. ParentID is the parent's own ParentID
            // when set, else the parent's ID: a parent with ParentID "A" gives the child "A", so
            // nesting never goes deeper than one level.
            connection.Group = parentConnection.Group;
            connection.ParentID = string.IsNullOrEmpty(parentConnection.ParentID) ? parentConnection.ID.ToString() : parentConnection.ParentID;
            connection.SharedTemplate = false;

            var parameters = new ConnectionEditorParameters()
            {
                Connection = connection,
                IsNew = true,
                ConnectionEditMode = ConnectionEditMode.Child
            };

            // Nothing is added if the editor gives no result or the user did not confirm the edit.
            if (Kernel.UIService.ShowConnectionEditor(Engine, parameters) is not ConnectionEditorResult result)
                return;

            if (!result.Edited)
                return;

            // Kept only in memory until SaveInConnection; the refresh shows it at the end of the
            // list.
            newSubConnections.Add(connection);
            RefreshTree();
        }
        
        private void EditConnection(Connection connection)
        {
            if (connection == null)
                return;

            // If the connection is new, save it since the browser has a dependency on connection ID
            if (newSubConnections.Contains(connection))
            {
                ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, connection);
                UIManager.FrmMain.RefreshView();
                newSubConnections.Remove(connection);
            }

            // The tree is rebuilt after the editor closes so name or icon changes appear.
            ActionManager.EditConnection(Engine, connection, null);

            RefreshTree();
        }
        
        #endregion
        
        #region Events
        
        private void OnAdd(object sender, EventArgs args)
        {
            AddConnection(Connection);
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if (CurrentConnection == null)
            {
                return;
            }

            if (Kernel.UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, CurrentConnection.Name)) != DialogResult.Yes)
            {
                return;
            }

            // The legacy parent link is cut immediately, while deletion from the store waits for
            // SaveInConnection.
            CurrentConnection.ParentLegacy?.RemoveChildLegacy(CurrentConnection);

            // A pending addition was never stored, so it is just dropped; otherwise the connection
            // is queued for deletion.
            if (!newSubConnections.Remove(CurrentConnection))
            {
                deletedSubConnections.Add(CurrentConnection);
            }
            
            RefreshTree();
        }
        
        private void OnEdit(object sender, EventArgs args)
        {
            EditConnection(CurrentConnection);
        }
        
        private void OnConnectionActivated(object sender, RowActivatedArgs args)
        {
            EditConnection(CurrentConnection);
        }

        private void OnConnectionChange(object sender, EventArgs args)
        {
            // Edit and Remove are enabled only while a row is selected.
            butEdit.Sensitive = butRemove.Sensitive = CurrentConnection != null;
        }
        
        #endregion
    }
}
