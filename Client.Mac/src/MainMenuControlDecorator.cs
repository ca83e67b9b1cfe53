/*
 * Builds the macOS menu bar from the shared cross-platform menu model in Kernel.MainMenuManager
 * and installs it as the application's main menu. Initialize builds each top-level menu in a fixed
 * order, registers every named leaf item with ShortcutManager under a dotted parent path, and then
 * applies the saved shortcut preferences. The Actions and Admin top-level items are inserted into
 * and removed from the bar as conditions change: Actions follows the active embedded view, and
 * Admin follows a key-value observer on MnuAdmin's Visible property. Nested NSMenuDelegate classes
 * refresh control states, or rebuild submenu contents, each time AppKit is about to show a menu.
 */
namespace Daldevel.RemoteDesktopManager
{
    using AppKit;
    using Client;
using Daldevel.Images;
    using Daldevel.RemoteDesktopManager.Decorators;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;
    using Foundation;
    using Newtonsoft.Json.Linq;
    using ObjCRuntime;
    using System;
    using System.Linq;

    /// <summary>
    /// Owns the root NSMenu and the observer and event subscriptions that keep it in sync;
    /// Initialize must run before the other public members have a menu to work on.
    /// </summary>
    public class MainMenuControlDecorator : BaseControlDecorator
    {
        /// <summary>
        /// Root menu bar; every top-level item is added here and the whole menu is handed to
        /// NSApplication in Initialize.
        /// </summary>
        private readonly NSMenu _nsMenu = new NSMenu("Main");

        /// <summary>
        /// Kept so the Actions item can be removed from and reinserted into the bar without
        /// rebuilding it.
        /// </summary>
        private NSMenuItem _nsMenuItemActions;
        /// <summary>
        /// Kept so UpdateAdminMenu can detach and reinsert the Admin item as MnuAdmin's visibility
        /// changes.
        /// </summary>
        private NSMenuItem _nsMenuItemAdmin;
        /// <summary>
        /// Anchor for reinserting the Actions item: it goes back directly before Edit, which is
        /// where it was first added.
        /// </summary>
        private NSMenuItem _nsMenuItemEdit;
        /// <summary>
        /// Set only at the end of Initialize, so Dispose removes the key-value observer only if it
        /// was actually registered.
        /// </summary>
        private bool _nsObservers;

        /// <summary>
        /// Anchor for reinserting the Admin item directly before Tools.
        /// </summary>
        private NSMenuItem _nsMenuItemTools;

        public MainMenuControlDecorator()
        {
        }

        /// <summary>
        /// Must be called once before the menu is used: it builds the menus, wires change
        /// notifications, installs the bar, and applies shortcut preferences.
        /// </summary>
        public void Initialize()
        {
            // Refreshes the managed items' states before BuildMainMenu copies titles and structure
            // out of them.
            Kernel.MainMenuManager.SetControlStates();
            // Builds every top-level menu and registers each named item with ShortcutManager; all
            // registration must be complete before ApplyPreferences runs below.
            BuildMainMenu();

            (Kernel.MainMenuManager.MnuAdmin as NSObject).AddObserver(this, "Visible".ToNSString(),
                NSKeyValueObservingOptions.New, IntPtr.Zero);

            // Each switch of the active host re-evaluates whether the Actions menu belongs in the
            // bar.
            EmbeddedViewManager.ActiveMdiHostChanged += EmbeddedViewManagerActiveMdiHostChanged;

            // Installs the finished bar; AppKit shows whatever menu is assigned here.
            NSApplication.SharedApplication.MainMenu = _nsMenu;
            // Runs after every AddShortcut call made during the build, so saved preferences can
            // reach all registered items.
            Services.ShortcutManager.ApplyPreferences();
            _nsObservers = true;
        }

        /// <summary>
        /// Key-value observing callback. Only the Visible change on MnuAdmin is handled here; every
        /// other notification is passed to the base implementation.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change,
            nint context)
        {
            // Reference comparison against the managed Admin item; notifications about any other
            // object fall through to the base call.
            if (observedObject == Kernel.MainMenuManager.MnuAdmin)
            {
                if ((string)keyPath == "Visible")
                {
                    // Returns without calling the base, since this notification comes from the
                    // observer this class registered itself.
                    UpdateAdminMenu();
                    return;
                }
            }

            base.ObserveValue(keyPath, observedObject, change, context);
        }

        /// <summary>
        /// Public way to force the Actions menu check, for example after contextual actions change
        /// without the active host changing.
        /// </summary>
        public void UpdateMainMenu()
        {
            EmbeddedViewManagerActiveMdiHostChanged();
        }


        /// <summary>
        /// Undoes what Initialize set up: the Visible observer (only if it was registered) and the
        /// ActiveMdiHostChanged subscription.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_nsObservers)
            {
                (Kernel.MainMenuManager.MnuAdmin as NSObject).RemoveObserver(this, "Visible", IntPtr.Zero);
            }

            // Removing a handler that was never added is a no-op in C#, so this line is harmless
            // when Initialize never ran.
            EmbeddedViewManager.ActiveMdiHostChanged -= EmbeddedViewManagerActiveMdiHostChanged;

            // Base disposal runs last, after the observer and event handler that refer to this
            // object are gone.
            base.Dispose(disposing);
        }


        /// <summary>
        /// Clears the bar, then adds top-level menus left to right in the order they appear.
        /// Actions is added before Edit and Admin before Tools, which matches the anchors the two
        /// toggle methods later use when they reinsert those items.
        /// </summary>
        private void BuildMainMenu()
        {
            // Starts from an empty bar so the add calls below fully define its contents.
            _nsMenu.RemoveAllItems();

            BuildAppMenu();
            BuildFileMenu();
            AddActions();
            AddEdit();

            AddView();
            AddEntry();

            BuildAdmin();
            BuildTools();
            AddWindow();

            BuildHelp();
        }

        /// <summary>
        /// Adds the Actions top-level item with an empty submenu; MainMenuControlDecorator_Actions
        /// fills it each time it is about to open.
        /// </summary>
        private void AddActions()
        {
            _nsMenuItemActions = _nsMenu.AddItem(UIResources.mnuActions);
            _nsMenuItemActions.Submenu = new NSMenu(UIResources.mnuActions);
            _nsMenuItemActions.Submenu.Delegate = new MainMenuControlDecorator_Actions();
            // Applies the visibility rule immediately. During the first build Edit does not exist
            // yet, so if the item should be hidden it is simply removed; otherwise it stays at the
            // end, right where Edit will follow.
            EmbeddedViewManagerActiveMdiHostChanged();
        }

        /// <summary>
        /// Adds the Admin top-level item whose submenu is filled on demand by
        /// MainMenuControlDecorator_Admin; here the build only registers the admin items'
        /// shortcuts.
        /// </summary>
        private void BuildAdmin()
        {
            _nsMenuItemAdmin = _nsMenu.AddItem(UIResources.mnuAdmin);
            _nsMenuItemAdmin.Submenu = new NSMenu(UIResources.mnuAdmin);
            _nsMenuItemAdmin.Submenu.Delegate = new MainMenuControlDecorator_Admin();

            // Registers each admin item under the administration path so it gets a shortcut entry,
            // even though the visible submenu is rebuilt from clones when it opens.
            Kernel.MainMenuManager.MnuAdmin.DropDownItems.ForEach(mnuAdmin =>
            {
                var menu = AddMenu(mnuAdmin, UIResources.mnuAdministration);
            });

            // Sets the item's initial presence in the bar from MnuAdmin.Visible; on the first
            // build Tools is not added yet, so a visible Admin simply stays in place.
            UpdateAdminMenu();
        }

        /// <summary>
        /// Builds the application (first) menu from a mix of managed items and standard
        /// NSApplication actions, then attaches it to the bar's first item.
        /// </summary>
        private void BuildAppMenu()
        {
            var nsMenuItem = _nsMenu.AddItem(ApplicationManager.ApplicationName);
            var nsMenu = new NSMenu(ApplicationManager.ApplicationName);

            // Before the menu opens, the delegate calls SetApplicationControlStates so the enabled
            // and visible states of the managed items are current.
            nsMenu.Delegate = new MainMenuControlDecorator_Delegate(Kernel.MainMenuManager.SetApplicationControlStates);
            // Registers the menu with NSApplication through the setAppleMenu: selector, run on the
            // current thread and waiting until it completes.
            NSApplication.SharedApplication.PerformSelector(new Selector("setAppleMenu:"),
                NSThread.Current, nsMenu, true);

            NSMenuItem nsMenuItem1;
            // Registers the managed item's shortcut; the title is then copied from the managed
            // item's Text before it is placed in the menu.
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuAbout, ApplicationManager.ApplicationName);
            nsMenuItem1.Title = Kernel.MainMenuManager.MnuAbout.Text;
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuCheckVersion, ApplicationManager.ApplicationName);
            nsMenuItem1.Title = Kernel.MainMenuManager.MnuCheckVersion.Text;
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuRegisterVersion, ApplicationManager.ApplicationName);
            nsMenuItem1.Title = Kernel.MainMenuManager.MnuRegisterVersion.Text;
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            // Options is placed directly without AddMenu(IToolStripMenuItem), so its key
            // equivalent is set by hand and it is registered through the name-based overload
            // instead.
            nsMenuItem1 = (ToolStripMenuItem)Kernel.MainMenuManager.MnuOptions;
            nsMenuItem1.Title = Kernel.MainMenuManager.MnuOptions.Text;
            // With the default Command modifier this gives Command-comma; it is set before
            // registration, so the registered item already carries it.
            nsMenuItem1.KeyEquivalent = ",";
            AddMenu(nsMenuItem1, ApplicationManager.ApplicationName,
                ((IManagedMenuItem)Kernel.MainMenuManager.MnuOptions).Name);
            nsMenu.AddItem(nsMenuItem1);

            // A local wrapper item titled from resources takes the managed Default Settings
            // submenu, and AddMenu registers that submenu's leaf items under the application path.
            var nsMenuItemDefaultSettings = nsMenu.AddItem(UIResources.gbDefaultSettings);
            nsMenu.SetSubmenu(((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuDefaultSettings,
                ApplicationManager.ApplicationName)).Submenu, nsMenuItemDefaultSettings);

            // My Account Info is added only when running as Remote Desktop Manager.
            if (Kernel.ApplicationService.IsRemoteDesktopManager)
            {
                nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuMyAccountInfo, ApplicationManager.ApplicationName);
                nsMenuItem1.Title = Kernel.MainMenuManager.MnuMyAccountInfo.Text;
                nsMenu.AddItem(nsMenuItem1);
            }

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            // An empty submenu handed to NSApplication as its Services menu; AppKit fills it with
            // the system services.
            var nsMenuItemServices = nsMenu.AddItem(UIResources.mnuServices);
            var menuService = new NSMenu(UIResources.mnuServices);
            nsMenu.SetSubmenu(menuService, nsMenuItemServices);
            NSApplication.SharedApplication.ServicesMenu = menuService;

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            // Hide uses the standard hide: action with Command-H and is registered under the name
            // mnuAppHide.
            nsMenuItem1 = AddMenu(nsMenu.AddItem(
                string.Format(MsgResources.HideX, ApplicationManager.ApplicationName),
                new Selector("hide:"), "h"), ApplicationManager.ApplicationName, "mnuAppHide");

            // Hide Others shares the H key with Hide; the mask below makes it Command-Option-H so
            // the two do not clash.
            nsMenuItem1 = nsMenu.AddItem(UIResources.mnuHideOthers,
                new Selector("hideOtherApplications:"),
                "h");
            nsMenuItem1.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                    NSEventModifierMask.NSEventModifierFlagOption;
            var mnuHideOthers = AddMenu(nsMenuItem1, ApplicationManager.ApplicationName, "mnuHideOthers");

            // Show All has no key equivalent; it is registered only so it gets an identifier and a
            // shortcut entry.
            nsMenuItem1 =
                AddMenu(nsMenu.AddItem(UIResources.mnuShowAll, new Selector("unhideAllApplications:")),
                    ApplicationManager.ApplicationName, "mnuAppShowAll");

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            // Exit is handled like Options: a title from the managed item, Command-Q, and
            // registration under the managed item's Name.
            nsMenuItem1 = (ToolStripMenuItem)Kernel.MainMenuManager.MnuExit;
            nsMenuItem1.Title = Kernel.MainMenuManager.MnuExit.Text;
            nsMenuItem1.KeyEquivalent = "q";
            AddMenu(nsMenuItem1, ApplicationManager.ApplicationName,
                ((IManagedMenuItem)Kernel.MainMenuManager.MnuExit).Name);
            nsMenu.AddItem(nsMenuItem1);

            // The submenu is attached only after it is fully populated.
            nsMenuItem.Submenu = nsMenu;
        }

        private void AddDeveloper()
        {
            var nsMenuItem = _nsMenu.AddItem("Developer");
            var nsMenu = new NSMenu("Developer");
            var developerMenuItem = nsMenu.AddItem(UIResources.mnuViewVisualDebugger,
                new Selector("OnViewVisualDebugger:"));
            
            _nsMenu.SetSubmenu(nsMenu, nsMenuItem);
        }

        /// <summary>
        /// Builds the Edit menu from standard AppKit action selectors with no target, so each is
        /// sent along the responder chain to whichever control has focus.
        /// </summary>
        private void AddEdit()
        {
            _nsMenuItemEdit = _nsMenu.AddItem(UIResources.mnuEdit);
            var nsMenu = new NSMenu(UIResources.mnuEdit);

            // AddItem with a key equivalent uses the Command modifier by default, so this is
            // Command-Z.
            var nsMenuItem = AddMenu(nsMenu.AddItem(UIResources.mnuUndo, new Selector("undo:"), "z"),
                UIResources.mnuEdit, "mnuUndo");

            // Redo reuses Z, and the mask below makes it Command-Shift-Z to keep it apart from
            // Undo.
            var mnuRedo = nsMenu.AddItem(UIResources.mnuRedo, new Selector("redo:"), "z");
            mnuRedo.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                NSEventModifierMask.NSEventModifierFlagShift;
            var nsMenuItemMuRedo = AddMenu(mnuRedo, UIResources.mnuEdit, "mnuMuRedo");

            nsMenu.AddItem(NSMenuItem.SeparatorItem);

            var nsMenuItemCut = AddMenu(nsMenu.AddItem(UIResources.mnuCut, new Selector("cut:"), "x"),
                UIResources.mnuEdit, "mnuCut");

            var nsMenuItemCopy = AddMenu(nsMenu.AddItem(UIResources.mnuCopy, new Selector("copy:"), "c"),
                UIResources.mnuEdit, "mnuCopy");

            var nsMenuItemPaste = AddMenu(nsMenu.AddItem(UIResources.mnuPaste, new Selector("paste:"), "v"),
                UIResources.mnuEdit, "mnuPaste");

            // Command-Option-V. Marking it Alternate makes AppKit show it in place of the
            // preceding Paste item while Option is held, so the two share one row.
            var nsMenuItemMove = nsMenu.AddItem(UIResources.mnuMove, new Selector("pasteAsPlainText:"), "v");
            nsMenuItemMove.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                       NSEventModifierMask.NSEventModifierFlagOption;
            nsMenuItemMove.Alternate = true;
            var nsMenuItemMuPaste = AddMenu(nsMenuItemMove, UIResources.mnuEdit, "mnuMuPaste");

            // Same selector with Command-Shift-Option-V; it is not marked Alternate, so it shows
            // as its own row.
            nsMenuItemMove = nsMenu.AddItem(UIResources.mnuPasteAndMatchStyle, new Selector("pasteAsPlainText:"), "v");
            nsMenuItemMove.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                       NSEventModifierMask.NSEventModifierFlagShift |
                                                       NSEventModifierMask.NSEventModifierFlagOption;
            var nsMenuItemMuPasteAndMatchStyle =
                AddMenu(nsMenuItemMove, UIResources.mnuEdit, "mnuMuPasteAndMatchStyle");

            // Delete uses a control character as its key equivalent rather than a printable key.
            var nsMenuItemDelete = AddMenu(nsMenu.AddItem(UIResources.butDelete, new Selector("delete:"),
                    char.ConvertFromUtf32(0x0000007f)),
                UIResources.mnuEdit, "mnuDelete");

            var nsMenuItemSelectAll = AddMenu(nsMenu.AddItem(UIResources.mnuSelectAllWithoutAmpersand,
                    new Selector("selectAll:"), "a"),
                UIResources.mnuEdit, "mnuSelectAll");

            nsMenu.AddItem(NSMenuItem.SeparatorItem);

            // The local variable is reused to hold the wrapper item for the Find submenu.
            nsMenuItemMove = nsMenu.AddItem(UIResources.mnuFindWithoutEllipsis);
            var nsMenuFind = new NSMenu(UIResources.mnuFindWithoutEllipsis);
            BuildEditFind(nsMenuFind);
            // The Find and Spelling submenus are filled before they are attached to their wrapper
            // items.
            nsMenu.SetSubmenu(nsMenuFind, nsMenuItemMove);

            nsMenuItemMove = nsMenu.AddItem(UIResources.mnuSpelling);
            var nsMenuSpelling = new NSMenu(UIResources.mnuSpelling);
            BuildEditSpelling(nsMenuSpelling);
            nsMenu.SetSubmenu(nsMenuSpelling, nsMenuItemMove);

            // Edit is attached last; its item was added to the bar at the start, so the Actions
            // anchor was already in place.
            _nsMenu.SetSubmenu(nsMenu, _nsMenuItemEdit);
        }

        /// <summary>
        /// Adds the Entry top-level item; its contents are rebuilt on demand by
        /// MainMenuControlDecorator_Entry from ContextMenuManager.Menus.
        /// </summary>
        private void AddEntry()
        {
            var nsMenuItem = _nsMenu.AddItem(UIResources.mnuEntry);
            nsMenuItem.Submenu = new NSMenu(UIResources.mnuEntry);
            nsMenuItem.Submenu.Delegate = new MainMenuControlDecorator_Entry();

            // Registers each context menu item's shortcut under the Entry path so shortcut
            // preferences cover items that are only cloned into the menu later.
            var menus = Kernel.ContextMenuManager.Menus.ForEach(menuItem =>
            {
                var menu = AddMenu(menuItem, UIResources.mnuEntry);
            });
        }

        /// <summary>
        /// Builds the Tools menu from managed items; each one is registered for shortcuts, then
        /// added directly.
        /// </summary>
        private void BuildTools()
        {
            _nsMenuItemTools = _nsMenu.AddItem(UIResources.mnuTools);
            var nsMenu = new NSMenu(UIResources.mnuTools);
            // Before the menu opens, SetToolsControlStates refreshes the enabled and visible
            // states of these items.
            nsMenu.Delegate = new MainMenuControlDecorator_Delegate(Kernel.MainMenuManager.SetToolsControlStates);
            NSMenuItem nsMenuItem = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuExtensionsManager, UIResources.mnuTools);
            nsMenu.AddItem(nsMenuItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuPasswordGenerator, UIResources.mnuTools);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuSSHKeyGenerator, UIResources.mnuTools);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuPasswordAnalyzer, UIResources.mnuTools);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuMyInventory, UIResources.mnuTools);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuTrpPlayer, UIResources.mnuTools);
            nsMenu.AddItem(nsMenuItem);

            _nsMenu.SetSubmenu(nsMenu, _nsMenuItemTools);
        }

        /// <summary>
        /// Recursive registration for managed items. A parent with children is not registered
        /// itself; its children are visited with the path extended by the parent's Text. A leaf is
        /// registered only if it is not informative and has a non-empty Name. For example, parent
        /// "File" and item "Import" with child "CSV" registers CSV with parent "File.Import". The
        /// same item is returned so callers can cast it and add it.
        /// </summary>
        private IToolStripMenuItem AddMenu(IToolStripMenuItem menuItem, string parent)
        {
            if (menuItem.DropDownItems.Count > 0)
            {
                // Builds the path handed to descendants, with a dot between levels, so nested
                // items get distinct parents.
                var submenu = $"{parent}.{menuItem.Text}";
                foreach (var subItem in menuItem.DropDownItems)
                {
                    AddMenu(subItem, submenu);
                }
            }
            else if (!menuItem.IsInformative && !string.IsNullOrEmpty(((IManagedMenuItem)menuItem).Name))
            {
                // Casts the leaf to both IManagedMenuItem and NSMenuItem; leaves passed here must
                // be both.
                ShortcutManager.AddShortcut(((IManagedMenuItem)menuItem).Name, (NSMenuItem)menuItem, parent);
            }

            return menuItem;
        }

        /// <summary>
        /// Registration for plain NSMenuItems built in this class: the name becomes the AppKit
        /// identifier and the shortcut key. With a null or empty name the item is returned
        /// unchanged and nothing is registered.
        /// </summary>
        private NSMenuItem AddMenu(NSMenuItem menuItem, string parent, string name)
        {
            if (!string.IsNullOrEmpty(name))
            {
                // The identifier is set before AddShortcut, so the item carries its name when it
                // is registered.
                menuItem.Identifier = name;
                var result = ShortcutManager.AddShortcut(name, menuItem, parent);
            }

            return menuItem;
        }

        /// <summary>
        /// Builds the View menu: a toolbar toggle, managed navigation, dashboard and list items,
        /// and standard zoom and full-screen actions.
        /// </summary>
        private void AddView()
        {
            var nsMenuItem = _nsMenu.AddItem(UIResources.mnuView);
            var nsMenu = new NSMenu(UIResources.mnuView);
            // Before the menu opens, SetViewControlStates refreshes the states of the managed
            // items.
            nsMenu.Delegate = new MainMenuControlDecorator_Delegate(Kernel.MainMenuManager.SetViewControlStates);
            var nsMenuItemShowToolbar =
                nsMenu.AddItem(UIResources.mnuShowToolbar, new Selector("OnClickShowToolbar:"), "t");
            // Command-Option-T for the toolbar toggle.
            nsMenuItemShowToolbar.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                              NSEventModifierMask.NSEventModifierFlagOption;
            var mnuShowToolbar = AddMenu(nsMenuItemShowToolbar, UIResources.mnuView, "mnuView");

            var nsMenuItemSidebar = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuToggleNavigation, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItemSidebar);

            var nsMenuItemDashboard = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuToggleDashboard, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItemDashboard);

            // Attached before the remaining items are added; later AddItem calls still land in
            // this same submenu because it is the same object.
            _nsMenu.SetSubmenu(nsMenu, nsMenuItem);
            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuAllConnection, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuPersonalConnection, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuOpenedConnection, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuFavoriteConnection, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuSELROVIAConnection, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuQuickConnect, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuViewCredentials, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuViewConnectionLogLocal, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuViewConnectionLogGlobal, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuViewTodoGlobal, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuViewPlayList, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);
            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuAdvancedSearch, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuMultiVaultAdvancedSearch, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenuItem = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuDownloads, UIResources.mnuView);
            nsMenu.AddItem(nsMenuItem);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            // Actual Size, Zoom In and Zoom Out use the digit and sign keys with the default
            // Command modifier.
            var mnuActualSize = AddMenu(nsMenu.AddItem(UIResources.mnuActualSize, new Selector("OnClickZoomReset:"), "0"),
                UIResources.mnuView, "mnuActualSize");

            var mnuZoomIn = nsMenu.AddItem(UIResources.mnuZoomIn, new Selector("OnClickZoomIn:"), "+");
            AddMenu(mnuZoomIn, UIResources.mnuView, "mnuZoomIn");

            var mnuZoomOut = nsMenu.AddItem(UIResources.mnuZoomOut, new Selector("OnClickZoomOut:"), "-");
            AddMenu(mnuZoomOut, UIResources.mnuView, "mnuZoomOut");

            nsMenu.AddItem(NSMenuItem.SeparatorItem);

            // The standard toggleFullScreen: action; the mask below makes it Command-Control-F.
            var nsMenuItemFullScreen =
                nsMenu.AddItem(UIResources.mnuEnterFullScreen, new Selector("toggleFullScreen:"), "f");
            nsMenuItemFullScreen.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                             NSEventModifierMask.NSEventModifierFlagControl;
            var mnuToggleFullScreen = AddMenu(nsMenuItemFullScreen, UIResources.mnuView, "mnuToggleFullScreen");
        }

        /// <summary>
        /// Builds the Window menu: standard minimize, zoom and front actions, managed layout and
        /// close items, and tab navigation.
        /// </summary>
        private void AddWindow()
        {
            var nsMenuItem = _nsMenu.AddItem(UIResources.mnuWindow);
            // The delegate gets a null action, so its NeedsUpdate does nothing.
            var nsMenu = new NSMenu(UIResources.mnuWindow) { Delegate = new MainMenuControlDecorator_Delegate(null) };
            // Minimize uses Command-M; Zoom has no key equivalent.
            var mnuMinimize = AddMenu(nsMenu.AddItem(UIResources.mnuMinimize, new Selector("performMiniaturize:"), "m"),
                UIResources.mnuWindow, "mnuMinimize");

            var mnuZoom = AddMenu(nsMenu.AddItem(UIResources.mnuZoom, new Selector("performZoom:")),
                UIResources.mnuWindow, "mnuZoom");

            nsMenu.AddItem(NSMenuItem.SeparatorItem);

            nsMenu.AddItem((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuResetLayout, UIResources.mnuWindow));
            nsMenu.AddItem((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuCloseCurrent, UIResources.mnuWindow));
            nsMenu.AddItem((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuCloseAll, UIResources.mnuWindow));
            nsMenu.AddItem(NSMenuItem.SeparatorItem);

            // Next and previous tab use control-character key equivalents with Command-Shift.
            var nsMenuItemSelectNextTab = nsMenu.AddItem(UIResources.mnuSelectNextTab,
                new Selector("OnClickNextEmbeddedView:"), $"{(char)0x0000001D}");
            nsMenuItemSelectNextTab.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                                NSEventModifierMask.NSEventModifierFlagShift;
            var mnuSelectNextTab = AddMenu(nsMenuItemSelectNextTab, UIResources.mnuWindow, "mnuSelectNextTab");

            var nsMenuItemSelectPreviousTab = nsMenu.AddItem(UIResources.mnuSelectPreviousTab,
                new Selector("OnClickPreviousEmbeddedView:"), $"{(char)0x0000001C}");
            nsMenuItemSelectPreviousTab.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                                    NSEventModifierMask.NSEventModifierFlagShift;
            var mnuSelectPreviousTab =
                AddMenu(nsMenuItemSelectPreviousTab, UIResources.mnuWindow, "mnuSelectPreviousTab");

            nsMenu.AddItem(NSMenuItem.SeparatorItem);

            var mnuBringAllToFront = AddMenu(nsMenu.AddItem(UIResources.mnuBringAllToFront, new Selector("arrangeInFront:")),
                UIResources.mnuWindow, "mnuBringAllToFront");

            // Handing the menu to NSApplication as its Windows menu lets AppKit add the list of
            // open windows to it.
            NSApplication.SharedApplication.WindowsMenu = nsMenu;

            _nsMenu.SetSubmenu(nsMenu, nsMenuItem);
        }

        /// <summary>
        /// Fills the Find submenu; skey is the Edit title and the Find title joined with a dot, the
        /// same form of path AddMenu builds for nested managed items.
        /// </summary>
        private void BuildEditFind(NSMenu nsMenu)
        {
            var skey = UIResources.mnuEdit + "." + UIResources.mnuFindWithoutEllipsis;
            nsMenu.AddItem((ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuFindQuickly, skey));

            // Command-Shift-F runs the data source search.
            var nsMenuItem = nsMenu.AddItem(UIResources.mnuFindInDataSource, new Selector("menuSearch:"), "f");
            nsMenuItem.KeyEquivalentModifierMask = NSEventModifierMask.NSEventModifierFlagCommand |
                                                   NSEventModifierMask.NSEventModifierFlagShift;
            var mnuFindInDataSource = AddMenu(nsMenuItem, skey, "mnuFindInDataSource");

            // Shares F with the item above but keeps the default Command modifier, so this one is
            // Command-F.
            nsMenuItem = nsMenu.AddItem(UIResources.mnuFindWithoutAmpersand, new Selector("OnFindNext:"), "f");
            // The tag tells the find action which find panel operation to perform, here showing
            // the find panel.
            nsMenuItem.Tag = (nint)NSFindPanelAction.ShowFindPanel;
            var mnuFindInDataSource1 = AddMenu(nsMenuItem, skey, "mnuFind");
        }


        /// <summary>
        /// Fills the Spelling submenu with standard AppKit spelling actions, all registered under
        /// the Edit.Spelling path.
        /// </summary>
        private void BuildEditSpelling(NSMenu nsMenu)
        {
            var skey = UIResources.mnuEdit + "." + UIResources.mnuSpelling;

            // Key equivalents colon and semicolon take the default Command modifier.
            var mnuSpelling = AddMenu(nsMenu.AddItem(UIResources.mnuSpellingWithEllipsis, new Selector("showGuessPanel:"), ":"),
                skey, "mnuMuSpelling");

            var mnuCheckSpelling =
                AddMenu(nsMenu.AddItem(UIResources.mnuCheckSpelling, new Selector("checkSpelling:"), ";"), skey,
                    "mnuCheckSpelling");

            var mnuCheckSpellingAsYouType = AddMenu(nsMenu.AddItem(UIResources.mnuCheckSpellingAsYouType,
                new Selector("toggleContinuousSpellChecking:")), skey, "mnuCheckSpellingAsYouType");
        }

        /// <summary>
        /// Builds the File menu from managed items grouped by separators, ending with Import and
        /// Export submenus.
        /// </summary>
        private void BuildFileMenu()
        {
            var nsMenuItem = _nsMenu.AddItem(UIResources.mnuFile);
            var nsMenu = new NSMenu(UIResources.mnuFile);

            // SetFileConstrolStates runs before the menu opens, refreshing the states of the
            // managed items.
            nsMenu.Delegate = new MainMenuControlDecorator_Delegate(Kernel.MainMenuManager.SetFileConstrolStates);

            NSMenuItem nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuMyDataSourceInfo, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuRefresh, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuForceRefresh, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuDataSources, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuWorkspaces, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuGoOffline, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuGoOnline, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuRDMO, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu((IToolStripMenuItem)Kernel.MainMenuManager.MnuRDMOBackup, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuChangeMasterKey, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuManagePassword, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);

            // The managed separator item goes through AddMenu like every other item; a Name check
            // there decides whether it is registered.
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuSeparator, UIResources.mnuFile);
            nsMenu.AddItem(nsMenuItem1);
            // As with Default Settings, a local wrapper item takes the managed Import submenu, and
            // its leaves are registered under the File path.
            var nsMenuItemImport = nsMenu.AddItem(UIResources.mnuImport);
            nsMenu.SetSubmenu(((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuImport, UIResources.mnuFile)).Submenu,
                nsMenuItemImport);

            var nsMenuItemExport = nsMenu.AddItem(UIResources.mnuExport);
            nsMenu.SetSubmenu(((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuExport, UIResources.mnuFile)).Submenu,
                nsMenuItemExport);

            // File is attached last, once every item and nested submenu is in place.
            _nsMenu.SetSubmenu(nsMenu, nsMenuItem);
        }


        /// <summary>
        /// Builds the Help menu from managed items, refreshed by SetHelpControlStates each time it
        /// is about to open.
        /// </summary>
        private void BuildHelp()
        {
            var nsMenuItem = _nsMenu.AddItem(UIResources.mnuHelp);
            var nsMenu = new NSMenu(UIResources.mnuHelp);
            nsMenu.Delegate = new MainMenuControlDecorator_Delegate(Kernel.MainMenuManager.SetHelpControlStates);
            nsMenu.AddItem((ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuHelpOnline, UIResources.mnuHelp));

            NSMenuItem nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuHomePage, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);

            nsMenu.AddItem(NSMenuItem.SeparatorItem);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuViewLog, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuViewSessionLogs, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuDiagnostic, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuProfiler, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);

            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuEmailSupport, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);
            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuForum, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);

            nsMenuItem1 = (ToolStripMenuItem)AddMenu(Kernel.MainMenuManager.MnuChangeHistory, UIResources.mnuHelp);
            nsMenu.AddItem(nsMenuItem1);
            // Help is the last menu in the bar.
            _nsMenu.SetSubmenu(nsMenu, nsMenuItem);
        }

        /// <summary>
        /// Shows the Actions menu only when the dashboard is not current and there is either a
        /// current connection or a current embedded view with at least one contextual action;
        /// otherwise it is removed. Re-running it is harmless, since an item is inserted only when
        /// it is missing and removed only when it is present.
        /// </summary>
        private void EmbeddedViewManagerActiveMdiHostChanged()
        {
            if (!Kernel.EmbeddedViewService.IsDashboardCurrent &&
                (EmbeddedViewManager.CurrentConnection != null ||
                 EmbeddedViewManager.CurrentEmbeddedView is BaseEmbeddedViewController embeddedViewController &&
                 embeddedViewController.ContextualActions?.Any() == true))
            {
                //Add Actions menu
                if (_nsMenu.IndexOf(_nsMenuItemActions) < 0)
                {
                    // Falls back to appending at the end when there is no Edit item to anchor on.
                    var index = _nsMenu.Count;
                    if (_nsMenuItemEdit != null)
                    {
                        // Inserting at Edit's index puts Actions just before Edit. With the bar
                        // App(0), File(1), Edit(2), Actions goes in at 2 and Edit moves to 3,
                        // restoring the order from the build.
                        index = _nsMenu.IndexOf(_nsMenuItemEdit);
                    }

                    _nsMenu.InsertItem(_nsMenuItemActions, index);
                }
            }
            else
            {
                // Removes only when present, so repeated calls with the same state make no change.
                if (_nsMenu.IndexOf(_nsMenuItemActions) >= 0)
                {
                    _nsMenu.RemoveItem(_nsMenuItemActions);
                }
            }
        }

        /// <summary>
        /// Same insert-or-remove pattern as the Actions menu, driven by MnuAdmin.Visible and
        /// anchored before Tools.
        /// </summary>
        private void UpdateAdminMenu()
        {
            if (Kernel.MainMenuManager.MnuAdmin.Visible)
            {
                if (_nsMenu.IndexOf(_nsMenuItemAdmin) < 0)
                {
                    var index = _nsMenu.Count;
                    if (_nsMenuItemTools != null)
                    {
                        // Inserting at Tools' index places Admin directly before Tools, which is
                        // where BuildMainMenu originally put it.
                        index = _nsMenu.IndexOf(_nsMenuItemTools);
                    }

                    _nsMenu.InsertItem(_nsMenuItemAdmin, index);
                }
            }
            else
            {
                if (_nsMenu.IndexOf(_nsMenuItemAdmin) >= 0)
                {
                    _nsMenu.RemoveItem(_nsMenuItemAdmin);
                }
            }
        }
        /// <summary>
        /// Rebuilds the Actions submenu from scratch every time AppKit asks for an update, so it
        /// always reflects the current embedded view.
        /// </summary>
        class MainMenuControlDecorator_Actions : NSMenuDelegate
        {
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Called by AppKit before the menu is shown; the items are cleared first so the
            /// additions below never pile up across openings.
            /// </summary>
            public override void NeedsUpdate(NSMenu menu)
            {               
                menu.RemoveAllItems();

                // Type Clipboard, if visible, is added first and is added itself, not as a clone.
                if (Kernel.MainMenuManager.MnuTypeClipboard.Visible)
                {
                    menu.AddItem(Kernel.MainMenuManager.MnuTypeClipboard as NSMenuItem);
                }
                

                // Refreshes the embedded menu states before the contextual actions are copied, so
                // the clones carry current states.
                Kernel.EmbeddedMenuManager.SetControlStates();
                if (EmbeddedViewManager.CurrentEmbeddedView is BaseEmbeddedViewController embeddedViewController)
                {
                    var enumerable = embeddedViewController.ContextualActions;
                    // Materialised once so the null-or-empty check and the loop read the same
                    // sequence.
                    var contextualActions = enumerable?.ToArray();

                    if (!ArrayUtils.IsNullOrEmpty(contextualActions))
                    {
                        // A separator is placed only when Type Clipboard is already present, so
                        // the menu never starts with one.
                        if (menu.Items?.Length > 0)
                        {
                            menu.AddItem(NSMenuItem.SeparatorItem);
                        }

                        foreach (var item in contextualActions)
                        {
                            if (item != null)
                            {
                                // Adds a clone rather than the original item; AppKit allows a menu
                                // item to belong to only one menu at a time. Null entries are
                                // skipped.
                                var nsMenuItem = (NSMenuItem)((ToolStripMenuItem)item).Clone();
                                    menu.AddItem(nsMenuItem);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Rebuilds the Admin submenu from clones of MnuAdmin's arranged items each time it is
        /// about to open.
        /// </summary>
        class MainMenuControlDecorator_Admin : NSMenuDelegate
        {
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void NeedsUpdate(NSMenu menu)
            {
                menu.RemoveAllItems();
                // Refreshes the administration states before cloning, so the clones show current
                // enabled and visible values.
                Kernel.MainMenuManager.SetAdministrationControlStates();

                Kernel.MainMenuManager.MnuAdmin.DropDownItems.GetArrangedMenuItems().ForEach(menuItem =>
                {
                    var nsMenuItem = (NSMenuItem)((ToolStripMenuItem)menuItem).Clone();
                    menu.AddItem(nsMenuItem);
                });
            }
        }
        /// <summary>
        /// Rebuilds the Entry submenu from clones of ContextMenuManager.Menus, after refreshing
        /// their states, each time it is about to open.
        /// </summary>
        class MainMenuControlDecorator_Entry : NSMenuDelegate
        {
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void NeedsUpdate(NSMenu menu)
            {
                menu.RemoveAllItems();
                Kernel.ContextMenuManager.SetControlStates();

                Kernel.ContextMenuManager.Menus.ForEach(menuItem =>
                {
                    var nsMenuItem = (NSMenuItem)((ToolStripMenuItem)menuItem).Clone();
                    menu.AddItem(nsMenuItem);
                });
            }
        }
        /// <summary>
        /// Generic delegate that runs a state-refresh callback before the menu is shown; the menu's
        /// items themselves are left as they are.
        /// </summary>
        private class MainMenuControlDecorator_Delegate : NSMenuDelegate
        {
            private readonly Action action;

            public MainMenuControlDecorator_Delegate(Action action)
            {
                this.action = action;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void NeedsUpdate(NSMenu menu)
            {
                // A null action, as passed for the Window menu, makes this a no-op.
                action?.Invoke();
            }
        }
    }
}
