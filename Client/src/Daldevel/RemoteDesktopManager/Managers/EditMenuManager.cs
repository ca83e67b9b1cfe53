/*
 * Holds the entry-menu buttons in one object and gives many of them a name, label, icon and state
 * once, when the object is built. The constructor runs a fixed sequence of Init methods. In
 * Portable mode only InitImportExportMenus runs, and every other button keeps what its constructor
 * gave it. The Init methods link buttons into drop-down lists by reference, so a button placed in
 * one method's list can be set up by another method before or after that. The Menus, ExportMenus,
 * ExportSpecialMenus and ImportMenus getters return fresh arrays over these same button instances.
 * ExportSpecialMenus is also read once during construction to fill MnuExportSpecial's drop-down.
 */
using Daldevel.RemoteDesktopManager.Business;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Views;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Sets up the entry menu buttons: each one gets a name, label, icon and the ActionState that
    /// decides when it is shown or enabled. Setup happens once, in the constructor. The Menus,
    /// ExportMenus, ExportSpecialMenus and ImportMenus getters build new arrays on every call, but
    /// the arrays hold these same button instances.
    /// </summary>
    public class EditMenuManager: BaseMenuManager
    {
        #region Members

        //File menu
        public readonly ControlActionButton MnuActions = new(ControlType.Button);

        /// <summary>
        /// Every button is created here, whatever the mode. Only the Init methods below give a
        /// button its name, text, icon and state. A field that none of them touches, or that
        /// Portable mode skips, keeps whatever ControlActionButton's constructor gives it.
        /// </summary>
        public readonly ControlActionButton MnuAdd = new(ControlType.Button);
        public readonly ControlActionButton MnuAddAttachment = new(ControlType.Button);
        /// <summary>
        /// In this class it sits only in the first group of MnuAdd's drop-down, next to
        /// MnuAddGroup. Menus does not list it at top level. InitAddMenus gives it the Session icon
        /// and AddConnectionState, which governs it apart from the other Add items.
        /// </summary>
        public readonly ControlActionButton MnuAddConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuAddContact = new(ControlType.Button);
        public readonly ControlActionButton MnuAddCredential = new(ControlType.Button);
        public readonly ControlActionButton MnuAddDataEntry = new(ControlType.Button);
        public readonly ControlActionButton MnuAddDocument = new(ControlType.Button);
        /// <summary>
        /// Menus lists this as the first item of group B, ahead of MnuCloneConnection and MnuAdd,
        /// so it is available at top level without going through the Add drop-down. InitAddMenus
        /// gives it the Add icon and AddEntryState, a state none of the Add drop-down items use.
        /// </summary>
        public readonly ControlActionButton MnuAddEntry = new(ControlType.Button);
        public readonly ControlActionButton MnuAddFromImport = new(ControlType.Button);
        public readonly ControlActionButton MnuAddFromTemplate = new(ControlType.Button);
        public readonly ControlActionButton MnuAddGroup = new(ControlType.Button);
        public readonly ControlActionButton MnuAddServerLog = new(ControlType.Button);
        public readonly ControlActionButton MnuAddSessionScriptTool = new(ControlType.Button);
        public readonly ControlActionButton MnuAddToLocalFavorites = new(ControlType.Button);
        public readonly ControlActionButton MnuAddToPlayList = new(ControlType.Button);
        public readonly ControlActionButton MnuAddTodo = new(ControlType.Button);
        public readonly ControlActionButton MnuAddVPN = new(ControlType.Button);
        public readonly ControlActionButton MnuAddWebsite = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEdit = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditBatchActions = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditChangeCredential = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditChangeHostName = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditConnectionLocalOverride = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditConnectionOverride = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditGeneral = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditAssetInformation = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditResetCredential = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditResetPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuBatchEditSession = new(ControlType.Button);
        /// <summary>
        /// Menus lists it right after MnuCheckIn. InitOpenMenus gives it CheckOutState, and
        /// MnuGrantCheckOut gets the same CheckOut icon with GrantCheckOutState, so the two buttons
        /// look alike and differ only by label and state.
        /// </summary>
        public readonly ControlActionButton MnuCheckOut = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboard = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardConnectionString = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCopy = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustom1 = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustom2 = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustom3 = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustomField1 = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustomField2 = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardCustomField3 = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardDomain = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardHost = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardOTP = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardPaste = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardUrl = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardUserName = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardUserNameAndPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuClipboardName = new(ControlType.Button);
        public readonly ControlActionButton MnuCloneConnection = new(ControlType.Button);
        /// <summary>
        /// Menus lists it in group A right before MnuReconnect and MnuLogOff. InitOpenMenus gives
        /// it the Disconnect icon and CloseSessionState, and in Portable mode none of these three
        /// is configured.
        /// </summary>
        public readonly ControlActionButton MnuClose = new(ControlType.Button);
        public readonly ControlActionButton MnuCloseAll = new(ControlType.Button);
        public readonly ControlActionButton MnuCollapseAll = new(ControlType.Button);
        public readonly ControlActionButton MnuConnectUsingGroup = new(ControlType.Button);
        public readonly ControlActionButton MnuContinuousPingConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuCreateGroupShortcut = new(ControlType.Button);
        public readonly ControlActionButton MnuCreatePlayList = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopyPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopySerial = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopyUserName = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryCopyUserNameAndPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryEmbeddedView = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryExternalView = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryOpenUrl = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryPasswordView = new(ControlType.Button);
        /// <summary>
        /// The Name string "MnuDataEntryRunTypingMacro" is given to MnuExecuteMacroScriptTool in
        /// InitDataEntryMenus, not to this field. The two are separate objects, so setting
        /// properties here does not change that button.
        /// </summary>
        public readonly ControlActionButton MnuDataEntryRunTypingMacro = new(ControlType.Button);
        public readonly ControlActionButton MnuExecuteMacroFromList = new(ControlType.Button);
        /// <summary>
        /// The Name string "MnuDataEntryRunTypingMacroInTabPage" is given to
        /// MnuExecuteTypingMacroInTabPage in InitDataEntryMenus. This field is a different object
        /// with no settings from this class.
        /// </summary>
        public readonly ControlActionButton MnuDataEntryRunTypingMacroInTabPage = new(ControlType.Button);
        public readonly ControlActionButton MnuDataEntryView = new(ControlType.Button);
        public readonly ControlActionButton MnuDefaultOpenConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuDeleteConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuDocumentView = new(ControlType.Button);
        public readonly ControlActionButton MnuEditConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuEditConnectionLocalOverride = new(ControlType.Button);
        public readonly ControlActionButton MnuEditConnectionOverride = new(ControlType.Button);
        public readonly ControlActionButton MnuExpandAll = new(ControlType.Button);
        public readonly ControlActionButton MnuExportDocument = new(ControlType.Button);
        public readonly ControlActionButton MnuFocus = new(ControlType.Button);
        public readonly ControlActionButton MnuGrantCheckOut = new(ControlType.Button);
        public readonly ControlActionButton MnuGrantTemporaryAccess = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMT = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTOpenKVM = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTPowerDown = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTPowerUp = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTReboot = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteReboot = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteReboot2 = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToBIOS = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToPXE = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToRedirectCD = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTRemoteRebootToRedirectFloppy = new(ControlType.Button);
        public readonly ControlActionButton MnuIntelAMTWebInterface = new(ControlType.Button);
        public readonly ControlActionButton MnuInventoryReport = new(ControlType.Button);
        public readonly ControlActionButton MnuLogOff = new(ControlType.Button);
        public readonly ControlActionButton MnuLogOffAll = new(ControlType.Button);
        /// <summary>
        /// Parent of the Edit drop-down that InitEditMenus builds. Menus places it in group B after
        /// MnuAdd. Its drop-down holds MnuStatus, whose own drop-down InitStatusMenus fills only
        /// later in the constructor.
        /// </summary>
        public readonly ControlActionButton MnuModify = new(ControlType.Button);
        public readonly ControlActionButton MnuMoveToAnotherGroup = new(ControlType.Button);
        /// <summary>
        /// InitOpenMenus sets its Name to "MnuOpenGroup", not to the field name, so code that looks
        /// this button up by Name must use that string. Whether it has a drop-down at all depends
        /// on the policy check in that method.
        /// </summary>
        public readonly ControlActionButton MnuOpen = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuNavigateToConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenConsoleConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenConsoleNoCredentialLogon = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenEmbeddedConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenExternalConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenFromCredentialEntry = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenFromTemplate = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenFullScreenConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenNoConsoleConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenNoCredentialLogon = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenNoVPN = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenUsingMyPersonalCredentials = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenUsingMyPrivilegedAccount = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenPromptAlternateHost = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenScpConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenSftpConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenSelectParentFolderCredentials = new(ControlType.Button);
        public readonly ControlActionButton MnuOpenShareFolders = new(ControlType.Button);
        /// <summary>
        /// Configured in InitOpenMenus, not in InitViewMenus, with ViewPasswordState. Menus lists
        /// it in group A just before MnuViewOTP, and the View drop-down does not contain it.
        /// </summary>
        public readonly ControlActionButton MnuViewPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuParent = new(ControlType.Button);
        public readonly ControlActionButton MnuPamCheckSynchronizationStatus = new(ControlType.Button);
        public readonly ControlActionButton MnuPamResetPassword = new(ControlType.Button);
        public readonly ControlActionButton MnuPingConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuPortScanConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuCheckIsOnline = new(ControlType.Button);
        public readonly ControlActionButton MnuPlayList = new(ControlType.Button);
        public readonly ControlActionButton MnuPlayListManager = new(ControlType.Button);
        public readonly ControlActionButton MnuProperties = new(ControlType.Button);
        public readonly ControlActionButton MnuReconnect = new(ControlType.Button);
        public readonly ControlActionButton MnuRevokeTemporaryAccess = new(ControlType.Button);
        /// <summary>
        /// InitOpenMenus gives it the CheckIn icon and CheckInState. Menus lists it between
        /// MnuConnect and MnuCheckOut, so check-in and check-out sit side by side and their
        /// separate states decide which of them applies.
        /// </summary>
        public readonly ControlActionButton MnuCheckIn = new(ControlType.Button);
        public readonly ControlActionButton MnuRemoveFromLocalFavorites = new(ControlType.Button);
        public readonly ControlActionButton MnuRenameConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuReportAnIssue = new(ControlType.Button);
        public readonly ControlActionButton MnuRequestTemporaryAccess = new(ControlType.Button);
        public readonly ControlActionButton MnuRunTypingMacro = new(ControlType.Button);
        public readonly ControlActionButton MnuSaveAsTemplate = new(ControlType.Button);
        public readonly ControlActionButton MnuSwitchConnectionRepository = new(ControlType.Button);
        public readonly ControlActionButton MnuSelectAndOpen = new(ControlType.Button);
        public readonly ControlActionButton MnuSendViaMessage = new(ControlType.Button);
        public readonly ControlActionButton MnuServerHomePage = new(ControlType.Button);
        public readonly ControlActionButton MnuSortEntries = new(ControlType.Button);
        /// <summary>
        /// Parent of a two-group drop-down built only in InitStatusMenus: one generated button per
        /// status descriptor, then MnuStatusEdit. It is also the last item in the third group of
        /// MnuModify's drop-down.
        /// </summary>
        public readonly ControlActionButton MnuStatus = new(ControlType.Button);
        public readonly ControlActionButton MnuStatusEdit = new(ControlType.Button);
        public readonly ControlActionButton MnuTerminalSessions = new(ControlType.Button);
        public readonly ControlActionButton MnuToolsGroup = new(ControlType.Button);
        public readonly ControlActionButton MnuTraceRouteConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuUnhideCurrent = new(ControlType.Button);
        public readonly ControlActionButton MnuUnParent = new(ControlType.Button);
        public readonly ControlActionButton MnuUnseal = new(ControlType.Button);
        public readonly ControlActionButton MnuUpdateDocument = new(ControlType.Button);
        public readonly ControlActionButton MnuViewConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuViewContact = new(ControlType.Button);
        public readonly ControlActionButton MnuVPN = new(ControlType.Button);
        public readonly ControlActionButton MnuVPNClose = new(ControlType.Button);
        public readonly ControlActionButton MnuVPNOpen = new(ControlType.Button);

        //View menu
        public readonly ControlActionButton MnuView = new(ControlType.Button);
        public readonly ControlActionButton MnuViewAttachments = new(ControlType.Button);
        public readonly ControlActionButton MnuViewConnectionHistory = new(ControlType.Button);
        public readonly ControlActionButton MnuViewCustomFields = new(ControlType.Button);
        public readonly ControlActionButton MnuViewDetails = new(ControlType.Button);
        public readonly ControlActionButton MnuViewInformation = new(ControlType.Button);
        public readonly ControlActionButton MnuViewOTP = new(ControlType.Button);
        public readonly ControlActionButton MnuViewPasswordHistory = new(ControlType.Button);
        public readonly ControlActionButton MnuViewSessionLog = new(ControlType.Button);
        public readonly ControlActionButton MnuViewTodo = new(ControlType.Button);

        //Action menu
        public readonly ControlActionButton MnuWakeOnLan = new(ControlType.Button);
        public readonly ControlActionButton MnuWebManagement = new(ControlType.Button);

        //PAM menu
        public readonly ControlActionButton MnuCancelRequest = new(ControlType.Button);
        /// <summary>
        /// InitPamMenus gives it the Connect icon, which MnuOpenConnection and MnuSelectAndOpen
        /// also use, together with ConnectState. Menus lists all three in group A, so only their
        /// labels and states tell them apart.
        /// </summary>
        public readonly ControlActionButton MnuConnect = new(ControlType.Button);
        public readonly ControlActionButton MnuPendingCheckout = new(ControlType.Button);

        // Embedded scripted connection
        public ControlActionButton MnuViewEmbeddedScript = new(ControlType.Button);
        /// <summary>
        /// Unlike the fields above, these are not readonly. The drop-down lists built in the Init
        /// methods keep the instance that was here at construction time, so assigning a new button
        /// to one of these fields later does not reach a drop-down that already holds the old one.
        /// </summary>
        public ControlActionButton MnuExecuteMacroScriptTool = new(ControlType.Button);
        /// <summary>
        /// Both macro targets are items in MnuExecuteMacroScriptTool's single-group drop-down.
        /// InitDataEntryMenus gives them Name strings that begin with MnuDataEntryRunTypingMacro
        /// rather than with their own field names.
        /// </summary>
        public ControlActionButton MnuExecuteTypingMacroInPrevious = new(ControlType.Button);
        public ControlActionButton MnuExecuteTypingMacroInTabPage = new(ControlType.Button);

        /// <summary>
        /// InitOpenMenus gives it the Vault icon, the mnuChangeRepository label and
        /// SelectConnectionVaultState. Like the other fields in this block, it can be given a new
        /// object later, and then it no longer matches what the constructor configured.
        /// </summary>
        public ControlActionButton MnuSelectConnectionsVault = new(ControlType.Button);
        public ControlActionButton MnuSelectInNavigationPane = new(ControlType.Button);
        public ControlActionButton MnuViewDocumentation = new(ControlType.Button);
        public ControlActionButton MnuViewConnectionRecording = new(ControlType.Button);
        /// <summary>
        /// This plural field is the one InitPamMenus configures, with the TabList icon and
        /// PendingCheckoutsState. The singular MnuPendingCheckout above is a separate object.
        /// </summary>
        public ControlActionButton MnuPendingCheckouts = new(ControlType.Button);

        /// <summary>
        /// Of the export buttons, InitImportExportMenus configures MnuExportAllConnectionXml,
        /// MnuExportConnectionList, MnuExportEntryXml, MnuExportRDMConnection,
        /// MnuExportRDPConnection and MnuExportSpecial. ExportMenus and ExportSpecialMenus arrange
        /// exactly those six.
        /// </summary>
        public readonly ControlActionButton MnuExportAllConnectionCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuExportAllConnectionHtml = new(ControlType.Button);
        public readonly ControlActionButton MnuExportAllConnectionsDocumentation = new(ControlType.Button);
        public readonly ControlActionButton MnuExportAllConnectionXml = new(ControlType.Button);
        public readonly ControlActionButton MnuExportConnectionList = new(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryDocumentation = new(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryHtml = new(ControlType.Button);
        public readonly ControlActionButton MnuExportEntryXml = new(ControlType.Button);
        public readonly ControlActionButton MnuExportGroup = new(ControlType.Button);
        public readonly ControlActionButton MnuExportHostListCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuExportRDMConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuExportRDPConnection = new(ControlType.Button);
        /// <summary>
        /// Sits alone in the third group of ExportMenus. Its drop-down is filled in
        /// InitImportExportMenus from a single read of ExportSpecialMenus, so the XML export items
        /// are reached through it.
        /// </summary>
        public readonly ControlActionButton MnuExportSpecial = new(ControlType.Button);

        /// <summary>
        /// InitImportExportMenus configures MnuImportConnection, MnuImportNetworkScan,
        /// MnuImportRDP, MnuImportSessionFromOtherApplication, MnuImportSessionGenericCsv and five
        /// MnuImportFrom items (Asbru, RDCM, Remmina, RoyalTS and SSHConfigFile). ImportMenus and
        /// the other-application drop-down list just these buttons.
        /// </summary>
        public readonly ControlActionButton MnuImportComputers = new(ControlType.Button);
        public readonly ControlActionButton MnuImportConnection = new(ControlType.Button);
        public readonly ControlActionButton MnuImportContactsFrom = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromAesAuroraCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromAsbru = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromCoRD = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromDameWareMRC = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromDataVaultCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromJumpDesktop = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromKeePass = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromKeePassCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromKeePassXml = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromLastPassCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromLogMeIn = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromOnePasswordCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromOutlookContacts = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasspackCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasswordAgent = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasswordDepot = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPasswordSafe = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromPutty = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRDCM = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRemmina = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRoboForm = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromRoyalTS = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromSplashIDCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromSSHConfigFile = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromTeamViewerManager = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromTerminals = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromVCardContacts = new(ControlType.Button);
        public readonly ControlActionButton MnuImportFromVisionApp = new(ControlType.Button);
        public readonly ControlActionButton MnuImportGroup = new(ControlType.Button);
        public readonly ControlActionButton MnuImportLoginFromOtherApplication = new(ControlType.Button);
        public readonly ControlActionButton MnuImportLoginGenericCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportNetworkScan = new(ControlType.Button);
        public readonly ControlActionButton MnuImportRDP = new(ControlType.Button);
        public readonly ControlActionButton MnuImportSerialCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportSessionFromOtherApplication = new(ControlType.Button);
        public readonly ControlActionButton MnuImportCsv = new(ControlType.Button);
        /// <summary>
        /// Alone in the second group of ImportMenus. InitImportExportMenus gives it the Import icon
        /// and ImportFromCSVState, and it runs in Portable mode too.
        /// </summary>
        public readonly ControlActionButton MnuImportSessionGenericCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportGenericCsv = new(ControlType.Button);
        public readonly ControlActionButton MnuImportLoginOnePasswordCsv = new(ControlType.Button);

        #endregion

        #region Properties

        /// <summary>
        /// Top-level layout of the entry menu: one group, with items in the order written, marked A
        /// and B. A new array and list are built on each read, so changing the returned list does
        /// not change later reads.
        /// </summary>
        public List<ControlActionButton>[] Menus
        {
            // The layout draws on buttons set up by several Init methods. In group A these include
            // InitEditMenus for MnuUnseal, InitDataEntryMenus for the open-URL and copy items,
            // InitViewMenus for MnuDocumentView, InitOpenMenus for the open and check items,
            // InitPamMenus for MnuConnect and MnuCancelRequest, and InitClipboardMenus for the
            // clipboard items.
            get
            {
                // Callers get the same button objects each time, so state set on a button (text,
                // enabled) shows through every array this getter returns.
                return new List<ControlActionButton>[]
                {
                    new()
                    {
                        //A
                        MnuUnseal,

                        MnuDataEntryOpenUrl,
                        MnuDocumentView,
                        MnuDataEntryCopyUserNameAndPassword,
                        MnuDataEntryCopyUserName,
                        MnuDataEntryCopyPassword,
                        MnuDataEntryCopySerial,
                        
                        MnuOpenConnection,
                        MnuSelectAndOpen,
                        MnuSwitchConnectionRepository,
                        MnuConnect,
                        MnuCheckIn,
                        MnuCheckOut,
                        MnuGrantCheckOut,
                        MnuCancelRequest,
                        MnuOpen,
                        MnuViewPassword,
                        MnuViewOTP,
                        
                        MnuClipboardUserNameAndPassword,
                        MnuClipboardUserName,
                        MnuClipboardPassword,
                        MnuClipboardOTP,
                        
                        MnuClose,
                        MnuReconnect,
                        MnuLogOff,
                        
                        //B
                        MnuAddEntry,
                        MnuCloneConnection,
                        MnuAdd,
                        MnuModify,
                        MnuReportAnIssue,
                        MnuMoveToAnotherGroup,
                        MnuSendViaMessage,
                        MnuDeleteConnection,
                        
                        MnuAddToLocalFavorites,
                        MnuRemoveFromLocalFavorites,
                        
                        MnuPlayList,
                        
                        MnuClipboard,
                        MnuToolsGroup,
                        MnuView,
                        
                        MnuImportGroup,
                        MnuExportGroup,
                        
                        MnuExpandAll,
                        MnuCollapseAll,

                        MnuProperties,
                        MnuNavigateToConnection
                    }
                };
            }
        }

        /// <summary>
        /// Read through UIManager on every access rather than captured, so it always refers to
        /// whatever FrmMain is at the time of the call.
        /// </summary>
        public IConnectionSource Source => UIManager.FrmMain;

        /// <summary>
        /// Set only by the constructor. It decides which Init methods ran, so it stays fixed for
        /// the life of this manager.
        /// </summary>
        public SessionMenuMode Mode { get; private set; }

        #endregion

        /// <summary>
        /// Configures every menu once. In Portable mode only the import/export items are set up.
        /// The buttons that Menus lists (open, clipboard, add, edit and so on) then stay
        /// unconfigured, although Menus still returns them.
        /// </summary>
        public EditMenuManager(SessionMenuMode mode)
        {
            // Mode is assigned before any Init method runs, so any code called from the
            // constructor already sees the final value. That includes an override of
            // ExportSpecialMenus reached through InitImportExportMenus.
            this.Mode = mode;
            
            // Drop-down lists hold references to the button objects, not copies. A button can
            // therefore sit in a drop-down built by one Init method and receive its text and state
            // from a later one: MnuModify lists MnuStatus, which is configured in InitStatusMenus
            // further down.
            if (mode != SessionMenuMode.Portable)
            {
                // InitAddMenus also sets up MnuViewConnection, which InitViewMenus places in the
                // View drop-down two calls later. Because both methods refer to the same object
                // and only one of them sets its properties, swapping these two calls would give
                // the same result.
                InitAddMenus();
                InitDataEntryMenus();
                // Among the calls in this block, only InitOpenMenus consults PolicyManager. The
                // Open drop-down is therefore the one layout here whose presence depends on
                // policy.
                InitOpenMenus();
                InitVPNMenus();
                InitViewMenus();
                // InitEditMenus only stores references to buttons that other Init methods
                // configure and reads none of their properties. Moving it before or after
                // InitOpenMenus or InitStatusMenus does not change what the Edit drop-down ends up
                // showing.
                InitEditMenus();
                // InitPamMenus configures MnuConnect and MnuCancelRequest, both listed in group A
                // of Menus, plus MnuPendingCheckouts.
                InitPamMenus();
            }

            // Runs in every mode, including Portable, so import and export stay available when
            // nothing else is configured.
            InitImportExportMenus();

            // Status, favorites, clipboard and tree-view items are skipped in Portable mode, the
            // same as the first block.
            if (mode != SessionMenuMode.Portable)
            {
                // Each call creates fresh status buttons, one per descriptor, so two managers
                // never share status items even when they show the same descriptors.
                InitStatusMenus();
                // InitFavoriteMenus configures MnuAddToLocalFavorites and
                // MnuRemoveFromLocalFavorites, which Menus lists next to each other in group B.
                InitFavoriteMenus();
                // InitClipboardMenus runs after InitDataEntryMenus. Both assign
                // ClipboardPasswordState, but to different buttons (MnuClipboardPassword here,
                // MnuDataEntryCopyPassword there), so their order does not change either result.
                InitClipboardMenus();
                // InitTreeViewMenus configures the expand-all and collapse-all buttons, which
                // Menus lists near the end of group B.
                InitTreeViewMenus();
            }
        }

        #region AddMenu
        
        /// <summary>
        /// Configures the Add drop-down and its entries, plus MnuViewConnection, which the View
        /// drop-down lists later. Its only configuration comes from here, so it gets no label or
        /// state in Portable mode.
        /// </summary>
        private void InitAddMenus()
        {            
            // For every button this method configures, the Name string equals the field name. A
            // lookup by Name can therefore use the field name here, which does not hold for some
            // buttons set up elsewhere, such as MnuOpen.
            MnuAddEntry.SvgName = SvgNames.Add;
            MnuAddEntry.Name = "MnuAddEntry";
            MnuAddEntry.Text = UIResources.mnuAddEntry;
            MnuAddEntry.ActionState = ActionStateManager.AddEntryState;

            // First item of the Add drop-down. AddConnectionState governs it separately from
            // AddEntryState on MnuAddEntry, which Menus lists at top level.
            MnuAddConnection.SvgName = SvgNames.Session;
            MnuAddConnection.Name = "MnuAddConnection";
            MnuAddConnection.Text = UIResources.mnuAddConnection;
            MnuAddConnection.ActionState = ActionStateManager.AddConnectionState;
            
            MnuAddGroup.SvgName = SvgNames.Group;
            MnuAddGroup.Name = "MnuAddGroup";
            MnuAddGroup.Text = UIResources.mnuAddGroup;
            MnuAddGroup.ActionState = ActionStateManager.AddGroupState;
            
            // The Credentials icon set here is also given to MnuOpenFromCredentialEntry in
            // InitOpenMenus, so the two buttons look alike and differ by label and state.
            MnuAddCredential.SvgName = SvgNames.Credentials;
            MnuAddCredential.Name = "MnuAddCredential";
            MnuAddCredential.Text = UIResources.mnuAddCredential;
            MnuAddCredential.ActionState = ActionStateManager.AddCredentialState;
            
            MnuAddDocument.SvgName = SvgNames.Document;
            MnuAddDocument.Name = "MnuAddDocument";
            MnuAddDocument.Text = UIResources.mnuAddDocument;
            MnuAddDocument.ActionState = ActionStateManager.AddDocumentEntryState;
   
            MnuAddContact.SvgName = SvgNames.Contact;
            MnuAddContact.Name = "MnuAddContact";
            MnuAddContact.Text = UIResources.mnuAddContact;
            
            // Text is UIResources.lblView, the same label InitViewMenus gives MnuView and
            // MnuDocumentView. These three buttons share a label and differ by Name and state.
            MnuViewConnection.SvgName = SvgNames.View;
            MnuViewConnection.Name = "MnuViewConnection";
            MnuViewConnection.Text = UIResources.lblView;
            MnuViewConnection.ActionState = ActionStateManager.ViewState;
            
            // Leads the second Add group, ahead of MnuAddCredential and MnuAddContact, although it
            // is configured after both. The order of these statements has no effect on the order
            // of the list items.
            MnuAddDataEntry.SvgName = SvgNames.Account;
            MnuAddDataEntry.Name = "MnuAddDataEntry";
            MnuAddDataEntry.Text = UIResources.mnuAddDataEntry;
            MnuAddDataEntry.ActionState = ActionStateManager.AddDataEntryState;

            // The trailing "..." is added to the resource text here, while MnuUpdateDocument,
            // MnuOpenFromTemplate and MnuOpenFromCredentialEntry set Ellipsis = true instead. Both
            // forms occur in this class.
            MnuSaveAsTemplate.SvgName = SvgNames.SaveAsTemplate;
            MnuSaveAsTemplate.Name = "MnuSaveAsTemplate";
            MnuSaveAsTemplate.Text = UIResources.mnuSaveAsTemplate + "...";
            MnuSaveAsTemplate.ActionState = ActionStateManager.SaveAsTemplateState;
            
            // Menus lists it in group B between MnuAddEntry and MnuAdd, and the Add drop-down does
            // not contain it. It uses the Duplicate icon and CloneConnectionState.
            MnuCloneConnection.SvgName = SvgNames.Duplicate;
            MnuCloneConnection.Name = "MnuCloneConnection";
            MnuCloneConnection.Text = UIResources.mnuCloneConnection;
            MnuCloneConnection.ActionState = ActionStateManager.CloneConnectionState;
            
            MnuAdd.Name = "MnuAdd";
            MnuAdd.Text = UIResources.lblAdd;
            // Each inner list is one group of items, in the order written. The fourth group is
            // empty and holds no items; MnuSaveAsTemplate is in a group of its own after it.
            MnuAdd.DropDownItems = new List<ControlActionButton>[]
                {
                    new List<ControlActionButton> { MnuAddConnection, MnuAddGroup },
                    new List<ControlActionButton> { MnuAddDataEntry, MnuAddCredential, MnuAddContact },
                    new List<ControlActionButton> { MnuAddDocument },
                    new List<ControlActionButton>{},
                    new List<ControlActionButton>{MnuSaveAsTemplate}
                };
        }

        #endregion

        #region ClipboardMenu

        /// <summary>
        /// Configures the Clipboard drop-down and the copy items that Menus also lists directly at
        /// top level. The same button object appears both in this drop-down and in the top-level
        /// list.
        /// </summary>
        private void InitClipboardMenus()
        {
            ConnectionControlStates conctionState = new ConnectionControlStates(this.Source);

            MnuRunTypingMacro.SvgName = SvgNames.ExecuteMacro;
            MnuRunTypingMacro.Name = "MnuRunTypingMacro";
            MnuRunTypingMacro.Text = UIResources.mnuRunTypingMacro;

            // Listed in Menus group B. The ClipboardState set here belongs to the parent only, and
            // each configured item in its drop-down carries its own Clipboard...State.
            MnuClipboard.Name = "MnuClipboard";
            MnuClipboard.Text = UIResources.lblClipboard;
            MnuClipboard.ActionState = ActionStateManager.ClipboardState;
            
            // Five groups: host/URL, the credential fields, Custom1–3, CustomField1–3, then
            // copy/paste. MnuClipboardOTP and MnuClipboardUserNameAndPassword are configured below
            // but appear in Menus, not in this drop-down.
            MnuClipboard.DropDownItems = new List<ControlActionButton>[]{
                new List<ControlActionButton>{MnuClipboardHost, MnuClipboardUrl},
                new List<ControlActionButton>{MnuClipboardUserName, MnuClipboardPassword, MnuClipboardDomain},
                new List<ControlActionButton>{ MnuClipboardCustom1, MnuClipboardCustom2, MnuClipboardCustom3 },
                new List<ControlActionButton>{ MnuClipboardCustomField1, MnuClipboardCustomField2, MnuClipboardCustomField3 },
                new List<ControlActionButton>{ MnuClipboardCopy, MnuClipboardPaste } 
            };


            // These assignments come after DropDownItems was set above, yet they still reach the
            // drop-down, because each list entry is the same object as its field.
            MnuClipboardHost.SvgName = SvgNames.CopyHost;
            MnuClipboardHost.Name = "MnuClipboardHost";
            MnuClipboardHost.Text = (UIResources.mnuClipboardHost);
            MnuClipboardHost.ActionState = ActionStateManager.ClipboardHostState;

            // Reuses the CopyPassword icon, as MnuClipboardPassword does. Only their labels and
            // their states, ClipboardOTPState and ClipboardPasswordState, tell the two apart.
            MnuClipboardOTP.SvgName = SvgNames.CopyPassword;
            MnuClipboardOTP.Name = "MnuClipboardOTP";
            MnuClipboardOTP.Text = (UIResources.mnuClipboardOTP);
            MnuClipboardOTP.ActionState = ActionStateManager.ClipboardOTPState;

            MnuClipboardUrl.SvgName = SvgNames.CopyUrl;
            MnuClipboardUrl.Name = "MnuClipboardUrl";
            MnuClipboardUrl.Text = (UIResources.mnuClipboardUrl);
            MnuClipboardUrl.ActionState = ActionStateManager.ClipboardUrlState;

            // Copy and Paste form the last drop-down group and have their own ClipboardCopyState
            // and ClipboardPasteState, independent of the entry-field items above them.
            MnuClipboardCopy.SvgName = SvgNames.Copy;
            MnuClipboardCopy.Name = "MnuClipboardCopy";
            MnuClipboardCopy.Text = (UIResources.lblCopy);
            MnuClipboardCopy.ActionState = ActionStateManager.ClipboardCopyState;

            MnuClipboardPaste.SvgName = SvgNames.Paste;
            MnuClipboardPaste.Name = "MnuClipboardPaste";
            MnuClipboardPaste.Text = (UIResources.mnuClipboardPaste);
            MnuClipboardPaste.ActionState = ActionStateManager.ClipboardPasteState;

            // Third in the credential group, after user name and password, even though it is
            // configured before both of them here.
            MnuClipboardDomain.SvgName = SvgNames.CopyDomain;
            MnuClipboardDomain.Name = "MnuClipboardDomain";
            MnuClipboardDomain.Text = (UIResources.mnuClipboardDomain);
            MnuClipboardDomain.ActionState = ActionStateManager.ClipboardDomainState;

            // Configured here but placed only in Menus group A, ahead of the separate user-name,
            // password and OTP copy items, and not in the Clipboard drop-down.
            MnuClipboardUserNameAndPassword.SvgName = SvgNames.CopyUserNamePassword;
            MnuClipboardUserNameAndPassword.Name = "MnuClipboardUserNameAndPassword";
            MnuClipboardUserNameAndPassword.Text = (UIResources.mnuClipboardUserNameAndPassword);
            MnuClipboardUserNameAndPassword.ActionState = ActionStateManager.ClipboardUserNameAndPasswordState;

            MnuClipboardUserName.SvgName = SvgNames.CopyUserName;
            MnuClipboardUserName.Name = "MnuClipboardUserName";
            MnuClipboardUserName.Text = (UIResources.mnuClipboardUserName);
            MnuClipboardUserName.ActionState = ActionStateManager.ClipboardUserNameState;

            MnuClipboardPassword.SvgName = SvgNames.CopyPassword;
            MnuClipboardPassword.Name = "MnuClipboardPassword";
            MnuClipboardPassword.Text = (UIResources.mnuClipboardPassword);
            MnuClipboardPassword.ActionState = ActionStateManager.ClipboardPasswordState;


            // Custom1 to Custom3 make up the third group of the drop-down. Each gets its own
            // state, ClipboardCustom1State to ClipboardCustom3State, numbered to match.
            MnuClipboardCustom1.Name = "MnuClipboardCustom1";
            MnuClipboardCustom1.ActionState = ActionStateManager.ClipboardCustom1State;
            
            MnuClipboardCustom2.Name = "MnuClipboardCustom2";
            MnuClipboardCustom2.ActionState = ActionStateManager.ClipboardCustom2State;
            
            MnuClipboardCustom3.Name = "MnuClipboardCustom3";
            MnuClipboardCustom3.ActionState = ActionStateManager.ClipboardCustom3State;
            
            // The three custom-field items share the CopyPassword icon and differ by Name and by
            // ClipboardCustomField1State to ClipboardCustomField3State. Together they form the
            // fourth drop-down group.
            MnuClipboardCustomField1.SvgName = SvgNames.CopyPassword;
            MnuClipboardCustomField1.Name = "MnuClipboardCustomField1";
            MnuClipboardCustomField1.ActionState = ActionStateManager.ClipboardCustomField1State;
            
            MnuClipboardCustomField2.SvgName = SvgNames.CopyPassword;
            MnuClipboardCustomField2.Name = "MnuClipboardCustomField2";
            MnuClipboardCustomField2.ActionState = ActionStateManager.ClipboardCustomField2State;
            
            MnuClipboardCustomField3.SvgName = SvgNames.CopyPassword;
            MnuClipboardCustomField3.Name = "MnuClipboardCustomField3";
            MnuClipboardCustomField3.ActionState = ActionStateManager.ClipboardCustomField3State;
        }
        
        #endregion

        #region DataEditMenu

        /// <summary>
        /// Configures the data-entry actions and the drop-down for running an executable entry's
        /// macro, either in the previous window or in the current tab.
        /// </summary>
        private void InitDataEntryMenus()
        {
            // Second item of Menus group A, right after MnuUnseal. It uses the Web icon and
            // DataEntryOpenUrlState.
            MnuDataEntryOpenUrl.SvgName = SvgNames.Web;
            MnuDataEntryOpenUrl.Name = "MnuDataEntryOpenUrl";
            MnuDataEntryOpenUrl.Text = UIResources.mnuDataEntryOpenUrl;
            MnuDataEntryOpenUrl.ActionState = ActionStateManager.DataEntryOpenUrlState;
            
            MnuDataEntryCopyPassword.SvgName = SvgNames.CopyPassword;
            MnuDataEntryCopyPassword.Name = "MnuDataEntryCopyPassword";
            MnuDataEntryCopyPassword.Text = UIResources.mnuDataEntryCopyPassword;
            // Shares ClipboardPasswordState with MnuClipboardPassword, so both items are shown and
            // enabled under the same rule.
            MnuDataEntryCopyPassword.ActionState = ActionStateManager.ClipboardPasswordState;
            
            // Closes the run of data-entry copy items in Menus group A, just before
            // MnuOpenConnection. It has its own DataEntryCopySerialState.
            MnuDataEntryCopySerial.SvgName = SvgNames.CopySerial;
            MnuDataEntryCopySerial.Name = "MnuDataEntryCopySerial";
            MnuDataEntryCopySerial.Text = UIResources.mnuDataEntryCopySerial;
            MnuDataEntryCopySerial.ActionState = ActionStateManager.DataEntryCopySerialState;
            
            // The Name given here is "MnuDataEntryRunTypingMacro", not the field name, and the
            // label is the generic butExecute resource. The drop-down assigned below holds the two
            // actual targets.
            MnuExecuteMacroScriptTool.SvgName = SvgNames.ExecuteMacro;
            MnuExecuteMacroScriptTool.Name = "MnuDataEntryRunTypingMacro";
            MnuExecuteMacroScriptTool.Text = UIResources.butExecute;
            // The only state in this class built inline rather than taken from ActionStateManager.
            // It sets just Visible, and no command.
            MnuExecuteMacroScriptTool.ActionState = new ActionState()
            {
                Visible = (_, states) => states.Connection is
                {
                    // A property pattern: it matches only when states.Connection is non-null and
                    // its ConnectionType equals Executable. With no connection the pattern fails
                    // and Visible returns false, and a connection of any other type gives false as
                    // well.
                    ConnectionType: ConnectionType.Executable
                }
            };


            // Uses the View icon like MnuViewConnection and MnuDocumentView, but with its own
            // ViewScriptState. Its Name string is "MnuDataEntryMacroViewScript".
            MnuViewEmbeddedScript.SvgName = SvgNames.View;
            MnuViewEmbeddedScript.Name = "MnuDataEntryMacroViewScript";
            MnuViewEmbeddedScript.Text = UIResources.mnuViewScript;
            MnuViewEmbeddedScript.ActionState = ActionStateManager.ViewScriptState;

            // A single group holding the two macro targets. Both buttons are configured just
            // below; because the list holds references, the order of these statements does not
            // matter.
            MnuExecuteMacroScriptTool.DropDownItems = new List<ControlActionButton>[]
            {
                new(){ MnuExecuteTypingMacroInPrevious, MnuExecuteTypingMacroInTabPage}
            };

            // Previous-window target with the WindowPrevious icon and
            // ExecuteMacroScriptInPreviousWindowState. The parent's inline Visible rule requires
            // an Executable connection, and this item also carries its own state.
            MnuExecuteTypingMacroInPrevious.SvgName = SvgNames.WindowPrevious;
            MnuExecuteTypingMacroInPrevious.Name = "MnuDataEntryRunTypingMacroInPrevious";
            MnuExecuteTypingMacroInPrevious.Text = UIResources.mnuDataEntryRunTypingMacroInPrevious;
            MnuExecuteTypingMacroInPrevious.ActionState = ActionStateManager.ExecuteMacroScriptInPreviousWindowState;

            // Tab-page target with the TabPrevious icon and ExecuteMacroScriptInCurrentTabState.
            // Its Name string matches the MnuDataEntryRunTypingMacroInTabPage field, which is a
            // different object.
            MnuExecuteTypingMacroInTabPage.SvgName = SvgNames.TabPrevious;
            MnuExecuteTypingMacroInTabPage.Name = "MnuDataEntryRunTypingMacroInTabPage";
            MnuExecuteTypingMacroInTabPage.Text = UIResources.mnuDataEntryRunTypingMacroInTabPage;
            MnuExecuteTypingMacroInTabPage.ActionState = ActionStateManager.ExecuteMacroScriptInCurrentTabState;
        }

        #endregion

        #region EditMenu

        /// <summary>
        /// Configures editing, renaming, parenting, batch edit and the Edit drop-down.
        /// </summary>
        private void InitEditMenus()
        {
            // First item of MnuModify's drop-down. Its EditConnectionState is reused by
            // MnuProperties just below.
            MnuEditConnection.SvgName = SvgNames.Edit;
            MnuEditConnection.Name = "MnuEditConnection";
            MnuEditConnection.Text = UIResources.mnuEditConnection;
            MnuEditConnection.ActionState = ActionStateManager.EditConnectionState;

            MnuProperties.SvgName = SvgNames.Edit;
            MnuProperties.Name = "MnuProperties";
            MnuProperties.Text = UIResources.lblProperties + "...";
            // Uses the same state as MnuEditConnection, so Properties and Edit are always enabled
            // together.
            MnuProperties.ActionState = ActionStateManager.EditConnectionState;

            // The two override items sit in the first Edit group. The UserSpecific icon set here
            // is also given to MnuBatchEditConnectionOverride further down.
            MnuEditConnectionOverride.SvgName = SvgNames.UserSpecific;
            MnuEditConnectionOverride.Name = "MnuEditConnectionOverride";
            MnuEditConnectionOverride.Text = UIResources.mnuEditConnectionOverride;
            MnuEditConnectionOverride.ActionState = ActionStateManager.EditConnectionOverrideState;

            MnuEditConnectionLocalOverride.SvgName = SvgNames.LocalSpecific;
            MnuEditConnectionLocalOverride.Name = "MnuEditConnectionLocalOverride";
            MnuEditConnectionLocalOverride.Text = UIResources.mnuEditConnectionLocalOverride;
            MnuEditConnectionLocalOverride.ActionState = ActionStateManager.EditConnectionLocalOverrideState;

            // The label is lblMove plus "...". Menus lists this button in group B between
            // MnuReportAnIssue and MnuSendViaMessage.
            MnuMoveToAnotherGroup.SvgName = SvgNames.MoveFolder;
            MnuMoveToAnotherGroup.Name = "MnuMoveToAnotherGroup";
            MnuMoveToAnotherGroup.Text = UIResources.lblMove + "...";
            MnuMoveToAnotherGroup.ActionState = ActionStateManager.MoveToAnotherGroupState;
            
            MnuSendViaMessage.SvgName = SvgNames.SendMessage;
            MnuSendViaMessage.Name = "MnuSendViaMessage";
            MnuSendViaMessage.Text = UIResources.mnuSendViaMessage;
            MnuSendViaMessage.ActionState = ActionStateManager.SendViaMessageState;
            
            // Shares the second Edit group with MnuSortEntries and uses CreateGroupShortcutState.
            MnuCreateGroupShortcut.SvgName = SvgNames.Shortcut;
            MnuCreateGroupShortcut.Name = "MnuCreateGroupShortcut";
            MnuCreateGroupShortcut.Text = UIResources.mnuCreateGroupShortcut;
            MnuCreateGroupShortcut.ActionState = ActionStateManager.CreateGroupShortcutState;

            // Appears in Menus group B, not in the Edit drop-down, and uses the Delete icon with
            // DeleteConnectionState.
            MnuDeleteConnection.SvgName = SvgNames.Delete;
            MnuDeleteConnection.Name = "MnuDeleteConnection";
            MnuDeleteConnection.Text = UIResources.lblDelete;
            MnuDeleteConnection.ActionState = ActionStateManager.DeleteConnectionState;

            // Rename sits in the third Edit group, between MnuUnParent and MnuStatus.
            MnuRenameConnection.SvgName = SvgNames.Rename;
            MnuRenameConnection.Name = "MnuRenameConnection";
            MnuRenameConnection.Text = UIResources.lblRename;
            MnuRenameConnection.ActionState = ActionStateManager.RenameConnectionState;

            // MnuParent and MnuUnParent have separate states, ParentState and UnParentState, so
            // each is governed on its own. Both open the third Edit group.
            MnuParent.SvgName = SvgNames.RefactorParent;
            MnuParent.Name = "MnuParent";
            MnuParent.Text = UIResources.lblParent;
            MnuParent.ActionState = ActionStateManager.ParentState;

            MnuUnParent.SvgName = SvgNames.RefactorUnParent;
            MnuUnParent.Name = "MnuUnParent";
            MnuUnParent.Text = UIResources.lblUnParent;
            MnuUnParent.ActionState = ActionStateManager.UnParentState;

            // Configured here but listed first in Menus group A, ahead of the data-entry items,
            // with the ChestOpen icon and UnsealState.
            MnuUnseal.SvgName = SvgNames.ChestOpen;
            MnuUnseal.Name = "MnuUnseal";
            MnuUnseal.Text = (UIResources.lblUnsealEntry);
            MnuUnseal.ActionState = ActionStateManager.UnsealState;
            
            MnuBatchEdit.SvgName = SvgNames.EditBatch;
            MnuBatchEdit.Name = "MnuBatchEdit";
            MnuBatchEdit.Text = (UIResources.lblBatchEdit);
            // Two groups: host name, credential and password changes first, then the settings
            // editors. MnuBatchEditConnectionLocalOverride is not in either group.
            MnuBatchEdit.DropDownItems = new List<ControlActionButton>[]
                {
                    new()
                    {
                        // The list order, not the order of the property assignments below, decides
                        // where each batch item appears.
                        MnuBatchEditChangeHostName,
                        MnuBatchEditChangeCredential,
                        MnuBatchEditResetCredential,
                        MnuBatchEditResetPassword
                    },
                    new()
                    {
                        MnuBatchEditGeneral,
                        MnuBatchEditSession,
                        MnuBatchEditAssetInformation,
                        MnuBatchEditConnectionOverride,
                    },
                };
            // Each batch item gets a Name, a label ending in "..." and a state. Only
            // MnuBatchEditConnectionOverride also gets an icon.
            MnuBatchEditChangeHostName.Name = "MnuBatchEditChangeHostName";
            MnuBatchEditChangeHostName.Text = (UIResources.mnuBatchEditChangeHostName + "...");
            MnuBatchEditChangeHostName.ActionState = ActionStateManager.ChangeSavedHostNameState;

            MnuBatchEditChangeCredential.Name = "MnuBatchEditChangeCredential";
            MnuBatchEditChangeCredential.Text = (UIResources.mnuBatchEditChangeCredential + "...");
            MnuBatchEditChangeCredential.ActionState = ActionStateManager.ChangeSavedCredentialState;

            // Reset-password is configured before reset-credential but comes after it in the first
            // batch group.
            MnuBatchEditResetPassword.Name = "MnuBatchEditResetPassword";
            MnuBatchEditResetPassword.Text = (UIResources.mnuBatchEditResetPassword + "...");
            MnuBatchEditResetPassword.ActionState = ActionStateManager.ResetAllSavedPasswordsState;
            
            MnuBatchEditResetCredential.Name = "MnuBatchEditResetCredential";
            MnuBatchEditResetCredential.Text = (UIResources.mnuBatchEditResetCredential + "...");
            MnuBatchEditResetCredential.ActionState = ActionStateManager.ResetAllSavedCredentialsState;
            
            // The second batch group runs General, Session, Asset, then the connection override.
            // All four states have names that start with EditEntries.
            MnuBatchEditSession.Name = "MnuBatchEditSession";
            MnuBatchEditSession.Text = (UIResources.mnuBatchEditSession + "...");
            MnuBatchEditSession.ActionState = ActionStateManager.EditEntriesSessionTypeSettingsState;
            
            MnuBatchEditGeneral.Name = "MnuBatchEditGeneral";
            MnuBatchEditGeneral.Text = (UIResources.mnuBatchEditGeneral + "...");
            MnuBatchEditGeneral.ActionState = ActionStateManager.EditEntriesGeneralSettingsState;

            // The label comes from mnuBatchEditInformation, while the field and its Name string
            // say AssetInformation.
            MnuBatchEditAssetInformation.Name = "MnuBatchEditAssetInformation";
            MnuBatchEditAssetInformation.Text = (UIResources.mnuBatchEditInformation + "...");
            MnuBatchEditAssetInformation.ActionState = ActionStateManager.EditEntriesAssetState;
            
            MnuBatchEditConnectionOverride.Name = "MnuBatchEditConnectionOverride";
            MnuBatchEditConnectionOverride.SvgName = SvgNames.UserSpecific;
            MnuBatchEditConnectionOverride.Text = (UIResources.mnuBatchEditConnectionOverride + "...");
            MnuBatchEditConnectionOverride.ActionState = ActionStateManager.EditEntriesUserSpecificSettingsState;
            
            MnuModify.Name = "MnuModify";
            MnuModify.Text = (UIResources.lblEdit);
            // Three groups: edit actions, then shortcut and sort, then parenting, rename and
            // status. MnuStatus brings its own drop-down, which InitStatusMenus fills later in the
            // constructor. MnuUpdateDocument was configured earlier, in InitOpenMenus.
            MnuModify.DropDownItems = new List<ControlActionButton>[] {
                new List<ControlActionButton> { MnuEditConnection, MnuBatchEditBatchActions, MnuUpdateDocument, MnuEditConnectionOverride, MnuEditConnectionLocalOverride, MnuBatchEdit },
                new List<ControlActionButton> { MnuCreateGroupShortcut, MnuSortEntries },
                new List<ControlActionButton> { MnuParent, MnuUnParent, MnuRenameConnection, MnuStatus }
            };

            // Configured among the edit items, but listed directly in Menus group B after
            // MnuModify rather than in the Edit drop-down.
            MnuReportAnIssue.Name = "MnuReportAnIssue";
            MnuReportAnIssue.SvgName = SvgNames.Debug;
            MnuReportAnIssue.Text = UIResources.gbReportAnIssue;
            MnuReportAnIssue.ActionState = ActionStateManager.ReportAnIssueState;
        }

        #endregion

        #region FavoriteMenu

        /// <summary>
        /// Add and remove are separate items, each with its own state, so the state rules alone
        /// decide which of the two applies to the current selection.
        /// </summary>
        private void InitFavoriteMenus()
        {
            // The Favorites icon is for adding and Favorites2 for removing, so the two items
            // differ by icon as well as by label and state.
            MnuAddToLocalFavorites.SvgName = SvgNames.Favorites;
            MnuAddToLocalFavorites.Name = "MnuAddToLocalFavorites";
            MnuAddToLocalFavorites.Text = (UIResources.mnuFlagAsFavorite);
            MnuAddToLocalFavorites.ActionState = ActionStateManager.AddToLocalFavoritesState;

            MnuRemoveFromLocalFavorites.SvgName = SvgNames.Favorites2;
            MnuRemoveFromLocalFavorites.Name = "MnuRemoveFromLocalFavorites";
            MnuRemoveFromLocalFavorites.Text = (UIResources.mnuUnflagFavorite);
            MnuRemoveFromLocalFavorites.ActionState = ActionStateManager.RemoveFromLocalFavoritesState;
        }

        #endregion

        #region OpenMenu

        /// <summary>
        /// Configures opening, check-in/out, temporary access, viewing passwords or OTP, closing
        /// and reconnecting, and the custom Open drop-down.
        /// </summary>
        private void InitOpenMenus()
        {
            // Uses OpenSessionState. It is the first open item in Menus group A, right after the
            // data-entry copy items.
            MnuOpenConnection.SvgName = SvgNames.Connect;
            MnuOpenConnection.Name = "MnuOpenConnection";
            MnuOpenConnection.Text = (UIResources.mnuOpenConnection);
            MnuOpenConnection.ActionState = ActionStateManager.OpenSessionState;

            // Configured here but listed last in Menus, after MnuProperties. Its state is
            // ActionStateManager.NavigateToConnection, a member without the State suffix.
            MnuNavigateToConnection.SvgName = SvgNames.Navigation;
            MnuNavigateToConnection.Name = "MnuNavigateToConnection";
            MnuNavigateToConnection.Text = (UIResources.mnuSwitchConnectionRepository);
            MnuNavigateToConnection.ActionState = ActionStateManager.NavigateToConnection;

            // Shares the Connect icon with MnuOpenConnection and MnuConnect. SelectAndOpenState
            // governs it on its own.
            MnuSelectAndOpen.SvgName = SvgNames.Connect;
            MnuSelectAndOpen.Name = "MnuSelectAndOpen";
            MnuSelectAndOpen.Text = (UIResources.mnuSelectAndOpen);
            MnuSelectAndOpen.ActionState = ActionStateManager.SelectAndOpenState;

            MnuSelectConnectionsVault.SvgName = SvgNames.Vault;
            MnuSelectConnectionsVault.Name = "MnuSelectConnectionsVault";
            MnuSelectConnectionsVault.Text = (UIResources.mnuChangeRepository);
            MnuSelectConnectionsVault.ActionState = ActionStateManager.SelectConnectionVaultState;

            // Uses the Navigation icon, as MnuNavigateToConnection does, with
            // SwitchToConnectionRepositoryState.
            MnuSelectInNavigationPane.SvgName = SvgNames.Navigation;
            MnuSelectInNavigationPane.Name = "MnuSelectInNavigationPane";
            MnuSelectInNavigationPane.Text = (UIResources.butSelectInNavigationPane);
            MnuSelectInNavigationPane.ActionState = ActionStateManager.SwitchToConnectionRepositoryState;

            MnuCheckIn.SvgName = SvgNames.CheckIn;
            MnuCheckIn.Name = "MnuCheckIn";
            MnuCheckIn.Text = UIResources.butCheckIn;
            MnuCheckIn.ActionState = ActionStateManager.CheckInState;

            MnuCheckOut.SvgName = SvgNames.CheckOut;
            MnuCheckOut.Name = "MnuCheckOut";
            MnuCheckOut.Text = UIResources.lblCheckOut;
            MnuCheckOut.ActionState = ActionStateManager.CheckOutState;

            // The Name string is "MnuGrantCheckout" with a lower-case o, so it differs in case
            // from the field name MnuGrantCheckOut.
            MnuGrantCheckOut.SvgName = SvgNames.CheckOut;
            MnuGrantCheckOut.Name = "MnuGrantCheckout";
            MnuGrantCheckOut.Text = UIResources.butGrantCheckout;
            MnuGrantCheckOut.ActionState = ActionStateManager.GrantCheckOutState;

            // Revoke, grant and request temporary access each get their own state. Grant and
            // request share the TemporaryAccess icon, and revoke uses Stop.
            MnuRevokeTemporaryAccess.SvgName = SvgNames.Stop;
            MnuRevokeTemporaryAccess.Name = "MnuRevokeTemporaryAccess";
            MnuRevokeTemporaryAccess.Text = UIResources.mnuRevokeTemporaryAccess;
            MnuRevokeTemporaryAccess.ActionState = ActionStateManager.RevokeTemporaryAccess;

            MnuGrantTemporaryAccess.SvgName = SvgNames.TemporaryAccess;
            MnuGrantTemporaryAccess.Name = "MnuGrantTemporaryAccess";
            MnuGrantTemporaryAccess.Text = UIResources.gbGrantTemporaryAccess;
            MnuGrantTemporaryAccess.ActionState = ActionStateManager.GrantTemporaryAccessState;

            MnuRequestTemporaryAccess.SvgName = SvgNames.TemporaryAccess;
            MnuRequestTemporaryAccess.Name = "MnuRequestTemporaryAccess";
            MnuRequestTemporaryAccess.Text = UIResources.mnuRequestTemporaryAccess;
            MnuRequestTemporaryAccess.ActionState = ActionStateManager.RequestTemporaryAccessState;

            MnuViewPassword.SvgName = SvgNames.ViewPassword;
            MnuViewPassword.Name = "MnuViewPassword";
            MnuViewPassword.Text = UIResources.lblViewPassword;
            MnuViewPassword.ActionState = ActionStateManager.ViewPasswordState;

            MnuViewOTP.SvgName = SvgNames.OTP;
            MnuViewOTP.Name = "MnuViewOTP";
            MnuViewOTP.Text = UIResources.mnuViewOTP;
            MnuViewOTP.ActionState = ActionStateManager.ViewOTPState;

            MnuViewCustomFields.SvgName = SvgNames.CustomField;
            MnuViewCustomFields.Name = "MnuViewCustomFields";
            MnuViewCustomFields.Text = UIResources.mnuViewCustomFields;
            MnuViewCustomFields.ActionState = ActionStateManager.ViewOTPState;
           
            MnuClose.SvgName = SvgNames.Disconnect;
            MnuClose.Name = "MnuClose";
            MnuClose.Text = (UIResources.lblClose);
            MnuClose.ActionState = ActionStateManager.CloseSessionState;

            // ReconnectState is separate from CloseSessionState on MnuClose, so the two adjacent
            // items in Menus follow their own rules.
            MnuReconnect.SvgName = SvgNames.Reconnect;
            MnuReconnect.Name = "MnuReconnect";
            MnuReconnect.Text = UIResources.mnuReconnect;
            MnuReconnect.ActionState = ActionStateManager.ReconnectState;

            // The policy is read once, at construction. A later policy change does not add or
            // remove this drop-down until a new manager is built.
            if (!PolicyManager.Policy.DisableOpenWithParameters)
            {
                // When the policy disables open-with-parameters, MnuOpen gets no drop-down here.
                // The items below are still configured either way. The last group is empty and
                // holds no items.
                MnuOpen.DropDownItems = new List<ControlActionButton>[]
                    {
                        new List<ControlActionButton>
                            {
                                // External then embedded form the first group. Each later group
                                // holds one other way to open: full screen, from a credential
                                // entry, or from a template.
                                MnuOpenExternalConnection,
                                MnuOpenEmbeddedConnection
                            },
                        new List<ControlActionButton>
                            {
                                MnuOpenFullScreenConnection
                            },
                        new List<ControlActionButton>
                            {
                                MnuOpenFromCredentialEntry
                            },
                        new List<ControlActionButton>
                            {
                                MnuOpenFromTemplate
                            },
                        new()
                    };
            }

            // Name and Text are set whether or not the policy allowed the drop-down, so MnuOpen
            // always has these two values once this method has run.
            MnuOpen.Name = "MnuOpenGroup";
            MnuOpen.Text = UIResources.mnuCustomOpen;

            // Closes group A of Menus, after MnuClose and MnuReconnect.
            MnuLogOff.SvgName = SvgNames.LogOff;
            MnuLogOff.Name = "MnuLogOff";
            MnuLogOff.Text = (UIResources.lblLogOff);
            MnuLogOff.ActionState = ActionStateManager.LogOffState;

            // Configured here but listed in the first Edit group. It sets Ellipsis = true instead
            // of adding "..." to its Text.
            MnuUpdateDocument.SvgName = SvgNames.UpdateDocument;
            MnuUpdateDocument.Name = "MnuUpdateDocument";
            MnuUpdateDocument.Text = (UIResources.lblUpdateDocument);
            MnuUpdateDocument.Ellipsis = true;
            MnuUpdateDocument.ActionState = ActionStateManager.UpdateDocumentState;

            // Uses OpenFullscreenState and, unlike the template and credential-entry items below,
            // does not set Ellipsis.
            MnuOpenFullScreenConnection.SvgName = SvgNames.Fullscreen;
            MnuOpenFullScreenConnection.Name = "MnuOpenFullScreenConnection";
            MnuOpenFullScreenConnection.Text = UIResources.mnuOpenFullScreenConnection;
            MnuOpenFullScreenConnection.ActionState = ActionStateManager.OpenFullscreenState;

            MnuOpenFromTemplate.SvgName = SvgNames.Template;
            MnuOpenFromTemplate.Name = "MnuOpenFromTemplate";
            MnuOpenFromTemplate.Text = UIResources.mnuOpenFromTemplate;
            MnuOpenFromTemplate.Ellipsis = true;
            MnuOpenFromTemplate.ActionState = ActionStateManager.OpenFromTemplateState;

            MnuOpenFromCredentialEntry.SvgName = SvgNames.Credentials;
            MnuOpenFromCredentialEntry.Name = "MnuOpenFromCredentialEntry";
            MnuOpenFromCredentialEntry.Text = UIResources.mnuOpenFromCredentialEntry;
            MnuOpenFromCredentialEntry.Ellipsis = true;
            MnuOpenFromCredentialEntry.ActionState = ActionStateManager.OpenFromCredentialEntry;

            // Embedded and external open are configured last, yet they form the first group of
            // MnuOpen's drop-down whenever the policy lets that drop-down exist.
            MnuOpenEmbeddedConnection.SvgName = SvgNames.Embedded;
            MnuOpenEmbeddedConnection.Name = "MnuOpenEmbeddedConnection";
            MnuOpenEmbeddedConnection.Text = UIResources.mnuOpenEmbeddedConnection;
            MnuOpenEmbeddedConnection.ActionState = ActionStateManager.OpenEmbeddedState;

            MnuOpenExternalConnection.SvgName = SvgNames.External;
            MnuOpenExternalConnection.Name = "MnuOpenExternalConnection";
            MnuOpenExternalConnection.Text = UIResources.mnuOpenExternalConnection;
            MnuOpenExternalConnection.ActionState = ActionStateManager.OpenExternalState;
        }
        #endregion

        #region PamMenu

        /// <summary>
        /// Configures the pending-checkout, cancel-request and connect items.
        /// </summary>
        private void InitPamMenus()
        {
            MnuPendingCheckouts.SvgName = SvgNames.TabList;
            MnuPendingCheckouts.Name = "MnuPendingCheckouts";
            MnuPendingCheckouts.Text = UIResources.lblPendingCheckouts;
            MnuPendingCheckouts.ActionState = ActionStateManager.PendingCheckoutsState;

            // Listed in Menus group A right after MnuGrantCheckOut, with the Cancel icon and
            // CancelRequestState.
            MnuCancelRequest.SvgName = SvgNames.Cancel;
            MnuCancelRequest.Name = "MnuCancelRequest";
            MnuCancelRequest.Text = UIResources.lblCancelRequest;
            MnuCancelRequest.ActionState = ActionStateManager.CancelRequestState;

            MnuConnect.SvgName = SvgNames.Connect;
            MnuConnect.Name = "MnuConnect";
            MnuConnect.Text = UIResources.lblConnect;
            MnuConnect.ActionState = ActionStateManager.ConnectState;
        }

        #endregion

        #region StatusMenu

        /// <summary>
        /// Builds the Status drop-down. Group 0 gets one item per known status descriptor; group 1
        /// holds the edit item.
        /// </summary>
        private void InitStatusMenus()
        {
            // StatusConnectionState belongs to the parent. Each generated status button below gets
            // an ActionState that sets only Command.
            MnuStatus.SvgName = SvgNames.Status;
            MnuStatus.Text = (UIResources.lblStatus);
            MnuStatus.Name = "MnuStatus";
            MnuStatus.ActionState = ActionStateManager.StatusConnectionState;

            // Group 0 starts empty and is filled by the loop below, which writes to
            // DropDownItems[0]. That group must stay first, and this assignment must come before
            // the loop.
            MnuStatus.DropDownItems = new List<ControlActionButton>[]{
                new List<ControlActionButton>(), 
                new List<ControlActionButton>{MnuStatusEdit}
            };

            // The assignment above has already put MnuStatusEdit in group 1, and setting its
            // properties afterward still reaches that list.
            MnuStatusEdit.SvgName = SvgNames.StatusEdit;
            MnuStatusEdit.Text = (UIResources.mnuStatusEdit);
            MnuStatusEdit.Name = "MnuStatusEdit";
            MnuStatusEdit.ActionState = ActionStateManager.EditStatusConnectionState;

            // The descriptor list is read only once, here. A status added later does not get a
            // menu item from this manager. With no descriptors, group 0 stays empty and only the
            // edit item remains.
            foreach (ConnectionStatusDescriptor status in ConnectionStatusManager.ConnectionStatusDecriptors)
            {
                // A new button on each pass, not a field. This class keeps these buttons only in
                // MnuStatus.DropDownItems[0].
                ControlActionButton mnuStatus = new ControlActionButton(ControlType.Button);
                // The Name comes from the descriptor, so two descriptors with the same Name
                // produce two items with equal Name strings.
                mnuStatus.Name = status.Name;
                // The descriptor whose ID equals this fixed GUID string is labeled with the
                // default-status resource; every other descriptor is labeled from its Behavior
                // enum text. The comparison is ordinal and case-sensitive.
                mnuStatus.Text = status.ID == "{B299F468-BC24-43cb-9417-4FEDFC813E7C}" ? UIResources.mnuStatusDefault : LocalizationManager.GetEnumText(status.Behavior);
                // Icon and palette are copied from each descriptor, so each status item shows its
                // own descriptor's look.
                mnuStatus.SvgName = status.SvgName;
                mnuStatus.ImagePaletteType = status.ImagePaletteType;
                // The lambda captures this iteration's status, which is a fresh variable for each
                // foreach pass, so each item applies its own descriptor. The selection is read
                // when the command runs, not when the menu is built.
                mnuStatus.ActionState = new ActionState
                {
                    Command = (_, source) => ConnectionStatusUIManager.StatusClick(status, source.CurrentConnectionsWithGroups)
                };

                // Adds to the list object already stored in DropDownItems, so no new array is
                // assigned and the edit group stays in place.
                MnuStatus.DropDownItems[0].Add(mnuStatus);
            }
        }

        #endregion

        #region TreeViewMenu

        /// <summary>
        /// Configures the expand-all and collapse-all items, each with its own state.
        /// </summary>
        private void InitTreeViewMenus()
        {
            // MnuExpandAll and MnuCollapseAll sit side by side in Menus group B, right before
            // MnuProperties.
            MnuExpandAll.SvgName = SvgNames.ExpandAll;
            MnuExpandAll.Name = "MnuExpandAll";
            MnuExpandAll.Text = (UIResources.lblExpandAll);
            MnuExpandAll.ActionState = ActionStateManager.ExpandAllState;

            MnuCollapseAll.SvgName = SvgNames.CollapseAll;
            MnuCollapseAll.Name = "MnuCollapseAll";
            MnuCollapseAll.Text = (UIResources.lblCollapseAll);
            MnuCollapseAll.ActionState = ActionStateManager.CollapseAllState;
        }

        #endregion

        #region ViewMenu

        /// <summary>
        /// Configures the View drop-down and the history, documentation, recording and session-log
        /// items.
        /// </summary>
        private void InitViewMenus()
        {
            // Listed in Menus group B after MnuToolsGroup. Only its Name, Text and drop-down are
            // set here.
            MnuView.Name = "MnuView";
            MnuView.Text = UIResources.lblView;
            // MnuViewConnection was configured in InitAddMenus, and MnuViewAttachments is not
            // configured in this class. The second group is empty and holds no items.
            MnuView.DropDownItems = new List<ControlActionButton>[]
                {
                    new List<ControlActionButton>
                        {
                            MnuViewAttachments,
                            MnuViewConnection,
                            MnuViewDocumentation,
                            MnuViewConnectionHistory,
                            MnuViewSessionLog,
                            MnuViewPasswordHistory,
                            MnuViewConnectionRecording
                        },
                    new()
                };

            // Configured here but listed in Menus group A, not in the View drop-down. Its Name
            // string is "MnuViewDocument", not the field name.
            MnuDocumentView.SvgName = SvgNames.View;
            MnuDocumentView.Name = "MnuViewDocument";
            MnuDocumentView.ActionState = ActionStateManager.ViewDocumentState;
            MnuDocumentView.Text = UIResources.lblView;

            // Sixth item of the View group, using the PasswordHistory icon and
            // ViewPasswordHistoryState.
            MnuViewPasswordHistory.SvgName = SvgNames.PasswordHistory;
            MnuViewPasswordHistory.Name = "MnuViewPasswordHistory";
            MnuViewPasswordHistory.ActionState = ActionStateManager.ViewPasswordHistoryState;
            MnuViewPasswordHistory.Text = UIResources.mnuViewPasswordHistory;

            // Uses the EntryHistory icon with ViewConnectionHistoryState and sits fourth in the
            // View group.
            MnuViewConnectionHistory.SvgName = SvgNames.EntryHistory;
            MnuViewConnectionHistory.Name = "MnuViewConnectionHistory";
            MnuViewConnectionHistory.Text = UIResources.mnuViewConnectionHistory;
            MnuViewConnectionHistory.ActionState = ActionStateManager.ViewConnectionHistoryState;

            // The label resource is mnuViewHandbook and the state is
            // ActionStateManager.ViewHandbook, while the field and its Name string say
            // Documentation.
            MnuViewDocumentation.SvgName = SvgNames.Documentation;
            MnuViewDocumentation.Name = "MnuViewDocumentation";
            MnuViewDocumentation.ActionState = ActionStateManager.ViewHandbook;
            MnuViewDocumentation.Text = UIResources.mnuViewHandbook;

            MnuViewSessionLog.SvgName = SvgNames.SharedLog;
            MnuViewSessionLog.Name = "MnuViewSessionLog";
            MnuViewSessionLog.ActionState = ActionStateManager.ViewConnectionHistoryState;
            MnuViewSessionLog.Text = UIResources.mnuViewSessionLog;

            // Last item of the View group, with the SessionRecording icon and
            // ViewConnectionRecordingState.
            MnuViewConnectionRecording.SvgName = SvgNames.SessionRecording;
            MnuViewConnectionRecording.Name = "MnuViewConnectionRecording";
            MnuViewConnectionRecording.ActionState = ActionStateManager.ViewConnectionRecordingState;
            MnuViewConnectionRecording.Text = UIResources.mnuViewConnectionRecording;
        }

        #endregion

        #region VPNMenu

        /// <summary>
        /// Configures the VPN drop-down. Its three items share one group: open without VPN, open
        /// VPN, close VPN.
        /// </summary>
        private void InitVPNMenus()
        {
            // The VPN label comes from StaticResources rather than from UIResources, where most
            // labels here come from.
            MnuVPN.SvgName = SvgNames.VPN;
            MnuVPN.Name = "MnuVPN";
            MnuVPN.Text = StaticResources.VPN;
            MnuVPN.DropDownItems = new List<ControlActionButton>[]
            {
                new List<ControlActionButton> { MnuOpenNoVPN, MnuVPNOpen, MnuVPNClose },
            };

            // Open-without-VPN comes first in the group, before opening and closing the VPN
            // itself, and each of the three has its own state.
            MnuOpenNoVPN.SvgName = SvgNames.VPNNo;
            MnuOpenNoVPN.Name = "MnuOpenNoVPN";
            MnuOpenNoVPN.Text = UIResources.mnuOpenNoVPN;
            MnuOpenNoVPN.ActionState = ActionStateManager.OpenWithoutVPNState;

            MnuVPNOpen.SvgName = SvgNames.VPNOpen;
            MnuVPNOpen.Name = "MnuVPNOpen";
            MnuVPNOpen.Text = UIResources.mnuVPNOpen;
            MnuVPNOpen.ActionState = ActionStateManager.OpenVPNState;

            MnuVPNClose.SvgName = SvgNames.VPNClose;
            MnuVPNClose.Name = "MnuVPNClose";
            MnuVPNClose.Text = UIResources.mnuVPNClose;
            MnuVPNClose.ActionState = ActionStateManager.CloseVPNState;
        }
        #endregion

        #region ImportExportMenu

        /// <summary>
        /// Virtual, so a derived manager can change the export layout. Each read builds new lists
        /// that refer to the shared button instances.
        /// </summary>
        public virtual List<ControlActionButton>[] ExportMenus
        {
            // Each read builds three groups: RDM export with the vault connection list, RDP export
            // on its own, then the Export Special parent, whose sub-items were set during
            // construction.
            get
            {
                List<ControlActionButton>[] menus;

                menus = new List<ControlActionButton>[]
                    {
                        new List<ControlActionButton> { MnuExportRDMConnection, MnuExportConnectionList },
                        new List<ControlActionButton> { MnuExportRDPConnection },
                        new List<ControlActionButton> { MnuExportSpecial }
                    };

                return menus;
            }
        }

        /// <summary>
        /// Read once by InitImportExportMenus, inside the base constructor. An override therefore
        /// runs before a derived class's constructor body and can rely only on field initializers.
        /// The third group is empty and holds no items.
        /// </summary>
        public virtual List<ControlActionButton>[] ExportSpecialMenus
        {
            // Selection XML export comes before whole-vault XML export. These are the only two
            // items MnuExportSpecial receives from this base implementation.
            get
            {
                List<ControlActionButton>[] menus;

                menus = new List<ControlActionButton>[]
                    {
                        new List<ControlActionButton>() { MnuExportEntryXml },
                        new List<ControlActionButton>() { MnuExportAllConnectionXml },
                        new List<ControlActionButton>()
                    };

                return menus;
            }
        }

        /// <summary>
        /// Three groups: native and network-scan import, generic CSV, and the
        /// from-other-application drop-down. Like ExportMenus, a new array is built on each read.
        /// </summary>
        public virtual List<ControlActionButton>[] ImportMenus
        {
            // MnuImportSessionFromOtherApplication, in the third group, brings its own drop-down
            // from InitImportExportMenus. The result shows two levels although this getter builds
            // only one.
            get
            {
                List<ControlActionButton>[] menus;

                menus = new List<ControlActionButton>[]
                    {
                        new List<ControlActionButton>
                            {
                                MnuImportConnection,
                                MnuImportNetworkScan
                            },
                        new List<ControlActionButton>
                            {
                                MnuImportSessionGenericCsv
                            },
                        new List<ControlActionButton>
                            {
                                MnuImportSessionFromOtherApplication
                            }
                    };

                return menus;
            }
        }


        #endregion

        /// <summary>
        /// Runs in every mode, Portable included. Other items may show these import/export buttons,
        /// so they must not depend on the skipped Init methods.
        /// </summary>
        private void InitImportExportMenus()
        {
            // Uses the RDM icon, as MnuExportConnectionList does, and leads the first ImportMenus
            // group.
            MnuImportConnection.Name = "MnuImportConnection";
            MnuImportConnection.Text = UIResources.mnuImportConnection + "...";
            MnuImportConnection.SvgName = SvgNames.RDM;
            MnuImportConnection.ActionState = ActionStateManager.ImportConnectionState;

            // MnuImportRDP is not in ImportMenus. In this class it appears only in the
            // other-application drop-down built below.
            MnuImportRDP.SvgName = SvgNames.RDP;
            MnuImportRDP.Name = "MnuImportRDP";
            MnuImportRDP.Text = UIResources.mnuImportRDP + "...";
            MnuImportRDP.ActionState = ActionStateManager.ImportRDPState;

            // RDP export is alone in the second ExportMenus group and uses ExportRDPState.
            MnuExportRDPConnection.SvgName = SvgNames.ExportRDP;
            MnuExportRDPConnection.Name = "MnuExportRDPConnection";
            MnuExportRDPConnection.Text = UIResources.mnuExportRDPConnection + "...";
            MnuExportRDPConnection.ActionState = ActionStateManager.ExportRDPState;

            // Its state is ExportSelectionState, while its group neighbour MnuExportConnectionList
            // has ExportAllConnectionsState.
            MnuExportRDMConnection.SvgName = SvgNames.Export;
            MnuExportRDMConnection.Name = "MnuExportRDMConnection";
            MnuExportRDMConnection.Text = UIResources.mnuExportRDMConnection + "...";
            MnuExportRDMConnection.ActionState = ActionStateManager.ExportSelectionState;

            // The network-scan label has no "..." suffix, unlike the other import and export
            // labels set in this method.
            MnuImportNetworkScan.SvgName = SvgNames.ImportNetworkScan;
            MnuImportNetworkScan.Name = "MnuImportNetworkScan";
            MnuImportNetworkScan.Text = UIResources.mnuImportNetworkScan;
            MnuImportNetworkScan.ActionState = ActionStateManager.ImportNetworkScanState;

            MnuImportSessionGenericCsv.SvgName = SvgNames.Import;
            MnuImportSessionGenericCsv.Name = "mnuImportSessionGenericCsv";
            MnuImportSessionGenericCsv.Text = UIResources.mnuImportSessionGenericCsv + "...";
            MnuImportSessionGenericCsv.ActionState = ActionStateManager.ImportFromCSVState;

            // A single group. MnuImportRDP appears here, in the middle, rather than in a group of
            // its own.
            MnuImportSessionFromOtherApplication.DropDownItems = new List<ControlActionButton>[]
            {
                new()
                {
                    MnuImportFromAsbru, 
                    MnuImportFromRDCM,
                    MnuImportRDP, 
                    MnuImportFromRoyalTS,
                    MnuImportFromRemmina,
                    MnuImportFromSSHConfigFile
                }
            };

            // The Name uses a lower-case "mnu" prefix. So do MnuImportSessionGenericCsv and the
            // five MnuImportFrom items below.
            MnuImportSessionFromOtherApplication.Name = "mnuImportSessionFromOtherApplication";
            MnuImportSessionFromOtherApplication.Text = UIResources.mnuImportSessionFromOtherApplication + "...";
            // The parent's own command does nothing; the real actions are in its sub-items. The
            // state has no Visible rule set here.
            MnuImportSessionFromOtherApplication.ActionState = new ActionState() { Command = (_, _) => { } };
            
            MnuImportFromAsbru.Name = "mnuImportFromAsbru";
            // GetText appends the file extensions in parentheses and then an ellipsis. For
            // example, a name "N" with ".rdg" becomes "N (.rdg)...".
            MnuImportFromAsbru.Text = GetText(StaticResources.AsbruConnectionManager, ".yml");
            MnuImportFromAsbru.ActionState = ActionStateManager.ImportFromAsbruState;
            
            // With ".rts, .rtsx, .rtsz", GetText returns the StaticResources.RoyalTS text followed
            // by " (.rts, .rtsx, .rtsz)...", keeping the commas and spaces as given.
            MnuImportFromRoyalTS.SvgName = SvgNames.RoyalTS;
            MnuImportFromRoyalTS.Name = "mnuImportFromRoyalTS";
            MnuImportFromRoyalTS.Text = GetText(StaticResources.RoyalTS, ".rts, .rtsx, .rtsz");
            MnuImportFromRoyalTS.ActionState = ActionStateManager.ImportFromRoyalTSState;

            MnuImportFromRDCM.SvgName = SvgNames.RDCM;
            MnuImportFromRDCM.Name = "mnuImportFromRDCM";
            MnuImportFromRDCM.Text = GetText(StaticResources.RDCMan, ".rdg");
            MnuImportFromRDCM.ActionState = ActionStateManager.ImportFromRDCMState;
            
            // One extension, so the label is the StaticResources.Remmina text followed by "
            // (.remmina)...".
            MnuImportFromRemmina.Name = "mnuImportFromRemmina";
            MnuImportFromRemmina.Text = GetText(StaticResources.Remmina, ".remmina");
            MnuImportFromRemmina.ActionState = ActionStateManager.ImportRemminaState;

            // The label is a UIResources string plus "...", built without GetText, so no extension
            // list is shown.
            MnuImportFromSSHConfigFile.SvgName = SvgNames.Ssh;
            MnuImportFromSSHConfigFile.Name = "mnuImportFromSSHConfigFile";
            MnuImportFromSSHConfigFile.Text = UIResources.mnuImportFromSSHConfigFile + "...";
            MnuImportFromSSHConfigFile.ActionState = ActionStateManager.ImportFromSSHConfigFileState;

            // Second item of the first ExportMenus group, after MnuExportRDMConnection, with
            // ExportAllConnectionsState.
            MnuExportConnectionList.SvgName = SvgNames.RDM;
            MnuExportConnectionList.Name = "MnuExportConnectionList";
            MnuExportConnectionList.Text = UIResources.mnuExportVaultConnectionList + "...";
            MnuExportConnectionList.ActionState = ActionStateManager.ExportAllConnectionsState;

            // Configured before its two drop-down items below. The drop-down holds those objects,
            // so their later setup still shows in it.
            MnuExportSpecial.Name = "MnuExportSpecial";
            MnuExportSpecial.Text = UIResources.gbExportSpecial;
            // Stores the arrays returned by this one read. Later reads of ExportSpecialMenus
            // return new arrays that are not connected to this drop-down.
            MnuExportSpecial.DropDownItems = ExportSpecialMenus;

            // Whole-vault XML export, alone in the second ExportSpecialMenus group, with
            // ExportAllConnectionsXmlState.
            MnuExportAllConnectionXml.SvgName = SvgNames.ExportXml;
            MnuExportAllConnectionXml.Name = "MnuExportAllConnectionXml";
            MnuExportAllConnectionXml.Text = UIResources.mnuExportVaultXml + "...";
            MnuExportAllConnectionXml.ActionState = ActionStateManager.ExportAllConnectionsXmlState;

            // Selection XML export, alone in the first ExportSpecialMenus group. It shares the
            // ExportXml icon with the vault item.
            MnuExportEntryXml.SvgName = SvgNames.ExportXml;
            MnuExportEntryXml.Name = "MnuExportEntryXml";
            MnuExportEntryXml.Text = UIResources.mnuExportSelectiontXml + "...";
            MnuExportEntryXml.ActionState = ActionStateManager.ExportSelectionXmlState;
        }
        
        /// <summary>
        /// Builds an import label from a display name and an optional list of extensions, always
        /// ending in "...".
        /// </summary>
        private static string GetText(string text, string extension = "")
        {
            // A null or empty extension skips the parentheses, so GetText("N") returns "N...". The
            // extension string is used as given; several extensions arrive already joined, such as
            // ".rts, .rtsx, .rtsz".
            if (!string.IsNullOrEmpty(extension))
            {
                // text is a local parameter, and += builds a new string, so the caller's variable
                // is unchanged. For example, GetText("Tool", ".a, .b") returns "Tool (.a, .b)...".
                text += " " + "(" + extension + ")";
            }
            
            // C# string concatenation treats a null text as empty, so a null name yields "
            // (ext)..." or just "..." rather than throwing.
            return text + "...";
        }
    }
}
