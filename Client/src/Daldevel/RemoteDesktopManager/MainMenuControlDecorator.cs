/*
 * Builds the macOS main menu bar from the shared menu item model in MainMenuManager and
 * ContextMenuManager. It registers named items with ShortcutManager under a path of parent titles,
 * so ShortcutManager.ApplyPreferences runs only after everything is registered. Initialize must
 * run once: it sets control states, builds every top-level menu, starts key-value observing on
 * MnuAdmin, subscribes to ActiveMdiHostChanged and installs the menu. The Actions and
 * Administration menus are inserted into or removed from the bar as the active view or the admin
 * item's visibility changes. Submenus refresh their states, or rebuild themselves from clones,
 * through NSMenuDelegate.NeedsUpdate just before they open.
 */
using System;
using System.Linq;
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.UIManager;
using Daldevel.RemoteDesktopManager.Mac;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.UIGrid.Services;
using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Foundation;
using static Daldevel.RemoteDesktopManager.Kernel;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Holds the top-level menu items that must later be found again, so they can be removed or
	/// used as insertion anchors.
	/// </summary>
	public class MainMenuControlDecorator : BaseControlDecorator
	{
		/// <summary>
		/// Created once by CreateActionMenu; OnActiveMdiHostChanged adds it to mainMenu or takes it
		/// out, and ActionsMenuDelegate refills its submenu on every opening.
		/// </summary>
		private NSMenuItem actionsMenu;
		/// <summary>
		/// Created once by CreateAdminMenu; OnMnuAdminVisibleChanged adds it to mainMenu or takes
		/// it out to follow MnuAdmin.Visible.
		/// </summary>
		private NSMenuItem adminMenu;
		/// <summary>
		/// Anchor for the Actions menu, which is re-inserted just before it; while null,
		/// re-insertion goes to the end of the bar.
		/// </summary>
		private NSMenuItem editMenu;
		/// <summary>
		/// Set only after AddObserver has succeeded, so Dispose removes the observer only when it
		/// was registered.
		/// </summary>
		private bool observing;
		/// <summary>
		/// Anchor for the Administration menu, which is re-inserted just before it; while null, it
		/// goes to the end.
		/// </summary>
		private NSMenuItem toolsMenu;
		
		/// <summary>
		/// The NSMenu installed as the application's main menu; CreateMainMenu sets the
		/// left-to-right order of its items.
		/// </summary>
		private readonly NSMenu mainMenu = new NSMenu("RDM");

		public MainMenuControlDecorator()
		{
		}

		/// <summary>
		/// The order of steps matters: control states are set first so the items read current
		/// values when built, and the menu exists before observers can fire.
		/// </summary>
		public void Initialize()
		{
			// Initialize the main menu's button states through the UIManager
			MainMenuManager.SetControlStates();

			// Must run before AddObserver: the Initial option makes KVO call ObserveValue at once,
			// and that path calls OnMnuAdminVisibleChanged, which needs adminMenu and toolsMenu.
			CreateMainMenu();
			
			// Observe menu visibility
			((ToolStripMenuItem) MainMenuManager.MnuAdmin).AddObserver(this, AppearanceResources.NSViewHiddenBinding.ToNSString(), NSKeyValueObservingOptions.Initial, IntPtr.Zero);
			// Keeps the Actions menu in step whenever the active host changes after start-up.
			EmbeddedViewManager.ActiveMdiHostChanged += OnActiveMdiHostChanged;
			// Installed only after it is fully built, so AppKit never shows a half-populated bar.
			NSApplication.SharedApplication.MainMenu = mainMenu;
			// Placed after every ShortcutManager.AddShortcut call made during CreateMainMenu, so
			// the registered items exist when the preferences are applied.
			ShortcutManager.ApplyPreferences();


			observing = true;
		}

		/// <summary>
		/// Handles only the hidden key path on MnuAdmin, which toggles the Administration menu; any
		/// other notification goes to the base implementation.
		/// </summary>
		public override void ObserveValue(NSString keyPath, NSObject observedObject, NSDictionary change, IntPtr context)
		{
			// Compared by reference against the same object that AddObserver was called on.
			if (observedObject == MainMenuManager.MnuAdmin)
			{
				// Show or hide the "Administration" main menu
				if ((string) keyPath == AppearanceResources.NSViewHiddenBinding)
				{
					OnMnuAdminVisibleChanged();
					return;
				}
			}

			// Unhandled notifications go to the base class, as key-value observing requires.
			base.ObserveValue(keyPath, observedObject, change, context);
		}

		/// <summary>
		/// Public entry point for re-checking whether the Actions menu should be present; it does
		/// the same work as the ActiveMdiHostChanged handler.
		/// </summary>
		public void UpdateMainMenu()
		{
			OnActiveMdiHostChanged();
		}

		/// <summary>
		/// Removes the KVO observer before base disposal; the observing flag ensures this only
		/// happens if Initialize reached its end.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (observing)
			{
				((ToolStripMenuItem) MainMenuManager.MnuAdmin).RemoveObserver(this, AppearanceResources.NSViewHiddenBinding, IntPtr.Zero);
			}
			

			base.Dispose(disposing);
		}

		/// <summary>
		/// RemoveAllItems lets a rebuild start from an empty bar. The call order below is the bar's
		/// left-to-right order, except that Actions and Administration may be pulled out again
		/// right after they are created.
		/// </summary>
		private void CreateMainMenu()
		{
			// Remove all the existing menus
			mainMenu.RemoveAllItems();

			// Create and populate each main menu
			CreateApplicationMenu();
			CreateFileMenu();
			// Runs before CreateEditMenu. On a first build editMenu is still null, so the
			// UpdateMainMenu call made here can only remove the Actions menu, not place it before
			// Edit.
			CreateActionMenu();
			CreateEditMenu();
			CreateFullScreenMenu();
			CreateViewMenu();
			CreateEntryMenu();
			// Runs before CreateToolsMenu, so on a first build toolsMenu is null here; the
			// Administration item is already in the bar, so OnMnuAdminVisibleChanged can only
			// remove it.
			CreateAdminMenu();
			CreateToolsMenu();
			CreateWindowMenu();
			CreateHelpMenu();
		}

		/// <summary>
		/// Items built here have no target, so AppKit sends their standard selectors (undo:, cut:,
		/// paste: and so on) down the responder chain. Each item is registered through the
		/// three-argument SetMainMenu, which sets its Identifier.
		/// </summary>
		private void CreateEditMenu()
		{
			editMenu = mainMenu.AddItem(UIResources.mnuEdit, null, string.Empty);
			var sub = new NSMenu(UIResources.mnuEdit);

			var undo = SetMainMenu(sub.AddItem(UIResources.mnuUndo, new Selector("undo:"), UIResources.mnuUndoShortcutKey), UIResources.mnuEdit, UIResources.mnuEdit);
			var redo = sub.AddItem(UIResources.mnuRedo, new Selector("redo:"), UIResources.mnuUndoShortcutKey);
			// Shares its key with Undo and differs only by adding Shift to the default Command
			// modifier.
			redo.KeyEquivalentModifierMask = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.CommandKeyMask;
			SetMainMenu(redo, UIResources.mnuEdit, UIResources.mnuEdit);

			sub.AddItem(NSMenuItem.SeparatorItem);

			SetMainMenu(sub.AddItem(UIResources.mnuCut, new Selector("cut:"), UIResources.mnuCopyOrCutShortcutKey), UIResources.mnuEdit, UIResources.mnuEdit);
			SetMainMenu(sub.AddItem(UIResources.mnuCopy, new Selector("copy:"), UIResources.mnuCopyShortcutKey), UIResources.mnuEdit, UIResources.mnuEdit);
			SetMainMenu(sub.AddItem(UIResources.mnuPaste, new Selector("paste:"), UIResources.mnuPasteShortcutKey), UIResources.mnuEdit, UIResources.mnuEdit);

			// AppKit shows an Alternate item in place of the item just before it while the extra
			// modifier is held. That only works because this item immediately follows Paste,
			// shares its key equivalent and adds only Option.
			var move = sub.AddItem(UIResources.mnuMove, new Selector("pasteAsPlainText:"), UIResources.mnuPasteShortcutKey);
			move.KeyEquivalentModifierMask = NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;
			move.Alternate = true;
			SetMainMenu(move, UIResources.mnuEdit, UIResources.mnuEdit);

			// Same selector and key as the alternate above, but with Shift+Option+Command.
			var pasteAndMatchStyle = sub.AddItem(UIResources.mnuPasteAndMatchStyle, new Selector("pasteAsPlainText:"), UIResources.mnuPasteShortcutKey);
			pasteAndMatchStyle.KeyEquivalentModifierMask = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;
			SetMainMenu(pasteAndMatchStyle, UIResources.mnuEdit, UIResources.mnuEdit);

			SetMainMenu(sub.AddItem(UIResources.butDelete, new Selector("delete:"), UIResources.mnuDeleteShortcutKey), UIResources.mnuEdit, UIResources.mnuEdit);
			SetMainMenu(sub.AddItem(UIResources.mnuSelectAllWithoutAmpersand, new Selector("selectAll:"), UIResources.mnuSelectAllShortcutKey), UIResources.mnuEdit, UIResources.mnuEdit);

			sub.AddItem(NSMenuItem.SeparatorItem);

			// A title-only item with no action; its only job is to carry the Find submenu attached
			// below.
			var find = sub.AddItem(UIResources.mnuFindWithoutEllipsis, null, string.Empty);
			var findMenu = new NSMenu(UIResources.mnuFindWithoutEllipsis);
			PopulateFindMenu(findMenu);
			sub.SetSubmenu(findMenu, find);

			var spelling = sub.AddItem(UIResources.mnuSpelling, null, string.Empty);
			var spellingMenu = new NSMenu(UIResources.mnuSpelling);
			PopulateSpellingMenu(spellingMenu);
			sub.SetSubmenu(spellingMenu, spelling);

			mainMenu.SetSubmenu(sub, editMenu);
		}

		/// <summary>
		/// Items here are registered under the path Edit + SCSeparator + Find, which places them
		/// one level below Edit for ShortcutManager.
		/// </summary>
		private void PopulateFindMenu(NSMenu findMenu)
		{
			var parentNodeName = UIResources.mnuEdit + Constants.SCSeparator + UIResources.mnuFindWithoutEllipsis;

			// A model item goes through the tree overload, which registers it under its own Name
			// unless it has children or is informative.
			findMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuFindQuickly, parentNodeName));

			// Uses the full-screen key resource with Shift+Command; the item below keeps the
			// default Command modifier, so the two key equivalents do not clash.
			var findInDataSource = findMenu.AddItem(UIResources.mnuFindInDataSource, new Selector(string.Empty), UIResources.mnuEnterFullScreenShortcutKey);
			findInDataSource.KeyEquivalentModifierMask = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.CommandKeyMask;
			// Passing an empty name makes the three-argument overload skip both the Identifier and
			// the shortcut registration, so this item is not rebindable.
			SetMainMenu(findInDataSource, parentNodeName, string.Empty);

			var findItem = findMenu.AddItem(UIResources.mnuFindWithoutAmpersand, new Selector(string.Empty), UIResources.mnuEnterFullScreenShortcutKey);
			findItem.Tag = 1;
			SetMainMenu(findItem, parentNodeName, string.Empty);
		}

		/// <summary>
		/// All three items are passed an empty name, so none of them gets an Identifier or a
		/// ShortcutManager entry.
		/// </summary>
		private void PopulateSpellingMenu(NSMenu spellingMenu)
		{
			var parentNodeName = UIResources.mnuEdit + Constants.SCSeparator + UIResources.mnuSpelling;

			SetMainMenu(spellingMenu.AddItem(UIResources.mnuSpellingWithEllipsis, new Selector(string.Empty), string.Empty), parentNodeName, string.Empty);
			SetMainMenu(spellingMenu.AddItem(UIResources.mnuCheckSpelling, new Selector(string.Empty), string.Empty), parentNodeName, string.Empty);
			SetMainMenu(spellingMenu.AddItem(UIResources.mnuCheckSpellingAsYouType, new Selector(string.Empty), string.Empty), parentNodeName, string.Empty);
		}

		private void CreateToolsMenu()
		{
			toolsMenu = mainMenu.AddItem(UIResources.mnuTools, null, string.Empty);
			var sub = new NSMenu(UIResources.mnuTools);
			// This delegate only runs SetToolsControlStates each time the menu is about to open;
			// the items themselves stay the same objects.
			sub.Delegate = new ControlsVisibilityDelegate(MainMenuManager.SetToolsControlStates);

			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuExtensionsManager, UIResources.mnuTools));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuPasswordGenerator, UIResources.mnuTools));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuSSHKeyGenerator, UIResources.mnuTools));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuPasswordAnalyzer, UIResources.mnuTools));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuMyInventory, UIResources.mnuTools));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuTrpPlayer, UIResources.mnuTools));

			mainMenu.SetSubmenu(sub, toolsMenu);
		}

		private void CreateViewMenu()
		{
			var viewMainMenu = mainMenu.AddItem(UIResources.mnuView, null, string.Empty);
			var viewMenu = new NSMenu(UIResources.mnuView);
			// States of the View items are refreshed by SetViewControlStates each time the menu
			// opens.
			viewMenu.Delegate = new ControlsVisibilityDelegate(MainMenuManager.SetViewControlStates);

			var toolbar = viewMenu.AddItem(UIResources.mnuShowToolbar, new Selector("toggleToolBarShown:"), UIResources.mnuShowToolbarShortcutKey);
			toolbar.KeyEquivalentModifierMask = NSEventModifierMask.AlternateKeyMask | NSEventModifierMask.CommandKeyMask;
			// Registered under mnuShowHideToolbar, not the View title, so this item has its own
			// Identifier and shortcut key name.
			var customizeToolbar = SetMainMenu(toolbar, UIResources.mnuView, UIResources.mnuShowHideToolbar);
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuToggleNavigation, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuToggleDashboard, UIResources.mnuView));

			// The submenu is attached part-way through; items added afterwards still appear
			// because the same NSMenu object is being filled.
			mainMenu.SetSubmenu(viewMenu, viewMainMenu);

			viewMenu.AddItem(NSMenuItem.SeparatorItem);

			//Sort
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuAllConnection, UIResources.mnuView));
			// The connection filter items are model items, so the tree overload registers them by
			// their own Names under View.
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuPersonalConnection, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuOpenedConnection, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuFavoriteConnection, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuSELROVIAConnection, UIResources.mnuView));

			viewMenu.AddItem(NSMenuItem.SeparatorItem);

			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuQuickConnect, UIResources.mnuView));

			viewMenu.AddItem(NSMenuItem.SeparatorItem);

			// Tools
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuViewCredentials, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuViewConnectionLogLocal, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuViewConnectionLogGlobal, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuViewTodoGlobal, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuViewPlayList, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuAdvancedSearch, UIResources.mnuView));
			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuMultiVaultAdvancedSearch, UIResources.mnuView));

			viewMenu.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuDownloads, UIResources.mnuView));

			viewMenu.AddItem(NSMenuItem.SeparatorItem);

			// The literal "0" key with the default Command modifier; this item is registered under
			// its own title as its name.
			var actualSize = SetMainMenu(viewMenu.AddItem(UIResources.mnuActualSize, new Selector("resetZoomAction:"), "0"), UIResources.mnuView, UIResources.mnuActualSize);
			var zoomIn = SetMainMenu(viewMenu.AddItem(UIResources.mnuZoomIn, new Selector("zoomInAction:"), UIResources.mnuZoomInShortcutKey), UIResources.mnuView, UIResources.mnuView);
			var zoomOut = SetMainMenu(viewMenu.AddItem(UIResources.mnuZoomOut, new Selector("zoomOutAction:"), UIResources.mnuZoomOutShortcutKey), UIResources.mnuView, UIResources.mnuView);

			viewMenu.AddItem(NSMenuItem.SeparatorItem);
			var fullScreen = viewMenu.AddItem(UIResources.mnuEnterFullScreen, new Selector("toggleFullScreen:"), UIResources.mnuEnterFullScreenShortcutKey);
			// Control+Command keeps this item's key equivalent separate from other uses of the
			// same key resource.
			fullScreen.KeyEquivalentModifierMask = NSEventModifierMask.ControlKeyMask | NSEventModifierMask.CommandKeyMask;
			SetMainMenu(fullScreen, UIResources.mnuView, UIResources.mnuView);
		}

		private void CreateWindowMenu()
		{
			var window = mainMenu.AddItem(UIResources.mnuWindow, null, string.Empty);
			var sub = new NSMenu(UIResources.mnuWindow);
			// Built with a null action, so NeedsUpdate does nothing for this menu.
			sub.Delegate = new ControlsVisibilityDelegate(null);
			
			var minimize = SetMainMenu(sub.AddItem(UIResources.mnuMinimize, new Selector("performMiniaturize:"), UIResources.mnuMinimizeShortcutKey), UIResources.mnuWindow, UIResources.mnuWindow);
			var zoom = SetMainMenu(sub.AddItem(UIResources.mnuZoom, new Selector("performZoom:"), string.Empty), UIResources.mnuWindow, UIResources.mnuWindow);
			sub.AddItem(NSMenuItem.SeparatorItem);

			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuResetLayout, UIResources.mnuWindow));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuCloseCurrent, UIResources.mnuWindow));			
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuCloseAll, UIResources.mnuWindow));

			sub.AddItem(NSMenuItem.SeparatorItem);

			// The key equivalent is a single control character from a cast; Shift+Command is the
			// modifier, and the item is registered under the tab title as its name.
			var selectNextTab = sub.AddItem(UIResources.mnuSelectNextTab, new Selector("SelectTabRight:"), ((char) 29).ToString());
			selectNextTab.KeyEquivalentModifierMask = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.CommandKeyMask;
			var selectNextTabNSMenuItem = SetMainMenu(selectNextTab, UIResources.mnuWindow, UIResources.mnuSelectNextTab);
			var selectPreviousTab = sub.AddItem(UIResources.mnuSelectPreviousTab, new Selector("SelectTabLeft:"), ((char) 28).ToString());
			selectPreviousTab.KeyEquivalentModifierMask = NSEventModifierMask.ShiftKeyMask | NSEventModifierMask.CommandKeyMask;
			var selectPreviousTabNSMenuItem = SetMainMenu(selectPreviousTab, UIResources.mnuWindow, UIResources.mnuSelectPreviousTab);

			sub.AddItem(NSMenuItem.SeparatorItem);

			var bringAllToFrontNSMenuItem = SetMainMenu(sub.AddItem(UIResources.mnuBringAllToFront, new Selector("arrangeInFront:"), string.Empty), UIResources.mnuWindow, UIResources.mnuWindow);

			// Assigning WindowsMenu lets AppKit add entries for the open windows to this submenu
			// itself.
			NSApplication.SharedApplication.WindowsMenu = sub;

			mainMenu.SetSubmenu(sub, window);
		}

		private void CreateApplicationMenu()
		{
			// ApplicationMenu

			var application = mainMenu.AddItem("Application", null, string.Empty);
			var sub = new NSMenu("Application");

			// Application-level item states are refreshed by SetApplicationControlStates each time
			// this menu opens.
			sub.Delegate = new ControlsVisibilityDelegate(MainMenuManager.SetApplicationControlStates);

			// instantiate the menu
			NSApplication.SharedApplication.PerformSelector(new Selector("setAppleMenu:"), NSThread.Current, sub, true);

			// Model items are registered under the application name, and the NSMenuItem title is
			// copied from the model's Text before the item is added.
			var menuItemAboutNSMenuItem = (ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuAbout, ApplicationManager.ApplicationName);
			menuItemAboutNSMenuItem.Title = MainMenuManager.MnuAbout.Text;
			sub.AddItem(menuItemAboutNSMenuItem);

			sub.AddItem(NSMenuItem.SeparatorItem);

			var menuItemCheckNewVersionNSMenuItem1 = (ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuCheckVersion, ApplicationManager.ApplicationName);
			menuItemCheckNewVersionNSMenuItem1.Title = MainMenuManager.MnuCheckVersion.Text;
			sub.AddItem(menuItemCheckNewVersionNSMenuItem1);

			var menuItemRequestNewVersionNSMenuItem1 = (ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuRegisterVersion, ApplicationManager.ApplicationName);
			menuItemRequestNewVersionNSMenuItem1.Title = MainMenuManager.MnuRegisterVersion.Text;
			sub.AddItem(menuItemRequestNewVersionNSMenuItem1);

			sub.AddItem(NSMenuItem.SeparatorItem);

			// Options is set up directly: its title and KeyEquivalent are assigned first, and then
			// it is registered with MnuOptions.Name as its Identifier.
			var menuItemOptionsNSMenuItem = (ToolStripMenuItem) MainMenuManager.MnuOptions;
			menuItemOptionsNSMenuItem.Title = MainMenuManager.MnuOptions.Text;
			menuItemOptionsNSMenuItem.KeyEquivalent = UIResources.mnuOptionsShortcutKey;
			SetMainMenu(menuItemOptionsNSMenuItem, ApplicationManager.ApplicationName, MainMenuManager.MnuOptions.Name);
			sub.AddItem(menuItemOptionsNSMenuItem);

			var menuItemDefaultSettingsNSMenuItem = sub.AddItem(UIResources.gbDefaultSettings, null, string.Empty);
			// A placeholder item titled from gbDefaultSettings takes over the model item's own
			// Submenu. The tree overload registers that item's children under the application name
			// + SCSeparator + MnuDefaultSettings.Text.
			sub.SetSubmenu(((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuDefaultSettings, ApplicationManager.ApplicationName)).Submenu, menuItemDefaultSettingsNSMenuItem);

			// This item exists only when the flag is set; otherwise it is neither added nor
			// registered.
			if (ApplicationService.IsRemoteDesktopManager)
			{
				// Show the "My Account Info" menu item when running RDM.app
				var menuItemMyAccountInfoNSMenuItem1 = (NSMenuItem)SetMainMenu(MainMenuManager.MnuMyAccountInfo, ApplicationManager.ApplicationName);
				menuItemMyAccountInfoNSMenuItem1.Title = MainMenuManager.MnuMyAccountInfo.Text;
				sub.AddItem(menuItemMyAccountInfoNSMenuItem1);
			}

			sub.AddItem(NSMenuItem.SeparatorItem);

			var serviceNSMenuItem = sub.AddItem(UIResources.mnuServices, null, string.Empty);
			var serviceMainMenu = new NSMenu(UIResources.mnuServices);
			sub.SetSubmenu(serviceMainMenu, serviceNSMenuItem);
			NSApplication.SharedApplication.ServicesMenu = serviceMainMenu; //!!! this is when using services and be able to find them

			sub.AddItem(NSMenuItem.SeparatorItem);

			// The title is formatted from the application name, and a fixed identifier string is
			// used so the shortcut key stays stable however the app is named.
			SetMainMenu(sub.AddItem(string.Format(MsgResources.HideX, ApplicationManager.ApplicationName), new Selector("hide:"), UIResources.mnuHideShortcutKey), ApplicationManager.ApplicationName, "mnuApplication");
			// Shares Hide's key and adds Option.
			var menuItemHideOthers = sub.AddItem(UIResources.mnuHideOthers, new Selector("hideOtherApplications:"), UIResources.mnuHideShortcutKey);
			menuItemHideOthers.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask;
			SetMainMenu(menuItemHideOthers, ApplicationManager.ApplicationName, "mnuApplication_HideOthers");
			SetMainMenu(sub.AddItem(UIResources.mnuShowAll, new Selector("unhideAllApplications:"), string.Empty), ApplicationManager.ApplicationName, "mnuApplicatio_ShowAll");

			sub.AddItem(NSMenuItem.SeparatorItem);

			// Quit follows the same pattern as Options: title and key are set on the model item,
			// then it is registered under its model Name.
			var menuItemExitNSMenuItem = (ToolStripMenuItem) MainMenuManager.MnuExit;
			menuItemExitNSMenuItem.Title = MainMenuManager.MnuExit.Text;
			menuItemExitNSMenuItem.KeyEquivalent = UIResources.mnuQuitShortcutKey;
			NSMenuItem menuItemExitNSMenuItem1 = SetMainMenu(menuItemExitNSMenuItem, ApplicationManager.ApplicationName, MainMenuManager.MnuExit.Name);
			sub.AddItem(menuItemExitNSMenuItem);

			// Attached with the Submenu property instead of SetSubmenu; the result is the same
			// parent-child link.
			application.Submenu = sub;
		}

		/// <summary>
		/// The submenu starts empty; ActionsMenuDelegate fills it when it opens. The UpdateMainMenu
		/// call may take the item out of the bar straight away.
		/// </summary>
		private void CreateActionMenu()
		{
			actionsMenu = new NSMenuItem(UIResources.mnuActions, null, string.Empty);
			mainMenu.AddItem(actionsMenu);
			actionsMenu.Submenu = new NSMenu(UIResources.mnuActions);
			actionsMenu.Submenu.Delegate = new ActionsMenuDelegate();
			UpdateMainMenu();
		}

		private void CreateAdminMenu()
		{
			adminMenu = new NSMenuItem(UIResources.mnuAdmin, null, string.Empty);
			mainMenu.AddItem(adminMenu);
			adminMenu.Submenu = new NSMenu(UIResources.mnuAdmin);
			adminMenu.Submenu.Delegate = new AdministrationMenuDelegate();

			// The drop-down items are only registered for shortcuts here, not added;
			// AdministrationMenuDelegate adds clones of them each time the menu opens.
			MainMenuManager.MnuAdmin.DropDownItems.ForEach(ddi =>
			{
				var menuItem = SetMainMenu(ddi, UIResources.mnuAdministration);
			});

			// Applies the current MnuAdmin visibility before any KVO notification has arrived.
			OnMnuAdminVisibleChanged();
		}

		private void CreateEntryMenu()
		{
			var entryMenu = mainMenu.AddItem(UIResources.mnuEntry, null, string.Empty);
			entryMenu.Submenu = new NSMenu(UIResources.mnuEntry);
			entryMenu.Submenu.Delegate = new EntryMenuDelegate();

			// Context menu items are only registered here; EntryMenuDelegate rebuilds the visible
			// Entry menu from clones on each opening.
			ContextMenuManager.Menus.ForEach(menu =>
			{
				var menuItem = SetMainMenu(menu, UIResources.mnuEntry);
			});
		}

		private void CreateFileMenu()
		{
			var file = mainMenu.AddItem(UIResources.mnuFile, null, string.Empty);
			var sub = new NSMenu(UIResources.mnuFile);
			// File item states are refreshed through MainMenuManager's File control-state callback
			// before the menu is shown.
			sub.Delegate = new ControlsVisibilityDelegate(MainMenuManager.SetFileConstrolStates);
			
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuMyDataSourceInfo, UIResources.mnuFile));
			sub.AddItem(NSMenuItem.SeparatorItem);
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuRefresh, UIResources.mnuFile));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuForceRefresh, UIResources.mnuFile));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuDataSources, UIResources.mnuFile));
			sub.AddItem(NSMenuItem.SeparatorItem);
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuWorkspaces, UIResources.mnuFile));
			sub.AddItem(NSMenuItem.SeparatorItem);

			// Offline Mode
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuGoOffline, UIResources.mnuFile));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuGoOnline, UIResources.mnuFile));

			sub.AddItem(NSMenuItem.SeparatorItem);

			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuRDMO, UIResources.mnuFile));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuRDMOBackup, UIResources.mnuFile));

			sub.AddItem(NSMenuItem.SeparatorItem);

			// Password Change
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuChangeMasterKey, UIResources.mnuFile));
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuManagePassword, UIResources.mnuFile));

			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuSeparator, UIResources.mnuFile));

			var import = sub.AddItem(UIResources.mnuImport, null, string.Empty);
			// As with Default Settings, a placeholder takes over the model item's Submenu, and the
			// tree overload registers its children one level down.
			sub.SetSubmenu(((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuImport, UIResources.mnuFile)).Submenu, import);

			var export = sub.AddItem(UIResources.mnuExport, null, string.Empty);
			sub.SetSubmenu(((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuExport, UIResources.mnuFile)).Submenu, export);

			mainMenu.SetSubmenu(sub, file);
		}
		
		private void CreateFullScreenMenu()
		{
			
		}

		private void CreateHelpMenu()
		{
			var helpMenu = mainMenu.AddItem(UIResources.mnuHelp, null, string.Empty);
			var sub = new NSMenu(UIResources.mnuHelp);
			// Help item states are refreshed by SetHelpControlStates before the menu opens.
			sub.Delegate = new ControlsVisibilityDelegate(MainMenuManager.SetHelpControlStates);
			
			sub.AddItem((ToolStripMenuItem) SetMainMenu(MainMenuManager.MnuHelpOnline, UIResources.mnuHelp));
			var homePage = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuHomePage, UIResources.mnuHelp);
			sub.AddItem(homePage);
			sub.AddItem(NSMenuItem.SeparatorItem);

			var viewLog = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuViewLog, UIResources.mnuHelp);
			sub.AddItem(viewLog);

			var viewLogBG = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuViewSessionLogs, UIResources.mnuHelp);
			sub.AddItem(viewLogBG);

			var Diag = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuDiagnostic, UIResources.mnuHelp);
			sub.AddItem(Diag);

			var Profiler = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuProfiler, UIResources.mnuHelp);
			sub.AddItem(Profiler);

			var email = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuEmailSupport, UIResources.mnuHelp);
			sub.AddItem(email);
			
			var forum = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuForum, UIResources.mnuHelp);
			sub.AddItem(forum);

			var changeHistory = (ToolStripMenuItem)SetMainMenu(MainMenuManager.MnuChangeHistory, UIResources.mnuHelp);
			sub.AddItem(changeHistory);

			mainMenu.SetSubmenu(sub, helpMenu);
		}

		/// <summary>
		/// Walks a model item tree. An item with children is never registered itself; its children
		/// get the path extended with its Text (for example, File + SCSeparator + Import). A leaf
		/// is registered under its Name unless it is informative or its Name is empty. Returns the
		/// same item so callers can chain AddItem.
		/// </summary>
		private IToolStripMenuItem SetMainMenu(IToolStripMenuItem m, string parentNodeName)
		{
			if (m.DropDownItems.Count > 0)
			{
				var newParentNodeName = parentNodeName + Constants.SCSeparator + m.Text;
				foreach (var subMenu in m.DropDownItems)
				{
					var subNSMenuItem = SetMainMenu(subMenu, newParentNodeName);
				}
			} else if (!m.IsInformative && !string.IsNullOrEmpty(m.Name))
			{
				ShortcutManager.AddShortcut(m.Name, (NSMenuItem) m, parentNodeName);
			}

			return m;
		}

		/// <summary>
		/// Sets the Identifier and registers the item only when menuItemName is non-empty; with an
		/// empty name the item is returned untouched.
		/// </summary>
		private NSMenuItem SetMainMenu(NSMenuItem menuItem, string parentNodeName, string menuItemName)
		{
			if (!string.IsNullOrEmpty(menuItemName))
			{
				menuItem.Identifier = menuItemName;
				ShortcutManager.AddShortcut(menuItemName, menuItem, parentNodeName);
			}

			return menuItem;
		}

		private void OnActiveMdiHostChanged()
		{
			// Because && binds tighter than ||, Actions is hidden when the dashboard is current,
			// or when there is no current connection and the current view is not a
			// BaseEmbeddedViewController or has no contextual actions.
			if (EmbeddedViewManager.CurrentConnection == null && (EmbeddedViewManager.CurrentEmbeddedView as BaseEmbeddedViewController)?.ContextualActions?.Any() != true || Kernel.EmbeddedViewService.IsDashboardCurrent)
			{
				// IndexOf returns -1 for an absent item, so removing twice is harmless, and the
				// null check covers calls made before CreateActionMenu.
				if (actionsMenu != null && mainMenu.IndexOf(actionsMenu) >= 0)
				{
					mainMenu.RemoveItem(actionsMenu);
				}


			}
			else
			{
				// Inserted only when absent, so repeated host changes never add it twice.
				if (mainMenu.IndexOf(actionsMenu) < 0)
				{
					// Falls back to the end of the bar; with editMenu at position 3, Actions goes
					// in at 3 and Edit moves to 4.
					var indexBefore = mainMenu.Count;
					if (editMenu != null)
					{
						indexBefore = mainMenu.IndexOf(editMenu);
					}
					mainMenu.InsertItem(actionsMenu, indexBefore);
				}

			}
		}
		
		/// <summary>
		/// Keeps the Administration menu just before Tools while MnuAdmin is visible, and out of
		/// the bar otherwise; both branches do nothing if the bar already matches.
		/// </summary>
		private void OnMnuAdminVisibleChanged()
		{
			if (MainMenuManager.MnuAdmin.Visible)
			{
				if (mainMenu.IndexOf(adminMenu) < 0)
				{
					var indexBefore = mainMenu.Count;

					if (toolsMenu != null)
					{
						indexBefore = mainMenu.IndexOf(toolsMenu);
					}
					mainMenu.InsertItem(adminMenu, indexBefore);
				}
			}
			else if (mainMenu.IndexOf(adminMenu) >= 0)
			{
				mainMenu.RemoveItem(adminMenu);
			}
		}

		/// <summary>
		/// Rebuilds the Actions submenu from scratch every time AppKit asks for an update before it
		/// opens.
		/// </summary>
		private class ActionsMenuDelegate : NSMenuDelegate
		{
			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void NeedsUpdate(NSMenu menu)
			{
				menu.RemoveAllItems();

				// The clipboard-typing item is added only while its model says it is visible.
				if (MainMenuManager.MnuTypeClipboard.Visible)
				{
					menu.AddItem((ToolStripMenuItem) MainMenuManager.MnuTypeClipboard);
				}

				// Called before the actions are cloned, so any state it updates on the items is
				// copied into the clones.
				EmbeddedMenuManager.SetControlStates();

				var embeddedView = EmbeddedViewManager.CurrentEmbeddedView as BaseEmbeddedViewController;
				if (embeddedView != null)
				{
					var actions = embeddedView.ContextualActions?.ToArray();
					if (!ArrayUtils.IsNullOrEmpty(actions))
					{
						// A separator is needed only if the clipboard item was added above, so the
						// menu never starts with one.
						if (menu.Items?.Length > 0)
						{
							menu.AddItem(NSMenuItem.SeparatorItem);
						}

						foreach (var action in actions)
						{
							if (action != null)
							{
								// Clones are added because an NSMenuItem can belong to only one
								// menu at a time, and the originals are still held by the view.
								var menuItem = (NSMenuItem) ((ToolStripMenuItem) action).Clone();
								menu.AddItem(menuItem);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds Administration from clones on every opening, after
		/// SetAdministrationControlStates, in the order given by GetArrangedMenuItems.
		/// </summary>
		private class AdministrationMenuDelegate : NSMenuDelegate
		{
			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void NeedsUpdate(NSMenu menu)
			{
				menu.RemoveAllItems();
				MainMenuManager.SetAdministrationControlStates();

				MainMenuManager.MnuAdmin.DropDownItems.GetArrangedMenuItems().ForEach(ddi =>
				{
					var menuItem = (NSMenuItem) ((ToolStripMenuItem) ddi).Clone();
					menu.AddItem(menuItem);
				});
			}
		}

		/// <summary>
		/// Rebuilds the Entry menu from clones of ContextMenuManager.Menus after their states are
		/// refreshed, so the context menus keep the original items.
		/// </summary>
		private class EntryMenuDelegate : NSMenuDelegate
		{
			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void NeedsUpdate(NSMenu menu)
			{
				menu.RemoveAllItems();
				ContextMenuManager.SetControlStates();

				ContextMenuManager.Menus.ForEach(contextMenu =>
				{
					var menuItem = (NSMenuItem) ((ToolStripMenuItem) contextMenu).Clone();
					menu.AddItem(menuItem);
				});
			}
		}

		/// <summary>
		/// Used for menus whose items are added once: NeedsUpdate only runs the given state
		/// callback and changes no items.
		/// </summary>
		private class ControlsVisibilityDelegate : NSMenuDelegate
		{
			/// <summary>
			/// May be null, as for the Window menu, in which case NeedsUpdate does nothing.
			/// </summary>
			private readonly Action setControlStates;

			public ControlsVisibilityDelegate(Action setControlStates)
			{
				this.setControlStates = setControlStates;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{
			}

			public override void NeedsUpdate(NSMenu menu)
			{
				setControlStates?.Invoke();
			}
		}
	}
}
