/*
 * Declares, as public fields, the ControlActionButton instances that SessionMenuManager works
 * with, and in its constructor runs the Init routines that set them up for a given
 * SessionMenuMode. Every button is created by a field initializer, so each one exists as soon as
 * an instance is built, whatever the mode. The constructor stores the mode first and then calls
 * the Init routines in a fixed order, split into two batches around InitImportExportMenus. In
 * DataGrid mode only InitImportExportMenus runs. The other routines are skipped, and their buttons
 * stay as their constructors left them.
 */
using Client.Views.Controls;


namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        /// <summary>
        /// Each button here is built with ControlType.Button through a field initializer. In C#,
        /// field initializers run before the base constructor and before the constructor body. So
        /// every field below is already non-null when any Init routine runs, and it stays that way
        /// in DataGrid mode, where most routines are skipped. The readonly modifier fixes only
        /// which instance the field refers to. The button's own state can still be changed later
        /// through that reference.
        /// </summary>
        public readonly ControlActionButton MnuActions = new ControlActionButton(ControlType.Button);
        /// <summary>
        /// MnuAdd is the only button in this declaration list built with a second constructor
        /// argument, false. Every other field passes ControlType.Button alone. Any change to this
        /// call changes how this one button is built compared with all the others.
        /// </summary>
        public readonly ControlActionButton MnuAdd = new ControlActionButton(ControlType.Button,false);
        public readonly ControlActionButton MnuAddAttachment = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddContact = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddCredential = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddDataEntry = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddDocument = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddEntry = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddFromImport = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddFromTemplate = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddGroup = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddServerLog = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddSessionScriptTool = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddToLocalFavorites = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddToPlayList = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddTodo = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddVPN = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuAddWebsite = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEdit = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditBatchActions = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditChangeCredential = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditChangeHostName = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditConnectionLocalOverride = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditConnectionOverride = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditGeneral = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditAssetInformation = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditResetCredential = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditResetPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditSession = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCheckOut = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboard = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardConnectionString = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCopy = new ControlActionButton(ControlType.Button);
        /// <summary>
        /// The Custom1 to Custom3 buttons and the CustomField1 to CustomField3 buttons below are
        /// six separate fields, each with its own instance. A change to one of them does not affect
        /// its counterpart with the similar name.
        /// </summary>
        public readonly ControlActionButton MnuClipboardCustom1 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustom2 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustom3 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustomField1 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustomField2 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustomField3 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardDomain = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardHost = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardOTP = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardPaste = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardUrl = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardUserName = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardUserNameAndPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClipboardName = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCloneConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuClose = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCloseAll = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCollapseAll = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuConnectUsingGroup = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuContinuousPingConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCreateGroupShortcut = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCreatePlayList = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopyPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopySerial = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopyUserName = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopyUserNameAndPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryEmbeddedView = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryExternalView = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryOpenUrl = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryPasswordView = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryRunTypingMacro = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExecuteMacroFromList = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryRunTypingMacroInTabPage = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryView = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDefaultOpenConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDeleteConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuDocumentView = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuEditConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuEditConnectionLocalOverride = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuEditConnectionOverride = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExpandAll = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportDocument = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuFocus = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuGrantCheckOut = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuGrantTemporaryAccess = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMT = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTOpenKVM = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTPowerDown = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTPowerUp = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTReboot = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteReboot = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteReboot2 = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToBIOS = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToPXE = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToRedirectCD = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToRedirectFloppy = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTWebInterface = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuInventoryReport = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuLogOff = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuLogOffAll = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuModify = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuMoveToAnotherGroup = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpen = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuNavigateToConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenConsoleConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenConsoleNoCredentialLogon = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenEmbeddedConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenExternalConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenFromCredentialEntry = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenFromTemplate = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenFullScreenConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenNoConsoleConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenNoCredentialLogon = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenNoVPN = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenUsingMyPersonalCredentials = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenUsingMyPrivilegedAccount = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenPromptAlternateHost = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenScpConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenSftpConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenSelectParentFolderCredentials = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuOpenShareFolders = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuParent = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPamCheckSynchronizationStatus = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPamResetPassword = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPingConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPortScanConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCheckIsOnline = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPlayList = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPlayListManager = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuProperties = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuReconnect = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuRevokeTemporaryAccess = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCheckIn = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuRemoveFromLocalFavorites = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuRenameConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuReportAnIssue = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuRequestTemporaryAccess = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuRunTypingMacro = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuSaveAsTemplate = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuSwitchConnectionRepository = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuSelectAndOpen = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuSendViaMessage = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuServerHomePage = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuSortEntries = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuStatus = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuStatusEdit = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuTerminalSessions = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuToolsGroup = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuTraceRouteConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuTlsDiagnostics = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuUnhideCurrent = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuUnParent = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuUnseal = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuUpdateDocument = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewContact = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuVPN = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuVPNClose = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuVPNOpen = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuView = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewAttachments = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewConnectionHistory = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewCustomFields = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewDetails = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewInformation = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewOTP = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewPasswordHistory = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewSessionLog = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuViewTodo = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuWakeOnLan = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuWebManagement = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuCancelRequest = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuConnect = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuPendingCheckout = new ControlActionButton(ControlType.Button);
        /// <summary>
        /// From here down to MnuPendingCheckouts the fields are declared without readonly. Any code
        /// with access can replace these instances after construction. Code that kept an earlier
        /// reference would then hold a different object from the one the field now points to. The
        /// readonly fields above cannot be reassigned this way once the constructor finishes.
        /// </summary>
        public ControlActionButton MnuViewEmbeddedScript = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuExecuteMacroScriptTool = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuExecuteTypingMacroInPrevious = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuExecuteTypingMacroInTabPage = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuSelectConnectionsVault = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuSelectInNavigationPane = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuViewDocumentation = new ControlActionButton(ControlType.Button);

        public ControlActionButton MnuViewConnectionRecording = new ControlActionButton(ControlType.Button);

        /// <summary>
        /// MnuPendingCheckouts is a separate field from MnuPendingCheckout declared above, so the
        /// two names refer to two distinct button instances.
        /// </summary>
        public ControlActionButton MnuPendingCheckouts = new ControlActionButton(ControlType.Button);

        #region ImportExport

        /// <summary>
        /// The fields in the ImportExport region share the name of InitImportExportMenus. That is
        /// the only Init routine the constructor calls in every mode, including DataGrid. Like the
        /// other fields, each of these buttons is created before the constructor body runs.
        /// </summary>
        public readonly ControlActionButton MnuExportAllConnectionCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportAllConnectionHtml = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportAllConnectionsDocumentation = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportAllConnectionXml = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportConnectionList = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportConnectionListJson = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryDocumentation = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryHtml = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryXml = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportGroup = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportHostListCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportRDMConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportRDMConnectionJson = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportRDPConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuExportSpecial = new ControlActionButton(ControlType.Button);
        /// <summary>
        /// From here to the end of the region the field names start with MnuImport, while the
        /// fields above start with MnuExport. Each name is a separate instance built with
        /// ControlType.Button and no further argument.
        /// </summary>
        public readonly ControlActionButton MnuImportComputers = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportConnection = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportConnectionJson = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportContactsFrom = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromAesAuroraCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromAsbru = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromCoRD = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromDameWareMRC = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromDataVaultCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromJumpDesktop = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromKeePass = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromKeePassCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromKeePassXml = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromLastPassCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromLogMeIn = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromOnePasswordCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromOutlookContacts = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasspackCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasswordAgent = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasswordDepot = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasswordSafe = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPutty = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRDCM = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRemmina = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRoboForm = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRoyalTS = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromSplashIDCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromSSHConfigFile = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromTeamViewerManager = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromTerminals = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromVCardContacts = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportFromVisionApp = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportGroup = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportLoginFromOtherApplication = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportLoginGenericCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportNetworkScan = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportRDP = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportSerialCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportSessionFromOtherApplication = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportSessionGenericCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportGenericCsv = new ControlActionButton(ControlType.Button);
        public readonly ControlActionButton MnuImportLoginOnePasswordCsv = new ControlActionButton(ControlType.Button);

        #endregion

        /// <summary>
        /// Builds a manager for one SessionMenuMode. For example, with SessionMenuMode.DataGrid
        /// both mode checks fail, so only InitImportExportMenus runs. With any other mode all
        /// thirteen Init calls run in the order written: the seven from InitAddMenus to
        /// InitPamMenus, then InitImportExportMenus, then the five from InitStatusMenus to
        /// InitTreeViewMenus. Every button field already exists at this point because field
        /// initializers have run.
        /// </summary>
        public SessionMenuManager(SessionMenuMode mode)
        {
            // Mode is assigned before any Init routine is called, so a routine that reads Mode
            // sees the value passed in rather than a default.
            Mode = mode;

            // This check excludes only DataGrid, so any other SessionMenuMode value, including one
            // added later, runs this batch.
            if(mode != SessionMenuMode.DataGrid)
            {
                // These seven routines run in this order only outside DataGrid mode, and always
                // before InitImportExportMenus.
                InitAddMenus();
                InitDataEntryMenus();
                InitOpenMenus();
                InitVPNMenus();
                InitViewMenus();
                InitEditMenus();
                InitPamMenus();
            }

            // This call runs for every mode. It sits between the two conditional batches, so
            // outside DataGrid mode it runs after InitPamMenus and before InitStatusMenus. In
            // DataGrid mode it is the only Init call made.
            InitImportExportMenus();

            // This repeats the test at the first batch. Since mode is a parameter that is not
            // reassigned, both checks give the same result, and the two batches are always either
            // both run or both skipped.
            if(mode != SessionMenuMode.DataGrid)
            {
                // These five routines run only outside DataGrid mode, and only after
                // InitImportExportMenus has returned.
                InitStatusMenus();
                InitFavoriteMenus();
                InitClipboardMenus();
                InitToolMenus();
                InitTreeViewMenus();
            }
        }
    }
}
