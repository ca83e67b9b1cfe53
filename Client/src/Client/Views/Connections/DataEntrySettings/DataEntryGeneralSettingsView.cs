/*
 * General settings for a data entry: folder, display mode, display monitor and image. The
 * constructor swaps the folder combo for an AutoCompleteComboBox over the same native widget and
 * then fills all three combos. The folder list either shows the available groups plus an empty
 * root row, or a single locked row for a new entry created in a given folder. SaveInConnection
 * forces encryption, runs the base save and the group check, then reads the display mode and
 * monitor from column 1 of their stores.
 */
using System;
using System.Linq;
using Client.Utils;
using Client.Views.Connections.GeneralSettings;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;

namespace Client.Views.Connections.DataEntrySettings
{
    public class DataEntryGeneralSettingsView : BaseGeneralSettingsView
    {
        /// <summary>
        /// Column of displayStore and monitorStore that holds the enum value read back on save.
        /// </summary>
        private const int COLUMN_ENUM = 1;

        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ComboBox cbDisplayMode;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor;

        [Builder.Object] private readonly ListStore folderStore;
        [Builder.Object] private readonly ListStore displayStore;
        [Builder.Object] private readonly ListStore monitorStore;

        public DataEntryGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, string selectedGroup = null) : base(engine, connection, connectionEditMode)
        {
            // Wraps the builder widget's handle, so the dialog keeps the same widget. This must
            // run before LoadGroups sets the active row.
            this.cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);

            LoadGroups(connection, selectedGroup);
            FillDisplayMode();

            // The predicate matches the connection's current monitor among the localized
            // DisplayMonitor values.
            this.cbDisplayMonitor.PopulateLocalized<DisplayMonitor>(value => value == this.Connection.DisplayMonitor);
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            bool isTemplateOrDefault = IsTemplateOrDefaultSettingsMode;

            // Set before any check, so connectionToSave stays marked encrypted even if a later
            // step returns false.
            connectionToSave.Encrypt = true;

            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            // This checks the group chosen in the combo.
            if (!CanSaveInGroup(CurrentGroup))
            {
                return false;
            }

            this.ImagePanel.SaveConnectionFromControls(connectionToSave, false);

            // Returning false here leaves the earlier writes, such as the image and Encrypt, on
            // connectionToSave.
            if (!cbDisplayMode.GetActiveIter(out var displayModeIter))
            {
                return false;
            }
            connectionToSave.DisplayMode = (ConnectionDisplayMode)displayStore.GetValue(displayModeIter, COLUMN_ENUM);

            if (!this.cbDisplayMonitor.GetActiveIter(out var displayMonitorIter))
            {
                return false;
            }
            connectionToSave.DisplayMonitor = (DisplayMonitor)monitorStore.GetValue(displayMonitorIter, COLUMN_ENUM);

            var group = this.CurrentGroup;
            connectionToSave.Group = group == string.Empty ? string.Empty : @group;

            return true;
        }
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            this.ImagePanel.IsViewMode = true;
        }

        /// <summary>
        /// The default large image depends on the entry's common connection type and subtype.
        /// </summary>
        protected override Daldevel.Drawing.Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(this.Engine, this.Connection.DataEntry.CommonConnectionType(), this.Connection.DataEntry.CommonConnectionSubType());
        }

        private void LoadGroups(Connection connection, string selectedGroup)
        {
            // A folder is locked only when selectedGroup is given and the connection's Name is
            // empty. For example, a new unnamed entry opened with selectedGroup "Servers" shows a
            // single row, "Servers", with the combo disabled; any named entry gets the full list.
            if (selectedGroup == null || connection.Name != string.Empty)
            {
                var roots = EngineCurrencyManager.CurrentUIEngine.Connections;

                // Sorted with Connection's own default comparer.
                var availableGroup = GroupConnectionManager.GetAvailableGroups(Engine, roots, connection).OrderBy<Connection, Connection>(s => s).ToArray();

                foreach (var group in availableGroup)
                {
                    var iter = folderStore.AppendValues(group.Group);
                    if (group.Group == selectedGroup)
                    {
                        cbFolderList.SetActiveIter(iter);
                    }
                }

                // The root row is appended last and selected when the connection has no group,
                // overriding a match from the loop.
                var emptyIter = folderStore.AppendValues(string.Empty);
                if (connection.Group == string.Empty)
                {
                    cbFolderList.SetActiveIter(emptyIter);
                }

                // OldGroup is recorded only in this branch; the locked branch leaves it unchanged.
                this.OldGroup = this.CurrentGroup;
            }
            else
            {
                var iter = folderStore.AppendValues(selectedGroup);
                cbFolderList.SetActiveIter(iter);
                cbFolderList.Sensitive = false;
            }
        }

        private void FillDisplayMode()
        {
            // Maximized and FullScreen are always offered.
            var items = new System.Collections.Generic.List<ConnectionDisplayMode>(new ConnectionDisplayMode[] { ConnectionDisplayMode.Maximized, ConnectionDisplayMode.FullScreen });
            bool isProtocol = false;

            foreach (var ct in Connection.DataEntry.ConnectionTypeInfos)
            {
                if (DataEntryConnectionTypeManager.Find(this.Engine, ct.DataEntryConnectionType, ct.SubConnectionType).SupportExternal)
                {
                    isProtocol = true;
                    break;
                }
            }

            // External is added only when none of the entry's type infos finds a descriptor with
            // SupportExternal set.
            if (!isProtocol)
            {
                items.Add(ConnectionDisplayMode.External);
            }

            cbDisplayMode.PopulateLocalized(value => value == Connection.DisplayMode, items.ToArray());
        }

        #region Events

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            if (!cbDisplayMode.GetActiveIter(out var iter))
            {
                return;
            }

            var mode = (ConnectionDisplayMode)displayStore.GetValue(iter, COLUMN_ENUM);
            // The monitor choice is disabled only for Embedded; every other mode keeps it
            // editable.
            cbDisplayMonitor.Sensitive = mode != ConnectionDisplayMode.Embedded;
        }

        #endregion
    }
}
