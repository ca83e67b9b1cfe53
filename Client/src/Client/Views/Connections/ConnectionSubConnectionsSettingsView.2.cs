/*
 * Lists the sub-connections of the edited connection and lets the user add, edit and remove them.
 * Changes are buffered in memory: additions go to newSubConnections and removals go to
 * deletedSubConnections. RefreshTree rebuilds the store from the persisted children plus the new
 * list. SaveInConnection saves every row still in the store, then deletes each buffered removal.
 * Editing a new entry is the exception: it is saved at once, so it leaves the buffer and reappears
 * as a persisted child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Data;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Windows.Utils;
using Gtk;
using UI = Gtk.Builder.ObjectAttribute;

namespace Client.Views.Connections
{
    public class ConnectionSubConnectionsSettingsView : BaseConnectionSettingsView
    {
        private const int SUB_CONN_TV_NAME = 0;
        private const int SUB_CONN_TV_IMAGE = 1;
        private const int SUB_CONN_TV_CONNECTION = 2;

        [UI] private readonly TreeView tvSubConnections;
        [UI] private readonly ListStore storeSubConnections;
        [UI] private readonly Button butRemove;
        [UI] private readonly Button butEdit;

        private List<Connection> newSubConnections = new List<Connection>();
        private List<Connection> deletedSubConnections = new List<Connection>();

        private Connection CurrentConnection
        {
            get
            {
                // Reads the Connection from column SUB_CONN_TV_CONNECTION of the selected row, or
                // returns null when nothing is selected.
                return tvSubConnections.Selection.GetSelected(out TreeIter iter) ? storeSubConnections.GetValue(iter, SUB_CONN_TV_CONNECTION) as Connection : null;
            }
        }

        public ConnectionSubConnectionsSettingsView(Connection connection) : base(connection)
        {
            RefreshTree();
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The callback returns false so Foreach visits every row, saving persisted and newly
            // added sub-connections alike.
            storeSubConnections.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, SUB_CONN_TV_CONNECTION) is Connection subConnection)
                {
                    ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, subConnection);
                }
                return false;
            });

            // Deletions run after the saves, and only for entries that were persisted before this
            // view removed them.
            foreach (Connection connection in deletedSubConnections)
            {
                ConnectionManager.DeleteConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, connection);
            }

            return true;
        }

        private void RefreshTree()
        {
            // Clearing first lets every add, edit and remove rebuild the whole list from the two
            // buffers.
            storeSubConnections.Clear();

            (Connection.HasChildrenLegacy ? Connection.GetChildrenSorted() : EngineCurrencyManager.CurrentUIEngine.FindSubConnections(Connection)).ForEach(c =>
            {
                // Deleted connections are already in the list because they are in the persisted list.
                if (!deletedSubConnections.Contains(c) && !newSubConnections.Exists(subConnection => c.ID == subConnection.ID))
                {
                    storeSubConnections.AppendValues(c.Name, c.GetSmallImage().ToPixbuf(), c);
                }
            });

            // New entries are appended after the persisted ones, so unsaved additions appear at
            // the end of the list.
            newSubConnections.ForEach(c =>
            {
                storeSubConnections.AppendValues(c.Name, c.GetSmallImage().ToPixbuf(), c);
            });
        }

        private void AddConnection(Connection parentConnection)
        {
            using AddConnectionWindow window = new AddConnectionWindow(null)
            {
                IsSubConnection = true,
                IsChildLegacy = false,
                CanLoadImportTypes = false
            };

            if (window.Run() != (int)ResponseType.Accept)
            {
                return;
            }

            Connection connection = window.SelectedConnection;

            if (connection == null)
            {
                return;
            }

            connection.Group = parentConnection.Group;
            // Sub-connections attach to the top of the chain: a parent with an empty ParentID and
            // ID X gives the child ParentID X, while a parent whose ParentID is P gives the child
            // P.
            connection.ParentID = string.IsNullOrEmpty(parentConnection.ParentID) ? parentConnection.ID.ToString() : parentConnection.ParentID;
            connection.SharedTemplate = false;

            ConnectionEditorParameters parameters = new ConnectionEditorParameters
            {
                Connection = connection,
                IsNew = true,
                ConnectionEditMode = ConnectionEditMode.Standalone
            };

            // A cancelled or unedited editor leaves nothing added; the connection is kept only if
            // the editor reports Edited.
            if (UIService.ShowConnectionEditor(parameters) is not ConnectionEditorResult connectionEditorResult)
            {
                return;
            }

            if (!connectionEditorResult.Edited)
            {
                return;
            }

            newSubConnections.Add(connection);

            RefreshTree();
        }

        private void EditConnection(Connection connection)
        {
            if (connection == null)
            {
                return;
            }
            // A buffered new entry is saved and taken out of newSubConnections before the editor
            // opens, so it is edited as a persisted connection and later comes back through the
            // persisted list.
            if (newSubConnections.Contains(connection))
            {
                ConnectionManager.SaveConnection(EngineCurrencyManager.CurrentUIEngine.DataSource, connection);
                UIManager.FrmMain.RefreshView();
                newSubConnections.Remove(connection);
            }
            ActionManager.EditConnection(connection);
            RefreshTree();
        }

        private void OnAdd(object sender, EventArgs args)
        {
            AddConnection(Connection);
        }

        private void OnRemove(object sender, EventArgs args)
        {
            if(CurrentConnection == null)
            {
                return;
            }

            if (UIService.ShowYesNoQuestionMessage(string.Format(MsgResources.DoYouReallyWantToDeleteX, CurrentConnection.Name)) != System.Windows.Forms.DialogResult.Yes)
            {
                return;
            }

            // Detaches the entry from its legacy parent before it is buffered as removed.
            CurrentConnection.ParentLegacy?.RemoveChildLegacy(CurrentConnection);

            // An entry that was only added in this session is simply dropped; anything else is
            // queued so SaveInConnection deletes it.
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
            // Edit and Remove act on CurrentConnection, so they are enabled only while a row is
            // selected.
            butEdit.Sensitive = butRemove.Sensitive = CurrentConnection != null;
        }
    }
}
