/*
 * Builds and maintains the application's main menus: the constructor creates the File, Edit, RDMO,
 * RDMO backup, actions, View, Tools, Window, Help and Workspaces item trees, giving most items a
 * name, icon, text and a Command that points at a handler in this class. Visibility and enablement
 * are not fixed when the menus are built. InternalSetControlStates runs the per-section
 * Set*ControlStates methods, which recompute them from global managers such as ConnectionManager,
 * OfflineManager, RegistrationManager, SecurityRoleManager and RDMOManager. The Workspaces submenu
 * is rebuilt on demand from WorkspaceManager whenever AppKit asks it to update, and a joined-name
 * stamp skips the rebuild when the list is unchanged. Most click handlers forward to
 * ActionManager, UIService or a sheet view controller, and many first check the edition or a
 * policy.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.MyAccount;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Repositories;
using Daldevel.RemoteDesktopManager.Security;
using Daldevel.RemoteDesktopManager.Security.Roles;
using Daldevel.RemoteDesktopManager.Utils;
using Daldevel.RemoteDesktopManager.ViewControllers;
using Daldevel.RemoteDesktopManager.ViewControllerFactories;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using RemoteDesktopManager;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using IToolStripMenuItem = Client.IToolStripMenuItem;
using ToolStripMenuItem = Client.ToolStripMenuItem;
using ToolStripSeparator = Client.ToolStripSeparator;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Derives from BaseMenuManager and overrides Menus and InternalSetControlStates. All menu
    /// state lives in the readonly item fields, which C# creates through their field initializers
    /// before the constructor body runs, so every Init method can configure items declared anywhere
    /// in the class, including those declared near the end.
    /// </summary>
    public class MainMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Each item object is created once and never replaced; only its properties and drop-down
        /// contents change afterwards. Some fields are declared as the concrete ToolStripMenuItem
        /// and others through IToolStripMenuItem, and the declared type decides which members
        /// callers can use without a cast.
        /// </summary>
        public readonly IToolStripMenuItem MnuAbout = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAdmin = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuAdvancedSearch = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuAllConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBitWardenAccount = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuChangePassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuChangeHistory = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuChangeMasterKey = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCheckVersion = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCloseAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCloseCurrent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuConvertTo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCyberArkAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCyberArkAimAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCyberArkPSMServerAccount = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDashlaneMyAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDatabaseSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataSourcePermissions = new ToolStripMenuItem();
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
        public readonly ToolStripMenuItem MnuFavoriteConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuFile = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuFilterFocus = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuFilterSearch = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuFindQuickly = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuForceRefresh = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuForum = new ToolStripMenuItem();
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
        public readonly IToolStripMenuItem MnuKeePassMyAccountSettings = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLockApplication = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuManagePassword = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuSELROVIAConnection = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuMultiVaultAdvancedSearch = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyAccountInfo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyDataSourceInfo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyDefaultCredentials = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMyDefaultPrivateKey = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuMyInventory = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuOneDriveMyAccountSettings = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuOpenedConnection = new ToolStripMenuItem();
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
        public readonly ToolStripMenuItem MnuRDMO = new ToolStripMenuItem();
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
        /// Created through the constructor overload that takes a boolean. SetFileConstrolStates
        /// shows it only while the master key item or the manage-password item is visible.
        /// </summary>
        public readonly IToolStripMenuItem MnuSeparator = new ToolStripMenuItem(true);
        public readonly IToolStripMenuItem MnuShowNotifications = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuSSHKeyGenerator = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSubConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSupport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTeamPassSettingsManager = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTemplate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTemplates = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleDashboard = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToggleNavigation = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTools = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTransferToRepository = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuTrpPlayer = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTypeClipboard = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuUsers = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLicense = new ToolStripMenuItem();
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
        public readonly IToolStripMenuItem MnuWorkspaces = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWorkspacesCreate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWorkspacesManage = new ToolStripMenuItem();
        /// <summary>
        /// SepMyAccountInfo separates the two personal default items from the provider account
        /// items in the My account info submenu. SepRDMOBackup sits before the backup execute,
        /// history and restore items and is shown or hidden together with them.
        /// </summary>
        public readonly ToolStripSeparator SepMyAccountInfo = new ToolStripSeparator();
        public readonly ToolStripSeparator SepRDMOBackup = new ToolStripSeparator();

        /// <summary>
        /// Holds the per-workspace items added by the last RefreshWorkspaces rebuild. It is emptied
        /// at the start of each rebuild, at the same time as the string-tagged entries are removed
        /// from the Workspaces submenu.
        /// </summary>
        private readonly List<IToolStripMenuItem> dynamicWorspaceMenus = new List<IToolStripMenuItem>();

        /// <summary>
        /// Session menu manager in EditSession mode, exposed through EditMenuManager.
        /// InternalSetControlStates refreshes it before any of this class's own sections.
        /// </summary>
        private readonly SessionMenuManager editMenuManager = new SessionMenuManager(SessionMenuMode.EditSession);

        /// <summary>
        /// Supplies the Import and Export drop-down arrays that InitFileMenus attaches. Its own
        /// SetControlStates runs inside SetFileConstrolStates, just before the Import and Export
        /// parent items are set.
        /// </summary>
        private readonly SessionMenuManager importExportMenuManager = new SessionMenuManager(SessionMenuMode.ImportExport);

        /// <summary>
        /// In the Admin menu this separator follows Data source permissions. It takes Enabled from
        /// supportSecurity and is visible only when the connection data source is an
        /// XmlConnectionDataSource.
        /// </summary>
        private readonly ToolStripSeparator sepAdmin = new ToolStripSeparator();

        /// <summary>
        /// In the Admin menu this separator follows Security groups. SetAdministrationControlStates
        /// changes only its Enabled value, never its visibility.
        /// </summary>
        private readonly ToolStripSeparator sepAdmin2 = new ToolStripSeparator();

        /// <summary>
        /// Separates the general Templates item from the three per-type default template items in
        /// the Default settings submenu.
        /// </summary>
        private readonly ToolStripSeparator sepDefaultTemplates = new ToolStripSeparator();

        /// <summary>
        /// Separates login and logout from create account and edit account in the RDMO submenu.
        /// </summary>
        private readonly ToolStripSeparator sepRDMO = new ToolStripSeparator();

        private readonly ToolStripSeparator toolStripSeparator1 = new ToolStripSeparator();

        /// <summary>
        /// Concatenation of the workspace names seen at the last rebuild. It starts null, so the
        /// first RefreshWorkspaces after UI initialization always rebuilds: even with no workspaces
        /// the joined stamp is the empty string, which is not equal to null.
        /// </summary>
        private string workspacesStamp;

        /// <summary>
        /// InitRDMOMenus and InitRDMOBackupMenus each end by calling their Enrich method, which
        /// puts account rows in front of the list just built. InitFileMenus adds MnuRDMO and
        /// MnuRDMOBackup to the File menu before those two are populated. That works because the
        /// same item objects are filled in by the later calls.
        /// </summary>
        public MainMenuManager()
        {
            this.InitFileMenus();
            this.InitEditMenus();
            this.InitRDMOMenus();
            this.InitRDMOBackupMenus();
            this.InitActionsMenus();
            this.InitViewMenus();
            this.InitToolsMenus();
            this.InitWindowMenus();
            this.InitHelpMenus();
            this.InitWorkspacesMenus();
        }

        /// <summary>
        /// True when registration and the connection are ready and a usable vault is selected,
        /// meaning the current repository is not the none repository or the private connection is
        /// current. Example: registration and connection are ready, the none repository is current
        /// and no private connection is active, so the result is false.
        /// </summary>
        public static bool IsReady => RegistrationManager.IsReady
            && ConnectionManager.IsReady
            && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

        /// <summary>
        /// Same test as IsReady, except that the connection part uses
        /// ConnectionManager.IsReadyOrOffline. Items gated on it can therefore stay enabled while
        /// working offline.
        /// </summary>
        public static bool IsReadyOrOffline => RegistrationManager.IsReady
            && ConnectionManager.IsReadyOrOffline
            && (!RepositoryManager.IsNoneRepositoryCurrent || PrivateConnectionManager.IsCurrent);

        /// <summary>
        /// Read-only accessors for the two session menu managers. InternalSetControlStates and
        /// InitFileMenus use them rather than the fields.
        /// </summary>
        public SessionMenuManager EditMenuManager => this.editMenuManager;

        public SessionMenuManager ImportExportMenuManager => this.importExportMenuManager;

        /// <summary>
        /// Lists the top-level menus in a fixed order: File, View, Tools, Help, Admin. Only items
        /// whose Visible is true are kept. A new array is built on every read, so it reflects the
        /// latest values. Example: when ConnectionManager.DataSource is null,
        /// SetAdministrationControlStates hides Admin and the array leaves it out. Window and
        /// Workspaces are not part of this list.
        /// </summary>
        public override IToolStripMenuItem[] Menus => new List<IToolStripMenuItem>
        {
            this.MnuFile,
            this.MnuView,
            this.MnuTools,
            this.MnuHelp,
            this.MnuAdmin
        }.Where(item => item.Visible).ToArray();

        /// <summary>
        /// Negation of RegistrationManager.IsLimitedMode. Most state methods combine it with
        /// IsReady or IsReadyOrOffline to build their local isReady flags.
        /// </summary>
        private static bool IsNotLimitedMode => !RegistrationManager.IsLimitedMode;

        /// <summary>
        /// Captures the key window's current split and tab layout as a new workspace and saves it
        /// once the editor sheet is confirmed. SetFileConstrolStates uses the same key-window test
        /// to decide whether this item is enabled.
        /// </summary>
        public void MnuWorkspacesCreateClick(object sender, EventArgs args)
        {
            var keyWindow = NSApplication.SharedApplication.KeyWindow;

            // With no key window there is no layout to capture, so the handler does nothing.
            if (keyWindow == null)
            {
                return;
            }

            // The pattern match both checks the controller type and binds splitableForm; a form
            // without a tab container is treated like any other non-splitable window.
            if (!(keyWindow.WindowController is ISplitableForm splitableForm) ||
                splitableForm.SplitableTabContainer == null)
            {
                return;
            }

            // ToWorkspaceSplitItem converts the live split and tab arrangement into the root item
            // of the new workspace.
            var workspace = new Workspace(splitableForm.SplitableTabContainer.ToWorkspaceSplitItem());

            // A null or invalid root shows an error and stops before the editor opens, so nothing
            // is saved for that layout.
            if (workspace.Root == null || !workspace.Root.IsValid())
            {
                var result = UIService.ShowErrorMessage(MsgResources.TheWorkspaceIsInvalid);

                return;
            }

            // The sheet is attached to the key window captured at the start. Only an OK result
            // reaches SaveWorkspace, so cancelling discards the workspace that was built.
            if (DialogHelper.RunSheetForController(new WorkspaceEditorViewController(workspace), keyWindow) ==
                DialogResult.OK)
            {
                var saved = WorkspaceManager.SaveWorkspace(workspace);
            }
        }

        /// <summary>
        /// Runs the workspaces manager sheet, then executes the workspace that the controller
        /// exposes, if any. The DialogResult is not consulted: the decision rests only on whether
        /// the Workspace property is non-null after the sheet closes.
        /// </summary>
        public void MnuWorkspacesManageClick(object sender, EventArgs args)
        {
            var viewController = new WorkspacesManagerViewController();

            var result = DialogHelper.RunSheetForController(viewController);

            // A null Workspace means the user picked nothing to run, and the handler ends without
            // calling WorkspaceManager.
            if (viewController.Workspace != null)
            {
                 WorkspaceManager.ExecuteWorkspace(viewController.Workspace);
            }
        }

        /// <summary>
        /// Rebuilds the dynamic workspace entries when the set of names has changed and returns
        /// true. It returns false without rebuilding when the UI is not yet initialized or the
        /// names are unchanged. It runs from the Workspaces submenu's update event set up in
        /// InitWorkspacesMenus.
        /// </summary>
        public bool RefreshWorkspaces()
        {
            // Before UIManager is initialized, neither the menu nor the control states are
            // touched.
            if (!UIManager.Initialized)
            {
                return false;
            }

            // The stamp is built by joining the names with no separator. Example: the names Dev
            // and Ops give DevOps. If the next call sees the same names in the same order, the
            // stamp matches and the rebuild is skipped.
            var workspaceNames = WorkspaceManager.GetWorkspaceNames();
            var stamp = string.Join("", workspaceNames);

            // Control states are refreshed even on this unchanged path, so the Create item's
            // enablement follows whichever window is key each time the submenu opens.
            if (stamp == this.workspacesStamp)
            {
                this.SetControlStates();

                return false;
            }

            // Old entries are removed before the stamp is updated and the new entries are added,
            // so items from the previous build do not stay next to the new ones.
            this.ClearDynamicWorkspaces();
            this.workspacesStamp = stamp;

            // The separator is added only when at least one workspace exists. Its string Tag,
            // "Workspaces", is what lets ClearDynamicWorkspaces remove it on the next rebuild.
            if (workspaceNames.Length > 0)
            {

                var separator = new ToolStripSeparator();

                separator.Tag = "Workspaces";
                this.MnuWorkspaces.DropDownItems.Add(separator);
            }

            // Each name becomes an item whose Name, Text and Tag all hold that name.
            // Workspace_Click reads the Tag back to look the workspace up, and the string Tag also
            // marks the item for removal by ClearDynamicWorkspaces.
            foreach (var workspaceName in workspaceNames)
            {
                var item = new ToolStripMenuItem();

                item.Name = workspaceName;
                item.Text = workspaceName;
                item.Tag = workspaceName;
                // All dynamic items share the single Workspace_Click handler and tell themselves
                // apart only by their Tag.
                item.Command = new Command() {Target = this, Handler = this.Workspace_Click};

                this.MnuWorkspaces.DropDownItems.Add(item);
                this.dynamicWorspaceMenus.Add(item);
            }

            // Refreshes control states after the rebuild, matching what the unchanged path does,
            // before reporting that the menu changed.
            this.SetControlStates();

            return true;
        }

        /// <summary>
        /// The type-clipboard item is shown only while EmbeddedViewManager has a current
        /// connection. Whenever it is visible it is also enabled.
        /// </summary>
        public void SetActionsControlStates()
        {
            this.MnuTypeClipboard.Visible = EmbeddedViewManager.CurrentConnection != null;
            this.MnuTypeClipboard.Enabled = true;
        }

        /// <summary>
        /// Recomputes the Admin menu. The capability flags are built in layers. supportSecurity
        /// needs a connection data source whose security provider is supported, while online. The
        /// user, license, group, role and repository flags each add one more capability check on
        /// top of it. Visible usually pairs a capability with a SecurityRoleManager right, while
        /// Enabled mostly depends on isReady.
        /// </summary>
        public void SetAdministrationControlStates()
        {
            // Built over the main form to provide ContainsCheckedOutByOtherUser, which only the
            // transfer item uses.
            var connectionControlStates = new ConnectionControlStates(UIManager.FrmMain);
            // Both flags also require that registration is not in limited mode, unlike the plain
            // IsReady and IsReadyOrOffline properties.
            var isReady = IsReady && IsNotLimitedMode;
            var isReadyOrOffline = IsReadyOrOffline && IsNotLimitedMode;
            // False whenever OfflineManager reports offline, so every flag derived from it, and
            // every item gated on those flags, turns off while offline.
            var supportSecurity = ConnectionManager.DataSource != null && ConnectionManager.DataSource.Security != null && ConnectionManager.DataSource.Security.IsSupported && !OfflineManager.IsOffline;
            // The null-conditional chain compared with true treats a missing data source or
            // security object as "not supported" instead of failing.
            var supportUsers = supportSecurity && ConnectionManager.DataSource?.Security?.IsUserSupported == true;
            var supportLicenses = supportSecurity &&
                                       DataSourceManager.DataSource?.Security?.IsLicensesSupported == true;
            // Security groups also need the data source to be ready and its settings to use legacy
            // security. Example: a provider that supports groups but has UseLegacySecurity set to
            // false keeps the item hidden.
            var supportSecurityGroups = supportSecurity && ConnectionManager.DataSource.Security.IsSecurityGroupSupported && isReady && ConnectionManager.DataSourceSettings.UseLegacySecurity;
            var supportRoles = supportSecurity && ConnectionManager.DataSource.Security.IsRoleSupported;
            // The repository capability is read through Kernel.DataSourceService.DataSource, while
            // supportSecurity is based on ConnectionManager.DataSource.
            var supportRepositories = supportSecurity && Kernel.DataSourceService.DataSource?.Security?.IsRepositorySupported == true;

            // Does not depend on supportSecurity. It needs a ready connection, log version-history
            // support and online mode, and it drives only the deleted-items entry.
            var supportVersionHistory = ConnectionManager.IsReady && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Log.IsVersionHistorySupported && !OfflineManager.IsOffline;

            // Admin appears whenever a connection data source exists but stays disabled until
            // isReady. When it is hidden it also drops out of the Menus array.
            this.MnuAdmin.Visible = ConnectionManager.DataSource != null;
            this.MnuAdmin.Enabled = isReady;

            // Root settings appear only in the All, SELROVIA, Opened and Favorite view modes, and
            // only for users with the ManageRootProperties right. Enabling it also needs
            // RootConnectionManager.CanEditRoot, which works both when ready and when offline.
            this.MnuRootSettings.Visible = (UIManager.ViewMode == ViewMode.AllConnection || UIManager.ViewMode == ViewMode.SELROVIAConnection || UIManager.ViewMode == ViewMode.OpenedConnection || UIManager.ViewMode == ViewMode.FavoriteConnection) && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageRootProperties);
            this.MnuRootSettings.Enabled = isReadyOrOffline && RootConnectionManager.CanEditRoot;

            // Transfer is shown only to administrators, and only when transfer and repository
            // switching are supported and the private connection is not current.
            this.MnuTransferToRepository.Visible = DataSourceManager.DataSource != null && RepositoryManager.IsTransferRepositorySupported && SecurityManager.IsAdministrator && RepositoryManager.RepositorySwitchSupported && !PrivateConnectionManager.IsCurrent;
            // To be enabled it also needs online mode, more than one repository, and no entry
            // checked out by another user. Example: with exactly one repository the item can be
            // visible yet disabled.
            this.MnuTransferToRepository.Enabled = isReady && !OfflineManager.IsOffline && SecurityManager.IsAdministrator && RepositoryManager.Repositories.Length > 1 && !connectionControlStates.ContainsCheckedOutByOtherUser;

            // Users needs both the user capability and the ManageUsers right to appear. Once
            // shown, it is enabled by readiness and security support.
            this.MnuUsers.Visible = supportUsers && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageUsers);
            this.MnuUsers.Enabled = isReady && supportSecurity;

            // Both the visibility and the enablement of the license item come from
            // RegistrationManager.CanShowLicenses.
            this.MnuLicense.Visible = RegistrationManager.CanShowLicenses();
            this.MnuLicense.Enabled = RegistrationManager.CanShowLicenses(); 

            // Security groups are enabled by isReady alone, because supportSecurityGroups already
            // includes readiness through its own isReady term.
            this.MnuSecurityGroups.Visible = supportSecurityGroups && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageGroups);
            this.MnuSecurityGroups.Enabled = isReady;

            this.MnuRepository.Visible = supportRepositories && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageVaults);
            this.MnuRepository.Enabled = isReady && supportSecurity;

            this.MnuRoles.Visible = supportRoles && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageRoles);
            this.MnuRoles.Enabled = isReady && supportSecurity;

            // Only Enabled is set for this separator; its visibility stays whatever it was before.
            this.sepAdmin2.Enabled = supportSecurity;

            // The security provider item also excludes the free edition, non-administrators, one
            // specific DataSourceType value, and data sources that must resolve sensitive
            // properties.
            this.MnuSecurityProvider.Visible = supportSecurity && !RegistrationManager.IsFreeEdition && SecurityManager.IsAdministrator && ConnectionManager.DataSource != null && DataSourceManager.DataSource.DataSourceType != DataSourceType.LucidDb && !ConnectionManager.DataSource.MustResolveSensitiveProperties;
            this.MnuSecurityProvider.Enabled = isReady;

            this.MnuDatabaseSettings.Visible = supportSecurity && DataSourceManager.DataSource != null && DataSourceManager.DataSource.IsDataSourceSettingsSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageDataSource);
            this.MnuDatabaseSettings.Enabled = isReady;

            // Permissions needs the same data source settings support as Database settings, but it
            // requires an administrator instead of the ManageDataSource right.
            this.MnuDataSourcePermissions.Visible = (supportSecurity && DataSourceManager.DataSource != null && DataSourceManager.DataSource.IsDataSourceSettingsSupported && SecurityManager.IsAdministrator);
            this.MnuDataSourcePermissions.Enabled = isReady;
            
            this.sepAdmin.Enabled = supportSecurity;
            // The separator is shown only for an XmlConnectionDataSource; every other data source
            // type hides it.
            this.sepAdmin.Visible = ConnectionManager.DataSource != null && ConnectionManager.DataSource is XmlConnectionDataSource;

            // Deleted items is shown only with version-history support and the
            // ManageDeleteConnection right.
            this.MnuViewDeleted.Visible = supportVersionHistory && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageDeleteConnection);
            this.MnuViewDeleted.Enabled = isReady;

            // Reports depend only on ReportManager support and the ManageReports right, not on
            // supportSecurity.
            this.MnuReports.Visible = ReportManager.IsSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageReports);
            this.MnuReports.Enabled = isReady;
            
            // Packing is offered for data sources that support it, to administrators only.
            // Enabling it repeats the administrator check on top of isReady.
            this.MnuPackDataSource.Visible = DataSourceManager.DataSource != null && DataSourceManager.DataSource.SupportPackDataSource && SecurityManager.IsAdministrator;
            this.MnuPackDataSource.Enabled = isReady && SecurityManager.IsAdministrator;

            this.MnuChangePassword.Visible = this.MnuChangePassword.Enabled || supportUsers;
            // Change password is enabled for an advanced, logged-in data source whose security
            // allows password changes, and only while online.
            this.MnuChangePassword.Enabled = isReady && DataSourceManager.DataSource != null && DataSourceManager.DataSource.IsAdvancedDataSource &&
                                             DataSourceManager.DataSource.IsLogged &&
                                             DataSourceManager.DataSource.Security.IsChangePasswordAllowed &&
                                             !OfflineManager.IsOffline;
        }

        /// <summary>
        /// Sets the application-level items and the My account info submenu. Most provider account
        /// items share one pattern: they are visible when the ApplicationManager check passes
        /// outside the free edition, and enabled when ready or offline and not limited. That
        /// pattern keeps these settings reachable while offline.
        /// </summary>
        public void SetApplicationControlStates()
        {
            var isReady = IsReady;
            var isReadyOrOffline = IsReadyOrOffline;
            var isReadyNotLimited = IsReady && IsNotLimitedMode;
            var isReadyOrOfflineNotLimited = IsReadyOrOffline && IsNotLimitedMode;

            // About, Check version, Register version and Options are enabled on every pass, with
            // no condition.
            this.MnuAbout.Enabled = true;
            this.MnuCheckVersion.Enabled = true;
            this.MnuRegisterVersion.Enabled = true;

            this.MnuOptions.Enabled = true;

            // Default settings and Templates both need the ManageDataSource right to appear.
            // Templates also needs limited mode to be off to be enabled, while Default settings
            // needs only IsReady.
            this.MnuDefaultSettings.Visible = SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageDataSource);
            this.MnuDefaultSettings.Enabled = isReady;

            this.MnuTemplates.Visible = SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageDataSource);
            this.MnuTemplates.Enabled = isReadyNotLimited;

            // Session-type templates need both the ApplicationManager check and a non-free edition
            // to appear.
            this.MnuDefaultSessionTypeTemplates.Visible =
                ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuDefaultSessionTypeTemplates.Enabled = isReadyNotLimited;

            // Credential-type and group-type templates are hidden only in the free edition, and
            // all three type-template items share the isReadyNotLimited enablement.
            this.MnuDefaultCredentialTypeTemplates.Enabled = isReadyNotLimited;
            this.MnuDefaultCredentialTypeTemplates.Visible = !RegistrationManager.IsFreeEdition;

            this.MnuDefaultGroupTypeTemplates.Enabled = isReadyNotLimited;
            this.MnuDefaultGroupTypeTemplates.Visible = !RegistrationManager.IsFreeEdition;

            // My account info is always visible but enabled only when ready outside limited mode.
            this.MnuMyAccountInfo.Visible = true;
            this.MnuMyAccountInfo.Enabled = isReadyNotLimited;

            // Unlike most provider items here, this one's Enabled flag allows offline use:
            // isReadyOrOfflineNotLimited rather than isReadyNotLimited.
            this.MnuDashlaneMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuDashlaneMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            // This provider item skips the ApplicationManager check and depends on the edition
            // alone for its visibility.
            this.MnuCyberArkPSMServerAccount.Visible = !RegistrationManager.IsFreeEdition;
            this.MnuCyberArkPSMServerAccount.Enabled = isReadyOrOfflineNotLimited;

            // Personal default credentials appear only when ready and not limited. They are
            // disabled when the policy turns off personal credentials.
            this.MnuMyDefaultCredentials.Visible = ApplicationManager.IsRemoteDesktopManager && isReadyNotLimited;
            this.MnuMyDefaultCredentials.Enabled = isReadyNotLimited && !PolicyManager.Policy.DisableMyPersonalCredentials;

            // The default private key item shares the policy check for Enabled, but it is visible
            // whenever the ApplicationManager check passes, even before readiness.
            this.MnuMyDefaultPrivateKey.Visible = ApplicationManager.IsRemoteDesktopManager;
            this.MnuMyDefaultPrivateKey.Enabled = isReadyNotLimited && !PolicyManager.Policy.DisableMyPersonalCredentials;

            this.MnuOneDriveMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuOneDriveMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuPasswordStateMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuPasswordStateMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuPMProUserSettingsManager.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuPMProUserSettingsManager.Enabled = isReadyOrOfflineNotLimited;

            this.MnuPleasantPasswordServerAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuPleasantPasswordServerAccount.Enabled = isReadyOrOfflineNotLimited;

            this.MnuDPSCredentialsAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuDPSCredentialsAccount.Enabled = isReadyOrOfflineNotLimited;

            this.MnuAzureKeyVaultMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuAzureKeyVaultMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuHubCredentialsMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuHubCredentialsMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuKeeperMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuKeeperMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuKeePassMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuKeePassMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuRSASecurIDMyAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuRSASecurIDMyAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuOnePasswordAccountSettings.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuOnePasswordAccountSettings.Enabled = isReadyOrOfflineNotLimited;

            this.MnuSecretServerAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuSecretServerAccount.Enabled = isReadyOrOfflineNotLimited;

            // This item reads the free-edition flag through Kernel.RegistrationService rather than
            // RegistrationManager; the visibility rule is otherwise the same as its neighbours.
            this.MnuTeamPassSettingsManager.Visible = ApplicationManager.IsRemoteDesktopManager && !Kernel.RegistrationService.IsFreeEdition;
            this.MnuTeamPassSettingsManager.Enabled = isReadyOrOfflineNotLimited;

            this.MnuGoogleDriveAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuGoogleDriveAccount.Enabled = isReadyOrOfflineNotLimited;

            this.MnuCyberArkAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuCyberArkAccount.Enabled = isReadyOrOfflineNotLimited;

            this.MnuPassPortalAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuPassPortalAccount.Enabled = isReadyOrOfflineNotLimited;

            this.MnuCyberArkAimAccount.Visible = ApplicationManager.IsRemoteDesktopManager && !RegistrationManager.IsFreeEdition;
            this.MnuCyberArkAimAccount.Enabled = isReadyOrOfflineNotLimited;

            // Exit is enabled on every pass, so quitting is always offered from this menu.
            this.MnuExit.Enabled = true;
        }

        /// <summary>
        /// Updates the File menu: the offline toggles, the RDMO and backup submenus, the master key
        /// and password items, and Import and Export. It ends by calling
        /// SetAdditionalFileConstrolStates for the RDMO account rows and automatic sign-in.
        /// </summary>
        public void SetFileConstrolStates()
        {
            var isReady = IsReady && IsNotLimitedMode;
            var isReadyOrOffline = IsReadyOrOffline && IsNotLimitedMode;
            
            // Data source info is shown whenever DataSourceManager has a data source, but it can
            // only be used when ready, not limited, and online.
            this.MnuMyDataSourceInfo.Visible = DataSourceManager.DataSource != null;
            this.MnuMyDataSourceInfo.Enabled = isReady && !OfflineManager.IsOffline;
            // Refresh and Force refresh need only a connection data source, not full readiness.
            this.MnuRefresh.Enabled = ConnectionManager.DataSource != null;
            this.MnuForceRefresh.Enabled = ConnectionManager.DataSource != null;
            
            // Data sources is enabled on every pass, so the data source editor stays reachable
            // even when nothing is connected.
            this.MnuDataSources.Enabled = true;

            // Workspaces visibility follows the Kernel.ApplicationService application check.
            this.MnuWorkspaces.Visible = Kernel.ApplicationService.IsRemoteDesktopManager;
            // Create is enabled only when the key window's controller is a splitable form with a
            // tab container. This matches the first checks in the create handler.
            this.MnuWorkspacesCreate.Enabled = NSApplication.SharedApplication.KeyWindow?.WindowController is ISplitableForm splitableForm && splitableForm.SplitableTabContainer != null;

            // Go offline and Go online are never visible together. Offline mode must be allowed
            // from the menu, and OfflineManager.IsOffline decides which of the two shows. Go
            // offline also needs a ready connection to appear. Example: online and ready shows
            // only Go offline, while offline shows only Go online.
            var isOfflineModeSupport = OfflineManager.AllowOffline(OfflineMode.Menu);
            this.MnuGoOffline.Visible = isOfflineModeSupport && !OfflineManager.IsOffline && ConnectionManager.IsReady;
            this.MnuGoOffline.Enabled = ConnectionManager.IsReady;
            this.MnuGoOnline.Visible = isOfflineModeSupport && OfflineManager.IsOffline;
            this.MnuGoOnline.Enabled = ConnectionManager.IsReady;

            // Lock is hidden by the DisableLockFileMenu option. Its Enabled is not set here;
            // InitFileMenus gives it a ShouldEnable callback instead.
            this.MnuLockApplication.Visible = !OptionManager.Options.DisableLockFileMenu;

            // Login and Create account are shown and enabled only while logged out, and Logout and
            // Edit account only while logged in, so each pair swaps on RDMOManager.IsLogged.
            this.MnuRDMOLogin.Visible = !RDMOManager.IsLogged;
            this.MnuRDMOLogin.Enabled = !RDMOManager.IsLogged;
            this.MnuRDMOLogout.Visible = RDMOManager.IsLogged;
            this.MnuRDMOLogout.Enabled = RDMOManager.IsLogged;
            this.MnuRDMOCreateAccount.Visible = !RDMOManager.IsLogged;
            this.MnuRDMOCreateAccount.Enabled = !RDMOManager.IsLogged;
            this.MnuRDMOEditAccount.Visible = RDMOManager.IsLogged;
            this.MnuRDMOEditAccount.Enabled = RDMOManager.IsLogged;

            // The backup submenu needs backup support and a backup connection type of RDMOBackup
            // or Default; any other type hides the whole submenu.
            this.MnuRDMOBackup.Visible = BackupManager.IsSupported && (Kernel.DataSourceService.DataSource.BackupConnectionType == BackupConnectionType.RDMOBackup || Kernel.DataSourceService.DataSource.BackupConnectionType == BackupConnectionType.Default);
            // Backup login and logout swap on the same flag as the RDMO submenu, but only their
            // Visible is set here.
            this.MnuRDMOBackupLogin.Visible = !RDMOManager.IsLogged;
            this.MnuRDMOBackupLogout.Visible = RDMOManager.IsLogged;
            // View subscription is enabled on every pass, whether or not the user is logged in.
            this.MnuRDMOBackupViewSubscription.Enabled = true;

            // The execute, history and restore items, and their separator, need a logged-in user
            // with a configured and unexpired backup. Example: logged in with an expired
            // subscription hides all four, leaving login or logout and View subscription.
            var showBackups = RDMOManager.IsLogged && BackupManager.IsConfigured && !BackupManager.IsExpired;

            this.SepRDMOBackup.Visible = showBackups;
            this.MnuRDMOBackupExecute.Visible = showBackups;
            this.MnuRDMOBackupExecute.Enabled = showBackups;
            this.MnuRDMOBackupViewHistory.Visible = showBackups;
            this.MnuRDMOBackupViewHistory.Enabled = showBackups;
            this.MnuRDMOBackupRestore.Visible = showBackups;
            this.MnuRDMOBackupRestore.Enabled = showBackups;

            // Change master key is shown only for data sources that support a master key, and it
            // needs a ready connection to be enabled.
            this.MnuChangeMasterKey.Visible = ConnectionManager.DataSource != null && ConnectionManager.DataSource.SupportMasterKey;
            this.MnuChangeMasterKey.Enabled = ConnectionManager.IsReady;

            // Manage password is shown only when the connection data source is a
            // SQLiteConnectionDataSource, which is the type its handler passes the data source to.
            this.MnuManagePassword.Visible = ConnectionManager.DataSource is SQLiteConnectionDataSource;
            this.MnuManagePassword.Enabled = ConnectionManager.IsReady;

            // The separator appears only when at least one of the two items above it is visible.
            this.MnuSeparator.Visible = this.MnuManagePassword.Visible || this.MnuChangeMasterKey.Visible;
            this.MnuSeparator.Enabled = true;

            // The import/export manager updates its submenu entries before the Import and Export
            // parents are set.
            this.ImportExportMenuManager.SetControlStates();

            this.MnuImport.Visible = true;
            this.MnuImport.Enabled = isReady;

            this.MnuExport.Visible = true;
            // Export stays enabled while not ready if OfflineManager.AllowExport allows it. Import
            // has no such exception and needs isReady.
            this.MnuExport.Enabled = isReady || OfflineManager.AllowExport;

            // Runs last so the RDMO account rows are updated from the same RDMOManager.IsLogged
            // state as the login and logout items above.
            this.SetAdditionalFileConstrolStates();
        }

        /// <summary>
        /// Every help item is enabled, except the session logs item, which is both visible and
        /// enabled only when the ApplicationManager check passes.
        /// </summary>
        public void SetHelpControlStates()
        {
            this.MnuHomePage.Enabled = true;
            this.MnuViewLog.Enabled = true;
            this.MnuViewSessionLogs.Enabled = ApplicationManager.IsRemoteDesktopManager;
            this.MnuViewSessionLogs.Visible = ApplicationManager.IsRemoteDesktopManager;

            this.MnuEmailSupport.Enabled = true;
            this.MnuForum.Enabled = true;
        }

        /// <summary>
        /// Tools visibility comes from Kernel.ApplicationService. The password analyzer needs
        /// readiness outside limited mode plus either an administrator or a current private
        /// connection.
        /// </summary>
        public void SetToolsControlStates()
        {
            var isReady = IsReady && IsNotLimitedMode;

            this.MnuTools.Visible = Kernel.ApplicationService.IsRemoteDesktopManager;

            // The extensions manager needs only ConnectionManager.IsReady and ignores limited
            // mode.
            this.MnuExtensionsManager.Enabled = ConnectionManager.IsReady;
            // The analyzer's visibility is copied from its enablement, so it is hidden whenever it
            // would be disabled rather than shown greyed out.
            this.MnuPasswordAnalyzer.Enabled = isReady && (SecurityManager.IsAdministrator || PrivateConnectionManager.IsCurrent);
            this.MnuPasswordAnalyzer.Visible = this.MnuPasswordAnalyzer.Enabled;
            this.MnuMyInventory.Visible = ApplicationManager.IsRemoteDesktopManager;
        }

        public void SetViewControlStates()
        {
            var isReady = IsReady;
            var isReadyOrOffline = IsReadyOrOffline;
            var isReadyNotLimited = IsReady && IsNotLimitedMode;

            this.MnuAllConnection.Enabled = true;
            // ViewMode holds one value, so at most one of All, Personal, Opened and SELROVIA is
            // checked. Favorites is checked independently of them.
            this.MnuAllConnection.Checked = UIManager.ViewMode == ViewMode.AllConnection;

            this.MnuPersonalConnection.Enabled = true;
            // Personal vault appears only when a data source exists and the private connection
            // service reports support.
            this.MnuPersonalConnection.Visible = Kernel.DataSourceService.DataSource != null && Kernel.PrivateConnectionService.IsSupported();
            this.MnuPersonalConnection.Checked = UIManager.ViewMode == ViewMode.PersonalConnection;

            this.MnuOpenedConnection.Enabled = true;
            this.MnuOpenedConnection.Visible = ApplicationManager.IsRemoteDesktopManager;
            this.MnuOpenedConnection.Checked = UIManager.ViewMode == ViewMode.OpenedConnection;

            // The local and global opened-connection items only get Visible here. Both need a
            // connection data source with log support.
            this.MnuOpenedConnectionLocal.Visible = ApplicationManager.IsRemoteDesktopManager && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Log.IsSupported;
            this.MnuOpenedConnectionGlobal.Visible = ApplicationManager.IsRemoteDesktopManager && ConnectionManager.DataSource != null && ConnectionManager.DataSource.Log.IsSupported;

            this.MnuFavoriteConnection.Enabled = true;
            this.MnuFavoriteConnection.Checked = FavoriteManager.IsCurrent;

            this.MnuSELROVIAConnection.Enabled = true;
            this.MnuSELROVIAConnection.Checked = UIManager.ViewMode == ViewMode.SELROVIAConnection;

            // Quick connect is disabled while the none repository is current.
            this.MnuQuickConnect.Enabled = !RepositoryManager.IsNoneRepositoryCurrent;

            // Notifications appear only while NotificationManager's list holds at least one entry.
            this.MnuShowNotifications.Visible = NotificationManager.List.Count() > 0;

            this.MnuViewCredentials.Visible = true;
            this.MnuViewCredentials.Enabled = isReadyNotLimited;

            // viewGlobalLog decides which log item shows. With log support and the ManageGlobalLog
            // right, the global item replaces the local one; otherwise only the local item is
            // shown. Example: a ready data source without log support shows the local item,
            // enabled, and hides the global one.
            var viewGlobalLog = isReadyNotLimited && DataSourceManager.DataSource != null && DataSourceManager.DataSource.Log.IsSupported && SecurityRoleManager.HasAccess(SecurityRoleDataSourceRight.ManageGlobalLog);

            this.MnuViewConnectionLogLocal.Enabled = isReadyNotLimited;
            this.MnuViewConnectionLogLocal.Visible = !viewGlobalLog;

            this.MnuViewConnectionLogGlobal.Enabled = viewGlobalLog && !OfflineManager.IsOffline;
            this.MnuViewConnectionLogGlobal.Visible = viewGlobalLog;

            var viewTodoGlobal = TodoManager.IsSupported;

            this.MnuViewTodoGlobal.Enabled = viewTodoGlobal;
            this.MnuViewTodoGlobal.Visible = viewTodoGlobal;

            // The playlist appears when the ApplicationManager check passes and works offline too,
            // because it uses isReadyOrOffline.
            this.MnuViewPlayList.Visible = ApplicationManager.IsRemoteDesktopManager;
            this.MnuViewPlayList.Enabled = isReadyOrOffline;

            this.MnuAdvancedSearch.Visible = true;
            this.MnuAdvancedSearch.Enabled = isReadyNotLimited;

            // Multi-vault search needs data source support and either more than one repository or
            // private connection support. Example: a source with multi-vault support, one
            // repository and no private support hides the item.
            this.MnuMultiVaultAdvancedSearch.Visible = DataSourceManager.DataSource.SupportMultiVaultSearch &&
                                                       (RepositoryManager.Repositories.Length > 1 ||
                                                        PrivateConnectionManager.IsSupported());
            this.MnuMultiVaultAdvancedSearch.Enabled = isReadyNotLimited;
        }

        /// <summary>
        /// Override of the base hook. It refreshes the edit session manager first, then the
        /// actions, administration, application, file, help, tools and view sections in that order.
        /// </summary>
        protected override void InternalSetControlStates()
        {
            this.EditMenuManager.SetControlStates();
            this.SetActionsControlStates();
            this.SetAdministrationControlStates();
            this.SetApplicationControlStates();
            this.SetFileConstrolStates();
            this.SetHelpControlStates();
            this.SetToolsControlStates();
            this.SetViewControlStates();
        }

        /// <summary>
        /// Static handlers like this one use no instance state. They only forward the click to a
        /// manager or service.
        /// </summary>
        private static void mnuChangeHistory_Click(object sender, EventArgs e)
        {
            ActionManager.ShowChangeHistory();
        }

        private static void mnuCheckVersion_Click(object sender, EventArgs e)
        {
            UIService.CheckForUpdate();
        }

        /// <summary>
        /// The enterprise-edition check runs first; when it fails, the settings sheet is not shown.
        /// </summary>
        private static void mnuCyberArkAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            var result = DialogHelper.RunSheetForController(new CyberArkMyAccountSettingsViewController());
        }

        private static void mnuBitWardenAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            var result = DialogHelper.RunSheetForController(new BitWardenMyAccountSettingsViewController());
        }

        private static void mnuCyberArkAimAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            DialogHelper.RunSheetForController(new CyberArkAimMyAccountSettingsViewController());
        }

        /// <summary>
        /// Besides the enterprise check, this handler returns when the policy disables My account
        /// settings. The controller is shown with ShowDialog, and Release in the finally block runs
        /// even if the dialog throws.
        /// </summary>
        private static void mnuCyberArkPSMServerAccount_Click(object sender, EventArgs e)
        {
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            var viewController = new CyberArkPSMServerMyAccountSettingsViewController();

            try
            {
                var result = viewController.ShowDialog();
            }
            finally
            {
                viewController.Release();
            }
        }

        /// <summary>
        /// Returns immediately unless ValidateEnterprise succeeds, before any stored credentials
        /// are read.
        /// </summary>
        private static void mnuDPSCredentialsAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The controller is seeded with the stored password and username; the password comes
            // first in the argument list. The using block disposes it on every path.
            using (var viewController = new PasswordUserNameMyAccountSettingsViewController(ImageResources.CredentialDPSLarge, BusinessResources.CredentialResolverConnectionType_DPS, DataSourceManager.UserSettings.DPSPassword, DataSourceManager.UserSettings.DPSUsername))
            {
                // Only an OK result copies both values back into DataSourceManager.UserSettings
                // and saves them. Cancel leaves the stored values untouched.
                if (DialogHelper.RunSheetForController(viewController) == DialogResult.OK)
                {
                    DataSourceManager.UserSettings.DPSUsername = viewController.Username;
                    DataSourceManager.UserSettings.DPSPassword = viewController.Password;

                    DataSourceManager.SaveUserSettings();
                }
            }
        }

        /// <summary>
        /// Same guard as the other enterprise-only handlers; the sheet runs with no parent window
        /// argument.
        /// </summary>
        private static void mnuGoogleDriveAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            DialogHelper.RunSheetForController(new GoogleDriveMyAccountSettingsViewController());
        }

        /// <summary>
        /// No edition check happens here; the settings UI comes straight from UIService.
        /// </summary>
        private static void mnuAzureKeyVaultMyAccountSettings_Click(object sender, EventArgs e)
        {
            var result = UIService.ShowAzureKeyVaultMyAccountSettings();
        }

        /// <summary>
        /// After the enterprise check, the UI comes from UIService rather than a controller built
        /// in this class.
        /// </summary>
        private static void mnuHubCredentialsMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            UIService.ShowHubCredentialsMyAccountSettings();
        }

        /// <summary>
        /// Enterprise-checked like most provider handlers. The dialog itself is created by
        /// UIService.
        /// </summary>
        private static void mnuKeepassMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            var result = UIService.ShowKeePassMyAccountSettings();
        }

        /// <summary>
        /// Same flow as the DPS handler, but it reads and writes the Keeper username and password
        /// fields of the user settings.
        /// </summary>
        private static void mnuKeeperMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // Shows the sheet, and only on OK copies back both values and calls SaveUserSettings.
            using (var viewController = new PasswordUserNameMyAccountSettingsViewController(ImageResources.CredentialKeeperLarge, BusinessResources.CredentialResolverConnectionType_KeeperEnterprise, DataSourceManager.UserSettings.KeeperPassword, DataSourceManager.UserSettings.KeeperUsername))
            {
                if (DialogHelper.RunSheetForController(viewController) == DialogResult.OK)
                {
                    DataSourceManager.UserSettings.KeeperUsername = viewController.Username;
                    DataSourceManager.UserSettings.KeeperPassword = viewController.Password;
                    
                    DataSourceManager.SaveUserSettings();
                }
            }
        }

        /// <summary>
        /// Opens the password generator through ActionManager; nothing here uses the password it
        /// returns.
        /// </summary>
        private static void mnuPasswordGenerator_Click(object sender, EventArgs e)
        {
            var password = ActionManager.ShowPasswordGenerator();
        }

        private static void mnuSSHKeyGenerator_Click(object sender, EventArgs e)
        {
            ActionManager.ShowSShKeyGenerator();
        }

        private static void mnuQuickConnect_Click(object sender, EventArgs e)
        {
            ActionManager.ShowQuickConnect();
        }

        private static void mnuViewConnectionLogGlobal_Click(object sender, EventArgs e)
        {
            ActionManager.ViewLogGlobal();
        }

        private static void mnuViewConnectionLogLocal_Click(object sender, EventArgs e)
        {
            ActionManager.ViewLogLocal();
        }

        /// <summary>
        /// Opens the credentials browser through ActionManager.
        /// </summary>
        private static void mnuViewCredentials_Click(object sender, EventArgs e)
        {
            var result = ActionManager.BrowseCredentials();
        }

        private static void mnuViewPlayList_Click(object sender, EventArgs e)
        {
            ActionManager.ShowPlayListManager();
        }

        private static void mnuViewTodoGlobal_Click(object sender, EventArgs e)
        {
            ActionManager.ViewTodoGlobal();
        }

        /// <summary>
        /// Walks the Workspaces submenu from the end, so RemoveAt never shifts an index still to be
        /// visited. It removes every item whose Tag is a string, which covers the separator tagged
        /// "Workspaces" and the per-workspace items. Example: with Create and Manage carrying no
        /// Tag, the list [Create, Manage, separator, A, B] loses B, then A, then the separator.
        /// </summary>
        private void ClearDynamicWorkspaces()
        {
            this.dynamicWorspaceMenus.Clear();

            for (var i = this.MnuWorkspaces.DropDownItems.Count - 1; i >= 0; i--)
            {
                var menu = this.MnuWorkspaces.DropDownItems[i];

                // A null entry ends the whole method rather than skipping that index, so any items
                // before it are left in place.
                if (menu == null)
                {
                    return;
                }

                // The type test is the marker: Create and Manage get no Tag in
                // InitWorkspacesMenus, so only the dynamic entries match.
                if (menu.Tag is string)
                {
                    this.MnuWorkspaces.DropDownItems.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Sets up only the clipboard-typing item; SetActionsControlStates controls its visibility.
        /// </summary>
        private void InitActionsMenus()
        {
            this.MnuTypeClipboard.SvgName = SvgNames.Clipboard;
            this.MnuTypeClipboard.Name = "mnuTypeClipboard";
            this.MnuTypeClipboard.Text = UIResources.mnuTypeClipboard;
            this.MnuTypeClipboard.Command = new Command { Target = this, Handler = this.MnuTypeClipboard_Click };
        }

        /// <summary>
        /// Find quickly is wired through an Objective-C action instead of a Command. Its shortcut
        /// is Command+Option+T.
        /// </summary>
        private void InitEditMenus()
        {
            this.MnuFindQuickly.Name = "mnuFindQuickly";
            this.MnuFindQuickly.KeyEquivalent = "t";
            this.MnuFindQuickly.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.AlternateKeyMask;
            this.MnuFindQuickly.TemplateImage = Resources.FindQuicklyTemplate;
            this.MnuFindQuickly.Text = UIResources.mnuFindQuickly;
            // With Target null, AppKit sends the nil-targeted action menuFindQuickly: along the
            // responder chain, so whichever responder implements it handles the shortcut.
            this.MnuFindQuickly.Action = new Selector("menuFindQuickly:");
            this.MnuFindQuickly.Target = null;
        }

        /// <summary>
        /// Besides File, this method builds the My account info submenu, the Admin menu, the
        /// Default settings submenu, and the Import and Export submenus fed by the import/export
        /// manager. Each AddRange order is the on-screen order.
        /// </summary>
        private void InitFileMenus()
        {
            // MnuRDMO and MnuRDMOBackup are added here as empty parents; their children come later
            // from InitRDMOMenus and InitRDMOBackupMenus.
            this.MnuFile.DropDownItems.AddRange(
                new[]
                {
                    this.MnuGoOffline,
                    this.MnuGoOnline,
                    this.MnuLockApplication,
                    this.MnuMyDataSourceInfo,
                    this.MnuRDMO,
                    this.MnuRDMOBackup,
                    this.MnuRefresh,
                    this.MnuForceRefresh,
                    this.MnuDataSources,
                    this.MnuChangeMasterKey,
                    this.MnuManagePassword,
                    this.MnuImport,
                    this.MnuExport,
                    this.MnuOptions,
                    this.MnuDefaultSettings,
                    this.MnuExit
                });

            this.MnuFile.Name = "mnuFile";
            this.MnuFile.Text = UIResources.mnuFile;

            this.MnuGoOffline.SvgName = SvgNames.GoOffline;
            this.MnuGoOffline.Name = "mnuGoOffline";
            this.MnuGoOffline.Text = UIResources.mnuGoOffline;
            this.MnuGoOffline.Command = new Command { Target = this, Handler = this.mnuGoOffline_Click };

            this.MnuGoOnline.SvgName = SvgNames.GoOnline;
            this.MnuGoOnline.Name = "mnuGoOnline";
            this.MnuGoOnline.Text = UIResources.mnuGoOnline;
            this.MnuGoOnline.Command = new Command { Target = this, Handler = this.mnuGoOnline_Click };

            this.MnuLockApplication.SvgName = SvgNames.Lock;
            this.MnuLockApplication.TemplateImage = Resources.LockTemplate;
            this.MnuLockApplication.Name = "mnuLockApplication";
            this.MnuLockApplication.Text = UIResources.mnuLockApplication;
            this.MnuLockApplication.Command = new Command { Target = this, Handler = this.mnuLockApplication_Click };
            // ShouldEnable takes a callback instead of a fixed value, so
            // LockService.CanLockApplication is read whenever the callback is evaluated.
            this.MnuLockApplication.ShouldEnable = () => LockService.CanLockApplication;

            this.MnuMyDataSourceInfo.SvgName = SvgNames.MyDataSourceInfo;
            this.MnuMyDataSourceInfo.Name = "mnuMyDataSourceInfo";
            this.MnuMyDataSourceInfo.Text = UIResources.mnuMyDataSourceInfo;
            this.MnuMyDataSourceInfo.Command = new Command { Target = this, Handler = this.mnuMyDataSourceInfo_Click };

            this.MnuMyAccountInfo.SvgName = SvgNames.MyAccountInfo;
            this.MnuMyAccountInfo.Name = "mnuMyAccountInfo";
            this.MnuMyAccountInfo.Text = UIResources.mnuMyAccountInfo;
            // Personal defaults come first, then SepMyAccountInfo, then the provider account
            // items. SetApplicationControlStates controls each of them separately.
            this.MnuMyAccountInfo.DropDownItems.AddRange(
                new[]
                {
                    this.MnuMyDefaultCredentials,
                    this.MnuMyDefaultPrivateKey,
                    this.SepMyAccountInfo,
                    this.MnuAzureKeyVaultMyAccountSettings,
                    this.MnuBitWardenAccount,
                    this.MnuCyberArkAccount,
                    this.MnuCyberArkAimAccount,
                    this.MnuCyberArkPSMServerAccount,
                    this.MnuDashlaneMyAccountSettings,
                    this.MnuDPSCredentialsAccount,
                    this.MnuGoogleDriveAccount,
                    this.MnuHubCredentialsMyAccountSettings,
                    this.MnuKeePassMyAccountSettings,
                    this.MnuKeeperMyAccountSettings,
                    this.MnuOneDriveMyAccountSettings,
                    this.MnuOnePasswordAccountSettings,
                    this.MnuPassPortalAccount,
                    this.MnuPasswordStateMyAccountSettings,
                    this.MnuPleasantPasswordServerAccount,
                    this.MnuPMProUserSettingsManager,
                    this.MnuRSASecurIDMyAccountSettings,
                    this.MnuSecretServerAccount,
                    this.MnuTeamPassSettingsManager
                });

            // Refresh uses Command+R; the Force refresh item below uses the same key with Shift
            // added.
            this.MnuRefresh.SvgName = SvgNames.Refresh;
            this.MnuRefresh.Name = "mnuRefresh";
            this.MnuRefresh.KeyEquivalent = "r";
            this.MnuRefresh.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask;
            this.MnuRefresh.Text = UIResources.mnuRefresh;
            this.MnuRefresh.Command = new Command { Handler = this.mnuRefresh_Click, Target = this };

            // Marked Alternate and placed right after Refresh. In AppKit an alternate item
            // replaces the item before it while its extra modifier is held, so holding Shift turns
            // Refresh into Force refresh in the open menu.
            this.MnuForceRefresh.Alternate = true;
            this.MnuForceRefresh.SvgName = SvgNames.Refresh;
            this.MnuForceRefresh.Name = "mnuForceRefresh";
            this.MnuForceRefresh.KeyEquivalent = "r";
            this.MnuForceRefresh.KeyEquivalentModifierMask = NSEventModifierMask.CommandKeyMask | NSEventModifierMask.ShiftKeyMask;
            this.MnuForceRefresh.Text = UIResources.mnuForceRefresh;
            this.MnuForceRefresh.Command = new Command { Handler = this.mnuForceRefresh_Click, Target = this };

            // Data sources opens the data source editor through ActionManager;
            // SetFileConstrolStates keeps it enabled.
            this.MnuDataSources.SvgName = SvgNames.DataSource;
            this.MnuDataSources.Name = "mnuDataSources";
            this.MnuDataSources.Text = UIResources.mnuDataSources;
            this.MnuDataSources.Command = new Command { Target = this, Handler = this.mnuDataSources_Click };

            this.MnuChangeMasterKey.SvgName = SvgNames.ChangePassword;
            this.MnuChangeMasterKey.Name = "mnuChangeMasterKey";
            this.MnuChangeMasterKey.Text = UIResources.mnuChangeMasterKey;
            this.MnuChangeMasterKey.Command = new Command { Target = this, Handler = this.MnuChangeMasterKey_Click };

            this.MnuManagePassword.SvgName = SvgNames.ChangePassword;
            this.MnuManagePassword.Name = "mnuManagePassword";
            this.MnuManagePassword.Text = UIResources.mnuManagePassword;
            this.MnuManagePassword.Command = new Command { Target = this, Handler = this.MnuManagePassword_Click };

            // Admin
            this.MnuAdmin.DropDownItems.AddRange(
                new[]
                {
                    this.MnuRootSettings,
                    this.MnuUsers,
                    this.MnuRoles,
                    this.MnuRepository,
                    this.MnuTransferToRepository,
                    this.MnuLicense,
                    this.MnuSecurityGroups,
                    this.sepAdmin2,
                    this.MnuSecurityProvider,
                    this.MnuDatabaseSettings,
                    this.MnuDataSourcePermissions,
                    this.sepAdmin,
                    this.MnuViewDeleted,
                    this.MnuReports,
                    this.MnuPackDataSource,
                    this.MnuChangePassword,
                });
            this.MnuAdmin.Name = "mnuAdmin";
            this.MnuAdmin.Text = UIResources.mnuAdmin;

            this.MnuRootSettings.SvgName = SvgNames.Root;
            this.MnuRootSettings.Name = "mnuRootSettings";
            this.MnuRootSettings.Text = UIResources.mnuRootSettings;
            this.MnuRootSettings.Command = new Command { Target = this, Handler = this.mnuRootSettings_Click };

            this.MnuTransferToRepository.SvgName = SvgNames.TransferToRepository;
            this.MnuTransferToRepository.Name = "mnuTransferToRepository";
            this.MnuTransferToRepository.Text = UIResources.mnuTransferToRepository;
            this.MnuTransferToRepository.Command = new Command { Target = this, Handler = this.MnuTransferToRepository_Click };

            this.MnuViewDeleted.SvgName = SvgNames.Trash;
            this.MnuViewDeleted.Name = "mnuViewDeleted";
            this.MnuViewDeleted.Text = UIResources.mnuViewDeleted;
            this.MnuViewDeleted.Command = new Command { Target = this, Handler = this.mnuViewDeleted_Click };

            this.MnuDatabaseSettings.SvgName = SvgNames.DataSourceSettings;
            this.MnuDatabaseSettings.Name = "mnuDatabaseSettings";
            this.MnuDatabaseSettings.Text = UIResources.mnuDatabaseSettings;
            this.MnuDatabaseSettings.Command = new Command { Target = this, Handler = this.mnuDatabaseSettings_Click };

            this.MnuDataSourcePermissions.SvgName = SvgNames.DatasourcePermissions;
            this.MnuDataSourcePermissions.Name = "mnuDataSourcePermissions";
            this.MnuDataSourcePermissions.Text = UIResources.mnuDataSourcePermissions;
            this.MnuDataSourcePermissions.Command = new Command { Target = this, Handler = this.mnuDataSourcePermissions_Click };

            this.MnuSecurityProvider.SvgName = SvgNames.SecurityProvider;
            this.MnuSecurityProvider.Name = "mnuSecurityProvider";
            this.MnuSecurityProvider.Text = UIResources.mnuSecurityProvider;
            this.MnuSecurityProvider.Command = new Command { Target = this, Handler = this.mnuSecurityProvider_Click };

            this.MnuChangePassword.SvgName = SvgNames.ChangePassword;
            this.MnuChangePassword.Name = "mnuChangePassword";
            this.MnuChangePassword.Text = UIResources.mnuChangePassword;
            this.MnuChangePassword.Command = new Command { Target = this, Handler = this.mnuChangePassword_Click };

            this.MnuImport.SvgName = SvgNames.Import;
            this.MnuImport.Name = "mnuImport";
            this.MnuImport.Text = UIResources.mnuImport;
            // The Import drop-down is the array from ImportExportMenuManager, attached once. Later
            // state changes come from that manager's SetControlStates.
            this.MnuImport.DropDownItems.AddRange(this.ImportExportMenuManager.ImportMenus);

            this.MnuExport.SvgName = SvgNames.Export;
            this.MnuExport.Name = "mnuExport";
            this.MnuExport.Text = UIResources.mnuExport;
            // Export is filled the same way from the manager's ExportMenus array.
            this.MnuExport.DropDownItems.AddRange(this.ImportExportMenuManager.ExportMenus);

            this.MnuOneDriveMyAccountSettings.SvgName = SvgNames.OneDrive;
            this.MnuOneDriveMyAccountSettings.Name = "mnuOneDriveMyAccountSettings";
            this.MnuOneDriveMyAccountSettings.Text = UIResources.mnuOneDrive;
            this.MnuOneDriveMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuOneDriveMyAccountSettings_Click };

            this.MnuOptions.SvgName = SvgNames.Options;
            this.MnuOptions.Name = "mnuOptions";
            this.MnuOptions.Text = UIResources.mnuPreferences;
            this.MnuOptions.Command = new Command { Target = this, Handler = this.mnuOptions_Click };

            this.MnuPasswordStateMyAccountSettings.SvgName = SvgNames.Passwordstate;
            this.MnuPasswordStateMyAccountSettings.Name = "mnuPasswordStateMyAccountSettings";
            this.MnuPasswordStateMyAccountSettings.Text = UIResources.mnuPasswordstate;
            this.MnuPasswordStateMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuPasswordStateMyAccountSettings_Click };

            this.MnuPMProUserSettingsManager.SvgName = SvgNames.PMPro;
            this.MnuPMProUserSettingsManager.Name = "mnuPMProUserSettingsManager";
            this.MnuPMProUserSettingsManager.Text = UIResources.mnuPMProUserSettingsManager;
            this.MnuPMProUserSettingsManager.Command = new Command { Target = this, Handler = this.mnuPMProUserSettingsManager_Click };

            this.MnuTeamPassSettingsManager.SvgName = SvgNames.Teampass;
            this.MnuTeamPassSettingsManager.Name = "mnuTeamPassSettingsManager";
            this.MnuTeamPassSettingsManager.Text = UIResources.mnuTeamPass;
            this.MnuTeamPassSettingsManager.Command = new Command { Target = this, Handler = this.mnuTeamPassSettingsManager_Click };

            this.MnuPleasantPasswordServerAccount.SvgName = SvgNames.PleasantPasswordServer;
            this.MnuPleasantPasswordServerAccount.Name = "mnuPleasantPasswordServerAccount";
            this.MnuPleasantPasswordServerAccount.Text = UIResources.mnuPleasantPasswordServer;
            this.MnuPleasantPasswordServerAccount.Command = new Command { Target = this, Handler = this.mnuPleasantPasswordServerAccount_Click };

            this.MnuRSASecurIDMyAccountSettings.SvgName = SvgNames.RSASecurID;
            this.MnuRSASecurIDMyAccountSettings.Name = "mnuShowRSASecurIDMyAccountSettings";
            this.MnuRSASecurIDMyAccountSettings.Text = UIResources.mnuRSASecurID;
            this.MnuRSASecurIDMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuShowRSASecurIDMyAccountSettings_Click };

            this.MnuGoogleDriveAccount.SvgName = SvgNames.GoogleDrive;
            this.MnuGoogleDriveAccount.Name = "mnuGoogleDriveAccount";
            this.MnuGoogleDriveAccount.Text = UIResources.mnuGoogleDrive;
            this.MnuGoogleDriveAccount.Command = new Command { Target = this, Handler = this.mnuGoogleDriveAccount_Click };

            this.MnuOnePasswordAccountSettings.SvgName = SvgNames.OnePassword;
            this.MnuOnePasswordAccountSettings.Name = "mnuOnePasswordAccount";
            this.MnuOnePasswordAccountSettings.Text = UIResources.mnuOnePassword;
            this.MnuOnePasswordAccountSettings.Command = new Command { Target = this, Handler = this.mnuOnePasswordAccount_Click };

            this.MnuCyberArkAccount.SvgName = SvgNames.CyberArk;
            this.MnuCyberArkAccount.Name = "mnuCyberArkAccount";
            this.MnuCyberArkAccount.Text = UIResources.mnuCyberArk;
            this.MnuCyberArkAccount.Command = new Command { Target = this, Handler = this.mnuCyberArkAccount_Click };

            this.MnuBitWardenAccount.SvgName = SvgNames.Bitwarden;
            this.MnuBitWardenAccount.Name = "mnuBitWardenAccount";
            this.MnuBitWardenAccount.Text = UIResources.mnuBitwarden;
            this.MnuBitWardenAccount.Command = new Command { Target = this, Handler = this.mnuBitWardenAccount_Click };

            this.MnuDashlaneMyAccountSettings.SvgName = SvgNames.Dashlane;
            this.MnuDashlaneMyAccountSettings.Name = "mnuDashlaneMyAccountSettings";
            this.MnuDashlaneMyAccountSettings.Text = UIResources.mnuDashlane;
            this.MnuDashlaneMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuShowDashlaneMyAccountSettings_Click };

            this.MnuCyberArkPSMServerAccount.SvgName = SvgNames.CyberArkPSM;
            this.MnuCyberArkPSMServerAccount.Name = "mnuCyberArkPSMServerAccount";
            this.MnuCyberArkPSMServerAccount.Text = UIResources.mnuCyberArkPSMServer;
            this.MnuCyberArkPSMServerAccount.Command = new Command { Target = this, Handler = this.mnuCyberArkPSMServerAccount_Click };

            this.MnuDPSCredentialsAccount.SvgName = SvgNames.DPS;
            this.MnuDPSCredentialsAccount.Name = "mnuDPSCredentialsAccount";
            this.MnuDPSCredentialsAccount.Text = UIResources.mnuDaldevelPasswordServer;
            this.MnuDPSCredentialsAccount.Command = new Command { Target = this, Handler = this.mnuDPSCredentialsAccount_Click };

            this.MnuCyberArkAimAccount.SvgName = SvgNames.CyberArkAim;
            this.MnuCyberArkAimAccount.Name = "mnuCyberArkAimAccount";
            this.MnuCyberArkAimAccount.Text = UIResources.mnuCyberArkAim;
            this.MnuCyberArkAimAccount.Command = new Command { Target = this, Handler = this.mnuCyberArkAimAccount_Click };

            this.MnuAzureKeyVaultMyAccountSettings.SvgName = SvgNames.AzureKeyVault;
            this.MnuAzureKeyVaultMyAccountSettings.Name = "mnuAzureKeyVaultMyAccountSettings";
            this.MnuAzureKeyVaultMyAccountSettings.Text = UIResources.mnuAzureKeyVault;
            this.MnuAzureKeyVaultMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuAzureKeyVaultMyAccountSettings_Click };

            this.MnuHubCredentialsMyAccountSettings.SvgName = SvgNames.Hub;
            this.MnuHubCredentialsMyAccountSettings.Name = "mnuHubCredentialsMyAccountSettings";
            this.MnuHubCredentialsMyAccountSettings.Text = UIResources.mnuDaldevelHub;
            this.MnuHubCredentialsMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuHubCredentialsMyAccountSettings_Click };

            this.MnuKeePassMyAccountSettings.SvgName = SvgNames.Keepass;
            this.MnuKeePassMyAccountSettings.Name = "mnuKeepassMyAccountSettings";
            this.MnuKeePassMyAccountSettings.Text = UIResources.mnuKeePass;
            this.MnuKeePassMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuKeepassMyAccountSettings_Click };

            this.MnuKeeperMyAccountSettings.SvgName = SvgNames.Keeper;
            this.MnuKeeperMyAccountSettings.Name = "mnuKeeperMyAccountSettings";
            this.MnuKeeperMyAccountSettings.Text = UIResources.mnuKeeper;
            this.MnuKeeperMyAccountSettings.Command = new Command { Target = this, Handler = this.mnuKeeperMyAccountSettings_Click };

            this.MnuSecretServerAccount.SvgName = SvgNames.SecretServer;
            this.MnuSecretServerAccount.Name = "mnuSecretServerAccount";
            this.MnuSecretServerAccount.Text = UIResources.mnuSecretServer;
            this.MnuSecretServerAccount.Command = new Command { Target = this, Handler = this.mnuSecretServerAccount_Click };

            // The Default settings submenu lists Templates, a separator, then the session,
            // credential and group type templates.
            this.MnuDefaultSettings.Name = "mnuDefaultSettings";
            this.MnuDefaultSettings.Text = UIResources.gbDefaultSettings;
            this.MnuDefaultSettings.DropDownItems.AddRange(
                new[]
                {
                    this.MnuTemplates,
                    this.sepDefaultTemplates,
                    this.MnuDefaultSessionTypeTemplates,
                    this.MnuDefaultCredentialTypeTemplates,
                    this.MnuDefaultGroupTypeTemplates
                });

            this.MnuTemplates.SvgName = SvgNames.Template;
            this.MnuTemplates.Name = "mnuTemplates";
            this.MnuTemplates.Text = UIResources.mnuTemplates;
            this.MnuTemplates.Command = new Command { Target = this, Handler = this.mnuTemplates_Click };

            this.MnuDefaultSessionTypeTemplates.SvgName = SvgNames.Session;
            this.MnuDefaultSessionTypeTemplates.Name = "mnuDefaultSessionTypeTemplates";
            this.MnuDefaultSessionTypeTemplates.Text = UIResources.mnuDefaultSessionTypeTemplates;
            // The type template items also carry TextRibbon labels taken from BusinessResources
            // connection-type names.
            this.MnuDefaultSessionTypeTemplates.TextRibbon = BusinessResources.ConnectionType_Session;
            this.MnuDefaultSessionTypeTemplates.Command = new Command { Target = this, Handler = this.mnuDefaultSessionTypeTemplates_Click };

            this.MnuDefaultCredentialTypeTemplates.SvgName = SvgNames.Credentials;
            this.MnuDefaultCredentialTypeTemplates.Name = "mnuDefaultCredentialTypeTemplates";
            this.MnuDefaultCredentialTypeTemplates.Text = UIResources.mnuDefaultCredentialTypeTemplates;
            this.MnuDefaultCredentialTypeTemplates.TextRibbon = BusinessResources.ConnectionType_Credential;
            this.MnuDefaultCredentialTypeTemplates.Command = new Command { Target = this, Handler = this.mnuDefaultCredentialTypeTemplates_Click };

            this.MnuDefaultGroupTypeTemplates.SvgName = SvgNames.Group;
            this.MnuDefaultGroupTypeTemplates.Name = "mnuDefaultGroupTypeTemplates";
            this.MnuDefaultGroupTypeTemplates.Text = UIResources.mnuDefaultGroupTypeTemplates;
            this.MnuDefaultGroupTypeTemplates.TextRibbon = BusinessResources.ConnectionType_Group;
            this.MnuDefaultGroupTypeTemplates.Command = new Command { Target = this, Handler = this.mnuDefaultGroupTypeTemplates_Click };

            this.MnuMyDefaultCredentials.SvgName = SvgNames.MyPersonalCredentials;
            this.MnuMyDefaultCredentials.Name = "mnuMyDefaultCredentials";
            this.MnuMyDefaultCredentials.Text = UIResources.mnuDefaultCredentials;
            this.MnuMyDefaultCredentials.Command = new Command { Target = this, Handler = this.mnuMyDefaultCredentials_Click };

            this.MnuMyDefaultPrivateKey.SvgName = SvgNames.MyPersonalPrivateKey;
            this.MnuMyDefaultPrivateKey.Name = "mnuMyDefaultPrivateKey";
            this.MnuMyDefaultPrivateKey.Text = UIResources.mnuDefaultPrivateKey;
            this.MnuMyDefaultPrivateKey.Command = new Command { Target = this, Handler = this.mnuMyDefaultPrivateKey_Click };

            this.MnuExit.SvgName = SvgNames.Exit;
            this.MnuExit.Name = "mnuExit";
            this.MnuExit.Text = UIResources.mnuQuit;
            // Exit sets CanLock to false, as do About, Home page, Support, Email support and
            // Forum.
            this.MnuExit.CanLock = false;
            this.MnuExit.Command = new Command { Target = this, Handler = this.mnuExit_Click };

            this.MnuUsers.SvgName = SvgNames.User;
            this.MnuUsers.Name = "mnuUsers";
            this.MnuUsers.Text = UIResources.mnuUsers;
            this.MnuUsers.Command = new Command { Target = this, Handler = this.mnuUsers_Click };

            this.MnuLicense.SvgName = SvgNames.RegisterVersion;
            this.MnuLicense.Name = "mnuLicenses";
            this.MnuLicense.Text = UIResources.mnuLicenses;
            this.MnuLicense.Command = new Command { Target = this, Handler = this.MnuLicense_Click };

            this.MnuReports.SvgName = SvgNames.Report;
            this.MnuReports.Name = "mnuReports";
            this.MnuReports.Text = UIResources.mnuReports;
            this.MnuReports.Command = new Command { Target = this, Handler = this.mnuReports_Click };

            this.MnuPackDataSource.SvgName = SvgNames.PackDataSource;
            this.MnuPackDataSource.Name = "mnuPackDataSource";
            this.MnuPackDataSource.Text = UIResources.mnuPackDataSource;
            this.MnuPackDataSource.Command = new Command { Target = this, Handler = this.mnuPackDataSource_Click };

            this.MnuSecurityGroups.SvgName = SvgNames.SecurityGroup;
            this.MnuSecurityGroups.Name = "mnuSecurityGroups";
            this.MnuSecurityGroups.Text = UIResources.mnuSecurityGroups;
            this.MnuSecurityGroups.Command = new Command { Target = this, Handler = this.mnuSecurityGroups_Click };

            this.MnuRepository.SvgName = SvgNames.Repository;
            this.MnuRepository.Name = "mnuRepositories";
            this.MnuRepository.Text = UIResources.mnuVaults;
            this.MnuRepository.Command = new Command { Target = this, Handler = this.mnuRepository_Click };

            this.MnuRoles.SvgName = SvgNames.UserGroups;
            this.MnuRoles.Name = "mnuRoles";
            this.MnuRoles.Text = UIResources.mnuUserGroups;
            this.MnuRoles.Command = new Command { Target = this, Handler = this.mnuRoles_Click };
        }

        /// <summary>
        /// Help gets online help, home page, application and session logs, the Support submenu,
        /// registration, update check and About. The Support submenu holds email support, forum,
        /// change history, diagnostic and profiler. This method also configures the Extensions
        /// manager and one provider account item, which are placed in Tools and My account info.
        /// </summary>
        private void InitHelpMenus()
        {
            this.MnuHelp.DropDownItems.AddRange(
                new[]
                {
                    this.MnuHelpOnline,
                    this.MnuHomePage,
                    this.MnuViewLog,
                    this.MnuViewSessionLogs,
                    this.MnuSupport,
                    this.MnuRegisterVersion,
                    this.MnuCheckVersion,
                    this.MnuAbout
                });

            this.MnuHelp.Name = "mnuHelp";
            this.MnuHelp.Text = UIResources.mnuHelp;

            this.MnuHelpOnline.SvgName = SvgNames.Help;
            this.MnuHelpOnline.Name = "mnuHelpOnline";
            this.MnuHelpOnline.Text = UIResources.mnuHelpOnline;
            this.MnuHelpOnline.Command = new Command { Handler = this.mnuHelpOnlineOnClick, Target = this };
            this.MnuHelpOnline.KeyEquivalent = "\uDB40\uDC70XH";

            this.MnuHomePage.SvgName = SvgNames.Home;
            this.MnuHomePage.Name = "mnuHomePage";
            // The home page text formats the application name into the mnuVisitWebsite template;
            // TextRibbon holds a separate label.
            this.MnuHomePage.Text = string.Format(UIResources.mnuVisitWebsite, ApplicationManager.ApplicationName);
            this.MnuHomePage.TextRibbon = UIResources.mnuHomePage;
            this.MnuHomePage.CanLock = false;
            this.MnuHomePage.Command = new Command { Target = this, Handler = this.mnuHomePage_Click };

            this.MnuEmailSupport.SvgName = SvgNames.Mail;
            this.MnuEmailSupport.Name = "mnuSubmitTicket";
            this.MnuEmailSupport.Text = UIResources.mnuSubmitTicket;
            this.MnuEmailSupport.Command = new Command { Target = this, Handler = this.mnuEmailSupport_Click };
            this.MnuEmailSupport.CanLock = false;
            this.MnuEmailSupport.Enabled = true;

            this.MnuForum.SvgName = SvgNames.Forum;
            this.MnuForum.Name = "mnuForum";
            this.MnuForum.Text = UIResources.mnuForum;
            this.MnuForum.CanLock = false;
            this.MnuForum.Command = new Command { Target = this, Handler = this.mnuForum_Click };

            this.MnuChangeHistory.SvgName = SvgNames.ChangeHistory;
            this.MnuChangeHistory.Name = "mnuChangeHistory";
            this.MnuChangeHistory.Text = UIResources.gbReleaseNotes;
            this.MnuChangeHistory.Command = new Command { Target = this, Handler = this.mnuChangeHistory_Click };

            this.MnuDiagnostic.SvgName = SvgNames.Diagnostic;
            this.MnuDiagnostic.Name = "mnuDiagnostic";
            this.MnuDiagnostic.Text = UIResources.mnuDiagnostic;
            this.MnuDiagnostic.Command = new Command { Target = this, Handler = this.mnuDiagnostic_Click };

            this.MnuProfiler.SvgName = SvgNames.Profiler;
            this.MnuProfiler.Name = "mnuProfiler";
            this.MnuProfiler.Text = UIResources.mnuProfiler;
            this.MnuProfiler.Command = new Command { Target = this, Handler = this.mnuProfiler_Click };

            this.MnuPassPortalAccount.SvgName = SvgNames.PassPortal;
            this.MnuPassPortalAccount.Name = "mnuPassPortalAccount";
            this.MnuPassPortalAccount.Text = UIResources.mnuPassPortalAccount;
            this.MnuPassPortalAccount.Command = new Command { Target = this, Handler = this.mnuPassPortalAccount_Click };

            this.MnuSupport.Name = "mnuSupport";
            this.MnuSupport.Text = UIResources.mnuSupport;
            this.MnuSupport.CanLock = false;
            // Support itself has no Command; it only groups the five items listed here.
            this.MnuSupport.DropDownItems.AddRange(
                new[]
                {
                    this.MnuEmailSupport,
                    this.MnuForum,
                    this.MnuChangeHistory,
                    this.MnuDiagnostic,
                    this.MnuProfiler
                });

            // Configured here but added to the Tools menu by InitToolsMenus.
            this.MnuExtensionsManager.SvgName = SvgNames.ExtensionManager;
            this.MnuExtensionsManager.Name = "mnuExtensionsManager";
            this.MnuExtensionsManager.Text = UIResources.mnuExtensionsManager;
            this.MnuExtensionsManager.Command = new Command { Target = this, Handler = this.mnuExtensionsManager_Click };

            this.MnuViewLog.SvgName = SvgNames.ViewApplicationLog;
            this.MnuViewLog.Name = "mnuViewLog";
            this.MnuViewLog.Text = UIResources.mnuViewLog;
            this.MnuViewLog.Command = new Command { Target = this, Handler = this.mnuViewLog_Click };

            this.MnuViewSessionLogs.SvgName = SvgNames.SessionInfo;
            this.MnuViewSessionLogs.Name = "mnuViewSessionLogs";
            this.MnuViewSessionLogs.Text = UIResources.mnuViewSessionLogs;
            this.MnuViewSessionLogs.Command = new Command { Target = this, Handler = this.mnuViewSessionLogs_Click };

            this.MnuRegisterVersion.SvgName = SvgNames.RegisterVersion;
            this.MnuRegisterVersion.Name = "mnuRegisterVersion";
            this.MnuRegisterVersion.Text = UIResources.mnuRegisterVersion;
            this.MnuRegisterVersion.Command = new Command { Target = this, Handler = this.mnuRegisterVersion_Click };

            this.MnuCheckVersion.SvgName = SvgNames.CheckVersion;
            this.MnuCheckVersion.Name = "mnuCheckVersion";
            this.MnuCheckVersion.Text = UIResources.mnuCheckVersion;
            this.MnuCheckVersion.Command = new Command { Target = this, Handler = this.mnuCheckVersion_Click };

            this.MnuAbout.SvgName = SvgNames.Information;
            this.MnuAbout.Name = "mnuAbout";
            this.MnuAbout.Text = UIResources.mnuAbout;
            this.MnuAbout.CanLock = false;
            this.MnuAbout.Command = new Command { Target = this, Handler = this.mnuAbout_Click };
        }

        /// <summary>
        /// Builds the backup submenu: login, logout, subscription, then SepRDMOBackup and the three
        /// actions that SetFileConstrolStates shows only for an active backup. EnrichRDMOBackupMenu
        /// runs last, so its account rows go in front of this list.
        /// </summary>
        private void InitRDMOBackupMenus()
        {
            this.MnuRDMOBackup.Name = "mnuRDMOBackup";
            this.MnuRDMOBackup.Text = UIResources.mnuRDMOBackup;
            this.MnuRDMOBackup.SvgName = SvgNames.Backup;
            this.MnuRDMOBackup.DropDownItems.AddRange(
                new[]
                {
                    this.MnuRDMOBackupLogin,
                    this.MnuRDMOBackupLogout,
                    this.MnuRDMOBackupViewSubscription,
                    this.SepRDMOBackup,
                    this.MnuRDMOBackupExecute,
                    this.MnuRDMOBackupViewHistory,
                    this.MnuRDMOBackupRestore
                });

            this.MnuRDMOBackupLogin.SvgName = SvgNames.Login;
            this.MnuRDMOBackupLogin.Name = "mnuRDMOBackupLogin";
            this.MnuRDMOBackupLogin.Text = UIResources.mnuRDMOLogin;
            // Backup login shares MnuRdmoLoginOnClick with the RDMO submenu's login item.
            this.MnuRDMOBackupLogin.Command = new Command { Target = this, Handler = this.MnuRdmoLoginOnClick };

            this.MnuRDMOBackupLogout.SvgName = SvgNames.LogOff;
            this.MnuRDMOBackupLogout.Name = "mnuRDMOBackupLogout";
            this.MnuRDMOBackupLogout.Text = UIResources.mnuRDMOLogout;
            // Backup logout uses MnuRdmoLogoutOnClick, while the RDMO submenu uses
            // MnuRDMOLogoutOnClick; both call ActionManager.RDMOLogout.
            this.MnuRDMOBackupLogout.Command = new Command { Target = this, Handler = this.MnuRdmoLogoutOnClick };

            this.MnuRDMOBackupViewSubscription.SvgName = SvgNames.RDMOBackupInfo;
            this.MnuRDMOBackupViewSubscription.Name = "mnuRDMOBackupViewSubscription";
            this.MnuRDMOBackupViewSubscription.Text = UIResources.mnuRDMOBackupViewSubscription;
            this.MnuRDMOBackupViewSubscription.Command = new Command { Target = this, Handler = this.MnuRDMOBackupViewSubscriptionOnClick };

            this.MnuRDMOBackupRestore.SvgName = SvgNames.RDMOBackupRestore;
            this.MnuRDMOBackupRestore.Name = "mnuRDMOBackupRestore";
            this.MnuRDMOBackupRestore.Text = UIResources.mnuRDMOBackupRestore;
            this.MnuRDMOBackupRestore.Command = new Command { Target = this, Handler = this.MnuRDMOBackupRestoreOnClick };

            this.MnuRDMOBackupExecute.SvgName = SvgNames.RDMOBackupExecute;
            this.MnuRDMOBackupExecute.Name = "mnuRDMOBackupExecute";
            this.MnuRDMOBackupExecute.Text = UIResources.mnuRDMOBackupExecute;
            this.MnuRDMOBackupExecute.Command = new Command { Target = this, Handler = this.MnuRDMOBackupExecuteOnClick };

            this.MnuRDMOBackupViewHistory.SvgName = SvgNames.RDMOBackupHistory;
            this.MnuRDMOBackupViewHistory.Name = "mnuRDMOBackupViewHistory";
            this.MnuRDMOBackupViewHistory.Text = UIResources.mnuRDMOBackupViewHistory;
            this.MnuRDMOBackupViewHistory.Command = new Command { Target = this, Handler = this.MnuRdmoBackupViewHistoryOnClick };

            // Must follow the AddRange above, because the enrich step prepends to whatever
            // DropDownItems already holds.
            this.EnrichRDMOBackupMenu();
        }

        /// <summary>
        /// Builds the RDMO submenu: login, logout, sepRDMO, create account, edit account.
        /// EnrichRDMOMenu then wraps it with the account rows and automatic sign-in.
        /// </summary>
        private void InitRDMOMenus()
        {
            this.MnuRDMO.DropDownItems.AddRange(
                new[]
                {
                    this.MnuRDMOLogin,
                    this.MnuRDMOLogout,
                    this.sepRDMO,
                    this.MnuRDMOCreateAccount,
                    this.MnuRDMOEditAccount,
                });

            this.MnuRDMO.SvgName = SvgNames.Cloud;
            this.MnuRDMO.Name = "mnuRDMO";
            this.MnuRDMO.Text = UIResources.mnuRDMO;

            this.MnuRDMOLogin.SvgName = SvgNames.Login;
            this.MnuRDMOLogin.Name = "mnuRDMOLogin";
            this.MnuRDMOLogin.Text = UIResources.mnuRDMOLogin;
            this.MnuRDMOLogin.Command = new Command { Target = this, Handler = this.MnuRdmoLoginOnClick };

            this.MnuRDMOLogout.SvgName = SvgNames.LogOff;
            this.MnuRDMOLogout.Name = "mnuRDMOLogout";
            this.MnuRDMOLogout.Text = UIResources.mnuRDMOLogout;
            // This logout handler differs from the backup one only by name; both forward to
            // ActionManager.RDMOLogout.
            this.MnuRDMOLogout.Command = new Command { Target = this, Handler = this.MnuRDMOLogoutOnClick };

            this.MnuRDMOCreateAccount.SvgName = SvgNames.CloudCreateAccount;
            this.MnuRDMOCreateAccount.Name = "mnuRDMOCreateAccount";
            this.MnuRDMOCreateAccount.Text = UIResources.mnuRDMOCreateAccount;
            this.MnuRDMOCreateAccount.Command = new Command { Target = this, Handler = this.MnuRDMOCreateAccountOnClick };

            this.MnuRDMOEditAccount.SvgName = SvgNames.CloudEditAccount;
            this.MnuRDMOEditAccount.Name = "mnuRDMOEditAccount";
            this.MnuRDMOEditAccount.Text = UIResources.mnuRDMOEditAccount;
            this.MnuRDMOEditAccount.Command = new Command { Target = this, Handler = this.MnuRDMOEditAccountOnClick };

            // Runs after the base items exist, so the enriched list keeps them between its prefix
            // and suffix.
            this.EnrichRDMOMenu();
        }

        /// <summary>
        /// Tools holds the extensions manager, password generator, analyzer and inventory. The SSH
        /// key generator and terminal playback items are configured here without being placed in
        /// the Tools list.
        /// </summary>
        private void InitToolsMenus()
        {
            this.MnuTools.DropDownItems.AddRange(
                new[]
                {
                    this.MnuExtensionsManager,
                    this.MnuPasswordGenerator,
                    this.MnuPasswordAnalyzer,
                    this.MnuMyInventory
                });
            this.MnuTools.Name = "mnuTools";
            this.MnuTools.Text = UIResources.mnuTools;

            this.MnuPasswordGenerator.Name = "mnuPasswordGenerator";
            this.MnuPasswordGenerator.SvgName = SvgNames.PasswordGenerator;
            this.MnuPasswordGenerator.Text = UIResources.mnuPasswordGenerator;
            this.MnuPasswordGenerator.Command = new Command { Target = this, Handler = this.mnuPasswordGenerator_Click };

            // The SSH key generator's handler forwards to ActionManager.ShowSShKeyGenerator.
            this.MnuSSHKeyGenerator.Name = "mnuSshKeyGenerator";
            this.MnuSSHKeyGenerator.SvgName = SvgNames.SSHGenerator;
            this.MnuSSHKeyGenerator.Text = UIResources.mnuSshKeyGenerator;
            this.MnuSSHKeyGenerator.Command = new Command { Target = this, Handler = this.mnuSSHKeyGenerator_Click };

            this.MnuPasswordAnalyzer.Name = "mnuPasswordAnalyzer";
            this.MnuPasswordAnalyzer.SvgName = SvgNames.PasswordAnalyser;
            this.MnuPasswordAnalyzer.Text = UIResources.mnuPasswordAnalyzer;
            this.MnuPasswordAnalyzer.Command = new Command { Target = this, Handler = this.mnuPasswordAnalyzer_Click };

            this.MnuMyInventory.Name = "mnuMyInventory";
            this.MnuMyInventory.SvgName = SvgNames.InventoryReport;
            this.MnuMyInventory.Text = UIResources.mnuMyInventory;
            this.MnuMyInventory.Command = new Command { Target = this, Handler = this.MnuMyInventory_Click };

            // The terminal playback item forwards to ActionManager.ShowTrpPlayer.
            this.MnuTrpPlayer.Name = "mnuTerminalPlaybackTRP";
            this.MnuTrpPlayer.SvgName = SvgNames.TerminalPlaybackTRP;
            this.MnuTrpPlayer.Text = UIResources.mnuTerminalPlaybackTRP;
            this.MnuTrpPlayer.Command = new Command { Target = this, Handler = this.MnuTrpPlayer_Click };
        }

        /// <summary>
        /// Builds the View menu, which ends with downloads and the two filter items. This method
        /// also configures the opened local and global items, notifications, and the navigation and
        /// dashboard toggles, which are not in this list.
        /// </summary>
        private void InitViewMenus()
        {
            this.MnuView.DropDownItems.AddRange(
                new[]
                {
                    this.MnuAllConnection,
                    this.MnuPersonalConnection,
                    this.MnuOpenedConnection,
                    this.MnuSELROVIAConnection,
                    this.MnuFavoriteConnection,
                    this.MnuViewCredentials,
                    this.MnuViewPlayList,
                    this.MnuQuickConnect,
                    this.toolStripSeparator1,
                    this.MnuViewConnectionLogLocal,
                    this.MnuViewConnectionLogGlobal,
                    this.MnuViewTodoGlobal,
                    this.MnuAdvancedSearch,
                    this.MnuMultiVaultAdvancedSearch,
                    this.MnuDownloads,
                    this.MnuFilterFocus,
                    this.MnuFilterSearch
                });
            this.MnuView.Name = "mnuView";
            this.MnuView.Text = UIResources.mnuView;

            this.MnuAllConnection.SvgName = SvgNames.Vault;
            this.MnuAllConnection.Name = "mnuAllConnection";
            this.MnuAllConnection.Text = UIResources.mnuAllConnection;
            this.MnuAllConnection.Command = new Command { Target = this, Handler = this.mnuAllConnection_Click };

            this.MnuPersonalConnection.SvgName = SvgNames.PersonalConnection;
            this.MnuPersonalConnection.Name = "mnuPersonalConnection";
            this.MnuPersonalConnection.Text = UIResources.mnuPrivateVault;
            this.MnuPersonalConnection.Command = new Command { Target = this, Handler = this.mnuPersonalConnection_Click };

            this.MnuAdvancedSearch.SvgName = SvgNames.AdvancedSearch;
            this.MnuAdvancedSearch.Name = "mnuAdvancedSearch";
            this.MnuAdvancedSearch.Command = new Command { Target = this, Handler = this.mnuAdvancedSearch_Click };
            this.MnuAdvancedSearch.Text = UIResources.mnuAdvancedSearch;

            this.MnuMultiVaultAdvancedSearch.SvgName = SvgNames.MultiVaultAdvancedSearch;
            this.MnuMultiVaultAdvancedSearch.Name = "mnuMultiVaultAdvancedSearch";
            this.MnuMultiVaultAdvancedSearch.Text = UIResources.mnuMultiVaultAdvancedSearch;
            this.MnuMultiVaultAdvancedSearch.Command = new Command { Target = this, Handler = this.mnuMultiVaultAdvancedSearch_Click };

            this.MnuDownloads.SvgName = SvgNames.Download;
            this.MnuDownloads.Name = "mnuDownloads";
            this.MnuDownloads.Text = UIResources.mnuDownloads;
            this.MnuDownloads.Command = new Command { Target = this, Handler = this.mnuDownloads_Click };

            this.MnuOpenedConnection.SvgName = SvgNames.Run;
            this.MnuOpenedConnection.Name = "mnuOpenedConnection";
            this.MnuOpenedConnection.Text = UIResources.mnuOpenedConnection;
            this.MnuOpenedConnection.Command = new Command { Target = this, Handler = this.mnuOpenedConnection_Click };

            this.MnuOpenedConnectionLocal.SvgName = SvgNames.Session;
            this.MnuOpenedConnectionLocal.Name = "mnuOpenedConnectionLocal";
            this.MnuOpenedConnectionLocal.Text = UIResources.mnuOpenedConnectionLocal;
            this.MnuOpenedConnectionLocal.Command = new Command { Target = this, Handler = this.mnuOpenedConnectionLocal_Click };

            this.MnuOpenedConnectionGlobal.SvgName = SvgNames.DataSource;
            this.MnuOpenedConnectionGlobal.Name = "mnuOpenedConnectionGlobal";
            this.MnuOpenedConnectionGlobal.Text = UIResources.mnuOpenedConnectionGlobal;
            this.MnuOpenedConnectionGlobal.Command = new Command { Target = this, Handler = this.mnuOpenedConnectionGlobal_Click };

            this.MnuSELROVIAConnection.SvgName = SvgNames.SELROVIA;
            this.MnuSELROVIAConnection.Name = "mnuSELROVIAConnection";
            this.MnuSELROVIAConnection.Text = UIResources.mnuSELROVIAConnection;
            this.MnuSELROVIAConnection.Command = new Command { Target = this, Handler = this.mnuSELROVIAConnection_Click };

            this.MnuFavoriteConnection.SvgName = SvgNames.Favorites;
            this.MnuFavoriteConnection.Name = "mnuFavoriteConnection";
            this.MnuFavoriteConnection.Command = new Command { Target = this, Handler = this.mnuFavoriteConnection_Click };
            this.MnuFavoriteConnection.Text = UIResources.mnuFavorites;

            this.MnuViewConnectionLogLocal.SvgName = SvgNames.LocalLog;
            this.MnuViewConnectionLogLocal.Name = "mnuViewConnectionLogLocal";
            this.MnuViewConnectionLogLocal.Command = new Command { Target = this, Handler = this.mnuViewConnectionLogLocal_Click };
            this.MnuViewConnectionLogLocal.Text = UIResources.mnuViewConnectionLogLocal;

            this.MnuViewConnectionLogGlobal.SvgName = SvgNames.SharedLog;
            this.MnuViewConnectionLogGlobal.Name = "mnuViewConnectionLogGlobal";
            this.MnuViewConnectionLogGlobal.Command = new Command { Target = this, Handler = this.mnuViewConnectionLogGlobal_Click };
            this.MnuViewConnectionLogGlobal.Text = UIResources.mnuViewConnectionLogGlobal;

            this.MnuViewCredentials.SvgName = SvgNames.Credentials;
            this.MnuViewCredentials.Name = "mnuViewCredentials";
            this.MnuViewCredentials.Text = UIResources.mnuViewCredentials;
            this.MnuViewCredentials.Command = new Command { Target = this, Handler = this.mnuViewCredentials_Click };

            this.MnuViewTodoGlobal.SvgName = SvgNames.Todo;
            this.MnuViewTodoGlobal.Name = "mnuViewTodoGlobal";
            this.MnuViewTodoGlobal.Command = new Command { Target = this, Handler = this.mnuViewTodoGlobal_Click };
            this.MnuViewTodoGlobal.Text = UIResources.mnuViewTodoGlobal;

            this.MnuViewPlayList.SvgName = SvgNames.PlayList;
            this.MnuViewPlayList.Name = "mnuPlayList";
            this.MnuViewPlayList.Text = UIResources.mnuPlayList;
            this.MnuViewPlayList.Command = new Command { Target = this, Handler = this.mnuViewPlayList_Click };

            this.MnuFilterFocus.SvgName = SvgNames.Search;
            this.MnuFilterFocus.Name = "mnuFilter";
            this.MnuFilterFocus.Text = UIResources.mnuFilter;
            this.MnuFilterFocus.Command = new Command { Target = this, Handler = this.mnuFilterFocus_Click };

            this.MnuFilterSearch.SvgName = SvgNames.Search;
            this.MnuFilterSearch.Name = "mnuFilter";
            this.MnuFilterSearch.Text = UIResources.mnuFilter;
            this.MnuFilterSearch.Command = new Command { Target = this, Handler = this.mnuFilterSearch_Click };

            this.MnuQuickConnect.SvgName = SvgNames.QuickConnect;
            this.MnuQuickConnect.Name = "mnuQuickConnect";
            // Quick connect sets both an SVG name and a template image resource.
            this.MnuQuickConnect.TemplateImage = Resources.QuickConnectTemplate;
            this.MnuQuickConnect.Text = UIResources.mnuTrayiconQuickConnect;
            this.MnuQuickConnect.Command = new Command { Target = this, Handler = this.mnuQuickConnect_Click };

            this.MnuShowNotifications.SvgName = SvgNames.Notification;
            this.MnuShowNotifications.Name = "mnuShowNotifications";
            this.MnuShowNotifications.TemplateImage = Resources.NotificationTemplate;
            this.MnuShowNotifications.Text = UIResources.lblNotifications;
            this.MnuShowNotifications.Command = new Command { Target = this, Handler = this.mnuShowNotifications_Click };

            this.MnuToggleNavigation.SvgName = SvgNames.Navigation;
            this.MnuToggleNavigation.Name = "mnuToggleNavigation";
            this.MnuToggleNavigation.KeyEquivalent = "N";
            this.MnuToggleNavigation.TemplateImage = Resources.NavigationTemplate;
            this.MnuToggleNavigation.Text = UIResources.mnuHideNavigation;
            this.MnuToggleNavigation.TextRibbon = UIResources.butNavigation;
            this.MnuToggleNavigation.Command = new Command { Handler = this.MnuToggleNavigationClick, Target = this };

            this.MnuToggleDashboard.SvgName = SvgNames.Dashboard;
            this.MnuToggleDashboard.Name = "mnuToggleDashboard";
            // The dashboard toggle's text is chosen once from ShowDashboardSectionPane when the
            // menu is built; this method does not update it afterwards.
            this.MnuToggleDashboard.Text = OptionManager.Options.ShowDashboardSectionPane ? UIResources.mnuHideDashboard : UIResources.mnuShowDashboard;
            this.MnuToggleDashboard.TextRibbon = UIResources.butDashboard;
            this.MnuToggleDashboard.Command = new Command { Handler = this.MnuToggleDashboardClick, Target = this };
        }

        /// <summary>
        /// The Window menu holds reset layout, close current and close all.
        /// </summary>
        private void InitWindowMenus()
        {
            this.MnuWindow.DropDownItems.AddRange(
                new[]
                {
                    this.MnuResetLayout,
                    this.MnuCloseCurrent,
                    this.MnuCloseAll,
                });
            this.MnuWindow.Name = "mnuWindow";
            this.MnuWindow.Text = UIResources.mnuWindow;

            this.MnuCloseCurrent.SvgName = SvgNames.Close;
            this.MnuCloseCurrent.Name = "mnuCloseCurrent";
            this.MnuCloseCurrent.Text = UIResources.mnuCloseCurrent;
            this.MnuCloseCurrent.Command = new Command { Target = this, Handler = this.mnuCloseCurrent_Click };

            this.MnuCloseAll.SvgName = SvgNames.CloseAll;
            this.MnuCloseAll.Name = "mnuCloseAll";
            this.MnuCloseAll.Text = UIResources.mnuCloseAll;
            this.MnuCloseAll.Command = new Command { Target = this, Handler = this.mnuCloseAll_Click };

            this.MnuResetLayout.SvgName = SvgNames.ResetLayout;
            this.MnuResetLayout.Name = "mnuResetLayout";
            this.MnuResetLayout.Text = UIResources.mnuResetLayout;
            this.MnuResetLayout.Command = new Command { Target = this, Handler = this.mnuResetLayout_Click };
        }

        /// <summary>
        /// Create and Manage are the fixed first entries; RefreshWorkspaces appends the separator
        /// and the workspace items after them.
        /// </summary>
        private void InitWorkspacesMenus()
        {
            this.MnuWorkspaces.SvgName = SvgNames.Layout;
            this.MnuWorkspaces.Name = "MnuWorkspaces";
            this.MnuWorkspaces.Text = UIResources.mnuWorkspaces;
            this.MnuWorkspaces.DropDownItems.AddRange(
                new[]
                {
                    this.MnuWorkspacesCreate,
                    this.MnuWorkspacesManage,
                });
            // Subscribed once at construction. Each time the submenu needs an update,
            // RefreshWorkspaces runs, and it returns early when the UI is not initialized or the
            // names are unchanged.
            this.MnuWorkspaces.SubMenuWillNeedsUpdate += (sender, args) =>
            {
                // Senders that are not an NSMenu are ignored, so the refresh runs only for
                // menu-originated updates.
                if (!(sender is NSMenu menu))
                {
                    return;
                }

                // The boolean result of RefreshWorkspaces only says whether a rebuild happened;
                // the handler does not act on it.
                var result = this.RefreshWorkspaces();
            };

            this.MnuWorkspacesCreate.Name = "mnuWorkspacesCreate";
            this.MnuWorkspacesCreate.Text = UIResources.mnuNewWorkspace;
            this.MnuWorkspacesCreate.Command = new Command { Target = this, Handler = this.MnuWorkspacesCreateClick };

            this.MnuWorkspacesManage.Name = "mnuWorkspacesManage";
            this.MnuWorkspacesManage.Text = UIResources.mnuWorkspacesWithEllipsis;
            this.MnuWorkspacesManage.Command = new Command { Target = this, Handler = this.MnuWorkspacesManageClick };
        }

        private void mnuAbout_Click(object sender, EventArgs e)
        {
            ActionManager.ShowAbout();
        }

        private void mnuAdvancedSearch_Click(object sender, EventArgs e)
        {
            ActionManager.ShowAdvancedSearch();
        }

        /// <summary>
        /// Setting UIManager.ViewMode switches the navigation view; SetViewControlStates reads it
        /// back to place the checkmarks.
        /// </summary>
        private void mnuAllConnection_Click(object sender, EventArgs e)
        {
            UIManager.ViewMode = ViewMode.AllConnection;
        }

        private void mnuOnePasswordAccount_Click(object sender, EventArgs eventArgs)
        {
            UIService.ShowOnePasswordMyAccountSettings();
        }

        private void MnuChangeMasterKey_Click(object sender, EventArgs eventArgs)
        {
            var result = ActionManager.ChangeMasterKey();
        }

        /// <summary>
        /// Re-checks security management and the change-password permission when clicked, instead
        /// of relying only on the menu state.
        /// </summary>
        private void mnuChangePassword_Click(object sender, EventArgs e)
        {
            if (!SecurityManager.HasSecurityManagement() || !ConnectionManager.DataSource.Security.IsChangePasswordAllowed)
            {
                return;
            }

            // The second argument is true when the current user's ServerUserType is Connection;
            // the third argument is null.
            var result = DialogHelper.RunSheetForController(new ChangePasswordViewController(DataSourceManager.DataSource.Security, DataSourceManager.DataSource.Security.GetUser().UserSecurity.ServerUserType == ServerUserType.Connection, null));
        }

        private void mnuCloseAll_Click(object sender, EventArgs e)
        {
            EmbeddedViewManager.CloseAllEmbeddedView();
        }

        private void mnuCloseCurrent_Click(object sender, EventArgs e)
        {
            // ActiveMdiChild is converted with as, so a child that is not an
            // IFormConnectionContainer reaches Close as null.
            EmbeddedViewManager.Close(EmbeddedViewManager.ActiveMdiChild as IFormConnectionContainer);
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
            UIManager.ShowDiagnostic();
        }

        private void mnuDownloads_Click(object sender, EventArgs e)
        {
            DownloadManager.SharedManager.ShowDownloadWindow();
        }

        private void mnuEmailSupport_Click(object sender, EventArgs e)
        {
            // OpenTicket receives a fixed application title; the thank-you message appears only
            // when it returns true.
            if (RDMOManager.OpenTicket("Remote Desktop Manager"))
            {
                UIManager.ShowMessage(MsgResources.YourTicketHasBeenSubmittedThankYou);
            }
        }

        /// <summary>
        /// Passes true to ExitApplication.
        /// </summary>
        private void mnuExit_Click(object sender, EventArgs e)
        {
            ActionManager.ExitApplication(true);
        }

        private void mnuExtensionsManager_Click(object sender, EventArgs e)
        {
            // The extensions manager controller is disposed by the using block once the sheet
            // returns.
            using (var form = new ExtensionsManagerViewController())
            {
                DialogHelper.RunSheetForController(form);
            }
        }

        private void mnuFavoriteConnection_Click(object sender, EventArgs e)
        {
            UIManager.ViewMode = ViewMode.FavoriteConnection;
        }

        /// <summary>
        /// Focuses the main form's filter when possible. When the filter cannot take focus and the
        /// application is not locked, a filter prompt appears instead.
        /// </summary>
        private void mnuFilterFocus_Click(object sender, EventArgs e)
        {
            var mainWindow = (UIManager.FrmMain as IMainForm);

            // When locked, this branch is skipped and FocusFilter is called even if CanFocusFilter
            // returned false.
            if (mainWindow.CanFocusFilter() == false && !LockService.IsLocked)
            {
                FilterPromptHelper.ShowFilterPrompt(true);

                return;
            }

            mainWindow.FocusFilter();
        }

        private void mnuFilterSearch_Click(object sender, EventArgs e)
        {
            FilterPromptHelper.ShowFilterPrompt(true);
        }

        private void mnuForceRefresh_Click(object sender, EventArgs e)
        {
            // Full refresh in RefreshConnectionsMode.Force; the plain Refresh item calls
            // RefreshConnections with no arguments.
            ActionManager.RefreshConnections(true, true, true, false, null, RefreshConnectionsMode.Force);
        }

        private void mnuForum_Click(object sender, EventArgs e)
        {
            ActionManager.ShowForum();
        }

        private void mnuGoOffline_Click(object sender, EventArgs e)
        {
            // Takes the current connection data source offline; SetFileConstrolStates then shows
            // Go online on its next pass.
            OfflineManager.GoOffline(ConnectionManager.DataSource);
        }

        private void mnuGoOnline_Click(object sender, EventArgs e)
        {
            OfflineManager.GoOnline();
        }

        private void mnuHelpOnlineOnClick(object sender, EventArgs eventArgs)
        {
            ActionManager.ShowHelp();
        }

        private void mnuHomePage_Click(object sender, EventArgs e)
        {
            ActionManager.ShowHome();
        }

        private void mnuLockApplication_Click(object sender, EventArgs e)
        {
            LockService.Lock();
        }

        private void MnuManagePassword_Click(object sender, EventArgs eventArgs)
        {
            // Hands the connection data source to the SQLite data source's password management;
            // the menu is visible only for that type.
            SQLiteConnectionDataSource.ManagePassword(ConnectionManager.DataSource);
        }

        private void mnuSELROVIAConnection_Click(object sender, EventArgs e)
        {
            UIManager.ViewMode = ViewMode.SELROVIAConnection;
        }

        private void mnuMultiVaultAdvancedSearch_Click(object sender, EventArgs e)
        {
            ActionManager.ShowMultiVaultAdvancedSearch();
        }

        /// <summary>
        /// Opens an embedded view describing the current connection data source. For sources that
        /// support HTML info, it adds refresh, mail and print buttons to the view's toolbar;
        /// otherwise it hides the toolbar.
        /// </summary>
        private void mnuMyDataSourceInfo_Click(object sender, EventArgs e)
        {
            if (ConnectionManager.DataSource == null)
            {
                return;
            }

            // CreateController may return an object that is not an IEmbeddedView. The as cast
            // turns that into null, and the default controller takes over.
            IEmbeddedView viewController = DataSourceInfoView.CreateController(ConnectionManager.DataSource) as IEmbeddedView;

            if (viewController == null)
            {
                viewController = new DefaultDataSourceInfoViewController(ConnectionManager.DataSource);
            }

            // Toolbar changes need the DataSourceInfoViewController type. For other controllers
            // this is null, and both branches below skip their toolbar work.
            var dataSourceInfoViewController = viewController as DataSourceInfoViewController;

            if (ConnectionManager.DataSource.SupportDataSourceInfoHtml)
            {
                // The local functions capture dataSourceInfoViewController, so each button acts on
                // this specific view instance.
                void refreshSender(object sender, EventArgs args)
                {
                    if (dataSourceInfoViewController == null)
                    {
                        return;
                    }

                    dataSourceInfoViewController.RefreshInformation();
                }

                // Exports the data source information, attaches it as DataSourceInfo.txt, and
                // sends it through RDMOManager. Thanks are shown only if sending returns true.
                void mailSender(object mailSender, EventArgs args)
                {
                    // A null or empty export stops here, so no empty attachment is sent.
                    string info = DataSourceInformationManager.Export(ConnectionManager.DataSource);

                    if (string.IsNullOrEmpty(info))
                    {
                        return;
                    }

                    // StringUtils.ToBytes turns the exported text into the attachment bytes.
                    var bytes = StringUtils.ToBytes(info);
                    var attachments = new List<RDMOEmailAttachment>();
                                
                    attachments.Add(new RDMOEmailAttachment { Name = "DataSourceInfo.txt", Bytes = bytes });

                    // The support message subject is the same resource string used for the menu
                    // item's text.
                    if (RDMOManager.SendSupportMessage(UIResources.mnuMyDataSourceInfo, attachments: attachments))
                    {
                        UIManager.ShowMessage(MsgResources.YourDataSourceInformationHasBeenSentForAnalysisThankYou);
                    }
                }

                // Writes the exported information to a temporary HTML file and opens it with the
                // web browser service.
                void printSender(object printSender, EventArgs args)
                {
                    string info = DataSourceInformationManager.Export(ConnectionManager.DataSource);

                    if (string.IsNullOrEmpty(info))
                    {
                        return;
                    }

                    // GetTempFileName creates a unique temporary file, and ChangeExtension derives
                    // an .html path from it. Example: tmpA1B2.tmp becomes tmpA1B2.html, and the
                    // UTF-8 export is written to that second path.
                    var path = Path.GetTempFileName();

                    path = Path.ChangeExtension(path, "html");
                    File.WriteAllText(path, info, Encoding.UTF8);
                    WebBrowserService.OpenBrowser(path);
                }

                // The buttons are added only when the controller has a Toolbar, and each
                // AddActionButton result is kept for the change handler below.
                if (dataSourceInfoViewController != null)
                {
                    if (dataSourceInfoViewController.Toolbar != null)
                    {
                        var refreshButton = dataSourceInfoViewController.Toolbar.AddActionButton(refreshSender, NSImage.ImageNamed(NSImageName.RefreshFreestandingTemplate), UIResources.butRefresh);
                        
                        var mailButton = dataSourceInfoViewController.Toolbar.AddActionButton(mailSender, Resources.MailTemplate, UIResources.mnuContactMail);

                        var printButton = dataSourceInfoViewController.Toolbar.AddActionButton(printSender, Resources.PrinterTemplate, UIResources.lblPrint);

                        // Subscribed to DataSourceChanged so the buttons track whether the view
                        // still shows the active connection data source.
                        void DataSourceChange(object sender, EventArgs args)
                        {
                            // Reference equality with ConnectionManager.DataSource. After the user
                            // switches data sources the view's source no longer matches, and all
                            // three buttons are disabled.
                            var isSupported = dataSourceInfoViewController.DataSource == ConnectionManager.DataSource;

                            if (refreshButton != null)
                            {
                                refreshButton.Enabled = isSupported;
                            }

                            if (mailButton != null)
                            {
                                mailButton.Enabled = isSupported;
                            }

                            if (printButton != null)
                            {
                                printButton.Enabled = isSupported;
                            }
                        }

                        if (dataSourceInfoViewController != null)
                        {
                            // This handler is attached once per opened view and captures that
                            // view's three buttons.
                            dataSourceInfoViewController.DataSourceChanged += DataSourceChange;
                        }
                    }
                }
            }
            else
            {
                // Without HTML support there are no actions to offer, so the toolbar is hidden
                // rather than left empty.
                if (dataSourceInfoViewController != null)
                {
                    if (dataSourceInfoViewController.Toolbar != null)
                    {
                        dataSourceInfoViewController.Toolbar.Hidden = true;
                    }
                }
            }

            // Opens the view as an embedded view with the data source's small image; the arguments
            // after the controller are passed as literals.
            var result = EmbeddedViewManager.Open(null, viewController, false, OpenConnectionMode.Default, false, ConnectionManager.DataSource.ImageSmall, true);

        }

        private void mnuMyDefaultCredentials_Click(object sender, EventArgs e)
        {
            ActionManager.EditMyPersonalCredentials();
        }

        private void mnuMyDefaultPrivateKey_Click(object sender, EventArgs e)
        {
            ActionManager.EditMyPersonalPrivateKey();
        }

        private void MnuMyInventory_Click(object sender, EventArgs e)
        {
            // Starts an inventory report titled with the menu text, the marker "__INVENTORY__",
            // four empty strings, true, and a new RemoteCommandConnection.
            SessionToolManager.StartInventoryReport(UIResources.mnuMyInventory, "__INVENTORY__", string.Empty, string.Empty, string.Empty, string.Empty, true, new RemoteCommandConnection());
        }

        private void mnuShowDashlaneMyAccountSettings_Click(object sender, EventArgs e)
        {
            UIService.ShowDashlaneMyAccountSettings();
        }

        private void mnuOpenedConnection_Click(object sender, EventArgs e)
        {
            UIManager.ViewMode = ViewMode.OpenedConnection;
        }

        private void mnuOpenedConnectionGlobal_Click(object sender, EventArgs e)
        {
            // The opened-sessions source is set to Global first, and then the view mode switches
            // to Opened.
            DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationOpenedSessionsViewController.OpenedConnectionSource = OpenedConnectionSource.Global;
            UIManager.ViewMode = ViewMode.OpenedConnection;
        }

        private void mnuOpenedConnectionLocal_Click(object sender, EventArgs e)
        {
            DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationOpenedSessionsViewController.OpenedConnectionSource = OpenedConnectionSource.Local;
            UIManager.ViewMode = ViewMode.OpenedConnection;
        }

        private void mnuOptions_Click(object sender, EventArgs e)
        {
            ActionManager.ShowOptions();
        }

        private void mnuPackDataSource_Click(object sender, EventArgs e)
        {
            PackDataSourceManager.ShowPackDataSource();
        }

        private void mnuPassPortalAccount_Click(object sender, EventArgs e)
        {
            // Like the PSM handler, this also returns when policy disables My account settings.
            // Unlike it, the controller is disposed by using instead of released.
            if (!RegistrationManager.ValidateEnterprise() || PolicyManager.Policy.DisableMyAccountSettings)
            {
                return;
            }

            using (var viewController = new PassPortalMyAccountSettingsViewController())
            {
                var result = DialogHelper.RunSheetForController(viewController);
            }
        }

        private void mnuPasswordAnalyzer_Click(object sender, EventArgs e)
        {
            ActionManager.ShowPasswordAnalyzer();
        }

        private void mnuPersonalConnection_Click(object sender, EventArgs e)
        {
            UIManager.ViewMode = ViewMode.PersonalConnection;
        }

        private void mnuOneDriveMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // The controller is created outside the try, and the finally block calls Release after
            // the sheet closes, even if it throws.
            var viewController = new OneDriveMyAccountSettingsViewController();

            try
            {
                var result = DialogHelper.RunSheetForController(viewController);
            }
            finally
            {
                // Release is called here, where the using-based handlers rely on disposal instead.
                viewController.Release();
            }
        }

        private void mnuPasswordStateMyAccountSettings_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            using (var viewController = new PasswordStateMyAccountSettingsViewController())
            {
                var result = DialogHelper.RunSheetForController(viewController);
            }
        }

        private void mnuShowRSASecurIDMyAccountSettings_Click(object sender, EventArgs e)
        {
            UIService.ShowRSASecurIDMyAccountSettings();
        }

        private void mnuPleasantPasswordServerAccount_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            // This provider's controller is constructed with a null argument and disposed after
            // the sheet.
            using (var viewController = new PleasantPasswordServerMyAccountSettingsViewController(null))
            {
                var result = DialogHelper.RunSheetForController(viewController);
            }
        }

        private void mnuPMProUserSettingsManager_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            using (var viewController = new PMProMyAccountSettingsViewController())
            {
                DialogHelper.RunSheetForController(viewController);
            }
        }

        private void mnuProfiler_Click(object sender, EventArgs e)
        {
            ProfileManager.ShowViewer();
        }

        private void MnuRDMOBackupExecuteOnClick(object sender, EventArgs e)
        {
            ActionManager.ExecuteBackup();
        }

        private void MnuRDMOBackupRestoreOnClick(object sender, EventArgs e)
        {
            ActionManager.ShowBackupRestoreWizard();
        }

        private void MnuRdmoBackupViewHistoryOnClick(object sender, EventArgs eventArgs)
        {
            ActionManager.ShowBackupHistory();
        }

        private void MnuRDMOBackupViewSubscriptionOnClick(object sender, EventArgs e)
        {
            var result = ActionManager.ViewBackupSubscription();
        }

        private void MnuRDMOCreateAccountOnClick(object sender, EventArgs e)
        {
            ActionManager.CreateRDMOAccount();
        }

        private void MnuRDMOEditAccountOnClick(object sender, EventArgs e)
        {
            ActionManager.RDMOEditAccount();
        }

        /// <summary>
        /// Logs in to RDMO. The argument to RDMOLogin is true when the stored account username is
        /// null or whitespace. After a successful login, the proxy's email is stored as the RDMO
        /// username.
        /// </summary>
        private void MnuRdmoLoginOnClick(object sender, EventArgs eventArgs)
        {
            try
            {
                // The flag is set only for the duration of the login call.
                RDMOManager.DisableGoOfflineFromLucidLogin = true;

                // On failure an error is shown and the method returns, but the finally block still
                // clears the flag first.
                if (!ActionManager.RDMOLogin(string.IsNullOrWhiteSpace(OptionManager.Options.DaldevelAccountUsername)))
                {
                    var result = UIManager.ShowErrorMessage(MsgResources.UnableToLoginPleaseVerifyYourInternetConnection);

                    return;
                }
            }
            finally
            {
                RDMOManager.DisableGoOfflineFromLucidLogin = false;
            }

            // Runs only after a successful login. An empty or null email leaves the stored
            // RDMOUserName unchanged.
            var username = RDMOManager.WebProxy.Email;

            if (!string.IsNullOrEmpty(username))
            {
                OptionManager.Options.RDMOUserName = username;
            }
        }

        /// <summary>
        /// Handler for the backup submenu's logout item.
        /// </summary>
        private void MnuRdmoLogoutOnClick(object sender, EventArgs eventArgs)
        {
            ActionManager.RDMOLogout();
        }

        /// <summary>
        /// Handler for the RDMO submenu's logout item; same call as the backup variant.
        /// </summary>
        private void MnuRDMOLogoutOnClick(object sender, EventArgs e)
        {
            ActionManager.RDMOLogout();
        }

        private void mnuRefresh_Click(object sender, EventArgs e)
        {
            ActionManager.RefreshConnections();
        }

        private void mnuRegisterVersion_Click(object sender, EventArgs e)
        {
            ActionManager.RegisterVersion();
        }

        private void mnuReports_Click(object sender, EventArgs e)
        {
            ReportManager.SelectReport();
        }

        private void mnuRepository_Click(object sender, EventArgs e)
        {
            ActionManager.EditRepositories();
        }

        /// <summary>
        /// Resets the main window layout in a fixed sequence: reinitialize the window, relocate the
        /// data source, repository and navigation tab elements, set toolbar visibility, refresh the
        /// view, then refresh the split tab container's display.
        /// </summary>
        private void mnuResetLayout_Click(object sender, EventArgs e)
        {
            // The last call in this sequence casts FrmMain to MainWindowController to reach its
            // SplitableTabContainerViewController.
            UIManager.FrmMain.ReinitializeWindow();
            UIManager.FrmMain.UpdateDataSourceAndRepositoryLocation();
            UIManager.FrmMain.UpdateNavigationTabLocation();
            UIManager.FrmMain.SetToolbarItemsVisibility();
            UIManager.FrmMain.RefreshView(true);

            (UIManager.FrmMain as MainWindowController).SplitableTabContainerViewController.RefreshDisplay();
        }

        private void mnuRoles_Click(object sender, EventArgs e)
        {
            ActionManager.EditRoles();
        }

        private void mnuRootSettings_Click(object sender, EventArgs e)
        {
            ActionManager.EditRootSettings();
        }

        private void mnuShowNotifications_Click(object sender, EventArgs e)
        {
            // The as cast plus ?. means nothing happens when the main form is not a
            // MainWindowController.
            var mainWindow = (UIManager.FrmMain as MainWindowController);

            mainWindow?.ShowNotificationsWindow();
        }

        /// <summary>
        /// Runs without an edition check, unlike most other provider handlers.
        /// </summary>
        private void mnuSecretServerAccount_Click(object sender, EventArgs e)
        {
            var result = DialogHelper.RunSheetForController(new SecretServerMyAccountSettingsViewController());
        }

        private void mnuSecurityGroups_Click(object sender, EventArgs e)
        {
            ActionManager.EditSecurityGroups();
        }

        /// <summary>
        /// The security provider editor is enterprise-only and receives the current connection data
        /// source.
        /// </summary>
        private void mnuSecurityProvider_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            var result = DialogHelper.RunSheetForController(new SecurityProviderViewController(ConnectionManager.DataSource));
        }

        private void mnuTeamPassSettingsManager_Click(object sender, EventArgs e)
        {
            if (!Kernel.RegistrationService.ValidateEnterprise())
            {
                return;
            }

            var result = DialogHelper.RunSheetForController(new TeamPassMyAccountSettingsViewController());
        }

        private void mnuTemplates_Click(object sender, EventArgs e)
        {
            ActionManager.EditTemplates();
        }

        private void MnuToggleDashboardClick(object sender, EventArgs e)
        {
            UIManager.FrmMain.ToggleDashboard();
        }

        private void MnuToggleNavigationClick(object sender, EventArgs e)
        {
            UIManager.FrmMain.ToggleNavigation();
        }

        private void MnuTrpPlayer_Click(object sender, EventArgs e)
        {
            ActionManager.ShowTrpPlayer();
        }

        /// <summary>
        /// Sends the clipboard contents as keystrokes to the current embedded view.
        /// </summary>
        private void MnuTypeClipboard_Click(object sender, EventArgs e)
        {
            // The current view is focused first, so the keystrokes sent later target it.
            EmbeddedViewManager.FocusCurrentView();

            // After a 500 ms delay, the continuation hands the send to ThreadManager.Invoke.
            // ContinueWith with no scheduler normally runs on a thread-pool thread, so the send is
            // marshalled through ThreadManager instead of running there.
            Task.Delay(500).ContinueWith(task => ThreadManager.Invoke(() => SendKeyManager.SendClipboard()));
        }

        private void MnuLicense_Click(object sender, EventArgs e)
        {
            ActionManager.ManageLicenses();
        }

        private void MnuTransferToRepository_Click(object sender, EventArgs e)
        {
            ActionManager.TransferToRepository(UIManager.FrmMain);
        }

        private void mnuUsers_Click(object sender, EventArgs e)
        {
            ActionManager.EditUsers();
        }

        private void mnuViewDeleted_Click(object sender, EventArgs e)
        {
            ActionManager.ViewDeletedSessions();
        }

        private void mnuViewLog_Click(object sender, EventArgs e)
        {
            ActionManager.ViewApplicationLog();
        }

        private void mnuViewSessionLogs_Click(object sender, EventArgs e)
        {
            SessionLogsManager.ShowSessionLogsWindow();
        }

        /// <summary>
        /// Runs the workspace whose name is stored in the clicked item's Tag.
        /// </summary>
        private void Workspace_Click(object sender, EventArgs e)
        {
            var senderMenu = sender as IToolStripMenuItem;

            if (senderMenu == null)
            {
                return;
            }

            // A non-string Tag becomes null through the as cast. If no workspace is found for the
            // name, the method returns without running anything.
            var workspace = WorkspaceManager.GetWorkspace(senderMenu.Tag as string);

            if (workspace == null)
            {
                return;
            }

            WorkspaceManager.ExecuteWorkspace(workspace);
        }

        /// <summary>
        /// Replaces DropDownItems with a new list: the email row, the name row,
        /// sepRDMOBackupEnriched, then the items that InitRDMOBackupMenus added. The two rows get a
        /// Command with only a Target and are marked informative. SetAdditionalFileConstrolStates
        /// fills in their text.
        /// </summary>
        private void EnrichRDMOBackupMenu()
        {
            // The new list is built from the current DropDownItems, so this must run after they
            // are populated.
            this.MnuRDMOBackup.DropDownItems = new List<ToolStripMenuItem>
            {
                this.MnuRDMOBackupAccountEmail,
                this.MnuRDMOBackupAccountName,
                this.sepRDMOBackupEnriched
            }.Concat(this.MnuRDMOBackup.DropDownItems).ToList();

            // No Handler is set for the account rows, and SetAdditionalFileConstrolStates keeps
            // them disabled.
            this.MnuRDMOBackupAccountEmail.Name = "mnuRDMOBackupAccountEmail";
            this.MnuRDMOBackupAccountEmail.Command = new Command { Target = this };
            this.MnuRDMOBackupAccountEmail.IsInformative = true;

            this.MnuRDMOBackupAccountName.Name = "mnuRDMOBackupAccountName";
            this.MnuRDMOBackupAccountName.Command = new Command { Target = this };
            this.MnuRDMOBackupAccountName.IsInformative = true;
        }

        /// <summary>
        /// Declared after the methods that use them, but C# runs every instance field initializer
        /// before the constructor body, so these exist when EnrichRDMOMenu runs.
        /// </summary>
        public readonly ToolStripMenuItem MnuRDMOAccountEmail = new ToolStripMenuItem();

        public readonly ToolStripMenuItem MnuRDMOAccountName = new ToolStripMenuItem();

        /// <summary>
        /// The automatic sign-in toggle is appended at the end of the RDMO submenu, and its check
        /// mark mirrors the RDMOAutomaticSignIn option.
        /// </summary>
        public readonly ToolStripMenuItem MnuRDMOAutomaticSignIn = new ToolStripMenuItem();

        /// <summary>
        /// The backup submenu's own email and name rows, separate objects from the RDMO submenu's
        /// rows but filled with the same text.
        /// </summary>
        public readonly ToolStripMenuItem MnuRDMOBackupAccountEmail = new ToolStripMenuItem();

        public readonly ToolStripMenuItem MnuRDMOBackupAccountName = new ToolStripMenuItem();

        /// <summary>
        /// These separators frame the account rows and the automatic sign-in item, and they are
        /// visible only while logged in.
        /// </summary>
        private readonly ToolStripSeparator sepRDMOBackupEnriched = new ToolStripSeparator();

        private readonly ToolStripSeparator sepRDMOEnriched = new ToolStripSeparator();

        private readonly ToolStripSeparator sepRDMOEnriched2 = new ToolStripSeparator();

        /// <summary>
        /// The final RDMO order is: email, name, sepRDMOEnriched, login, logout, sepRDMO, create
        /// account, edit account, sepRDMOEnriched2, automatic sign-in.
        /// </summary>
        private void EnrichRDMOMenu()
        {
            // Prefix, existing items and suffix are concatenated into a new list that replaces
            // DropDownItems.
            this.MnuRDMO.DropDownItems = new List<ToolStripMenuItem>
            {
                this.MnuRDMOAccountEmail,
                this.MnuRDMOAccountName,
                this.sepRDMOEnriched,
            }.Concat(this.MnuRDMO.DropDownItems).Concat(new List<ToolStripMenuItem>
            {
                this.sepRDMOEnriched2,
                this.MnuRDMOAutomaticSignIn
            }).ToList();

            this.MnuRDMOAccountEmail.Name = "mnuRDMOAccountEmail";
            this.MnuRDMOAccountEmail.Command = new Command { Target = this };
            this.MnuRDMOAccountEmail.IsInformative = true;

            this.MnuRDMOAccountName.Name = "mnuRDMOAccountName";
            this.MnuRDMOAccountName.Command = new Command { Target = this };
            this.MnuRDMOAccountName.IsInformative = true;

            // Only this enriched item has a Handler; the two account rows are display-only.
            this.MnuRDMOAutomaticSignIn.Name = "mnuRDMOAutomaticSignIn";
            this.MnuRDMOAutomaticSignIn.Text = UIResources.mnuAutomaticSignIn;
            this.MnuRDMOAutomaticSignIn.Command = new Command {Target = this, Handler = this.MnuRDMOAutomaticSignInClick};
        }

        /// <summary>
        /// Flips the check mark, then stores and saves it as the RDMOAutomaticSignIn option.
        /// </summary>
        private void MnuRDMOAutomaticSignInClick(object sender, EventArgs args)
        {
            // The new state is taken from the item itself, so a click on an unchecked item saves
            // true.
            this.MnuRDMOAutomaticSignIn.Checked = !this.MnuRDMOAutomaticSignIn.Checked;

            // SaveOptions follows right after, so the change is saved immediately.
            OptionManager.Options.RDMOAutomaticSignIn = this.MnuRDMOAutomaticSignIn.Checked;
            OptionManager.SaveOptions();
        }

        /// <summary>
        /// Maintains the RDMO and backup account rows, their separators and the automatic sign-in
        /// item, all keyed on RDMOManager.IsLogged.
        /// </summary>
        private void SetAdditionalFileConstrolStates()
        {
            // Account info is fetched only while logged in; when logged out, the rows are hidden
            // below and their old text stays.
            if (RDMOManager.IsLogged)
            {
                // Visible is false only on the first pass after login, since it is set true
                // further down. Trace: a logout pass hides the row, the next login pass fetches
                // and fills the text, and later passes skip the fetch.
                if (!this.MnuRDMOAccountEmail.Visible)
                {
                    // A single GetAccountInfo result fills both the RDMO rows and the backup rows.
                    var accountInfo = RDMOManager.GetAccountInfo();

                    // When no account info is returned, all four rows are blanked rather than left
                    // with a previous account's values.
                    if (accountInfo == null)
                    {
                        this.MnuRDMOAccountEmail.Text = string.Empty;
                        this.MnuRDMOAccountName.Text = string.Empty;
                        this.MnuRDMOBackupAccountEmail.Text = string.Empty;
                        this.MnuRDMOBackupAccountName.Text = string.Empty;
                    }
                    else
                    {
                        this.MnuRDMOAccountEmail.Text = accountInfo.Email;
                        // The name row joins FirstName and LastName with one space; for example
                        // "A" and "B" give "A B".
                        this.MnuRDMOAccountName.Text = accountInfo.FirstName + " " + accountInfo.LastName;
                        this.MnuRDMOBackupAccountEmail.Text = accountInfo.Email;
                        this.MnuRDMOBackupAccountName.Text = accountInfo.FirstName + " " + accountInfo.LastName;
                    }
                }
            }

            // The separators and rows follow IsLogged, so they appear and disappear together with
            // the logout items.
            this.sepRDMOEnriched.Visible = RDMOManager.IsLogged;
            this.MnuRDMOAccountEmail.Visible = RDMOManager.IsLogged;
            // Account rows are disabled, so they show information but cannot be chosen.
            this.MnuRDMOAccountEmail.Enabled = false;

            this.MnuRDMOAccountName.Visible = RDMOManager.IsLogged;
            this.MnuRDMOAccountName.Enabled = false;
            
            this.sepRDMOEnriched2.Visible = RDMOManager.IsLogged;

            this.MnuRDMOAutomaticSignIn.Visible = RDMOManager.IsLogged;
            this.MnuRDMOAutomaticSignIn.Enabled = RDMOManager.IsLogged;
            // Checked is reloaded from the options on every pass, so it matches the saved setting,
            // including after MnuRDMOAutomaticSignInClick toggles it.
            this.MnuRDMOAutomaticSignIn.Checked = OptionManager.Options.RDMOAutomaticSignIn;

            // The backup submenu's rows and separator follow the same IsLogged rule as the RDMO
            // submenu.
            this.sepRDMOBackupEnriched.Visible = RDMOManager.IsLogged;

            this.MnuRDMOBackupAccountEmail.Visible = RDMOManager.IsLogged;
            this.MnuRDMOBackupAccountEmail.Enabled = false;

            this.MnuRDMOBackupAccountName.Visible = RDMOManager.IsLogged;
            this.MnuRDMOBackupAccountName.Enabled = false;
        }
    }
}
