/*
 * Builds and maintains the menu of commands for embedded remote sessions: disconnecting,
 * reconnecting, logging off, clipboard transfer, tab renaming, pinning, view splitting and
 * terminal broadcast. The constructor configures every item once through InitMenus, giving each an
 * icon, a name, localized text and a Command bound to a handler. InternalSetControlStates then
 * reads the current embedded view and connection from EmbeddedViewManager and sets each item's
 * Visible, Enabled and Checked flags. The Menus property returns only the items left visible after
 * that pass. Each handler comes in two forms: an exported NSObject overload that forwards to an
 * (object, EventArgs) overload, which acts on whatever EmbeddedViewManager reports as current or
 * active.
 */
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daldevel.RemoteDesktopManager.Properties;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class EmbeddedMenuManager : BaseMenuManager, IEmbeddedMenuManager
    {
        /// <summary>
        /// Set by the constructor, so it always holds the most recently constructed manager;
        /// creating a second manager replaces the first one here.
        /// </summary>
        private static EmbeddedMenuManager embeddedMenuManagerInstance;

        /// <summary>
        /// Menu items are created once with the instance and never reassigned. InitMenus gives them
        /// their text and handlers, and each state pass changes their flags in place, so callers
        /// holding a reference see every later update.
        /// </summary>
        public readonly IToolStripMenuItem MnuAddToBroadcast = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBookmark = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBroadcastInput = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCopyFromDistantMachine = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDisconnect = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDisconnectAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDisconnectAllExceptCurrent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDuplicate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark1 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark2 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark3 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark4 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark5 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark6 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark7 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark8 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGotoBookmark9 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuHideCurrent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLocateInEntryList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLogOff = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuManageBroadcast = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPasteToDistantMachine = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuProperties = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuReconnect = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRemoveFromBroadcast = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRenameTab = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRunTypingMacro = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSaveConnectionAs = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuScreenshot = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuScreenshotToClipboard = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuScreenshotToFile = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuScreenshotToFileAndOpen = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark1 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark2 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark3 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark4 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark5 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark6 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark7 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark8 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSetBookmark9 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSpecialCommand = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSplitHorizontally = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSplitVertically = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleDocked = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleFullscreen = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleFullWorkAreaScreen = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleKeyboardRedirection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTogglePinned = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleShowFooter = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleSmartSizing = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleUndocked = new ToolStripMenuItem();
        /// <summary>
        /// Separators that divide the groups returned by Menus. Only sepLocate has its visibility
        /// set by this class, and it follows the current connection.
        /// </summary>
        private readonly ToolStripSeparator sepBroadcastInput = new ToolStripSeparator();
        private readonly ToolStripSeparator sepDisconnect = new ToolStripSeparator();
        private readonly ToolStripSeparator sepLayout = new ToolStripSeparator();
        private readonly ToolStripSeparator sepLocate = new ToolStripSeparator();
        private readonly ToolStripSeparator sepLogout = new ToolStripSeparator();
        private readonly ToolStripSeparator sepSpecialCommand = new ToolStripSeparator();
        private readonly ToolStripSeparator sepSplit = new ToolStripSeparator();

        /// <summary>
        /// InitMenus runs before the instance is stored, so the static field never points to a
        /// manager whose items are not yet configured.
        /// </summary>
        public EmbeddedMenuManager()
        {
            InitMenus();
            embeddedMenuManagerInstance = this;
        }

        /// <summary>
        /// Builds a new array on every read. The items are listed in a fixed display order and then
        /// filtered by Visible, so the result depends on the flags set by the last state pass.
        /// </summary>
        public override IToolStripMenuItem[] Menus
        {
            get
            {
                // Separators go into the same list because ToolStripSeparator is used here as an
                // IToolStripMenuItem, which lets the Visible filter below remove them the same way
                // as normal items.
                List<IToolStripMenuItem> items = new List<IToolStripMenuItem>();

                items.Add(MnuDisconnect);
                items.Add(MnuDisconnectAll);
                items.Add(MnuDisconnectAllExceptCurrent);
                items.Add(MnuHideCurrent);
                items.Add(sepDisconnect);
                items.Add(MnuLocateInEntryList);
                items.Add(sepLocate);
                items.Add(MnuReconnect);
                items.Add(MnuLogOff);
                items.Add(MnuCopyFromDistantMachine);
                items.Add(MnuPasteToDistantMachine);
                items.Add(sepLogout);
                items.Add(MnuSettings);
                items.Add(sepLayout);
                items.Add(MnuBroadcastInput);
                items.Add(sepBroadcastInput);
                items.Add(MnuSaveConnectionAs);
                items.Add(MnuDuplicate);
                items.Add(MnuRenameTab);
                items.Add(sepSplit);
                items.Add(MnuSplitVertically);
                items.Add(MnuSplitHorizontally);


                // Filtering by Visible drops both items and separators. For example, with no
                // current connection, MnuLocateInEntryList and sepLocate are both hidden and leave
                // no empty group behind.
                return items.Where(item => item.Visible).ToArray();
            }
        }

        public void AssignShortcuts()
        {
        }

        /// <summary>
        /// Recomputes every flag from the current state each time it runs, so there is no state of
        /// its own to keep in sync. The embedded view and the connection are read separately: a
        /// view can exist without a connection, and several flags test only one of them.
        /// </summary>
        protected override void InternalSetControlStates()
        {
            var embeddedView = EmbeddedViewManager.CurrentEmbeddedView;
            var isEmbeddedMode = embeddedView != null;
            var conn = EmbeddedViewManager.CurrentConnection;

            // Closing and renaming share one rule: a current view must exist and report CanClose.
            // The same rule is repeated for MnuRenameTab further down.
            MnuDisconnect.Enabled = EmbeddedViewManager.CurrentEmbeddedView != null && EmbeddedViewManager.CurrentEmbeddedView.CanClose;
            // The null-conditional hides the item when there is no view or the view has no
            // connection.
            MnuHideCurrent.Visible = embeddedView?.Connection != null;

            // Fullscreen is offered for configured RDP connections and for PuTTY connections in
            // SubMode 0. The check mark only reflects the PuTTY setting. For example, an
            // RDPConfigured connection shows the item but never checked, and PuTTY with SubMode 0
            // and Putty.FullScreen set shows it checked.
            MnuToggleFullscreen.Visible = conn != null && (conn.ConnectionType == ConnectionType.RDPConfigured || (conn.ConnectionType == ConnectionType.PuTTY && conn.SubMode == 0));
            MnuToggleFullscreen.Checked = conn != null && conn.ConnectionType == ConnectionType.PuTTY && conn.SubMode == 0 && conn.Putty.FullScreen;

            MnuToggleFullWorkAreaScreen.Visible = conn != null && conn.ConnectionType == ConnectionType.RDPConfigured;

            // Only an explicit DefaultBoolean.True shows as checked; False and any other value
            // leave the item unchecked. MnuTogglePinned_Click depends on the same split.
            MnuTogglePinned.Visible = conn != null && ConnectionDefinitionManager.IsSessionType(conn, true);
            MnuTogglePinned.Checked = conn != null && conn.PinEmbeddedMode == DefaultBoolean.True;

            // Keyboard redirection is shown only for configured RDP connections. It is checked
            // when keystrokes are captured on the remote computer.
            MnuToggleKeyboardRedirection.Visible = conn != null && conn.ConnectionType == ConnectionType.RDPConfigured;
            MnuToggleKeyboardRedirection.Checked = conn != null && conn.KeyboardHook == KeyboardHook.OnTheRemoteComputer;

            MnuToggleShowFooter.Visible = conn != null;
            // Save As is visible for any connection once ConnectionManager is ready. It is enabled
            // only when every one of these holds: the user may add the entry; the app is online;
            // the entry is not a jump entry; it belongs to the current data source and repository;
            // and the private connection store is not current.
            MnuSaveConnectionAs.Visible = ConnectionManager.IsReady && conn != null;
            MnuSaveConnectionAs.Enabled = ConnectionManager.IsReady && conn != null && SecurityManager.EnableAdd(conn, false)
                && !OfflineManager.IsOffline && !conn.JumpCommand.IsJump && conn.DataSourceID == ConnectionManager.DataSource.ID &&
                                          conn.RepositoryID == RepositoryManager.RepositoryID && !PrivateConnectionManager.IsCurrent;

            // Find receives the connection even when it is null. Every use of connType below
            // checks it for null first, so a missing type disables Reconnect and hides Log Off.
            var connType = ConnectionTypeService.Find(conn);
            // Reconnect also requires the connection to be open in embedded mode, not merely
            // known.
            MnuReconnect.Enabled = (connType != null) && OpenedConnectionManager.IsOpenedEmbedded(conn);

            MnuLocateInEntryList.Visible = conn != null;
            // Disabled when the main form already focuses this connection, so locating it would
            // change nothing. It is also disabled when there is no main form.
            MnuLocateInEntryList.Enabled = UIManager.FrmMain != null && UIManager.FrmMain.CurrentFocusedConnection != conn;
            sepLocate.Visible = conn != null;

            // True only for an RDP view that is currently connected. Log Off uses this to separate
            // a type that supports logoff from a session where logoff can run right now.
            var isRdpConnected = conn != null && embeddedView != null && embeddedView.IsRDP && embeddedView.Connected;

            // Visibility depends only on the connection type. Enabling also needs a live RDP
            // session, so a supported but disconnected session shows the item greyed out.
            MnuLogOff.Visible = connType != null && connType.SupportLogoff;
            MnuLogOff.Enabled = (connType != null) && connType.SupportLogoff && isRdpConnected;

            // Duplicate is hidden for jump entries, for entries from another data source, and for
            // entries with session recording enabled. This test reads
            // DataSourceManager.DataSource, while Save As and Properties read
            // ConnectionManager.DataSource.
            MnuDuplicate.Visible = conn != null && DataSourceManager.DataSource != null && !conn.JumpCommand.IsJump && conn.DataSourceID == DataSourceManager.DataSource.ID &&
                                   !SessionRecordingManager.HasSessionRecordingEnabled(conn, EngineCurrencyManager.DataSourceEngine);
            MnuRenameTab.Visible = EmbeddedViewManager.CurrentEmbeddedView != null && EmbeddedViewManager.CurrentEmbeddedView.CanClose;
            MnuRenameTab.Enabled = EmbeddedViewManager.CurrentEmbeddedView != null && EmbeddedViewManager.CurrentEmbeddedView.CanClose;
            // Properties needs edit rights plus the same jump, data source and repository match as
            // Save As.
            MnuProperties.Enabled = conn != null && ConnectionManager.DataSource != null && SecurityManager.EnableEdit(conn) && !conn.JumpCommand.IsJump && conn.DataSourceID == ConnectionManager.DataSource.ID &&
                                    conn.RepositoryID == RepositoryManager.RepositoryID;
            // A typing macro can run only when the connection defines an after-connection macro. A
            // null or empty macro string disables the item.
            MnuRunTypingMacro.Enabled = conn != null && !String.IsNullOrEmpty(conn.Events.AfterConnectionTypingMacro);

            // Lets the current view refresh its own controls in the same pass, so the menu and the
            // view stay consistent.
            if (EmbeddedViewManager.CurrentEmbeddedView != null)
            {
                EmbeddedViewManager.CurrentEmbeddedView.SetControlStates();
            }

            MnuPasteToDistantMachine.Visible = conn != null && ((conn.ConnectionType == ConnectionType.LogMeIn) || (conn.ConnectionType == ConnectionType.VNC));
            MnuPasteToDistantMachine.Enabled = conn != null && !conn.VNC.DisableClipboard;

            MnuPasteToDistantMachine.Visible = conn != null && conn.ConnectionType == ConnectionType.VNC;
            MnuPasteToDistantMachine.Enabled = conn != null && !conn.VNC.DisableClipboard;

            // Split commands require an embedded view; with none they are both disabled and
            // hidden.
            MnuSplitVertically.Enabled = isEmbeddedMode;
            MnuSplitVertically.Visible = isEmbeddedMode;
            MnuSplitHorizontally.Enabled = isEmbeddedMode;
            MnuSplitHorizontally.Visible = isEmbeddedMode;

            // Both broadcast queries take the view, which may be null.
            var canBroadcast = TerminalBroadcastManager.CanBroadcast(embeddedView);
            var isBroadcasting = TerminalBroadcastManager.IsBroadcasting(embeddedView);

            MnuBroadcastInput.Enabled = canBroadcast;
            // Add and Remove are mutually exclusive. When broadcasting is possible, exactly one of
            // them is shown, depending on whether this view is already broadcasting. When it is
            // not possible, both are hidden and disabled.
            MnuAddToBroadcast.Enabled = canBroadcast && !isBroadcasting;
            MnuAddToBroadcast.Visible = canBroadcast && !isBroadcasting;
            MnuRemoveFromBroadcast.Enabled = canBroadcast && isBroadcasting;
            MnuRemoveFromBroadcast.Visible = canBroadcast && isBroadcasting;
            MnuManageBroadcast.Enabled = canBroadcast;
            MnuManageBroadcast.Visible = canBroadcast;
        }

        private static void mnuScreenshotToClipboard_Click(object sender, EventArgs e)
        {
        }

        private static void mnuScreenshotToFile_Click(object sender, EventArgs e)
        {
        }

        private static void mnuScreenshotToFileAndOpen_Click(object sender, EventArgs e)
        {
        }

        private static void mnuToggleDocked_Click(object sender, EventArgs e)
        {
        }

        private static void mnuToggleFullscreen_Click(object sender, EventArgs e)
        {
        }

        private static void mnuToggleFullWorkAreaScreen_Click(object sender, EventArgs e)
        {
        }

        private static void mnuToggleKeyboardRedirection_Click(object sender, EventArgs e)
        {
        }

        private static void mnuToggleSmartSizing_Click(object sender, EventArgs e)
        {
        }

        private static void mnuToggleUndocked_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Refreshes all flags just before the context menu opens, so the user never sees states
        /// computed for an earlier view or connection.
        /// </summary>
        private void cmEmbedded_Opening(object sender, CancelEventArgs e)
        {
            SetControlStates();
        }

        private void InitBookmarkGoto(IToolStripMenuItem menu, int index)
        {
        }

        /// <summary>
        /// Builds the bookmark submenu: nine Go To items, an unnamed separator, then nine Set
        /// items. Each item is passed its slot number, 1 to 9.
        /// </summary>
        private void InitBookmarks()
        {
            MnuBookmark.SvgName = SvgNames.Bookmark;
            MnuBookmark.Name = nameof(EmbeddedMenuManager.MnuBookmark);
            MnuBookmark.Text = UIResources.mnuBookmark;

            InitBookmarkGoto(MnuGotoBookmark1, 1);
            InitBookmarkGoto(MnuGotoBookmark2, 2);
            InitBookmarkGoto(MnuGotoBookmark3, 3);
            InitBookmarkGoto(MnuGotoBookmark4, 4);
            InitBookmarkGoto(MnuGotoBookmark5, 5);
            InitBookmarkGoto(MnuGotoBookmark6, 6);
            InitBookmarkGoto(MnuGotoBookmark7, 7);
            InitBookmarkGoto(MnuGotoBookmark8, 8);
            InitBookmarkGoto(MnuGotoBookmark9, 9);
            
            InitBookmarkSet(MnuSetBookmark1, 1);
            InitBookmarkSet(MnuSetBookmark2, 2);
            InitBookmarkSet(MnuSetBookmark3, 3);
            InitBookmarkSet(MnuSetBookmark4, 4);
            InitBookmarkSet(MnuSetBookmark5, 5);
            InitBookmarkSet(MnuSetBookmark6, 6);
            InitBookmarkSet(MnuSetBookmark7, 7);
            InitBookmarkSet(MnuSetBookmark8, 8);
            InitBookmarkSet(MnuSetBookmark9, 9);

            // The order here is the display order. The separator is created inline and is not
            // stored in a field.
            MnuBookmark.DropDownItems.AddRange(new IToolStripMenuItem[] 
            {
                MnuGotoBookmark1,
                MnuGotoBookmark2,
                MnuGotoBookmark3,
                MnuGotoBookmark4,
                MnuGotoBookmark5,
                MnuGotoBookmark6,
                MnuGotoBookmark7,
                MnuGotoBookmark8,
                MnuGotoBookmark9,
                new ToolStripSeparator(),
                MnuSetBookmark1,
                MnuSetBookmark2,
                MnuSetBookmark3,
                MnuSetBookmark4,
                MnuSetBookmark5,
                MnuSetBookmark6,
                MnuSetBookmark7,
                MnuSetBookmark8,
                MnuSetBookmark9
            });
        }

        private void InitBookmarkSet(IToolStripMenuItem menu, int index)
        {
        }

        /// <summary>
        /// Configures every item in the same pattern: icon name, control Name, localized text, and
        /// a Command whose Target is this instance and whose Handler is one of the handlers below.
        /// Items without a Command, such as MnuSettings, MnuScreenshot, MnuBroadcastInput and
        /// MnuSpecialCommand, act only as submenu parents or labels.
        /// </summary>
        private void InitMenus()
        {
            MnuReconnect.SvgName = SvgNames.Reconnect;
            // The control Name is "mnuReconnectSession", which does not match the field name. Code
            // that looks items up by Name must use this string.
            MnuReconnect.Name = "mnuReconnectSession";
            MnuReconnect.Text = UIResources.mnuReconnect;
            MnuReconnect.Command = new Command() { Target = this, Handler = new EventHandler(mnuReconnectSession_Click) };

            MnuLocateInEntryList.SvgName = SvgNames.Navigation;
            MnuLocateInEntryList.Name = "mnuLocateInEntryList";
            MnuLocateInEntryList.Text = UIResources.mnuLocateInEntryList;
            MnuLocateInEntryList.Command = new Command() { Target = this, Handler = new EventHandler(MnuLocateInEntryListClick) };

            MnuLogOff.SvgName = SvgNames.LogOff;
            MnuLogOff.Name = "mnuLogOff";
            MnuLogOff.Text = UIResources.mnuLogOff;
            MnuLogOff.Command = new Command() { Target = this, Handler = new EventHandler(MnuLogOffOn_Click) };

            MnuDisconnect.SvgName = SvgNames.Close;
            MnuDisconnect.Name = "mnuDisconnect";
            MnuDisconnect.Text = UIResources.mnuDisconnect;
            MnuDisconnect.Command = new Command() { Target = this, Handler = new EventHandler(mnuDisconnectSession_Click) };

            MnuDisconnectAll.SvgName = SvgNames.CloseAll;
            MnuDisconnectAll.Name = "mnuDisconnectAll";
            MnuDisconnectAll.Text = UIResources.mnuDisconnectAll;
            MnuDisconnectAll.Command = new Command() { Target = this, Handler = new EventHandler(mnuDisconnectAll_Click) };

            MnuDisconnectAllExceptCurrent.SvgName = SvgNames.CloseAllExcept;
            MnuDisconnectAllExceptCurrent.Name = "mnuDisconnectAllExceptCurrent";
            MnuDisconnectAllExceptCurrent.Text = UIResources.mnuDisconnectAllExceptCurrent;
            MnuDisconnectAllExceptCurrent.Command = new Command() { Target = this, Handler = new EventHandler(mnuDisconnectAllExceptCurrent_Click) };

            MnuHideCurrent.SvgName = SvgNames.Hide;
            MnuHideCurrent.Name = "mnuHideCurrent";
            MnuHideCurrent.Text = UIResources.mnuHideCurrent;
            MnuHideCurrent.Command = new Command() { Target = this, Handler = new EventHandler(MnuHideCurrent_Click) };

            MnuDuplicate.SvgName = SvgNames.Duplicate;
            MnuDuplicate.Name = "mnuDuplicate";
            MnuDuplicate.Text = UIResources.mnuDuplicate;
            MnuDuplicate.Command = new Command() { Target = this, Handler = new EventHandler(mnuDuplicate_Click) };

            MnuRenameTab.SvgName = SvgNames.Rename;
            MnuRenameTab.Name = "mnuRenameTab";
            MnuRenameTab.Text = UIResources.mnuRenameTab;
            MnuRenameTab.Command = new Command() { Target = this, Handler = new EventHandler(mnuRenameTab_Click) };

            MnuProperties.SvgName = SvgNames.Edit;
            MnuProperties.Name = "mnuProperties";
            MnuProperties.Text = UIResources.mnuProperties;
            MnuProperties.Command = new Command() { Target = this, Handler = new EventHandler(MnuProperties_Click) };

            MnuSaveConnectionAs.SvgName = SvgNames.SaveAs;
            MnuSaveConnectionAs.Name = "mnuSaveConnectionAs";
            MnuSaveConnectionAs.Text = UIResources.mnuSaveConnectionAs;
            MnuSaveConnectionAs.Command = new Command() { Target = this, Handler = new EventHandler(mnuSaveConnectionAs_Click) };

            MnuToggleFullscreen.SvgName = SvgNames.Fullscreen;
            MnuToggleFullscreen.Name = "mnuToggleFullscreen";
            MnuToggleFullscreen.Text = UIResources.mnuToggleFullscreen;
            MnuToggleFullscreen.Command = new Command() { Target = this, Handler = new EventHandler(mnuToggleFullscreen_Click) };

            MnuToggleFullWorkAreaScreen.SvgName = SvgNames.WorkArea;
            MnuToggleFullWorkAreaScreen.Name = "mnuToggleFullWorkAreaScreen";
            MnuToggleFullWorkAreaScreen.Text = UIResources.mnuToggleFullWorkAreaScreen;
            MnuToggleFullWorkAreaScreen.Command = new Command() { Target = this, Handler = new EventHandler(mnuToggleFullWorkAreaScreen_Click) };

            MnuTogglePinned.SvgName = SvgNames.Pin;
            MnuTogglePinned.Name = "mnuTogglePinned";
            MnuTogglePinned.Text = UIResources.mnuTogglePinned;
            MnuTogglePinned.Command = new Command() { Target = this, Handler = new EventHandler(MnuTogglePinned_Click) };

            MnuToggleSmartSizing.SvgName = SvgNames.SmartSizing;
            MnuToggleSmartSizing.Name = "mnuToggleSmartSizing";
            MnuToggleSmartSizing.Text = UIResources.mnuToggleSmartSizing;
            MnuToggleSmartSizing.Command = new Command() { Target = this, Handler = new EventHandler(mnuToggleSmartSizing_Click) };

            MnuToggleKeyboardRedirection.SvgName = SvgNames.Keyboard;
            MnuToggleKeyboardRedirection.Name = "mnuToggleKeyboardRedirection";
            MnuToggleKeyboardRedirection.Text = UIResources.mnuToggleKeyboardRedirect;
            MnuToggleKeyboardRedirection.Command = new Command() { Target = this, Handler = new EventHandler(mnuToggleKeyboardRedirection_Click) };

            MnuSettings.Name = "mnuSettings";
            MnuSettings.Text = UIResources.mnuSettings;

            MnuToggleDocked.SvgName = SvgNames.Embedded;
            MnuToggleDocked.Name = "mnuToggleDocked";
            MnuToggleDocked.Text = UIResources.mnuEmbedded;
            MnuToggleDocked.Command = new Command() { Target = this, Handler = new EventHandler(mnuToggleDocked_Click) };

            MnuToggleUndocked.SvgName = SvgNames.Undock;
            MnuToggleUndocked.Name = "mnuToggleUndocked";
            MnuToggleUndocked.Text = UIResources.mnuToggleUndock;
            MnuToggleUndocked.Command = new Command() { Target = this, Handler = new EventHandler(mnuToggleUndocked_Click) };

            MnuToggleShowFooter.SvgName = SvgNames.FooterPane;
            MnuToggleShowFooter.Name = "mnuToggleShowFooter";
            MnuToggleShowFooter.Text = UIResources.mnuShowFooter;
            MnuToggleShowFooter.Command = new Command() { Target = this, Handler = new EventHandler(mnuShowFooter_Click) };

            // The screenshot submenu is filled before its three children are configured. This
            // works because AddRange stores the same item instances that are set up just below.
            MnuScreenshot.DropDownItems.AddRange(new IToolStripMenuItem[] { MnuScreenshotToClipboard, MnuScreenshotToFile, MnuScreenshotToFileAndOpen});
            MnuScreenshot.SvgName = SvgNames.Screenshot;
            MnuScreenshot.Name = "mnuScreenshot";
            MnuScreenshot.Text = UIResources.mnuScreenshot;

            MnuScreenshotToClipboard.Name = "mnuScreenshotToClipboard";
            MnuScreenshotToClipboard.SvgName = SvgNames.ScreenshotClipboard;
            MnuScreenshotToClipboard.Text = UIResources.mnuScreenshotToClipboard;
            MnuScreenshotToClipboard.Command = new Command() { Target = this, Handler = new EventHandler(mnuScreenshotToClipboard_Click) };

            MnuScreenshotToFile.Name = "mnuScreenshotToFile";
            MnuScreenshotToFile.SvgName = SvgNames.ScreenshotSave;
            MnuScreenshotToFile.Text = UIResources.mnuScreenshotToFile;
            MnuScreenshotToFile.Command = new Command() { Target = this, Handler = new EventHandler(mnuScreenshotToFile_Click) };

            MnuScreenshotToFileAndOpen.Name = "mnuScreenshotToFileAndOpen";
            MnuScreenshotToFileAndOpen.SvgName = SvgNames.ScreenshotOpen;
            MnuScreenshotToFileAndOpen.Text = UIResources.mnuScreenshotToFileAndOpen;
            MnuScreenshotToFileAndOpen.Command = new Command() { Target = this, Handler = new EventHandler(mnuScreenshotToFileAndOpen_Click) };

            MnuRunTypingMacro.SvgName = SvgNames.ExecuteMacro;
            MnuRunTypingMacro.Name = "mnuRunTypingMacro";
            MnuRunTypingMacro.Text = UIResources.mnuRunTypingMacro;
            MnuRunTypingMacro.Command = new Command() { Target = this, Handler = new EventHandler(MnuRunTypingMacro_Click) };

            sepSpecialCommand.Name = "sepSpecialCommand";
            MnuSpecialCommand.Name = "mnuSpecialCommand";
            MnuSpecialCommand.Text = UIResources.mnuSpecialCommand;

            // Bookmark items are built here, after the main items. They go only into MnuBookmark's
            // dropdown and not into the Menus list.
            InitBookmarks();

            // The Settings submenu gathers four toggles that are configured earlier in this
            // method.
            MnuSettings.DropDownItems.AddRange(new[] { MnuToggleSmartSizing, MnuToggleKeyboardRedirection, MnuTogglePinned, MnuToggleShowFooter });

            // embedded menu
            MnuBroadcastInput.DropDownItems.AddRange(new[] { MnuAddToBroadcast, MnuRemoveFromBroadcast, MnuManageBroadcast });
            // These control Names start with an uppercase "Mnu", unlike most of the items above.
            MnuPasteToDistantMachine.Name = "MnuPasteToDistantMachine";
            MnuPasteToDistantMachine.Text = UIResources.mnuPaste;
            MnuPasteToDistantMachine.Command = new Command() { Handler = new EventHandler(MnuPasteToDistantMachineClick), Target = this };

            MnuCopyFromDistantMachine.Name = "MnuCopyFromDistantMachine";
            MnuCopyFromDistantMachine.Text = UIResources.mnuCopy;
            MnuCopyFromDistantMachine.Command = new Command() { Handler = new EventHandler(MnuCopyFromDistantMachineClick), Target = this };

            sepSplit.Name = "sepSplit";

            MnuSplitVertically.Name = "MnuSplitVertically";
            MnuSplitVertically.Text = UIResources.mnuSplitVertically;
            MnuSplitVertically.Command = new Command() { Handler = new EventHandler(MnuSplitVerticallyClick), Target = this };

            MnuSplitHorizontally.Name = "MnuSplitHorizontally";
            MnuSplitHorizontally.Text = UIResources.mnuSplitHorizontally;
            MnuSplitHorizontally.Command = new Command() { Handler = new EventHandler(MnuSplitHorizontallyClick), Target = this };

            MnuBroadcastInput.Name = "MnuBroadcastInput";
            MnuBroadcastInput.Text = UIResources.mnuBroadcastInput;

            MnuAddToBroadcast.Name = "MnuAddToBroadcast";
            MnuAddToBroadcast.Text = UIResources.mnuAddToBroadcast;
            MnuAddToBroadcast.Command = new Command() { Target = this, Handler = new EventHandler(mnuAddToBroadcast_Click) };

            MnuRemoveFromBroadcast.Name = "MnuRemoveFromBroadcast";
            MnuRemoveFromBroadcast.Text = UIResources.mnuRemoveFromBroadcast;
            MnuRemoveFromBroadcast.Command = new Command() { Target = this, Handler = new EventHandler(mnuRemoveFromBroadcast_Click) };

            MnuManageBroadcast.Name = "MnuManageBroadcast";
            MnuManageBroadcast.Text = UIResources.mnuManageBroadcast;
            MnuManageBroadcast.Command = new Command() { Target = this, Handler = new EventHandler(mnuManageBroadcast_Click) };
        }

        private void mnuAgentStatus_Click(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Export maps the Objective-C selector to this method so AppKit can call it. The overload
        /// forwards the sender, cast to object, to the EventArgs handler.
        /// </summary>
        [Export("mnuAddToBroadcast_Click:")]
        private void mnuAddToBroadcast_Click(NSObject sender) => mnuAddToBroadcast_Click((object)sender, EventArgs.Empty);

        /// <summary>
        /// Acts on the active MDI child, not on CurrentEmbeddedView. If the active child is not an
        /// embedded container view, the click does nothing.
        /// </summary>
        private void mnuAddToBroadcast_Click(object sender, EventArgs e)
        {
            var activeEmbeddedView = EmbeddedViewManager.ActiveMdiChild as IEmbeddedContainerView;

            if (activeEmbeddedView == null)
            {
                return;
            }
            TerminalBroadcastManager.StartBroadcasting(activeEmbeddedView);
        }

        [Export("MnuCopyFromDistantMachineClick:")]
        private void MnuCopyFromDistantMachineClick(NSObject sender) => MnuCopyFromDistantMachineClick((object)sender, EventArgs.Empty);

        /// <summary>
        /// Returns without effect when no connection is current. Otherwise it hands the current
        /// connection to ActionManager to copy from the remote machine.
        /// </summary>
        private void MnuCopyFromDistantMachineClick(object sender, EventArgs e)
        {
            if (EmbeddedViewManager.CurrentConnection == null)
            {
                return;
            }
            ActionManager.CopyFromARDDistantMachine(EmbeddedViewManager.CurrentConnection);
        }

        [Export("mnuDisconnectAll_Click:")]
        private void mnuDisconnectAll_Click(NSObject sender) => mnuDisconnectAll_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Closes every embedded view, using the parameterless CloseAllEmbeddedView.
        /// </summary>
        private void mnuDisconnectAll_Click(object sender, EventArgs e)
        {
            EmbeddedViewManager.CloseAllEmbeddedView();
        }

        [Export("mnuDisconnectAllExceptCurrent_Click:")]
        private void mnuDisconnectAllExceptCurrent_Click(NSObject sender) => mnuDisconnectAllExceptCurrent_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// The active child must be a connection container that holds an embedded view. It is then
        /// passed to the CloseAllEmbeddedView overload that takes a container; with no such child,
        /// nothing is closed.
        /// </summary>
        private void mnuDisconnectAllExceptCurrent_Click(object sender, EventArgs e)
        {
            if (!(EmbeddedViewManager.ActiveMdiChild is IFormConnectionContainer childForm))
            {
                return;
            }

            if (childForm.EmbeddedView == null)
            {
                return;
            }

            EmbeddedViewManager.CloseAllEmbeddedView(childForm);
        }

        [Export("mnuDisconnectSession_Click:")]
        private void mnuDisconnectSession_Click(NSObject sender) => mnuDisconnectSession_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Closes only the active child, and only when it is an embedded container view. Other
        /// kinds of child window are left open.
        /// </summary>
        private void mnuDisconnectSession_Click(object sender, EventArgs e)
        {
            if (EmbeddedViewManager.ActiveMdiChild == null)
            {
                return;
            }

            if (!(EmbeddedViewManager.ActiveMdiChild is IEmbeddedContainerView childForm))
            {
                return;
            }

            EmbeddedViewManager.Close(childForm);
        }

        [Export("mnuDuplicate_Click:")]
        private void mnuDuplicate_Click(NSObject sender) => mnuDuplicate_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Delegates entirely to EmbeddedViewManager.Duplicate, which takes no argument and so
        /// works on whatever that manager treats as current.
        /// </summary>
        private void mnuDuplicate_Click(object sender, EventArgs e)
        {
            EmbeddedViewManager.Duplicate();
        }

        private void MnuGotoBookmarkOnClick(object sender, EventArgs eventArgs)
        {
        }

        /// <summary>
        /// Reached only through the Command set in InitMenus, since it has no exported overload. It
        /// hides the current form's tab only when that form is an EmbeddedContainerViewController;
        /// any other kind of form is ignored.
        /// </summary>
        private void MnuHideCurrent_Click(object sender, EventArgs e)
        {
            var child = EmbeddedViewManager.CurrentEmbeddedForm as EmbeddedContainerViewController;

            if (child == null)
            {
                return;
            }

            child.HideTab();
        }

        [Export("MnuLocateInEntryListClick:")]
        private void MnuLocateInEntryListClick(NSObject sender) => MnuLocateInEntryListClick((object)null, EventArgs.Empty);

        /// <summary>
        /// Selects the current connection in the main form's entry list, and does nothing when no
        /// connection is current.
        /// </summary>
        private void MnuLocateInEntryListClick(object sender, EventArgs e)
        {
            if (EmbeddedViewManager.CurrentConnection != null)
            {
                UIManager.FrmMain.SelectConnection(EmbeddedViewManager.CurrentConnection);
            }
        }

        [Export("MnuLogOffOn_Click:")]
        private void MnuLogOffOn_Click(NSObject sender) => MnuLogOffOn_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Passes CurrentConnection straight to LogOffManager. The menu state pass enables this
        /// item only for a connected RDP session whose type supports logoff.
        /// </summary>
        private void MnuLogOffOn_Click(object sender, EventArgs e)
        {
            LogOffManager.LogOffConnection(EmbeddedViewManager.CurrentConnection);
        }

        [Export("mnuManageBroadcast_Click:")]
        private void mnuManageBroadcast_Click(NSObject sender) => mnuManageBroadcast_Click((object)sender, EventArgs.Empty);

        /// <summary>
        /// Opens the broadcast management window. It does not depend on the current view.
        /// </summary>
        private void mnuManageBroadcast_Click(object sender, EventArgs e)
        {
            TerminalBroadcastManager.ShowManageBroadcastWindow();
        }

        [Export("MnuPasteToDistantMachineClick:")]
        private void MnuPasteToDistantMachineClick(NSObject sender) => MnuPasteToDistantMachineClick((object)sender, EventArgs.Empty);

        /// <summary>
        /// Returns without effect when no connection is current. Otherwise it uses ActionManager's
        /// VNC paste path with the current connection.
        /// </summary>
        private void MnuPasteToDistantMachineClick(object sender, EventArgs e)
        {
            if (EmbeddedViewManager.CurrentConnection == null)
            {
                return;
            }
            ActionManager.PasteToVNCDistantMachine(EmbeddedViewManager.CurrentConnection);
        }

        private void MnuProperties_Click(object sender, EventArgs e)
        {
        }

        [Export("mnuReconnectSession_Click:")]
        private void mnuReconnectSession_Click(NSObject sender) => mnuReconnectSession_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Reconnects the current connection through ActionManager and ignores the click when there
        /// is none.
        /// </summary>
        private void mnuReconnectSession_Click(object sender, EventArgs e)
        {
            if (EmbeddedViewManager.CurrentConnection == null)
            {
                return;
            }
            ActionManager.Reconnect(EmbeddedViewManager.CurrentConnection);
        }

        [Export("mnuRemoveFromBroadcast_Click:")]
        private void mnuRemoveFromBroadcast_Click(NSObject sender) => mnuRemoveFromBroadcast_Click((object)sender, EventArgs.Empty);

        /// <summary>
        /// Mirrors mnuAddToBroadcast_Click: the same active-child lookup and early return, but it
        /// stops broadcasting instead of starting it.
        /// </summary>
        private void mnuRemoveFromBroadcast_Click(object sender, EventArgs e)
        {
            var activeEmbeddedView = EmbeddedViewManager.ActiveMdiChild as IEmbeddedContainerView;

            if (activeEmbeddedView == null)
            {
                return;
            }
            TerminalBroadcastManager.StopBroadcasting(activeEmbeddedView);
        }

        [Export("mnuRenameTab_Click:")]
        private void mnuRenameTab_Click(NSObject sender) => mnuRenameTab_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Opens a transient popover that edits the active tab's title. The field is pre-filled
        /// with the custom title, or with the standard title when the custom one is null or empty.
        /// The new title is applied by PopoverDelegate when the popover closes, not here.
        /// </summary>
        private void mnuRenameTab_Click(object sender, EventArgs e)
        {
            var activeEmbeddedView = EmbeddedViewManager.ActiveMdiChild as IEmbeddedContainerView;

            if (activeEmbeddedView == null)
            {
                return;
            }

            var popover = new AppKit.NSPopover();
            var renameTabViewController = new RenameTabViewController(popover, string.IsNullOrEmpty(activeEmbeddedView.CustomTitle) ? activeEmbeddedView.StandardTitle : activeEmbeddedView.CustomTitle);
            popover.ContentViewController = renameTabViewController;
            popover.Delegate = new PopoverDelegate(activeEmbeddedView, renameTabViewController);
            // The popover takes its size from the controller's view frame, so the view must be
            // loaded and sized before this line.
            popover.ContentSize = popover.ContentViewController.View.Frame.Size;
            popover.Animates = true;
            // Transient behavior lets AppKit close the popover when the user interacts outside it,
            // which then runs the delegate's DidClose.
            popover.Behavior = AppKit.NSPopoverBehavior.Transient;

            // The popover is anchored to the active tab's button. If there is no button, it is
            // never shown, the delegate never runs and the title stays unchanged.
            var popoverAnchor = EmbeddedViewManager.ActiveMdiChildButton;

            if (popoverAnchor != null)
            {
                popover.Show(new CoreGraphics.CGRect(0, 0, 0, 0), popoverAnchor, AppKit.NSRectEdge.MaxYEdge);
            }
        }

        [Export("MnuRunTypingMacro_Click:")]
        private void MnuRunTypingMacro_Click(NSObject sender) => MnuRunTypingMacro_Click((object)sender, EventArgs.Empty);

        /// <summary>
        /// Runs the current connection's typing macro in Shared script mode and passes null as the
        /// third argument.
        /// </summary>
        private void MnuRunTypingMacro_Click(object sender, EventArgs eventArgs)
        {
            ActionManager.ExecuteTypingMacro(EmbeddedViewManager.CurrentConnection, ExecuteMacroScriptMode.Shared, null);
        }

        [Export("mnuSaveConnectionAs_Click:")]
        private void mnuSaveConnectionAs_Click(NSObject sender) => mnuSaveConnectionAs_Click((object)null, EventArgs.Empty);

        /// <summary>
        /// Needs a current connection and edit rights on it. When rights are denied, the
        /// access-denied result is shown and nothing is added. Otherwise a clone of the connection
        /// is added through ActionManager rather than the open connection itself.
        /// </summary>
        private void mnuSaveConnectionAs_Click(object sender, EventArgs e)
        {
            if (EmbeddedViewManager.CurrentConnection == null)
            {
                return;
            }

            var canSave = SecurityManager.CanEdit(EmbeddedViewManager.CurrentConnection);
            if (!canSave.Result)
            {
                Kernel.UIService.ShowAccessDenied(canSave);

                return;
            }

            ActionManager.AddConnection(EmbeddedViewManager.CurrentConnection.Clone(false, true), true, true, false);
        }

        private void MnuSetBookmarkOnClick(object sender, EventArgs eventArgs)
        {
        }

        private void mnuShowFooter_Click(object sender, EventArgs e)
        {
        }

        private void mnuSpecialCommand_DropDownOpening(object sender, EventArgs e)
        {
        }

        [Export("MnuSplitHorizontallyClick:")]
        private void MnuSplitHorizontallyClick(NSObject sender) => MnuSplitHorizontallyClick((object)sender, EventArgs.Empty);

        /// <summary>
        /// Splits the active MDI host's tab view. False selects a horizontal split, and
        /// MnuSplitVerticallyClick passes true. Nothing happens when there is no active host.
        /// </summary>
        private void MnuSplitHorizontallyClick(object sender, EventArgs e)
        {
            var splittableForm = EmbeddedViewManager.ActiveMdiHost;

            if (splittableForm != null)
            {
                splittableForm.SplitTabView(/*splitVertically =*/ false);
            }
        }

        [Export("MnuSplitVerticallyClick:")]
        private void MnuSplitVerticallyClick(NSObject sender) => MnuSplitVerticallyClick((object)sender, EventArgs.Empty);

        private void MnuSplitVerticallyClick(object sender, EventArgs e)
        {
            var splittableForm = EmbeddedViewManager.ActiveMdiHost;

            if (splittableForm != null)
            {
                splittableForm.SplitTabView(/*splitVertically =*/ true);
            }
        }

        [Export("MnuTogglePinned_Click:")]
        private void MnuTogglePinned_Click(NSObject sender) => MnuTogglePinned_Click((object)sender, EventArgs.Empty);

        /// <summary>
        /// Toggles the pin flag on the current connection, then refreshes all flags so the check
        /// mark matches. Any value other than True becomes True, so a connection with False or
        /// another value is pinned on the first click and unpinned on the next.
        /// </summary>
        private void MnuTogglePinned_Click(object sender, EventArgs e)
        {
            var conn = EmbeddedViewManager.CurrentConnection;

            if (conn == null)
            {
                return;
            }

            if (conn.PinEmbeddedMode == DefaultBoolean.True)
            {
                conn.PinEmbeddedMode = DefaultBoolean.False;
            }
            else
            {
                conn.PinEmbeddedMode = DefaultBoolean.True;
            }

            SetControlStates();
        }

        /// <summary>
        /// Carries the edited tab and the rename controller into the popover's close callback, so
        /// the rename is applied only once the popover is dismissed.
        /// </summary>
        private class PopoverDelegate : AppKit.NSPopoverDelegate
        {
            private readonly IEmbeddedContainerView frmEmbeddedContainer;
            private readonly RenameTabViewController renameTabViewController;

            public PopoverDelegate(IEmbeddedContainerView frmEmbeddedContainer, RenameTabViewController renameTabViewController)
            {
                this.frmEmbeddedContainer = frmEmbeddedContainer;
                this.renameTabViewController = renameTabViewController;
            }

            /// <summary>
            /// The controller's Name is written to the tab's CustomTitle unless the rename was
            /// canceled. A canceled rename leaves the title as it was.
            /// </summary>
            public override void DidClose(NSNotification notification)
            {
                if (!renameTabViewController.Canceled)
                {
                    frmEmbeddedContainer.CustomTitle = renameTabViewController.Name;
                }
            }
        }
    }
}
