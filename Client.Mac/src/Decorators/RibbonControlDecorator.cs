/*
 * Builds the main window's ribbon tabs and quick toolbar out of the program's menu items. Most
 * ribbon items, and the toolbar buttons, are bound to one menu item's enabled state, title and
 * tool tip, and when pressed they send that menu item's action. Initialize must run first: it
 * creates every page, group and button into fields. SetControlStates then shows or hides groups
 * and pages, and is called again as the selection, edition and data source change.
 * InitializeToolbar builds the toolbar entries into a shared list that RibbonToolbarDelegate
 * reads. Key-value observable properties let other code drive the title label, navigation toggles
 * and check items just by assigning them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Client;
using Client.Controls;
using Client.Mac.Forms;
using Client.Mac.Forms.BaseForms;

using Daldevel.Utils;
using Daldevel.Utils.Mac;
using Daldevel.Resources.Mac.StringTable;

using Foundation;
using AppKit;
using CoreGraphics;

using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Windows;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;

using EmbeddedViewManager = Daldevel.RemoteDesktopManager.Managers.EmbeddedViewManager;

using Daldevel.RemoteDesktopManager.Types;
using Daldevel.RemoteDesktopManager.Managers.Intranet;
using Daldevel.Images.Mac;
using Daldevel.RemoteDesktopManager.StrongTypes.Ribbon;

namespace Daldevel.RemoteDesktopManager.Decorators
{
	public partial class RibbonControlDecorator : BaseControlDecorator
	{
		/// <summary>
		/// Window whose toolbar InitializeToolbar replaces. It stays null until that call, and
		/// RedrawQuickToolbarItems checks it for full-screen mode only when it is set.
		/// </summary>
		NSWindow _mainWindow;
		/// <summary>
		/// Ribbon view passed to Initialize. Every tab page is added to it. It stays null before
		/// that call, which is why UpdateRibbonViews returns early on null.
		/// </summary>
		public RibbonView RibbonView { get; private set; }
		/// <summary>
		/// Quick toolbar entries in build order. InitializeToolbar clears and refills this list
		/// before it creates the toolbar delegate. The delegate reads the list to answer AppKit for
		/// allowed, default and selectable identifiers, and to hand back the item for each
		/// identifier. The order matters: default toolbar groups appear in the order their first
		/// member was added here.
		/// </summary>
		private readonly List<RibbonControlStruct> _ribbonQuickToolbarControlStructs = new List<RibbonControlStruct> ();

		/// <summary>
		/// Page groups of the Edit tab. Each is created by AddRibbonPageGroup inside
		/// CreateRibbonTabPageEdit and stays null until Initialize runs, so the state setters that
		/// touch them must not be called earlier.
		/// </summary>
		private RibbonPageGroup RibbonPageEditAdd;
		private RibbonPageGroup RibbonPageEditBatch;
		private RibbonPageGroup RibbonPageEditEdit;
		private RibbonPageGroup RibbonPageEditExport;
		private RibbonPageGroup RibbonPageEditOverrides;

		/// <summary>
		/// Home tab groups and page. SetControlStatesHomeTabPage toggles the Connect, DataEntry and
		/// VPN groups. RibbonPageHome is the tab Initialize selects first, and the one
		/// SetControlStates falls back to when the selected tab becomes hidden.
		/// </summary>
		private RibbonPageGroup RibbonPageHomeClipboard;
		private RibbonPageGroup RibbonPageHomeConnect;
		private RibbonPageGroup RibbonPageDataEntry;
		private RibbonPageGroup RibbonPageHomeMacro;
		private RibbonPageGroup RibbonPageHomeMisc;
		private RibbonPageGroup RibbonPageHomeVpn;
		private RibbonPage RibbonPageHome;

		/// <summary>
		/// Help tab groups. SetControlStatesHelpTabPage leaves them as they were created.
		/// </summary>
		private RibbonPageGroup RibbonPageHelpAbout;
		private RibbonPageGroup RibbonPageHelpHelp;
		private RibbonPageGroup RibbonPageHelpSupport;

		/// <summary>
		/// Tools tab groups and page. No state setter in this class changes them after creation.
		/// </summary>
		private RibbonPageGroup RibbonPageToolGenerators;
		private RibbonPageGroup RibbonPageToolManagers;
		private RibbonPageGroup RibbonPageToolOther;
		private RibbonPage RibbonPageTools;

		/// <summary>
		/// View tab groups. Only RibbonPageViewLog is touched after creation, by
		/// SetControlStatesViewTabPage.
		/// </summary>
		private RibbonPageGroup RibbonPageViewLayout;
		private RibbonPageGroup RibbonPageViewLog;
		private RibbonPageGroup RibbonPageViewPanels;
		private RibbonPageGroup RibbonPageViewView;

		/// <summary>
		/// Window tab groups. The Tree View group is shown only in MDI view mode.
		/// </summary>
		private RibbonPageGroup RibbonPageWindowTreeView;
		private RibbonPageGroup RibbonPageWindowWindows;

		/// <summary>
		/// Admin tab groups and page. The whole page is hidden while no data source is connected,
		/// and a change in that visibility makes SetControlStates lay out the tabs again.
		/// </summary>
		private RibbonPageGroup RibbonPageAdminClean;
		private RibbonPageGroup RibbonPageAdminManagement;
		private RibbonPageGroup RibbonPageAdminOther;
		private RibbonPageGroup RibbonPageAdminSettings;
		private RibbonPage RibbonPageAdmin;

		/// <summary>
		/// Actions tab groups and page. RibbonPageActionSpecialCommands starts empty and is cleared
		/// and refilled by RefreshActionsTabPage from the current embedded view's contextual
		/// actions. RibbonPageActions is hidden while the dashboard is current.
		/// </summary>
		private RibbonPageGroup RibbonPageActionActions;
		private RibbonPageGroup RibbonPageActionConnection;
		private RibbonPageGroup RibbonPageActionEdit;
		private RibbonPageGroup RibbonPageActionSettings;
		private RibbonPageGroup RibbonPageActionSpecialCommands;
		private RibbonPage RibbonPageActions;

		/// <summary>
		/// File tab groups, shown in the order they are created. No state setter changes them.
		/// </summary>
		private RibbonPageGroup RibbonPageFileFileDataSources;
		private RibbonPageGroup RibbonPageFileFileImportExport;
		private RibbonPageGroup RibbonPageFileFileLock;
		private RibbonPageGroup RibbonPageFileFileOnline;
		private RibbonPageGroup RibbonPageFileFilePassword;
		private RibbonPageGroup RibbonPageFileFilePreferences;
		private RibbonPageGroup RibbonPageFileFileQuit;

		/// <summary>
		/// Backing fields for the Edit tab ribbon items, read through the public properties in the
		/// Toolbar region. A field stays null until a creation method assigns it.
		/// </summary>
		private BarButtonSubItem _buttonAddEntry;
		private BarButtonItem _buttonBatchAction;
		private BarSubItem _buttonBatchEdit;
		private BarButtonItem _buttonCloneConnection;
		private BarButtonItem _buttonCreateGroupShortcut;
		private BarButtonItem _buttonDeleteConnection;
		private BarButtonSubItem _buttonPlayListManager;
		private BarButtonItem _buttonEditConnection;
		private BarButtonItem _buttonEditConnectionLocalOverride;
		private BarButtonItem _buttonEditConnectionOverride;
		private BarButtonItem _buttonExportRdmConnection;
		private BarButtonItem _buttonExportRdpConnection;
		private BarButtonItem _buttonMoveToAnotherGroup;
		private BarSubItem _buttonPlayListEdit;
		private BarButtonItem _buttonRenameConnection;
		private BarButtonItem _buttonSaveAsTemplate;
		private BarButtonItem _buttonTransferToRepository;

		/// <summary>
		/// Backing fields for the Home tab items. The data entry Check In and Check Out buttons
		/// wrap the same menu items as the Connect group's Check In and Check Out, so both pairs
		/// share one enabled state and run the same command.
		/// </summary>
		private BarButtonItem _buttonAddServerLog;
		private BarButtonItem _buttonAddToFavorites;
		private BarButtonItem _buttonCheckIn;
		private BarButtonItem _buttonCheckOut;
		private BarButtonItem _buttonClipboardConnectionString;
		private BarButtonItem _buttonClipboardCopy;
		private BarButtonItem _buttonClipboardDomain;
		private BarButtonItem _buttonClipboardHost;
		private BarButtonItem _buttonClipboardPassword;
		private BarButtonItem _buttonClipboardPaste;
		private BarButtonItem _buttonClipboardUrl;
		private BarButtonItem _buttonClipboardUsername;
		private BarButtonItem _buttonClipboardUsernameAndPassword;
		private BarButtonItem _buttonClose;
		private BarSubItem _buttonPlayList;
		private BarButtonItem _buttonDataEntryCheckIn;
		private BarButtonItem _buttonDataEntryCheckOut;
		private BarButtonItem _buttonDataEntryCopyPassword;
		private BarButtonItem _buttonDataEntryCopyUsername;
		private BarButtonItem _buttonDataEntryCopyUsernameAndPassword;
		private BarButtonItem _buttonDataEntryOpenUrl;
		private BarButtonItem _buttonDataEntryPasswordView;
		private BarButtonSubItem _buttonDataEntryRunTypingMacro;
		private BarButtonItem _buttonDataEntryView;
		private BarButtonItem _buttonFocus;
		private BarButtonItem _buttonLogOff;
		private BarButtonSubItem _buttonOpenConnection;
		private BarButtonItem _buttonPasswordView;
		private BarButtonItem _buttonReconnect;
		private BarButtonItem _buttonRemoveFromFavorites;
		private BarButtonSubItem _buttonRunTypingMacro;
		private BarSubItem _buttonStatus;
		private BarButtonItem _buttonVpnClose;
		private BarButtonItem _buttonVpnOpen;

		/// <summary>
		/// Quick toolbar entries built by BuildRibbonQuickToolbarControlStructs, also placed in
		/// _ribbonQuickToolbarControlStructs. The named fields let later code reach particular
		/// entries, such as the two navigation toggles for binding and the title label for
		/// recolouring.
		/// </summary>
		private RibbonControlStruct _ribbonToolbarItemEditEntry;
		private RibbonControlStruct _ribbonToolbarItemSearch;
		private RibbonControlStruct _ribbonToolbarItemLockApplication;
		private RibbonControlStruct _ribbonToolbarItemOpenNotifications;
		private RibbonControlStruct _ribbonToolbarItemNavigationToggleRight;
		private RibbonControlStruct _ribbonToolbarItemNavigationToggleLeft;
		private RibbonControlStruct _ribbonToolbarItemNewEntry;
		private RibbonControlStruct _ribbonToolbarItemQuickConnect;
		private RibbonControlStruct _ribbonToolbarItemTitle;
		private RibbonControlStruct _ribbonToolbarItemConnectionFilter;
		/// <summary>
		/// Backing value for the key-value observable NavigationToggleRight. Both navigation toggle
		/// buttons bind their value to it, one through a negating transformer and one directly.
		/// </summary>
		private bool _navigationToggleRight;

		/// <summary>
		/// Backing fields for the Tools tab buttons, all assigned in CreateRibbonTabPageTools.
		/// </summary>
		private BarButtonItem _buttonExtensionsManager;
		private BarButtonItem _buttonPasswordAnalyzer;
		private BarButtonItem _buttonLocalInventoryReport;
		private BarButtonItem _buttonPasswordGenerator;
		private BarButtonItem _buttonSSHKeyGenerator;
		private BarButtonItem _buttonTrpPlayer;

		/// <summary>
		/// Backing fields for the View tab items. The two check items differ from plain buttons:
		/// their check state binds to DashboardState and NavigationState on this decorator rather
		/// than to the menu item.
		/// </summary>
		private BarButtonItem _buttonAllConnection;
		private BarButtonItem _buttonDownloads;
		private BarButtonItem _buttonFavoriteConnection;
		private BarButtonItem _buttonSELROVIAConnection;
		private BarButtonItem _buttonOpenedConnection;
		private BarButtonItem _buttonPersonalConnection;
		private BarButtonItem _buttonQuickConnect;
		private BarButtonItem _buttonViewAdvancedSearch;
		private BarButtonItem _buttonViewConnectionLogGlobal;
		private BarButtonItem _buttonViewConnectionLogLocal;
		private BarButtonItem _buttonViewCredentials;
		private BarButtonItem _buttonViewMultiVaultAdvancedSearch;
		private BarButtonItem _buttonViewTodoGlobal;
		private BarCheckItem _buttonToggleDashboard;
		private BarCheckItem _buttonToggleNavigation;
		/// <summary>
		/// Both check states start On, so the Dashboard and Navigation check items show as checked
		/// until other code assigns DashboardState or NavigationState.
		/// </summary>
		private NSCellStateValue _dashboardState = NSCellStateValue.On;
		private NSCellStateValue _navigationState = NSCellStateValue.On;

		/// <summary>
		/// Backing fields for the Window tab buttons, assigned in CreateRibbonTabPageWindow.
		/// </summary>
		private BarButtonItem _buttonCloseAll;
		private BarButtonItem _buttonCloseCurrent;
		private BarButtonItem _buttonCollapseAll;
		private BarButtonItem _buttonExpandAll;
		private BarButtonItem _buttonResetLayout;

		/// <summary>
		/// Backing fields for the Admin tab buttons. Their page is shown only while a data source
		/// is connected.
		/// </summary>
		private BarButtonItem _buttonChangeCurrentPassword;
		private BarButtonItem _buttonDatabaseSettings;
		private BarButtonItem _buttonDataSourcePermissions;
		private BarButtonItem _buttonPackDatabase;
		private BarButtonItem _buttonReports;
		private BarButtonItem _buttonRepositories;
		private BarButtonItem _buttonRoles;
		private BarButtonItem _buttonLicenses;
		private BarButtonItem _buttonRootSettings;
		private BarButtonItem _buttonSecurityGroups;
		private BarButtonItem _buttonSecurityProvider;
		private BarButtonItem _buttonTrash;
		private BarButtonItem _buttonUsers;

		/// <summary>
		/// Backing fields for the Actions tab items. Most mirror items of
		/// Program.EmbeddedMenuManager rather than the main menu, and ChkTogglePinned takes its
		/// check state from that menu item's own state key.
		/// </summary>
		private BarButtonItem _buttonDisconnect;
		private BarButtonItem _buttonDisconnectAll;
		private BarButtonItem _buttonDisconnectAllExceptCurrent;
		private BarButtonItem _buttonDuplicate;
		private BarButtonItem _buttonLogOffEmbedded;
		private BarButtonItem _buttonReconnectEmbedded;
		private BarButtonSubItem _buttonRunTypingMacroEmbedded;
		private BarButtonItem _buttonSaveConnectionAs;
		private BarCheckItem _buttonTogglePinned;

		/// <summary>
		/// Backing fields for the File tab items. The BarSubItem ones are drop-down-only entries
		/// built by AddBarSubItemDropDown.
		/// </summary>
		private BarSubItem _buttonBackup;
		private BarButtonItem _buttonChangeMasterKey;
		private BarButtonItem _buttonDataSources;
		private BarSubItem _buttonExport;
		private BarButtonItem _buttonGoOffline;
		private BarButtonItem _buttonGoOnline;
		private BarSubItem _buttonImport;
		private BarButtonItem _buttonLockApplication;
		private BarButtonItem _buttonManagePassword;
		private BarSubItem _buttonMyAccountInfo;
		private BarButtonItem _buttonMyDataSourceInfo;
		private BarButtonItem _buttonOptions;
		private BarButtonItem _buttonQuit;
		private BarSubItem _buttonRdmo;
		private BarButtonItem _buttonRefresh;
		private BarSubItem _buttonTemplates;
		private BarSubItem _buttonWorkspaces;

		/// <summary>
		/// Text shown by the toolbar title label, which binds its value to the exported title key.
		/// It starts as the application name.
		/// </summary>
		private string _title = Managers.ApplicationManager.ApplicationName;
		[Export ("title")]
		public string Title {
			get {
				return _title;
			}
			set {
				// The WillChangeValue and DidChangeValue pair is what tells the bound title label
				// to refresh. Assigning _title directly would change the value without notifying
				// the binding.
				WillChangeValue ("title");
				_title = value;
				DidChangeValue ("title");
			}
		}

		/// <summary>
		/// Style for items that are small in the regular edition: SimplifedSmall normally, Default
		/// in the free edition. ButClipboardHost, ButAddToFavorites and ButRemoveFromFavorites use
		/// it, so those three switch to Default only in the free edition.
		/// </summary>
		private static RibbonItemStyles RibbonStyleSmallOrDefaultForRegular {
			get {
				var ribbonItemStyles = RibbonItemStyles.SimplifedSmall;
				if (Kernel.RegistrationService.IsFreeEdition) {
					ribbonItemStyles = RibbonItemStyles.Default;
				}

				return ribbonItemStyles;
			}
		}

		/// <summary>
		/// Factory helpers that only create the item and set its Name, which callers take from the
		/// menu item. The Add helpers below call them before binding and placing the item.
		/// </summary>
		public static BarButtonItem CreateBarButtonItem(string name)
		{
			BarButtonItem item = new BarButtonItem ();
			item.Name = name;
			return item;
		}

		public static BarButtonSubItem CreateBarButtonSubItem(string name)
		{
			BarButtonSubItem item = new BarButtonSubItem ();
			item.Name = name;
			return item;
		}

		public static BarCheckItem CreateBarCheckItem(string name)
		{
			BarCheckItem item = new BarCheckItem ();
			item.Name = name;
			return item;
		}

		public static BarSubItem CreateBarSubItem(string name)
		{
			BarSubItem item = new BarSubItem ();
			item.Name = name;
			return item;
		}

		/// <summary>
		/// Builds every tab page. It must run before SetControlStates or any per-tab state setter,
		/// because those read the group and page fields it assigns. Pages are passed to
		/// RibbonView.AddTabPage in the call order below: File, Home, Actions, Edit, View, Admin,
		/// Tools, Window, Help.
		/// </summary>
		public void Initialize(RibbonView ribbonView)
		{
			RibbonView = ribbonView;
			CreateRibbonTabPageFile ();
			CreateRibbonTabPageHome ();
			CreateRibbonTabPageActions ();
			CreateRibbonTabPageEdit ();
			CreateRibbonTabPageView ();
			CreateRibbonTabPageAdmin ();
			CreateRibbonTabPageTools ();
			CreateRibbonTabPageWindow ();
			CreateRibbonTabPageHelp ();

			// States are applied once before SetTabsVisibility, so the Admin and Actions pages
			// already carry their computed visibility when the tab strip is first laid out.
			SetControlStates ();
			RibbonView.SetTabsVisibility ();

			// Home is selected even when the saved option says the ribbon was collapsed. ToggleOff
			// then collapses it, so Home stays the selected tab while the ribbon is collapsed.
			bool expanded = Kernel.OptionService.Options.RibbonExpanded;
			RibbonView.SelectPage (RibbonPageHome);
			if (!expanded) {
				RibbonView.ToggleOff (RibbonPageHome);
			}
		}

		/// <summary>
		/// Builds the window toolbar and returns it. The quick toolbar entries are rebuilt before
		/// RibbonToolbarDelegate is constructed, because the delegate reads the list in its
		/// constructor to fix the allowed and default identifiers. Built afterwards, it would allow
		/// only the two spacer identifiers and have no defaults. Calling this again clears and
		/// refills the list and replaces the window's toolbar.
		/// </summary>
		public NSToolbar InitializeToolbar(NSWindow mainWindow)
		{
			_mainWindow = mainWindow;

			_ribbonQuickToolbarControlStructs.Clear();
			BuildRibbonQuickToolbarControlStructs();

			var toolbar = new SimpleToolbar("main");
			// Whenever the toolbar reports it needs an update, the main menu states are
			// recomputed. The quick toolbar buttons are bound to those menu items, so they follow
			// the new states.
			toolbar.NeedsUpdate += ToolbarNeedsUpdate;
			Toolbar = toolbar;
			// User customization is off. The identifier main given to SimpleToolbar is the key
			// under which AppKit autosaves the toolbar configuration.
			Toolbar.AllowsUserCustomization = false;
			Toolbar.AutosavesConfiguration = true;
			Toolbar.DisplayMode = NSToolbarDisplayMode.Icon;
			Toolbar.ShowsBaselineSeparator = false;
			Toolbar.Delegate = new RibbonToolbarDelegate(this);

			// Set after the toolbar buttons exist, so their bindings on navigationToggleRight pick
			// up the option: true when the navigation toggle is configured on the right.
			NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.Right;

			// If the window already had a toolbar, its current height is remembered so the window
			// can return to that height after the swap. A window without a toolbar keeps h at 0
			// and is not resized.
			nfloat h = 0;
			if (_mainWindow.Toolbar != null)
				h = _mainWindow.Frame.Height;
			_mainWindow.Toolbar = Toolbar;
			// Outside full screen, the frame is reset to height h while keeping the top edge the
			// swap left. Cocoa frames grow upward from the bottom-left, so Y drops by the height
			// difference. Example: after the swap the frame is Y 120, height 780 (top 900) and h
			// is 800; the new frame is Y 120 + (780 - 800) = 100, height 800, top still 900.
			if ((_mainWindow.StyleMask & NSWindowStyle.FullScreenWindow) != NSWindowStyle.FullScreenWindow)
				if (h > 0)
					_mainWindow.SetFrame(
						new CGRect(
							_mainWindow.Frame.X, 
							_mainWindow.Frame.Y + (_mainWindow.Frame.Height - h), 
							_mainWindow.Frame.Width, 
							h), 
						true);

			return Toolbar;
		}

		/// <summary>
		/// Handler for SimpleToolbar.NeedsUpdate. It refreshes the menu items the toolbar buttons
		/// are bound to, not the buttons directly.
		/// </summary>
		private void ToolbarNeedsUpdate()
		{
			Program.MainMenuManager.SetControlStates();
		}

		/// <summary>
		/// Recomputes group and page visibility on every tab from the current selection, edition,
		/// data source, view mode and embedded view. It can run repeatedly, but only after
		/// Initialize. Admin and Actions are the only pages whose Visible these setters change, so
		/// their old values are recorded first and compared afterwards.
		/// </summary>
		public void SetControlStates()
		{
			var isTabVisible1 = RibbonPageAdmin.Visible;
			var isTabVisible2 = RibbonPageActions.Visible;
			// Built from Program.Root and passed only to the Home setter. Its IsDataEntry,
			// IsSessionScriptTools and IsContact flags decide which Home groups show.
			var states = new ConnectionControlStates(Program.Root);

			{
				// SetControlStatesActionsTabPage also rebuilds the Special Commands group when the
				// current embedded view has changed, so this block can add or remove ribbon items,
				// not just toggle visibility.
				SetControlStatesFileTabPage ();
				SetControlStatesHomeTabPage (states);
				SetControlStatesAdminTabPage ();
				SetControlStatesViewTabPage ();
				SetControlStatesToolsTabPage ();
				SetControlStatesWindowTabPage ();
				SetControlStatesActionsTabPage ();
				SetControlStatesHelpTabPage ();
				SetControlStatesEditTabPage ();
			}

			// Tabs are laid out again only when the Admin or Actions page flipped. If the selected
			// page has just been hidden, for example Admin after the data source goes away, the
			// selection falls back to Home so the ribbon does not stay on a hidden page.
			if (isTabVisible1 != RibbonPageAdmin.Visible ||
				isTabVisible2 != RibbonPageActions.Visible) {
				RibbonView.SetTabsVisibility ();
				if (RibbonView != null &&
					RibbonView.SelectedPage != null &&
					!RibbonView.SelectedPage.Visible)
					RibbonView.SelectPage (RibbonPageHome);
			}
		}

		/// <summary>
		/// Entry point for outside refreshes. It returns quietly before Initialize has set
		/// RibbonView, then recomputes all states and asks the selected page to update which of its
		/// items are visible.
		/// </summary>
		public void UpdateRibbonViews()
		{
			if (this.RibbonView == null)
				return;

			SetControlStates();

			if (this.RibbonView.SelectedPage != null)
				this.RibbonView.SelectedPage.SetContentVisibility();
		}

		/// <summary>
		/// Adds a drop-down-only item. Unlike the button helpers it attaches no Activated handler,
		/// so pressing it only opens the list getDropDownItems returns at that moment. item is cast
		/// to ToolStripMenuItem for the bindings, so another IToolStripMenuItem type makes the cast
		/// throw. With a null pageGroup the item is returned without being placed anywhere.
		/// </summary>
		protected BarSubItem AddBarSubItemDropDown(RibbonPageGroup pageGroup, IToolStripMenuItem item, Func<IToolStripMenuItem[]> getDropDownItems, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SimplifedSmall)
		{
			var menuItem = (ToolStripMenuItem)item;
			var subItem = CreateBarSubItem(item.Name);
			subItem.Caption = item.TextRibbon;
			subItem.Glyph = item.RibbonSmallImage.ToNSImage();
			subItem.LargeGlyph = item.RibbonLargeImage.ToNSImage();
			subItem.Tag = item; //in case we need to access the original item
			subItem.RibbonStyle = ribbonItemStyles;

			subItem.GetDropDownItems = getDropDownItems;

			// These bindings keep the item following the menu item after creation: enabled, title
			// and tool tip track it, and hidden reads its visible key.
			subItem.Bind ("enabled", menuItem, "enabled", ObjectHelper.NSDictionaryEmpty);
			subItem.Bind ("title", menuItem, "title", ObjectHelper.NSDictionaryEmpty);
			subItem.Bind ("toolTip", menuItem, "toolTip", ObjectHelper.NSDictionaryEmpty);
			subItem.Bind ("hidden", menuItem, "visible", ObjectHelper.NSDictionaryEmpty);
			subItem.Bind (new NSString ("identifier"), RibbonView, "selectedPage", ObjectHelper.NSDictionaryEmpty);


			if (pageGroup != null) {
				pageGroup.AddItem (subItem);
			}

			return subItem;
		}

		/// <summary>
		/// Mirrors a menu item as a ribbon button: the bindings keep it following the menu item, and
		/// activating it runs the menu item's command (RibbonSubitemTarget2).
		/// </summary>
		protected BarButtonItem AddBarButtonItem(RibbonPageGroup pageGroup, IToolStripMenuItem item, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SimplifedSmall)
		{
			return BindRibbonItem(CreateBarButtonItem(item.Name), pageGroup, item, ribbonItemStyles);
		}

		/// <summary>
		/// Like AddBarButtonItem, with a drop-down part whose entries getDropDownItems gives each time
		/// it opens.
		/// </summary>
		protected BarButtonSubItem AddBarButtonItemDropDown(RibbonPageGroup pageGroup, IToolStripMenuItem item, Func<IToolStripMenuItem[]> getDropDownItems, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SimplifedSmall)
		{
			var subItem = BindRibbonItem(CreateBarButtonSubItem(item.Name), pageGroup, item, ribbonItemStyles);
			subItem.GetDropDownItems = getDropDownItems;
			return subItem;
		}

		/// <summary>
		/// A check item: its state follows keyPath on observable, which may be another object than the
		/// menu item; the rest follows the menu item.
		/// </summary>
		protected BarCheckItem AddBarCheckItem(RibbonPageGroup pageGroup, IToolStripMenuItem item, NSObject observable, string keyPath, RibbonItemStyles ribbonItemStyles = RibbonItemStyles.SimplifedSmall)
		{
			var checkItem = BindRibbonItem(CreateBarCheckItem(item.Name), pageGroup, item, ribbonItemStyles);
			checkItem.Bind ("state", observable, keyPath, ObjectHelper.NSDictionaryEmpty);
			return checkItem;
		}

		/// <summary>
		/// Shared setup for the button and check helpers. Caption and both glyph sizes are assigned
		/// once from the menu item rather than bound, so a caller that changes them afterwards, as
		/// the Batch Action button does, changes only the ribbon item. Tag keeps the menu item so
		/// RibbonSubitemTarget2 can find its action. The cast to ToolStripMenuItem throws for any
		/// other IToolStripMenuItem type.
		/// </summary>
		private T BindRibbonItem<T>(T ribbonItem, RibbonPageGroup pageGroup, IToolStripMenuItem item, RibbonItemStyles ribbonItemStyles) where T : BaseRibbonItem
		{
			var menuItem = (ToolStripMenuItem)item;
			ribbonItem.Caption = item.TextRibbon;
			ribbonItem.Glyph = item.RibbonSmallImage.ToNSImage();
			ribbonItem.LargeGlyph = item.RibbonLargeImage.ToNSImage();
			ribbonItem.Tag = item;
			ribbonItem.RibbonStyle = ribbonItemStyles;
			// Every item built here gets the same activation handler. The item's Tag is what tells
			// the handler which menu action to run.
			ribbonItem.Activated += RibbonSubitemTarget2;

			ribbonItem.Bind ("enabled", menuItem, "enabled", ObjectHelper.NSDictionaryEmpty);
			ribbonItem.Bind ("title", menuItem, "title", ObjectHelper.NSDictionaryEmpty);
			ribbonItem.Bind ("toolTip", menuItem, "toolTip", ObjectHelper.NSDictionaryEmpty);
			ribbonItem.Bind ("hidden", menuItem, "visible", ObjectHelper.NSDictionaryEmpty);

			// With a null pageGroup the item is still bound and wired, but it is not shown in any
			// group.
			if (pageGroup != null) {
				pageGroup.AddItem (ribbonItem);
			}

			return ribbonItem;
		}

		/// <summary>
		/// Creates a free-standing group with a name and caption. It becomes part of a tab only
		/// when passed to CreateRibbonTabPage.
		/// </summary>
		protected RibbonPageGroup AddRibbonPageGroup(string name, string caption, NSImage image = null)
		{
			RibbonPageGroup group = new RibbonPageGroup ();
			group.Name = name;
			group.Caption = caption;

			return group;
		}

		/// <summary>
		/// Builds a page, adds the groups in array order and registers the page with RibbonView
		/// under its title. The array order, not the order the groups were created in, decides
		/// their order on the page. Example: CreateRibbonTabPageEdit creates Add, Batch, Edit,
		/// Export, Overrides but passes Add, Edit, Overrides, Batch, Export.
		/// </summary>
		private RibbonPage CreateRibbonTabPage(string name, string title, RibbonPageGroup[] ribbonPageGroups)
		{
			var page = new RibbonPage();
			page.Name = name;
			page.Title = title;

			ribbonPageGroups.ForEach(p => page.Groups.Add(p));

			RibbonView.AddTabPage(page.Title, page);

			return page;
		}

		/// <summary>
		/// Activation handler for items built by BindRibbonItem. It recovers the menu item from Tag
		/// and, when that item has a command with a target, sends the item's action selector to its
		/// target with the menu item as the argument, as a menu click passes its sender. A Tag that
		/// is not a ToolStripMenuItem does nothing.
		/// </summary>
		private void RibbonSubitemTarget2(object sender, EventArgs e)
		{
			var tag = (sender as BaseRibbonItem).Tag;
			var item = tag as ToolStripMenuItem;
			if (item != null && item.Command != null && item.Command.Target != null) {
				// A delay of 0 uses the run-loop form of performSelector, so the action runs after
				// the ribbon's event handling returns rather than inside it.
				item.Target.PerformSelector (item.Action, item, 0);
			}
		}

		#region Toolbar

		/// <summary>
		/// Edit tab items for other code. The private setters are called from
		/// CreateRibbonTabPageEdit, and a getter returns null until its field has been assigned.
		/// </summary>
		public BarButtonSubItem ButAddEntry {
			get {
				return _buttonAddEntry;
			}
			private set {
				_buttonAddEntry = value;
			}
		}

		public BarButtonItem ButBatchAction {
			get {
				return _buttonBatchAction;
			}
			private set {
				_buttonBatchAction = value;
			}
		}

		public BarSubItem ButBatchEdit {
			get {
				return _buttonBatchEdit;
			}
			private set {
				_buttonBatchEdit = value;
			}
		}

		public BarButtonItem ButCloneConnection {
			get {
				return _buttonCloneConnection;
			}
			private set {
				_buttonCloneConnection = value;
			}
		}

		public BarButtonItem ButCreateGroupShortcut {
			get {
				return _buttonCreateGroupShortcut;
			}
			private set {
				_buttonCreateGroupShortcut = value;
			}
		}

		public BarButtonItem ButDeleteConnection {
			get {
				return _buttonDeleteConnection;
			}
			private set {
				_buttonDeleteConnection = value;
			}
		}

		public BarButtonSubItem ButPlayListManager {
			get {
				return _buttonPlayListManager;
			}
			private set {
				_buttonPlayListManager = value;
			}
		}

		public BarButtonItem ButEditConnection {
			get {
				return _buttonEditConnection;
			}
			private set {
				_buttonEditConnection = value;
			}
		}

		public BarButtonItem ButEditConnectionLocalOverride {
			get {
				return _buttonEditConnectionLocalOverride;
			}
			private set {
				_buttonEditConnectionLocalOverride = value;
			}
		}

		public BarButtonItem ButEditConnectionOverride {
			get {
				return _buttonEditConnectionOverride;
			}
			private set {
				_buttonEditConnectionOverride = value;
			}
		}

		public BarButtonItem ButExportRDMConnection {
			get {
				return _buttonExportRdmConnection;
			}
			private set {
				_buttonExportRdmConnection = value;
			}
		}

		public BarButtonItem ButExportRDPConnection {
			get {
				return _buttonExportRdpConnection;
			}
			private set {
				_buttonExportRdpConnection = value;
			}
		}

		public BarButtonItem ButMoveToAnotherGroup {
			get {
				return _buttonMoveToAnotherGroup;
			}
			private set {
				_buttonMoveToAnotherGroup = value;
			}
		}

		/// <summary>
		/// Returns the Edit group's play list drop-down stored in _buttonPlayListEdit, not
		/// _buttonPlayListManager.
		/// </summary>
		public BarSubItem ButEditPlayListManager {
			get {
				return _buttonPlayListEdit;
			}
			private set {
				_buttonPlayListEdit = value;
			}
		}

		public BarButtonItem ButRenameConnection {
			get {
				return _buttonRenameConnection;
			}
			private set {
				_buttonRenameConnection = value;
			}
		}

		public BarButtonItem ButSaveAsTemplate {
			get {
				return _buttonSaveAsTemplate;
			}
			private set {
				_buttonSaveAsTemplate = value;
			}
		}

		public BarButtonItem ButTransferToRepository {
			get {
				return _buttonTransferToRepository;
			}
			private set {
				_buttonTransferToRepository = value;
			}
		}
		#endregion	
		#region Ribbon Pages

		/// <summary>
		/// The Batch group is shown on every refresh. The Overrides group is hidden in the free
		/// edition and shown otherwise, and is re-evaluated on every SetControlStates call.
		/// </summary>
		public void SetControlStatesEditTabPage()
		{
			RibbonPageEditBatch.Visible = true;
			RibbonPageEditOverrides.Visible = !Kernel.RegistrationService.IsFreeEdition;
		}

		/// <summary>
		/// Builds the Edit tab's five groups, then the page. ButAddEntry's drop-down lists the
		/// children of MnuAdd, while MnuAddEntry supplies the button's caption, state and action.
		/// </summary>
		private void CreateRibbonTabPageEdit()
		{
			//Tab Page Edit > Add
			{
				RibbonPageEditAdd = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupEdit.Key, Properties.UIResources.pnlEditAdd);

				// Each drop-down first recomputes the edit menu states, so the listed items carry
				// current enabled and visible values, then returns a fresh array of the menu's
				// children at the moment the list opens.
				ButAddEntry =  AddBarButtonItemDropDown(RibbonPageEditAdd, Program.MainMenuManager.EditMenuManager.MnuAddEntry, () =>
					{
						Program.MainMenuManager.EditMenuManager.SetControlStates();
						return Program.MainMenuManager.EditMenuManager.MnuAdd.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
				ButCloneConnection =  AddBarButtonItem(RibbonPageEditAdd, Program.MainMenuManager.EditMenuManager.MnuCloneConnection);
				ButCreateGroupShortcut =  AddBarButtonItem(RibbonPageEditAdd, Program.MainMenuManager.EditMenuManager.MnuCreateGroupShortcut);
				ButSaveAsTemplate =  AddBarButtonItem(RibbonPageEditAdd, Program.MainMenuManager.EditMenuManager.MnuSaveAsTemplate);
			}
			//Tab Page Edit > Batch
			{
				RibbonPageEditBatch = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupBatch.Key, Properties.UIResources.pnlEditBatch);

				ButBatchAction =  AddBarButtonItem(RibbonPageEditBatch, Program.MainMenuManager.EditMenuManager.MnuBatchEditBatchActions, RibbonItemStyles.Default);			
				// The Batch Action glyphs are replaced after binding, so the button shows the
				// batch images instead of the menu item's ribbon images.
				ButBatchAction.Glyph = ImageResources.RibbonEditBatchSmall.ToNSImage();
				ButBatchAction.LargeGlyph = ImageResources.RibbonEditBatchLarge.ToNSImage();

				ButBatchEdit =  AddBarSubItemDropDown(RibbonPageEditBatch, Program.MainMenuManager.EditMenuManager.MnuBatchEdit, () =>
					{
						Program.MainMenuManager.EditMenuManager.SetControlStates();
						return Program.MainMenuManager.EditMenuManager.MnuBatchEdit.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);

				ButTransferToRepository =  AddBarButtonItem(RibbonPageEditBatch, Program.MainMenuManager.MnuTransferToRepository, RibbonItemStyles.Default);
			}
			//Tab Page Edit > Edit
			{
				RibbonPageEditEdit = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageEdit.Key, Properties.UIResources.pnlEditEdit);
				ButEditConnection =  AddBarButtonItem(RibbonPageEditEdit, Program.MainMenuManager.EditMenuManager.MnuEditConnection, RibbonItemStyles.Default);
				ButRenameConnection =  AddBarButtonItem(RibbonPageEditEdit, Program.MainMenuManager.EditMenuManager.MnuRenameConnection);
				ButMoveToAnotherGroup =  AddBarButtonItem(RibbonPageEditEdit, Program.MainMenuManager.EditMenuManager.MnuMoveToAnotherGroup);
				ButDeleteConnection =  AddBarButtonItem(RibbonPageEditEdit, Program.MainMenuManager.EditMenuManager.MnuDeleteConnection);
				ButEditPlayListManager =  AddBarSubItemDropDown(RibbonPageEditEdit, Program.MainMenuManager.EditMenuManager.MnuPlayList, () =>
					{
						Program.MainMenuManager.EditMenuManager.SetControlStates();
						return Program.MainMenuManager.EditMenuManager.MnuPlayList.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
			}
			//Tab Page Edit > Export
			{
				RibbonPageEditExport = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageEditExport.Key, Properties.UIResources.pnlEditExport);
				ButExportRDPConnection =  AddBarButtonItem(RibbonPageEditExport, Program.MainMenuManager.EditMenuManager.MnuExportRDPConnection);
				ButExportRDMConnection =  AddBarButtonItem(RibbonPageEditExport, Program.MainMenuManager.EditMenuManager.MnuExportRDMConnection);
			}
			//Tab Page Edit > Override
			{
				RibbonPageEditOverrides = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageEditOverrides.Key, Properties.UIResources.pnlEditOverrides);
				ButEditConnectionOverride =  AddBarButtonItem(RibbonPageEditOverrides, Program.MainMenuManager.EditMenuManager.MnuEditConnectionOverride, RibbonItemStyles.Default);
				ButEditConnectionLocalOverride =  AddBarButtonItem(RibbonPageEditOverrides, Program.MainMenuManager.EditMenuManager.MnuEditConnectionLocalOverride, RibbonItemStyles.Default);
			}

			// Page order of groups: Add, Edit, Overrides, Batch, Export. The page is kept only in
			// a local because no setter needs the Edit page itself.
			RibbonPage page = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageEdit.Key, Properties.UIResources.mnuEdit, new RibbonPageGroup[] { RibbonPageEditAdd, RibbonPageEditEdit, RibbonPageEditOverrides, RibbonPageEditBatch, RibbonPageEditExport });
		}
		#endregion
		#region Ribbon Pages

		/// <summary>
		/// Home tab item properties. Their setters are called from CreateRibbonTabPageHome, and a
		/// getter returns null until then.
		/// </summary>
		public BarButtonItem ButAddServerLog {
			get {
				return _buttonAddServerLog;
			}
			private set {
				_buttonAddServerLog = value;
			}
		}

		public BarButtonItem ButAddToFavorites {
			get {
				return _buttonAddToFavorites;
			}
			private set {
				_buttonAddToFavorites = value;
			}
		}

		public BarButtonItem ButCheckIn {
			get {
				return _buttonCheckIn;
			}
			private set {
				_buttonCheckIn = value;
			}
		}

		public BarButtonItem ButCheckOut {
			get {
				return _buttonCheckOut;
			}
			private set {
				_buttonCheckOut = value;
			}
		}

		public BarButtonItem ButClipboardConnectionString {
			get {
				return _buttonClipboardConnectionString;
			}
			private set {
				_buttonClipboardConnectionString = value;
			}
		}

		public BarButtonItem ButClipboardCopy {
			get {
				return _buttonClipboardCopy;
			}
			private set {
				_buttonClipboardCopy = value;
			}
		}

		public BarButtonItem ButClipboardDomain {
			get {
				return _buttonClipboardDomain;
			}
			private set {
				_buttonClipboardDomain = value;
			}
		}

		public BarButtonItem ButClipboardHost {
			get {
				return _buttonClipboardHost;
			}
			private set {
				_buttonClipboardHost = value;
			}
		}

		public BarButtonItem ButClipboardPassword {
			get {
				return _buttonClipboardPassword;
			}
			private set {
				_buttonClipboardPassword = value;
			}
		}

		public BarButtonItem ButClipboardPaste {
			get {
				return _buttonClipboardPaste;
			}
			private set {
				_buttonClipboardPaste = value;
			}
		}

		public BarButtonItem ButClipboardUrl {
			get {
				return _buttonClipboardUrl;
			}
			private set {
				_buttonClipboardUrl = value;
			}
		}

		public BarButtonItem ButClipboardUserName {
			get {
				return _buttonClipboardUsername;
			}
			private set {
				_buttonClipboardUsername = value;
			}
		}

		public BarButtonItem ButClipboardUserNameAndPassword {
			get {
				return _buttonClipboardUsernameAndPassword;
			}
			private set {
				_buttonClipboardUsernameAndPassword = value;
			}
		}

		public BarButtonItem ButClose {
			get {
				return _buttonClose;
			}
			private set {
				_buttonClose = value;
			}
		}

		public BarSubItem ButPlayList {
			get {
				return _buttonPlayList;
			}
			private set {
				_buttonPlayList = value;
			}
		}

		public BarButtonItem ButDataEntryCheckIn {
			get {
				return _buttonDataEntryCheckIn;
			}
			private set {
				_buttonDataEntryCheckIn = value;
			}
		}

		public BarButtonItem ButDataEntryCheckOut {
			get {
				return _buttonDataEntryCheckOut;
			}
			private set {
				_buttonDataEntryCheckOut = value;
			}
		}

		public BarButtonItem ButDataEntryCopyPassword {
			get {
				return _buttonDataEntryCopyPassword;
			}
			private set {
				_buttonDataEntryCopyPassword = value;
			}
		}

		public BarButtonItem ButDataEntryCopyUserName {
			get {
				return _buttonDataEntryCopyUsername;
			}
			private set {
				_buttonDataEntryCopyUsername = value;
			}
		}

		public BarButtonItem ButDataEntryCopyUserNameAndPassword {
			get {
				return _buttonDataEntryCopyUsernameAndPassword;
			}
			private set {
				_buttonDataEntryCopyUsernameAndPassword = value;
			}
		}

		public BarButtonItem ButDataEntryOpenUrl {
			get {
				return _buttonDataEntryOpenUrl;
			}
			private set {
				_buttonDataEntryOpenUrl = value;
			}
		}

		public BarButtonItem ButDataEntryPasswordView {
			get {
				return _buttonDataEntryPasswordView;
			}
			private set {
				_buttonDataEntryPasswordView = value;
			}
		}

		public BarButtonSubItem ButDataEntryRunTypingMacro {
			get {
				return _buttonDataEntryRunTypingMacro;
			}
			private set {
				_buttonDataEntryRunTypingMacro = value;
			}
		}

		public BarButtonItem ButDataEntryView {
			get {
				return _buttonDataEntryView;
			}
			private set {
				_buttonDataEntryView = value;
			}
		}

		public BarButtonItem ButFocus {
			get {
				return _buttonFocus;
			}
			private set {
				_buttonFocus = value;
			}
		}

		public BarButtonItem ButLogOff {
			get {
				return _buttonLogOff;
			}
			private set {
				_buttonLogOff = value;
			}
		}

		public BarButtonSubItem ButOpenConnection {
			get {
				return _buttonOpenConnection;
			}
			private set {
				_buttonOpenConnection = value;
			}
		}

		public BarButtonItem ButPasswordView {
			get {
				return _buttonPasswordView;
			}
			private set {
				_buttonPasswordView = value;
			}
		}

		public BarButtonItem ButReconnect {
			get {
				return _buttonReconnect;
			}
			private set {
				_buttonReconnect = value;
			}
		}

		public BarButtonItem ButRemoveFromFavorites {
			get {
				return _buttonRemoveFromFavorites;
			}
			private set {
				_buttonRemoveFromFavorites = value;
			}
		}

		public BarButtonSubItem ButRunTypingMacro {
			get {
				return _buttonRunTypingMacro;
			}
			private set {
				_buttonRunTypingMacro = value;
			}
		}

		public BarSubItem ButStatus {
			get {
				return _buttonStatus;
			}
			private set {
				_buttonStatus = value;
			}
		}

		public BarButtonItem ButVPNClose {
			get {
				return _buttonVpnClose;
			}
			private set {
				_buttonVpnClose = value;
			}
		}

		public BarButtonItem ButVPNOpen {
			get {
				return _buttonVpnOpen;
			}
			private set {
				_buttonVpnOpen = value;
			}
		}

		/// <summary>
		/// Returns a new one-element array holding the menu item that runs a typing macro in the
		/// tab page. All three typing macro drop-downs, two on Home and one on Actions, list only
		/// this item.
		/// </summary>
		private static IToolStripMenuItem[] GetEmbeddedTypingMacroMenu
		{
			get
			{
				return new IToolStripMenuItem[] { Program.MainMenuManager.EditMenuManager.MnuDataEntryRunTypingMacroInTabPage };
			}
		}

		/// <summary>
		/// Worked cases: for a data entry or a contact, Connect is hidden and DataEntry shown; for
		/// session script tools both are hidden; for any other selection Connect is shown and
		/// DataEntry hidden. The two groups can never both be visible. VPN follows
		/// IsRemoteDesktopManager, regardless of the selection.
		/// </summary>
		public void SetControlStatesHomeTabPage(ConnectionControlStates states)
		{
			RibbonPageHomeConnect.Visible = !(states.IsDataEntry ||
				states.IsSessionScriptTools ||
				states.IsContact);

			RibbonPageDataEntry.Visible = (states.IsDataEntry || states.IsContact);
			RibbonPageHomeVpn.Visible = Kernel.ApplicationService.IsRemoteDesktopManager;
		}

		/// <summary>
		/// Builds the Home tab. Groups are created as Clipboard, Connect, DataEntry, Macro, Misc,
		/// VPN but shown as Connect, DataEntry, Macro, Clipboard, VPN, Misc, following the array
		/// passed to CreateRibbonTabPage.
		/// </summary>
		private void CreateRibbonTabPageHome()
		{
			//Tab Page Home > Clipboard
			{
				RibbonPageHomeClipboard = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHomeClipboard.Key, Properties.UIResources.pnlHomeClipboard);
				ButClipboardUserNameAndPassword = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardUserNameAndPassword, RibbonItemStyles.Default);
				ButClipboardUserName = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardUserName, RibbonItemStyles.Default);
				ButClipboardPassword = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardPassword, RibbonItemStyles.Default);
				ButClipboardConnectionString = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardConnectionString, RibbonItemStyles.Default);
				// ButClipboardHost uses the edition-dependent style. The Url, Domain, Copy and
				// Paste buttons fall back to the helper's default SimplifedSmall.
				ButClipboardHost = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardHost, RibbonStyleSmallOrDefaultForRegular);
				ButClipboardUrl = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardUrl);
				ButClipboardDomain = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardDomain);
				ButClipboardCopy = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardCopy);
				ButClipboardPaste = AddBarButtonItem(RibbonPageHomeClipboard, Program.MainMenuManager.EditMenuManager.MnuClipboardPaste);
			}
			//Tab Page Home > Connect
			{
				RibbonPageHomeConnect = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHomeConnect.Key, Properties.UIResources.pnlHomeConnect);
				// The Open button runs MnuOpenConnection when pressed, while its drop-down lists
				// the children of MnuOpen.
				ButOpenConnection =  AddBarButtonItemDropDown(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuOpenConnection, () =>
					{
						Program.MainMenuManager.EditMenuManager.SetControlStates();
						return Program.MainMenuManager.EditMenuManager.MnuOpen.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
				ButCheckOut =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuCheckOut, RibbonItemStyles.Default);
				ButCheckIn =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuCheckIn, RibbonItemStyles.Default);
				ButPasswordView =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuPasswordView, RibbonItemStyles.Default);
				ButClose =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuClose, RibbonItemStyles.Default);
				ButReconnect =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuReconnect, RibbonItemStyles.SimplifedSmall);
				ButFocus =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuFocus, RibbonItemStyles.SimplifedSmall);
				ButLogOff =  AddBarButtonItem(RibbonPageHomeConnect, Program.MainMenuManager.EditMenuManager.MnuLogOff, RibbonItemStyles.SimplifedSmall);
			}
			//Tab Page Home > DataEntry
			{
				RibbonPageDataEntry = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHomeDataEntry.Key, Properties.UIResources.pnlHomeDataEntry);
				IToolStripMenuItem[] subItems = new IToolStripMenuItem[] { Program.MainMenuManager.EditMenuManager.MnuDataEntryExternalView, Program.MainMenuManager.EditMenuManager.MnuDataEntryEmbeddedView };
				ButDataEntryOpenUrl =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuDataEntryOpenUrl, RibbonItemStyles.Default);
				// These reuse the Connect group's MnuCheckOut and MnuCheckIn. Because the Connect
				// and DataEntry groups are shown for exclusive selections, at most one check out
				// and check in pair is visible at a time.
				ButDataEntryCheckOut =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuCheckOut, RibbonItemStyles.Default);
				ButDataEntryCheckIn =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuCheckIn, RibbonItemStyles.Default);
				ButDataEntryView =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuDataEntryView, RibbonItemStyles.Default);
				ButDataEntryPasswordView =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuDataEntryPasswordView, RibbonItemStyles.Default);
				ButDataEntryCopyUserNameAndPassword =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserNameAndPassword, RibbonItemStyles.Default);
				ButDataEntryCopyUserName =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuDataEntryCopyUserName, RibbonItemStyles.Default);
				ButDataEntryCopyPassword =  AddBarButtonItem(RibbonPageDataEntry, Program.MainMenuManager.EditMenuManager.MnuDataEntryCopyPassword, RibbonItemStyles.Default);
			}
			//Tab Page Home > Macro
			{
				RibbonPageHomeMacro = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHomeMacro.Key, Properties.UIResources.pnlHomeMacro);
				// Both macro drop-downs refresh the edit menu first, then list only the
				// in-tab-page typing macro item from GetEmbeddedTypingMacroMenu.
				ButRunTypingMacro =  AddBarButtonItemDropDown(RibbonPageHomeMacro, Program.MainMenuManager.EditMenuManager.MnuRunTypingMacro, () =>
					{
						Program.MainMenuManager.EditMenuManager.SetControlStates();
						return GetEmbeddedTypingMacroMenu;
					}, RibbonItemStyles.Default);
				ButDataEntryRunTypingMacro =  AddBarButtonItemDropDown(RibbonPageHomeMacro, Program.MainMenuManager.EditMenuManager.MnuDataEntryRunTypingMacro, () => {
					Program.MainMenuManager.EditMenuManager.SetControlStates();
					return GetEmbeddedTypingMacroMenu;
				}, RibbonItemStyles.Default);
			}

			//Tab Page Home > Misc
			{
				RibbonPageHomeMisc = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHomeMiscellaneous.Key, Properties.UIResources.pnlHomeMiscellaneous);
				// ButStatus omits the style argument, so it gets SimplifedSmall. Its list is the
				// children of MnuStatus.
				ButStatus =  AddBarSubItemDropDown(RibbonPageHomeMisc, Program.MainMenuManager.EditMenuManager.MnuStatus, () =>
					{
						Program.MainMenuManager.EditMenuManager.SetControlStates();
						return Program.MainMenuManager.EditMenuManager.MnuStatus.DropDownItems.ToArray();
					});

				ButAddToFavorites =  AddBarButtonItem(RibbonPageHomeMisc, Program.MainMenuManager.EditMenuManager.MnuAddToLocalFavorites, RibbonStyleSmallOrDefaultForRegular);
				ButRemoveFromFavorites =  AddBarButtonItem(RibbonPageHomeMisc, Program.MainMenuManager.EditMenuManager.MnuRemoveFromLocalFavorites, RibbonStyleSmallOrDefaultForRegular);
				ButAddServerLog =  AddBarButtonItem(RibbonPageHomeMisc, Program.MainMenuManager.EditMenuManager.MnuAddServerLog, RibbonItemStyles.Default);
			}

			//Tab Page Home > VPN
			{
				// The VPN group's visibility is set by SetControlStatesHomeTabPage from
				// IsRemoteDesktopManager.
				RibbonPageHomeVpn = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHomeVPN.Key, Properties.UIResources.pnlHomeVPN);
				ButVPNOpen =  AddBarButtonItem(RibbonPageHomeVpn, Program.MainMenuManager.EditMenuManager.MnuVPNOpen, RibbonItemStyles.Default);
				ButVPNClose =  AddBarButtonItem(RibbonPageHomeVpn, Program.MainMenuManager.EditMenuManager.MnuVPNClose, RibbonItemStyles.Default);
			}

			RibbonPageHome = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageHome.Key, Properties.UIResources.gbHome,
				new RibbonPageGroup[] { RibbonPageHomeConnect, RibbonPageDataEntry, RibbonPageHomeMacro, RibbonPageHomeClipboard, RibbonPageHomeVpn, RibbonPageHomeMisc });

			// Home's Hidden flag is cleared explicitly. Initialize then selects this page.
			RibbonPageHome.Hidden = false;
		}

		/// <summary>
		/// Exported for key-value observing. The two navigation toggle buttons bind their value to
		/// this key, so assigning the property updates both. InitializeToolbar sets it from the
		/// NavigationToggleLocation option.
		/// </summary>
		[Export ("navigationToggleRight")]
		public bool NavigationToggleRight {
			get {
				return _navigationToggleRight;
			}
			set {
				WillChangeValue ("navigationToggleRight");
				_navigationToggleRight = value;
				DidChangeValue ("navigationToggleRight");
			}
		}

		/// <summary>
		/// Toolbar created by InitializeToolbar, null before that call.
		/// </summary>
		public NSToolbar Toolbar {
			get;
			private set;
		}

		/// <summary>
		/// Refreshes the custom toolbar views: the title label's colour depends on full screen, and
		/// each quick button reloads its images and redraws. Entries whose view is not a
		/// QuickToolbarButton, such as the title label and the connection filter, are skipped in
		/// the loop.
		/// </summary>
		public void RedrawQuickToolbarItems()
		{
			var view = _ribbonToolbarItemTitle?.Item?.View as CustomNSTextField;
			if (view != null)
			{
				// In full screen on macOS Sierra or later the title uses the system disabled-text
				// colour. Every other case, including a null _mainWindow before InitializeToolbar,
				// uses the ribbon tab text colour.
				if (_mainWindow != null && _mainWindow.IsFullscreen())
				{
					if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
						view.TextColor = NSColor.DisabledControlText;
					else
						view.TextColor = ColorConstants.RibbonTabText;
				} else
					view.TextColor = ColorConstants.RibbonTabText;

				view.NeedsDisplay = true;
			}

			foreach (var control in _ribbonQuickToolbarControlStructs)
			{
				var button = control.Item.View as QuickToolbarButton;
				if (button != null)
				{
					button.ResetImages();
					button.NeedsDisplay = true;
				}
			}
		}

		/// <summary>
		/// Wraps one menu item as a 26 by 26 borderless, image-only toolbar button, then packages
		/// it with its group and its default and selectable flags. The item is cast to
		/// ToolStripMenuItem, which must also be an NSMenuItem since it can become the toolbar
		/// item's menu form.
		/// </summary>
		private RibbonControlStruct CreateQuickToolbarControlStructForQuickButton(
			IToolStripMenuItem item,
			string id, string group,
			bool isDefault = false,
			bool isSelectable = false,
			bool isToggle = false,
			NSImage imageToggleOn = null,
			NSImage imageToggleOff = null,
			bool visibleInCustomization = true)
		{
			var toolstripitem = (ToolStripMenuItem)item;
			var button = new QuickToolbarButton ();
			button.Frame = new CGRect (5, 6, 26, 26);
			button.BezelStyle = NSBezelStyle.SmallSquare;
			((NSButton)button).Cell.Bordered = false;
			((NSButton)button).ImagePosition = NSCellImagePosition.ImageOnly;
			nint rightRect = button.AddTrackingRect (button.Frame, button, IntPtr.Zero, false);

			// imageToggleOn, when given, replaces the menu item's template image as the button's
			// normal image. Only the two navigation toggles pass one.
			if (imageToggleOn == null) {
				button.Image = item.TemplateImage.ToNSImage ();
			}
			else {
				button.Image = imageToggleOn;
			}
			// A toggle button shows AlternateImage while its state is On, so the On state displays
			// imageToggleOff. The state starts On and is then driven by the value bindings set up
			// in BuildRibbonQuickToolbarControlStructs. Other buttons are momentary-change buttons
			// with no lasting state.
			if (isToggle) {
				button.SetButtonType (NSButtonType.Toggle);
				button.IsToggleButton = true;
				button.AlternateImage = imageToggleOff;
				button.State = NSCellStateValue.On;
				button.Cell.HighlightsBy = 0; // NSCellStateMask.NoCellMask
			} else {
				button.SetButtonType (NSButtonType.MomentaryChange);
			}

			// Clicks go straight to the menu item's target and action. RibbonSubitemTarget2 is not
			// involved here; only ribbon items use it.
			button.Target = toolstripitem.Target;
			button.Action = toolstripitem.Action;

			button.Bind ("enabled", toolstripitem, "enabled", ObjectHelper.NSDictionaryEmpty);
			button.Bind ("title", toolstripitem, "title", ObjectHelper.NSDictionaryEmpty); 
			button.Bind ("toolTip", toolstripitem, "toolTip", ObjectHelper.NSDictionaryEmpty);

			// The toolbar item takes the button's size as its minimum. Its identifier is what the
			// delegate matches in WillInsertItem.
			var toolbarItemNavigationToggle = new NSToolbarItem (id) {
				View = button,
				MinSize = button.Frame.Size,
				VisibilityPriority = 1
			};

			// When visible in customization, the menu item itself becomes the item's menu form,
			// which AppKit uses in text mode and in the overflow menu. Otherwise the existing menu
			// form is hidden.
			if (visibleInCustomization)
				toolbarItemNavigationToggle.MenuFormRepresentation = toolstripitem;
			else
				toolbarItemNavigationToggle.MenuFormRepresentation.Hidden = true;

			var ribbonToolbarItemNavigationToggle = new RibbonControlStruct
			{
				Item = toolbarItemNavigationToggle,
				Group = group,
				Default = isDefault,
				Selectable = isSelectable
			};
			return ribbonToolbarItemNavigationToggle;
		}

		/// <summary>
		/// Builds the title label entry: a centred, non-editable, non-selectable 13-point label
		/// bound to this decorator's title key. The toolbar item can stretch from 300 to 2000
		/// points wide at the label's 20-point height, and its high visibility priority keeps it
		/// over lower-priority items when space runs short. It is marked Default, so the delegate
		/// puts it in the default layout in a group of its own.
		/// </summary>
		private RibbonControlStruct CreateToolbarControlStructFromTextField(string id, string group) 
		{
			//custom text field
			var view = new CustomNSTextField ();
			view.Frame = new CGRect (0, 8, 300, 20);
			view.Bordered = false;
			view.DrawsBackground = false;
			view.TextColor = ColorConstants.RibbonTabText;
			view.Alignment = NSTextAlignment.Center;
			view.Editable = false;
			view.Selectable = false;
			view.Font = NSFont.SystemFontOfSize(13);

			view.Bind("value", this, "title", ObjectHelper.NSDictionaryEmpty);

			var toolbarItem = new NSToolbarItem(id) { 
				View = view, 
				MinSize = view.Frame.Size, 
				MaxSize = new CGSize(2000, view.Frame.Height), 
				VisibilityPriority = (int)NSToolbarItemVisibilityPriority.High
			};

			var rct = new RibbonControlStruct
			{
				Item = toolbarItem,
				Group = group,
				Default = true
			};
			return rct;
		}
		/// <summary>
		/// Fills _ribbonQuickToolbarControlStructs in the order the delegate relies on. GroupNone
		/// entries come first (new entry, edit, quick connect, find quickly, lock, right navigation
		/// toggle). The title label follows in its own group. Then comes the ToolbarFind group with
		/// notifications, the left navigation toggle and, when the search field sits at the top,
		/// the connection filter. Default layout: GroupNone items, flexible space, title, flexible
		/// space, ToolbarFind items.
		/// </summary>
		private void BuildRibbonQuickToolbarControlStructs() 
		{
			_ribbonToolbarItemNewEntry = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.EditMenuManager.MnuAddEntry,
				StringTables.ApplicationToolbar.ToolbarNewEntry.Key,
				StringTables.Constants.GroupNone.Key,
				isDefault: true);
			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemNewEntry);

			_ribbonToolbarItemEditEntry = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.EditMenuManager.MnuEditConnection,
				StringTables.ApplicationToolbar.ToolbarEdit.Key,
				StringTables.Constants.GroupNone.Key,
				isDefault: true);
			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemEditEntry);

			_ribbonToolbarItemQuickConnect = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.MnuQuickConnect,
				StringTables.ApplicationToolbar.ToolbarQuickConnect.Key,
				StringTables.Constants.GroupNone.Key,
				isDefault: true);
			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemQuickConnect);

			_ribbonToolbarItemSearch = CreateQuickToolbarControlStructForQuickButton (
				item: Program.MainMenuManager.MnuFindQuickly,
				id: StringTables.ApplicationToolbar.ToolbarFindQuickly.Key,
				group: StringTables.Constants.GroupNone.Key,
				isDefault: true);
			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemSearch);

			_ribbonToolbarItemLockApplication = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.MnuLockApplication,
				StringTables.ApplicationToolbar.ToolbarLockDataSource.Key,
				StringTables.Constants.GroupNone.Key,
				isDefault: true);
			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemLockApplication);

			// Right toggle: hidden from the customization menu form, and bound below with the
			// negating transformer, so its value is On exactly when NavigationToggleRight is
			// false.
			_ribbonToolbarItemNavigationToggleRight = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.MnuToggleNavigation,
				StringTables.ApplicationToolbar.ToolbarToggleRightPanel.Key,
				StringTables.Constants.GroupNone.Key,
				isDefault: true,
				isSelectable: false,
				isToggle: true,
				imageToggleOn: Properties.Resources.RibbonNavigationTemplate,
				imageToggleOff: Properties.Resources.HiddenNavigationTemplate,
				visibleInCustomization: false);
			//need to bind some things that only work with this button type, as well, even if common with the other buttontypes

			((NSButton)_ribbonToolbarItemNavigationToggleRight.Item.View).Bind ("value", this, "navigationToggleRight", NSDictionary.FromObjectAndKey((NSString)AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
			_ribbonQuickToolbarControlStructs.Add(_ribbonToolbarItemNavigationToggleRight);

			// The title entry uses the ToolbarTitle key as both its identifier and its group.
			_ribbonToolbarItemTitle = CreateToolbarControlStructFromTextField(StringTables.ApplicationToolbar.ToolbarTitle.Key, StringTables.ApplicationToolbar.ToolbarTitle.Key);
			_ribbonQuickToolbarControlStructs.Add(_ribbonToolbarItemTitle);

			_ribbonToolbarItemOpenNotifications = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.MnuShowNotifications,
				StringTables.ApplicationToolbar.ToolbarOpenNotifications.Key,
				StringTables.ApplicationToolbar.ToolbarFind.Key,
				isDefault: true);
			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemOpenNotifications);

			// Left toggle: bound to navigationToggleRight without a transformer, so it is On
			// exactly when NavigationToggleRight is true. The two toggles therefore always show
			// opposite states for the same value.
			_ribbonToolbarItemNavigationToggleLeft = CreateQuickToolbarControlStructForQuickButton (
				Program.MainMenuManager.MnuToggleNavigation,
				StringTables.ApplicationToolbar.ToolbarToggleLeftPanel.Key,
				StringTables.ApplicationToolbar.ToolbarFind.Key,
				isDefault: true,
				isSelectable: false,
				isToggle: true,
				imageToggleOn: Properties.Resources.RibbonNavigationTemplate,
				imageToggleOff: Properties.Resources.HiddenNavigationTemplate,
				visibleInCustomization: true);

			((NSButton)_ribbonToolbarItemNavigationToggleLeft.Item.View).Bind("value", this, "navigationToggleRight", ObjectHelper.NSDictionaryEmpty);

			_ribbonQuickToolbarControlStructs.Add (_ribbonToolbarItemNavigationToggleLeft);

			// The shared connection filter is restyled as a rounded field and added to the toolbar
			// only when the search field location option is Top. Otherwise no filter entry exists,
			// and its identifier is neither allowed nor default.
			if (OptionManager.Options.SearchFieldLocation == SearchFieldLocation.Top)
			{
			    DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Rounded;
			    DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.Default;
			    // The width stays at the filter view's current width; only the height changes, to
			    // 22.
			    DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(
			        new CGSize((nfloat) DecoratorManager.FilterControlDecorator.ConnectionFilter.View.Frame.Width, 22));

			    ConnectionFilterToolbarItem searchItem =
			        new ConnectionFilterToolbarItem(StringTables.ApplicationToolbar.ToolbarFind.Key,
			            DecoratorManager.FilterControlDecorator.ConnectionFilter);

			    searchItem.VisibilityPriority = (int)NSToolbarItemVisibilityPriority.High;

			    _ribbonToolbarItemConnectionFilter = new RibbonControlStruct()
			    {
			        Item = searchItem,
			        Default = true,
			        Group = StringTables.ApplicationToolbar.ToolbarFind.Key
			    };


			    _ribbonQuickToolbarControlStructs.Add(_ribbonToolbarItemConnectionFilter);
			}
		}

		/// <summary>
		/// Help tab groups are not changed after creation.
		/// </summary>
		public void SetControlStatesHelpTabPage()
		{
		}

		/// <summary>
		/// Help groups are created as About, Help, Support and shown as Help, Support, About. The
		/// local variables are not read afterwards; AddBarButtonItem has already placed each item
		/// in its group.
		/// </summary>
		private void CreateRibbonTabPageHelp()
		{
			//Tab Page Help > About
			{
				RibbonPageHelpAbout = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHelpAbout.Key, Properties.UIResources.pnlHelpAbout);
				BarButtonItem ribbonButtonAbout = AddBarButtonItem(RibbonPageHelpAbout, Program.MainMenuManager.MnuCheckVersion, RibbonItemStyles.Default);
				BarButtonItem ribbonButtonMnuRegisterVersion = AddBarButtonItem(RibbonPageHelpAbout, Program.MainMenuManager.MnuAbout, RibbonItemStyles.Default);
			}

			//Tab Page Help > Help
			{
				RibbonPageHelpHelp = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHelpHelp.Key, Properties.UIResources.pnlHelpHelp);
				BarButtonItem ribbonButtonUserHelp = AddBarButtonItem(RibbonPageHelpHelp, Program.MainMenuManager.MnuHelpOnline, RibbonItemStyles.Default);
				BarButtonItem ribbonButtonMnuRegisterVersion = AddBarButtonItem(RibbonPageHelpHelp, Program.MainMenuManager.MnuRegisterVersion, RibbonItemStyles.Default);
				BarButtonItem ribbonButtonHome = AddBarButtonItem(RibbonPageHelpHelp, Program.MainMenuManager.MnuHomePage, RibbonItemStyles.Default);
			}

			//Tab Page Help > Support
			{
				RibbonPageHelpSupport = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageHelpSupport.Key, Properties.UIResources.pnlHelpSupport);
				BarButtonItem ribbonButtonViewLog = AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuViewLog, RibbonItemStyles.Default);
				BarButtonItem ribbonButtonViewSessionLogs = AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuViewSessionLogs, RibbonItemStyles.Default);
				AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuDiagnostic, RibbonItemStyles.Default);
				BarButtonItem ribbonButtonProfiler = AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuProfiler, RibbonItemStyles.Default);
				BarButtonItem ribbonButtonSupport = AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuEmailSupport, RibbonItemStyles.SimplifedSmall);
				AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuForum, RibbonItemStyles.SimplifedSmall);
				BarButtonItem ribbonButtonChangeHistory = AddBarButtonItem(RibbonPageHelpSupport, Program.MainMenuManager.MnuChangeHistory, RibbonItemStyles.SimplifedSmall);
			}

			CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageHelp.Key, Properties.UIResources.mnuHelp, new RibbonPageGroup[] { RibbonPageHelpHelp, RibbonPageHelpSupport, RibbonPageHelpAbout });
		}

		/// <summary>
		/// Tools tab item properties, set only in CreateRibbonTabPageTools.
		/// </summary>
		public BarButtonItem ButExtensionsManager {
			get {
				return _buttonExtensionsManager;
			}
			private set {
				_buttonExtensionsManager = value;
			}
		}

		public BarButtonItem ButPasswordAnalyzer {
			get {
				return _buttonPasswordAnalyzer;
			}
			private set {
				_buttonPasswordAnalyzer = value;
			}
		}

		public BarButtonItem ButLocalInventoryReport {
			get {
				return _buttonLocalInventoryReport;
			}
			private set {
				_buttonLocalInventoryReport = value;
			}
		}

		public BarButtonItem ButPasswordGenerator {
			get {
				return _buttonPasswordGenerator;
			}
			private set {
				_buttonPasswordGenerator = value;
			}
		}

		public BarButtonItem ButSSHKeyGenerator {
			get {
				return _buttonSSHKeyGenerator;
			}
			private set {
				_buttonSSHKeyGenerator = value;
			}
		}

		public BarButtonItem ButTrpPlayer {
			get {
				return _buttonTrpPlayer;
			}
			private set {
				_buttonTrpPlayer = value;
			}
		}

		/// <summary>
		/// Tools tab groups are not changed after creation.
		/// </summary>
		public void SetControlStatesToolsTabPage()
		{
		}

		/// <summary>
		/// Builds the Tools tab with its groups in creation order: Generators, Other, Managers. The
		/// page name uses the RibbonTabPageSoftware key, while its title is the Tools resource.
		/// </summary>
		private void CreateRibbonTabPageTools()
		{
			//Tab Page Tools > Generators
			{
				RibbonPageToolGenerators = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageGenerators.Key, Properties.UIResources.pnlToolsGenerators);
				ButPasswordGenerator = AddBarButtonItem(RibbonPageToolGenerators, Program.MainMenuManager.MnuPasswordGenerator, RibbonItemStyles.Default);
				ButSSHKeyGenerator = AddBarButtonItem(RibbonPageToolGenerators, Program.MainMenuManager.MnuSSHKeyGenerator, RibbonItemStyles.Default);
			}

			//Tab Page Tools > Other
			{
				RibbonPageToolOther = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageMisc.Key, Properties.UIResources.mnuTools);
				ButPasswordAnalyzer = AddBarButtonItem(RibbonPageToolOther, Program.MainMenuManager.MnuPasswordAnalyzer, RibbonItemStyles.Default);
				ButLocalInventoryReport = AddBarButtonItem(RibbonPageToolOther, Program.MainMenuManager.MnuMyInventory, RibbonItemStyles.Default);
				ButTrpPlayer = AddBarButtonItem(RibbonPageToolOther, Program.MainMenuManager.MnuTrpPlayer, RibbonItemStyles.Default);
			}

			//Tab Page Tools > Managers
			{
				RibbonPageToolManagers = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageManagers.Key, Properties.UIResources.pnlToolsManagers);
				ButExtensionsManager = AddBarButtonItem(RibbonPageToolManagers, Program.MainMenuManager.MnuExtensionsManager, RibbonItemStyles.Default);
			}

			RibbonPageTools = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageSoftware.Key, Properties.UIResources.gbTools, new RibbonPageGroup[] { RibbonPageToolGenerators, RibbonPageToolOther, RibbonPageToolManagers });
		}

		/// <summary>
		/// View tab item properties, set in CreateRibbonTabPageView.
		/// </summary>
		public BarButtonItem ButAllConnection {
			get {
				return _buttonAllConnection;
			}
			private set {
				_buttonAllConnection = value;
			}
		}

		public BarButtonItem ButDownloads {
			get {
				return _buttonDownloads;
			}
			private set {
				_buttonDownloads = value;
			}
		}

		public BarButtonItem ButFavoriteConnection {
			get {
				return _buttonFavoriteConnection;
			}
			private set {
				_buttonFavoriteConnection = value;
			}
		}

		public BarButtonItem ButSELROVIAConnection {
			get {
				return _buttonSELROVIAConnection;
			}
			private set {
				_buttonSELROVIAConnection = value;
			}
		}

		public BarButtonItem ButOpenedConnection {
			get {
				return _buttonOpenedConnection;
			}
			private set {
				_buttonOpenedConnection = value;
			}
		}

		public BarButtonItem ButPersonalConnection {
			get {
				return _buttonPersonalConnection;
			}
			private set {
				_buttonPersonalConnection = value;
			}
		}

		public BarButtonItem ButQuickConnect {
			get {
				return _buttonQuickConnect;
			}
			private set {
				_buttonQuickConnect = value;
			}
		}

		public BarButtonItem ButViewAdvancedSearch {
			get {
				return _buttonViewAdvancedSearch;
			}
			private set {
				_buttonViewAdvancedSearch = value;
			}
		}

		public BarButtonItem ButViewConnectionLogGlobal {
			get {
				return _buttonViewConnectionLogGlobal;
			}
			private set {
				_buttonViewConnectionLogGlobal = value;
			}
		}

		public BarButtonItem ButViewConnectionLogLocal {
			get {
				return _buttonViewConnectionLogLocal;
			}
			private set {
				_buttonViewConnectionLogLocal = value;
			}
		}

		public BarButtonItem ButViewCredentials {
			get {
				return _buttonViewCredentials;
			}
			private set {
				_buttonViewCredentials = value;
			}
		}

		public BarButtonItem ButViewMultiVaultAdvancedSearch {
			get {
				return _buttonViewMultiVaultAdvancedSearch;
			}
			private set {
				_buttonViewMultiVaultAdvancedSearch = value;
			}
		}

		public BarButtonItem ButViewTodoGlobal {
			get {
				return _buttonViewTodoGlobal;
			}
			private set {
				_buttonViewTodoGlobal = value;
			}
		}

		/// <summary>
		/// Check item whose check state is bound to DashboardState. ChkNavigation below is bound
		/// the same way to NavigationState.
		/// </summary>
		public BarCheckItem ChkDashboard {
			get {
				return _buttonToggleDashboard;
			}
			private set {
				_buttonToggleDashboard = value;
			}
		}

		public BarCheckItem ChkNavigation {
			get {
				return _buttonToggleNavigation;
			}
			private set {
				_buttonToggleNavigation = value;
			}
		}

		/// <summary>
		/// Exported key that the Dashboard check item binds its state to. Assigning the property
		/// updates the check mark through key-value observing.
		/// </summary>
		[Export ("dashboardState")]
		public NSCellStateValue DashboardState {
			get {
				return _dashboardState;
			}
			set {
				WillChangeValue ("dashboardState");
				_dashboardState = value;
				DidChangeValue ("dashboardState");
			}
		}

		/// <summary>
		/// Exported key that the Navigation check item binds its state to, notified the same way as
		/// DashboardState.
		/// </summary>
		[Export ("navigationState")]
		public NSCellStateValue NavigationState {
			get {
				return _navigationState;
			}
			set {
				WillChangeValue ("navigationState");
				_navigationState = value;
				DidChangeValue ("navigationState");
			}
		}

		/// <summary>
		/// The Log group is made visible on every refresh. No other View group changes after
		/// creation.
		/// </summary>
		public void SetControlStatesViewTabPage()
		{
			RibbonPageViewLog.Visible = true;
		}

		/// <summary>
		/// View groups are shown in creation order. The Opened, Favorite and SELROVIA panel buttons
		/// use the SimplifedAndList style; the rest of the tab uses Default.
		/// </summary>
		private void CreateRibbonTabPageView()
		{
			//Tab Page View > Panels
			{
				RibbonPageViewPanels = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageViewPanels.Key, Properties.UIResources.pnlViewPanels);
				ButAllConnection =  AddBarButtonItem(RibbonPageViewPanels, Program.MainMenuManager.MnuAllConnection, RibbonItemStyles.Default);
				ButPersonalConnection =  AddBarButtonItem(RibbonPageViewPanels, Program.MainMenuManager.MnuPersonalConnection, RibbonItemStyles.Default);
				ButOpenedConnection =  AddBarButtonItem(RibbonPageViewPanels, Program.MainMenuManager.MnuOpenedConnection, RibbonItemStyles.SimplifedAndList);
				ButFavoriteConnection =  AddBarButtonItem(RibbonPageViewPanels, Program.MainMenuManager.MnuFavoriteConnection, RibbonItemStyles.SimplifedAndList);
				ButSELROVIAConnection =  AddBarButtonItem(RibbonPageViewPanels, Program.MainMenuManager.MnuSELROVIAConnection, RibbonItemStyles.SimplifedAndList);
				ButViewTodoGlobal =  AddBarButtonItem(RibbonPageViewPanels, Program.MainMenuManager.MnuViewTodoGlobal, RibbonItemStyles.Default);
			}
			//Tab Page View > View
			{
				RibbonPageViewView = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageViewView.Key, Properties.UIResources.pnlViewView);
				ButViewAdvancedSearch =  AddBarButtonItem(RibbonPageViewView, Program.MainMenuManager.MnuAdvancedSearch, RibbonItemStyles.Default);
				ButViewMultiVaultAdvancedSearch =  AddBarButtonItem(RibbonPageViewView, Program.MainMenuManager.MnuMultiVaultAdvancedSearch, RibbonItemStyles.Default);
				ButViewCredentials =  AddBarButtonItem(RibbonPageViewView, Program.MainMenuManager.MnuViewCredentials, RibbonItemStyles.Default);
				ButQuickConnect =  AddBarButtonItem(RibbonPageViewView, Program.MainMenuManager.MnuQuickConnect, RibbonItemStyles.Default);
				ButDownloads =  AddBarButtonItem(RibbonPageViewView, Program.MainMenuManager.MnuDownloads, RibbonItemStyles.Default);
			}
			//Tab Page View > Logs
			{
				RibbonPageViewLog = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageViewLogs.Key, Properties.UIResources.pnlViewLogs);
				ButViewConnectionLogLocal =  AddBarButtonItem(RibbonPageViewLog, Program.MainMenuManager.MnuViewConnectionLogLocal, RibbonItemStyles.Default);
				ButViewConnectionLogGlobal =  AddBarButtonItem(RibbonPageViewLog, Program.MainMenuManager.MnuViewConnectionLogGlobal, RibbonItemStyles.Default);
			}
			//Tab Page View > Layout
			{
				RibbonPageViewLayout = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageViewLayout.Key, Properties.UIResources.pnlViewLayout);
				// Both check items take their caption, glyphs, enabled state and action from menu
				// items, but their check state from this decorator's navigationState and
				// dashboardState keys.
				ChkNavigation =  AddBarCheckItem(RibbonPageViewLayout, Program.MainMenuManager.MnuToggleNavigation, this, "navigationState", RibbonItemStyles.Default);
				ChkDashboard =  AddBarCheckItem(RibbonPageViewLayout, Program.MainMenuManager.MnuToggleDashboard, this, "dashboardState", RibbonItemStyles.Default);
			}

			RibbonPage page = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageView.Key, Properties.UIResources.mnuView, new RibbonPageGroup[] { RibbonPageViewPanels, RibbonPageViewView, RibbonPageViewLog, RibbonPageViewLayout });
		}

		/// <summary>
		/// Window tab item properties, set in CreateRibbonTabPageWindow.
		/// </summary>
		public BarButtonItem ButCloseAll {
			get {
				return _buttonCloseAll;
			}
			private set {
				_buttonCloseAll = value;
			}
		}

		public BarButtonItem ButCloseCurrent {
			get {
				return _buttonCloseCurrent;
			}
			private set {
				_buttonCloseCurrent = value;
			}
		}

		public BarButtonItem ButCollapseAll {
			get {
				return _buttonCollapseAll;
			}
			private set {
				_buttonCollapseAll = value;
			}
		}

		public BarButtonItem ButExpandAll {
			get {
				return _buttonExpandAll;
			}
			private set {
				_buttonExpandAll = value;
			}
		}

		public BarButtonItem ButResetLayout {
			get {
				return _buttonResetLayout;
			}
			private set {
				_buttonResetLayout = value;
			}
		}

		/// <summary>
		/// The Tree View group, with Expand All and Collapse All, is visible only when the UI
		/// service's view mode is MDI.
		/// </summary>
		public void SetControlStatesWindowTabPage()
		{
			RibbonPageWindowTreeView.Visible = (Kernel.UIService.ViewMode == ViewMode.MDI);
		}

		private void CreateRibbonTabPageWindow()
		{
			//Tab Page Window > Tree View
			{
				RibbonPageWindowTreeView = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupWindowTreeView.Key, Properties.UIResources.pnlWindowTreeView);
				ButExpandAll =  AddBarButtonItem(RibbonPageWindowTreeView, Program.MainMenuManager.EditMenuManager.MnuExpandAll, RibbonItemStyles.Default);
				ButCollapseAll =  AddBarButtonItem(RibbonPageWindowTreeView, Program.MainMenuManager.EditMenuManager.MnuCollapseAll, RibbonItemStyles.Default);
			}
			//Tab Page Window > Windows
			{
				RibbonPageWindowWindows = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupWindowWindows.Key, Properties.UIResources.pnlWindowWindows);
				ButCloseCurrent =  AddBarButtonItem(RibbonPageWindowWindows, Program.MainMenuManager.MnuCloseCurrent, RibbonItemStyles.Default);
				ButCloseAll =  AddBarButtonItem(RibbonPageWindowWindows, Program.MainMenuManager.MnuCloseAll, RibbonItemStyles.Default);
				ButResetLayout =  AddBarButtonItem(RibbonPageWindowWindows, Program.MainMenuManager.MnuResetLayout, RibbonItemStyles.Default);
			}

			// The Windows group comes before the Tree View group in this array.
			RibbonPage page = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageWindow.Key, Properties.UIResources.mnuWindow, new RibbonPageGroup[] { RibbonPageWindowWindows, RibbonPageWindowTreeView });
		}
		/// <summary>
		/// Admin tab item properties, set in CreateRibbonTabPageAdmin.
		/// </summary>
		public BarButtonItem ButChangeCurrentPassword {
			get {
				return _buttonChangeCurrentPassword;
			}
			private set {
				_buttonChangeCurrentPassword = value;
			}
		}

		public BarButtonItem ButDatabaseSettings {
			get {
				return _buttonDatabaseSettings;
			}
			private set {
				_buttonDatabaseSettings = value;
			}
		}

		public BarButtonItem ButDataSourcePermissions {
			get {
				return _buttonDataSourcePermissions;
			}
			private set {
				_buttonDataSourcePermissions = value;
			}
		}

		public BarButtonItem ButPackDatabase {
			get {
				return _buttonPackDatabase;
			}
			private set {
				_buttonPackDatabase = value;
			}
		}

		public BarButtonItem ButReports {
			get {
				return _buttonReports;
			}
			private set {
				_buttonReports = value;
			}
		}

		public BarButtonItem ButRepositories {
			get {
				return _buttonRepositories;
			}
			private set {
				_buttonRepositories = value;
			}
		}

		public BarButtonItem ButRoles {
			get {
				return _buttonRoles;
			}
			private set {
				_buttonRoles = value;
			}
		}

		public BarButtonItem ButLicenses {
			get {
				return _buttonLicenses;
			}
			private set {
				_buttonLicenses = value;
			}
		}

		public BarButtonItem ButRootSettings {
			get {
				return _buttonRootSettings;
			}
			private set {
				_buttonRootSettings = value;
			}
		}

		public BarButtonItem ButSecurityGroups {
			get {
				return _buttonSecurityGroups;
			}
			private set {
				_buttonSecurityGroups = value;
			}
		}

		public BarButtonItem ButSecurityProvider {
			get {
				return _buttonSecurityProvider;
			}
			private set {
				_buttonSecurityProvider = value;
			}
		}

		public BarButtonItem ButTrash {
			get {
				return _buttonTrash;
			}
			private set {
				_buttonTrash = value;
			}
		}

		public BarButtonItem ButUsers {
			get {
				return _buttonUsers;
			}
			private set {
				_buttonUsers = value;
			}
		}

		/// <summary>
		/// The whole Admin page is visible only while the connection service has a data source.
		/// SetControlStates notices the flip, lays out the tabs again and moves the selection to
		/// Home if Admin was selected.
		/// </summary>
		public void SetControlStatesAdminTabPage() {
			RibbonPageAdmin.Visible = Kernel.ConnectionService.DataSource != null;
		}

		/// <summary>
		/// Admin groups are created as Clean, Management, Other, Settings and shown as Settings,
		/// Management, Other, Clean.
		/// </summary>
		private void CreateRibbonTabPageAdmin()
		{
			//Tab Page Admin > CleanUp
			{
				RibbonPageAdminClean = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageEditClean.Key, Properties.UIResources.pnlAdminCleanUp);
				ButPackDatabase =  AddBarButtonItem(RibbonPageAdminClean, Program.MainMenuManager.MnuPackDataSource, RibbonItemStyles.Default);
			}

			//Tab Page Admin > Management
			{
				RibbonPageAdminManagement = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageAdminManagement.Key, Properties.UIResources.pnlAdminManagement);
				ButUsers =  AddBarButtonItem(RibbonPageAdminManagement, Program.MainMenuManager.MnuUsers, RibbonItemStyles.Default);
				ButRoles =  AddBarButtonItem(RibbonPageAdminManagement, Program.MainMenuManager.MnuRoles, RibbonItemStyles.Default);
				ButRepositories =  AddBarButtonItem(RibbonPageAdminManagement, Program.MainMenuManager.MnuRepository, RibbonItemStyles.Default);
				ButLicenses =  AddBarButtonItem(RibbonPageAdminManagement, Program.MainMenuManager.MnuLicense, RibbonItemStyles.Default);
				ButSecurityGroups =  AddBarButtonItem(RibbonPageAdminManagement, Program.MainMenuManager.MnuSecurityGroups, RibbonItemStyles.Default);
			}

			//Tab Page Admin > Other
			{
				RibbonPageAdminOther = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageAdminOther.Key, Properties.UIResources.pnlAdminOther);
				ButReports =  AddBarButtonItem(RibbonPageAdminOther, Program.MainMenuManager.MnuReports, RibbonItemStyles.Default);
				ButTrash =  AddBarButtonItem(RibbonPageAdminOther, Program.MainMenuManager.MnuViewDeleted, RibbonItemStyles.Default);
				ButChangeCurrentPassword =  AddBarButtonItem(RibbonPageAdminOther, Program.MainMenuManager.MnuChangeCurrentPassword, RibbonItemStyles.Default);
			}

			//Tab Page Admin > Settings
			{
				RibbonPageAdminSettings = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageAdminSettings.Key, Properties.UIResources.pnlAdminSettings);
				ButRootSettings =  AddBarButtonItem(RibbonPageAdminSettings, Program.MainMenuManager.MnuRootSettings, RibbonItemStyles.Default);
				ButDatabaseSettings =  AddBarButtonItem(RibbonPageAdminSettings, Program.MainMenuManager.MnuDatabaseSettings, RibbonItemStyles.Default);
				ButDataSourcePermissions =  AddBarButtonItem(RibbonPageAdminSettings, Program.MainMenuManager.MnuDataSourcePermissions, RibbonItemStyles.Default);
				ButSecurityProvider =  AddBarButtonItem(RibbonPageAdminSettings, Program.MainMenuManager.MnuSecurityProvider, RibbonItemStyles.Default);
			}

			RibbonPageAdmin = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageAdmin.Key, Properties.UIResources.mnuAdmin, new RibbonPageGroup[] { RibbonPageAdminSettings, RibbonPageAdminManagement, RibbonPageAdminOther, RibbonPageAdminClean });
		}
		/// <summary>
		/// Actions tab item properties, set in CreateRibbonTabPageActions.
		/// </summary>
		public BarButtonItem ButDisconnect {
			get {
				return _buttonDisconnect;
			}
			private set {
				_buttonDisconnect = value;
			}
		}

		public BarButtonItem ButDisconnectAll {
			get {
				return _buttonDisconnectAll;
			}
			private set {
				_buttonDisconnectAll = value;
			}
		}

		public BarButtonItem ButDisconnectAllExceptCurrent {
			get {
				return _buttonDisconnectAllExceptCurrent;
			}
			private set {
				_buttonDisconnectAllExceptCurrent = value;
			}
		}

		public BarButtonItem ButDuplicate {
			get {
				return _buttonDuplicate;
			}
			private set {
				_buttonDuplicate = value;
			}
		}

		public BarButtonItem ButLogOffEmbedded {
			get {
				return _buttonLogOffEmbedded;
			}
			private set {
				_buttonLogOffEmbedded = value;
			}
		}

		public BarButtonItem ButReconnectEmbedded {
			get {
				return _buttonReconnectEmbedded;
			}
			private set {
				_buttonReconnectEmbedded = value;
			}
		}

		public BarButtonSubItem ButRunTypingMacroEmbedded {
			get {
				return _buttonRunTypingMacroEmbedded;
			}
			private set {
				_buttonRunTypingMacroEmbedded = value;
			}
		}

		public BarButtonItem ButSaveConnectionAs {
			get {
				return _buttonSaveConnectionAs;
			}
			private set {
				_buttonSaveConnectionAs = value;
			}
		}

		public BarCheckItem ChkTogglePinned {
			get {
				return _buttonTogglePinned;
			}
			private set {
				_buttonTogglePinned = value;
			}
		}

		/// <summary>
		/// Native handle of the embedded view whose contextual actions fill Special Commands. 0
		/// means no view, which forces a rebuild the next time a view becomes current.
		/// </summary>
		long _tabPageActionsCurrentEmbeddedViewHandle;

		/// <summary>
		/// Keeps the Special Commands group in step with the current embedded view. Without a view,
		/// the group is emptied. For a new view, one whose handle differs from the stored one, the
		/// group is rebuilt from its contextual actions and the page content is reinitialised. For
		/// the same view, only the view's own control states are refreshed, so repeated
		/// SetControlStates calls do not recreate items.
		/// </summary>
		public void RefreshActionsTabPage()
		{
			BaseEmbeddedViewController currentEmbeddedView = EmbeddedViewManager.CurrentEmbeddedView as BaseEmbeddedViewController;
			if (currentEmbeddedView == null)
			{
				_tabPageActionsCurrentEmbeddedViewHandle = 0;
				ClearNSRibbonItemGroup (RibbonPageActionSpecialCommands);
				return;
			}

			//Workaround, because when we select the embedded view in the tab control it reports the connection script tools view or the dashboard as being center
			if (_tabPageActionsCurrentEmbeddedViewHandle != currentEmbeddedView.Handle.ToInt64())
			{
				// The handle is stored before rebuilding. If the SetControlStates call below leads
				// back here for the same view, it takes the refresh-only branch instead of
				// rebuilding again.
				_tabPageActionsCurrentEmbeddedViewHandle = currentEmbeddedView.Handle.ToInt64();
				// ContextualActions is used only when it is an IToolStripMenuItem array. The group
				// is cleared either way, so a view without actions leaves Special Commands empty.
				var contextualActions = currentEmbeddedView.ContextualActions as IToolStripMenuItem[];
				ClearNSRibbonItemGroup(RibbonPageActionSpecialCommands);
				if (contextualActions.IsNullOrEmpty() == false)
				{
					foreach (var contextualAction in contextualActions)
					{
						if (contextualAction != null)
						{
							BaseRibbonItem item;
							// Actions without drop-down children become buttons that run the
							// action. Actions with children become drop-down-only items that list
							// the children when opened and have no action of their own.
							if (contextualAction.DropDownItems == null || contextualAction.DropDownItems.Count <= 0)
							{
								item = AddBarButtonItem(RibbonPageActionSpecialCommands, contextualAction);
							}
							else
							{
								item = AddBarSubItemDropDown(RibbonPageActionSpecialCommands, contextualAction, () => {
									return contextualAction.DropDownItems.ToArray();
								});
							}

							// force on a default image...
							try
							{
								// An action without its own glyph gets the execute-macro images.
								// Any binding on the image key is removed first, so a bound value
								// does not overwrite the default. An ArgumentException from these
								// steps leaves the item as it is.
								if (item.Glyph == null)
								{
									item.Unbind(((string)StringTables.MenuTools.MnuItemImage.Key).ToNSString());
									item.Glyph = ImageResources.RibbonExecuteMacroSmall.ToNSImage();
								}

								if (item.LargeGlyph == null)
								{
									item.Unbind(((string)StringTables.MenuTools.MnuItemImageLarge.Key).ToNSString());
									item.LargeGlyph = ImageResources.RibbonExecuteMacroLarge.ToNSImage();
								}
							}
							catch (ArgumentException)
							{
							}
						}
					}

					((IMainForm)Program.Root).SetControlStates();
				}

				// Runs whenever the view changed, even when it has no actions, so the page content
				// is reinitialised after the group was cleared or refilled.
				RibbonPageActions.InitializeContent();
			}
			else
				currentEmbeddedView.SetControlStates();			
		}

		/// <summary>
		/// Hides the Actions page while the dashboard is the current embedded view and shows it
		/// otherwise, then refreshes Special Commands. The refresh runs even while the page is
		/// hidden.
		/// </summary>
		public void SetControlStatesActionsTabPage()
		{
			RibbonPageActions.Visible = !Kernel.EmbeddedViewService.IsDashboardCurrent;
			RefreshActionsTabPage();                
		}

		void ClearNSRibbonItemGroup(RibbonPageGroup group)
		{
			group.Clear ();
		}

		/// <summary>
		/// Builds the Actions tab. The Connection, Edit and Settings buttons mirror
		/// Program.EmbeddedMenuManager items, while Log Off, the typing macro drop-down and Type
		/// Clipboard mirror main menu items. Special Commands is created empty for
		/// RefreshActionsTabPage to fill.
		/// </summary>
		void CreateRibbonTabPageActions()
		{
			//Tab Page Actions > Connection
			{
				RibbonPageActionConnection = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageActionsConnection.Key, Properties.UIResources.pnlActionsConnection);
				ButReconnectEmbedded =  AddBarButtonItem(RibbonPageActionConnection, Program.EmbeddedMenuManager.MnuReconnect, RibbonItemStyles.Default);
				ButDisconnect =  AddBarButtonItem(RibbonPageActionConnection, Program.EmbeddedMenuManager.MnuDisconnect, RibbonItemStyles.Default);
				ButDisconnectAll =  AddBarButtonItem(RibbonPageActionConnection, Program.EmbeddedMenuManager.MnuDisconnectAll);
				ButDisconnectAllExceptCurrent =  AddBarButtonItem(RibbonPageActionConnection, Program.EmbeddedMenuManager.MnuDisconnectAllExceptCurrent);
				// Wraps the same MnuLogOff as the Home tab's ButLogOff, so the two buttons share
				// one state and one command.
				ButLogOffEmbedded =  AddBarButtonItem(RibbonPageActionConnection, Program.MainMenuManager.EditMenuManager.MnuLogOff);
			}

			//Tab Page Actions > Actions
			{
				RibbonPageActionActions = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageActionsActions.Key, Properties.UIResources.pnlActionsActions);
				ButRunTypingMacroEmbedded =  AddBarButtonItemDropDown(RibbonPageActionActions, Program.MainMenuManager.EditMenuManager.MnuRunTypingMacro, () => {
					Program.MainMenuManager.EditMenuManager.SetControlStates();
					return GetEmbeddedTypingMacroMenu;
				}, RibbonItemStyles.Default);
				BarButtonItem typeClipboardItem = AddBarButtonItem(RibbonPageActionActions, Program.MainMenuManager.MnuTypeClipboard, RibbonItemStyles.Default);
			}

			//Tab Page Actions > Special Commands
			{
				RibbonPageActionSpecialCommands = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageActionsSpecialCommands.Key, Properties.UIResources.pnlActionsSpecialCommands);
			}

			//Tab Page Actions > Edit
			{
				RibbonPageActionEdit = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageActionsEdit.Key, Properties.UIResources.pnlActionsEdit);
				ButSaveConnectionAs =  AddBarButtonItem(RibbonPageActionEdit, Program.EmbeddedMenuManager.MnuSaveConnectionAs);
				ButDuplicate =  AddBarButtonItem(RibbonPageActionEdit, Program.EmbeddedMenuManager.MnuDuplicate);
			}

			//Tab Page Actions > Settings
			{
				RibbonPageActionSettings = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageActionsSettings.Key, Properties.UIResources.pnlActionsSettings);
				// The check state binds to the menu item's "state" key, not to one
				// of this decorator's keys.
				ChkTogglePinned =  AddBarCheckItem(RibbonPageActionSettings, Program.EmbeddedMenuManager.MnuTogglePinned, Program.EmbeddedMenuManager.MnuTogglePinned as NSObject, "state", RibbonItemStyles.Default);
			}
				
			// Page order: Connection, Actions, Special Commands, Settings, Edit. Edit is created
			// before Settings but shown after it.
			RibbonPageActions = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageActions.Key, Properties.UIResources.gbActions, new RibbonPageGroup[] { RibbonPageActionConnection, 
				RibbonPageActionActions,
				RibbonPageActionSpecialCommands,
				RibbonPageActionSettings,
				RibbonPageActionEdit
			} );
			// Starts hidden. Initialize's first SetControlStates shows it unless the dashboard is
			// current.
			RibbonPageActions.Visible = false;
		}
		/// <summary>
		/// File tab item properties, set in CreateRibbonTabPageFile.
		/// </summary>
		public BarSubItem ButBackup {
			get {
				return _buttonBackup;
			}
			private set {
				_buttonBackup = value;
			}
		}

		public BarButtonItem ButChangeMasterKey {
			get {
				return _buttonChangeMasterKey;
			}
			private set {
				_buttonChangeMasterKey = value;
			}
		}

		public BarButtonItem ButDataSources {
			get {
				return _buttonDataSources;
			}
			private set {
				_buttonDataSources = value;
			}
		}

		public BarSubItem ButExport {
			get {
				return _buttonExport;
			}
			private set {
				_buttonExport = value;
			}
		}

		public BarButtonItem ButGoOffline {
			get {
				return _buttonGoOffline;
			}
			private set {
				_buttonGoOffline = value;
			}
		}

		public BarButtonItem ButGoOnline {
			get {
				return _buttonGoOnline;
			}
			private set {
				_buttonGoOnline = value;
			}
		}

		public BarSubItem ButImport {
			get {
				return _buttonImport;
			}
			private set {
				_buttonImport = value;
			}
		}

		public BarButtonItem ButLockApplication {
			get {
				return _buttonLockApplication;
			}
			private set {
				_buttonLockApplication = value;
			}
		}

		public BarButtonItem ButManagePassword {
			get {
				return _buttonManagePassword;
			}
			private set {
				_buttonManagePassword = value;
			}
		}

		public BarSubItem ButMyAccountInfo {
			get {
				return _buttonMyAccountInfo;
			}
			private set {
				_buttonMyAccountInfo = value;
			}
		}

		public BarButtonItem ButMyDataSourceInfo {
			get {
				return _buttonMyDataSourceInfo;
			}
			private set {
				_buttonMyDataSourceInfo = value;
			}
		}

		public BarButtonItem ButOptions {
			get {
				return _buttonOptions;
			}
			private set {
				_buttonOptions = value;
			}
		}

		public BarButtonItem ButQuit {
			get {
				return _buttonQuit;
			}
			private set {
				_buttonQuit = value;
			}
		}

		public BarSubItem ButRDMO {
			get {
				return _buttonRdmo;
			}
			private set {
				_buttonRdmo = value;
			}
		}

		public BarButtonItem ButRefresh {
			get {
				return _buttonRefresh;
			}
			private set {
				_buttonRefresh = value;
			}
		}

		public BarSubItem ButTemplates {
			get {
				return _buttonTemplates;
			}
			private set {
				_buttonTemplates = value;
			}
		}

		public BarSubItem ButWorkspaces {
			get {
				return _buttonWorkspaces;
			}
			private set {
				_buttonWorkspaces = value;
			}
		}

		/// <summary>
		/// File tab groups are not changed after creation.
		/// </summary>
		public void SetControlStatesFileTabPage() {
		}

		/// <summary>
		/// Builds the File tab, with groups shown in creation order. Before listing the children of
		/// its menu item, each drop-down here refreshes MainMenuManager states rather than
		/// EditMenuManager ones.
		/// </summary>
		private void CreateRibbonTabPageFile()
		{
			//Tab Page File > File > Offline Support
			{
				RibbonPageFileFileLock = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFileLock.Key, Properties.UIResources.pnlFileLock);
				ButGoOnline =  AddBarButtonItem(RibbonPageFileFileLock, Program.MainMenuManager.MnuGoOnline, RibbonItemStyles.Default);
				ButGoOffline =  AddBarButtonItem(RibbonPageFileFileLock, Program.MainMenuManager.MnuGoOffline, RibbonItemStyles.Default);
				ButLockApplication =  AddBarButtonItem(RibbonPageFileFileLock, Program.MainMenuManager.MnuLockApplication, RibbonItemStyles.Default);
				ButMyDataSourceInfo =  AddBarButtonItem(RibbonPageFileFileLock, Program.MainMenuManager.MnuMyDataSourceInfo, RibbonItemStyles.Default);
			}

			//Tab Page File > File > Online Services
			{
				RibbonPageFileFileOnline = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFileOnline.Key, Properties.UIResources.pnlFileOnline);
				ButRDMO =  AddBarSubItemDropDown(RibbonPageFileFileOnline, Program.MainMenuManager.MnuRDMO, () =>
					{
						Program.MainMenuManager.SetControlStates();
						return Program.MainMenuManager.MnuRDMO.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
				ButBackup =  AddBarSubItemDropDown(RibbonPageFileFileOnline, Program.MainMenuManager.MnuRDMOBackup, () =>
					{
						Program.MainMenuManager.SetControlStates();
						return Program.MainMenuManager.MnuRDMOBackup.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
			}

			//Tab Page File > File > Data Sources
			{
				RibbonPageFileFileDataSources = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFileDataSources.Key, Properties.UIResources.pnlFileDataSources);
				ButRefresh =  AddBarButtonItem(RibbonPageFileFileDataSources, Program.MainMenuManager.MnuRefresh, RibbonItemStyles.Default);
				ButDataSources =  AddBarButtonItem(RibbonPageFileFileDataSources, Program.MainMenuManager.MnuDataSources, RibbonItemStyles.Default);
			}

			//Tab Page File > File > Password
			{
				RibbonPageFileFilePassword = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFileImportExport.Key, Properties.UIResources.pnlFilePassword);
				ButChangeMasterKey =  AddBarButtonItem(RibbonPageFileFilePassword, Program.MainMenuManager.MnuChangeMasterKey, RibbonItemStyles.Default);
				ButManagePassword =  AddBarButtonItem(RibbonPageFileFilePassword, Program.MainMenuManager.MnuManagePassword, RibbonItemStyles.Default);
			}

			//Tab Page File > File > Import / Export
			{
				RibbonPageFileFileImportExport = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFileImportExport.Key, Properties.UIResources.pnlFileImportExport);
				ButImport =  AddBarSubItemDropDown(RibbonPageFileFileImportExport, Program.MainMenuManager.MnuImport, () =>
					{
						Program.MainMenuManager.SetControlStates();
						return Program.MainMenuManager.MnuImport.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
				ButExport =  AddBarSubItemDropDown(RibbonPageFileFileImportExport, Program.MainMenuManager.MnuExport, () =>
					{
						Program.MainMenuManager.SetControlStates();
						return Program.MainMenuManager.MnuExport.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
			}

			//Tab Page File > File > Preferences
			{
				RibbonPageFileFilePreferences = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFilePreferences.Key, Properties.UIResources.pnlFilePreferences);
				ButOptions =  AddBarButtonItem(RibbonPageFileFilePreferences, Program.MainMenuManager.MnuOptions, RibbonItemStyles.Default);
				ButMyAccountInfo = AddBarSubItemDropDown(RibbonPageFileFilePreferences, Program.MainMenuManager.MnuMyAccountInfo, () =>
					{
						Program.MainMenuManager.SetControlStates();
						return Program.MainMenuManager.MnuMyAccountInfo.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
				ButTemplates = AddBarSubItemDropDown(RibbonPageFileFilePreferences, Program.MainMenuManager.MnuTemplates, () =>
					{
						Program.MainMenuManager.SetControlStates();
						return Program.MainMenuManager.MnuDefaultSettings.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
				// The Workspaces list is rebuilt by RefreshWorkspaces each time it opens, after
				// the main menu states are refreshed, and then its current children are returned.
				ButWorkspaces = AddBarSubItemDropDown(RibbonPageFileFilePreferences, Program.MainMenuManager.MnuWorkspaces, () =>
					{
						Program.MainMenuManager.SetControlStates();
						bool sessionFound = Program.MainMenuManager.RefreshWorkspaces();
						return Program.MainMenuManager.MnuWorkspaces.DropDownItems.ToArray();
					}, RibbonItemStyles.Default);
			}

			//Tab Page File > File > Quit
			{
				RibbonPageFileFileQuit = AddRibbonPageGroup (StringTables.ApplicationToolbar.RibbonGroupTabPageFileQuit.Key, Properties.UIResources.pnlFileQuit);
				ButQuit =  AddBarButtonItem(RibbonPageFileFileQuit, Program.MainMenuManager.MnuExit, RibbonItemStyles.Default);
			}

			RibbonPage page = CreateRibbonTabPage(StringTables.ApplicationToolbar.RibbonTabPageFile.Key, Properties.UIResources.mnuFile, new RibbonPageGroup[] { RibbonPageFileFileLock, RibbonPageFileFileOnline, RibbonPageFileFileDataSources, RibbonPageFileFilePassword, RibbonPageFileFileImportExport, RibbonPageFileFilePreferences, RibbonPageFileFileQuit });
		}
		#endregion

		/// <summary>
		/// Label used for the toolbar title. Because HitTest returns null, AppKit never picks it as
		/// the target of a mouse event, so clicks on the title go to the view behind it.
		/// </summary>
		private class CustomNSTextField : NSTextField
		{
			public override NSView HitTest(CGPoint aPoint)
			{
				return null;
			}
		}
	}

	#region ConnectionFilterToolbarItem

	/// <summary>
	/// Toolbar item that carries the connection filter controller. Here it is created only when the
	/// search field sits at the top, with the ToolbarFind key as its identifier.
	/// </summary>
	public class ConnectionFilterToolbarItem : NSToolbarItem
	{
		/// <summary>
		/// Set once in the constructor. Code holding the toolbar item reaches the filter controller
		/// through this field.
		/// </summary>
		public readonly ConnectionFilterViewController connectionFilter;

		public ConnectionFilterToolbarItem(string itemIdentifier, ConnectionFilterViewController connectionFilter) : base(itemIdentifier)
		{
			this.connectionFilter = connectionFilter;
		}
	}

	#endregion
}
