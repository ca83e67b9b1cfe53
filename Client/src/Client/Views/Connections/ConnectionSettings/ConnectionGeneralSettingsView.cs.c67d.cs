/*
 * Shows and saves the general settings of one connection entry in a GTK panel: its folder, display
 * mode and monitor, host source and host session, jump settings and credentials. The constructor
 * copies the entry's jump values into private properties, fills the combo boxes and then calls
 * SetControlStates to set which controls are visible and enabled. Change handlers and buttons
 * update the combo selections or the jump properties, signal some changes through
 * OptionChangeManager, and run SetControlStates again. SaveInConnection writes everything back
 * into a target connection and returns false to stop the save when a check fails. Credential
 * entries skip the display, monitor, host and jump parts throughout.
 */
using System;
using System.Linq;
using Client.Interfaces;
using Client.Utils;
using Client.Windows;
using Daldevel.Drawing;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Dependency;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Client.Views.Controls;

namespace Client.Views.Connections.ConnectionSettings
{
    public partial class ConnectionGeneralSettingsView : BaseGeneralSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Column that holds each row's value; LoadHosts, for example, appends the full name in
        /// column 0 and the Connection object itself in column 1.
        /// </summary>
        private const int COMBOBOX_COLUMN_VALUE = 1;

        [Builder.Object] private readonly Label lblHost;
        [Builder.Object] private readonly Label lblName;
        [Builder.Object] private readonly Label lblDisplay;
        [Builder.Object] private readonly Label lblJump;

        [Builder.Object] private readonly Button btnJump;
        [Builder.Object] private readonly Button butHostSession;

        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ListStore folderStore;
        [Builder.Object] private readonly ComboBox cbDisplayMode;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor;
        [Builder.Object] private readonly ComboBox cbHostMode;
        [Builder.Object] private readonly ComboBox cbHostSession;

        [Builder.Object] private readonly Entry txtName;

        [Builder.Object] private readonly CredentialSettingsView frameCredentialSettings;

        public ConnectionGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, bool isNew, string selectedGroup = null) :
            base(engine, connection, connectionEditMode, "/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Connections/ConnectionSettings/ConnectionGeneralSettingsView.cs")
        {
            this.IsNew = isNew;
            frameCredentialSettings.AlignTo(lblName);

            // The jump settings live in private properties so the jump dialog can change them; in
            // this class only SaveInConnection writes them back to a connection.
            this.JumpType = connection.Jump.JumpType;
            this.JumpConnectionID = connection.Jump.ConnectionID;
            this.FilterIsJumpHost = connection.Jump.FilterIsJumpHost;
            this.PrivateVaultSearchString = connection.Jump.PrivateVaultSearchString;

            // Wraps the same native combo handle in an AutoCompleteComboBox; this has to happen
            // before LoadGroups, which sets the active row through this field.
            this.cbFolderList = new AutoCompleteComboBox(cbFolderList.OwnedHandle);
            this.frameCredentialSettings.Load(engine, connection, false);

            LoadGroups(connection, selectedGroup);

            // Credential entries get no display or host rows, which is why SaveInConnection
            // returns before it reads cbDisplayMonitor for them.
            if (connection.ConnectionType != ConnectionType.Credential)
            {
                FillDisplayMode();
                FillDisplayMonitor();
                FillHostSource();
            }

            this.SetControlStates();
        }

        /// <summary>
        /// Reads the enum stored in the selected row and falls back to Normal when no row is
        /// active.
        /// </summary>
        private ConnectionDisplayMode DisplayMode => cbDisplayMode.GetActiveIter(out var iter) ? (ConnectionDisplayMode)cbDisplayMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : ConnectionDisplayMode.Normal;
        private string HostConnectionID
        {
            // None and CurrentUser carry no host ID, so they give an empty string; other modes
            // give the selected host's ID, or null when no host row is active.
            get
            {
                switch (HostSourceMode)
                {
                    case HostSourceMode.None:
                    case HostSourceMode.CurrentUser:
                        return string.Empty;
                }

                return HostSession?.ID.ToString();
            }

            set
            {
                // A null or empty ID leaves the current selection and shows no warning.
                if (string.IsNullOrEmpty(value))
                {
                    return;
                }

                var connectionSelected = false;

                // When a saved host path exists and the value is the entry's own saved host, the first
                // pass matches each row's full name against that path. Returning true from Foreach
                // stops at the first match.
                if (!string.IsNullOrEmpty(this.Connection.HostConnectionSavedPath) && string.Equals(value, this.Connection.HostConnectionID, StringComparison.OrdinalIgnoreCase))
                {
                    cbHostSession.Model.Foreach((model, path, iter) =>
                    {
                        if ((cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.GetNameFull() != this.Connection.HostConnectionSavedPath)
                        {
                            return false;
                        }

                        cbHostSession.SetActiveIter(iter);
                        connectionSelected = true;
                        return true;
                    });

                    if (connectionSelected)
                    {
                        return;
                    }
                }

                // Second pass compares IDs with case ignored, so a value "ABC-1" matches a row
                // whose ID prints as "abc-1"; the first matching row becomes active.
                cbHostSession.Model.Foreach((model, path, iter) =>
                {
                    if ((cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection)?.ID.ToString().ToUpper() != value.ToUpper())
                    {
                        return false;
                    }

                    cbHostSession.SetActiveIter(iter);
                    connectionSelected = true;
                    return true;
                });

                // Only warns; the selection stays as it was, and a later save stores whatever host
                // is active then.
                if (!connectionSelected)
                {
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheHostSessionThisSettingWillBeLost);
                }
            }
        }

        private Connection HostSession => cbHostSession.GetActiveIter(out var iter) ? cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection : null;

        /// <summary>
        /// Falls back to None when no host mode row is selected.
        /// </summary>
        private HostSourceMode HostSourceMode => cbHostMode.GetActiveIter(out var iter) ? (HostSourceMode)cbHostMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) : HostSourceMode.None;

        private bool UseHostRepository
        {
            get
            {
                // Session mode counts only once a host row is active; any other mode except None
                // counts at once, so CurrentUser gives true and None gives false.
                if (this.HostSourceMode == HostSourceMode.Session)
                {
                    return this.HostSession != null;
                }

                return this.HostSourceMode != HostSourceMode.None;
            }
        }

        /// <summary>
        /// These hold the pending jump settings between OnConfigureJump and SaveInConnection.
        /// </summary>
        private JumpType JumpType { get; set; }
        private string JumpConnectionID { get; set; }
        private bool FilterIsJumpHost { get; set; }
        private string PrivateVaultSearchString { get; set; }

        public void OptionChanged(string optionName, object @option)
        {
            // Only the "ConnectionImage" option with an Image value is handled; every other option
            // name or value type is ignored.
            if (optionName == "ConnectionImage")
            {
                if (@option is Image image)
                {
                    this.ImagePanel.AssignImage(image);
                }
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // The base checks run first, then the group check; a false from either stops the save
            // before any field of this view is written.
            if (!base.SaveInConnection(connectionToSave))
            {
                return false;
            }

            if (!this.CanSaveInGroup(this.CurrentGroup))
            {
                return false;
            }

            var group = this.CurrentGroup;
            connectionToSave.Group = group == string.Empty ? string.Empty : group;

            this.ImagePanel.SaveConnectionFromControls(connectionToSave);

            // Credential entries keep only the group and image.
            if (connectionToSave.ConnectionType == ConnectionType.Credential)
            {
                return true;
            }

            connectionToSave.DisplayMode = this.DisplayMode;

            // With no monitor selected the save fails, but the display mode has already been
            // written to connectionToSave by then.
            if (!cbDisplayMonitor.GetActiveIter(out var monitorIter))
            {
                return false;
            }

            connectionToSave.DisplayMonitor = (DisplayMonitor)cbDisplayMonitor.Model.GetValue(monitorIter, COMBOBOX_COLUMN_VALUE);

            connectionToSave.Jump.ConnectionID = this.JumpConnectionID;
            connectionToSave.Jump.JumpType = this.JumpType;
            connectionToSave.Jump.FilterIsJumpHost = this.FilterIsJumpHost;
            connectionToSave.Jump.PrivateVaultSearchString = this.PrivateVaultSearchString;

            frameCredentialSettings.Save(connectionToSave);

            // The host ID is cleared first so that only Session mode leaves an ID on the
            // connection.
            connectionToSave.HostConnectionID = string.Empty;
            connectionToSave.HostSourceMode = this.HostSourceMode;

            if (this.HostSourceMode == HostSourceMode.Session)
            {
                connectionToSave.HostConnectionID = this.HostConnectionID;
            }

            // Any host source other than None blanks the entry's own host, since the host then
            // comes from elsewhere.
            if (connectionToSave.HostSourceMode != HostSourceMode.None)
            {
                connectionToSave.SetHost(string.Empty);
            }

            return true;
        }

        protected override Image GetDefaultLargeImage()
        {
            // Chooses the default image from the entry's type and subtype.
            return ImageManager.GetDefaultLargeImage(this.Engine, this.Connection.ConnectionType, this.Connection.ConnectionSubType);
        }

        private void FillHostSource()
        {
            // ConnectionInfo is kept out of the host mode choices; the row that equals the entry's
            // saved mode is selected.
            var excepted = new[]
            {
                HostSourceMode.ConnectionInfo, 
            };

            cbHostMode.PopulateLocalized<HostSourceMode>(
                value => value == this.Connection.HostSourceMode,
                excepted.ToArray());

            // The setter searches the rows LoadHosts put in cbHostSession; an empty saved ID does
            // nothing, and an ID with no matching row shows the validation message.
            this.HostConnectionID = this.Connection.HostConnectionID;
        }

        private void FillDisplayMonitor()
        {
            // The row that equals the entry's saved monitor is selected; DisplayMonitor.All is
            // passed where FillHostSource passes its excepted modes.
            cbDisplayMonitor.PopulateLocalized<DisplayMonitor>(
                value => value == this.Connection.DisplayMonitor,
                DisplayMonitor.All);
        }

        private void LoadGroups(Connection connection, string selectedGroup)
        {
            var model = cbFolderList.Model as ListStore;

            if (this.IsGroupEnabled)
            {
                var allConnection = this.Engine.Connections;
                var availableGroups = new System.Collections.Generic.List<Connection>();
                foreach (var c in allConnection)
                    if (this.Engine.Security.CanAddInGroup(selectedGroup).Result)
                        availableGroups.Add(c);

                // Groups are sorted and each one's Group text becomes a row; the row equal to
                // selectedGroup becomes active.
                var groups = GroupConnectionManager.GetAvailableGroups(this.Engine, allConnection, connection);

                foreach (var s in groups.OrderBy(s => s).ToArray())
                {
                    var iter = this.folderStore.AppendValues(s.Group);

                    if (s.Group == selectedGroup)
                    {
                        this.cbFolderList.SetActiveIter(iter);
                    }
                }

                // The empty row stands for no folder and is appended last; when the entry's group
                // is empty it is selected, replacing any earlier match. TreeIter.Zero is used when
                // the model is not a ListStore.
                var emptyGroupIter = model?.AppendValues(string.Empty) ?? TreeIter.Zero;
                if (connection.Group == string.Empty)
                {
                    this.cbFolderList.SetActiveIter(emptyGroupIter);
                }
            }
            else
            {
                // With groups disabled the only choice is selectedGroup, and the combo is made
                // insensitive so it cannot change.
                this.cbFolderList.SetActiveIter(model?.AppendValues(selectedGroup) ?? TreeIter.Zero);
                this.cbFolderList.Sensitive = false;
            }

            // Records the group shown once loading is done, before the user changes anything.
            this.OldGroup = CurrentGroup;
        }

        /// <summary>
        /// Refills the host list from the data source engine, which drops the previous selection
        /// and selects the first host; a null host list leaves the combo empty.
        /// </summary>
        private void LoadHosts()
        {
            var model = cbHostSession.Model as ListStore;

            model?.Clear();

            var hosts = Daldevel.RemoteDesktopManager.Managers.EngineCurrencyManager.DataSourceEngine.Hosts;

            if (hosts == null)
            {
                return;
            }

            var first = true;

            foreach (var connection in hosts)
            {
                var iter = model?.AppendValues(connection.GetNameFull(this.Engine), connection) ?? TreeIter.Zero;

                if (first)
                {
                    this.cbHostSession.SetActiveIter(iter);
                }

                first = false;
            }
        }

        private void OnConfigureJump(object? sender, EventArgs args)
        {
            // The dialog starts from the pending jump values; any response other than Ok leaves
            // them unchanged.
            using var window = new RDMJumpWindow(this.Connection.ID, this.JumpType, this.JumpConnectionID, this.FilterIsJumpHost);
            if (window.Run() != (int)ResponseType.Ok)
            {
                return;
            }

            this.JumpType = window.JumpType;
            // A dialog with no linked connection stores a null ID.
            this.JumpConnectionID = window.LinkedConnection?.ID.ToString();
            this.FilterIsJumpHost = window.FilterIsJumpHost;
            this.PrivateVaultSearchString = window.PrivateVaultSearchString;

            this.SetControlStates();
        }

        private void OnDisplayModeChanged(object? sender, EventArgs args)
        {
            // Signals the new mode to other views, then refreshes the monitor combo's sensitivity.
            OptionChangeManager.SignalChanges(this, "DisplayMode", this.DisplayMode);

            this.SetControlStates();
        }

        private void OnHostModeChanged(object? sender, EventArgs args)
        {
            // The host list is reloaded each time Session is chosen, so the selection returns to
            // the first host.
            if (HostSourceMode == HostSourceMode.Session)
            {
                LoadHosts();
            }

            // Other views learn whether a host repository is now in use, using the same rule as
            // UseHostRepository.
            OptionChangeManager.SignalChanges(this, "UseHostRepository", this.UseHostRepository);

            this.SetControlStates();
        }

        private void OnHostSession(object? sender, EventArgs args)
        {
            // A null result means the browse was cancelled and nothing changes.
            var connection = ActionManager.BrowseHosts(Engine, null);

            if (connection == null)
            {
                return;
            }

            // Goes through the setter, which selects the matching row or warns when the host is
            // not in the list.
            this.HostConnectionID = connection.ID.ToString();
        }

        private void SetControlStates()
        {
            // The monitor choice is disabled while the display mode is PopupWindow.
            this.cbDisplayMonitor.Sensitive = !(this.DisplayMode == ConnectionDisplayMode.PopupWindow);

            // Host controls appear only for connection types that support a host repository.
            var isHostManaged = ConnectionTypeManager.SupportHostRepository(this.Engine, this.Connection.ConnectionType, this.Connection.ConnectionSubType);

            cbHostMode.Visible = isHostManaged;
            lblHost.Visible = isHostManaged;
            // The session picker and its button also need Session mode to be selected.
            butHostSession.Visible = cbHostSession.Visible = this.HostSourceMode == HostSourceMode.Session && isHostManaged;

            ImagePanel.IsViewMode = IsViewMode;

            if (this.Connection.ConnectionType == ConnectionType.Credential)
            {
                // Credential entries hide the display and jump controls.
                lblDisplay.Visible = cbDisplayMode.Visible = cbDisplayMonitor.Visible = false;
                lblJump.Visible = btnJump.Visible = false;
            }
            else
            {
                switch (this.JumpType)
                {
                    case JumpType.Off:
                        btnJump.Label = UIResources.lblOff;
                        break;
                    case JumpType.Inherited:
                        btnJump.Label = UIResources.lblInherited;
                        break;
                    default:
                        // For other jump types the button shows the linked connection's expanded
                        // name, or the generic session label when that ID is not found.
                        var id = this.JumpConnectionID;
                        var linkedConnection = EngineCurrencyManager.CurrentUIEngine.FindConnection(id);
                        btnJump.Label = linkedConnection?.GetNameExpanded(this.Engine) ?? UIResources.lblSession;
                        break;
                }
            }
        }
    }
}
