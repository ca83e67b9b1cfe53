/*
 * Builds and exposes the session context-menu items for the Mac client. Every menu item and
 * separator is a public readonly field created with the object, and the constructor then runs a
 * sequence of Init methods chosen by the menu mode. In Source mode only the import/export menus
 * are initialized, while every other mode initializes all groups, with import/export set up in the
 * middle of the sequence. Three virtual properties gather the export, special-export and import
 * items into ordered arrays for a caller to place in a menu. Two static helpers support importing:
 * one unpacks a CSV importer's counters and separator for the session-list overload, and the other
 * re-roots imported connections under a chosen group, using the FileUtils alias so that name
 * resolves to the Interoperability class.
 */
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Importers;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public partial class SessionMenuManager : BaseMenuManager
    {
        private const string MY_SAFE_FOLDER = "My Safes";

        private string sessionToolStamp;
        /// <summary>
        /// Readonly fixes the list instance for the object's lifetime, not its contents: items can
        /// be added and removed, but the field can never be pointed at another list or set to null,
        /// so code reading it needs no null check.
        /// </summary>
        private readonly List<IToolStripMenuItem> dynamicSessionToolMenus = new List<IToolStripMenuItem>();

        /// <summary>
        /// Starts as null and is not set by the constructor in any mode, so code reading it must
        /// handle null until something assigns a connection source.
        /// </summary>
        private IConnectionSourceMac source = null;

        /// <summary>
        /// Mode is stored before any Init call so those methods can read it. The two mode checks
        /// sit on either side of InitImportExportMenus so that import/export setup keeps its place
        /// in the sequence in every mode. In Source mode only that one call runs; in any other mode
        /// all thirteen Init calls run in the listed order.
        /// </summary>
        public SessionMenuManager(SessionMenuMode mode)
        {
            this.Mode = mode;

            // All field initializers have already run before the constructor body starts, so every
            // menu field already holds an item when these Init methods execute. Every mode except
            // Source gets this first block of groups.
            if (mode != SessionMenuMode.Source)
            {
                this.InitAddMenus();
                this.InitDataEntryMenus();
                this.InitOpenMenus();
                this.InitVPNMenus();
                this.InitViewMenus();
                this.InitEditMenus();
            }

            // Runs in every mode, including Source, so the import/export items are the only group
            // initialized when the manager is built for a connection source.
            this.InitImportExportMenus();

            // Second half of the non-Source setup; keeping it after InitImportExportMenus
            // preserves the same call order as a full initialization.
            if (mode != SessionMenuMode.Source)
            {
                this.InitStatusMenus();
                this.InitIntelAMTMenus();
                this.InitFavoriteMenus();
                this.InitClipboardMenus();
                this.InitToolMenus();
                this.InitTreeViewMenus();
            }
        }

        /// <summary>
        /// Each menu field is created by its initializer during construction, before the
        /// constructor body runs, and is readonly, so the same item instance stays referenced for
        /// the manager's lifetime. Callers can attach handlers or add an item to menus without it
        /// being replaced later. The export items start here and are grouped by ExportMenus and
        /// ExportSpecialMenus below.
        /// </summary>
        public readonly IToolStripMenuItem MnuExportAllConnectionCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportAllConnectionHtml = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportAllConnectionXml = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportConnectionList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportEntryCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportEntryHtml = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportEntryXml = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportGroup = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportHostListCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportRDMConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportRDPConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportSpecial = new ToolStripMenuItem();
        /// <summary>
        /// Import items. MnuImportConnection, MnuImportComputers, MnuImportCsv and the two "from
        /// other application" items are listed by ImportMenus; the other import items here are not
        /// part of that array.
        /// </summary>
        public readonly IToolStripMenuItem MnuImportComputers = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportContactsFrom = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromAesAuroraCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromCoRD = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromDameWareMRC = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromDataVaultCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromJumpDesktop = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromKeePass = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromKeePassCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromKeePassXml = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromLastPassCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromLogMeIn = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromMRemote = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromOnePasswordCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromOutlookContacts = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromPasspackCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromPasswordAgent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromPasswordDepot = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromPasswordSafe = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromRDCM = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromRoboForm = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromRoyalTS = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromSplashIDCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromTeamViewerManager = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromTerminals = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromVCardContacts = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportFromVisionApp = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportGroup = new ToolStripMenuItem();
        /// <summary>
        /// Typed as the concrete ToolStripMenuItem rather than the interface, so callers see the
        /// class's full member set. The same applies to MnuImportSessionFromOtherApplication and
        /// MnuImportCsv. ImportMenus puts all three into an IToolStripMenuItem array, which
        /// compiles only because the class is assignable to that interface.
        /// </summary>
        public readonly ToolStripMenuItem MnuImportLoginFromOtherApplication = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportLoginGenericCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportRDP = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportSerialCsv = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuImportSessionFromOtherApplication = new ToolStripMenuItem();
        public readonly ToolStripMenuItem MnuImportCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportSessionGenericCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportGenericCsv = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuImportLoginOnePasswordCsv = new ToolStripMenuItem();

		/// <summary>
		/// Separators used by the import/export arrays: SepImportExport3 and 4 split ExportMenus,
		/// SepImportExport5 and 1 split ImportMenus, and SepExportSpecial splits
		/// ExportSpecialMenus. They are declared as ToolStripSeparator yet stored in
		/// IToolStripMenuItem arrays, so that separator class is assignable to IToolStripMenuItem.
		/// </summary>
		public readonly ToolStripSeparator SepExportSpecial = new ToolStripSeparator();
		public readonly ToolStripSeparator SepImportExport1 = new ToolStripSeparator();
		public readonly ToolStripSeparator SepImportExport2 = new ToolStripSeparator();
		public readonly ToolStripSeparator SepImportExport3 = new ToolStripSeparator();
		public readonly ToolStripSeparator SepImportExport4 = new ToolStripSeparator();
		public readonly ToolStripSeparator SepImportExport5 = new ToolStripSeparator();

        /// <summary>
        /// Action, add, batch-edit, clipboard, open, view and other context items. Like the export
        /// and import fields, each one exists from construction whatever the mode, so in Source
        /// mode these items still exist even though the Init methods for their groups are not
        /// called.
        /// </summary>
        public readonly IToolStripMenuItem MnuActions = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAdd = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddApplicationTool = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddAttachment = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddContact = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddCredential = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddDataEntry = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddDocument = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddEntry = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddFromImport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddFromTemplate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddGroup = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddServerLog = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddSessionScriptTool = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddToLocalFavorites = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddToPlayList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuAddTodo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEdit = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditBatchActions = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditChangeCredential = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditChangeHostName = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditConnectionLocalOverride = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditConnectionOverride = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditGeneral = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditResetCredential = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditResetPassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditSecurityGroup = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuBatchEditSession = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCheckOut = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboard = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardConnectionString = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardCopy = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardCustom1 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardCustom2 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardCustom3 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardDomain = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardHost = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardPassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardPaste = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardUrl = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardUserName = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClipboardUserNameAndPassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCloneConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuClose = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCloseAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCollapseAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuContinuousPingConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCreateGroupShortcut = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCreatePlayList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryCopyPassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryCopyUserName = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryCopyUserNameAndPassword = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryEmbeddedView = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryExternalView = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryOpenUrl = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryPasswordView = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryRunTypingMacro = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryRunTypingMacroFromList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryRunTypingMacroInTabPage = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDataEntryView = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDefaultOpenConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuDeleteConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuEditConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuEditConnectionLocalOverride = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuEditConnectionOverride = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExpandAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuExportDocument = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuFocus = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMT = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTOpenKVM = new ToolStripMenuItem();
        /// <summary>
        /// Declared through the separator interface rather than the concrete class used for the
        /// import/export separators, so only IToolStripSeparator members can be reached through
        /// this field without a cast.
        /// </summary>
        public readonly IToolStripSeparator MnuIntelAMTOpenSep = new ToolStripSeparator();
        public readonly IToolStripMenuItem MnuIntelAMTPowerDown = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTPowerUp = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTReboot = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTRemoteReboot = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTRemoteReboot2 = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTRemoteRebootToBIOS = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTRemoteRebootToPXE = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTRemoteRebootToRedirectCD = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuIntelAMTRemoteRebootToRedirectFloppy = new ToolStripMenuItem();
        public readonly IToolStripSeparator MnuIntelAMTSep = new ToolStripSeparator();
        public readonly IToolStripMenuItem MnuIntelAMTWebInterface = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuInventoryReport = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLogOff = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuLogOffAll = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuModify = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuMoveToAnotherGroup = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpen = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenConsoleConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenConsoleNoCredentialLogon = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenEmbeddedConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenExternalConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenFromCredentialEntry = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenFromTemplate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenFullScreenConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenNoConsoleConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenNoCredentialLogon = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenNoVPN = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenPromptAlternateHost = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuOpenShareFolders = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPasswordView = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuParent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPingConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPlayList = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuPlayListManager = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuProperties = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuReconnect = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuCheckIn = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRemoveFromLocalFavorites = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRenameConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuRunTypingMacro = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSaveAsTemplate = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSwitchConnectionRepository = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSelectAndOpen = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuServerHomePage = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuServerRemoteManagement = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuSortEntries = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuStatus = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuStatusEdit = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTerminalSessions = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuToolsGroup = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuTraceRouteConnection = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuUnhideCurrent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuUnParent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuUpdateDocument = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuVPN = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuVPNClose = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuVPNOpen = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuView = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewAttachments = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewConnectionHistory = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewConsoleManagement = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewDetails = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewHyperVServer = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewInformation = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewPasswordHistory = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteEvent = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemotePrinter = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteProcess = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteProgram = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteRegistry = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteService = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteShare = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteTask = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewRemoteTools = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewSessionLog = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewTerminalServer = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewTodo = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewVMwareHostSystem = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuViewXenServer = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWakeOnLan = new ToolStripMenuItem();
        public readonly IToolStripMenuItem MnuWebManagement = new ToolStripMenuItem();

        /// <summary>
        /// Separators for the other menu groups. Most are typed as IToolStripSeparator, while
        /// SepAddData, SepAddDocument and SepAddImport use the concrete class.
        /// </summary>
        public readonly IToolStripSeparator SepActions = new ToolStripSeparator();
        public readonly IToolStripSeparator SepAdd = new ToolStripSeparator();
        public readonly ToolStripSeparator SepAddData = new ToolStripSeparator();
        public readonly ToolStripSeparator SepAddDocument = new ToolStripSeparator();
        public readonly ToolStripSeparator SepAddImport = new ToolStripSeparator();
        public readonly IToolStripSeparator SepAddItemTemplates = new ToolStripSeparator();
        public readonly IToolStripSeparator SepAddItemTools = new ToolStripSeparator();
        public readonly IToolStripSeparator SepBatchAction = new ToolStripSeparator();
        public readonly IToolStripSeparator SepBatchEdit = new ToolStripSeparator();
        public readonly IToolStripSeparator SepClipboardCopyEntry = new ToolStripSeparator();
        public readonly IToolStripSeparator SepClipboardCredentials = new ToolStripSeparator();
        public readonly IToolStripSeparator SepClipboardCustom = new ToolStripSeparator();
        public readonly IToolStripSeparator SepDataEntry = new ToolStripSeparator();
        public readonly IToolStripSeparator SepDataEntry2 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepDataEntryRunTypingMacro = new ToolStripSeparator();
        public readonly IToolStripSeparator SepEdit = new ToolStripSeparator();
        public readonly IToolStripSeparator SepEditionGroup1 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepEditionGroup2 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepGroup1 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepGroup2 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepImportExport = new ToolStripSeparator();
        public readonly IToolStripSeparator SepLoggedActions = new ToolStripSeparator();
        public readonly IToolStripSeparator SepOpenSub = new ToolStripSeparator();
        public readonly IToolStripSeparator SepPlayList1 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepPlayList2 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepProperties = new ToolStripSeparator();
        public readonly IToolStripSeparator SepReconnect = new ToolStripSeparator();
        public readonly IToolStripSeparator SepStatus = new ToolStripSeparator();
        public readonly IToolStripSeparator SepTools = new ToolStripSeparator();
        public readonly IToolStripSeparator SepTools1 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepTools2 = new ToolStripSeparator();
        public readonly IToolStripSeparator SepTreeView = new ToolStripSeparator();
        public readonly IToolStripSeparator SepVPN = new ToolStripSeparator();
        public readonly IToolStripSeparator SepView = new ToolStripSeparator();
        public readonly IToolStripSeparator SepViewConsole = new ToolStripSeparator();
        public readonly IToolStripSeparator SepViewManagement = new ToolStripSeparator();

        /// <summary>
        /// Expression-bodied, so every read builds a new six-element array: connection list, RDM
        /// export, separator, RDP export, separator, special export. Callers can reorder or clear
        /// the returned array without affecting later reads. The items in it are the shared field
        /// instances, however, so changing an item's text or visibility affects every menu that
        /// holds it. It is virtual so a derived manager can supply a different list.
        /// </summary>
        public virtual IToolStripMenuItem[] ExportMenus => new IToolStripMenuItem[]
        {
            this.MnuExportConnectionList,
            this.MnuExportRDMConnection,
            this.SepImportExport3,
            this.MnuExportRDPConnection,
            this.SepImportExport4,
            this.MnuExportSpecial
        };

        /// <summary>
        /// Seven entries: the three whole-collection exports in CSV, HTML and XML order, a
        /// separator, then the three single-entry exports in the same format order. As with
        /// ExportMenus, a new array is built on each read.
        /// </summary>
        public virtual IToolStripMenuItem[] ExportSpecialMenus => new IToolStripMenuItem[]
        {
            this.MnuExportAllConnectionCsv,
            this.MnuExportAllConnectionHtml,
            this.MnuExportAllConnectionXml,
            this.SepExportSpecial,
            this.MnuExportEntryCsv,
            this.MnuExportEntryHtml,
            this.MnuExportEntryXml
        };

        /// <summary>
        /// Seven entries with two separators: connection and computer import, then the CSV import,
        /// then the session and login imports from other applications. Three of these fields are
        /// concrete ToolStripMenuItem instances converted to the interface here.
        /// </summary>
        public virtual IToolStripMenuItem[] ImportMenus => new IToolStripMenuItem[]
        {
            this.MnuImportConnection,
            this.MnuImportComputers,
            this.SepImportExport5,
            this.MnuImportCsv,
            this.SepImportExport1,
            this.MnuImportSessionFromOtherApplication,
            this.MnuImportLoginFromOtherApplication
        };

        /// <summary>
        /// Convenience overload for callers holding a CsvPasswordImporter. When an importer is
        /// given, its SkipCount, ErrorCount and Separator are forwarded. With the default null, the
        /// null-conditional operator turns all three arguments into null, so the other overload
        /// gets no counters and no separator. The result is that overload's return value,
        /// unchanged.
        /// </summary>
        public static bool SelectImportSessionList(IToolStripMenuItem toolStripMenuImportItem, Business.Connection[] connections, CsvPasswordImporter importer = null)
        {
            // The cast applies to the whole importer?.Separator expression, so a null importer
            // yields a null int? instead of throwing, and a present separator is converted to its
            // int value.
            return SelectImportSessionList(toolStripMenuImportItem, connections, importer?.SkipCount, importer?.ErrorCount, (int?)importer?.Separator);
        }

        /// <summary>
        /// Rewrites each connection's Group in place by calling FileUtils.Combine with
        /// DmMacStrings.GroupSeparator, passing the target group first and the existing group
        /// second. The list is neither copied nor reordered. An empty list leaves nothing changed,
        /// and a null list makes foreach throw NullReferenceException. Calling it twice on the same
        /// connections combines the group a second time, because each call starts from the
        /// already-updated Group.
        /// </summary>
        private static void ChangeImportGroup(string group, List<Business.Connection> connections)
        {
            // Each connection is changed as soon as the loop reaches it. A null element therefore
            // throws partway through, leaving the earlier connections already rewritten and the
            // later ones untouched.
            foreach (var connection in connections)
                connection.Group = FileUtils.Combine(group, connection.Group, DmMacStrings.GroupSeparator);
        }

    }
}
