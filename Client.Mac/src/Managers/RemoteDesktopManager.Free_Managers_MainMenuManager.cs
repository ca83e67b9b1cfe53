/*
 * Builds the macOS main menu and keeps its item states current. The constructor creates every item
 * through the Init methods. These set names, icons, labels, shortcuts and click commands, and
 * place each item in its parent menu. The Set...ControlStates methods later recompute Visible,
 * Enabled and Checked from static managers such as ConnectionManager, RegistrationManager,
 * OfflineManager and SecurityRoleManager, and InternalSetControlStates runs them one after
 * another, so one refresh re-reads all shared state. The Workspaces submenu changes its entries
 * after construction: just before it opens, OnRefreshingWorkspaces calls RefreshWorkspaces, which
 * rebuilds the string-tagged entries only when a stamp of the stored names differs. Click handlers
 * hand off to ActionManager, Kernel services or a view controller run as a sheet.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using AppKit;
using Client;
using Core.Graphics;
using DialogResult = System.Windows.Forms.DialogResult;
using ViewModeType = Daldevel.RemoteDesktopManager.ViewMode;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Derives from BaseMenuManager and overrides its Menus list and its InternalSetControlStates
    /// hook. Every item and separator field is created by a field initializer, so all of them exist
    /// before the constructor's Init calls configure and arrange them.
    /// </summary>
    public class MainMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Owns the edit-mode session items. It is created at field initialization, and
        /// InternalSetControlStates refreshes it first, ahead of this class's own section setters.
        /// </summary>
        private readonly SessionMenuManager editMenuManager = new SessionMenuManager(SessionMenuMode.Edit);
        /// <summary>
        /// Owns the import and export submenus. InitFileMenus grafts its ImportMenus and
        /// ExportMenus arrays under MnuImport and MnuExport, and SetFileConstrolStates refreshes it
        /// before gating those two parents.
        /// </summary>
        private readonly SessionMenuManager importExportMenuManager = new SessionMenuManager(SessionMenuMode.ImportExport);

        /// <summary>
        /// The joined list of workspace names the dynamic entries were last built from. It stays
        /// null until the first rebuild, so the first comparison in RefreshWorkspaces never
        /// matches, even for an empty name list whose stamp is "".
        /// </summary>
        private string workspacesStamp;

        /// <summary>
        /// The view mode is not stored in this class. Reads and writes go straight to
        /// Kernel.UIService, so the View check marks reflect the service's value, and the view
        /// click handlers change the mode for the whole application.
        /// </summary>
        private static ViewMode CurrentViewMode
        {
            get => Kernel.UIService.ViewMode;
            set => Kernel.UIService.ViewMode = value;
        }

        /// <summary>
        /// Dividers in the Admin menu. sepAdmin2 follows the root, users, roles, repository,
        /// transfer, licence and security group block, and sepAdmin comes before the deleted items,
        /// reports, pack and change password block, as laid out in InitFileMenus.
        /// </summary>
        private readonly ToolStripSeparator sepAdmin = new ToolStripSeparator();
        private readonly ToolStripSeparator sepAdmin2 = new ToolStripSeparator();
        /// <summary>
        /// Sits in the RDMO submenu between the login/logout pair and the create/edit account pair.
        /// No state setter changes it.
        /// </summary>
        private readonly ToolStripSeparator sepRDMO = new ToolStripSeparator();
        /// <summary>
        /// Divides the view mode items, credentials, play list and quick connect from the log,
        /// to-do, search, download and filter items in the View menu.
        /// </summary>
        private readonly ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();
        /// <summary>
        /// Sits in the Default Settings submenu between Templates and the three per-type default
        /// template items.
        /// </summary>
        private readonly ToolStripSeparator sepDefaultTemplates = new ToolStripSeparator();

        /// <summary>
        /// Each item is created once here and, being readonly, is never replaced. The Init methods
        /// give it a Name, Text, icon and Command, and the state setters only change its
        /// visibility, enablement and check mark.
        /// </summary>
        public readonly IToolStripMenuItem MnuAbout = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAdmin = new ToolStripMenuItem();
        /// <summary>
        /// Advanced Search is always visible and is enabled only when ready with an unexpired
        /// licence.
        /// </summary>
        public readonly ToolStripMenuItem MnuAdvancedSearch = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuAllConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAuthAnvilPasswordServerAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBitWardenAccount = new ToolStripMenuItem();
        /// <summary>
        /// Placed last in the Admin menu. Its handler checks security management and
        /// password-change permission again before opening the dialog.
        /// </summary>
        public readonly ToolStripMenuItem MnuChangeCurrentPassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuChangeHistory = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuChangeMasterKey = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCheckVersion = new ToolStripMenuItem();
        /// <summary>
        /// Close All and Close Current form the Window menu together with Reset Layout. None of the
        /// three is touched by the state setters.
        /// </summary>
        public readonly IToolStripMenuItem MnuCloseAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCloseCurrent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuConvertTo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCyberArkAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCyberArkAimAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCyberArkPSMServerAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDashlaneMyAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDatabaseSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataSourcePermissions = new ToolStripMenuItem();
        /// <summary>
        /// Opens data source management. SetFileConstrolStates enables it on every pass, whatever
        /// the connection or licence state.
        /// </summary>
        public readonly IToolStripMenuItem MnuDataSources = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDefaultCredentialTypeTemplates = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDefaultGroupTypeTemplates = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDefaultSessionTypeTemplates = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDefaultSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDiagnostic = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDownloads = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDPSCredentialsAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOnePasswordAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuEmailSupport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExit = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExtensionsManager = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExtract = new ToolStripMenuItem();
        /// <summary>
        /// Switches to Favorite view mode. Its check mark comes from FavoriteManager rather than
        /// from the view mode value.
        /// </summary>
        public readonly ToolStripMenuItem MnuFavoriteConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuFile = new ToolStripMenuItem();
        /// <summary>
        /// Filter Focus and Filter Search share the same label resource. Filter Focus focuses the
        /// main form's filter when it can, while Filter Search always opens the filter prompt.
        /// </summary>
        public readonly IToolStripMenuItem MnuFilterFocus = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuFilterSearch = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuFindQuickly = new ToolStripMenuItem();
        /// <summary>
        /// The alternate of Refresh. AppKit shows it in place of Refresh while Shift is held, so it
        /// has to sit right after Refresh in the File list.
        /// </summary>
        public readonly IToolStripMenuItem MnuForceRefresh = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuForum = new ToolStripMenuItem();
        /// <summary>
        /// Go Offline and Go Online share one slot in practice: SetFileConstrolStates shows at most
        /// one of them, chosen by OfflineManager.IsOffline.
        /// </summary>
        public readonly IToolStripMenuItem MnuGoOffline = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGoogleDriveAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuGoOnline = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuHelp = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuHelpOnline = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuHomePage = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuHubCredentialsMyAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAzureKeyVaultMyAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuKeeperMyAccountSettings = new ToolStripMenuItem();
        /// <summary>
        /// The lock item has no Enabled assignment in the state setters. It is driven by the
        /// ShouldEnable delegate set in InitFileMenus.
        /// </summary>
        public readonly IToolStripMenuItem MnuLockApplication = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuManagePassword = new ToolStripMenuItem();
        /// <summary>
        /// Switches to MostRecentlyUsed view mode and is checked while that mode is current. The
        /// SELROVIA name is used as it stands.
        /// </summary>
        public readonly ToolStripMenuItem MnuSELROVIAConnection = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuMultiVaultAdvancedSearch = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyAccountInfo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyDataSourceInfo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyDefaultCredentials = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyDefaultPrivateKey = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuMyInventory = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuOneDriveMyAccountSettings = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuOpenedConnection = new ToolStripMenuItem();
        /// <summary>
        /// The global and local opened-connection items set the opened-sessions source before
        /// switching to Opened view mode. InitViewMenus configures them but does not place them in
        /// MnuView.
        /// </summary>
        public readonly ToolStripMenuItem MnuOpenedConnectionGlobal = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuOpenedConnectionLocal = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOptions = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuPackDataSource = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPasswordAnalyzer = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPasswordGenerator = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuPersonalConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPassPortalAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPasswordStateMyAccountSettings = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuPleasantPasswordServerAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPMProUserSettingsManager = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuProfiler = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuQuickConnect = new ToolStripMenuItem();
        /// <summary>
        /// Parent of the RDMO account submenu. It is listed in the File menu before InitRDMOMenus
        /// fills it.
        /// </summary>
        public readonly ToolStripMenuItem MnuRDMO = new ToolStripMenuItem();
        /// <summary>
        /// Parent of the RDMO backup submenu. SetFileConstrolStates shows it only when backup is
        /// supported for the data source's backup connection type.
        /// </summary>
        public readonly ToolStripMenuItem MnuRDMOBackup = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupExecute = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupLogin = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupLogout = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupRestore = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupViewHistory = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupViewSubscription = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRDMOCreateAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRDMOEditAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRDMOLogin = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRDMOLogout = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRSASecurIDMyAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRefresh = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRegisterVersion = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuReports = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRepository = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuResetLayout = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRoles = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRootSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSecretServerAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSecurityGroups = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSecurityProvider = new ToolStripMenuItem();
        /// <summary>
        /// Created with the constructor argument true, unlike every other item in this class.
        /// SetFileConstrolStates shows it only while the master key item or the manage password
        /// item is visible.
        /// </summary>
        public readonly IToolStripMenuItem MnuSeparator = new ToolStripMenuItem(true);
        public readonly IToolStripMenuItem MnuShowNotifications = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuSSHKeyGenerator = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSubConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSupport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTeamPassSettingsManager = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTemplate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTemplates = new ToolStripMenuItem();
        /// <summary>
        /// Toggles the dashboard pane through the active window. Its label is chosen once, in
        /// InitViewMenus, from the dashboard option.
        /// </summary>
        public readonly IToolStripMenuItem MnuToggleDashboard = new ToolStripMenuItem();
        /// <summary>
        /// Toggles the navigation pane through the active window, with Cmd+\ as its shortcut.
        /// </summary>
        public readonly IToolStripMenuItem MnuToggleNavigation = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTools = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTransferToRepository = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuTrpPlayer = new ToolStripMenuItem();
        /// <summary>
        /// Types the clipboard into the current embedded view. It is shown only while an embedded
        /// connection is current.
        /// </summary>
        public readonly IToolStripMenuItem MnuTypeClipboard = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuUsers = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLicense    = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuView = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuViewConnectionLogGlobal = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuViewConnectionLogLocal = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuViewCredentials = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuViewDeleted = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewLog = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuViewPlayList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewSessionLogs = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuViewTodoGlobal = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWindow = new ToolStripMenuItem();
        /// <summary>
        /// Holds Create and Manage followed by entries that RefreshWorkspaces adds. Only the added
        /// entries carry a string Tag, which is how ClearDynamicWorkspaces tells them apart from
        /// the fixed items.
        /// </summary>
        public readonly IToolStripMenuItem MnuWorkspaces = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWorkspacesCreate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWorkspacesManage = new ToolStripMenuItem();

        /// <summary>
        /// Separates the personal default credential and private key items from the third-party
        /// account items in the account info submenu.
        /// </summary>
        public readonly ToolStripSeparator SepMyAccountInfo = new ToolStripSeparator();
        public readonly ToolStripSeparator SepRDMOBackup = new ToolStripSeparator();

        /// <summary>
        /// Tracks the workspace items that RefreshWorkspaces adds. ClearDynamicWorkspaces empties
        /// it, but it picks the entries to remove by scanning the menu for string Tags, not by
        /// reading this list.
        /// </summary>
        private readonly List<IToolStripMenuItem> dynamicWorspaceMenus = new List<IToolStripMenuItem>();


        /// <summary>
        /// Only item setup happens here. No state is computed until a state pass runs, so until
        /// then items keep the defaults of their field initializers, apart from the few Enabled
        /// values set during init.
        /// </summary>
        public MainMenuManager()
        {
            // Runs first, so MnuRDMO and MnuRDMOBackup are placed in the File menu before
            // InitRDMOMenus and InitRDMOBackupMenus fill them. InitFileMenus also reads
            // ImportExportMenuManager, which the field initializer has already created.
            InitFileMenus();
            InitEditMenus();
            // The RDMO submenu is filled next. InitRDMOMenus ends with EnrichRDMOMenu, which wraps
            // the items it has just added.
            InitRDMOMenus();
            // InitRDMOBackupMenus follows the same pattern, ending with EnrichRDMOBackupMenu to
            // put the account rows in front of the backup items.
            InitRDMOBackupMenus();
            InitActionsMenus();
            InitViewMenus();
            // Configures the Tools items and also the SSH key generator and TRP player items,
            // which are left out of the Tools list.
            InitToolsMenus();
            InitWindowMenus();
            // Also configures the support submenu, the extensions manager item and one account
            // item, though those two items belong to other menus.
            InitHelpMenus();
            // Last call. It sets up only Create, Manage and the submenu-update hook. Saved
            // workspaces are not read until the submenu is about to open.
            InitWorkspacesMenus();
        }

        /// <summary>
        /// Ready means registration and connection are both ready, and either a real repository is
        /// current or, when the "none" repository is current, the private vault is the one in use.
        /// Without the last clause, an item could be enabled while no repository is selected at
        /// all.
        /// </summary>
        public static bool IsReady => RegistrationManager.IsReady()
                                      && ConnectionManager.IsReady
                                      && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

        /// <summary>
        /// Same rule as IsReady, except that the connection only has to be ready or offline. Items
        /// gated on this stay usable after going offline.
        /// </summary>
        public static bool IsReadyOrOffline => RegistrationManager.IsReady()
                                               && ConnectionManager.IsReadyOrOffline()
                                               && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

        /// <summary>
        /// Returns the edit-mode manager created at field initialization. The same instance is
        /// refreshed on every state pass.
        /// </summary>
        public SessionMenuManager EditMenuManager => editMenuManager;

        // The main window, the connection source whose selection sets the items' states.
        private static Forms.IMainFormMac MainForm => GlobalManager.MainForm;
        /// <summary>
        /// The same instance whose import and export arrays hang under MnuImport and MnuExport, so
        /// refreshing it updates those submenus in place.
        /// </summary>
        public SessionMenuManager ImportExportMenuManager => importExportMenuManager;


        /// <summary>
        /// Only the visible top-level menus are returned, in File, View, Tools, Help, Admin order.
        /// Window and Workspaces are never part of this list, so they have to be attached
        /// elsewhere.
        /// </summary>
        public override IToolStripMenuItem[] Menus { get { return new List<IToolStripMenuItem> { MnuFile, MnuView, MnuTools, MnuHelp, MnuAdmin }.Where(item => item.Visible).ToArray(); } }

        /// <summary>
        /// Subscription expiry is checked apart from readiness, so most gates below combine the
        /// two: ready and not expired.
        /// </summary>
        private static bool LicenseNotExpired => !RegistrationManager.SubscriptionExpired;

        /// <summary>
        /// Saves the split layout of the key window as a new workspace. Nothing happens when the
        /// key window is not a splitable form or has no tab container.
        /// </summary>
        public void MnuWorkspacesCreateClick(object sender, EventArgs args)
        {
	        // The key window is read at click time. When no window is key, the null-conditional
	        // check below makes the handler do nothing.
	        var mainWindow = AppKit.NSApplication.SharedApplication.KeyWindow;

			if (mainWindow?.WindowController is Forms.ISplitableForm form && form.SplitableTabContainer != null)
			{
				// The workspace is built from the key window's split layout as it is at the moment
				// of the click.
				Business.Workspace workspace = new Business.Workspace(form.SplitableTabContainer.ToWorkspaceSplitItem());

				// A missing or invalid root is reported and never reaches the editor or storage.
				if (workspace.Root == null || !workspace.Root.IsValid())
				{
					Kernel.UIService.ShowErrorMessage(Properties.MsgResources.TheWorkspaceIsInvalid);
					return;
				}

				// The editor is given the workspace object built above, and that same object is
				// passed to SaveWorkspace when the sheet ends with OK.
				var editViewController = new WorkspaceEditorViewController(workspace);

				// The workspace is saved only when the sheet ends with OK. Cancelling throws away
				// everything built above.
				if (DialogHelper.RunSheetForController(editViewController, parent: mainWindow) == DialogResult.OK)
				{
					// Saving does not touch the menu. The new name appears the next time the
					// submenu is about to open and RefreshWorkspaces finds a changed stamp.
					WorkspaceManager.SaveWorkspace(workspace);
				}
			}
        }

        /// <summary>
        /// Opens the workspace manager sheet. Once the sheet closes, it runs whichever workspace
        /// was picked in it, if any.
        /// </summary>
        public void MnuWorkspacesManageClick(object sender, EventArgs args)
        {
            // A new manager controller is created on each click, so this handler reads only the
            // choice made in this sheet.
            var workspacesEditor = new WorkspacesManagerViewController();
			// The sheet's dialog result is ignored. Only the controller's Workspace property
			// decides whether anything runs afterwards.
			DialogHelper.RunSheetForController(workspacesEditor);

			// A null Workspace means nothing was chosen, so nothing is executed.
			if (workspacesEditor.Workspace != null)
			{
				// Runs only after RunSheetForController has returned, that is, once the manager
				// sheet is gone.
				WorkspaceManager.ExecuteWorkspace(workspacesEditor.Workspace);
			}
		}

        /// <summary>
        /// Rebuilds the dynamic workspace entries only when the stored names have changed. Returns
        /// true only when the menu was rebuilt.
        /// </summary>
        public bool RefreshWorkspaces()
        {
            // Workspaces are not read until the app is ready or offline. The menu keeps its last
            // entries and stamp until then.
            if (!IsReadyOrOffline)
            {
	            return false;
            }

			// Names are read from storage on every call that gets past the readiness gate. Only
			// the menu rebuild is skipped when the stamp is unchanged.
			var dbWorkspacesName = WorkspaceManager.GetWorkspaceNames();
            // The stamp is the list of names joined with "|", for example ["Dev", "Ops"] gives
            // "Dev|Ops". Any rename, addition, removal or reordering changes it. The field starts
            // as null, so the first call always rebuilds, even when there are no workspaces and
            // the stamp is "".
            var newStamp = string.Join("|", dbWorkspacesName);

            // The names are unchanged, so the menu items are reused. Control states are still
            // refreshed, because readiness and the key window may have changed since the last
            // pass.
            if (newStamp == workspacesStamp)
            {
                SetControlStates();
                // False tells the caller that nothing was rebuilt, even though the control states
                // have just been refreshed.
                return false;
            }

            // Old entries have to go before new ones are added, or every rebuild would stack
            // another copy of each workspace.
            ClearDynamicWorkspaces();

            // The stamp is updated only after the old entries are cleared, so it always describes
            // what the menu holds.
            workspacesStamp = newStamp;

            // The separator is added only when at least one workspace exists. An empty list leaves
            // just Create and Manage.
            if (dbWorkspacesName.Length > 0)
            {
                // A fresh separator is created on each rebuild, because ClearDynamicWorkspaces has
                // already removed the previous one by its string Tag.
                var itemSeparator = new ToolStripSeparator();
                // A string Tag is what ClearDynamicWorkspaces looks for, so the "*" tag makes this
                // separator go away together with the workspace items.
                ((IToolStripMenuItem)itemSeparator).Tag = "*";

                // Appended after Create and Manage. These are always first, since they were added
                // at init and are never removed.
                MnuWorkspaces.DropDownItems.Add(itemSeparator);
            }

            // Entries follow the order GetWorkspaceNames returns, which is also the order encoded
            // in the stamp. For example, ["Dev", "Ops"] yields a separator, Dev and Ops after
            // Manage.
            foreach (var workspacesName in dbWorkspacesName)
            {
                // Name, Text and Tag all hold the workspace name. Workspace_Click reads the Tag to
                // look the workspace up again, so the Tag must stay the exact stored name.
                var item = new ToolStripMenuItem
                {
                    Name = workspacesName,
                    Text = workspacesName,
                    Command = new Command() { Target = this, Handler = this.Workspace_Click }
                };
                ((IToolStripMenuItem)item).Tag = workspacesName;

                // Each item goes both into the visible menu and into the tracking list. Later
                // removal relies on the Tag, not on this list.
                MnuWorkspaces.DropDownItems.Add(item);
                dynamicWorspaceMenus.Add(item);
            }

            // A full state pass follows a rebuild, just as it does on the unchanged path, so both
            // outcomes leave the whole menu refreshed.
            SetControlStates();

            return true;
        }


        #region Set ControlStates


        /// <summary>
        /// Type Clipboard is shown only while an embedded connection is current. When shown, it is
        /// always enabled.
        /// </summary>
        public void SetActionsControlStates()
        {
            // Recomputed on every pass, so the item disappears as soon as no embedded connection
            // is current.
            MnuTypeClipboard.Visible = EmbeddedViewManager.CurrentConnection != null;
            MnuTypeClipboard.Enabled = true;
        }

        /// <summary>
        /// Sets visibility and enablement of the Administration menu. As a rule, Visible follows
        /// data source support and the user's role rights, while Enabled follows readiness and
        /// licence.
        /// </summary>
        public void SetAdministrationControlStates()
        {
            // Built from the main form so the transfer rule below can tell whether any entry is
            // checked out by another user.
            var connectionControlStates = new Business.ConnectionControlStates(MainForm);

            // The local isReady in this method already includes the licence check, unlike the
            // static IsReady property it is built from.
            bool isReady = IsReady && LicenseNotExpired;

            // Combines IsReadyOrOffline with the licence check. In this method it gates only Root
            // Settings.
            bool isReadyOrOfflineWithNoneRepository = IsReadyOrOffline && LicenseNotExpired;

            // User management counts as supported only with a data source whose security layer is
            // present and supported, and only while online. Going offline therefore hides Users,
            // Roles, Repositories, Security Provider and the other items gated on this value.
            bool isUserSupported = ConnectionManager.DataSource != null
                                   && ConnectionManager.DataSource.Security != null
                                   && ConnectionManager.DataSource.Security.IsSupported
                                   && !OfflineManager.IsOffline;

            // Security groups also need the legacy security model to be turned on in the data
            // source settings.
            bool isSecurityGroupSupported = isUserSupported &&
                                            ConnectionManager.DataSource?.Security?.IsSecurityGroupSupported == true &&
                                            isReady && ConnectionManager.DataSourceSettings.UseLegacySecurity;


            // Role support needs user support, which also means online, plus role support from the
            // connection's data source security.
            bool isRoleSupported = isUserSupported &&
                                   ConnectionManager.DataSource?.Security?.IsRoleSupported == true;

            // Repository support is read from Kernel.DataSourceService, while the other support
            // flags in this method read ConnectionManager.DataSource.
            bool isRepositorySupported = isUserSupported &&
                                         Kernel.DataSourceService.DataSource?.Security?.IsRepositorySupported == true;

            // The deleted-items view depends on version history, which is available only while
            // online with a ready connection.
            bool isVersionHistorySupported = ConnectionManager.IsReady &&
                                             ConnectionManager.DataSource?.Log.IsVersionHistorySupported == true &&
                                             !OfflineManager.IsOffline;

            // Admin is visible whenever a data source exists, even before it is ready, so the menu
            // bar layout stays put while the app loads. Only its enablement waits for readiness.
            MnuAdmin.Visible = ConnectionManager.DataSource != null;
            MnuAdmin.Enabled = isReady;

            // Root settings are offered only in the Favorite, Global, Most Recently Used and
            // Opened view modes, plus the repository permissions right. In any other view mode,
            // for example Private, the item is hidden.
            MnuRootSettings.Visible = (ViewModeType.Favorite == CurrentViewMode || ViewModeType.Global == CurrentViewMode || ViewModeType.MostRecentlyUsed == CurrentViewMode || ViewModeType.Opened == CurrentViewMode)
                                      && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RepositoriesPermissions);
            // Editing the root is allowed offline, as long as the licence is valid and the root
            // can be edited.
            MnuRootSettings.Enabled = isReadyOrOfflineWithNoneRepository && RootConnectionManager.CanEditRoot;

            // Transfer is never offered while the private vault is current, or without
            // administrator rights.
            MnuTransferToRepository.Visible = DataSourceManager.DataSource != null
                                              && RepositoryManager.IsTransferRepositorySupported(EngineCurrencyManager.CurrentUIEngine)
                                              && SecurityManager.IsAdministrator
                                              && RepositoryManager.RepositorySwitchSupported(EngineCurrencyManager.CurrentUIEngine)
                                              && !PrivateConnectionManager.IsCurrent;

            // A transfer needs somewhere to go, so more than one repository must exist. It is also
            // blocked while any entry is checked out by another user.
            MnuTransferToRepository.Enabled = isReady && !OfflineManager.IsOffline
                                              && SecurityManager.IsAdministrator
                                              && RepositoryManager.Repositories.Length > 1 && !connectionControlStates.ContainsCheckedOutByOtherUser;

            // Users needs both the security layer and the users right to be shown. Enabled also
            // needs readiness, so a visible item can be greyed while the app is not ready or the
            // licence has expired.
            MnuUsers.Visible = isUserSupported &&
                               SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.UsersPermissions);
            MnuUsers.Enabled = isReady && isUserSupported;

            // The licence item has its own gate and ignores readiness and expiry. An expired
            // subscription must still be able to reach licence management.
            MnuLicense.Visible = RegistrationManager.CanShowLicenses();
            MnuLicense.Enabled = RegistrationManager.CanShowLicenses();

            // isSecurityGroupSupported already contains isReady. Until the app is ready with a
            // valid licence, the item is therefore hidden rather than greyed out.
            MnuSecurityGroups.Visible = isSecurityGroupSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.SecurityGroupsPermissions);
            // Visible already implies isReady, so whenever Security Groups is shown it is also
            // enabled.
            MnuSecurityGroups.Enabled = isReady;

            // Uses the repository management right. Unlike Users and Roles, its support flag comes
            // from Kernel.DataSourceService.
            MnuRepository.Visible = isRepositorySupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RepositoryManagementPermissions);
            MnuRepository.Enabled = isReady && isUserSupported;

            // Roles are gated by the role right and by role support, on top of user support.
            MnuRoles.Visible = isRoleSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.RolePermissions);
            MnuRoles.Enabled = isReady && isUserSupported;

            // This separator and sepAdmin follow user support, so they line up with the blocks of
            // items they divide.
            sepAdmin2.Enabled = isUserSupported;

            // The security provider is hidden in the free edition, for non-administrators, for
            // device-sync data sources, and when sensitive properties must be resolved.
            MnuSecurityProvider.Visible = isUserSupported &&
                                          !RegistrationManager.IsFreeEdition &&
                                          SecurityManager.IsAdministrator &&
                                          ConnectionManager.DataSource != null &&
                                          DataSourceManager.DataSource.DataSourceType !=
                                          DataSourceType.DeviceSync &&
                                          !ConnectionManager.DataSource.MustResolveSensitiveProperties;

            // Enablement follows readiness only. The long visibility rule above carries all the
            // other conditions.
            MnuSecurityProvider.Enabled = isReady;

            // Database settings need user support, a data source that supports data source
            // settings, and the databases right.
            MnuDatabaseSettings.Visible = isUserSupported &&
                                          DataSourceManager.DataSource != null &&
                                          DataSourceManager.DataSource.IsDataSourceSettingsSupported &&
                                          SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.DatabasesPermissions);
            MnuDatabaseSettings.Enabled = isReady;

            // Shares the settings-support check with Database Settings, but requires administrator
            // status instead of a role right.
            MnuDataSourcePermissions.Visible = isUserSupported &&
                                               DataSourceManager.DataSource != null &&
                                               DataSourceManager.DataSource.IsDataSourceSettingsSupported &&
                                               SecurityManager.IsAdministrator;
            MnuDataSourcePermissions.Enabled = isReady;

            // Enabled follows user support, while visibility below depends only on the data source
            // type. The two are set independently of each other.
            sepAdmin.Enabled = isUserSupported;
            // sepAdmin is visible only for an XML data source, whatever the items around it show.
            sepAdmin.Visible = ConnectionManager.DataSource != null && ConnectionManager.DataSource is Business.DataSources.XmlConnectionDataSource;

            // Needs version history support and the trash right. Since isVersionHistorySupported
            // also requires an online, ready connection, the item disappears while offline.
            MnuViewDeleted.Visible = isVersionHistorySupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.TrashPermissions);
            MnuViewDeleted.Enabled = isReady;

            // Reports need report support and the report generator right. User support does not
            // matter here.
            MnuReports.Visible = ReportManager.IsSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ReportGeneratorPermissions);
            MnuReports.Enabled = isReady;

            // The data source must support packing, and only administrators see the item.
            MnuPackDataSource.Visible = DataSourceManager.DataSource?.SupportPackDataSource == true && SecurityManager.IsAdministrator;
            // Administrator status is checked for both Visible and Enabled, so a non-administrator
            // gets the item neither shown nor enabled.
            MnuPackDataSource.Enabled = isReady && SecurityManager.IsAdministrator;

            // Visible reads the Enabled value left over from the previous pass, because Enabled is
            // only reassigned on the next line. When user support is off, the item appears one
            // pass after it last became enabled.
            MnuChangeCurrentPassword.Visible = MnuChangeCurrentPassword.Enabled || isUserSupported;
            // Changing the current password needs an advanced data source, a logged-in user, a
            // security layer that allows it, and an online connection.
            MnuChangeCurrentPassword.Enabled = isReady && DataSourceManager.DataSource?.IsAdvancedDataSource == true &&
                                               DataSourceManager.DataSource.IsLogged && DataSourceManager.DataSource.Security.IsChangePasswordAllowed
                                               && !OfflineManager.IsOffline;
        }

        /// <summary>
        /// Sets the application-wide items: templates, default settings and the per-provider
        /// account entries. About, Check Version, Register, Options and Exit are always enabled.
        /// </summary>
        public void SetApplicationControlStates()
        {
            // Plain readiness without the licence check. Default Settings uses it directly, so
            // after expiry that parent stays enabled while the templates inside it are disabled.
            bool isReady = IsReady;
            // Offline-tolerant readiness. In this method it is used only through the
            // licence-checked variant below.
            bool isReadyOrOffline = IsReadyOrOffline;
            // Templates and personal defaults need a ready, online connection. The third-party
            // account items below use the offline-tolerant variant, so they stay usable offline.
            bool isReadyAndLicenseValid = isReady && LicenseNotExpired;
            bool isReadyOrOfflineAndLicenseValid = isReadyOrOffline && LicenseNotExpired;


            // About, Check Version, Register and Options never depend on the connection or the
            // licence, so they stay usable even with no data source.
            MnuAbout.Enabled = true;
            MnuCheckVersion.Enabled = true;

            // Registration stays enabled even when LicenseNotExpired is false.
            MnuRegisterVersion.Enabled = true;
            MnuOptions.Enabled = true;

            // Default Settings and Templates both need the templates right to be shown.
            MnuDefaultSettings.Visible = SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.TemplatesPermissions);
            MnuDefaultSettings.Enabled = isReady;

            // Templates uses the licence-checked gate, unlike the Default Settings parent above
            // it.
            MnuTemplates.Visible = SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.TemplatesPermissions);
            MnuTemplates.Enabled = isReadyAndLicenseValid;

            // The session type template is hidden in the free edition and outside the main
            // application. The credential and group templates only check the edition.
            MnuDefaultSessionTypeTemplates.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            // All three per-type template items share this enablement gate. Only their visibility
            // rules differ.
            MnuDefaultSessionTypeTemplates.Enabled = isReadyAndLicenseValid;

            MnuDefaultCredentialTypeTemplates.Enabled = isReadyAndLicenseValid;
            MnuDefaultCredentialTypeTemplates.Visible = !RegistrationManager.IsFreeEdition;

            MnuDefaultGroupTypeTemplates.Enabled = isReadyAndLicenseValid;
            MnuDefaultGroupTypeTemplates.Visible = !RegistrationManager.IsFreeEdition;

            //Account info
            MnuMyAccountInfo.Visible = true;
            // Always visible, and enabled only when ready with a valid licence. That gate is
            // stricter than the offline-tolerant one used by most account items in its submenu.
            MnuMyAccountInfo.Enabled = isReadyAndLicenseValid;
            // Most third-party account items below follow the same pair of rules: visible in the
            // main application outside the free edition, and enabled with the offline-tolerant
            // licence gate.
            MnuDashlaneMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuDashlaneMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            // This account item checks only the edition, not whether the main application is
            // running.
            MnuCyberArkPSMServerAccount.Visible = !RegistrationManager.IsFreeEdition;
            MnuCyberArkPSMServerAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            // The single & still evaluates both sides. The result is the same as with &&.
            MnuMyDefaultCredentials.Visible = ApplicationManager.IsRemoteDesktopManager & isReadyAndLicenseValid;
            // Personal credentials and the personal private key are also blocked by policy. In
            // that case they stay visible but disabled.
            MnuMyDefaultCredentials.Enabled = isReadyAndLicenseValid && !PolicyManager.Policy.DisableMyPersonalCredentials;
            // The private key item checks only the application, not readiness, so it can be shown
            // while disabled. The credentials item above is hidden outright when not ready.
            MnuMyDefaultPrivateKey.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuMyDefaultPrivateKey.Enabled = isReadyAndLicenseValid && !PolicyManager.Policy.DisableMyPersonalCredentials;
            MnuOneDriveMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuOneDriveMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuPasswordStateMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuPasswordStateMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuPMProUserSettingsManager.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuPMProUserSettingsManager.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuPleasantPasswordServerAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuPleasantPasswordServerAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuDPSCredentialsAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuDPSCredentialsAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuAzureKeyVaultMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuAzureKeyVaultMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuHubCredentialsMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuHubCredentialsMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuKeeperMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuKeeperMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuRSASecurIDMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuRSASecurIDMyAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuOnePasswordAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuOnePasswordAccountSettings.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuSecretServerAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuSecretServerAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            // This account item is visible only on a computer flagged as a development computer,
            // on top of the usual edition checks.
            MnuAuthAnvilPasswordServerAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition && Kernel.SystemService.IsDevelopmentComputer;
            MnuAuthAnvilPasswordServerAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            // The edition is read from Kernel.RegistrationService here, rather than from
            // RegistrationManager as in the lines around it.
            MnuTeamPassSettingsManager.Visible = ApplicationManager.IsRemoteDesktopManager && !Kernel.RegistrationService.IsFreeEdition;
            MnuTeamPassSettingsManager.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuGoogleDriveAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuGoogleDriveAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuCyberArkAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuCyberArkAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuPassPortalAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuPassPortalAccount.Enabled = isReadyOrOfflineAndLicenseValid;
            MnuCyberArkAimAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            MnuCyberArkAimAccount.Enabled = isReadyOrOfflineAndLicenseValid;

            // Quit stays enabled in every state.
            MnuExit.Enabled = true;
        }

        /// <summary>
        /// Sets the File menu items: offline switching, the cloud account and backup submenus,
        /// master key and password items, and import/export. It ends with the account detail rows.
        /// </summary>
        public void SetFileConstrolStates()
        {
            // File items gated on this local isReady also need an unexpired licence.
            bool isReady = IsReady && LicenseNotExpired;

            // Data source info is shown whenever a data source exists. It is enabled only when
            // ready, licensed and online.
            MnuMyDataSourceInfo.Visible = DataSourceManager.DataSource != null;
            MnuMyDataSourceInfo.Enabled = isReady && !OfflineManager.IsOffline;

            // Refresh only needs a data source, not readiness, so a stalled load can be retried.
            MnuRefresh.Enabled = ConnectionManager.DataSource != null;
            // Force Refresh uses the same rule as Refresh, so the alternate item never differs in
            // state from the item it stands in for while Shift is held.
            MnuForceRefresh.Enabled = ConnectionManager.DataSource != null;
            // Data source management is always enabled, so a user can switch data sources even
            // when nothing is ready.
            MnuDataSources.Enabled = true;

	        // Workspaces are offered only in the main application. This check reads
	        // Kernel.ApplicationService, while many other checks read ApplicationManager.
	        MnuWorkspaces.Visible = Kernel.ApplicationService.IsRemoteDesktopManager;
	        // Create Workspace needs the key window to be a splitable form, which is the same
	        // check its click handler makes.
	        MnuWorkspacesCreate.Enabled = AppKit.NSApplication.SharedApplication.KeyWindow?.WindowController is Forms.ISplitableForm splitableForm && splitableForm.SplitableTabContainer != null;

			// Offline switching has to be allowed for the user mode. Go Offline and Go Online are
			// never shown together, since IsOffline picks which one applies.
			bool allowOfflineMode = OfflineManager.AllowOffline(OfflineMode.AllowOffline);
            // Go Offline also needs a ready connection to be shown. Go Online does not, so it
            // stays reachable whenever the app is offline.
            MnuGoOffline.Visible = allowOfflineMode && !OfflineManager.IsOffline && ConnectionManager.IsReady;
            // Enablement of both items needs only a ready connection. Visibility decides which of
            // the two the user sees.
            MnuGoOffline.Enabled = ConnectionManager.IsReady;
            MnuGoOnline.Visible = allowOfflineMode && OfflineManager.IsOffline;
            MnuGoOnline.Enabled = ConnectionManager.IsReady;

            // Shown unless the options disable the lock entry. Whether it is enabled is left to
            // the ShouldEnable delegate set in InitFileMenus.
            MnuLockApplication.Visible = OptionManager.Options.DisableLockFileMenu == false;
            // Each pair of login/logout and create/edit items is driven by the same IsLogged flag,
            // so exactly one item of each pair is shown.
            MnuRDMOLogin.Visible = !RDMOManager.IsLogged;
            // Enabled copies Visible, so a hidden login item is also disabled.
            MnuRDMOLogin.Enabled = MnuRDMOLogin.Visible;
            MnuRDMOLogout.Visible = RDMOManager.IsLogged;
            MnuRDMOLogout.Enabled = MnuRDMOLogout.Visible;
            MnuRDMOCreateAccount.Visible = !RDMOManager.IsLogged;
            // Create Account reads IsLogged directly instead of copying Visible. The result is the
            // same as for the other pairs.
            MnuRDMOCreateAccount.Enabled = !RDMOManager.IsLogged;
            MnuRDMOEditAccount.Visible = RDMOManager.IsLogged;
            MnuRDMOEditAccount.Enabled = MnuRDMOEditAccount.Visible;
            // The backup submenu appears only when backup is supported and the data source's
            // backup connection type is one of the two listed. The data source is dereferenced
            // without a null check.
            MnuRDMOBackup.Visible = BackupManager.IsSupported && (Kernel.DataSourceService.DataSource.BackupConnectionType == BackupConnectionType.RDMO || Kernel.DataSourceService.DataSource.BackupConnectionType == BackupConnectionType.Wallix);
            // The backup login and logout items only get visibility here. This method does not set
            // their enablement.
            MnuRDMOBackupLogin.Visible = !RDMOManager.IsLogged;
            MnuRDMOBackupLogout.Visible = RDMOManager.IsLogged;
            // Viewing the subscription is enabled even while logged out.
            MnuRDMOBackupViewSubscription.Enabled = true;

            // Run, history and restore need a logged-in account, a configured backup and an
            // unexpired backup subscription. The separator above them follows the same flag, so it
            // never shows without them.
            var showExecuteBackup = RDMOManager.IsLogged && BackupManager.IsConfigured && !BackupManager.IsExpired;
            SepRDMOBackup.Visible = showExecuteBackup;
            MnuRDMOBackupExecute.Visible = showExecuteBackup;
            MnuRDMOBackupExecute.Enabled = showExecuteBackup;
            MnuRDMOBackupViewHistory.Visible = showExecuteBackup;
            MnuRDMOBackupViewHistory.Enabled = showExecuteBackup;
            MnuRDMOBackupRestore.Visible = showExecuteBackup;
            MnuRDMOBackupRestore.Enabled = showExecuteBackup;

            // Master key is shown only for data sources that support it. Enabling it needs a ready
            // connection, without the licence check.
            MnuChangeMasterKey.Visible = ConnectionManager.DataSource != null && ConnectionManager.DataSource.SupportMasterKey;
            MnuChangeMasterKey.Enabled = ConnectionManager.IsReady;

            // Password management is tied to the SQLite data source type, the same type whose
            // static ManagePassword the click handler calls.
            MnuManagePassword.Visible = ConnectionManager.DataSource is Business.DataSources.SQLiteConnectionDataSource;
            MnuManagePassword.Enabled = ConnectionManager.IsReady;

            // The separator is shown only when at least one of the two password items next to it
            // is visible.
            MnuSeparator.Visible = MnuManagePassword.Visible || MnuChangeMasterKey.Visible;
            MnuSeparator.Enabled = true;

            // The import/export submenus are refreshed first, so their items are up to date before
            // the parents are gated.
            this.ImportExportMenuManager.SetControlStates();
            // Import and Export are always visible. Only their enablement is gated.
            MnuImport.Visible = true;
            MnuImport.Enabled = isReady;
            MnuExport.Visible = true;
            // Export stays enabled when the offline manager allows exporting, even if the app is
            // not ready.
            MnuExport.Enabled = isReady || OfflineManager.AllowExport;

            // The RDMO account detail rows are handled last, after login state has already set the
            // login, logout, create and edit items.
            SetAdditionalFileConstrolStates();
        }

        /// <summary>
        /// Help items never depend on readiness. The session logs item exists only in the main
        /// application.
        /// </summary>
        public void SetHelpControlStates()
        {
            // Home page, application log, ticket and forum items are forced on at every pass.
            MnuHomePage.Enabled = true;
            MnuViewLog.Enabled = true;
            MnuViewSessionLogs.Enabled = ApplicationManager.IsRemoteDesktopManager;
            MnuViewSessionLogs.Visible = ApplicationManager.IsRemoteDesktopManager;

            MnuEmailSupport.Enabled = true;

            MnuForum.Enabled = true;
        }

        /// <summary>
        /// Sets the Tools items. Only the Tools parent, Extensions Manager, Password Analyzer and
        /// My Inventory get states here. Password Generator is left untouched.
        /// </summary>
        public void SetToolsControlStates()
        {
            bool isReady = IsReady && LicenseNotExpired;

            // The whole Tools menu exists only in the main application.
            MnuTools.Visible = Kernel.ApplicationService.IsRemoteDesktopManager;
            // Extensions Manager needs only a ready connection, with no licence or repository
            // check.
            MnuExtensionsManager.Enabled = ConnectionManager.IsReady;
            // The password analyzer needs administrator rights, unless the private vault is
            // current. It is hidden whenever it is disabled.
            MnuPasswordAnalyzer.Enabled = isReady && (SecurityManager.IsAdministrator || PrivateConnectionManager.IsCurrent);
            MnuPasswordAnalyzer.Visible = MnuPasswordAnalyzer.Enabled;

            // My Inventory reads ApplicationManager, while the Tools parent above reads
            // Kernel.ApplicationService.
            MnuMyInventory.Visible = ApplicationManager.IsRemoteDesktopManager;
        }

        /// <summary>
        /// Sets the View items. The view mode items are always enabled and show a check mark on the
        /// current mode.
        /// </summary>
        public void SetViewControlStates()
        {
            // Used only for the play list item below.
            bool isReadyOrOffline = IsReadyOrOffline;

            // Gate for credentials, the local log and both searches: ready with a valid licence.
            bool isReadyAndLicenseValid = IsReady && LicenseNotExpired;

            // View mode items are always enabled. The check mark is what tracks the current mode,
            // so at most one of these mode items is checked at a time, leaving Favorites aside.
            MnuAllConnection.Enabled = true;
            MnuAllConnection.Checked = CurrentViewMode == ViewModeType.Global;

            MnuPersonalConnection.Enabled = true;
            // The private vault item needs a data source and private vault support.
            MnuPersonalConnection.Visible = Kernel.DataSourceService.DataSource != null && PrivateConnectionManager.IsSupported();
            MnuPersonalConnection.Checked = CurrentViewMode == ViewModeType.Private;

            MnuOpenedConnection.Enabled = true;
            MnuOpenedConnection.Visible = ApplicationManager.IsRemoteDesktopManager;
            MnuOpenedConnection.Checked = CurrentViewMode == ViewModeType.Opened;
            // The local and global opened-connection items test log support in two ways, a
            // null-conditional here and an explicit null check below, with the same outcome.
            MnuOpenedConnectionLocal.Visible = ApplicationManager.IsRemoteDesktopManager &&
                                               ConnectionManager.DataSource?.Log.IsSupported == true;
            MnuOpenedConnectionGlobal.Visible = ApplicationManager.IsRemoteDesktopManager && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Log.IsSupported;

            MnuFavoriteConnection.Enabled = true;
            // Favorites takes its check mark from FavoriteManager, not from CurrentViewMode like
            // the other view items.
            MnuFavoriteConnection.Checked = FavoriteManager.IsCurrent;

            MnuSELROVIAConnection.Enabled = true;
            MnuSELROVIAConnection.Checked = CurrentViewMode == ViewModeType.MostRecentlyUsed;

            // Quick Connect is disabled only while the "none" repository is current. Readiness is
            // not checked.
            MnuQuickConnect.Enabled = !RepositoryManager.IsNoneRepositoryCurrent;
            // Notifications are offered only while the notification list is non-empty.
            MnuShowNotifications.Visible = NotificationManager.List.Count() > 0;

            MnuViewCredentials.Visible = true;
            MnuViewCredentials.Enabled = isReadyAndLicenseValid;

            // The shared history log replaces the local one. With the log supported and the right
            // granted, only the global item is shown, otherwise only the local one.
            bool globalHistoryLogSupported = isReadyAndLicenseValid &&
                                             DataSourceManager.DataSource?.Log.IsSupported == true &&
                                             SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.HistoriesLogPermissions);
            // The local log is enabled under the same gate whether or not it is shown.
            MnuViewConnectionLogLocal.Enabled = isReadyAndLicenseValid;
            MnuViewConnectionLogLocal.Visible = !globalHistoryLogSupported;
            // The global log stays visible offline but is disabled.
            MnuViewConnectionLogGlobal.Enabled = globalHistoryLogSupported && !OfflineManager.IsOffline;
            MnuViewConnectionLogGlobal.Visible = globalHistoryLogSupported;

            // The to-do item's Visible and Enabled come from one flag, so it never appears greyed
            // out.
            bool globalTodoSupported = TodoManager.IsSupported();

            MnuViewTodoGlobal.Enabled = globalTodoSupported;
            MnuViewTodoGlobal.Visible = globalTodoSupported;

            MnuViewPlayList.Visible = ApplicationManager.IsRemoteDesktopManager;
            // The play list is offline-tolerant and has no licence check.
            MnuViewPlayList.Enabled = isReadyOrOffline;


            MnuAdvancedSearch.Visible = true;
            MnuAdvancedSearch.Enabled = isReadyAndLicenseValid;

            // Multi-vault search needs more than one vault to search: either several repositories,
            // or the private vault alongside the current one.
            MnuMultiVaultAdvancedSearch.Visible = DataSourceManager.DataSource?.SupportMultiVaultSearch == true && (RepositoryManager.Repositories.Length > 1 || PrivateConnectionManager.IsSupported());
            // Enablement uses the same gate as the single-vault search above.
            MnuMultiVaultAdvancedSearch.Enabled = isReadyAndLicenseValid;
        }

        /// <summary>
        /// Runs every section setter on each refresh. Each setter reads the shared state on its
        /// own.
        /// </summary>
        protected override void InternalSetControlStates()
        {
            // The edit manager is refreshed first. The section setters after it each read the
            // shared state on their own and do not depend on each other's output.
            EditMenuManager.SetControlStates();
            SetActionsControlStates();
            SetAdministrationControlStates();
            SetApplicationControlStates();
            // The File pass also refreshes the import/export manager and, at its end, the RDMO
            // account rows.
            SetFileConstrolStates();
            SetHelpControlStates();
            SetToolsControlStates();
            SetViewControlStates();
        }


        #endregion


        #region Menu Files

        /// <summary>
        /// Builds the File and Admin menus, the account and default-settings submenus, and the
        /// handlers for their items. The array order below is the order in which items appear in
        /// the menu.
        /// </summary>
        private void InitFileMenus()
        {
            // This array is the File menu order. MnuRDMO and MnuRDMOBackup are referenced here
            // before their own submenus are built.
            MnuFile.DropDownItems.AddRange(new IToolStripMenuItem[] {
                                                                                 MnuGoOffline,
                                                                                 MnuGoOnline,
                                                                                 MnuLockApplication,
                                                                                 MnuMyDataSourceInfo,
                                                                                 MnuRDMO,
                                                                                 MnuRDMOBackup,
                                                                                 MnuRefresh,
                                                                                 MnuForceRefresh,
                                                                                 MnuDataSources,
                                                                                 MnuChangeMasterKey,
																				 MnuManagePassword,
                                                                                 MnuImport,
                                                                                 MnuExport,
                                                                                 MnuOptions,
                                                                                 MnuDefaultSettings,
                                                                                 MnuExit

		});
            // Names are fixed identifiers, separate from the localised Text taken from
            // UIResources.
            MnuFile.Name = "mnuFile";
            MnuFile.Text = Properties.UIResources.mnuFile;

            // SvgName picks the item's icon by a name from SvgNames.
            MnuGoOffline.SvgName = SvgNames.GoOffline;
            MnuGoOffline.Name = "mnuGoOffline";
            MnuGoOffline.Text = Properties.UIResources.mnuGoOffline;
            // Each Command pairs this manager as Target with a handler method from the Events
            // region.
            MnuGoOffline.Command = new Command() { Target = this, Handler = this.mnuGoOffline_Click };

            MnuGoOnline.SvgName = SvgNames.GoOnline;
            MnuGoOnline.Name = "mnuGoOnline";
            MnuGoOnline.Text = Properties.UIResources.mnuGoOnline;
            MnuGoOnline.Command = new Command() { Target = this, Handler = this.mnuGoOnline_Click };

            MnuLockApplication.SvgName = SvgNames.Lock;
            // This item sets both an SVG name and a template image.
            MnuLockApplication.TemplateImage = Properties.Resources.LockTemplate.ToDrawingImage();
            MnuLockApplication.Name = "mnuLockApplication";
            MnuLockApplication.Text = Properties.UIResources.mnuLockApplication;
            MnuLockApplication.Command = new Command() { Target = this, Handler = this.mnuLockApplication_Click };
            // ShouldEnable is a delegate, so the lock service is asked each time it is invoked,
            // not once here.
            MnuLockApplication.ShouldEnable = () => Kernel.LockService.CanLockApplication;

            MnuMyDataSourceInfo.SvgName = SvgNames.MyDataSourceInfo;
            // The Name spells info with a lowercase i, unlike the field name.
            MnuMyDataSourceInfo.Name = "mnuMyDataSourceinfo";
            MnuMyDataSourceInfo.Text = Properties.UIResources.mnuMyDataSourceInfo;
            MnuMyDataSourceInfo.Command = new Command() { Target = this, Handler = this.mnuMyDataSourceInfo_Click };

            MnuMyAccountInfo.SvgName = SvgNames.MyAccountInfo;
            MnuMyAccountInfo.Name = "mnuMyAccountInfo";
            MnuMyAccountInfo.Text = Properties.UIResources.mnuMyAccountInfo;
            // Personal defaults come first, then a separator, then the third-party accounts in
            // alphabetical order.
            MnuMyAccountInfo.DropDownItems.AddRange(new IToolStripMenuItem[] {
                                                                                  MnuMyDefaultCredentials,
                                                                                  MnuMyDefaultPrivateKey,
                                                                                  SepMyAccountInfo,
                                                                                  MnuAuthAnvilPasswordServerAccount,
                                                                                  MnuAzureKeyVaultMyAccountSettings,
                                                                                  MnuBitWardenAccount,
                                                                                  MnuCyberArkAccount,
                                                                                  MnuCyberArkAimAccount,
                                                                                  MnuCyberArkPSMServerAccount,
                                                                                  MnuDashlaneMyAccountSettings,
                                                                                  MnuDPSCredentialsAccount,
                                                                                  MnuGoogleDriveAccount,
                                                                                  MnuHubCredentialsMyAccountSettings,
                                                                                  MnuKeeperMyAccountSettings,
                                                                                  MnuOneDriveMyAccountSettings,
                                                                                  MnuOnePasswordAccountSettings,
                                                                                  MnuPassPortalAccount,
                                                                                  MnuPasswordStateMyAccountSettings,
                                                                                  MnuPleasantPasswordServerAccount,
                                                                                  MnuPMProUserSettingsManager,
                                                                                  MnuRSASecurIDMyAccountSettings,
                                                                                  MnuSecretServerAccount,
                                                                                  MnuTeamPassSettingsManager
                                                                                  
		    });

            // Refresh and Force Refresh share the same icon and F5 key and differ only by the
            // Shift modifier.
            MnuRefresh.SvgName = SvgNames.Refresh;
            MnuRefresh.Name = "mnuRefresh";
            // F5 is a function key, so this shortcut is Cmd+F5.
            MnuRefresh.KeyEquivalent = NSStringExtensions.F5;
            MnuRefresh.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            MnuRefresh.Text = Properties.UIResources.mnuRefresh;
            // The handler refreshes without the cache-clearing mode that Force Refresh passes.
            MnuRefresh.Command = new Command()
            {
                Handler = this.mnuRefresh_Click,
                Target = this
            };

            // In AppKit an alternate item takes the place of the item just before it while its
            // extra modifier is held. Force Refresh therefore has to stay directly after Refresh,
            // with the same key and Shift added (Cmd+Shift+F5).
            MnuForceRefresh.Alternate = true;
            MnuForceRefresh.SvgName = SvgNames.Refresh;
            // This uses the same Name as Refresh. Anything that looks items up by Name will find
            // Refresh first.
            MnuForceRefresh.Name = "mnuRefresh";
            MnuForceRefresh.KeyEquivalent = NSStringExtensions.F5;
            MnuForceRefresh.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask;
            MnuForceRefresh.Text = Properties.UIResources.mnuForceRefresh;
            MnuForceRefresh.Command = new Command()
            {
                Handler = this.mnuForceRefresh_Click,
                Target = this
            };

            MnuDataSources.SvgName = SvgNames.DataSource;
            MnuDataSources.Name = "mnuDataSources";
            MnuDataSources.Text = Properties.UIResources.mnuDataSources;
            // The handler opens data source management through ActionManager.EditDataSource.
            MnuDataSources.Command = new Command() { Target = this, Handler = this.mnuDataSources_Click };

            
            MnuChangeMasterKey.SvgName = SvgNames.ChangePassword;
            MnuChangeMasterKey.Name = "mnuChangeMasterKey";
            MnuChangeMasterKey.Text = Properties.UIResources.mnuChangeMasterKey;
            // Master key and Manage Password use the same change-password icon as Change Current
            // Password.
            MnuChangeMasterKey.Command = new Command() { Target = this, Handler = MnuChangeMasterKey_Click };


            MnuManagePassword.SvgName = SvgNames.ChangePassword;
            MnuManagePassword.Name = "mnuManagePassword";
            MnuManagePassword.Text = Properties.UIResources.mnuManagePassword;
            // The handler passes the current data source to the SQLite data source's static
            // ManagePassword.
            MnuManagePassword.Command = new Command() { Target = this, Handler = MnuManagePassword_Click };

            // mnuAdmin

            MnuAdmin.DropDownItems.AddRange(new IToolStripMenuItem[] {
	            // Root
                MnuRootSettings,
                MnuUsers,
                MnuRoles,
                MnuRepository,
                MnuTransferToRepository,
                MnuLicense,
                MnuSecurityGroups,
                sepAdmin2,
                // Data Source Management
                MnuSecurityProvider,
                MnuDatabaseSettings,
                MnuDataSourcePermissions,
                sepAdmin,
                MnuViewDeleted,
                MnuReports,
                MnuPackDataSource,
                MnuChangeCurrentPassword});
            // The Admin items above are grouped: root and security management first, then
            // sepAdmin2, data source management, sepAdmin and the maintenance items.
            MnuAdmin.Name = "mnuAdmin";
            MnuAdmin.Text = Properties.UIResources.mnuAdmin;

            MnuRootSettings.SvgName = SvgNames.Root;
            MnuRootSettings.Name = "mnuRootSettings";
            MnuRootSettings.Text = Properties.UIResources.mnuRootSettings;
            // Root settings open through ActionManager.EditRootSettings.
            MnuRootSettings.Command = new Command() { Target = this, Handler = mnuRootSettings_Click };


            MnuTransferToRepository.SvgName = SvgNames.TransferToRepository;
            MnuTransferToRepository.Name = "mnuTransferToRepository";
            MnuTransferToRepository.Text = Properties.UIResources.mnuTransferToRepository;
            // The transfer handler passes the active window to ActionManager.TransferToRepository.
            MnuTransferToRepository.Command = new Command() { Target = this, Handler = this.MnuTransferToRepository_Click };

            MnuViewDeleted.SvgName = SvgNames.Trash;
            MnuViewDeleted.Name = "mnuViewDeleted";
            MnuViewDeleted.Text = Properties.UIResources.mnuViewDeleted;
            // Deleted items open through ActionManager.ViewDeletedSessions.
            MnuViewDeleted.Command = new Command() { Target = this, Handler = this.mnuViewDeleted_Click };

            MnuDatabaseSettings.SvgName = SvgNames.DataSourceSettings;
            MnuDatabaseSettings.Name = "mnuDatabaseSettings";
            MnuDatabaseSettings.Text = Properties.UIResources.mnuDatabaseSettings;
            MnuDatabaseSettings.Command = new Command() { Target = this, Handler = this.mnuDatabaseSettings_Click };

            MnuDataSourcePermissions.Name = "mnuDataSourcePermissions";
            MnuDataSourcePermissions.SvgName = SvgNames.DatasourcePermissions;
            MnuDataSourcePermissions.Text = Properties.UIResources.mnuDataSourcePermissions;
            // Data source permissions open through ActionManager.EditDataSourcePermissions.
            MnuDataSourcePermissions.Command = new Command() { Target = this, Handler = this.mnuDataSourcePermissions_Click };

            MnuSecurityProvider.SvgName = SvgNames.SecurityProvider;
            MnuSecurityProvider.Name = "mnuSecurityProvider";
            MnuSecurityProvider.Text = Properties.UIResources.mnuSecurityProvider;
            // The handler checks the enterprise registration before opening the security provider
            // sheet on the current data source.
            MnuSecurityProvider.Command = new Command() { Target = this, Handler = this.mnuSecurityProvider_Click };

            MnuChangeCurrentPassword.SvgName = SvgNames.ChangePassword;
            MnuChangeCurrentPassword.Name = "mnuChangeCurrentPassword";
            MnuChangeCurrentPassword.Text = Properties.UIResources.mnuChangeCurrentPassword;
            // The handler rechecks security management and password-change permission before
            // opening the dialog.
            MnuChangeCurrentPassword.Command = new Command() { Target = this, Handler = mnuChangePassword_Click };


            MnuImport.SvgName = SvgNames.Import;
            MnuImport.Name = "mnuImport";
            MnuImport.Text = Properties.UIResources.mnuImport;
            // The import and export submenus are owned by the import/export session menu manager.
            // It is created as a field initializer, so it already exists when the constructor
            // calls this method.
            MnuImport.DropDownItems.AddRange(ImportExportMenuManager.ImportMenus);

            MnuExport.SvgName = SvgNames.Export;
            MnuExport.Name = "mnuExport";
            MnuExport.Text = Properties.UIResources.mnuExport;
            // Export items come from the same manager that supplied the import items.
            MnuExport.DropDownItems.AddRange(ImportExportMenuManager.ExportMenus);

            // The third-party account items are configured from here onwards. Their placement is
            // the account info submenu built earlier in this method.
            MnuOneDriveMyAccountSettings.SvgName = SvgNames.OneDrive;
            MnuOneDriveMyAccountSettings.Name = "mnuOneDriveMyAccountSettings";
            MnuOneDriveMyAccountSettings.Text = Properties.UIResources.mnuOneDrive;
            MnuOneDriveMyAccountSettings.Command = new Command() { Target = this, Handler = this.mnuOneDriveMyAccountSettings_Click };

            MnuOptions.SvgName = SvgNames.Options;
            MnuOptions.Name = "mnuOptions";
            // Options uses the preferences text resource.
            MnuOptions.Text = Properties.UIResources.mnuPreferences;
            MnuOptions.Command = new Command() { Target = this, Handler = this.mnuOptions_Click };

            MnuPasswordStateMyAccountSettings.SvgName = SvgNames.Passwordstate;
            MnuPasswordStateMyAccountSettings.Name = "mnuPasswordStateMyAccountSettings";
            MnuPasswordStateMyAccountSettings.Text = Properties.UIResources.mnuPasswordstate;
            // The handler checks the enterprise registration, then runs the account settings sheet
            // in a using block.
            MnuPasswordStateMyAccountSettings.Command = new Command() { Target = this, Handler = this.mnuPasswordStateMyAccountSettings_Click };

            MnuPMProUserSettingsManager.SvgName = SvgNames.PMPro;
            MnuPMProUserSettingsManager.Name = "mnuPMProUserSettingsManager";
            MnuPMProUserSettingsManager.Text = Properties.UIResources.mnuPMProUserSettingsManager;
            MnuPMProUserSettingsManager.Command = new Command() { Target = this, Handler = this.mnuPMProUserSettingsManager_Click };

            MnuTeamPassSettingsManager.SvgName = SvgNames.Teampass;
            MnuTeamPassSettingsManager.Name = "mnuTeamPassSettingsManager";
            MnuTeamPassSettingsManager.Text = Properties.UIResources.mnuTeamPass;
            MnuTeamPassSettingsManager.Command = new Command() { Target = this, Handler = this.mnuTeamPassSettingsManager_Click };

            MnuPleasantPasswordServerAccount.SvgName = SvgNames.PleasantPasswordServer;
            MnuPleasantPasswordServerAccount.Name = "mnuPleasantPasswordServerAccount";
            MnuPleasantPasswordServerAccount.Text = Properties.UIResources.mnuPleasantPasswordServer;
            MnuPleasantPasswordServerAccount.Command = new Command() { Target = this, Handler = this.mnuPleasantPasswordServerAccount_Click };

            MnuRSASecurIDMyAccountSettings.SvgName = SvgNames.RSASecurID;
            MnuRSASecurIDMyAccountSettings.Name = "mnuRSASecurIDMyAccountSettings";
            MnuRSASecurIDMyAccountSettings.Text = Properties.UIResources.mnuRSASecurID;
            // The handler opens these settings through Kernel.UIService without an enterprise
            // check.
            MnuRSASecurIDMyAccountSettings.Command = new Command() { Target = this, Handler = this.mnuShowRSASecurIDMyAccountSettings_Click };

            MnuGoogleDriveAccount.SvgName = SvgNames.GoogleDrive;
            MnuGoogleDriveAccount.Name = "mnuGoogleDriveAccount";
            MnuGoogleDriveAccount.Text = Properties.UIResources.mnuGoogleDrive;
            // The handler checks the enterprise registration before opening the sheet.
            MnuGoogleDriveAccount.Command = new Command() { Target = this, Handler = mnuGoogleDriveAccount_Click };

            MnuOnePasswordAccountSettings.SvgName = SvgNames.OnePassword;
            MnuOnePasswordAccountSettings.Name = "mnuOnePasswordAccount";
            MnuOnePasswordAccountSettings.Text = Properties.UIResources.mnuOnePassword;
            MnuOnePasswordAccountSettings.Command = new Command() { Target = this, Handler = this.mnuOnePasswordAccount_Click };

            MnuCyberArkAccount.SvgName = SvgNames.CyberArk;
            MnuCyberArkAccount.Name = "mnuCyberArkAccount";
            MnuCyberArkAccount.Text = Properties.UIResources.mnuCyberArk;
            MnuCyberArkAccount.Command = new Command() { Target = this, Handler = mnuCyberArkAccount_Click };

            MnuBitWardenAccount.SvgName = SvgNames.Bitwarden;
            MnuBitWardenAccount.Name = "mnuBitWardenAccount";
            MnuBitWardenAccount.Text = Properties.UIResources.mnuBitwarden;
            MnuBitWardenAccount.Command = new Command() { Target = this, Handler = mnuBitWardenAccount_Click };

            MnuDashlaneMyAccountSettings.SvgName = SvgNames.Dashlane;
            MnuDashlaneMyAccountSettings.Name = "mnuDashlaneMyAccountSettings";
            MnuDashlaneMyAccountSettings.Text = Properties.UIResources.mnuDashlane;
            // The handler opens these settings through Kernel.UIService with no enterprise check.
            MnuDashlaneMyAccountSettings.Command = new Command() { Target = this, Handler = this.mnuShowDashlaneMyAccountSettings_Click };

            MnuCyberArkPSMServerAccount.SvgName = SvgNames.CyberArkPSM;
            MnuCyberArkPSMServerAccount.Name = "mnuCyberArkPSMServerAccount";
            MnuCyberArkPSMServerAccount.Text = Properties.UIResources.mnuCyberArkPSMServer;
            // The handler also checks the account settings policy and shows the controller as a
            // modal dialog rather than a sheet.
            MnuCyberArkPSMServerAccount.Command = new Command() { Target = this, Handler = mnuCyberArkPSMServerAccount_Click };

            MnuDPSCredentialsAccount.SvgName = SvgNames.DPS;
            MnuDPSCredentialsAccount.Name = "mnuDPSCredentialsAccount";
            MnuDPSCredentialsAccount.Text = Properties.UIResources.mnuDaldevelPasswordServer;
            // The handler builds a username and password sheet from the stored user settings and
            // saves any change only on OK.
            MnuDPSCredentialsAccount.Command = new Command() { Target = this, Handler = mnuDPSCredentialsAccount_Click };

            MnuCyberArkAimAccount.SvgName = SvgNames.CyberArkAim;
            MnuCyberArkAimAccount.Name = "mnuCyberArkAimAccount";
            MnuCyberArkAimAccount.Text = Properties.UIResources.mnuCyberArkAim;
            MnuCyberArkAimAccount.Command = new Command() { Target = this, Handler = mnuCyberArkAimAccount_Click };

            MnuAzureKeyVaultMyAccountSettings.SvgName = SvgNames.AzureKeyVault;
            MnuAzureKeyVaultMyAccountSettings.Name = "mnuAzureKeyVault";
            MnuAzureKeyVaultMyAccountSettings.Text = Properties.UIResources.mnuAzureKeyVault;
            // The handler opens these settings through Kernel.UIService without an enterprise
            // check.
            MnuAzureKeyVaultMyAccountSettings.Command = new Command() { Target = this, Handler = mnuAzureKeyVaultMyAccountSettings_Click };

            MnuHubCredentialsMyAccountSettings.SvgName = SvgNames.Hub;
            MnuHubCredentialsMyAccountSettings.Name = "mnuDaldevelHub";
            MnuHubCredentialsMyAccountSettings.Text = Properties.UIResources.mnuDaldevelHub;
            // The handler checks the enterprise registration, then opens these settings through
            // Kernel.UIService.
            MnuHubCredentialsMyAccountSettings.Command = new Command() { Target = this, Handler = mnuHubCredentialsMyAccountSettings_Click };

            MnuKeeperMyAccountSettings.SvgName = SvgNames.Keeper;
            MnuKeeperMyAccountSettings.Name = "mnuKeeper";
            MnuKeeperMyAccountSettings.Text = Properties.UIResources.mnuKeeper;
            // Uses the same username and password sheet as the DPS item, fed from different user
            // settings fields.
            MnuKeeperMyAccountSettings.Command = new Command() { Target = this, Handler = mnuKeeperMyAccountSettings_Click };

            MnuSecretServerAccount.SvgName = SvgNames.SecretServer;
            MnuSecretServerAccount.Name = "mnuSecretServer";
            MnuSecretServerAccount.Text = Properties.UIResources.mnuSecretServer;
            // The handler opens this sheet with no enterprise check.
            MnuSecretServerAccount.Command = new Command() { Target = this, Handler = this.mnuSecretServerAccount_Click };

            MnuAuthAnvilPasswordServerAccount.SvgName = SvgNames.AuthAnvil;
            MnuAuthAnvilPasswordServerAccount.Name = "mnuAuthAnvilPasswordServer";
            MnuAuthAnvilPasswordServerAccount.Text = Properties.UIResources.mnuAuthAnvilPasswordServer;
            // Shown only on a computer flagged for development, as set in
            // SetApplicationControlStates.
            MnuAuthAnvilPasswordServerAccount.Command = new Command() { Target = this, Handler = this.mnuAuthAnvilPasswordServerAccount_Click };

            // mnuDefautlSettings
            MnuDefaultSettings.Name = "mnuDefautlSettings";
            // The Default Settings label comes from a group box resource, not a menu resource.
            MnuDefaultSettings.Text = Properties.UIResources.gbDefaultSettings;
            // Templates come first, followed by a separator that splits them from the per-type
            // default templates.
            MnuDefaultSettings.DropDownItems.AddRange(new IToolStripMenuItem[] { MnuTemplates,
                                                                                       sepDefaultTemplates,
                                                                                       MnuDefaultSessionTypeTemplates,
                                                                                       MnuDefaultCredentialTypeTemplates,
                                                                                       MnuDefaultGroupTypeTemplates
													});

            MnuTemplates.SvgName = SvgNames.Template;
            MnuTemplates.Name = "mnuTemplates";
            MnuTemplates.Text = Properties.UIResources.mnuTemplates;
            // Templates open through ActionManager.EditTemplates.
            MnuTemplates.Command = new Command() { Target = this, Handler = mnuTemplates_Click };

            MnuDefaultSessionTypeTemplates.SvgName = SvgNames.Session;
            MnuDefaultSessionTypeTemplates.Name = "mnuDefaultSessionTypeTemplates";
            MnuDefaultSessionTypeTemplates.Text = Properties.UIResources.mnuDefaultSessionTypeTemplates;
            // TextRibbon is a second label, here the session connection type name, kept apart from
            // the menu Text.
            MnuDefaultSessionTypeTemplates.TextRibbon = Properties.BusinessResources.ConnectionType_Session;
            MnuDefaultSessionTypeTemplates.Command = new Command() { Target = this, Handler = this.mnuDefaultSessionTypeTemplates_Click };

            MnuDefaultCredentialTypeTemplates.SvgName = SvgNames.Credentials;
            MnuDefaultCredentialTypeTemplates.Name = "mnuDefaultCredentialTypeTemplates";
            MnuDefaultCredentialTypeTemplates.Text = Properties.UIResources.mnuDefaultCredentialTypeTemplates;
            MnuDefaultCredentialTypeTemplates.TextRibbon = Properties.BusinessResources.ConnectionType_Credential;
            MnuDefaultCredentialTypeTemplates.Command = new Command() { Target = this, Handler = this.mnuDefaultCredentialTypeTemplates_Click };

            MnuDefaultGroupTypeTemplates.SvgName = SvgNames.Group;
            MnuDefaultGroupTypeTemplates.Name = "mnuDefaultGroupTypeTemplates";
            MnuDefaultGroupTypeTemplates.Text = Properties.UIResources.mnuDefaultGroupTypeTemplates;
            MnuDefaultGroupTypeTemplates.TextRibbon = Properties.BusinessResources.ConnectionType_Group;
            MnuDefaultGroupTypeTemplates.Command = new Command() { Target = this, Handler = mnuDefaultGroupTypeTemplates_Click };

            MnuMyDefaultCredentials.SvgName = SvgNames.MyPersonalCredentials;
            MnuMyDefaultCredentials.Name = "mnuMyDefaultCredentials";
            MnuMyDefaultCredentials.Text = Properties.UIResources.mnuDefaultCredentials;
            // The handler edits personal credentials through ActionManager. Policy can keep the
            // item disabled.
            MnuMyDefaultCredentials.Command = new Command() { Target = this, Handler = this.mnuMyDefaultCredentials_Click };

            MnuMyDefaultPrivateKey.SvgName = SvgNames.MyPersonalPrivateKey;
            MnuMyDefaultPrivateKey.Name = "mnuMyDefaultPrivateKey";
            MnuMyDefaultPrivateKey.Text = Properties.UIResources.mnuDefaultPrivateKey;
            MnuMyDefaultPrivateKey.Command = new Command() { Target = this, Handler = this.mnuMyDefaultPrivateKey_Click };

            MnuExit.SvgName = SvgNames.Exit;
            MnuExit.Name = "mnuExit";
            MnuExit.Text = Properties.UIResources.mnuQuit;
            // Quit has CanLock set to false, as do Home Page, Submit Ticket, Forum, the support
            // parent and About.
            MnuExit.CanLock = false;
            MnuExit.Command = new Command() { Target = this, Handler = this.mnuExit_Click };

            MnuUsers.SvgName = SvgNames.User;
            MnuUsers.Name = "mnuUsers";
            MnuUsers.Text = Properties.UIResources.mnuUsers;
            // Users open through ActionManager.EditUsers.
            MnuUsers.Command = new Command() { Target = this, Handler = mnuUsers_Click };

            MnuLicense.SvgName = SvgNames.RegisterVersion;
            MnuLicense.Name = "mnuLicenses";
            MnuLicense.Text = Properties.UIResources.mnuLicenses;
            // Licences open through ActionManager.ManageLicenses.
            MnuLicense.Command = new Command() { Target = this, Handler = this.MnuLicense_Click };

            MnuReports.SvgName = SvgNames.Report;
            MnuReports.Name = "mnuReports";
            MnuReports.Text = Properties.UIResources.mnuReports;
            MnuReports.Command = new Command() { Target = this, Handler = this.mnuReports_Click };

            MnuPackDataSource.SvgName = SvgNames.PackDataSource;
            MnuPackDataSource.Name = "mnuPackDataSource";
            MnuPackDataSource.Text = Properties.UIResources.mnuPackDataSource;
            // The pack handler opens the dialog through Kernel.UIService.
            MnuPackDataSource.Command = new Command() { Target = this, Handler = this.mnuPackDataSource_Click };

            MnuSecurityGroups.SvgName = SvgNames.SecurityGroup;
            MnuSecurityGroups.Name = "mnuSecurityGroups";
            MnuSecurityGroups.Text = Properties.UIResources.mnuSecurityGroups;
            // Security groups open through ActionManager.EditSecurityGroups.
            MnuSecurityGroups.Command = new Command() { Target = this, Handler = this.mnuSecurityGroups_Click };

            MnuRepository.SvgName = SvgNames.Repository;
            MnuRepository.Name = "mnuRepository";
            MnuRepository.Text = Properties.UIResources.mnuRepositories;
            // Repositories open through ActionManager.EditRepositories.
            MnuRepository.Command = new Command() { Target = this, Handler = this.mnuRepository_Click };

            MnuRoles.SvgName = SvgNames.UserGroups;
            MnuRoles.Name = "mnuRoles";
            MnuRoles.Text = Properties.UIResources.mnuUserGroups;
            // Roles open through ActionManager.EditRoles, under the user groups label.
            MnuRoles.Command = new Command() { Target = this, Handler = this.mnuRoles_Click };
        }

        #endregion


        #region Edit Menu


        /// <summary>
        /// Find Quickly is set up here but is not added to any menu in this class.
        /// </summary>
        private void InitEditMenus()
        {
            // Find Quickly combines its key equivalent with both the Command and the Option
            // modifiers.
            MnuFindQuickly.Name = "mnuFindQuickly";
            MnuFindQuickly.KeyEquivalent = "P";
            MnuFindQuickly.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask;
            // Only a template image is set here, with no SVG name.
            MnuFindQuickly.TemplateImage = Properties.Resources.FindQuicklyTemplate.ToDrawingImage();
            MnuFindQuickly.Text = Properties.UIResources.mnuFindQuickly;
            // With a null target, AppKit sends FocusFilter up the responder chain. Whichever main
            // form is key handles it, with no fixed reference to one window.
            MnuFindQuickly.Action = new ObjCRuntime.Selector(nameof(Forms.IMainForm.FocusFilter));
            MnuFindQuickly.Target = null;
        }

        #endregion


        #region Actions Menu


        private void InitActionsMenus()
        {
            // Visibility of Type Clipboard is decided on every pass by SetActionsControlStates.
            MnuTypeClipboard.SvgName = SvgNames.Clipboard;
            MnuTypeClipboard.Name = "mnuTypeClipboard";
            MnuTypeClipboard.Text = Properties.UIResources.mnuTypeClipboard;
            // The handler focuses the current view and types the clipboard after a delay.
            MnuTypeClipboard.Command = new Command() { Target = this, Handler = MnuTypeClipboard_Click };
        }

        #endregion


        #region Tools menu


        /// <summary>
        /// The SSH key generator and TRP player items are configured below but are not added to the
        /// Tools list.
        /// </summary>
        private void InitToolsMenus()
        {
            // Tools order: extensions manager, password generator, password analyzer, inventory.
            MnuTools.DropDownItems.AddRange(new IToolStripMenuItem[] {
                                                                          MnuExtensionsManager,
                                                                          MnuPasswordGenerator,
                                                                          MnuPasswordAnalyzer,
                                                                          MnuMyInventory
            });
            MnuTools.Name = "mnuTools";
            MnuTools.Text = Properties.UIResources.mnuTools;


            MnuPasswordGenerator.Name = "mnuPasswordGenerator";
            MnuPasswordGenerator.SvgName = SvgNames.PasswordGenerator;
            MnuPasswordGenerator.Text = Properties.UIResources.mnuPasswordGenerator;
            // The generator opens through ActionManager with false and no target argument.
            MnuPasswordGenerator.Command = new Command() { Target = this, Handler = mnuPasswordGenerator_Click };

            MnuSSHKeyGenerator.Name = "mnuSSHKeyGenerator";
            MnuSSHKeyGenerator.SvgName = SvgNames.SSHGenerator;
            MnuSSHKeyGenerator.Text = Properties.UIResources.mnuSshKeyGenerator;
            // Opens the SSH key generator through ActionManager.
            MnuSSHKeyGenerator.Command = new Command() { Target = this, Handler = mnuSSHKeyGenerator_Click };

            MnuPasswordAnalyzer.Name = "mnuPasswordAnalyzer";
            MnuPasswordAnalyzer.SvgName = SvgNames.PasswordAnalyser;
            MnuPasswordAnalyzer.Text = Properties.UIResources.mnuPasswordAnalyzer;
            // The analyzer is shown only while it is enabled, as set in SetToolsControlStates.
            MnuPasswordAnalyzer.Command = new Command() { Target = this, Handler = mnuPasswordAnalyzer_Click };

            MnuMyInventory.Name = "mnuMyInventory";
            MnuMyInventory.SvgName = SvgNames.InventoryReport;
            MnuMyInventory.Text = Properties.UIResources.mnuMyInventory;
            // The handler starts an inventory report titled with this menu text.
            MnuMyInventory.Command = new Command() { Target = this, Handler = MnuMyInventory_Click };

            MnuTrpPlayer.Name = "mnuTrpPlayer";
            MnuTrpPlayer.SvgName = SvgNames.TerminalPlaybackTRP;
            MnuTrpPlayer.Text = Properties.UIResources.mnuTerminalPlaybackTRP;
            // Opens the TRP player through ActionManager with a null argument.
            MnuTrpPlayer.Command = new Command() { Target = this, Handler = MnuTrpPlayer_Click };
        }


        #endregion


        #region View menu


        /// <summary>
        /// Builds the View menu. The navigation, dashboard and notification items are configured
        /// here but are not placed in MnuView.
        /// </summary>
        private void InitViewMenus()
        {
            // View order: the five view mode items, credentials, play list and quick connect, a
            // separator, then logs, to-do, searches, downloads and the two filter items.
            MnuView.DropDownItems.AddRange(new IToolStripMenuItem[] {
                                                                                    MnuAllConnection,
                                                                                    MnuPersonalConnection,
                                                                                    MnuOpenedConnection,
                                                                                    MnuSELROVIAConnection,
                                                                                    MnuFavoriteConnection,
                                                                                    MnuViewCredentials,
                                                                                    MnuViewPlayList,
                                                                                    MnuQuickConnect,                                                                                   
                                                                                    toolStripSeparator1,
                                                                                    MnuViewConnectionLogLocal,
                                                                                    MnuViewConnectionLogGlobal,
                                                                                    MnuViewTodoGlobal,
                                                                                    MnuAdvancedSearch,
                                                                                    MnuMultiVaultAdvancedSearch,
                                                                                    MnuDownloads,
                                                                                    MnuFilterFocus,
                                                                                    MnuFilterSearch
            });
            MnuView.Name = "mnuView";
            MnuView.Text = Properties.UIResources.mnuView;

            MnuAllConnection.SvgName = SvgNames.Vault;
            MnuAllConnection.Name = "mnuAllConnection";
            MnuAllConnection.Text = Properties.UIResources.mnuAllConnection;
            // Selects Global view mode, the mode that checks this item.
            MnuAllConnection.Command = new Command() { Target = this, Handler = this.mnuAllConnection_Click };

            MnuPersonalConnection.SvgName = SvgNames.PersonalConnection;
            MnuPersonalConnection.Name = "mnuPersonalConnection";
            MnuPersonalConnection.Text = Properties.UIResources.mnuPrivateVault;
            // Selects Private view mode, the mode that checks this item.
            MnuPersonalConnection.Command = new Command() { Target = this, Handler = mnuPersonalConnection_Click };

            MnuAdvancedSearch.SvgName = SvgNames.AdvancedSearch;
            // The Name is spelled "mnuAdvancedSeach", without the r. Anything that finds items by
            // Name must use this exact string, as for the multi-vault item below.
            MnuAdvancedSearch.Name = "mnuAdvancedSeach";
            MnuAdvancedSearch.Command = new Command() { Target = this, Handler = mnuAdvancedSearch_Click };
            MnuAdvancedSearch.Text = Properties.UIResources.mnuAdvancedSearch;

            MnuMultiVaultAdvancedSearch.SvgName = SvgNames.MultiVaultAdvancedSearch;
            MnuMultiVaultAdvancedSearch.Name = "mnuMultiVaultAdvancedSeach";
            MnuMultiVaultAdvancedSearch.Text = Properties.UIResources.mnuMultiVaultAdvancedSearch;
            MnuMultiVaultAdvancedSearch.Command = new Command() { Target = this, Handler = mnuMultiVaultAdvancedSearch_Click };

            MnuDownloads.SvgName = SvgNames.Download;
            MnuDownloads.Name = "mnuDownloads";
            MnuDownloads.Text = Properties.UIResources.mnuDownloads;
            // The handler shows the shared download manager's window.
            MnuDownloads.Command = new Command() { Target = this, Handler = this.mnuDownloads_Click };

            MnuOpenedConnection.SvgName = SvgNames.Run;
            MnuOpenedConnection.Name = "mnuOpenedConnection";
            MnuOpenedConnection.Text = Properties.UIResources.mnuOpenedConnection;
            // Selects Opened view mode, keeping whatever opened-sessions source was set last.
            MnuOpenedConnection.Command = new Command() { Target = this, Handler = this.mnuOpenedConnection_Click };

            MnuOpenedConnectionLocal.SvgName = SvgNames.Session;
            MnuOpenedConnectionLocal.Name = "mnuOpenedConnectionLocal";
            MnuOpenedConnectionLocal.Text = Properties.UIResources.mnuOpenedConnectionLocal;
            // The handler sets the opened-sessions source to Local before switching view mode.
            MnuOpenedConnectionLocal.Command = new Command() { Target = this, Handler = this.mnuOpenedConnectionLocal_Click };

            MnuOpenedConnectionGlobal.SvgName = SvgNames.DataSource;
            MnuOpenedConnectionGlobal.Name = "mnuOpenedConnectionGlobal";
            MnuOpenedConnectionGlobal.Text = Properties.UIResources.mnuOpenedConnectionGlobal;
            // The handler sets the opened-sessions source to Global before switching view mode.
            MnuOpenedConnectionGlobal.Command = new Command() { Target = this, Handler = this.mnuOpenedConnectionGlobal_Click };

            MnuSELROVIAConnection.SvgName = SvgNames.SELROVIA;
            MnuSELROVIAConnection.Name = "mnuSELROVIAConnection";
            MnuSELROVIAConnection.Text = Properties.UIResources.mnuSELROVIAConnection;
            MnuSELROVIAConnection.Command = new Command() { Target = this, Handler = this.mnuSELROVIAConnection_Click };

            MnuFavoriteConnection.SvgName = SvgNames.Favorites;
            MnuFavoriteConnection.Name = "mnuFavoriteConnection";
            MnuFavoriteConnection.Command = new Command() { Target = this, Handler = this.mnuFavoriteConnection_Click };
            MnuFavoriteConnection.Text = Properties.UIResources.mnuFavorites;

            MnuViewConnectionLogLocal.SvgName = SvgNames.LocalLog;
            // The log items' Names use History, not ConnectionLog as in the field names.
            MnuViewConnectionLogLocal.Name = "mnuViewHistoryLocal";
            MnuViewConnectionLogLocal.Command = new Command() { Target = this, Handler = this.mnuViewConnectionLogLocal_Click };
            MnuViewConnectionLogLocal.Text = Properties.UIResources.mnuViewConnectionLogLocal;

            MnuViewConnectionLogGlobal.SvgName = SvgNames.SharedLog;
            MnuViewConnectionLogGlobal.Name = "mnuViewHistoryGlobal";
            MnuViewConnectionLogGlobal.Command = new Command() { Target = this, Handler = this.mnuViewConnectionLogGlobal_Click };
            MnuViewConnectionLogGlobal.Text = Properties.UIResources.mnuViewConnectionLogGlobal;

            MnuViewCredentials.SvgName = SvgNames.Credentials;
            MnuViewCredentials.Name = "mnuViewCredentials";
            MnuViewCredentials.Text = Properties.UIResources.mnuViewCredentials;
            // The handler opens the credential browser through ActionManager with a null argument.
            MnuViewCredentials.Command = new Command() { Target = this, Handler = mnuViewCredentials_Click };

            MnuViewTodoGlobal.SvgName = SvgNames.Todo;
            MnuViewTodoGlobal.Name = "mnuViewTodoGlobal";
            MnuViewTodoGlobal.Command = new Command() { Target = this, Handler = this.mnuViewTodoGlobal_Click };
            MnuViewTodoGlobal.Text = Properties.UIResources.mnuViewTodoGlobal;

            MnuViewPlayList.SvgName = SvgNames.PlayList;
            MnuViewPlayList.Name = "mnuViewPlayList";
            MnuViewPlayList.Command = new Command() { Target = this, Handler = this.mnuViewPlayList_Click };
            // The play list item appears only in the main application.
            MnuViewPlayList.Text = Properties.UIResources.mnuPlayList;

            MnuFilterFocus.SvgName = SvgNames.Search;
            MnuFilterFocus.Name = "mnuFilterFocus";
            MnuFilterFocus.Text = Properties.UIResources.mnuFilter;
            // Same text as Filter Search, but with a handler that tries to focus the filter first.
            MnuFilterFocus.Command = new Command() { Target = this, Handler = mnuFilterFocus_Click };

            MnuFilterSearch.SvgName = SvgNames.Search;
            MnuFilterSearch.Name = "mnuFilterSearch";
            MnuFilterSearch.Text = Properties.UIResources.mnuFilter;
            // Always opens the filter prompt.
            MnuFilterSearch.Command = new Command() { Target = this, Handler = mnuFilterSearch_Click };

            MnuQuickConnect.SvgName = SvgNames.QuickConnect;
            MnuQuickConnect.TemplateImage = Properties.Resources.QuickConnectTemplate.ToDrawingImage();
            MnuQuickConnect.Name = "quickConnectToolStripMenuItem";
            MnuQuickConnect.Text = Properties.UIResources.mnuTrayiconQuickConnect;
            // The handler opens Quick Connect through ActionManager. It is disabled only while the
            // "none" repository is current.
            MnuQuickConnect.Command = new Command() { Target = this, Handler = mnuQuickConnect_Click };

            MnuShowNotifications.SvgName = SvgNames.Notification;
            MnuShowNotifications.Name = "mnuShowNotifications";
            MnuShowNotifications.TemplateImage = Properties.Resources.NotificationTemplate.ToDrawingImage();
            MnuShowNotifications.Text = Properties.UIResources.lblNotifications;
            // The handler asks the main window controller, when there is one, to show the
            // notifications window.
            MnuShowNotifications.Command = new Command() { Target = this, Handler = mnuShowNotifications_Click };

            MnuToggleNavigation.SvgName = SvgNames.Navigation;
            MnuToggleNavigation.Name = "mnuShowHideNavigation";
            // With no modifier mask set, this shortcut uses the default Command modifier, so Cmd+\
            // toggles the navigation pane.
            MnuToggleNavigation.KeyEquivalent = "\\";
            MnuToggleNavigation.TemplateImage = Properties.Resources.NavigationTemplate.ToDrawingImage();
            // The navigation label is always the hide text. The toggle handler does not update it.
            MnuToggleNavigation.Text = Properties.UIResources.mnuHideNavigation;
            MnuToggleNavigation.TextRibbon = Properties.UIResources.butNavigation;
            // The handler forwards to the active window's ToggleNavigation.
            MnuToggleNavigation.Command = new Command() { Handler = MnuToggleNavigationClick, Target = this };

            MnuToggleDashboard.SvgName = SvgNames.Dashboard;
            MnuToggleDashboard.Name = "mnuShowHideDashboard";
            // The dashboard label is picked once, from the option value at construction. The
            // toggle handler does not change it.
            if (OptionManager.Options.ShowDashboardSectionPane)
            {
                MnuToggleDashboard.Text = Properties.UIResources.mnuHideDashboard;
            }
            else
            {
                MnuToggleDashboard.Text = Properties.UIResources.mnuShowDashboard;
            }
            MnuToggleDashboard.TextRibbon = Properties.UIResources.butDashboard;
            // The handler forwards to the active window's ToggleDashboard.
            MnuToggleDashboard.Command = new Command() { Handler = MnuToggleDashboardClick, Target = this };
        }

        #endregion


        #region Window menu


        private void InitWindowMenus()
        {
            // Window order: reset layout, close current, close all.
            MnuWindow.DropDownItems.AddRange(new IToolStripMenuItem[] {MnuResetLayout, MnuCloseCurrent, MnuCloseAll});
            MnuWindow.Name = "mnuWindow";
            MnuWindow.Text = Properties.UIResources.mnuWindow;

            MnuCloseCurrent.SvgName = SvgNames.Close;
            MnuCloseCurrent.Name = "mnuCloseCurrent";
            MnuCloseCurrent.Text = Properties.UIResources.mnuCloseCurrent;
            // The handler closes the active child when it is a connection container and passes
            // null otherwise.
            MnuCloseCurrent.Command = new Command() { Target = this, Handler = this.mnuCloseCurrent_Click };

            MnuCloseAll.SvgName = SvgNames.CloseAll;
            MnuCloseAll.Name = "mnuCloseAll";
            MnuCloseAll.Text = Properties.UIResources.mnuCloseAll;
            // The handler closes every embedded view.
            MnuCloseAll.Command = new Command() { Target = this, Handler = this.mnuCloseAll_Click };

            MnuResetLayout.SvgName = SvgNames.ResetLayout;
            MnuResetLayout.Name = "mnuResetLayout";
            MnuResetLayout.Text = Properties.UIResources.mnuResetLayout;
            // The handler re-initializes the active window and then restores its layout step by
            // step.
            MnuResetLayout.Command = new Command() { Target = this, Handler = mnuResetLayout_Click };
        }

        #endregion

        #region Workspace Menus

        /// <summary>
        /// Builds the Workspaces menu. Create and Manage are fixed items, and saved workspaces are
        /// added after them each time the submenu is about to open.
        /// </summary>
        private void InitWorkspacesMenus()
        {
            // The Workspaces parent gets an icon, while Create and Manage get none.
            MnuWorkspaces.SvgName = SvgNames.Layout;
            MnuWorkspaces.Name = "mnuWorkspaces";
            MnuWorkspaces.Text = Properties.UIResources.mnuWorkspaces;
            
			// Create and Manage are added first and get no Tag in this method, so
			// ClearDynamicWorkspaces, which removes only string-tagged entries, leaves them in
			// place.
			MnuWorkspaces.DropDownItems.AddRange(new IToolStripMenuItem[] { MnuWorkspacesCreate, MnuWorkspacesManage });

			// The saved workspace list is rebuilt from storage when the submenu is about to show,
			// not at construction.
			MnuWorkspaces.SubMenuWillNeedsUpdate += OnRefreshingWorkspaces;

            MnuWorkspacesCreate.Name = "mnuNewWorkspace";
            MnuWorkspacesCreate.Text = Properties.UIResources.mnuNewWorkspace;
			// Create is enabled only while the key window is a splitable form, as set in
			// SetFileConstrolStates.
			MnuWorkspacesCreate.Command = new Command() { Target = this, Handler = MnuWorkspacesCreateClick };

			MnuWorkspacesManage.Name = "mnuWorkspacesManage";
            // Manage uses the label with an ellipsis, since it opens a sheet.
            MnuWorkspacesManage.Text = Properties.UIResources.mnuWorkspacesWithEllipsis;
			MnuWorkspacesManage.Command = new Command() { Target = this, Handler = MnuWorkspacesManageClick };
        }

        #endregion


        #region Help Menu


        private void InitHelpMenus()
        {
            // Help order: online help, home page, application log, session logs, support submenu,
            // register, check version, about.
            MnuHelp.DropDownItems.AddRange(new IToolStripMenuItem[] {
                                                                                MnuHelpOnline,
                                                                                MnuHomePage,
                                                                                MnuViewLog,
                                                                                MnuViewSessionLogs,
                                                                                MnuSupport,
                                                                                MnuRegisterVersion,
                                                                                MnuCheckVersion,                                                                     
                                                                                MnuAbout
            });
            MnuHelp.Name = "mnuHelp";
            MnuHelp.Text = Properties.UIResources.mnuHelp;

            MnuHelpOnline.SvgName = SvgNames.Help;
            MnuHelpOnline.Name = "mnuHelpOnline";
            MnuHelpOnline.Text = Properties.UIResources.mnuHelpOnline;
            // The handler shows help through ActionManager.
            MnuHelpOnline.Command = new Command() { Handler = mnuHelpOnlineOnClick, Target = this };
            //Must be "?" and not "/"
            MnuHelpOnline.KeyEquivalent = "?";

            MnuHomePage.SvgName = SvgNames.Home;
            MnuHomePage.Name = "mnuHomePage";
            // The website label is formatted with the application name from ApplicationManager.
            MnuHomePage.Text = String.Format(Properties.UIResources.mnuVisitWebsite, ApplicationManager.ApplicationName);
            MnuHomePage.TextRibbon = Properties.UIResources.mnuHomePage;
            MnuHomePage.CanLock = false;
            MnuHomePage.Command = new Command() { Target = this, Handler = mnuHomePage_Click };

            MnuEmailSupport.SvgName = SvgNames.Mail;
            MnuEmailSupport.Name = "mnuEmailSupport";
            MnuEmailSupport.Text = Properties.UIResources.mnuSubmitTicket;
            MnuEmailSupport.Command = new Command() { Target = this, Handler = mnuEmailSupport_Click };
            MnuEmailSupport.CanLock = false;
            // Submit Ticket is enabled here at construction, and again on every help state pass.
            MnuEmailSupport.Enabled = true;

            MnuForum.SvgName = SvgNames.Forum;
            MnuForum.Name = "mnuForum";
            MnuForum.Text = Properties.UIResources.mnuForum;
            MnuForum.CanLock = false;
            MnuForum.Command = new Command() { Target = this, Handler = mnuForum_Click };

            // The change history item uses the release notes Name and text.
            MnuChangeHistory.SvgName = SvgNames.ChangeHistory;
            MnuChangeHistory.Name = "mnuReleaseNotes";
            MnuChangeHistory.Text = Properties.UIResources.gbReleaseNotes;
            MnuChangeHistory.Command = new Command() { Target = this, Handler = mnuChangeHistory_Click };

            MnuDiagnostic.SvgName = SvgNames.Diagnostic;
            MnuDiagnostic.Name = "mnuDiagnostic";
            MnuDiagnostic.Text = Properties.UIResources.mnuDiagnostic;
            // The handler shows the diagnostic view through GlobalManager.
            MnuDiagnostic.Command = new Command() { Target = this, Handler = mnuDiagnostic_Click };

            MnuProfiler.SvgName = SvgNames.Profiler;
            MnuProfiler.Name = "mnuProfiler";
            MnuProfiler.Text = Properties.UIResources.mnuProfiler;
            // The handler opens the profiler viewer through ProfileManager.
            MnuProfiler.Command = new Command() { Target = this, Handler = this.mnuProfiler_Click };

            MnuPassPortalAccount.SvgName = SvgNames.PassPortal;
            MnuPassPortalAccount.Name = "mnuPassPortalAccount";
            MnuPassPortalAccount.Text = Properties.UIResources.mnuPassPortalAccount;
            // This account item is configured here, though it sits in the account info submenu
            // built by InitFileMenus.
            MnuPassPortalAccount.Command = new Command() { Target = this, Handler = this.mnuPassPortalAccount_Click };

            MnuSupport.Name = "mnuSupport";
            MnuSupport.Text = Properties.UIResources.mnuSupport;
            MnuSupport.CanLock = false;
            // The support submenu holds the ticket, forum, change history, diagnostic and profiler
            // items.
            MnuSupport.DropDownItems.AddRange(new IToolStripMenuItem[] {
                                                                              MnuEmailSupport,
                                                                              MnuForum,
                                                                              MnuChangeHistory,
                                                                              MnuDiagnostic,
                                                                              MnuProfiler
            });

            // Extensions Manager is configured here, though it belongs to the Tools list.
            MnuExtensionsManager.SvgName = SvgNames.ExtensionManager;
            MnuExtensionsManager.Name = "extensionsManagerToolStripMenuItem";
            MnuExtensionsManager.Text = Properties.UIResources.mnuExtensionsManager;
            MnuExtensionsManager.Command = new Command() { Target = this, Handler = this.mnuExtensionsManager_Click };

            MnuViewLog.SvgName = SvgNames.ViewApplicationLog;
            MnuViewLog.Name = "mnuViewLog";
            MnuViewLog.Text = Properties.UIResources.mnuViewLog;
            MnuViewLog.Command = new Command() { Target = this, Handler = this.mnuViewLog_Click };

            MnuViewSessionLogs.SvgName = SvgNames.SessionInfo;
            MnuViewSessionLogs.Name = "mnuViewSessionLog";
            MnuViewSessionLogs.Text = Properties.UIResources.mnuViewSessionLogs;
            // The handler opens the session logs window through SessionLogsManager.
            MnuViewSessionLogs.Command = new Command() { Target = this, Handler = this.mnuViewSessionLogs_Click };

            MnuRegisterVersion.SvgName = SvgNames.RegisterVersion;
            MnuRegisterVersion.Name = "registerVersionToolStripMenuItem";
            MnuRegisterVersion.Text = Properties.UIResources.mnuRegisterVersion;
            // The handler registers through ActionManager. The item is always enabled.
            MnuRegisterVersion.Command = new Command() { Target = this, Handler = this.mnuRegisterVersion_Click };

            MnuCheckVersion.SvgName = SvgNames.CheckVersion;
            MnuCheckVersion.Name = "mnuCheckVersion";
            MnuCheckVersion.Text = Properties.UIResources.mnuCheckVersion;
            // The handler checks for updates through Kernel.UIService.
            MnuCheckVersion.Command = new Command() { Target = this, Handler = mnuCheckVersion_Click };

            MnuAbout.SvgName = SvgNames.Information;
            MnuAbout.Name = "mnuAbout";
            MnuAbout.Text = Properties.UIResources.mnuAbout;
            MnuAbout.CanLock = false;
            // The handler shows About through ActionManager.
            MnuAbout.Command = new Command() { Target = this, Handler = this.mnuAbout_Click };
        }

        #endregion


        #region RDMO


        

        /// <summary>
        /// Account detail rows and the automatic sign-in toggle. The Enrich methods add them to the
        /// RDMO submenus, and SetAdditionalFileConstrolStates fills and shows them.
        /// </summary>
        public readonly ToolStripMenuItem MnuRDMOAccountEmail = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOAccountName = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOAutomaticSignIn = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupAccountEmail = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuRDMOBackupAccountName = new ToolStripMenuItem();

        /// <summary>
        /// sepRDMOEnriched sits under the account rows and sepRDMOEnriched2 above the automatic
        /// sign-in toggle. sepRDMOBackupEnriched sits under the backup account rows, and all three
        /// follow login state.
        /// </summary>
        private readonly ToolStripSeparator sepRDMOEnriched = new ToolStripSeparator();
        private readonly ToolStripSeparator sepRDMOEnriched2 = new ToolStripSeparator();
        private readonly ToolStripSeparator sepRDMOBackupEnriched = new ToolStripSeparator();


        /// <summary>
        /// Builds the cloud backup submenu. EnrichRDMOBackupMenu must run last, because it puts the
        /// account rows in front of the items added here.
        /// </summary>
        private void InitRDMOBackupMenus()
        {
            MnuRDMOBackup.Name = "mnuRDMOBackup";
            MnuRDMOBackup.Text = Properties.UIResources.mnuRDMOBackup;
            MnuRDMOBackup.SvgName = SvgNames.Backup;
            // Backup order before enrichment: login, logout, subscription, separator, then
            // execute, history and restore.
            MnuRDMOBackup.DropDownItems.AddRange(new ToolStripMenuItem[] { MnuRDMOBackupLogin,
                                                                               MnuRDMOBackupLogout,
                                                                               MnuRDMOBackupViewSubscription,
                                                                               SepRDMOBackup,
                                                                               MnuRDMOBackupExecute,
                                                                               MnuRDMOBackupViewHistory,
                                                                               MnuRDMOBackupRestore
            });

            MnuRDMOBackupLogin.SvgName = SvgNames.Login;
            MnuRDMOBackupLogin.Name = "MnuRDMOBackupLogin";
            MnuRDMOBackupLogin.Text = Properties.UIResources.mnuRDMOLogin;
            // Backup login uses the same handler as the main RDMO login item.
            MnuRDMOBackupLogin.Command = new Command() { Target = this, Handler = MnuRdmoLoginOnClick };

            MnuRDMOBackupLogout.SvgName = SvgNames.LogOff;
            MnuRDMOBackupLogout.Name = "MnuRDMOBackupLogout";
            MnuRDMOBackupLogout.Text = Properties.UIResources.mnuRDMOLogout;
            // Backup logout uses MnuRdmoLogoutOnClick, while the main logout item uses
            // MnuRDMOLogoutOnClick. Both call ActionManager.RDMOLogout.
            MnuRDMOBackupLogout.Command = new Command() { Target = this, Handler = MnuRdmoLogoutOnClick };

            MnuRDMOBackupViewSubscription.SvgName = SvgNames.RDMOBackupInfo;
            MnuRDMOBackupViewSubscription.Name = "mnuRDMOBackupViewSubscription";
            MnuRDMOBackupViewSubscription.Text = Properties.UIResources.mnuRDMOBackupViewSubscription;
            // The subscription is viewed through ActionManager. The item is enabled on every File
            // pass.
            MnuRDMOBackupViewSubscription.Command = new Command() { Target = this, Handler = MnuRDMOBackupViewSubscriptionOnClick };

            MnuRDMOBackupRestore.SvgName = SvgNames.RDMOBackupRestore;
            MnuRDMOBackupRestore.Name = "mnuRDMOBackupRestore";
            MnuRDMOBackupRestore.Text = Properties.UIResources.mnuRDMOBackupRestore;
            MnuRDMOBackupRestore.Command = new Command() { Target = this, Handler = MnuRDMOBackupRestoreOnClick };

            MnuRDMOBackupExecute.SvgName = SvgNames.RDMOBackupExecute;
            MnuRDMOBackupExecute.Name = "mnuRDMOBackupExecute";
            MnuRDMOBackupExecute.Text = Properties.UIResources.mnuRDMOBackupExecute;
            // Execute, history and restore are shown only with a logged-in, configured and
            // unexpired backup.
            MnuRDMOBackupExecute.Command = new Command() { Target = this, Handler = MnuRDMOBackupExecuteOnClick };

            MnuRDMOBackupViewHistory.SvgName = SvgNames.RDMOBackupHistory;
            MnuRDMOBackupViewHistory.Name = "mnuRDMOBackupViewHistory";
            MnuRDMOBackupViewHistory.Text = Properties.UIResources.mnuRDMOBackupViewHistory;
            MnuRDMOBackupViewHistory.Command = new Command() { Target = this, Handler = MnuRdmoBackupViewHistoryOnClick };
            EnrichRDMOBackupMenu();
        }

        /// <summary>
        /// Builds the cloud account submenu. EnrichRDMOMenu must run last, because it wraps the
        /// items added here with the account rows and the automatic sign-in toggle.
        /// </summary>
        private void InitRDMOMenus()
        {
            // Initial order: login, logout, separator, create account, edit account.
            MnuRDMO.DropDownItems.AddRange(new IToolStripMenuItem[] {
                MnuRDMOLogin,
                MnuRDMOLogout,
                sepRDMO,
                MnuRDMOCreateAccount,
                MnuRDMOEditAccount});

            MnuRDMO.SvgName = SvgNames.Cloud;
            MnuRDMO.Name = "mnuRDMO";
            MnuRDMO.Text = Properties.UIResources.mnuRDMO;

            MnuRDMOLogin.SvgName = SvgNames.Login;
            MnuRDMOLogin.Name = "mnuRDMOLogin";
            MnuRDMOLogin.Text = Properties.UIResources.mnuRDMOLogin;
            // Login runs MnuRdmoLoginOnClick, which stores the proxy's email after a successful
            // login.
            MnuRDMOLogin.Command = new Command() { Target = this, Handler = MnuRdmoLoginOnClick };

            MnuRDMOLogout.SvgName = SvgNames.LogOff;
            MnuRDMOLogout.Name = "mnuRDMOLogout";
            MnuRDMOLogout.Text = Properties.UIResources.mnuRDMOLogout;
            MnuRDMOLogout.Command = new Command() { Target = this, Handler = this.MnuRDMOLogoutOnClick };

            MnuRDMOCreateAccount.SvgName = SvgNames.CloudCreateAccount;
            MnuRDMOCreateAccount.Name = "mnuRDMOCreateAccount";
            MnuRDMOCreateAccount.Text = Properties.UIResources.mnuRDMOCreateAccount;
            // Create and edit account go through ActionManager. Only one of the two is visible,
            // depending on login state.
            MnuRDMOCreateAccount.Command = new Command() { Target = this, Handler = this.MnuRDMOCreateAccountOnClick };

            MnuRDMOEditAccount.SvgName = SvgNames.CloudEditAccount;
            MnuRDMOEditAccount.Name = "mnuRDMOEditAccount";
            MnuRDMOEditAccount.Text = Properties.UIResources.mnuRDMOEditAccount;
            MnuRDMOEditAccount.Command = new Command() { Target = this, Handler = this.MnuRDMOEditAccountOnClick };
            EnrichRDMOMenu();
        }

        private void EnrichRDMOBackupMenu()
        {
            // Puts the email, name and a separator in front of the existing backup items. Calling
            // this twice would add the rows a second time.
            MnuRDMOBackup.DropDownItems = new ToolStripMenuItem[] {
                MnuRDMOBackupAccountEmail,
                MnuRDMOBackupAccountName,


                sepRDMOBackupEnriched}.Concat(MnuRDMOBackup.DropDownItems).ToList();

            //email
            MnuRDMOBackupAccountEmail.Name = "mnu1RDMOBackupAccountEmail";
            // The command has no handler. Informative rows only show text and are disabled in
            // SetAdditionalFileConstrolStates.
            MnuRDMOBackupAccountEmail.Command = new Command { Target = this };
            // Only the four account rows get this informative flag in this class.
            MnuRDMOBackupAccountEmail.IsInformative = true;

            //Name
            MnuRDMOBackupAccountName.Name = "mnu1RDMOBackupAccountName";
            // Same setup as the email row: a handler-less command and the informative flag.
            MnuRDMOBackupAccountName.Command = new Command { Target = this };
            MnuRDMOBackupAccountName.IsInformative = true;
        }

        private void EnrichRDMOMenu()
        {
            // Final order: email, name, separator, login/logout/create/edit, separator, automatic
            // sign-in.
            MnuRDMO.DropDownItems = new ToolStripMenuItem[] {
                MnuRDMOAccountEmail,
                MnuRDMOAccountName,

                sepRDMOEnriched}.Concat(MnuRDMO.DropDownItems).Concat(new ToolStripMenuItem[] {
                sepRDMOEnriched2,
                MnuRDMOAutomaticSignIn}).ToList();


            //email
            MnuRDMOAccountEmail.Name = "mnu1RDMOAccountEmail";
            // The main submenu's account rows are set up like the backup ones: a Command without a
            // handler and the informative flag.
            MnuRDMOAccountEmail.Command = new Command { Target = this };
            MnuRDMOAccountEmail.IsInformative = true;

            //Name
            MnuRDMOAccountName.Name = "mnu1RDMOAccountName";
            MnuRDMOAccountName.Command = new Command { Target = this };
            MnuRDMOAccountName.IsInformative = true;



            //Automatic sign in
            MnuRDMOAutomaticSignIn.Name = "mnu1RDMOAutomaticSignIn";
            // No check mark is set here. SetAdditionalFileConstrolStates copies it from the
            // options on every pass.
            MnuRDMOAutomaticSignIn.Text = Properties.UIResources.mnuAutomaticSignIn;
            // The toggle handler flips the check mark and saves the option at once.
            MnuRDMOAutomaticSignIn.Command = new Command() { Target = this, Handler = MnuRDMOAutomaticSignInClick };
        }

        /// <summary>
        /// Flips the check mark and saves it straight away as the automatic sign-in option. The
        /// next state pass reads the check mark back from the options.
        /// </summary>
        private void MnuRDMOAutomaticSignInClick(object sender, EventArgs args)
        {
            // The new value is the opposite of the current check mark, which matches the saved
            // option as long as a File state pass has run since the options last changed.
            MnuRDMOAutomaticSignIn.Checked = !MnuRDMOAutomaticSignIn.Checked;
            OptionManager.Options.RDMOAutomaticSignIn = MnuRDMOAutomaticSignIn.Checked;

            // Options are saved on every toggle, not deferred.
            OptionManager.SaveOptions();
        }

        /// <summary>
        /// Fills in the account detail rows and shows them only while logged in to the cloud
        /// account.
        /// </summary>
        private void SetAdditionalFileConstrolStates()
        {
            // Texts are only written while logged in. After logout the rows keep their old text
            // but are hidden below.
            if (RDMOManager.IsLogged)
            {
                // The account info is fetched only while the email row is still hidden. That is
                // the first pass after login, since later passes find it already visible. Logging
                // out hides it again, so the next login fetches the info afresh.
                if (MnuRDMOAccountEmail.Visible == false)
                {
                    var info = RDMOManager.GetAccountInfo();

                    // Missing account info leaves both rows blank instead of keeping text from an
                    // earlier account.
                    if (info == null)
                    {
                        MnuRDMOAccountEmail.Text = "";
                        MnuRDMOAccountName.Text = "";

                        MnuRDMOBackupAccountEmail.Text = "";
                        MnuRDMOBackupAccountName.Text = "";
                    }
                    else
                    {
                        // The main and backup rows get the same email and name.
                        MnuRDMOAccountEmail.Text = info.Email;
                        // The display name is the first and last name joined by a space, for
                        // example "Ana" and "Lee" give "Ana Lee".
                        MnuRDMOAccountName.Text = info.FirstName + " " + info.LastName;

                        MnuRDMOBackupAccountEmail.Text = info.Email;
                        MnuRDMOBackupAccountName.Text = info.FirstName + " " + info.LastName;
                    }
                }
            }

            // Every row, separator and toggle below follows IsLogged, so logging out hides them
            // all in the same pass.
            sepRDMOEnriched.Visible = RDMOManager.IsLogged;

            MnuRDMOAccountEmail.Visible = RDMOManager.IsLogged;
            // The detail rows are labels only, so they stay disabled while visible.
            MnuRDMOAccountEmail.Enabled = false;

            MnuRDMOAccountName.Visible = RDMOManager.IsLogged;
            MnuRDMOAccountName.Enabled = false;


            sepRDMOEnriched2.Visible = RDMOManager.IsLogged;

            // The toggle is enabled exactly while it is visible.
            MnuRDMOAutomaticSignIn.Visible = RDMOManager.IsLogged;
            MnuRDMOAutomaticSignIn.Enabled = RDMOManager.IsLogged;
            // The check mark is read back from the saved option on every pass, even while the
            // toggle is hidden.
            MnuRDMOAutomaticSignIn.Checked = OptionManager.Options.RDMOAutomaticSignIn;


            // The backup separator and rows follow login state too, so the backup submenu shows
            // account details only while logged in.
            sepRDMOBackupEnriched.Visible = RDMOManager.IsLogged;


            MnuRDMOBackupAccountEmail.Visible = RDMOManager.IsLogged;
            MnuRDMOBackupAccountEmail.Enabled = false;

            MnuRDMOBackupAccountName.Visible = RDMOManager.IsLogged;
            MnuRDMOBackupAccountName.Enabled = false;
        }
        #endregion

        /// <summary>
        /// Rebuilds the workspace list only when the event comes from the actual NSMenu. Other
        /// senders are ignored.
        /// </summary>
        private void OnRefreshingWorkspaces(object sender, EventArgs args)
        {
	        if (!(sender is AppKit.NSMenu))
		        return;

			// The bool result of RefreshWorkspaces is discarded. The menu has already been updated
			// either way.
			RefreshWorkspaces();    
        }

        #region Events


        private void mnuAbout_Click(object sender, EventArgs e)
        {
            // About opens through ActionManager and is always enabled.
            ActionManager.ShowAbout();
        }

        private void mnuAdvancedSearch_Click(object sender, EventArgs e)
        {
            // Opens the advanced search for the current vault through ActionManager.
            ActionManager.ShowAdvancedSearch();
        }

        private void mnuAllConnection_Click(object sender, EventArgs e)
        {
            // Writes Global through CurrentViewMode, that is to Kernel.UIService. The View items
            // take their check marks from it the next time SetViewControlStates runs.
            CurrentViewMode = ViewModeType.Global;
        }

        private void mnuAuthAnvilPasswordServerAccount_Click(object sender, EventArgs e)
        {
            // Provider account settings are checked against the enterprise registration first.
            // When that check fails, nothing opens.
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The sheet's result is not used, and the controller is created inline.
            DialogHelper.RunSheetForController(new AuthAnvilPasswordServerMyAccountSettingsViewController());
        }

        /// <summary>
        /// Unlike most account handlers, this one makes no enterprise check and hands straight to
        /// Kernel.UIService.
        /// </summary>
        private static void mnuAzureKeyVaultMyAccountSettings_Click(object sender, EventArgs e)
        {
            Kernel.UIService.ShowAzureKeyVaultMyAccountSettings();
        }

        private static void mnuBitWardenAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Runs the account settings sheet. Its result is not used.
            DialogHelper.RunSheetForController(new BitWardenMyAccountSettingsViewController());
        }

        void mnuOnePasswordAccount_Click(object sender, EventArgs eventArgs)
        {
            // No enterprise check here. The UI service opens the settings.
            Kernel.UIService.ShowOnePasswordMyAccountSettings();
        }

        void MnuChangeMasterKey_Click(object sender, EventArgs eventArgs)
        {
            // Master key changes go through ActionManager. The item is shown only for data sources
            // that support a master key.
            ActionManager.ChangeMasterKey();
        }

        private static void mnuChangeHistory_Click(object sender, EventArgs e)
        {
            ActionManager.ShowChangeHistory();
        }

        private void mnuChangePassword_Click(object sender, EventArgs e)
        {
            // The dialog opens only when security management exists and password changes are
            // allowed. The flag passed to it is true for Active Directory users.
            if (SecurityManager.HasSecurityManagement() && ConnectionManager.DataSource.Security.IsChangePasswordAllowed)
            {
                // The current user's server type decides the second argument. The security object
                // is read from DataSourceManager, while the check above reads ConnectionManager.
                DialogHelper.RunSheetForController(new ChangePasswordViewController(DataSourceManager.DataSource.Security, DataSourceManager.DataSource.Security.GetUser().UserSecurity.ServerUserType == ServerUserType.AD, null));
            }
        }

        private static void mnuCheckVersion_Click(object sender, EventArgs e)
        {
            // Update checks go through Kernel.UIService and are always available.
            Kernel.UIService.CheckForUpdate();
        }

        private void mnuCloseAll_Click(object sender, EventArgs e)
        {
            // Closes every embedded view through EmbeddedViewManager.
            EmbeddedViewManager.CloseAllEmbeddedView();
        }

        private void mnuCloseCurrent_Click(object sender, EventArgs e)
        {
            // Anything active that is not a connection container is passed as null.
            EmbeddedViewManager.Close(EmbeddedViewManager.ActiveMdiChild as IFormConnectionContainer);
        }

        private static void mnuCyberArkAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            DialogHelper.RunSheetForController(new CyberArkMyAccountSettingsViewController());
        }

        /// <summary>
        /// Same enterprise check as the other account handlers before the sheet opens.
        /// </summary>
        private static void mnuCyberArkAimAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            DialogHelper.RunSheetForController(new CyberArkAimMyAccountSettingsViewController());
        }

        private static void mnuCyberArkPSMServerAccount_Click(object sender, EventArgs e)
        {
            // Besides the enterprise check, policy can block personal account settings.
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            // Created before the try block, so finally can release it.
            var cyberArkPSMServerViewController = new CyberArkPSMServerMyAccountSettingsViewController();

            try
            {
                // Runs as a modal dialog, not a sheet. The controller is released even when the
                // dialog throws.
                cyberArkPSMServerViewController.ShowDialog(null);
            }
            finally
            {
                cyberArkPSMServerViewController.Release();
            }
        }

        private void mnuDatabaseSettings_Click(object sender, EventArgs e)
        {
            ActionManager.EditDataSourceSettings();
        }

        private void mnuDataSourcePermissions_Click(object sender, EventArgs e)
        {
            ActionManager.EditDataSourcePermissions();
        }

        private void mnuDataSources_Click(object sender, EventArgs e)
        {
            // Opens data source management, which is enabled in every state.
            ActionManager.EditDataSource();
        }

        private void mnuDefaultCredentialTypeTemplates_Click(object sender, EventArgs e)
        {
            ActionManager.EditDefaultCredentialTypeTemplates();
        }

        private void mnuDefaultGroupTypeTemplates_Click(object sender, EventArgs e)
        {
            ActionManager.EditDefaultGroupTypeTemplates();
        }

        private void mnuDefaultSessionTypeTemplates_Click(object sender, EventArgs e)
        {
            ActionManager.EditDefaultSessionTypeTemplates();
        }

        private void mnuDiagnostic_Click(object sender, EventArgs e)
        {
            // Shows the diagnostic view through GlobalManager.
            GlobalManager.ShowDiagnostic();
        }

        private void mnuDownloads_Click(object sender, EventArgs e)
        {
            // Uses the shared DownloadManager instance to show its window.
            DownloadManager.SharedManager.ShowDownloadWindow();
        }

        private static void mnuDPSCredentialsAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The sheet starts from the saved DPS password and username. The using block disposes
            // it whatever the outcome.
            using (var dpsViewController = new PasswordUserNameMyAccountSettingsViewController(ImageResources.CredentialDPSLarge, Properties.BusinessResources.CredentialResolverConnectionType_DPS, DataSourceManager.UserSettings.DPSPassword, DataSourceManager.UserSettings.DPSUsername))
            {
                // The DPS credentials are written and saved only when the sheet ends with OK.
                if (DialogHelper.RunSheetForController(dpsViewController) == DialogResult.OK)
                {
                    DataSourceManager.UserSettings.DPSUsername = dpsViewController.Username;
                    DataSourceManager.UserSettings.DPSPassword = dpsViewController.Password;
                    DataSourceManager.SaveUserSettings();
                }
            }
        }

        private void mnuEmailSupport_Click(object sender, EventArgs e)
        {
            // OpenTicket gets the fixed source string "Helper". A false result shows nothing.
            bool result = CloudManager.OpenTicket("Helper");

            if (result)
            {
                // The confirmation goes to the active window, not to a fixed main window.
                ApplicationManager.ActiveWindow.ShowInfoMessage(Properties.MsgResources.YourTicketHasBeenSubmittedThankYou);
            }
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            // Exit passes true to ActionManager.ExitApplication.
            ActionManager.ExitApplication(true);
        }

        private void mnuExtensionsManager_Click(object sender, EventArgs e)
        {
            // The extensions controller is disposed once the sheet returns.
            using (var extensionsManagerViewController = new ExtensionsManagerViewController())
            {
                DialogHelper.RunSheetForController(extensionsManagerViewController);
            }
        }

        private void mnuFavoriteConnection_Click(object sender, EventArgs e)
        {
            // Writes Favorite as the view mode. The Favorites check mark, however, follows
            // FavoriteManager.IsCurrent.
            CurrentViewMode = ViewModeType.Favorite;
        }

        private void mnuFilterFocus_Click(object sender, EventArgs e)
        {
            // A direct cast: when the active window does not implement IMainForm, it throws
            // InvalidCastException.
            var mainForm = (Forms.IMainForm)ApplicationManager.ActiveWindow;

            // When the filter can't take focus and the app is unlocked, a filter prompt is shown
            // instead. While the app is locked, the main form is always asked to focus its filter.
            if (!mainForm.CanFocusFilter() && !Kernel.LockService.IsLocked)
            {
                FilterPromptHelper.ShowFilterPrompt(true);
            }
            else
            {
                mainForm.FocusFilter();
            }
        }

        private void mnuFilterSearch_Click(object sender, EventArgs e)
        {
            // Always opens the filter prompt, without trying to focus the filter first.
            FilterPromptHelper.ShowFilterPrompt(true);
        }

        private void mnuForceRefresh_Click(object sender, EventArgs e)
        {
            // Unlike plain Refresh, this also clears the repository cache.
            ActionManager.RefreshConnections(true, true, true, false, null, RefreshConnectionsMode.ClearRepositoryCache);
        }

        private void mnuForum_Click(object sender, EventArgs e)
        {
            // The forum opens through ActionManager and is always enabled.
            ActionManager.ShowForum();
        }

        private void mnuGoOffline_Click(object sender, EventArgs e)
        {
            // Takes the engine from the current data source, which must not be null. Go Offline is
            // shown only while the connection is ready.
            OfflineManager.GoOffline(ConnectionManager.DataSource.Engine);
        }

        private static void mnuGoogleDriveAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            DialogHelper.RunSheetForController(new GoogleDriveMyAccountSettingsViewController());
        }

        private void mnuGoOnline_Click(object sender, EventArgs e)
        {
            // Going online needs no argument. The item is shown only while offline.
            OfflineManager.GoOnline();
        }

        private void mnuHelpOnlineOnClick(object sender, EventArgs eventArgs)
        {
            // Online help opens through ActionManager. Its shortcut is the ? key.
            ActionManager.ShowHelp();
        }

        private void mnuHomePage_Click(object sender, EventArgs e)
        {
            // The home page opens through ActionManager.
            ActionManager.ShowHome();
        }

        private static void mnuHubCredentialsMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Passes the enterprise check, then opens these settings through Kernel.UIService.
            Kernel.UIService.ShowHubCredentialsMyAccountSettings();
        }

        private static void mnuKeeperMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Same username and password sheet as the DPS handler, fed from and saved to the
            // Keeper fields of the user settings.
            using (var keeperViewController = new PasswordUserNameMyAccountSettingsViewController(ImageResources.CredentialKeeperLarge, Properties.BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, DataSourceManager.UserSettings.KeeperPassword, DataSourceManager.UserSettings.KeeperUsername))
            {
                // The Keeper credentials are written and saved only when the sheet ends with OK.
                if (DialogHelper.RunSheetForController(keeperViewController) == DialogResult.OK)
                {
                    DataSourceManager.UserSettings.KeeperUsername = keeperViewController.Username;
                    DataSourceManager.UserSettings.KeeperPassword = keeperViewController.Password;
                    DataSourceManager.SaveUserSettings();
                }
            }
        }

        private void mnuLockApplication_Click(object sender, EventArgs e)
        {
            // Locks through Kernel.LockService with the argument true.
            Kernel.LockService.Lock(true);
        }

        void MnuManagePassword_Click(object sender, EventArgs eventArgs)
        {
            // The item is visible only when the current data source is the SQLite type this static
            // call belongs to.
            Business.DataSources.SQLiteConnectionDataSource.ManagePassword(ConnectionManager.DataSource);
        }

        private void mnuSELROVIAConnection_Click(object sender, EventArgs e)
        {
            // Writes MostRecentlyUsed as the view mode, the mode that checks the SELROVIA item.
            CurrentViewMode = ViewModeType.MostRecentlyUsed;
        }

        private void mnuMultiVaultAdvancedSearch_Click(object sender, EventArgs e)
        {
            // Opens the multi-vault search, which is shown only when more than one vault can be
            // searched.
            ActionManager.ShowMultiVaultAdvancedSearch();
        }

        /// <summary>
        /// Opens the data source info view as a tab. When the view supports HTML info, refresh,
        /// mail and print buttons are added to its toolbar.
        /// </summary>
        private void mnuMyDataSourceInfo_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource == null)
            {
                return;
            }

            // The factory result is cast with as, so a controller that is not an IEmbeddedView
            // becomes null and falls back to the default view.
            var infoView = ViewControllerFactories.DataSourceInfoView.CreateController(ConnectionManager.DataSource) as IEmbeddedView;

            // If the factory has no view for this data source type, the default info view is used.
            if (infoView == null)
            {
                infoView = new DefaultDataSourceInfoViewController(ConnectionManager.DataSource);
            }

            // Only a DataSourceInfoViewController gets toolbar buttons and the change listener.
            // Any other view type gets neither.
            var dataSourceInfoViewController = infoView as DataSourceInfoViewController;

            // The refresh action does nothing when the view is not a DataSourceInfoViewController.
            void refreshAction(object refreshSender, EventArgs args)
            {
                if (dataSourceInfoViewController == null)
                {
                    return;
                }

                dataSourceInfoViewController.RefreshInformation();
            }

            if (ConnectionManager.DataSource.SupportDataSourceInfoHtml)
            {
                // Button references start as null and are captured by the DataSourceChanged
                // handler, which checks each one before use.
                NSButton refreshButton = null;
                NSButton mailButton = null;
                NSButton printButton = null;

                if (dataSourceInfoViewController?.Toolbar != null)
                {
	                
					// The refresh button runs the local function defined above.
					refreshButton = dataSourceInfoViewController.Toolbar.AddActionButton(refreshAction, NSImage.ImageNamed(SvgNames.Refresh), Properties.UIResources.butRefresh);

					mailButton = dataSourceInfoViewController.Toolbar.AddActionButton((mailSender, args) =>
					{
						// Each click exports ConnectionManager.DataSource as it is at click time,
						// not the data source the view was opened with.
						var content = DataSourceInformationManager.Export(ConnectionManager.DataSource);

						// An empty export sends nothing and shows no message.
						if (string.IsNullOrEmpty(content))
						{
							return;
						}

						// The export string is turned into bytes for the attachment.
						var bytes = StringUtils.ToBytes(content);

						var attachment = new List<RDMOEmailAttachment>
						{
							new RDMOEmailAttachment
							{
								// The export is attached as an HTML file to a support message. The
								// thank-you message is shown only when sending succeeds.
								Name = "DataSourceInformation.html",
								Bytes = bytes
							}
						};

						// Sends the attachment through RDMOManager with the data source info menu
						// text as the first argument.
						if (RDMOManager.SendSupportMessage(Properties.UIResources.mnuMyDataSourceInfo, null, true, attachment))
						{
							ApplicationManager.ActiveWindow.ShowInfoMessage(Properties.MsgResources.YourDataSourceInformationHasBeenSentForAnalysisThankYou);
						}
					}, Properties.Resources.MailTemplate, Properties.UIResources.mnuContactMail);

					printButton = dataSourceInfoViewController.Toolbar.AddActionButton((printSender, args) =>
					{
						var content = DataSourceInformationManager.Export(ConnectionManager.DataSource);

						if (string.IsNullOrEmpty(content))
							return;

						// The export goes to a temporary path with an .html extension, so the
						// browser opens it as a web page.
						string path = Path.GetTempFileName();
						// GetTempFileName creates an empty file under the temporary name.
						// ChangeExtension only returns a new path string, and the HTML is written
						// to that new path.
						path = Path.ChangeExtension(path, ".html");

						// Written as UTF-8, then opened through the web browser service.
						File.WriteAllText(path, content, Encoding.UTF8);

						Kernel.WebBrowserService.OpenBrowser(path);
					}, Properties.Resources.PrinterTemplate, Properties.UIResources.lblPrint);
				}

                if (dataSourceInfoViewController != null)
                {
                    // When the view switches to another data source, its buttons are disabled,
                    // because they always act on the current connection's data source.
                    dataSourceInfoViewController.DataSourceChanged += (changedSender, args) =>
                    {
                        // Compares with == against the connection's current data source at the
                        // moment of the change.
                        bool isCurrent = dataSourceInfoViewController.DataSource == ConnectionManager.DataSource;

                        if (refreshButton != null)
                        {
                            refreshButton.Enabled = isCurrent;
                        }

                        if (mailButton != null)
                        {
                            mailButton.Enabled = isCurrent;
                        }

                        if (printButton != null)
                        {
                            printButton.Enabled = isCurrent;
                        }
                    };
                }
            }
            else if (dataSourceInfoViewController != null)
            {
                // Without HTML info support the toolbar is hidden, since none of its actions
                // apply.
                if (dataSourceInfoViewController.Toolbar != null)
                {
                    dataSourceInfoViewController.Toolbar.Hidden = true;
                }
            }

            // Opens the view as a tab, with the data source's small image as its icon.
            IFormConnectionContainer result = EmbeddedViewManager.Open(null, infoView, false, OpenConnectionMode.Tab, false, ConnectionManager.DataSource.ImageSmall);
        }

        private void mnuMyDefaultCredentials_Click(object sender, EventArgs e)
        {
            // Personal credentials are edited through ActionManager.
            ActionManager.EditMyPersonalCredentials();
        }

        private void mnuMyDefaultPrivateKey_Click(object sender, EventArgs e)
        {
            // The personal private key is edited through ActionManager.
            ActionManager.EditMyPersonalPrivateKey();
        }

        private void MnuMyInventory_Click(object sender, EventArgs e)
        {
            // Starts an inventory report titled with the menu text, passing "*", four empty
            // strings and true as the remaining arguments.
            SessionToolManager.StartInventoryReport(Properties.UIResources.mnuMyInventory, "*", string.Empty, string.Empty, string.Empty, string.Empty, true);
        }

        private void mnuShowDashlaneMyAccountSettings_Click(object sender, EventArgs e)
        {
           // No enterprise check. The UI service opens these settings.
           Kernel.UIService.ShowDashlaneMyAccountSettings();
        }

        private void mnuOpenedConnection_Click(object sender, EventArgs e)
        {
            // Opened view mode keeps whichever opened-sessions source was chosen last.
            CurrentViewMode = ViewModeType.Opened;
        }

        private void mnuOpenedConnectionGlobal_Click(object sender, EventArgs e)
        {
            // The opened-sessions source has to be set before switching the view mode, so the view
            // opens on the chosen source.
            Decorators.DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationOpenedSessionsViewController.OpenedConnectionSource = OpenedConnectionSource.Global;
            CurrentViewMode = ViewModeType.Opened;
        }

        private void mnuOpenedConnectionLocal_Click(object sender, EventArgs e)
        {
            // Same order as the global handler: source first, then view mode.
            Decorators.DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationOpenedSessionsViewController.OpenedConnectionSource = OpenedConnectionSource.Local;
            CurrentViewMode = ViewModeType.Opened;
        }

        private void mnuOptions_Click(object sender, EventArgs e)
        {
            // Options open through ActionManager and are always enabled.
            ActionManager.ShowOptions();
        }

        private void mnuPackDataSource_Click(object sender, EventArgs e)
        {
            // Pack opens through Kernel.UIService. The item is only offered to administrators.
            Kernel.UIService.ShowPackDataSource();
        }

        private void mnuPassPortalAccount_Click(object sender, EventArgs e)
        {
            // Same two-part gate as mnuCyberArkPSMServerAccount_Click: enterprise registration and
            // the account settings policy.
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            // The using block disposes the controller after the sheet returns.
            using (var passwordUserNameMyAccountSettingsViewController = new PassPortalMyAccountSettingsViewController())
            {
                DialogHelper.RunSheetForController(passwordUserNameMyAccountSettingsViewController);
            }
        }

        private void mnuPasswordAnalyzer_Click(object sender, EventArgs e)
        {
            // The analyzer opens through ActionManager.
            ActionManager.ShowPasswordAnalyzer();
        }

        private static void mnuPasswordGenerator_Click(object sender, EventArgs e)
        {
            // The generator opens with false and no target.
            ActionManager.ShowPasswordGenerator(false, null);
        }

        private void mnuPersonalConnection_Click(object sender, EventArgs e)
        {
            // Writes Private as the view mode, the mode that checks the private vault item.
            CurrentViewMode = ViewModeType.Private;
        }

        private void mnuOneDriveMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Created before the try block, so finally can release it.
            var oneDriveMyAccountSettingsViewController = new OneDriveMyAccountSettingsViewController();

            try
            {
                DialogHelper.RunSheetForController(oneDriveMyAccountSettingsViewController);
            }
            finally
            {
                // The controller is released even when the sheet throws.
                oneDriveMyAccountSettingsViewController.Release();
            }
        }

        private void mnuPasswordStateMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The using block disposes the controller once the sheet returns.
            using (var passwordStateSecuritySystemViewController = new PasswordStateMyAccountSettingsViewController())
            {
                DialogHelper.RunSheetForController(passwordStateSecuritySystemViewController);
            }
        }

        private void mnuShowRSASecurIDMyAccountSettings_Click(object sender, EventArgs e)
        {
            // No enterprise check. The UI service opens these settings.
            Kernel.UIService.ShowRSASecurIDMyAccountSettings();
        }

        private void mnuPleasantPasswordServerAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The controller is constructed with null as its only argument.
            using (var pleasantPasswordServerSecuritySystemViewController = new PleasantPasswordServerMyAccountSettingsViewController(null))
            {
                DialogHelper.RunSheetForController(pleasantPasswordServerSecuritySystemViewController);
            }
        }

        private void mnuPMProUserSettingsManager_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Created before the try block, so finally can dispose it.
            var pmproSecuritySystemViewController = new PMProMyAccountSettingsViewController();

            try
            {
                DialogHelper.RunSheetForController(pmproSecuritySystemViewController);
            }
            finally
            {
                // Disposed in finally, whether or not the sheet throws.
                pmproSecuritySystemViewController?.Dispose();
            }
        }

        private void mnuProfiler_Click(object sender, EventArgs e)
        {
            // The profiler viewer opens through ProfileManager.
            ProfileManager.ShowViewer();
        }

        private static void mnuQuickConnect_Click(object sender, EventArgs e)
        {
            // Quick Connect opens through ActionManager.
            ActionManager.ShowQuickConnect();
        }

        private void MnuRDMOBackupExecuteOnClick(object sender, EventArgs e)
        {
            // Runs the backup through ActionManager. The item is shown only with a logged-in,
            // configured and unexpired backup.
            ActionManager.ExecuteBackup();
        }

        private void MnuRDMOBackupRestoreOnClick(object sender, EventArgs e)
        {
            // Opens the restore wizard through ActionManager.
            ActionManager.ShowBackupRestoreWizard();
        }

        private void MnuRdmoBackupViewHistoryOnClick(object sender, EventArgs eventArgs)
        {
            // Shows backup history through ActionManager.
            ActionManager.ShowBackupHistory();
        }

        private void MnuRDMOBackupViewSubscriptionOnClick(object sender, EventArgs e)
        {
            // Shows the backup subscription through ActionManager.
            ActionManager.ViewBackupSubscription();
        }

        private void MnuRDMOCreateAccountOnClick(object sender, EventArgs e)
        {
            // Account creation goes through ActionManager.
            ActionManager.CreateRDMOAccount();
        }

        private void MnuRDMOEditAccountOnClick(object sender, EventArgs e)
        {
            // Account editing goes through ActionManager.
            ActionManager.EditRDMOAccount();
        }

        private void MnuRdmoLoginOnClick(object sender, EventArgs eventArgs)
        {
            try
            {
                // The flag stays set only for the duration of the login and is cleared in finally,
                // whether login succeeds, fails or throws.
                RDMOManager.DisableGoOfflineFromLucidLogin = true;

                // True is passed when no username is saved yet.
                if (!ActionManager.RDMOLogin(string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername)))
                {
                    // FrmMain is used only as a presence check before the warning.
                    var mainWindow = Kernel.UIService.FrmMain;

                    if (mainWindow != null)
                    {
                        // A failed login shows a warning and returns before the username is
                        // stored.
                        Kernel.UIService.ShowWarningMessage(Properties.MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);
                    }

                    return;
                }
            }
            finally
            {
                RDMOManager.DisableGoOfflineFromLucidLogin = false;
            }

            // After a successful login the email is read back from the web proxy.
            var rdmoUsername = RDMOManager.WebProxy.Email;

            // An empty email from the proxy leaves the saved username as it was.
            if (!string.IsNullOrEmpty(rdmoUsername))
            {
                OptionManager.Options.RDMOUserName = rdmoUsername;
            }
        }

        private void MnuRdmoLogoutOnClick(object sender, EventArgs eventArgs)
        {
            // Backup logout handler. It calls the same ActionManager method as the main logout
            // handler below.
            ActionManager.RDMOLogout();
        }

        private void MnuRDMOLogoutOnClick(object sender, EventArgs e)
        {
            // Main RDMO logout handler.
            ActionManager.RDMOLogout();
        }

        private void mnuRefresh_Click(object sender, EventArgs e)
        {
            // Plain refresh: its flags differ from Force Refresh, and no cache-clearing mode is
            // passed.
            ActionManager.RefreshConnections(false, false, true, false);
        }

        private void mnuRegisterVersion_Click(object sender, EventArgs e)
        {
            // Registration goes through ActionManager.
            ActionManager.RegisterVersion();
        }

        private void mnuReports_Click(object sender, EventArgs e)
        {
            // Lets the user pick a report through ReportManager.
            ReportManager.SelectReport();
        }

        private void mnuRepository_Click(object sender, EventArgs e)
        {
            // Repositories are edited through ActionManager.
            ActionManager.EditRepositories();
        }

        private void mnuResetLayout_Click(object sender, EventArgs e)
        {
            // Re-initializes the window first, then restores the data source, navigation and
            // toolbar placement, then redraws.
            ApplicationManager.ActiveWindow.ReinitializeWindow();
            ApplicationManager.ActiveWindow.UpdateDataSourceAndRepositoryLocation();
            ApplicationManager.ActiveWindow.UpdateNavigationTabLocation();
            ApplicationManager.ActiveWindow.SetToolbarItemsVisibility();
            // Redraws the view with true once the layout calls above have run.
            ApplicationManager.ActiveWindow.RefreshView(true);
            (ApplicationManager.ActiveWindow as global::RemoteDesktopManager.MainWindowController).SplitableTabContainerViewController.RefreshDisplay();
        }

        private void mnuRoles_Click(object sender, EventArgs e)
        {
            // Roles are edited through ActionManager.
            ActionManager.EditRoles();
        }

        private void mnuRootSettings_Click(object sender, EventArgs e)
        {
            // Root settings are edited through ActionManager.
            ActionManager.EditRootSettings();
        }

        private void mnuShowNotifications_Click(object sender, EventArgs e)
        {
	        (ApplicationManager.MainForm as global::RemoteDesktopManager.MainWindowController)?.ShowNotificationsWindow();
        }

        private void mnuSecretServerAccount_Click(object sender, EventArgs e)
        {
            // Opens without any enterprise check, creating the controller inline.
            DialogHelper.RunSheetForController(new SecretServerMyAccountSettingsViewController());
        }

        private void mnuSecurityGroups_Click(object sender, EventArgs e)
        {
            // Security groups are edited through ActionManager.
            ActionManager.EditSecurityGroups();
        }

        private void mnuSecurityProvider_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The provider dialog gets the current data source.
            DialogHelper.RunSheetForController(new SecurityProviderViewController(ConnectionManager.DataSource));
        }

        private static void mnuSSHKeyGenerator_Click(object sender, EventArgs e)
        {
            // The SSH key generator opens through ActionManager.
            ActionManager.ShowSShKeyGenerator();
        }

        private void mnuTeamPassSettingsManager_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Runs after the enterprise check, creating the controller inline.
            DialogHelper.RunSheetForController(new TeamPassMyAccountSettingsViewController());
        }

        private void mnuTemplates_Click(object sender, EventArgs e)
        {
            // Templates are edited through ActionManager.
            ActionManager.EditTemplates();
        }

        private void MnuToggleDashboardClick(object sender, EventArgs e)
        {
            ApplicationManager.ActiveWindow.ToggleDashboard();
        }

        private void MnuToggleNavigationClick(object sender, EventArgs e)
        {
            // Navigation is toggled on the active window.
            ApplicationManager.ActiveWindow.ToggleNavigation();
        }

        private void MnuTrpPlayer_Click(object sender, EventArgs e)
        {
            // The TRP player opens with a null argument.
            ActionManager.ShowTrpPlayer(null);
        }

        private void MnuTypeClipboard_Click(object sender, EventArgs e)
        {
            // The current view is focused first, and the clipboard is typed after a 500 ms delay.
            // The continuation can run off the UI thread, so the keystrokes are sent back through
            // ThreadManager.Invoke.
            EmbeddedViewManager.FocusCurrentView();

            Task.Delay(500).ContinueWith(task =>
            {
                ThreadManager.Invoke((System.Action)(() => { SendKeyManager.SendClipboard(); }));
            });
        }

        private void MnuLicense_Click(object sender, EventArgs e)
        {
            // Licences are managed through ActionManager.
            ActionManager.ManageLicenses();
        }

        private void MnuTransferToRepository_Click(object sender, EventArgs e)
        {
            // Passes the active window to the transfer.
            ActionManager.TransferToRepository(ApplicationManager.ActiveWindow);
        }

        private void mnuUsers_Click(object sender, EventArgs e)
        {
            // Users are edited through ActionManager.
            ActionManager.EditUsers();
        }

        private void mnuViewDeleted_Click(object sender, EventArgs e)
        {
            // Deleted sessions are shown through ActionManager.
            ActionManager.ViewDeletedSessions();
        }

        private void mnuViewLog_Click(object sender, EventArgs e)
        {
            // The application log opens through ActionManager and is always enabled.
            ActionManager.ViewApplicationLog();
        }

        private void mnuViewSessionLogs_Click(object sender, EventArgs e)
        {
            // The session logs window opens through SessionLogsManager.
            SessionLogsManager.ShowSessionLogsWindow();
        }

        #endregion


        #region Private Methods


        private void mnuViewConnectionLogGlobal_Click(object sender, EventArgs e)
        {
            // The shared log opens through ActionManager. It is enabled only while online.
            ActionManager.ViewLogGlobal();
        }

        private void mnuViewConnectionLogLocal_Click(object sender, EventArgs e)
        {
            // The local log opens through ActionManager.
            ActionManager.ViewLogLocal();
        }

        private void mnuViewCredentials_Click(object sender, EventArgs e)
        {
            Connection connection = ActionManager.BrowseCredentials(null);
        }

        private void mnuViewPlayList_Click(object sender, EventArgs e)
        {
            // The play list manager opens through ActionManager.
            ActionManager.ShowPlayListManager();
        }

        private void mnuViewTodoGlobal_Click(object sender, EventArgs e)
        {
            // The to-do list opens through ActionManager.
            ActionManager.ViewTodoGlobal();
        }

        private void Workspace_Click(object sender, EventArgs e)
        {
            // Only menu items carry a workspace name in their Tag.
            if (!(sender is IToolStripMenuItem item))
                return;

            // The Tag is read with as string, so a non-string Tag gives a null name for the
            // lookup.
            Business.Workspace workspace = WorkspaceManager.GetWorkspace(item.Tag as string);

            // A workspace deleted since the menu was built is looked up as null and silently
            // ignored.
            if (workspace == null)
                return;

	        // Runs the workspace found for the clicked entry's stored name.
	        WorkspaceManager.ExecuteWorkspace(workspace);
		}

        /// <summary>
        /// Removes every drop-down item whose Tag is a string, which means the dynamic workspace
        /// entries and their "*" separator. Create and Manage stay.
        /// </summary>
        private void ClearDynamicWorkspaces()
        {
            // The tracking list is emptied first, before any menu entry is inspected.
            dynamicWorspaceMenus.Clear();

            //Must clean dynamic menu
            for (int index = MnuWorkspaces.DropDownItems.Count - 1; index >= 0; index--)
            {
                // Walking from the last index down keeps the remaining indexes valid after each
                // RemoveAt.
                var dropDownItem = MnuWorkspaces.DropDownItems[index];

                if (dropDownItem == null)
                {
                    // A null entry stops the whole cleanup, so any tagged items before it are left
                    // in place.
                    return;
                }

                // Any string Tag counts, workspace name or "*" separator alike. For example, with
                // Create, Manage, the separator, Dev and Ops (five items), indexes 4, 3 and 2 are
                // removed and 1 and 0 stay.
                if (dropDownItem.Tag is string)
                {
                    MnuWorkspaces.DropDownItems.RemoveAt(index);
                }
            }
        }


        #endregion
    }
}
