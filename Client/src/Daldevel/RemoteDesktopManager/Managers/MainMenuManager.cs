/*
 * Builds the object model of the main menu: one readonly field per menu item, each created with
 * its control kind, and a constructor that runs one Init method per top-level menu. Each Init
 * method gives its items an icon key from SvgNames, a Name string, display text from resource
 * classes, and usually an ActionState from ActionStateManager. It also nests items into drop-down
 * collections of groups. Field and property initializers run before the constructor body, so every
 * item and both session menu managers exist before any Init method links them. Some items appear
 * in more than one list, or are set up in one Init method and listed in another.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Extension;
using Daldevel.RemoteDesktopManager.Properties;
using Client.ViewModels.Controls.ConnectionControl;
using Client.Views.Controls;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class MainMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Every item is a readonly field created once with the manager, so any list that holds it
        /// holds this same object for the manager's life. The constructor argument fixes the
        /// control kind: most fields are plain buttons, and a few are radio or toggle kinds.
        /// </summary>
        public readonly ControlActionButton MnuAbout = new (ControlType.Button);
        public readonly ControlActionButton MnuAdmin = new (ControlType.Button);
        public readonly ControlActionButton MnuAdvancedSearch = new (ControlType.Button);
        public readonly ControlActionButton MnuQuickSearch = new (ControlType.Button);
        public readonly ControlActionButton MnuFilterSearch = new(ControlType.Button);
        public readonly ControlActionButton MnuAllConnection = new (ControlType.Button);
        public readonly ControlActionButton MnuBroadcastAll = new (ControlType.Button);
        public readonly ControlActionButton MnuBroadcastRemoveAll = new (ControlType.Button);
        public readonly ControlActionButton MnuBitWardenAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuCentrifyAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuChangeDataSource = new (ControlType.Button);
        public readonly ControlActionButton MnuChangePassword = new (ControlType.Button);
        public readonly ControlActionButton MnuChangeHistory = new (ControlType.Button);
        public readonly ControlActionButton MnuChangeMasterKey = new(ControlType.Button);
        public readonly ControlActionButton MnuCheckVersion = new (ControlType.Button);
        public readonly ControlActionButton MnuCloseAll = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark1 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark2 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark3 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark4 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark5 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark6 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark7 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark8 = new (ControlType.Button);
        public readonly ControlActionButton MnuBookMark9 = new (ControlType.Button);
        public readonly ControlActionButton MnuCertificates = new (ControlType.Button);
        public readonly ControlActionButton MnuCloseCurrent = new (ControlType.Button);
        public readonly ControlActionButton MnuConvertTo = new (ControlType.Button);
        public readonly ControlActionButton MnuCyberArkAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuCyberArkAimAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuCyberArkPSMServerAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuDashlaneMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuDataSourceMFA = new (ControlType.Button);
        /// <summary>
        /// This radio item and MnuLocalSaveLocation are the only two entries in MnuSaveLocation's
        /// single group. Unlike most items, they get only a Name and a Text in InitFileMenus, with
        /// no icon key and no ActionState.
        /// </summary>
        public readonly ControlActionButton MnuDataSourceSaveLocation = new (ControlType.Radio);
        public readonly ControlActionButton MnuDatabaseSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuDataSourcePermissions = new (ControlType.Button);
        public readonly ControlActionButton MnuDataSources = new (ControlType.Button);
        public readonly ControlActionButton MnuDefaultCredentialTypeTemplates = new (ControlType.Button);
        public readonly ControlActionButton MnuDefaultGroupTypeTemplates = new (ControlType.Button);
        public readonly ControlActionButton MnuDefaultSessionTypeTemplates = new (ControlType.Button);
        public readonly ControlActionButton MnuDefaultSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuDiagnostic = new (ControlType.Button);
        public readonly ControlActionButton MnuDownloads = new (ControlType.Button);
        public readonly ControlActionButton MnuDPSCredentialsAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuOnePasswordAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuEmailSupport = new (ControlType.Button);
        public readonly ControlActionButton MnuEntryImageManagement = new (ControlType.Button);
        public readonly ControlActionButton MnuExit = new (ControlType.Button);
        public readonly ControlActionButton MnuExport = new (ControlType.Button);
        public readonly ControlActionButton MnuExportAllVaults = new (ControlType.Button);
        public readonly ControlActionButton MnuExtensionsManager = new (ControlType.Button);
        public readonly ControlActionButton MnuExtract = new(ControlType.Button);
        public readonly ControlActionButton MnuFavoriteConnection = new (ControlType.Button);
        public readonly ControlActionButton MnuFile = new (ControlType.Button);
        public readonly ControlActionButton MnuFindQuickly = new (ControlType.Button);
        public readonly ControlActionButton MnuForceRefresh = new (ControlType.Button);
        public readonly ControlActionButton MnuDevoForum = new (ControlType.Button);
        public readonly ControlActionButton MnuGoOffline = new(ControlType.Button);
        public readonly ControlActionButton MnuGoogleDriveAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuGoOnline = new(ControlType.Button);
        public readonly ControlActionButton MnuHashiCorpAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuHelp = new (ControlType.Button);
        /// <summary>The developer tools page (the main menu shows it on development computers only).</summary>
        public readonly ControlActionButton MnuDevTools = new (ControlType.Button);
        public readonly ControlActionButton MnuDevoDocumentation = new (ControlType.Button);
        public readonly ControlActionButton MnuHomePage = new (ControlType.Button);
        public readonly ControlActionButton MnuKnowledgeBase = new (ControlType.Button);
        /// <summary>
        /// This is the other radio choice under MnuSaveLocation. Its Name is the literal
        /// "mnuLocalSaveLocation", so renaming this field leaves that string as it is.
        /// </summary>
        public readonly ControlActionButton MnuLocalSaveLocation = new (ControlType.Radio);
        public readonly ControlActionButton MnuHubCredentialsMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuHubPersonnalCredentialsMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuImport = new (ControlType.Button);
        public readonly ControlActionButton MnuImportMultipleVaults = new (ControlType.Button);
        public readonly ControlActionButton MnuAzureKeyVaultMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuAzureMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuKeeperMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuKeePassMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuBRAROVANPrilegiedAccountMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuKeyAgent = new (ControlType.Button);
        public readonly ControlActionButton MnuLastPastMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuLayout = new (ControlType.Button);
        /// <summary>
        /// This toggle and MnuLayoutTopBar form the second group of MnuLayout's drop-down.
        /// InitWindowMenus gives both an icon, a Name and a Text, but no ActionState.
        /// </summary>
        public readonly ControlActionButton MnuLayoutStatusBar = new (ControlType.Toggle);
        public readonly ControlActionButton MnuLayoutTopBar = new (ControlType.Toggle);
        public readonly ControlActionButton MnuLockApplication = new (ControlType.Button);
        public readonly ControlActionButton MnuLogOffDataSource = new (ControlType.Button);
        public readonly ControlActionButton MnuManageBroadcast = new (ControlType.Button);
        public readonly ControlActionButton MnuManageMasterkey = new (ControlType.Button);
        public readonly ControlActionButton MnuSELROVIAConnection = new (ControlType.Button);
        public readonly ControlActionButton MnuMultiVaultAdvancedSearch = new (ControlType.Button);
        public readonly ControlActionButton MnuMessageList = new (ControlType.Button);
        public readonly ControlActionButton MnuMigrateCustomImages = new (ControlType.Button);
        public readonly ControlActionButton MnuNewMessage = new (ControlType.Button);
        public readonly ControlActionButton MnuNetworkScan = new (ControlType.Button);
        public readonly ControlActionButton MnuMyAccountInfo = new (ControlType.Button);
        public readonly ControlActionButton MnuMyDataSourceInfo = new (ControlType.Button);
        public readonly ControlActionButton MnuMyDefaultCredentials = new (ControlType.Button);
        public readonly ControlActionButton MnuMyDefaultPrivateKey = new (ControlType.Button);
        public readonly ControlActionButton MnuUserSpecificSettingsList = new (ControlType.Button);
        public readonly ControlActionButton MnuLocalSpecificSettingsList = new (ControlType.Button);
        public readonly ControlActionButton MnuMyInventory= new (ControlType.Button);
        public readonly ControlActionButton MnuOneDriveMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuOpenedConnection = new (ControlType.Button);
        public readonly ControlActionButton MnuOpenedConnectionGlobal = new (ControlType.Button);
        public readonly ControlActionButton MnuOpenedConnectionLocal = new (ControlType.Button);
        public readonly ControlActionButton MnuOptions = new (ControlType.Button);
        public readonly ControlActionButton MnuPackDataSource = new (ControlType.Button);
        public readonly ControlActionButton MnuEntrySecurityAnalyzer = new (ControlType.Button);
        public readonly ControlActionButton MnuPasswordAnalyzer = new (ControlType.Button);
        public readonly ControlActionButton MnuPasswordGenerator = new (ControlType.Button);
        public readonly ControlActionButton MnuPasswordTemplate = new (ControlType.Button);
        public readonly ControlActionButton MnuPersonalConnection = new (ControlType.Button);
        public readonly ControlActionButton MnuGlobalVault = new (ControlType.Button);
        public readonly ControlActionButton MnuMoreReports = new (ControlType.Button);
        public readonly ControlActionButton MnuPamVault = new (ControlType.Button);
        public readonly ControlActionButton MnuPassPortalAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuPasswordStateMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuPleasantPasswordServerAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuPMProUserSettingsManager = new (ControlType.Button);
        public readonly ControlActionButton MnuMyPrivilegedAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuProfiler = new (ControlType.Button);
        public readonly ControlActionButton MnuQuickConnect = new (ControlType.Button);
        /// <summary>
        /// MnuRDMO's drop-down is built in InitRDMOMenus. Its third group is an empty collection.
        /// </summary>
        public readonly ControlActionButton MnuRDMO = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOBackup = new (ControlType.Button);
        /// <summary>The backup menu, under the name the main menu and ribbon decorators read.</summary>
        public ControlActionButton MnuBackup => MnuRDMOBackup;
        public readonly ControlActionButton MnuRDMOBackupExecute = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOBackupLogin = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOBackupLogout = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOBackupRestore = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOBackupViewHistory = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOBackupViewSubscription = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOApplicationPassword = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOCreateAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOEditAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOLogin = new (ControlType.Button);
        public readonly ControlActionButton MnuRDMOLogout = new (ControlType.Button);
        public readonly ControlActionButton MnuRSASecurIDMyAccountSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuRefresh = new (ControlType.Button);
        public readonly ControlActionButton MnuReports = new (ControlType.Button);
        public readonly ControlActionButton MnuMigrateToHub = new (ControlType.Button);
        public readonly ControlActionButton MnuRepository = new (ControlType.Button);
        public readonly ControlActionButton MnuBusinessUnits = new (ControlType.Button);
        public readonly ControlActionButton MnuResetLayout = new (ControlType.Button);
        public readonly ControlActionButton MnuRoles = new (ControlType.Button);
        public readonly ControlActionButton MnuRootSettings = new (ControlType.Button);
        public readonly ControlActionButton MnuSecretServerAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuSecurityProvider = new (ControlType.Button);
        public readonly ControlActionButton MnuSecurityDashboard = new (ControlType.Button);
        public readonly ControlActionButton MnuSaveLocation = new (ControlType.Button);
        public readonly ControlActionButton MnuShowNotifications = new (ControlType.Button);
        public readonly ControlActionButton MnuShowSurvey = new (ControlType.Button);
        public readonly ControlActionButton MnuSSHKeyGenerator = new (ControlType.Button);
        public readonly ControlActionButton MnuSubConnection = new (ControlType.Button);
        public readonly ControlActionButton MnuSupport = new (ControlType.Button);
        public readonly ControlActionButton MnuTeamPassSettingsManager = new (ControlType.Button);
        public readonly ControlActionButton MnuTemplate = new (ControlType.Button);
        public readonly ControlActionButton MnuTemplates = new(ControlType.Button);
        public readonly ControlActionButton MnuEntryTemplates = new(ControlType.Button);
        public readonly ControlActionButton MnuTerminal = new(ControlType.Button);
        /// <summary>
        /// This toggle is configured in InitToolsMenus but listed in the first group of MnuWindow's
        /// drop-down. The window menu therefore shows an item whose text and icon come from another
        /// Init method.
        /// </summary>
        public readonly ControlActionButton MnuThumbnail = new (ControlType.Toggle);
        /// <summary>
        /// This toggle and MnuToggleNavigation get their icon, Name and Text in InitViewMenus. They
        /// are listed beside MnuThumbnail in the window menu, and none of the three gets an
        /// ActionState here.
        /// </summary>
        public readonly ControlActionButton MnuToggleDashboard = new (ControlType.Toggle);
        public readonly ControlActionButton MnuToggleNavigation = new (ControlType.Toggle);
        public readonly ControlActionButton MnuTools = new (ControlType.Button);
        public readonly ControlActionButton MnuTransferToRepository = new(ControlType.Button);
        public readonly ControlActionButton MnuTrpPlayer = new (ControlType.Button);
        public readonly ControlActionButton MnuTlsDiagnostics = new (ControlType.Button);
        public readonly ControlActionButton MnuPortGenerator = new (ControlType.Button);
        public readonly ControlActionButton MnuTypeClipboard = new(ControlType.Button);
        public readonly ControlActionButton MnuUsers = new(ControlType.Button);
        public readonly ControlActionButton MnuLicense = new(ControlType.Button);
        public readonly ControlActionButton MnuView = new (ControlType.Button);
        public readonly ControlActionButton MnuViewConnectionLogGlobal = new(ControlType.Button);
        public readonly ControlActionButton MnuViewAdministrationLogs = new(ControlType.Button);
        public readonly ControlActionButton MnuViewConnectionLogLocal = new(ControlType.Button);
        public readonly ControlActionButton MnuViewCredentials = new (ControlType.Button);
        public readonly ControlActionButton MnuViewDeleted = new(ControlType.Button);
        public readonly ControlActionButton MnuViewLog = new (ControlType.Button);
        public readonly ControlActionButton MnuViewPamDashboard = new(ControlType.Button);
        public readonly ControlActionButton MnuViewPlayList = new (ControlType.Button);
        public readonly ControlActionButton MnuViewSessionLogs = new (ControlType.Button);
        public readonly ControlActionButton MnuViewTodoGlobal = new (ControlType.Button);
        public readonly ControlActionButton MnuWindow = new (ControlType.Button);
        public readonly ControlActionButton MnuWorkspaces = new (ControlType.Button);
        public readonly ControlActionButton MnuWorkspacesCreate = new (ControlType.Button);
        public readonly ControlActionButton MnuWorkspacesManage = new (ControlType.Button);
        public readonly ControlActionButton MnuHubPamAccount = new (ControlType.Button);
        public readonly ControlActionButton MnuDevoAcademy = new (ControlType.Button);
        public readonly ControlActionButton MnuDevoBlog = new (ControlType.Button);
        public readonly ControlActionButton MnuRequestFeature = new (ControlType.Button);
        public readonly ControlActionButton MnuProductInsights = new (ControlType.Button);
        public readonly ControlActionButton MnuWhatsNew = new (ControlType.Button);
        public readonly ControlActionButton MnuPrivilegedSessionMonitoring = new(ControlType.Button);

        /// <summary>
        /// Property initializers run before the constructor body, so these managers already exist
        /// when InitFileMenus reads from ImportExportMenuManager. The mode argument is the only
        /// difference between this instance and the ImportExport one built from the same class.
        /// </summary>
        public SessionMenuManager EditMenuManager { get; } = new SessionMenuManager(SessionMenuMode.Edit);
        public EmbeddedMenuManager EmbeddedViewManager { get; } = new EmbeddedMenuManager();
        /// <summary>
        /// MnuImport and MnuExport take their drop-downs from this instance's ImportMenus and
        /// ExportMenus. Changing what this manager exposes changes both of those menus without any
        /// edit in this class.
        /// </summary>
        public SessionMenuManager ImportExportMenuManager { get; } = new SessionMenuManager(SessionMenuMode.ImportExport);

        /// <summary>
        /// Builds the whole menu tree by running the Init methods in turn. Every field already
        /// holds its object from its initializer, so each method only sets properties and places
        /// items into drop-down lists. A new item needs a field above and its setup in one of these
        /// methods.
        /// </summary>
        public MainMenuManager()
        {
            // InitFileMenus does far more than file commands. It also builds the account, admin,
            // import/export, save-location and templates menus and every account-settings page the
            // account menu lists.
            InitFileMenus();
            InitRDMOMenus();
            // The backup menu is separate from the account menu built just before it. Neither
            // method reads a value that the other sets.
            InitRDMOBackupMenus();
            InitActionsMenus();
            InitViewMenus();
            InitReportsMenus();
            // Besides the tools drop-down, InitToolsMenus configures MnuThumbnail, which
            // InitWindowMenus then places in the window menu.
            InitToolsMenus();
            InitWindowMenus();
            InitHelpMenus();
            // Runs last and leaves the developer page with an empty drop-down.
            InitDevToolsMenus();
        }

        public void SetControlStates()
        {
        }

        /// <summary>
        /// Configures the single clipboard-typing command, following the same four-step pattern
        /// that the other regular items use.
        /// </summary>
        private void InitActionsMenus()
        {
            // The four assignments here are the usual shape of an item: an icon key from SvgNames,
            // a Name, Text from a resource class, and a shared state object from
            // ActionStateManager.
            MnuTypeClipboard.SvgName = SvgNames.Clipboard;
            // nameof gives exactly "MnuTypeClipboard" and follows a field rename. Lowercase
            // literals such as "mnuRefresh" do not follow a rename.
            MnuTypeClipboard.Name = nameof(MnuTypeClipboard);
            MnuTypeClipboard.Text = UIResources.mnuTypeClipboard;
            MnuTypeClipboard.ActionState = ActionStateManager.TypeClipboardState;
        }

        /// <summary>
        /// The drop-down lists are assigned before the items in them are configured, and often
        /// further down this same method. That works because each list holds the item objects,
        /// whose properties later lines fill in. Items listed by MnuAdmin, such as Users and Roles,
        /// get their setup at the end of this method.
        /// </summary>
        private void InitFileMenus()
        {
            MnuGoOffline.SvgName = SvgNames.GoOffline;
            MnuGoOffline.Name = nameof(MnuGoOffline);
            MnuGoOffline.Text = UIResources.lblGoOffline;
            MnuGoOffline.ActionState = ActionStateManager.GoOfflineState;

            // Going online is its own item with its own state member, not the offline item with a
            // toggled state.
            MnuGoOnline.SvgName = SvgNames.GoOnline;
            MnuGoOnline.Name = nameof(MnuGoOnline);
            MnuGoOnline.Text = UIResources.lblGoOnline;
            MnuGoOnline.ActionState = ActionStateManager.GoOnlineState;

            MnuLockApplication.SvgName = SvgNames.Lock;
            MnuLockApplication.Name = nameof(MnuLockApplication);
            MnuLockApplication.Text = UIResources.lblLockApplication;
            MnuLockApplication.ActionState = ActionStateManager.LockApplicationState;

            // This item has both an ActionState and the nested drop-down below, so it acts as a
            // command and also as a parent menu.
            MnuMyAccountInfo.SvgName = SvgNames.MyAccountInfo;
            MnuMyAccountInfo.Name = nameof(MnuMyAccountInfo);
            MnuMyAccountInfo.Text = UIResources.mnuMyAccountInfo;
            MnuMyAccountInfo.ActionState = ActionStateManager.MyAccountInfoState;
            // Six groups, in order. The fifth group is an empty collection that still takes a
            // slot, so the single-item group after it stays sixth. MnuSaveLocation in the second
            // group carries its own drop-down, which makes the account menu three levels deep.
            MnuMyAccountInfo.DropDownItems = [
                // Profile Page
                [
                    MnuMyDefaultCredentials,
                    MnuMyPrivilegedAccount,
                    MnuMyDefaultPrivateKey,
                    MnuDataSourceMFA
                ],
                //Save Location Pages
                [
                    MnuSaveLocation
                ],
                //Password Manager Pages
                [
                    MnuOnePasswordAccountSettings,
                    MnuAzureKeyVaultMyAccountSettings,
                    MnuBitWardenAccount,
                    MnuDashlaneMyAccountSettings,
                    MnuHashiCorpAccount,
                    MnuHubCredentialsMyAccountSettings,
                    MnuHubPersonnalCredentialsMyAccountSettings,
                    MnuBRAROVANPrilegiedAccountMyAccountSettings,
                    MnuKeePassMyAccountSettings,
                    MnuKeeperMyAccountSettings,
                    MnuPMProUserSettingsManager,
                    MnuPleasantPasswordServerAccount,
                    MnuRSASecurIDMyAccountSettings,
                    MnuTeamPassSettingsManager
                ],
                //Secret Manager Pages
                [
                    MnuCyberArkAccount,
                    MnuCyberArkAimAccount,
                    MnuDPSCredentialsAccount,
                    MnuPasswordStateMyAccountSettings,
                    MnuSecretServerAccount
                ],
                [],
                [
                    MnuGoogleDriveAccount
                ]
            ];

            // The Name is the lowercase literal "mnuLogOffDataSource" rather than nameof. A string
            // compare against it must match this exact casing, and a field rename will not carry
            // over to it.
            MnuLogOffDataSource.SvgName = SvgNames.LogOff;
            MnuLogOffDataSource.Name = "mnuLogOffDataSource";
            MnuLogOffDataSource.Text = UIResources.mnuLogOffDataSource;
            MnuLogOffDataSource.ActionState = ActionStateManager.LogOffDataSourceState;

            MnuRefresh.SvgName = SvgNames.Refresh;
            MnuRefresh.Name = "mnuRefresh";
            MnuRefresh.Text = UIResources.lblRefresh;
            MnuRefresh.ActionState = ActionStateManager.RefreshState;

            MnuDataSources.SvgName = SvgNames.DataSource;
            MnuDataSources.Name = nameof(MnuDataSources);
            // The "..." suffix is joined to the resource text once, when the manager is built.
            // Many items below use the same suffix, while MnuQuickSearch sets its Ellipsis flag
            // instead.
            MnuDataSources.Text = UIResources.lblDataSources + "...";
            MnuDataSources.ActionState = ActionStateManager.DataSourcesState;

            // Shares the DataSource icon with MnuDataSources but has its own text and state. It is
            // listed in the second group of the window menu, not in any list built in this method.
            MnuChangeDataSource.SvgName = SvgNames.DataSource;
            MnuChangeDataSource.Name = nameof(MnuChangeDataSource);
            MnuChangeDataSource.Text = UIResources.mnuChangeDataSource + "...";
            MnuChangeDataSource.ActionState = ActionStateManager.ChangeDataSourceState;

            // MnuChangeMasterKey, MnuManageMasterkey and MnuChangePassword all use the
            // ChangePassword icon. Their state members differ, so each item can be enabled on its
            // own terms.
            MnuChangeMasterKey.SvgName = SvgNames.ChangePassword;
            MnuChangeMasterKey.Name = "mnuChangeMasterKey";
            MnuChangeMasterKey.Text = UIResources.mnuChangeMasterKey + "...";
            MnuChangeMasterKey.ActionState = ActionStateManager.ChangeMasterKeyState;

            MnuManageMasterkey.SvgName = SvgNames.ChangePassword;
            MnuManageMasterkey.Name = nameof(MnuManageMasterkey);
            MnuManageMasterkey.Text = UIResources.butManageMasterkey;
            // The state here is ManagePasswordState, a different member from the
            // ChangeMasterKeyState used just above.
            MnuManageMasterkey.ActionState = ActionStateManager.ManagePasswordState;

            // Eight groups in all. The sixth and seventh are empty, so the image-migration group
            // sits last after them. MnuAdmin gets a Name and Text below but no icon and no
            // ActionState in this class.
            MnuAdmin.DropDownItems = [
                //Settings Page
                [
                    MnuUsers,
                    MnuRoles,
                    MnuRepository,
                    MnuBusinessUnits,
                    MnuTransferToRepository,
                    MnuLicense,
                ],
                //Permission / Audit
                [
                    MnuPrivilegedSessionMonitoring
                ],
                //Image Management
                [
                    MnuEntryImageManagement
                ],
                //Deleted Page
                [
                    MnuViewDeleted
                ],
                //Vault / Data Source management
                [
                    MnuRootSettings,
                    MnuDatabaseSettings,
                    MnuDataSourcePermissions,
                    MnuSecurityProvider
                ],
                [],
                [],
                //Custom Image Migration Page
                [
                    MnuMigrateCustomImages
                ],
            ];
            // The Name is a literal, and the Text comes from the administration resource. These
            // are set after the drop-down, which is fine because they are separate properties.
            MnuAdmin.Name = "mnuAdmin";
            MnuAdmin.Text = UIResources.lblAdministration;
            // The displayed text comes from the vault-settings resource, not from a name matching
            // the field. The state member is EditRootState.
            MnuRootSettings.SvgName = SvgNames.Root;
            MnuRootSettings.Name = nameof(MnuRootSettings);
            MnuRootSettings.Text = UIResources.gbVaultSettings + "...";
            MnuRootSettings.ActionState = ActionStateManager.EditRootState;

            // Sits in the admin menu's first group. Its state member is MoveToVaultState, not a
            // name matching the field.
            MnuTransferToRepository.SvgName = SvgNames.TransferToRepository;
            MnuTransferToRepository.Name = nameof(MnuTransferToRepository);
            MnuTransferToRepository.Text = UIResources.mnuTransferToRepository;
            MnuTransferToRepository.ActionState = ActionStateManager.MoveToVaultState;

            MnuViewDeleted.SvgName = SvgNames.Trash;
            MnuViewDeleted.Name = nameof(MnuViewDeleted);
            MnuViewDeleted.Text = UIResources.mnuViewDeleted;
            MnuViewDeleted.ActionState = ActionStateManager.ViewDeletedState;

            // Sits alone in the admin menu's second group. The state member is spelled
            // PrivilegeSessionMonitoringState.
            MnuPrivilegedSessionMonitoring.SvgName = SvgNames.SessionPlay;
            MnuPrivilegedSessionMonitoring.Name = "mnuPrivilegedSessionMonitoring";
            MnuPrivilegedSessionMonitoring.Text = UIResources.lblPrivilegedSessionMonitoring;
            MnuPrivilegedSessionMonitoring.ActionState = ActionStateManager.PrivilegeSessionMonitoringState;

            // The displayed text comes from lblSystemSettings even though the field says Database.
            // Go by the resource when checking what the menu shows.
            MnuDatabaseSettings.SvgName = SvgNames.DataSourceSettings;
            MnuDatabaseSettings.Name = nameof(MnuDatabaseSettings);
            MnuDatabaseSettings.Text = UIResources.lblSystemSettings + "...";
            MnuDatabaseSettings.ActionState = ActionStateManager.DatabaseSettingsState;

            // The text comes from lblSystemPermissions, and the state is DatabasePermissionsState.
            // Both this item and MnuDatabaseSettings sit in the admin menu's fifth group.
            MnuDataSourcePermissions.SvgName = SvgNames.DatasourcePermissions;
            MnuDataSourcePermissions.Name = nameof(MnuDataSourcePermissions);
            MnuDataSourcePermissions.Text = UIResources.lblSystemPermissions + "...";
            MnuDataSourcePermissions.ActionState = ActionStateManager.DatabasePermissionsState;

            MnuSecurityProvider.SvgName = SvgNames.SecurityProvider;
            MnuSecurityProvider.Name = nameof(MnuSecurityProvider);
            MnuSecurityProvider.Text = UIResources.gbSecurityProvider + "...";
            MnuSecurityProvider.ActionState = ActionStateManager.SecurityProviderState;

            // Uses the same ChangePassword icon as the two master-key items but has its own state
            // member.
            MnuChangePassword.SvgName = SvgNames.ChangePassword;
            MnuChangePassword.Name = "mnuChangePassword";
            MnuChangePassword.Text = UIResources.lblChangePassword + "...";
            MnuChangePassword.ActionState = ActionStateManager.ChangePasswordState;

            // No ActionState is set on this parent here. The entries under Import come wholly from
            // ImportExportMenuManager.ImportMenus, so they are defined there, not in this class.
            MnuImport.SvgName = SvgNames.Import;
            MnuImport.Name = "mnuImport";
            MnuImport.Text = UIResources.lblImport;
            MnuImport.DropDownItems = ImportExportMenuManager.ImportMenus;

            // Export mirrors Import: its drop-down is ExportMenus from the same manager instance.
            MnuExport.SvgName = SvgNames.Export;
            MnuExport.Name = "mnuExport";
            MnuExport.Text = UIResources.lblExport;
            MnuExport.DropDownItems = ImportExportMenuManager.ExportMenus;

            // This item sits last in the account menu's first group, after the default private key
            // item.
            MnuDataSourceMFA.SvgName = SvgNames.TwoFactor;
            MnuDataSourceMFA.Name = "mnuDataSourceMFA";
            MnuDataSourceMFA.Text = UIResources.mnuDatasourceMFA;
            MnuDataSourceMFA.ActionState = ActionStateManager.EditDataSourceMFAState;

            // The radio choices get only a Name and a Text. Their state and grouping come from
            // MnuSaveLocation below.
            MnuDataSourceSaveLocation.Name = "mnuDataSourceSaveLocation";
            MnuDataSourceSaveLocation.Text = UIResources.lblSaveDatabaseLocation;

            MnuLocalSaveLocation.Name = "mnuLocalSaveLocation";
            MnuLocalSaveLocation.Text = UIResources.lblSaveLocalLocation;

            // One group holds the local choice first and the data-source choice second. Both are
            // radio kind, so the page offers one pick between the two.
            MnuSaveLocation.DropDownItems = [
                [
                    MnuLocalSaveLocation,
                    MnuDataSourceSaveLocation
                ]
            ];
            MnuSaveLocation.Name = "mnuSaveLocation";
            MnuSaveLocation.Text = UIResources.lblSaveLocation;
            // Built inline rather than taken from ActionStateManager, and both delegates ignore
            // their first argument. Enabled needs the policy to leave my-account settings on, the
            // data source to support database account settings (a null DataSource gives false
            // through ?? false), and DataSourceManager to call the engine enterprise. Visible
            // needs the forced save location to equal Local, no policy forcing local settings, and
            // an online engine. With a null Engine, the first test compares null to Local, gives
            // false, and && stops before IsOffline is read.
            MnuSaveLocation.ActionState = new ActionState()
            {
                Enabled = (_, states) => !PolicyManager.Policy.DisableMyAccountSettings && (states.Engine.DataSource?.SupportDatabaseAccountSettings ?? false) && DataSourceManager.IsEnterpriseDataSource(states.Engine),
                Visible = (_, states) => states.Engine?.DataSourceSettings?.ForcedMyAccountSettingsSaveLocation == MyAccountSettingsSaveLocation.Local && !PolicyManager.Policy.ForceLocalMyAccountSettings && !states.Engine.IsOffline
            };

            // Options text comes from the preferences resource plus "...". Its state is
            // OptionsState.
            MnuOptions.SvgName = SvgNames.Options;
            MnuOptions.Name = "mnuOptions";
            MnuOptions.Text = UIResources.gbPreferences + "...";
            MnuOptions.ActionState = ActionStateManager.OptionsState;

            // The account-settings items from here on take their text from StaticResources instead
            // of UIResources. Most add "...", but this first one has no suffix. They are listed in
            // the account menu's third and fourth groups.
            MnuPasswordStateMyAccountSettings.SvgName = SvgNames.Passwordstate;
            MnuPasswordStateMyAccountSettings.Name = "mnuPasswordStateMyAccountSettings";
            MnuPasswordStateMyAccountSettings.Text = StaticResources.Passwordstate;
            MnuPasswordStateMyAccountSettings.ActionState = ActionStateManager.PasswordStateMyAccountSettingsState;

            MnuPMProUserSettingsManager.SvgName = SvgNames.PMPro;
            MnuPMProUserSettingsManager.Name = "mnuPMProUserSettingsManager";
            MnuPMProUserSettingsManager.Text = StaticResources.PMProManager + "...";
            MnuPMProUserSettingsManager.ActionState = ActionStateManager.PMProMyAccountSettingsState;

            MnuTeamPassSettingsManager.SvgName = SvgNames.Teampass;
            MnuTeamPassSettingsManager.Name = "mnuTeamPassSettingsManager";
            MnuTeamPassSettingsManager.Text = StaticResources.TeamPass + "...";
            MnuTeamPassSettingsManager.ActionState = ActionStateManager.TeamPassMyAccountSettingsState;

            MnuPleasantPasswordServerAccount.SvgName = SvgNames.PleasantPasswordServer;
            MnuPleasantPasswordServerAccount.Name = "mnuPleasantPasswordServerAccount";
            MnuPleasantPasswordServerAccount.Text = StaticResources.PleasantPasswordServer + "...";
            MnuPleasantPasswordServerAccount.ActionState = ActionStateManager.PleasantPasswordMyAccountSettingsState;

            MnuRSASecurIDMyAccountSettings.SvgName = SvgNames.RSASecurID;
            MnuRSASecurIDMyAccountSettings.Name = "mnuRSASecurIDMyAccountSettings";
            MnuRSASecurIDMyAccountSettings.Text = StaticResources.RSASecurID + "...";
            MnuRSASecurIDMyAccountSettings.ActionState = ActionStateManager.RSASecurIDMyAccountSettingsState;

            // This item is alone in the account menu's sixth group, after the empty fifth one.
            MnuGoogleDriveAccount.SvgName = SvgNames.GoogleDrive;
            MnuGoogleDriveAccount.Name = "mnuGoogleDriveAccount";
            MnuGoogleDriveAccount.Text = StaticResources.GoogleDrive + "...";
            MnuGoogleDriveAccount.ActionState = ActionStateManager.GoogleDriveMyAccountSettingsState;

            MnuOnePasswordAccountSettings.SvgName = SvgNames.OnePassword;
            MnuOnePasswordAccountSettings.Name = "mnuOnePasswordAccountSettings";
            MnuOnePasswordAccountSettings.Text = StaticResources.OnePassword + "...";
            MnuOnePasswordAccountSettings.ActionState = ActionStateManager.OnePasswordMyAccountSettingsState;

            MnuCyberArkAccount.SvgName = SvgNames.CyberArk;
            MnuCyberArkAccount.Name = "mnuCyberArkAccount";
            MnuCyberArkAccount.Text = StaticResources.CyberArk + "...";
            MnuCyberArkAccount.ActionState = ActionStateManager.CyberArkMyAccountSettingsState;

            MnuHashiCorpAccount.SvgName = SvgNames.HashiCorpVault;
            MnuHashiCorpAccount.Name = "mnuHashiCorpAccount";
            MnuHashiCorpAccount.Text = StaticResources.HashiCorpVault + "...";
            MnuHashiCorpAccount.ActionState = ActionStateManager.HashiCorpVaultMyAccountSettingsState;

            MnuBitWardenAccount.SvgName = SvgNames.Bitwarden;
            MnuBitWardenAccount.Name = "mnuBitWardenAccount";
            MnuBitWardenAccount.Text = StaticResources.Bitwarden + "...";
            MnuBitWardenAccount.ActionState = ActionStateManager.BitwardenMyAccountSettingsState;

            MnuDashlaneMyAccountSettings.SvgName = SvgNames.Dashlane;
            MnuDashlaneMyAccountSettings.Name = "mnuDashlaneMyAccountSettings";
            MnuDashlaneMyAccountSettings.Text = StaticResources.Dashlane + "...";
            MnuDashlaneMyAccountSettings.ActionState = ActionStateManager.DashlaneMyAccountSettingsState;

            // The field name, the icon key and the StaticResources text member all use different
            // names. A search on one will not find the others.
            MnuDPSCredentialsAccount.SvgName = SvgNames.DPS;
            MnuDPSCredentialsAccount.Name = "mnuDPSCredentialsAccount";
            MnuDPSCredentialsAccount.Text = StaticResources.BRAROVAN + "...";
            MnuDPSCredentialsAccount.ActionState = ActionStateManager.DPSMyAccountSettingsState;

            MnuCyberArkAimAccount.SvgName = SvgNames.CyberArkAim;
            MnuCyberArkAimAccount.Name = "mnuCyberArkAimAccount";
            MnuCyberArkAimAccount.Text = StaticResources.CyberArkAim + "...";
            MnuCyberArkAimAccount.ActionState = ActionStateManager.CyberArkAimMyAccountSettingsState;

            MnuAzureKeyVaultMyAccountSettings.SvgName = SvgNames.AzureKeyVault;
            MnuAzureKeyVaultMyAccountSettings.Name = "mnuAzureKeyVaultMyAccountSettings";
            MnuAzureKeyVaultMyAccountSettings.Text = StaticResources.AzureKeyVault + "...";
            MnuAzureKeyVaultMyAccountSettings.ActionState = ActionStateManager.AzureKeyVaultMyAccountSettingsState;

            // The two hub items that follow are separate entries with separate icons, text
            // resources and state members. They sit next to each other in the account menu's third
            // group.
            MnuHubCredentialsMyAccountSettings.SvgName = SvgNames.Hub;
            MnuHubCredentialsMyAccountSettings.Name = "mnuHubCredentialsMyAccountSettings";
            MnuHubCredentialsMyAccountSettings.Text = StaticResources.HubBusiness + "...";
            MnuHubCredentialsMyAccountSettings.ActionState = ActionStateManager.DaldevelPasswordHubState;

            MnuHubPersonnalCredentialsMyAccountSettings.SvgName = SvgNames.HubPersonal;
            MnuHubPersonnalCredentialsMyAccountSettings.Name = "mnuHubPersonnalCredentialsMyAccountSettings";
            MnuHubPersonnalCredentialsMyAccountSettings.Text = StaticResources.HubPersonal + "...";
            MnuHubPersonnalCredentialsMyAccountSettings.ActionState = ActionStateManager.DaldevelPasswordHubPersonalState;

            MnuKeePassMyAccountSettings.SvgName = SvgNames.Keepass;
            MnuKeePassMyAccountSettings.Name = "mnuKeePassMyAccountSettings";
            MnuKeePassMyAccountSettings.Text = StaticResources.KeePass + "...";
            MnuKeePassMyAccountSettings.ActionState = ActionStateManager.KeePassMyAccountSettingsState;

            // The text comes from BusinessResources, a connection-type resource, rather than
            // StaticResources. The ActionStateManager member has no State suffix.
            MnuBRAROVANPrilegiedAccountMyAccountSettings.SvgName = SvgNames.PAM;
            MnuBRAROVANPrilegiedAccountMyAccountSettings.Name = "mnuBRAROVANPrilegiedAccountMyAccountSettings";
            MnuBRAROVANPrilegiedAccountMyAccountSettings.Text = BusinessResources.CredentialResolverConnectionType_DpsPam + "...";
            MnuBRAROVANPrilegiedAccountMyAccountSettings.ActionState = ActionStateManager.BRAROVANPrivilegedAccountMyAccountSettings;

            MnuKeeperMyAccountSettings.SvgName = SvgNames.Keeper;
            MnuKeeperMyAccountSettings.Name = "mnuKeeperMyAccountSettings";
            MnuKeeperMyAccountSettings.Text = StaticResources.Keeper + "...";
            MnuKeeperMyAccountSettings.ActionState = ActionStateManager.KeeperMyAccountSettingsState;

            MnuSecretServerAccount.SvgName = SvgNames.SecretServer;
            MnuSecretServerAccount.Name = "mnuSecretServerAccount";
            MnuSecretServerAccount.Text = StaticResources.SecretServer + "...";
            MnuSecretServerAccount.ActionState = ActionStateManager.SecretServerMyAccountSettingsState;

            // Two groups: the entry templates item, then an empty collection. MnuTemplates gets no
            // ActionState in this class.
            MnuTemplates.SvgName = SvgNames.Template;
            MnuTemplates.Name = "mnuTemplates";
            MnuTemplates.Text = UIResources.lblTemplates;
            MnuTemplates.DropDownItems = [
                [
                    MnuEntryTemplates
                ],
                []
            ];
            // The state member is EditTemplates, which does not follow the usual State-suffix
            // naming.
            MnuEntryTemplates.SvgName = SvgNames.Template;
            MnuEntryTemplates.Name = "mnuEntryTemplates";
            MnuEntryTemplates.Text = UIResources.mnuEntryTemplates + "...";
            MnuEntryTemplates.ActionState = ActionStateManager.EditTemplates;

            // The Name "mnuDefaultCredentials" differs from the field name by more than casing
            // (the "My" is dropped). A search for the field name will not find this string.
            MnuMyDefaultCredentials.SvgName = SvgNames.MyPersonalCredentials;
            MnuMyDefaultCredentials.Name = "mnuDefaultCredentials";
            MnuMyDefaultCredentials.Text = UIResources.gbMyPersonalCredentials;
            MnuMyDefaultCredentials.ActionState = ActionStateManager.MyPersonalCredentialsState;

            MnuMyPrivilegedAccount.SvgName = SvgNames.PrivilegedAccount;
            MnuMyPrivilegedAccount.Name = nameof(MnuMyPrivilegedAccount);
            MnuMyPrivilegedAccount.Text = UIResources.gbMyPrivilegedAccount + "...";
            MnuMyPrivilegedAccount.ActionState = ActionStateManager.MyPrivilegedAccountState;

            // This is also a literal that drops "My" from the field name. The text resource is
            // mnuDefaultPrivateKey plus "...".
            MnuMyDefaultPrivateKey.SvgName = SvgNames.MyPersonalPrivateKey;
            MnuMyDefaultPrivateKey.Name = "mnuDefaultPrivateKey";
            MnuMyDefaultPrivateKey.Text = UIResources.mnuDefaultPrivateKey + "...";
            MnuMyDefaultPrivateKey.ActionState = ActionStateManager.PersonalPrivateKeyState;

            // This item gets no icon key, only a Name, Text and the
            // EditEntriesUserSpecificSettingsState state.
            MnuUserSpecificSettingsList.Name = "mnuUserSpecificSettingsList";
            MnuUserSpecificSettingsList.Text = UIResources.mnuUserSpecificSettingsList;
            MnuUserSpecificSettingsList.ActionState = ActionStateManager.EditEntriesUserSpecificSettingsState;

            // Exit gets the quit resource text. The lines after it set up the admin entries that
            // MnuAdmin's list already references.
            MnuExit.SvgName = SvgNames.Exit;
            MnuExit.Name = "mnuExit";
            MnuExit.Text = UIResources.gbQuit;
            MnuExit.ActionState = ActionStateManager.ExitState;
            // The text is the singular lblUser resource, even though the field and its state are
            // plural.
            MnuUsers.SvgName = SvgNames.User;
            MnuUsers.Name = nameof(MnuUsers);
            MnuUsers.Text = UIResources.lblUser;
            MnuUsers.ActionState = ActionStateManager.UsersState;
            // The licenses entry uses the RegisterVersion icon and LicensesState.
            MnuLicense.SvgName = SvgNames.RegisterVersion;
            MnuLicense.Name = nameof(MnuLicense);
            MnuLicense.Text = UIResources.lblLicenses;
            MnuLicense.ActionState = ActionStateManager.LicensesState;
            // This item sits alone in the admin menu's third group. Its text is the images
            // resource.
            MnuEntryImageManagement.SvgName = SvgNames.ImageManagement;
            MnuEntryImageManagement.Name = nameof(MnuEntryImageManagement);
            MnuEntryImageManagement.Text = UIResources.lblImages;
            MnuEntryImageManagement.ActionState = ActionStateManager.ImagesState;
            // This is the admin menu's last group, after the two empty ones.
            MnuMigrateCustomImages.SvgName = SvgNames.MigrateCustomImages;
            MnuMigrateCustomImages.Name = nameof(MnuMigrateCustomImages);
            MnuMigrateCustomImages.Text = UIResources.gbMigrateCustomImages;
            MnuMigrateCustomImages.ActionState = ActionStateManager.MigrateCustomImagesState;
            // The field says Repository but the shown text is lblVaults. The state is
            // VaultsManagementState.
            MnuRepository.SvgName = SvgNames.Repository;
            MnuRepository.Name = nameof(MnuRepository);
            MnuRepository.Text = UIResources.lblVaults;
            MnuRepository.ActionState = ActionStateManager.VaultsManagementState;
            // Business units sit in the admin menu's first group, between vaults and the transfer
            // item.
            MnuBusinessUnits.SvgName = SvgNames.VaultBusinessUnit;
            MnuBusinessUnits.Name = nameof(MnuBusinessUnits);
            MnuBusinessUnits.Text = UIResources.gbBusinessUnits;
            MnuBusinessUnits.ActionState = ActionStateManager.BusinessUnitsState;
            // Roles shows the lblUserGroups text and uses UserGroupsState.
            MnuRoles.SvgName = SvgNames.UserGroups;
            MnuRoles.Name = nameof(MnuRoles);
            MnuRoles.Text = UIResources.lblUserGroups;
            MnuRoles.ActionState = ActionStateManager.UserGroupsState;
        }

        /// <summary>
        /// No developer tool is among this version's commands: the page holds no item.
        /// </summary>
        private void InitDevToolsMenus()
        {
            // An empty collection expression gives this page zero groups, unlike menus that place
            // empty groups among filled ones.
            MnuDevTools.DropDownItems = [];
            MnuDevTools.Name = nameof(MnuDevTools);
            MnuDevTools.Text = UIResources.lblDevOnly;
        }

        /// <summary>
        /// Four groups: diagnostics and logs; learning and community links; update check, feature
        /// request and support; release notes, what's new, insights and about. Every item in the
        /// list is configured later in this method.
        /// </summary>
        private void InitHelpMenus()
        {
            MnuHelp.DropDownItems = [
                [
                    MnuViewLog,
                    MnuDiagnostic,
                    MnuProfiler
                ],
                [
                    MnuDevoAcademy,
                    MnuDevoDocumentation,
                    MnuDevoForum,
                    MnuDevoBlog
                ],
                [
                    MnuCheckVersion,
                    MnuRequestFeature,
                    MnuEmailSupport
                ],
                [
                    MnuChangeHistory,
                    MnuWhatsNew,
                    MnuProductInsights,
                    MnuAbout
                ]
            ];
            // The Name comes from nameof, so it equals "MnuHelp" and follows renames.
            MnuHelp.Name = nameof(MnuHelp);
            MnuHelp.Text = UIResources.lblHelp;

            // The documentation item uses the LifeSaver icon and HelpOnlineState rather than a
            // documentation-named state.
            MnuDevoDocumentation.SvgName = SvgNames.LifeSaver;
            MnuDevoDocumentation.Name = nameof(MnuDevoDocumentation);
            MnuDevoDocumentation.Text = UIResources.lblDocumentation;
            MnuDevoDocumentation.ActionState = ActionStateManager.HelpOnlineState;

            // The home page item is configured here with HomePageState, but it is not in the help
            // list above.
            MnuHomePage.SvgName = SvgNames.Home;
            MnuHomePage.Name = nameof(MnuHomePage);
            MnuHomePage.Text = UIResources.lblHomePage;
            MnuHomePage.ActionState = ActionStateManager.HomePageState;

            // The support item's text comes from the mnuSubmitTicket resource.
            MnuEmailSupport.SvgName = SvgNames.LogoCustomerSupport;
            MnuEmailSupport.Name = nameof(MnuEmailSupport);
            MnuEmailSupport.Text = UIResources.mnuSubmitTicket;
            MnuEmailSupport.ActionState = ActionStateManager.EmailSupportState;

            MnuDevoBlog.SvgName = SvgNames.Blog;
            MnuDevoBlog.Name = nameof(MnuDevoBlog);
            MnuDevoBlog.Text = UIResources.mnuFollowUsBlog;
            MnuDevoBlog.ActionState = ActionStateManager.BlogState;

            MnuDevoAcademy.SvgName = SvgNames.DaldevelAcademy;
            MnuDevoAcademy.Name = nameof(MnuDevoAcademy);
            MnuDevoAcademy.Text = UIResources.lblAcademy;
            MnuDevoAcademy.ActionState = ActionStateManager.AcademyState;

            MnuDevoForum.SvgName = SvgNames.Forum;
            MnuDevoForum.Name = nameof(MnuDevoForum);
            MnuDevoForum.Text = UIResources.lblForum;
            MnuDevoForum.ActionState = ActionStateManager.ForumState;

            // The field says ChangeHistory but the shown text is the release-notes resource.
            MnuChangeHistory.SvgName = SvgNames.ChangeHistory;
            MnuChangeHistory.Name = nameof(MnuChangeHistory);
            MnuChangeHistory.Text = UIResources.gbReleaseNotes;
            MnuChangeHistory.ActionState = ActionStateManager.ChangeHistoryState;
            MnuDiagnostic.SvgName = SvgNames.Diagnostic;
            MnuDiagnostic.Name = nameof(MnuDiagnostic);
            MnuDiagnostic.Text = UIResources.lblSystemDiagnostic;
            MnuDiagnostic.ActionState = ActionStateManager.DiagnosticState;
            MnuProfiler.SvgName = SvgNames.Profiler;
            // The literal "MnuProfiler" equals what nameof would give today, but it will not
            // follow a field rename.
            MnuProfiler.Name = "MnuProfiler";
            MnuProfiler.Text = UIResources.lblPerformanceProfiling;
            MnuProfiler.ActionState = ActionStateManager.ProfilerState;
            MnuViewLog.SvgName = SvgNames.ViewApplicationLog;
            MnuViewLog.Name = nameof(MnuViewLog);
            // The application log item's text adds "..." to lblApplicationLogs. It opens the help
            // menu's first group.
            MnuViewLog.Text = UIResources.lblApplicationLogs + "...";
            MnuViewLog.ActionState = ActionStateManager.ViewLogState;
            MnuCheckVersion.SvgName = SvgNames.CheckVersion;
            MnuCheckVersion.Name = nameof(MnuCheckVersion);
            MnuCheckVersion.Text = UIResources.lblCheckForUpdates + "...";
            MnuCheckVersion.ActionState = ActionStateManager.CheckVersionState;
            MnuRequestFeature.SvgName = SvgNames.BubbleAdd;
            MnuRequestFeature.Name = nameof(MnuRequestFeature);
            MnuRequestFeature.Text = UIResources.lblRequestFeature;
            MnuRequestFeature.ActionState = ActionStateManager.RequestFeatureState;
            // The icon key is Idea2, and the state is ProductInsightsState.
            MnuProductInsights.SvgName = SvgNames.Idea2;
            MnuProductInsights.Name = nameof(MnuProductInsights);
            MnuProductInsights.Text = UIResources.lblProductInsights;
            MnuProductInsights.ActionState = ActionStateManager.ProductInsightsState;
            MnuWhatsNew.SvgName = SvgNames.WhatsNew;
            MnuWhatsNew.Name = nameof(MnuWhatsNew);
            MnuWhatsNew.Text = UIResources.gbWhatsNew;
            MnuWhatsNew.ActionState = ActionStateManager.WhatsNewState;
            MnuAbout.SvgName = SvgNames.Information;
            MnuAbout.Name = nameof(MnuAbout);
            // About closes the last help group. Its text adds "..." to the about resource.
            MnuAbout.Text = UIResources.gbAbout + "...";
            MnuAbout.ActionState = ActionStateManager.AboutState;
        }

        /// <summary>
        /// Builds two menus: the view drop-down and the search drop-down. It also configures the
        /// navigation and dashboard toggles that the window menu lists.
        /// </summary>
        private void InitViewMenus()
        {
            // The first group holds nine navigation views, and the second holds advanced search,
            // multi-vault search and broadcast management.
            MnuView.DropDownItems = [
                [
                    MnuAllConnection,
                    MnuPersonalConnection,
                    MnuGlobalVault,
                    MnuPamVault,
                    MnuOpenedConnection,
                    MnuViewPamDashboard,
                    MnuSELROVIAConnection,
                    MnuFavoriteConnection,
                    MnuQuickConnect
                ],
                [
                    MnuAdvancedSearch,
                    MnuMultiVaultAdvancedSearch,
                    MnuManageBroadcast
                ]
            ];
            MnuView.Name = "mnuView";
            MnuView.Text = UIResources.lblView;
            // The field says AllConnection but the text is lblVault and the icon is Vault.
            MnuAllConnection.SvgName = SvgNames.Vault;
            MnuAllConnection.Name = "mnuAllConnection";
            MnuAllConnection.Text = UIResources.lblVault;
            MnuAllConnection.ActionState = ActionStateManager.AllConnectionState;
            MnuPersonalConnection.SvgName = SvgNames.PersonalConnection;
            MnuPersonalConnection.Name = "mnuPersonalConnection";
            MnuPersonalConnection.Text = UIResources.lblPrivateVault;
            MnuPersonalConnection.ActionState = ActionStateManager.PersonalConnectionState;
            MnuGlobalVault.SvgName = SvgNames.VaultGlobal;
            MnuGlobalVault.Name = "mnuGlobalVault";
            MnuGlobalVault.Text = UIResources.lblSystemVault;
            MnuGlobalVault.ActionState = ActionStateManager.GlobalVaultState;
            MnuPamVault.SvgName = SvgNames.PAMVault;
            MnuPamVault.Name = "mnuPamVault";
            MnuPamVault.Text = UIResources.lblPAMVault;
            MnuPamVault.ActionState = ActionStateManager.PamVaultState;
            // The search drop-down reuses MnuMultiVaultAdvancedSearch and MnuAdvancedSearch from
            // the view menu. Both lists hold the same objects, so text and state set once serve
            // both. The order differs: quick, multi-vault, advanced here, but advanced before
            // multi-vault in the view menu.
            MnuFilterSearch.SvgName = SvgNames.Search;
            MnuFilterSearch.Name = "mnuFilterSearch";
            MnuFilterSearch.Text = UIResources.lblSearch;
            MnuFilterSearch.DropDownItems = [
                [
                    MnuQuickSearch,
                    MnuMultiVaultAdvancedSearch,
                    MnuAdvancedSearch
                ]
            ];
            MnuAdvancedSearch.SvgName = SvgNames.AdvancedSearch;
            MnuAdvancedSearch.Name = "mnuAdvancedSearch";
            // ActionState is set before Text here, the reverse of most items. These are
            // independent properties.
            MnuAdvancedSearch.ActionState = ActionStateManager.AdvancedSearchState;
            MnuAdvancedSearch.Text = UIResources.mnuAdvancedSearch + "...";
            MnuQuickSearch.SvgName = SvgNames.SearchQuick;
            MnuQuickSearch.Name = "mnuQuickSearch";
            MnuQuickSearch.ActionState = ActionStateManager.QuickSearchState;
            MnuQuickSearch.Text = UIResources.mnuQuickSearch;
            // Quick search keeps its plain resource text and sets the Ellipsis flag, where other
            // items append "..." to Text.
            MnuQuickSearch.Ellipsis = true;
            MnuMultiVaultAdvancedSearch.SvgName = SvgNames.MultiVaultAdvancedSearch;
            MnuMultiVaultAdvancedSearch.Name = "mnuMultiVaultAdvancedSearch";
            MnuMultiVaultAdvancedSearch.Text = UIResources.gbMultiVaultAdvancedSearch + "...";
            MnuMultiVaultAdvancedSearch.ActionState = ActionStateManager.MultiVaultAdvancedSearchState;
            // Broadcast management closes the view menu's second group, using
            // BroadcastCommandsState.
            MnuManageBroadcast.SvgName = SvgNames.BroadcastCommand;
            MnuManageBroadcast.Name = nameof(MnuManageBroadcast);
            MnuManageBroadcast.Text = UIResources.mnuManageBroadcast;
            MnuManageBroadcast.ActionState = ActionStateManager.BroadcastCommandsState;
            MnuOpenedConnection.SvgName = SvgNames.Run;
            MnuOpenedConnection.Name = "mnuOpenedConnection";
            MnuOpenedConnection.Text = UIResources.mnuOpenedConnection;
            MnuOpenedConnection.ActionState = ActionStateManager.OpenedConnectionState;
            MnuSELROVIAConnection.SvgName = SvgNames.SELROVIA;
            MnuSELROVIAConnection.Name = "mnuSELROVIAConnection";
            // MnuSELROVIAConnection shows the lblRecent text and uses SELROVIAConnectionState.
            MnuSELROVIAConnection.Text = UIResources.lblRecent;
            MnuSELROVIAConnection.ActionState = ActionStateManager.SELROVIAConnectionState;
            MnuFavoriteConnection.SvgName = SvgNames.Favorites;
            MnuFavoriteConnection.Name = "mnuFavoriteConnection";
            MnuFavoriteConnection.Text = UIResources.lblFavorites;
            MnuFavoriteConnection.ActionState = ActionStateManager.FavoriteConnectionState;
            MnuViewPamDashboard.SvgName = SvgNames.PAM;
            // The Name spells "PAM" in capitals, unlike the field's "Pam", so a case-sensitive
            // compare against the field name fails.
            MnuViewPamDashboard.Name = "mnuViewPAMDashboard";
            MnuViewPamDashboard.Text = UIResources.mnuViewPamDashboard;
            // The state member ViewPamDashboard has no State suffix.
            MnuViewPamDashboard.ActionState = ActionStateManager.ViewPamDashboard;
            MnuQuickConnect.SvgName = SvgNames.QuickConnect;
            MnuQuickConnect.Name = nameof(MnuQuickConnect);
            MnuQuickConnect.Text = UIResources.lblQuickConnect;
            MnuQuickConnect.ActionState = ActionStateManager.ShowQuickConnectState;
            // These two toggles get no ActionState. Though configured here, they are listed in the
            // window menu's first group.
            MnuToggleNavigation.SvgName = SvgNames.Navigation;
            MnuToggleNavigation.Name = nameof(MnuToggleNavigation);
            MnuToggleNavigation.Text = UIResources.mnuShowNavigation;
            MnuToggleDashboard.SvgName = SvgNames.Dashboard;
            MnuToggleDashboard.Name = nameof(MnuToggleDashboard);
            MnuToggleDashboard.Text = UIResources.mnuShowDashboard;
        }

        /// <summary>
        /// The backup menu has two groups: account actions (login, logout, configuration), then
        /// operations (run, history, restore). Unlike most parent menus, it also gets its own
        /// ActionState, BackupState. The MnuBackup property returns this same object.
        /// </summary>
        private void InitRDMOBackupMenus()
        {
            MnuRDMOBackup.Name = "mnuRDMOBackup";
            MnuRDMOBackup.Text = UIResources.lblBackup;
            MnuRDMOBackup.SvgName = SvgNames.Backup;
            MnuRDMOBackup.ActionState = ActionStateManager.BackupState;
            MnuRDMOBackup.DropDownItems = [
                [
                    MnuRDMOBackupLogin,
                    MnuRDMOBackupLogout,
                    MnuRDMOBackupViewSubscription
                ],
                [
                    MnuRDMOBackupExecute,
                    MnuRDMOBackupViewHistory,
                    MnuRDMOBackupRestore
                ]
            ];
            MnuRDMOBackupLogin.SvgName = SvgNames.Login;
            MnuRDMOBackupLogin.Name = "mnuRDMOBackupLogin";
            // Login shows lblConnect and logout shows butDisconnect. Their icons match the account
            // menu's sign-in and sign-out items.
            MnuRDMOBackupLogin.Text = UIResources.lblConnect;
            MnuRDMOBackupLogin.ActionState = ActionStateManager.BackupLoginState;
            MnuRDMOBackupLogout.SvgName = SvgNames.LogOff;
            MnuRDMOBackupLogout.Name = nameof(MnuRDMOBackupLogout);
            MnuRDMOBackupLogout.Text = UIResources.butDisconnect;
            MnuRDMOBackupLogout.ActionState = ActionStateManager.BackupLogoutState;
            MnuRDMOBackupViewSubscription.SvgName = SvgNames.RDMOBackupInfo;
            MnuRDMOBackupViewSubscription.Name = nameof(MnuRDMOBackupViewSubscription);
            MnuRDMOBackupViewSubscription.Text = UIResources.gbBackupConfiguration;
            MnuRDMOBackupViewSubscription.ActionState = ActionStateManager.BackupConfigurationState;
            MnuRDMOBackupRestore.SvgName = SvgNames.RDMOBackupRestore;
            MnuRDMOBackupRestore.Name = nameof(MnuRDMOBackupRestore);
            MnuRDMOBackupRestore.Text = UIResources.lblRestore;
            MnuRDMOBackupRestore.ActionState = ActionStateManager.BackupRestoreState;
            MnuRDMOBackupExecute.SvgName = SvgNames.RDMOBackupExecute;
            MnuRDMOBackupExecute.Name = nameof(MnuRDMOBackupExecute);
            // This item reuses lblBackup, the same text as its parent MnuRDMOBackup, so parent and
            // child show identical text.
            MnuRDMOBackupExecute.Text = UIResources.lblBackup;
            MnuRDMOBackupExecute.ActionState = ActionStateManager.BackupExecuteState;
            MnuRDMOBackupViewHistory.SvgName = SvgNames.BackupHistory;
            MnuRDMOBackupViewHistory.Name = nameof(MnuRDMOBackupViewHistory);
            MnuRDMOBackupViewHistory.Text = UIResources.butViewHistory;
            MnuRDMOBackupViewHistory.ActionState = ActionStateManager.BackupViewHistoryState;
        }

        /// <summary>
        /// Three groups: sign in and out, then create and edit account, then an empty collection.
        /// The parent gets an icon, Name and Text but no ActionState.
        /// </summary>
        private void InitRDMOMenus()
        {
            MnuRDMO.DropDownItems = [
                [
                    MnuRDMOLogin,
                    MnuRDMOLogout
                ],
                [
                    MnuRDMOCreateAccount,
                    MnuRDMOEditAccount
                ],
                []
            ];
            MnuRDMO.SvgName = SvgNames.Cloud;
            MnuRDMO.Name = nameof(MnuRDMO);
            MnuRDMO.Text = UIResources.lblDaldevelAccount;
            MnuRDMOLogin.SvgName = SvgNames.Login;
            MnuRDMOLogin.Name = nameof(MnuRDMOLogin);
            MnuRDMOLogin.Text = UIResources.butSignIn;
            MnuRDMOLogin.ActionState = ActionStateManager.DaldevelSignInState;
            MnuRDMOLogout.SvgName = SvgNames.LogOff;
            MnuRDMOLogout.Name = nameof(MnuRDMOLogout);
            MnuRDMOLogout.Text = UIResources.butSignOut;
            MnuRDMOLogout.ActionState = ActionStateManager.DaldevelSignOutState;
            MnuRDMOCreateAccount.SvgName = SvgNames.CloudCreateAccount;
            MnuRDMOCreateAccount.Name = nameof(MnuRDMOCreateAccount);
            MnuRDMOCreateAccount.Text = UIResources.mnuRDMOCreateAccount;
            MnuRDMOCreateAccount.ActionState = ActionStateManager.DaldevelCreateAccountState;
            MnuRDMOEditAccount.SvgName = SvgNames.CloudEditAccount;
            MnuRDMOEditAccount.Name = nameof(MnuRDMOEditAccount);
            MnuRDMOEditAccount.Text = UIResources.mnuRDMOEditAccount;
            MnuRDMOEditAccount.ActionState = ActionStateManager.DaldevelEditAccountState;
            // The application password item is configured with AddApplicationPasswordState and the
            // ApplicationPassword icon.
            MnuRDMOApplicationPassword.SvgName = SvgNames.ApplicationPassword;
            MnuRDMOApplicationPassword.Name = nameof(MnuRDMOApplicationPassword);
            MnuRDMOApplicationPassword.Text = UIResources.mnuApplicationPassword;
            MnuRDMOApplicationPassword.ActionState = ActionStateManager.AddApplicationPasswordState;
        }

        /// <summary>
        /// Two groups: four log and analyzer reports, then MnuMoreReports alone.
        /// </summary>
        private void InitReportsMenus()
        {
            MnuReports.DropDownItems = [
                [
                    MnuViewConnectionLogGlobal,
                    MnuViewAdministrationLogs,
                    MnuEntrySecurityAnalyzer,
                    MnuPasswordAnalyzer
                ],
                [MnuMoreReports]
            ];
            MnuReports.SvgName = SvgNames.Report;
            // The Name is the capitalized literal "MnuReports", unlike the lowercase "mnu"
            // literals used for most items.
            MnuReports.Name = "MnuReports";
            MnuReports.Text = UIResources.lblReports;

            MnuViewConnectionLogGlobal.SvgName = SvgNames.SharedLog;
            MnuViewConnectionLogGlobal.Name = "mnuViewConnectionLogGlobal";
            MnuViewConnectionLogGlobal.Text = UIResources.mnuViewConnectionLogGlobal;
            MnuViewConnectionLogGlobal.ActionState = ActionStateManager.ActivityLogsState;

            MnuViewAdministrationLogs.SvgName = SvgNames.AdministrationLog;
            MnuViewAdministrationLogs.Name = "mnuViewAdministrationLogs";
            MnuViewAdministrationLogs.Text = UIResources.lblAdministrationLogs;
            MnuViewAdministrationLogs.ActionState = ActionStateManager.AdministrationLogsState;
            // Name is set before SvgName in these analyzer items. The analyzer uses
            // EntrySecurityAnalyzerState.
            MnuEntrySecurityAnalyzer.Name = "mnuEntrySecurityAnalyzer";
            MnuEntrySecurityAnalyzer.SvgName = SvgNames.EntrySecurityAnalyzer;
            MnuEntrySecurityAnalyzer.Text = UIResources.mnuEntrySecurityAnalyzer;
            MnuEntrySecurityAnalyzer.ActionState = ActionStateManager.EntrySecurityAnalyzerState;
            MnuPasswordAnalyzer.Name = "mnuPasswordAnalyzer";
            // The icon key is spelled PasswordAnalyser, while the field and state say Analyzer.
            MnuPasswordAnalyzer.SvgName = SvgNames.PasswordAnalyser;
            MnuPasswordAnalyzer.Text = UIResources.gbPasswordAnalyzerReport;
            MnuPasswordAnalyzer.ActionState = ActionStateManager.PasswordAnalyzerState;

            // This item shares the Report icon with its parent menu and uses ReportsState.
            MnuMoreReports.SvgName = SvgNames.Report;
            MnuMoreReports.Name = "mnuMoreReports";
            MnuMoreReports.Text = UIResources.gbMoreReports;
            MnuMoreReports.ActionState = ActionStateManager.ReportsState;
        }
        
        /// <summary>
        /// Three groups: the password, SSH key and port generators; five utilities from network
        /// scan to TLS diagnostics; and an empty collection. It also sets up MnuThumbnail for the
        /// window menu.
        /// </summary>
        private void InitToolsMenus()
        {
            // The this qualifier changes nothing; it names the same field as the unqualified
            // lines.
            this.MnuTools.Name = "mnuTools";
            MnuTools.DropDownItems = [
                [
                    MnuPasswordGenerator,
                    MnuSSHKeyGenerator,
                    MnuPortGenerator
                ],
                [
                    MnuNetworkScan,
                    MnuCertificates,
                    MnuKeyAgent,
                    MnuTrpPlayer,
                    MnuTlsDiagnostics
                ],
                []
            ];
            MnuTools.Text = UIResources.lblTools;
            // Thumbnail is a toggle with no ActionState, listed in the window menu rather than
            // under Tools.
            MnuThumbnail.Name = "mnuThumbnail";
            MnuThumbnail.SvgName = SvgNames.Thumbnails;
            MnuThumbnail.Text = UIResources.mnuLayoutThumbnailsPane;

            MnuNetworkScan.Name = "mnuNetworkScan";
            MnuNetworkScan.SvgName = SvgNames.ImportNetworkScan;
            MnuNetworkScan.Text = UIResources.lblNetworkScan;
            MnuNetworkScan.ActionState = ActionStateManager.NetworkScanState;

            MnuPasswordGenerator.Name = "mnuPasswordGenerator";
            MnuPasswordGenerator.SvgName = SvgNames.PasswordGenerator;
            MnuPasswordGenerator.Text = UIResources.lblPasswordGenerator + "...";
            MnuPasswordGenerator.ActionState = ActionStateManager.PasswordGeneratorState;

            // The state member is spelled SshKeyGeneratorSate, and the reference must match that
            // spelling.
            MnuSSHKeyGenerator.Name = "mnuSSHKeyGenerator";
            MnuSSHKeyGenerator.SvgName = SvgNames.SSHGenerator;
            MnuSSHKeyGenerator.Text = UIResources.mnuSshKeyGenerator + "...";
            MnuSSHKeyGenerator.ActionState = ActionStateManager.SshKeyGeneratorSate;

            MnuCertificates.Name = "mnuCertificates";
            MnuCertificates.SvgName = SvgNames.Certificates;
            MnuCertificates.Text = UIResources.mnuCertificateFiles;
            MnuCertificates.ActionState = ActionStateManager.EditCertificates;

            MnuKeyAgent.Name = "mnuKeyAgent";
            MnuKeyAgent.SvgName = SvgNames.KeyAgentManager;
            MnuKeyAgent.Text = UIResources.gbKeyAgent + "...";
            MnuKeyAgent.ActionState = ActionStateManager.ViewKeyAgentManager;

            MnuTrpPlayer.Name = nameof(MnuTrpPlayer);
            MnuTrpPlayer.SvgName = SvgNames.TerminalPlaybackTRP;
            MnuTrpPlayer.Text = UIResources.mnuTerminalRecordingPlayback + "...";
            MnuTrpPlayer.ActionState = ActionStateManager.TerminalPlaybackTrpState;

            // TLS diagnostics uses the singular Certificate icon key, while MnuCertificates uses
            // Certificates.
            MnuTlsDiagnostics.Name = nameof(MnuTlsDiagnostics);
            MnuTlsDiagnostics.SvgName = SvgNames.Certificate;
            MnuTlsDiagnostics.Text = UIResources.mnuTlsDiagnostic + "...";
            MnuTlsDiagnostics.ActionState = ActionStateManager.TlsDiagnosticsState;
            // Port generator closes the first tools group even though it is configured last here.
            MnuPortGenerator.Name = nameof(MnuPortGenerator);
            MnuPortGenerator.SvgName = SvgNames.PortGenerator;
            MnuPortGenerator.Text = UIResources.mnuPortGenerator + "...";
            MnuPortGenerator.ActionState = ActionStateManager.PortGeneratorState;
        }

        /// <summary>
        /// Two groups: three toggles, then the layout submenu and MnuChangeDataSource. The
        /// change-data-source item was configured in InitFileMenus and is only placed here.
        /// </summary>
        private void InitWindowMenus()
        {
            MnuWindow.DropDownItems = [
                [
                    MnuToggleNavigation,
                    MnuToggleDashboard,
                    MnuThumbnail
                ],
                [
                    MnuLayout,
                    MnuChangeDataSource
                ]
            ];
            MnuWindow.Name = "mnuWindow";
            MnuWindow.Text = UIResources.gbWindow;
            MnuLayout.SvgName = SvgNames.Layout;
            MnuLayout.Name = "mnuLayout";
            MnuLayout.Text = UIResources.mnuWindowLayouts;
            // A nested drop-down: reset layout alone, then the top-bar and status-bar toggles.
            MnuLayout.DropDownItems = [
                [MnuResetLayout],
                [
                    MnuLayoutTopBar,
                    MnuLayoutStatusBar
                ]
            ];
            // Reset layout is the only item in this submenu with an ActionState.
            MnuResetLayout.SvgName = SvgNames.ResetLayout;
            MnuResetLayout.Name = nameof(MnuResetLayout);
            MnuResetLayout.Text = UIResources.mnuResetLayout;
            MnuResetLayout.ActionState = ActionStateManager.ResetLayoutState;
            // The bar toggles get icon, Name and Text only. Their Names come from nameof.
            MnuLayoutTopBar.SvgName = SvgNames.TopPane;
            MnuLayoutTopBar.Name = nameof(MnuLayoutTopBar);
            MnuLayoutTopBar.Text = UIResources.mnuLayoutTopPane;
            MnuLayoutStatusBar.SvgName = SvgNames.StatusBar;
            MnuLayoutStatusBar.Name = nameof(MnuLayoutStatusBar);
            MnuLayoutStatusBar.Text = UIResources.mnuLayoutStatusBar;
        }
    }
}
