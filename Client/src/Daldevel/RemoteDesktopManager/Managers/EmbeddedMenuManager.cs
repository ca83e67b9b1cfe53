/*
 * Builds the pop-up actions menu for an embedded remote session view, plus a settings sub-menu
 * with a full-screen toggle and RDP sizing toggles. The constructor configures the shared action
 * buttons once. GetActionsMenu then turns the Menus grouping into Gtk menu items through the
 * recursive FillMenu, attaches the view's special commands and builds the settings sub-menu.
 * GetActionsMenu stores the view in a field that every event handler here reads, so it has to run
 * before any of those handlers can fire. The check items of the settings menu are rebuilt on each
 * call, and the handlers act on the most recently built ones.
 */
using System;
using System.Collections.Generic;
using Client.Actions;
using Client.Utils;
using Client.Views.Controls;
using Client.Views.Controls.Ribbon;
using Client.Views.Embedded;
using Client.Windows;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gdk;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class EmbeddedMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Backing field for Source; while it is null, Source falls back to the main window.
        /// </summary>
        private IConnectionSource source;
        /// <summary>
        /// Set by GetActionsMenu and read by OnFullScreen, OnSpecialCommand and
        /// OnToggleSizingChange, so those handlers act on the view the menu was last built for.
        /// </summary>
        private BaseEmbeddedView embeddedView;

        /// <summary>
        /// Every action button is created as ControlType.Button, so FillMenu renders it as a
        /// MainMenuItem with an image and never as a check or radio item.
        /// </summary>
        public readonly ControlActionButton MnuAddToBroadcast = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuBookmark = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuBroadcastInput = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuClipboard = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuCopyFromDistantMachine =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuDisconnect = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuDisconnectAll = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuDisconnectAllExceptCurrent =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuDuplicate = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuForceLogOff = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuGotoBookmark1 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark2 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark3 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark4 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark5 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark6 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark7 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark8 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuGotoBookmark9 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuHideCurrent = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuLocateInEntryList = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuLogOff = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuManageBroadcast = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuPasteToDistantMachine =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuProperties = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuReconnect = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuReconnectAll = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuRemoveFromBroadcast = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuRenameTab = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuRunTypingMacro = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSaveConnectionAs = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuScreenshot = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuScreenshotToClipboard =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuScreenshotToFile = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuScreenshotToFileAndOpen =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuSetBookmark1 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark2 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark3 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark4 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark5 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark6 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark7 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark8 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSetBookmark9 = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSettings = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSpecialCommand = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSplitHorizontally = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuSplitVertically = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuToggleDocked = new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuToggleFullWorkAreaScreen =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuToggleKeyboardRedirection =
            new ControlActionButton(ControlType.Button, true);

        public readonly ControlActionButton MnuTogglePinned = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuToggleUndocked = new ControlActionButton(ControlType.Button, true);
        public readonly ControlActionButton MnuTypeClipboard = new ControlActionButton(ControlType.Button, true);
        /// <summary>
        /// Recreated by every GetSettingsMenu call. The two sizing items are only assigned for an
        /// RDP view with an RDPConfigured connection, and their Toggled handler is only attached in
        /// that case.
        /// </summary>
        private CheckMenuItem mnuToggleFullscreen;
        private CheckMenuItem mnuToggleSmartResolution;
        private CheckMenuItem mnuToggleSmartSizing;

        /// <summary>
        /// Button names, texts, icons and action states are set once here, before any menu is built
        /// from them.
        /// </summary>
        public EmbeddedMenuManager()
        {
            InitMenus();
        }

        /// <summary>
        /// Each inner list becomes one section of the menu, so six sections give five separators.
        /// Reconnect and LogOff share a section, as do Clipboard and SpecialCommand. A new array is
        /// built on every read, so callers cannot change the grouping itself.
        /// </summary>
        public List<ControlActionButton>[] Menus
            => new List<ControlActionButton>[]
            {
                new() {MnuDisconnect}, new() {MnuLocateInEntryList},
                new() {MnuReconnect, MnuLogOff}, new() {MnuSettings},
                new() {MnuBroadcastInput}, new() {MnuClipboard, MnuSpecialCommand}
            };


        /// <summary>
        /// Setting null restores the fallback to UIManager.FrmMain, so the getter never returns
        /// null unless FrmMain is null.
        /// </summary>
        public IConnectionSource Source
        {
            get => source ?? UIManager.FrmMain;
            set => source = value;
        }

        public Menu GetActionsMenu(ConnectionEngine engine, BaseEmbeddedView embeddedView)
        {
            EngineCurrencyManager.AssertNotNull(ref engine, true);

            // Stored before anything is built, because the handlers attached below and in
            // GetSettingsMenu read this field when they fire.
            this.embeddedView = embeddedView;

            Menu menu = new Menu { Visible = true, Sensitive = true };
            // The buttons come from the Menus of the manager held by UIManager, while the
            // special-command and settings steps below use this instance's buttons.
            FillMenu(engine, menu, UIManager.EmbeddedMenuManager.Menus, Source);

            // Each special command item is made visible and wired to OnSpecialCommand, which runs
            // the command named by the item's Name.
            var specialCommands = embeddedView.GetSpecialCommands();

            foreach (var item in specialCommands)
            {
                item.Visible = true;
                item.Sensitive = true;
                item.Activated += OnSpecialCommand;
            }

            MnuSpecialCommand.AddSubMenuItems(specialCommands);
            // The special-command entry stays in the menu but is hidden when the view offers no
            // commands.
            MnuSpecialCommand.Widget.Visible = specialCommands.Length != 0;

            // Called only after every item's visibility, including the special-command entry, has
            // been set above.
            WidgetUtils.SetSeparatorStates(menu);

            // Whether the settings button was rendered as a menu item or a ribbon button, it gets
            // a freshly built settings menu; any other widget type gets none.
            switch (MnuSettings.Widget)
            {
                case MenuItem menuItem:
                    menuItem.Submenu = GetSettingsMenu(embeddedView, Source);
                    break;
                case RibbonMenuToolButton ribbonMenuToolButton:
                    ribbonMenuToolButton.Menu = GetSettingsMenu(embeddedView, Source);
                    break;
            }

            return menu;
        }

        private static bool ShowFullScreenToggle(IConnectionSource source)
        {
            // True whenever the work-area toggle would show, and also for a PluginProxy connection
            // whose SubMode is 0.
            return ShowFullScreenWorkAreaToggle(source) ||
                   (source.CurrentConnection?.ConnectionType == ConnectionType.PluginProxy &&
                    source.CurrentConnection?.SubMode == 0);
        }

        private static bool ShowFullScreenWorkAreaToggle(IConnectionSource source)
        {
            // A null connection gives false. RDPConfigured always qualifies, while TelnetSsh and
            // VNC qualify only when the globally current embedded view is an EmbeddedVNCView,
            // whatever view was passed in.
            return source.CurrentConnection != null &&
                   (source.CurrentConnection.ConnectionType == ConnectionType.RDPConfigured ||
                    ((source.CurrentConnection.ConnectionType == ConnectionType.TelnetSsh ||
                      source.CurrentConnection.ConnectionType == ConnectionType.VNC) &&
                     EmbeddedViewManager.CurrentEmbeddedView is EmbeddedVNCView));
        }

        private Menu GetSettingsMenu(BaseEmbeddedView view, IConnectionSource source)
        {
            var menu = new Menu();
            // Checked only when the view sits in its own Gtk window, not MainWindow, and that
            // window's Gdk state has the Fullscreen flag set. A view docked in the main window
            // always starts unchecked.
            mnuToggleFullscreen = new CheckMenuItem(UIResources.mnuToggleFullscreen)
            {
                Active = view?.Toplevel is Gtk.Window window && window is not MainWindow &&
                         (window.Window.State & Gdk.WindowState.Fullscreen) == Gdk.WindowState.Fullscreen,
                Visible = ShowFullScreenToggle(source),
                Sensitive = true
            };
            menu.Add(mnuToggleFullscreen);
            // Subscribed after Active is set, so the initial value does not trigger OnFullScreen.
            mnuToggleFullscreen.Toggled += OnFullScreen;

            // Smart sizing and smart resolution items exist only for an RDP view whose current
            // connection is RDPConfigured; other views get a menu holding just the full-screen
            // item.
            if (view is EmbeddedRDPView freEmbeddedRDP &&
                source.CurrentConnection?.ConnectionType == ConnectionType.RDPConfigured)
            {
                // Shows the view's current smart sizing state, but can be changed only at zoom
                // level 100; at 150, for example, it is shown greyed out.
                mnuToggleSmartSizing = new CheckMenuItem(UIResources.mnuToggleSmartSizing)
                {
                    Active = freEmbeddedRDP.SmartSizing,
                    Visible = true,
                    Sensitive = source.CurrentConnection.RDP.ZoomLevel == 100
                };
                menu.Add(mnuToggleSmartSizing);

                mnuToggleSmartResolution = new CheckMenuItem(UIResources.mnuToggleSmartResolution)
                {
                    Active = freEmbeddedRDP.SmartResolution,
                    Visible = true,
                    Sensitive = true
                };
                menu.Add(mnuToggleSmartResolution);

                // Both handlers are attached after the initial Active values are set, so building
                // the menu does not change the display mode.
                mnuToggleSmartSizing.Toggled += OnToggleSizingChange;
                mnuToggleSmartResolution.Toggled += OnToggleSizingChange;
            }

            return menu;
        }

        private void InitClipboardMenus()
        {
            MnuClipboard.Name = "MnuClipboard";
            MnuClipboard.Text = UIResources.lblClipboard;
            // One drop-down section holding only the type-clipboard action.
            MnuClipboard.DropDownItems = new List<ControlActionButton>[] { new() { MnuTypeClipboard } };

            MnuTypeClipboard.SvgName = SvgNames.Clipboard;
            MnuTypeClipboard.Name = "MnuTypeClipboard";
            MnuTypeClipboard.Text = UIResources.mnuTypeClipboard;
            MnuTypeClipboard.ActionState = ActionStateManager.TypeClipboardState;
        }

        /// <summary>
        /// Configures only the buttons placed in Menus and their drop-downs; the remaining buttons
        /// keep the state set at construction.
        /// </summary>
        private void InitMenus()
        {
            MnuReconnect.SvgName = SvgNames.Reconnect;
            MnuReconnect.Name = "mnuReconnect";
            MnuReconnect.Text = UIResources.mnuReconnect;
            MnuReconnect.ActionState = ActionStateManager.ReconnectState;

            MnuLocateInEntryList.SvgName = SvgNames.Navigation;
            MnuLocateInEntryList.Name = "MnuLocateInSessionList";
            MnuLocateInEntryList.Text = UIResources.lblSelectInNavigationPane;

            MnuLogOff.SvgName = SvgNames.LogOff;
            MnuLogOff.Name = "MnuLogOff";
            MnuLogOff.Text = UIResources.lblLogOff;
            MnuLogOff.ActionState = ActionStateManager.LogOffState;

            MnuDisconnect.SvgName = SvgNames.Close;
            MnuDisconnect.Name = "mnuDisconnect";
            MnuDisconnect.Text = UIResources.mnuDisconnect;
            MnuDisconnect.ActionState = ActionStateManager.CloseSessionState;

            // Settings gets no ActionState; its sub-menu comes from GetSettingsMenu each time the
            // actions menu is built.
            MnuSettings.Name = "mnuSettings";
            MnuSettings.Text = UIResources.lblSettings + "...";

            MnuSpecialCommand.Name = "mnuSpecialCommand";
            MnuSpecialCommand.Text = UIResources.mnuSpecialCommand;
            // Starts with one empty section; GetActionsMenu adds the view's commands through
            // AddSubMenuItems.
            MnuSpecialCommand.DropDownItems = new[] { new List<ControlActionButton>() };

            MnuBroadcastInput.Name = "mnuBroadcastInput";
            MnuBroadcastInput.Text = UIResources.mnuBroadcastInput;
            // The three broadcast actions form a single section of the broadcast drop-down.
            MnuBroadcastInput.DropDownItems = new List<ControlActionButton>[]
            {
                new() { MnuAddToBroadcast, MnuRemoveFromBroadcast, MnuManageBroadcast }
            };

            MnuAddToBroadcast.Name = "mnuAddToBroadcast";
            MnuAddToBroadcast.Text = UIResources.mnuAddToBroadcast;
            MnuAddToBroadcast.ActionState = ActionStateManager.AddToBroadcastState;

            MnuRemoveFromBroadcast.Name = "mnuRemoveFromBroadcast";
            MnuRemoveFromBroadcast.Text = UIResources.mnuRemoveFromBroadcast;
            MnuRemoveFromBroadcast.ActionState = ActionStateManager.RemoveFromBroadcastState;

            MnuManageBroadcast.Name = "mnuManageBroadcast";
            MnuManageBroadcast.Text = UIResources.mnuManageBroadcast;
            MnuManageBroadcast.ActionState = ActionStateManager.BroadcastCommandsState;


            InitClipboardMenus();
        }

        /// <summary>
        /// One section per inner list, with a separator before every section but the first. Each
        /// button gets its menu item (check or radio item for a toggle or radio button, a sub-menu for
        /// its drop-down items) and its states for the engine and the source, as the session menu
        /// fills its own.
        /// </summary>
        private static void FillMenu(ConnectionEngine engine, Menu menu, List<ControlActionButton>[] itemDropDownItems, IConnectionSource source)
        {
            // Computed once for this menu level and shared by its items; each recursive call for a
            // sub-menu computes its own.
            var states = new ConnectionControlStates(engine, source);

            for (int i = 0; i < itemDropDownItems.Length; i++)
            {
                if (i != 0)
                {
                    menu.Add(new SeparatorMenuItem() { Visible = true });
                }

                foreach (ControlActionButton data in itemDropDownItems[i])
                {
                    // Toggle maps to a check item and Radio to a radio item, both without an
                    // image. Any other type, including Button, becomes a MainMenuItem whose image
                    // is the button's small ribbon image cast to a Pixbuf.
                    MenuItem item = data.ControlType switch
                    {
                        ControlType.Toggle => new CheckMenuItem(data.Text) { Name = data.Name, Visible = true, Sensitive = true },
                        ControlType.Radio => new RadioMenuItem(data.Text) { Name = data.Name, Visible = true, Sensitive = true },
                        _ => new MainMenuItem { Label = data.Text, Image = new Image((Pixbuf)data.RibbonSmallImage) }
                    };

                    // Only MainMenuItems get sub-menus, so a toggle or radio button with drop-down
                    // items shows none. The recursion follows nested drop-downs to any depth.
                    if (item is MainMenuItem mainItem && data.DropDownItems is { Length: > 0 })
                    {
                        var subMenu = new Menu() { Visible = true, Sensitive = true };
                        mainItem.Submenu = subMenu;

                        FillMenu(engine, subMenu, data.DropDownItems, source);
                    }

                    // The button's Widget is replaced by the new item on every build, so the
                    // button tracks the most recently built menu.
                    data.Widget = item;
                    data.SetControlState(source, states);
                    data.ChangeSource(source);
                    menu.Add(item);
                }
            }
        }

        /// <summary>
        /// The full-screen toggle of the settings sub-menu: the embedded view's window enters or
        /// leaves full screen as the item is checked.
        /// </summary>
        private void OnFullScreen(object sender, EventArgs args)
        {
            // Does nothing when no view has been stored yet.
            embeddedView?.ToggleFullScreen(mnuToggleFullscreen.Active);
        }

        private void OnSpecialCommand(object sender, EventArgs args)
        {
            // The command is identified by the item's Name; senders that are not menu items are
            // ignored.
            if (sender is not MenuItem menuItem)
                return;
            embeddedView.ExecuteSpecialCommand(menuItem.Name);
        }

        private void OnToggleSizingChange(object sender, EventArgs args)
        {
            // Keeps the two items mutually exclusive: when both end up checked, the other item is
            // cleared. Its handler is detached while clearing it so the change does not re-enter
            // this method. For example, with sizing on and resolution then checked, sizing becomes
            // !true, false.
            if (mnuToggleSmartSizing.Active && mnuToggleSmartResolution.Active)
            {
                if (sender == mnuToggleSmartSizing)
                {
                    mnuToggleSmartResolution.Toggled -= OnToggleSizingChange;
                    mnuToggleSmartResolution.Active = !mnuToggleSmartSizing.Active;
                    mnuToggleSmartResolution.Toggled += OnToggleSizingChange;
                }
                else
                {
                    mnuToggleSmartSizing.Toggled -= OnToggleSizingChange;
                    mnuToggleSmartSizing.Active = !mnuToggleSmartResolution.Active;
                    mnuToggleSmartSizing.Toggled += OnToggleSizingChange;
                }
            }

            // The checkboxes may already have changed above, but only an RDPConfigured connection
            // has its mode applied and saved.
            var connection = embeddedView.Connection;

            if (connection is not { ConnectionType: ConnectionType.RDPConfigured })
                return;

            // Smart sizing takes precedence over smart resolution, and with neither active the
            // mode falls back to WorkArea. For example, turning on smart sizing while smart
            // resolution is on turns resolution off and gives SmartSizing.
            var mode = RDPScreenSizingMode.WorkArea;

            if (mnuToggleSmartSizing.Active)
                mode = RDPScreenSizingMode.SmartSizing;
            else if (mnuToggleSmartResolution.Active)
                mode = RDPScreenSizingMode.SmartResolution;

            if (embeddedView is EmbeddedRDPView freEmbeddedRDP)
            {
                // The view's display mode is changed through ThreadManager.Invoke, and then the
                // same mode is stored on the connection's RDP settings. A view that is not an
                // EmbeddedRDPView gets neither step.
                ThreadManager.Invoke(() => { freEmbeddedRDP.ChangeDisplayMode(mode); },
                    false, false);

                connection.RDP.ScreenSizingMode = mode;
            }
        }
    }
}
