/*
 * Backs the diagnostic window, whose controls bind by key-value coding to the exported properties
 * declared here. Each property setter wraps its assignment in WillChangeValue and DidChangeValue
 * so bound controls refresh. AwakeFromNib sets up the header, the console font and the data source
 * reference. LoadData then fills the properties from system, security, option and application
 * services. Choosing the third tab, or building the report for the send button, runs the data
 * source analysis on the reference captured in AwakeFromNib, so AwakeFromNib must have run first.
 * The send button builds a plain-text report with the UI culture switched to invariant, then
 * restores it.
 */
using System;
using System.IO;
using System.Text;
using Foundation;
using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Business.DataSources.Advanced;
using Daldevel.RemoteDesktopManager.Business.DataSources.Local;
using Kernel = Daldevel.RemoteDesktopManager.Kernel;
using System.Threading;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Mac.Services;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Business.Controllers;
using Core.Controllers;
using Client;
using Client.Interfaces;
using Daldevel.Utils;
using FileUtils = Daldevel.Hub.Interoperability.Common.FileUtils;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DiagnosticWindowController")]
    public partial class DiagnosticWindowController : BaseWindowController 
    {
        #region Constructor

        /// <summary>
        /// Used when AppKit hands over an existing native object by handle.
        /// </summary>
        public DiagnosticWindowController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// Used when the controller is created while a nib is being loaded.
        /// </summary>
        [Export("initWithCoder:")]
        public DiagnosticWindowController(NSCoder coder) : base(coder)
        { 
        }

        /// <summary>
        /// Creates the controller from code and loads the window from the nib named by the string.
        /// </summary>
        public DiagnosticWindowController () :base("DiagnosticWindow")
        { 
        }

        #endregion

        #region Fields

        /// <summary>
        /// Engine captured in AwakeFromNib; only read there to reach its data source.
        /// </summary>
        private ConnectionEngine dataSourceEngine;
        /// <summary>
        /// Data source read once in AwakeFromNib; LoadDataSourceInfo uses this reference, so it
        /// stays null until AwakeFromNib has run.
        /// </summary>
        private BaseConnectionDataSource dataSource;
        /// <summary>
        /// Backing fields for the exported properties below; change them only through the
        /// properties, otherwise no change notification is sent and bound controls keep showing the
        /// old value.
        /// </summary>
        private bool allowMultipleInstances;
        private bool applicationCommunicatorIsRunning;
        private string ardRenderingEngine;
        private string dataSourceInfo;
        private bool dataSourceInfoEnabled;
        private string debugLevel;
        private bool isAdministrator;
        private bool isDatabaseAdministrator;
        private bool isInternetConnected;
        private bool isSupportedOS;
        private bool isSystemAdministrator;
        private string osInfo;
        private string rdpRenderingEngine;
        private string runningSince;
        private bool sandboxingEnabled;
        private int selectedTab;
        private bool supportsAutomaticGraphicsSwitching;
        private string vncRenderingEngine;
        private string workspaceSize;

        #endregion

        /// <summary>
        /// Monospaced face created once for the type and shared by every instance; applied to the
        /// data source analysis text view.
        /// </summary>
        static readonly NSFont ConsoleFont = FontHelper.GetFont("Courier New", 13);

        #region Property

        /// <summary>
        /// The Export name is the key that bindings observe, and it must match the string passed to
        /// WillChangeValue and DidChangeValue in the setter, or observers miss the change; the same
        /// pattern repeats for every property below.
        /// </summary>
        [Export("ardRenderingEngine")]
        public string ARDRenderingEngine
        {
            get {
                return this.ardRenderingEngine;
            }

            set
            {
                this.WillChangeValue("ardRenderingEngine");
                this.ardRenderingEngine = value;
                this.DidChangeValue("ardRenderingEngine");
            }
        }

        [Export("allowMultipleInstances")]
        public bool AllowMultipleInstances
        {
            get {
                return this.allowMultipleInstances;
            }

            set
            {
                this.WillChangeValue("allowMultipleInstances");
                this.allowMultipleInstances = value;
                this.DidChangeValue("allowMultipleInstances");
            }
        }

        [Export("applicationCommunicatorIsRunning")]
        public bool ApplicationCommunicatorIsRunning
        {
            get {
                return this.applicationCommunicatorIsRunning;
            }

            set
            {
                this.WillChangeValue("applicationCommunicatorIsRunning");
                this.applicationCommunicatorIsRunning = value;
                this.DidChangeValue("applicationCommunicatorIsRunning");
            }
        }

        [Export("dataSourceInfo")]
        public string DataSourceInfo
        {
            get {
                return this.dataSourceInfo;
            }

            // Raises the enabled flag only for the duration of the change notification and lowers
            // it afterwards, so observers of dataSourceInfoEnabled see true only while
            // dataSourceInfo is changing and false at every other time.
            set
            {
                this.DataSourceInfoEnabled = true;

                this.WillChangeValue("dataSourceInfo");
                this.dataSourceInfo = value;
                this.DidChangeValue("dataSourceInfo");

                this.DataSourceInfoEnabled = false;
            }
        }

        [Export("debugLevel")]
        public string DebugLevel
        {
            get {
                return this.debugLevel;
            }

            set
            {
                this.WillChangeValue("debugLevel");
                this.debugLevel = value;
                this.DidChangeValue("debugLevel");
            }
        }

        [Export("isAdministrator")]
        public bool IsAdministrator
        {
            get {
                return this.isAdministrator;
            }

            set
            {
                this.WillChangeValue("isAdministrator");
                this.isAdministrator = value;
                this.DidChangeValue("isAdministrator");
            }
        }

        [Export("isDatabaseAdministrator")]
        public bool IsDatabaseAdministrator
        {
            get {
                return this.isDatabaseAdministrator;
            }

            set
            {
                this.WillChangeValue("isDatabaseAdministrator");
                this.isDatabaseAdministrator = value;
                this.DidChangeValue("isDatabaseAdministrator");
            }
        }

        [Export("isInternetConnected")]
        public bool IsInternetConnected
        {
            get {
                return this.isInternetConnected;
            }

            set
            {
                this.WillChangeValue("isInternetConnected");
                this.isInternetConnected = value;
                this.DidChangeValue("isInternetConnected");
            }
        }

        [Export("isSupportedOS")]
        public bool IsSupportedOS
        {
            get {
                return this.isSupportedOS;
            }

            set
            {
                this.WillChangeValue("isSupportedOS");
                this.isSupportedOS = value;
                this.DidChangeValue("isSupportedOS");
            }
        }

        [Export("isSystemAdministrator")]
        public bool IsSystemAdministrator
        {
            get {
                return this.isSystemAdministrator;
            }

            set
            {
                this.WillChangeValue("isSystemAdministrator");
                this.isSystemAdministrator = value;
                this.DidChangeValue("isSystemAdministrator");
            }
        }

        [Export("osInfo")]
        public string OSInfo
        {
            get {
                return this.osInfo;
            }

            set
            {
                this.WillChangeValue("osInfo");
                this.osInfo = value;
                this.DidChangeValue("osInfo");
            }
        }

        [Export("rdpRenderingEngine")]
        public string RDPRenderingEngine
        {
            get {
                return this.rdpRenderingEngine;
            }

            set
            {
                this.WillChangeValue("rdpRenderingEngine");
                this.rdpRenderingEngine = value;
                this.DidChangeValue("rdpRenderingEngine");
            }
        }

        [Export("runningSince")]
        public string RunningSince
        {
            get {
                return this.runningSince;
            }

            set
            {
                this.WillChangeValue("runningSince");
                this.runningSince = value;
                this.DidChangeValue("runningSince");
            }
        }

        [Export("sandboxingEnabled")]
        public bool SandboxingEnabled
        {
            get {
                return this.sandboxingEnabled;
            }

            set
            {
                this.WillChangeValue("sandboxingEnabled");
                this.sandboxingEnabled = value;
                this.DidChangeValue("sandboxingEnabled");
            }
        }

        [Export("selectedTab")]
        public int SelectedTab
        {
            get {
                return this.selectedTab;
            }

            // The change notification is sent before the analysis runs, so the tab switch is
            // reported even if loading the analysis throws.
            set
            {
                this.WillChangeValue("selectedTab");
                this.selectedTab = value;
                this.DidChangeValue("selectedTab");

                // There is no check against the previous value, so setting 2 again, for example
                // moving from tab 0 to 2 and back to 2, recomputes the analysis each time.
                if (this.selectedTab == 2) // data source tab
                {
                    this.LoadDataSourceInfo();
                }
            }
        }

        [Export("supportsAutomaticGraphicsSwitching")]
        public bool SupportsAutomaticGraphicsSwitching
        {
            get {
                return this.supportsAutomaticGraphicsSwitching;
            }

            set
            {
                this.WillChangeValue("supportsAutomaticGraphicsSwitching");
                this.supportsAutomaticGraphicsSwitching = value;
                this.DidChangeValue("supportsAutomaticGraphicsSwitching");
            }
        }

        [Export("vncRenderingEngine")]
        public string VNCRenderingEngine
        {
            get {
                return this.vncRenderingEngine;
            }

            set
            {
                this.WillChangeValue("vncRenderingEngine");
                this.vncRenderingEngine = value;
                this.DidChangeValue("vncRenderingEngine");
            }
        }

        // Strongly typed window accessor
        public new DiagnosticWindow Window
        {
            get
            {
                return (DiagnosticWindow)base.Window;
            }
        }

        [Export("workspaceSize")]
        public string WorkspaceSize
        {
            get {
                return this.workspaceSize;
            }

            set
            {
                this.WillChangeValue("workspaceSize");
                this.workspaceSize = value;
                this.DidChangeValue("workspaceSize");
            }
        }

        /// <summary>
        /// Private, but still reachable by key-value coding through its Export name; it is set only
        /// by the DataSourceInfo setter.
        /// </summary>
        [Export("dataSourceInfoEnabled")]

        private bool DataSourceInfoEnabled
        {
            get
            {   
                return this.dataSourceInfoEnabled;
            }

            set
            {   
                this.WillChangeValue("dataSourceInfoEnabled");
                this.dataSourceInfoEnabled = value;
                this.DidChangeValue("dataSourceInfoEnabled");
            }
        }
        #endregion

        /// <summary>
        /// Outlets are connected by the time this runs, so the header and text view can be
        /// configured here.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.hvHeaderView.Image = Managers.ImageResources.RibbonDiagnosticLarge;
            this.hvHeaderView.Title = Properties.UIResources.FrmDiagnostic_WizardTitle;

            this.tvDataSourceInfos.Font = ConsoleFont;

            // The engine's data source is read only here; if the engine later switches data
            // source, this window keeps analysing the one captured now.
            this.dataSourceEngine = EngineCurrencyManager.DataSourceEngine;
            this.dataSource = this.dataSourceEngine.DataSource;

        }

        #region Methods

        /// <summary>
        /// Copies the current values into the bound properties so the window displays them;
        /// GetDiagnosticReport reads several of these properties, so a report built before this
        /// runs has null or false there.
        /// </summary>
        public void LoadData()
        {
            this.OSInfo = Kernel.SystemService.OSInfo;
            this.IsSupportedOS = Kernel.SystemService.IsSupportedOS;

            this.IsAdministrator = SecurityManager.IsAdministrator;

            // When offline, the two administrator flags are not touched and keep their previous
            // values, which are false on a new controller.
            if (!OfflineManager.IsOffline)
            {
                try 
                {
                    // The && chain stops at a null or non-advanced data source and yields false
                    // without touching Security.
                    this.IsSystemAdministrator = Kernel.ConnectionService.DataSource != null && Kernel.ConnectionService.DataSource.IsAdvancedDataSource && Kernel.ConnectionService.DataSource.Security.IsSystemAdministrator;
                    this.IsDatabaseAdministrator = Kernel.ConnectionService.DataSource != null && Kernel.ConnectionService.DataSource.IsAdvancedDataSource && Kernel.ConnectionService.DataSource.Security.IsDatabaseAdministrator;
                }
                catch(Exception ex)
                {
                    LogManager.LogSilentError(ex);
                }
            }

            // Anything other than an NSViewController, or no embedded form at all, gives an empty
            // workspace size.
            var view = EmbeddedViewManager.CurrentEmbeddedForm as NSViewController;
            if (view == null)
            {
                this.WorkspaceSize = string.Empty;
            }
            else
            {
			    // Frame sizes are formatted with the current culture; a 1024 by 768 view gives
			    // "1024 x 768".
			    this.WorkspaceSize = string.Format("{0} x {1}", view.View.Frame.Width.ToString(),
				                                    view.View.Frame.Height.ToString());
            }

            this.SupportsAutomaticGraphicsSwitching = OptionManager.Options.SupportsAutomaticGraphicsSwitching;

            this.IsInternetConnected = Kernel.ApplicationService.IsInternetConnected;

			this.AllowMultipleInstances = OptionManager.Options.AllowMultiInstance;
		    this.DebugLevel = OptionManager.Options.DebugLevel.ToString();

			this.RunningSince = Kernel.ApplicationService.RunningSinceText;

			this.SandboxingEnabled = OptionManager.Options.RDPApplicationIntegrationMode == ApplicationIntegrationMode.Sandbox;

			this.RDPRenderingEngine = OptionManager.Options.RDPRenderingEngine.ToString();
            this.ARDRenderingEngine = OptionManager.Options.ARDRenderingEngine.ToString();
            this.VNCRenderingEngine = OptionManager.Options.VNCRenderingEngine.ToString();
        }

        /// <summary>
        /// Walks every connection once and counts those whose HasImage is true; returns 0 for an
        /// empty list.
        /// </summary>
        private static int GetNumberOfConnectionWithImage()
        {
            int numberOfConnectionWithImage = 0;
            foreach (Connection connection in ConnectionManager.Connections)
            {
                if (connection.HasImage)
                {
                    numberOfConnectionWithImage++;
                }
            }


            return numberOfConnectionWithImage;
        }

        /// <summary>
        /// Measures the settings by the length of their serialized byte array rather than by any
        /// stored size.
        /// </summary>
        private static long GetSettingsSize()
        {
            return SerializationManager.SaveObjectToBytes(ConnectionManager.DataSourceSettings).Length;
        }

        /// <summary>
        /// Measures the export by writing every connection to a temporary file, reading its size
        /// and deleting it; the file name is appended to TempDirectory with no separator added.
        /// </summary>
        private static long GetEcportedConnectionSize()
        {
            string exportPath = FileManager.TempDirectory + "ExportedConnectionTest.rdm";
            Kernel.ImportExportService.ExportToRDMFile(exportPath, ConnectionManager.Connections, new ConnectionExportSettings());

            long size = FileUtils.GetFileSize(exportPath);
            File.Delete(exportPath);


            return size;
        }

        /// <summary>
        /// Counts each connection at most once: an RTF description counts on its own; otherwise
        /// only a data entry of Notes type with a Generic secure note and non-empty note RTF
        /// counts. A data entry with both a description and a note still adds 1.
        /// </summary>
        private static int GetNumberOfConnectionWithNotes()
        {
            int numberOfConnectionWithNotes = 0;
            foreach (Connection connection in ConnectionManager.Connections)
            {
                if (!string.IsNullOrEmpty(connection.DescriptionRtf))
                {
                    numberOfConnectionWithNotes++;
                }
                else if (connection.ConnectionType == ConnectionType.DataEntry)
                {
                    if (connection.DataEntry.HasType(DataEntryConnectionType.Notes))
                    {
                        if (connection.DataEntry.SecureNoteType == SecureNoteType.Generic)
                        {
                            if (!string.IsNullOrEmpty(connection.DataEntry.SecureNoteRtf))
                            {
                                numberOfConnectionWithNotes++;
                            }
                        }
                    }
                }
            }

            return numberOfConnectionWithNotes;
        }

        /// <summary>
        /// A null override string gives 0; any other string, even an empty one, is serialized and
        /// its byte length returned.
        /// </summary>
        private static long GetConnectionUserOverridesSize()
        {
            string overrides = Kernel.ConnectionOverrideService.ConnectionUserOverridesSaverString;
            if (overrides == null)
            {
                return 0;
            }

            return SerializationManager.SaveObjectToBytes(overrides).Length;
        }

        /// <summary>
        /// Setting DataSourceInfo fires its change notification, so the bound text view shows the
        /// new analysis immediately; this throws if dataSource is still null.
        /// </summary>
        private void LoadDataSourceInfo()
        {
            this.DataSourceInfo = this.dataSource.CreateDataSourceAnalysis();
        }

        private string GetDiagnosticReport()
        {
            // The caller's UI culture is saved here and put back in the finally block, even if
            // building the report throws.
            var currentCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                // Resource lookups follow CurrentUICulture, so with the invariant culture the
                // labels and the yes/no words come out from the neutral resources instead of the
                // user's language.
                Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
                StringBuilder infoMessage = new StringBuilder();
                // The OS description serves as its own label, for example "<os text>: Yes" when
                // the OS is supported.
                infoMessage.AppendLine(String.Format("{0}: {1}", this.OSInfo, this.FormatYesNo(this.IsSupportedOS)));
                // Reads the security manager directly, as do the option and service lines below,
                // so those values are live; the OS, the two administrator flags and the workspace
                // size come from the properties that LoadData set.
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblIsAdministrator, this.FormatYesNo(SecurityManager.IsAdministrator)));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblIsSystemAdministrator, this.FormatYesNo(this.IsSystemAdministrator)));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblIsDatabaseAdministrator, this.FormatYesNo(this.IsDatabaseAdministrator)));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblWorkspaceSize, this.WorkspaceSize));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblSupportsAutomaticGraphicsSwitching, this.FormatYesNo(OptionManager.Options.SupportsAutomaticGraphicsSwitching)));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblIsInternetConnected, this.FormatYesNo(Kernel.ApplicationService.IsInternetConnected)));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblAllowMultiInstance, this.FormatYesNo(OptionManager.Options.AllowMultiInstance)));
                infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblDebugLevel, OptionManager.Options.DebugLevel.ToString()));
				infoMessage.AppendLine(String.Format("{0}: {1}", Properties.UIResources.lblRunningSince, Kernel.ApplicationService.RunningSinceText));
                // Three-part lines read "group: label: value", with the protocol name as the
                // group.
                infoMessage.AppendLine(String.Format("{0}: {1}: {2}", Properties.UIResources.lblRDP, Properties.UIResources.lblSandboxingEnabled, this.FormatYesNo(OptionManager.Options.RDPApplicationIntegrationMode == ApplicationIntegrationMode.Sandbox)));
                infoMessage.AppendLine(String.Format("{0}: {1}: {2}", Properties.UIResources.lblRDP, Properties.UIResources.lblRenderingEngine, OptionManager.Options.RDPRenderingEngine.ToString()));
                infoMessage.AppendLine(String.Format("{0}: {1}: {2}", Properties.UIResources.gbARD, Properties.UIResources.lblRenderingEngine, OptionManager.Options.ARDRenderingEngine.ToString()));
                infoMessage.AppendLine(String.Format("{0}: {1}: {2}", Properties.UIResources.lblVNC, Properties.UIResources.lblRenderingEngine, OptionManager.Options.VNCRenderingEngine.ToString()));

                // Refreshes the analysis so the report carries current data; it also updates the
                // text view through the property's notification.
                this.LoadDataSourceInfo();

                // A blank line separates the property list from the analysis text.
                infoMessage.AppendLine();
                infoMessage.AppendLine(this.DataSourceInfo);
                
                return infoMessage.ToString();
            }
            finally {
                Thread.CurrentThread.CurrentUICulture = currentCulture;
            }
        }

        /// <summary>
        /// Returns the localized yes or no word from the resources, which is the neutral text while
        /// GetDiagnosticReport has the culture switched.
        /// </summary>
        private string FormatYesNo(bool value)
        {
            return (value ? Properties.UIResources.FormMessageYes : Properties.UIResources.FormMessageNo);
        }
        #endregion

        #region Event
        

        partial void butCloseClick(Foundation.NSObject sender)
        {
            this.Close();
        }

        /// <summary>
        /// The profiler viewer is opened before this window closes.
        /// </summary>
        partial void butLaunchProfilerClick(Foundation.NSObject sender)
        {
            ProfileManager.ShowViewer();
            this.Close();
        }

        partial void butSendClick(Foundation.NSObject sender)
        {
            // The thank-you message appears only when sending returns true; on false nothing is
            // shown here and the window stays open.
            if (RDMOManager.SendSupportMessage("Diagnostic: " , this.GetDiagnosticReport(), true, null))
            {
                Kernel.UIService.ShowMessage(Properties.MsgResources.YourDiagnosticReportWasSentToUsThankYou);
            }
        }

        #endregion
    }
}
