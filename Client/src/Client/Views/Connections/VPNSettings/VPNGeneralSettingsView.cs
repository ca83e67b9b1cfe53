/*
 * Edits the general settings of a VPN entry: name, folder, credentials, jump label, display mode
 * and monitor, and where its host comes from. The constructor fills the combo boxes from the
 * engine's connections and from enum values, then calls SetControlStates so visibility and
 * sensitivity match the loaded values. Change handlers rerun that sync; a host mode change also
 * reloads the host list in Select mode and signals UseHostRepository to other option-aware views.
 * SaveInConnection copies the controls back into a connection and returns false to stop the save
 * when base validation, group permission or the monitor selection fails. A second class edits a
 * link VPN that points to one VPN entry for each operating system.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Core;
using Client.Interfaces;
using Client.Services;
using Client.Utils;
using Client.Views.Controls;
using Client.Windows.Quadro;
using Client.Windows.Select;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Views.Connections.VPNSettings
{
    public partial class VPNGeneralSettingsView : BaseGeneralSettingsView, IOptionChangeAware
    {
        /// <summary>
        /// Column indexes in the display, monitor, host mode and host session combo models: column
        /// 0 holds the shown text and column 1 the value.
        /// </summary>
        private const int COMBOBOX_COLUMN_TEXT = 0;
        private const int COMBOBOX_COLUMN_VALUE = 1;

        #region UI components

        [Builder.Object] private readonly Label lblHost;
        [Builder.Object] private readonly Button btnJump;
        [Builder.Object] private readonly Button butHostSession;

        [Builder.Object] private readonly ComboBox cbFolderList;
        [Builder.Object] private readonly ListStore folderStore;

        [Builder.Object] private readonly ComboBox cbDisplayMode;
        [Builder.Object] private readonly ComboBox cbDisplayMonitor;
        [Builder.Object] private readonly ComboBox cbHostMode;
        [Builder.Object] private readonly ComboBox cbHostSession;

        [Builder.Object] private readonly CredentialSettingsView frameCredentialSettings;
        #endregion COmponents

        /// <summary>
        /// Falls back to Maximized when no row is active.
        /// </summary>
        private ConnectionDisplayMode DisplayMode
        {
            get
            {
                if (this.cbDisplayMode.GetActiveIter(out var iter))
                    return (ConnectionDisplayMode)this.cbDisplayMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return ConnectionDisplayMode.Maximized;
            }
        }

        /// <summary>
        /// The getter returns an empty string for Inherit or Global. It returns null when no
        /// session row is active, and otherwise the active session's ID string. The setter selects
        /// the matching row in cbHostSession.
        /// </summary>
        private string HostConnectionID
        {
            get
            {
                var mode = HostSourceMode;
                if (mode == HostSourceMode.Inherit || mode == HostSourceMode.Global)
                    return string.Empty;

                var session = HostSession;
                if (session == null)
                    return null;

                return session.ID.ToString();
            }

            set
            {
                // A null or empty ID leaves the current selection as it is and shows no message.
                if (string.IsNullOrEmpty(value))
                    return;

                bool connectionSelected = false;
                // When a saved path exists and the value is the edited entry's own saved host, a
                // first pass matches on the full name against that path and skips the ID search below.
                if (!string.IsNullOrEmpty(Connection.HostConnectionSavedPath) && string.Equals(value, Connection.HostConnectionID, StringComparison.OrdinalIgnoreCase))
                {
                    cbHostSession.Model.Foreach((model, path, iter) =>
                    {
                        var connection = this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                        if (connection?.GetNameFull() == Connection.HostConnectionSavedPath)
                        {
                            this.cbHostSession.SetActiveIter(iter);
                            connectionSelected = true;
                            return true;
                        }
                        return false;
                    });

                    if (connectionSelected)
                        return;
                }

                // The ID comparison ignores case by upper-casing both sides; Foreach stops at the
                // first row whose callback returns true.
                cbHostSession.Model.Foreach((model, path, iter) =>
                {
                    var connection = this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                    if (connection?.ID.ToString().ToUpper() == value.ToUpper())
                    {
                        this.cbHostSession.SetActiveIter(iter);
                        connectionSelected = true;
                        return true;
                    }
                    return false;
                });

                // When neither pass finds a row, the user is warned and the previously active row
                // (for example the first host set by LoadHosts) stays selected.
                if (!connectionSelected)
                    UIManager.ShowValidationMessage(MsgResources.UnableToFindTheHostSessionThisSettingWillBeLost);
            }
        }

        /// <summary>
        /// The Connection stored in the active session row, or null when none is active or the
        /// value is not a Connection.
        /// </summary>
        private Connection HostSession
        {
            get
            {
                if (this.cbHostSession.GetActiveIter(out var iter))
                {
                    return this.cbHostSession.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE) as Connection;
                }

                return null;
            }
        }

        /// <summary>
        /// Falls back to Inherit when no row is active.
        /// </summary>
        private HostSourceMode HostSourceMode
        {
            get
            {
                if (this.cbHostMode.GetActiveIter(out var iter))
                    return (HostSourceMode)this.cbHostMode.Model.GetValue(iter, COMBOBOX_COLUMN_VALUE);

                return HostSourceMode.Inherit;
            }
        }

        /// <summary>
        /// In Select mode this is true only once a session is chosen; in any other mode it is true
        /// unless the mode is Inherit. For example, Global gives true, and Select with no host
        /// gives false.
        /// </summary>
        private bool UseHostRepository => HostSourceMode == HostSourceMode.Select ? HostSession != null : HostSourceMode != HostSourceMode.Inherit;

        public bool IsReady { get; set; }

        public VPNGeneralSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode, bool isNew, string selectedGroup) 
            : base(engine, connection, connectionEditMode, GetResourceName())
        {
            this.IsNew = isNew;

            // Wraps the builder's native combo handle in an AutoCompleteComboBox; this must happen
            // before LoadGroups, which fills and selects through cbFolderList.
            this.cbFolderList = new AutoCompleteComboBox(this.cbFolderList.OwnedHandle);

            this.bpd.Text = connection.Name;

            this.frameCredentialSettings.Load(this.Engine, Connection, false);

            LoadGroups(connection, selectedGroup);
            
            // The jump button shows Off, Inherited, or the expanded name of the jump connection.
            // It falls back to the generic session label when that connection cannot be found.
            switch (connection.Jump.JumpType)
            {
                case JumpType.Off:
                    this.btnJump.Label = UIResources.lblOff;
                    break;
                case JumpType.InheritedFromGroup:
                    this.btnJump.Label = UIResources.lblInherited;
                    break;
                default:
                    var conn = EngineCurrencyManager.CurrentUIEngine.FindConnection(connection.Jump.ConnectionID);
                    this.btnJump.Label = conn?.GetNameExpanded(Engine) ?? UIResources.lblSession;
                    break;
            }

            // SetControlStates runs last so widget visibility reflects the display and host modes
            // chosen by the fill calls above.
            FillDisplayMode();
            FillDisplayMonitor();
            FillHostSource();
            SetControlStates();
        }

        public void OptionChanged(string optionName, object option)
        {
            // Only the ConnectionImage option is handled, and only when its value is an image;
            // every other option is ignored.
            if (optionName == "ConnectionImage")
            {
                if (option is Daldevel.Drawing.Image img)
                    this.ImagePanel.AssignImage(img, false);
            }
        }

        public override bool SaveInConnection(Connection connectionToSave)
        {
            // Each check that fails returns false before any of this view's fields are written to
            // connectionToSave.
            if (!base.SaveInConnection(connectionToSave))
                return false;

            if (!this.CanSaveInGroup(this.CurrentGroup))
                return false;

            var group = this.CurrentGroup;

            connectionToSave.Group = group != string.Empty ? group : string.Empty;

            ImagePanel.SaveConnectionFromControls(connectionToSave, false);

            frameCredentialSettings.Save(connectionToSave);

            connectionToSave.DisplayMode = DisplayMode;

            // With no monitor row active the save is refused, although group, image, credentials
            // and display mode have already been written to connectionToSave.
            if (!this.cbDisplayMonitor.GetActiveIter(out var iterMonitor))
                return false;

            connectionToSave.DisplayMonitor = (DisplayMonitor)this.cbDisplayMonitor.Model.GetValue(iterMonitor, COMBOBOX_COLUMN_VALUE);
            // The host ID is reset on every save and refilled only in Select mode; there it can be
            // null when no session is chosen.
            connectionToSave.HostConnectionID = string.Empty;
            connectionToSave.HostSourceMode = HostSourceMode;
            if (HostSourceMode == HostSourceMode.Select)
                connectionToSave.HostConnectionID = this.HostConnectionID;

            // Any mode other than Inherit clears the entry's own host via SetHost.
            if (connectionToSave.HostSourceMode != HostSourceMode.Inherit)
                connectionToSave.SetHost(string.Empty);
            
            return true;
        }
        public override void SetViewOnly()
        {
            base.SetViewOnly();
            this.ImagePanel.IsViewMode = true;
        }

        protected override Daldevel.Drawing.Image GetDefaultLargeImage()
        {
            return ImageManager.GetDefaultLargeImage(Engine, this.Connection.VPN.Application, this.Connection.VPN.ApplicationSubType);
        }

        private void FillHostSource()
        {
            // The predicate marks the entry's saved host mode as the active row. The
            // HostConnectionID setter then tries to select the saved host and does nothing when no
            // ID is stored.
            WidgetUtils.PopulateLocalized(this.cbHostMode,
                value =>
                {
                    return value == this.Connection.HostSourceMode;
                },
                new[] {HostSourceMode.All},
                null);

            HostConnectionID = this.Connection.HostConnectionID;
        }

        private void FillDisplayMonitor()
        {
            // The predicate marks the entry's saved monitor as the active row.
            WidgetUtils.PopulateLocalized(this.cbDisplayMonitor,
                value => { return value == Connection.DisplayMonitor; },
                new[] { DisplayMonitor.NoIPC },
                null);
        }

        private void LoadGroups(Connection connection, string selectedGroup)
        {
            // If the model is not a ListStore, nothing is appended and TreeIter.Zero is passed to
            // SetActiveIter instead.
            ListStore store = this.cbFolderList.Model as ListStore;

            if (IsGroupEnabled)
            {
                var vpns = EngineCurrencyManager.CurrentUIEngine.Connections;
                var vpnsAllowed = new List<Connection>();
                foreach (var vpn in vpns)
                {
                    // Blocks on each permission check in turn; only groups of connections the user
                    // may add to are offered.
                    var res = Engine.Security.CanAddInGroup(vpn.Group).Result;

                    if (res)
                        vpnsAllowed.Add(vpn);
                }

                // Each group appears once, in sorted order.
                var groups = vpnsAllowed.Select(conn => conn.Group).Distinct().OrderBy(s => s).ToArray();

                foreach (var group in groups)
                {
                    // Groups ending with the entry's own name are skipped. For an entry named
                    // "Office", both "Sites\Office" and "BackOffice" are left out; with an empty
                    // name nothing is skipped.
                    if (string.IsNullOrEmpty(connection.Name) || !group.EndsWith(connection.Name))
                    {
                        var iter = store?.AppendValues(group) ?? TreeIter.Zero;
                        if (group == selectedGroup)
                            this.cbFolderList.SetActiveIter(iter);
                    }
                }

                // An empty entry is always appended last and becomes active when the connection
                // has no group.
                var iter2 = store?.AppendValues(string.Empty) ?? TreeIter.Zero;
                if (connection.Group == string.Empty)
                    this.cbFolderList.SetActiveIter(iter2);

                // Records the group active right after loading in OldGroup.
                this.OldGroup = this.CurrentGroup;
            }
            else
            {
                // With groups disabled, the list holds only selectedGroup, which is made active,
                // and the combo is made insensitive.
                this.cbFolderList.SetActiveIter(store?.AppendValues((object)selectedGroup) ?? TreeIter.Zero);

                this.cbFolderList.Sensitive = false;
            }
        }

        /// <summary>
        /// Refills the session list with each host's full name and the host itself. The first host
        /// becomes active, so Select mode with any hosts always starts with a session chosen. A
        /// null host list leaves the combo empty.
        /// </summary>
        private void LoadHosts()
        {
            ListStore store = this.cbHostSession.Model as ListStore;

            store?.Clear();

            var hosts = EngineCurrencyManager.DataSourceEngine.Hosts;

            if (hosts == null)
                return;

            var first = true;
            foreach (var vpn in hosts)
            {
                var iter = store?.AppendValues((object)vpn.GetNameFull(Engine), (object)vpn) ?? TreeIter.Zero;

                if (first)
                    this.cbHostSession.SetActiveIter(iter);

                first = false;
            }
        }

        private void OnConfigureJump(object sender, EventArgs args)
        {
        }

        private void OnDisplayModeChanged(object sender, EventArgs args)
        {
            SetControlStates();
        }

        private void OnHostModeChanged(object sender, EventArgs args)
        {
            // Entering Select reloads the hosts, which replaces any earlier choice with the first
            // host.
            if (HostSourceMode == HostSourceMode.Select)
                LoadHosts();

            OptionChangeManager.SignalChanges(this, nameof(UseHostRepository), UseHostRepository);
            SetControlStates();
        }

        private void OnHostSession(object sender, EventArgs args)
        {
            // A null result means the browse was cancelled. A chosen host is selected by ID
            // through the setter, which warns when that host is not in the list.
            Connection conn = ActionManager.BrowseHosts(Engine, null);

            if (conn == null)
                return;

            this.HostConnectionID = conn.ID.ToString();
        }

        private void SetControlStates()
        {
            // The monitor choice is disabled for Fullscreen.
            this.cbDisplayMonitor.Sensitive = DisplayMode != ConnectionDisplayMode.Fullscreen;

            var supportHostRepository =
                ConnectionTypeManager.SupportHostRepository(Engine, Connection.ConnectionType, Connection.ConnectionSubType);

            this.cbHostMode.Visible = supportHostRepository;
            this.lblHost.Visible = supportHostRepository;
            // The session combo and its button are shown only in Select mode and only when the
            // connection type supports a host repository. The non-short-circuit & on two bools
            // gives the same result as &&.
            this.butHostSession.Visible = this.cbHostSession.Visible = HostSourceMode == HostSourceMode.Select & supportHostRepository;

        }
    }

    /// <summary>
    /// Edits a link VPN that refers to one VPN entry each for Linux, Windows and macOS. Each
    /// combo's store holds an image, a name and a Guid value, and the selected Guid is saved as a
    /// string into the matching VPN link field.
    /// </summary>
    [EditorForTypeDescriptor(typeof(VPNLinkTypeDescriptor))]
    public class VPNLinkSettingsView : BaseVPNSettingsView
    {
        /// <summary>
        /// Column indexes in each OS store: image 0, name 1, Guid value 2.
        /// </summary>
        private const int COMBOBOX_COLUMN_IMAGE = 0;
        private const int COMBOBOX_COLUMN_NAME = 1;
        private const int COMBOBOX_COLUMN_VALUE = 2;

        [Builder.Object] private readonly ComboBox cbLinuxVPN;
        [Builder.Object] private readonly ComboBox cbWindowsVPN;
        [Builder.Object] private readonly ComboBox cbMacOSVPN;

        [Builder.Object] private readonly ListStore storeLinux;
        [Builder.Object] private readonly ListStore storeWindows;
        [Builder.Object] private readonly ListStore storeMacOS;

        public VPNLinkSettingsView(ConnectionEngine engine, Connection connection, ConnectionEditMode connectionEditMode) : base(engine, connection, connectionEditMode, GetResourceName())
        {
        }

        public override VPNApplication Application => Daldevel.RemoteDesktopManager.VPNApplication.Link;

        /// <summary>
        /// The getter returns the active row's Guid as a string, or an empty string when no row is
        /// active or the value is not a Guid. The setter selects the first row whose Guid string
        /// equals value exactly, and leaves the selection unchanged when none matches.
        /// </summary>
        private string SelectedLinuxVPN
        {
            get
            {
                if (this.cbLinuxVPN.GetActiveIter(out var iter) && this.storeLinux.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid val)
                    return val.ToString();

                return string.Empty;
            }
            set
            {
                this.storeLinux.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid val)
                    {
                        if (val.ToString() == value)
                        {
                            this.cbLinuxVPN.SetActiveIter(iter);
                            return true;
                        }
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Same lookup and selection as SelectedLinuxVPN, applied to the Windows combo and store.
        /// </summary>
        private string SelectedWindowsVPN
        {
            get
            {
                if (this.cbWindowsVPN.GetActiveIter(out var iter) && this.storeWindows.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid val)
                    return val.ToString();

                return string.Empty;
            }
            set
            {
                this.storeWindows.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid val)
                    {
                        if (val.ToString() == value)
                        {
                            this.cbWindowsVPN.SetActiveIter(iter);
                            return true;
                        }
                    }

                    return false;
                });
            }
        }

        /// <summary>
        /// Same lookup and selection as SelectedLinuxVPN, applied to the macOS combo and store.
        /// </summary>
        private string SelectedMacVPN
        {
            get
            {
                if (this.cbMacOSVPN.GetActiveIter(out var iter) && this.storeMacOS.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid val)
                    return val.ToString();

                return string.Empty;
            }
            set
            {
                this.storeMacOS.Foreach((model, path, iter) =>
                {
                    if (model.GetValue(iter, COMBOBOX_COLUMN_VALUE) is Guid val)
                    {
                        if (val.ToString() == value)
                        {
                            this.cbMacOSVPN.SetActiveIter(iter);
                            return true;
                        }
                    }

                    return false;
                });
            }
        }


        /// <summary>
        /// No validation is done and the save always succeeds; an operating system with no
        /// selection is saved as an empty string.
        /// </summary>
        public override bool SaveInConnection(Connection connectionToSave)
        {
            connectionToSave.VPN.VPNLinkLinuxID = SelectedLinuxVPN;
            connectionToSave.VPN.VPNLinkWindowsID = SelectedWindowsVPN;
            connectionToSave.VPN.VPNLinkMacID = SelectedMacVPN;

            return true;
        }

        /// <summary>
        /// The candidates are the current UI engine's VPNs plus the global VPNs. Link-type VPNs are
        /// excluded so that a link cannot point to another link.
        /// </summary>
        private IEnumerable<Connection> GetAvailableConnections()
        {
            return EngineCurrencyManager.CurrentUIEngine.VPNs
                .Concat(EngineCurrencyManager.GlobalEngine.GlobalVPNs)
                .Where(x => x.VPN.Application != Daldevel.RemoteDesktopManager.VPNApplication.Link);
        }

        /// <summary>
        /// A cancelled selection keeps the current row. A chosen entry becomes active only if its
        /// ID is already a row in the Linux store.
        /// </summary>
        private void OnBrowseLinux(object sender, EventArgs args)
        {
            var connection = UIManager.ShowSelectEntry(Engine, GetAvailableConnections().ToArray());
            if (connection == null) 
                return;

            this.SelectedLinuxVPN = connection.ID.ToString();
        }

        /// <summary>
        /// Same as OnBrowseLinux, but for the Windows store.
        /// </summary>
        private void OnBrowseWindows(object sender, EventArgs args)
        {
            var connection = UIManager.ShowSelectEntry(Engine, GetAvailableConnections().ToArray());
            if (connection == null) 
                return;

            this.SelectedWindowsVPN = connection.ID.ToString();
        }

        /// <summary>
        /// Same as OnBrowseLinux, but for the macOS store.
        /// </summary>
        private void OnBrowseMacOS(object sender, EventArgs args)
        {
            var connection = UIManager.ShowSelectEntry(Engine, GetAvailableConnections().ToArray());
            if (connection == null) 
                return;

            this.SelectedMacVPN = connection.ID.ToString();
        }
    }
}
