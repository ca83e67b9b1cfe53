/*
 * Holds the general settings of a credential entry, mainly the folder it belongs to. The
 * constructor wraps the builder folder combo in an autocomplete combo and fills it through
 * LoadGroups, which also records the starting group in OldGroup. CurrentGroup reads the text of
 * the active row. SaveInConnection checks that group with CanSaveInGroup before writing it and the
 * image, and OnBrowseFolder lets the user pick a folder in a dialog and then selects the matching
 * row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Utils;
using Client.Views.Connections;
using Client.Views.Controls;
using Client.Windows.Select;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Gtk;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Connections.CredentialSettings
{
    public class CredentialGeneralSettingsView : BaseGeneralSettingsView
    {
        [Builder.Object] private readonly ComboBox cbFolderList;

        [Builder.Object] private readonly ListStore folderStore;

        private const int COMBOBOX_COLUMN_TEXT = 0;

        public CredentialGeneralSettingsView(Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null) : this(null, connection, connectionEditMode, selectedGroup)
        {
        }

        public CredentialGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null) : base(engine, connection, connectionEditMode)
        {
            // Assigning the readonly field is allowed here because this is the constructor; the
            // autocomplete combo wraps the same native handle as the builder combo.
            cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);
            LoadGroups(connection, selectedGroup);
        }

        /// <summary>
        /// Empty when no row is active; null if the model is missing or the cell is not a string.
        /// </summary>
        public override string CurrentGroup => cbFolderList.GetActiveIter(out TreeIter activeIter) ? cbFolderList.Model?.GetValue(activeIter, COMBOBOX_COLUMN_TEXT) as string : string.Empty;

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Base validation runs first, and a false result stops the save before the group
            // check.
            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            // Checks the newly selected group.
            if (!CanSaveInGroup(CurrentGroup, IsNewButNotDuplicate))
            {
                return false;
            }

            ImagePanel.SaveConnectionFromControls(connectionToSave, false);
            var selectedValue = CurrentGroup;
            connectionToSave.Group = selectedValue == string.Empty ? string.Empty : selectedValue;
            return true;
        }
        
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            ImagePanel.IsViewMode = true;
        }

        protected override Daldevel.Drawing.Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(Connection.Credentials.CredentialType, Connection.Credentials.ConnectionSubType);
        }

        private void LoadGroups(Connection connection, string selectedGroup)
        {
            // A new entry created with a target folder gets only that folder, and the combo is
            // locked so the folder cannot be changed.
            if (selectedGroup != null && connection.Name == string.Empty)
            {
                cbFolderList.SetActiveIter(folderStore.AppendValues(selectedGroup));
                cbFolderList.Sensitive = false;
                OldGroup = CurrentGroup;
                return;
            }
            
            var connectionArray = Engine.Connections;
            var groups = new List<Connection>();
            foreach (var allowedConnection in connectionArray)
            {
                if (Engine.Security.CanAddInGroup(selectedGroup).Result)
                {
                    groups.Add(allowedConnection);
                }
            }

            // Each available group gets a row; the row matching selectedGroup, or the connection's
            // own group when none was passed, becomes active.
            foreach (var group in GroupConnectionManager.GetAvailableGroups(connectionArray, connection, Engine))
            {
                var iter = folderStore.AppendValues(group.Group);
                if (group.Group == (selectedGroup ?? connection.Group))
                {
                    cbFolderList.SetActiveIter(iter);
                }
            }

            // A trailing empty row stands for no folder. It is selected when the connection's
            // group is empty, and this overrides any earlier match: for example, selectedGroup "A"
            // with Group "" ends on the empty row.
            var newIter = folderStore.AppendValues(string.Empty);
            if (connection.Group == string.Empty)
            {
                cbFolderList.SetActiveIter(newIter);
            }

            // OldGroup keeps the group shown at load time.
            OldGroup = CurrentGroup;
        }

        private void OnBrowseFolder(object sender, EventArgs args)
        {
            string currentGroup;
            using (var selectGroupWindow = new SelectGroupWindow(false, false, false))
            {
                var connectionArray = EngineCurrencyManager.CurrentUIEngine.Connections;
                currentGroup = CurrentGroup;
                // With virtual groups allowed, every connection is offered; otherwise only the
                // groups GroupConnectionManager returns.
                var filteredGroup = ConnectionManager.DataSourceSettings.AllowVirtualGroups ? connectionArray : GroupConnectionManager.GetAvailableGroups(connectionArray, Connection, Engine);
                selectGroupWindow.LoadConnectionList(currentGroup, filteredGroup, true, false, true);
                // Any response other than Ok leaves the selection unchanged.
                if (selectGroupWindow.Run() != (int)ResponseType.Ok)
                {
                    return;
                }

                currentGroup = selectGroupWindow.CurrentGroup;
                currentGroup = GroupConnectionTypeManager.SanitizeGroup(currentGroup);
            }

            // When department filters exist, empty segments are removed; for example "a;;b;"
            // becomes "a;b".
            if (!ConnectionManager.DataSource.Filters.Departments.IsNullOrEmpty())
            {
                var groups = currentGroup.Split(';');
                currentGroup = groups.Where(g => !string.IsNullOrEmpty(g)).Aggregate((p, n) => p + ";" + n, string.Empty);
            }

            // Selects the row whose text equals the chosen group; returning true stops the walk at
            // the first match, and if no row matches, the previous selection stays.
            folderStore.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, COMBOBOX_COLUMN_TEXT) is string groupName) || !groupName.Equals(currentGroup))
                {
                    return false;
                }
                
                cbFolderList.SetActiveIter(iter);
                return true;
            });
        }
    }
}
