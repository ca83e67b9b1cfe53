/*
 * Shows a connection's inventory report on macOS: it collects system information from a remote
 * host, renders it as HTML in a web view, and keeps a history of past inventories. Connect or the
 * refresh button hand a callback to GenerateReport, which runs the background worker; the
 * completion handler moves back to the UI thread, runs the callback it receives, and clears the
 * Generating flag. The inventory is cached in m_systemInformation and shared by the report view,
 * history saving, file export and the copy into the parent connection's metadata. AwakeFromNib
 * registers an observer on the history list that Release must remove.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Globalization;
using Client;
using Foundation;
using AppKit;
using WebKit;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Properties;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business.Connectors.Attributes;
using Daldevel.RemoteDesktopManager.Business.Connectors.Enums;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registered under this name so the nib and the Objective-C runtime can create the controller
    /// and reach its exported properties.
    /// </summary>
    [Register("EmbeddedInventoryReportViewController")]
    public class EmbeddedInventoryReportViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Runs the inventory collection off the UI thread; Initialize wires its DoWork and
        /// RunWorkerCompleted handlers once.
        /// </summary>
        private readonly BackgroundWorker m_backgroundWorker = new BackgroundWorker();
        /// <summary>
        /// Tree data built while the HTML report is generated; ClearTree empties it before each new
        /// render so old nodes do not stay.
        /// </summary>
        private readonly TreeList m_reportTree = new TreeList();

        /// <summary>
        /// Backs CanCompare; ObserveValue sets it true only when exactly two history entries are
        /// selected.
        /// </summary>
        private bool m_canCompare;
        private bool m_generating;
        /// <summary>
        /// Starts true so the button keeps its width until Setup decides whether the parent
        /// connection may be updated.
        /// </summary>
        private bool m_canSaveToConnection = true;
        private string m_host;
        private bool m_hostBold;
        private int m_selectedTab;
        /// <summary>
        /// Inventory currently shown; it stays null until the first successful collection and gates
        /// saving, loading and the copy into connection metadata.
        /// </summary>
        private InventorySystemInformation m_systemInformation;

        /// <summary>
        /// Called by the Objective-C runtime when the controller is created from a nib.
        /// </summary>
        public EmbeddedInventoryReportViewController(IntPtr handle)
            : base(handle)
        {
        }

        /// <summary>
        /// Creates the controller for an embedded connection under the inventory view name.
        /// </summary>
        public EmbeddedInventoryReportViewController(EmbeddedConnectionResult embeddedConnectionResult)
            : base(embeddedConnectionResult, EmbeddedViewNameConstant.EVNC_INVENTORY)
        {
        }

        #region Properties

        /// <summary>
        /// Each exported setter brackets the change with WillChangeValue and DidChangeValue so
        /// Cocoa bindings on the same key see the new value.
        /// </summary>
        [Export("canCompare")]
        public bool CanCompare
        {
            get
            {
                return m_canCompare;
            }
            set
            {
                WillChangeValue("canCompare");
                m_canCompare = value;
                DidChangeValue("canCompare");
            }
        }

        /// <summary>
        /// Apart from notifying bindings, the setter copies the value to the container's
        /// IsProcessing flag when a container exists.
        /// </summary>
        [Export("generating")]
        public bool Generating
        {
            get
            {
                return m_generating;
            }
            set
            {
                WillChangeValue("generating");
                m_generating = value;
                DidChangeValue("generating");

                if (EmbeddedContainer != null)
                {
                    EmbeddedContainer.IsProcessing = value;
                }
            }
        }

        /// <summary>
        /// Besides notifying bindings, the setter collapses or restores the save-to-connection
        /// button through its layout constraints.
        /// </summary>
        [Export("canSaveToConnection")]
        internal bool CanSaveToConnection
        {
            get
            {
                return m_canSaveToConnection;
            }
            set
            {
                WillChangeValue("canSaveToConnection");
                m_canSaveToConnection = value;
                DidChangeValue("canSaveToConnection");

                if (butSaveToConnectionWidth != null && butSaveToConnectionRight != null)
                {
                    // When enabled the button is 42 wide with 8 to its right; both become 0 when
                    // disabled, so the button takes no room.
                    butSaveToConnectionWidth.Constant = value ? 42 : 0;
                    butSaveToConnectionRight.Constant = value ? 8 : 0;
                }
            }
        }

        [Export("host")]
        internal string Host
        {
            get
            {
                return m_host;
            }
            set
            {
                WillChangeValue("host");
                m_host = value;
                DidChangeValue("host");
            }
        }

        [Export("hostBold")]
        internal bool HostBold
        {
            get
            {
                return m_hostBold;
            }
            set
            {
                WillChangeValue("hostBold");
                m_hostBold = value;
                DidChangeValue("hostBold");
            }
        }

        /// <summary>
        /// Exposed read-only to bindings; callers clear and refill the same TreeList object rather
        /// than replacing it.
        /// </summary>
        [Export("reportTree")]
        internal TreeList ReportTree
        {
            get
            {
                return m_reportTree;
            }
        }

        /// <summary>
        /// Index of the segment picked in tabControls, whose three labels AwakeFromNib sets at
        /// indexes 0 to 2.
        /// </summary>
        [Export("selectedTab")]
        internal int SelectedTab
        {
            get
            {
                return m_selectedTab;
            }
            set
            {
                WillChangeValue("selectedTab");
                m_selectedTab = value;
                DidChangeValue("selectedTab");
            }
        }

        public new EmbeddedInventoryReportView View => (EmbeddedInventoryReportView)base.View;

        #endregion

        #region Methods

        /// <summary>
        /// Writes the report's HTML to filePath and returns false when no document is loaded or the
        /// path has no directory part.
        /// </summary>
        public bool AutoExport(ReportExportType exportType, string filePath)
        {
            if (wvReport.MainFrameDocument == null)
            {
                return false;
            }

            // While the page text still contains "loading", checks again up to 100 times with a
            // 100 sleep between checks, then writes whatever text is there, finished or not.
            if (wvReport.GetDocumentText().ToLowerInvariant().Contains("loading"))
            {
                for (int i = 0; i < 100; i++)
                {
                    if (!wvReport.GetDocumentText().ToLowerInvariant().Contains("loading"))
                    {
                        break;
                    }

                    Kernel.UIService.Sleep(100);
                }
            }

            var directory = Path.GetDirectoryName(filePath);
            // A bare name such as "report.html" gives an empty directory, so the method returns
            // false without writing.
            if (string.IsNullOrEmpty(directory))
            {
                return false;
            }
            // Missing folders are created first, so File.WriteAllText does not fail on a new
            // directory path.
            if (!Directory.Exists(directory))
            {
                var di = Directory.CreateDirectory(directory);
            }

            File.WriteAllText(filePath, wvReport.GetDocumentText());

            return true;
        }

        /// <summary>
        /// Runs after the nib's outlets are connected, so the tab control, overlay and history
        /// controller can be set up here.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

	        tabControls.SetLabel(UIResources.gbTree, 0);
	        tabControls.SetLabel(UIResources.gbReport, 1);
	        tabControls.SetLabel(UIResources.gbHistory, 2);

            loLoadingOverlay.LabelValue = MsgResources.RetrievingSystemInformation;

            // Watches the history selection to update CanCompare; Release removes this same
            // observer, and the two calls must stay paired.
            acHistory.AddObserver(this, new NSString("selectedObjects"), NSKeyValueObservingOptions.New, IntPtr.Zero);
        }

        /// <summary>
        /// Optionally pings the host and then starts collecting the inventory; returns false, after
        /// showing an error, when the host cannot be resolved or does not answer.
        /// </summary>
        public override bool Connect()
        {
            // The connection's own setting wins; only when it is Unset does the global
            // PingBeforeLoadFromInventory option decide.
            if (Connection.InventoryReport.PingBeforeInventory == TriStateBoolean.True ||
                (Connection.InventoryReport.PingBeforeInventory == TriStateBoolean.Unset && OptionManager.Options.PingBeforeLoadFromInventory))
            {
                var host = Connection.InventoryReport.Host;
	            var ip = PingManager.ResolveHostIP(host, false);
	            if (ip != null)
	            {
		            // The ping is given 2000 as its timeout; a failed resolve and a failed ping
		            // each show their own error message.
		            if (!PingManager.ExecutePing(ip, 2000))
		            {
                        UIManager.ShowErrorMessage(string.Format(MsgResources.UnableToPingHostX, host), window: View.Window);
		                return false;
		            }
	            }
	            else
	            {
                    UIManager.ShowErrorMessage(MsgResources.UnableToResolveHostName, window: View.Window);
                    return false;
	            }
            }

            HostBold = true;

            // onInventoryReady only stores the first inventory it receives; later runs re-render
            // the cached one.
            GenerateReport(onInventoryReady);
            return true;
        }

        /// <summary>
        /// Handles the history selection key registered in AwakeFromNib and passes every other
        /// notification to the base class.
        /// </summary>
        public override void ObserveValue(NSString keyPath, NSObject observed, NSDictionary change, IntPtr context)
        {
            if (keyPath == "selectedObjects")
            {
                if (observed == acHistory)
                {
                    this.CanCompare = acHistory.SelectedObjects != null && acHistory.SelectedObjects.Length == 2;
                    return;
                }
            }
            base.ObserveValue(keyPath, observed, change, context);
        }

        /// <summary>
        /// Prepares the view for a connection and returns false when loading fails, remote commands
        /// cannot run, or the options sheet is cancelled.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            Connection = connection;

            SetupControls(Connection);

			// The inventory can be copied into the parent only when a parent ID exists, the user
			// may edit that parent, and the user may view its information.
			CanSaveToConnection = !string.IsNullOrEmpty(connection.InventoryReport.ParentConnectionID)
                && SecurityManager.EnableEdit(EngineCurrencyManager.DataSourceEngine.FindConnection(connection.InventoryReport.ParentConnectionID))
                && SecurityManager.CanViewInformations;

            if (!StartLoadData(connection))
            {
                return false;
            }

            // These checks run only while no inventory has been loaded yet.
            if (m_systemInformation == null)
            {
                if (!string.IsNullOrWhiteSpace(Connection.InventoryReport.ParentConnectionID))
                {
                    // A parent that is not a Mac needs remote command support on this connection;
                    // otherwise an explanation is shown and setup stops.
                    if (!OSManager.IsMac(EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID)))
                    {
                        if (!RemoteCommandManager.SupportsRemoteCommands(Connection))
                        {
                            Kernel.UIService.ShowMessage(MsgResources.GeneratingInventoryReportsOnlyAvailableInBRAROVANOrWithDaldevelProxy, View.Window.ToIWindow());
                            return false;
                        }
                    }
                }

                // When options must be asked first, the sheet's result becomes the result of
                // Setup, so cancelling stops the setup.
                if (Connection.InventoryReport.PromptForOptions)
                {
                    return GotoOptions();
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the history observer only after the base release succeeds; a failed base release
        /// keeps the observer and returns false.
        /// </summary>
        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            acHistory.RemoveObserver(this, new NSString("selectedObjects"), IntPtr.Zero);

            return true;
        }

        /// <summary>
        /// Worker handlers are attached here, so they are attached once per controller and are not
        /// doubled by later report runs.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            m_backgroundWorker.DoWork += backgroundWorker_DoWork;
            m_backgroundWorker.RunWorkerCompleted += backgroundWorker_Completed;
        }

        /// <summary>
        /// Returns true when the batch has no exception; a null status also counts as success, and
        /// an error shows a message naming the failing information.
        /// </summary>
        private bool CheckBatchStatus(RemoteCommandBatchStatus batchStatus, string informationName)
        {
            bool hasError = batchStatus != null && batchStatus.Exception != null;

            if (hasError)
            {
                Kernel.UIService.ShowErrorMessage(string.Format(MsgResources.ErrorGettingXInformations, informationName), View.Window.ToIWindow(), false);
            }

            return !hasError;
        }

        /// <summary>
        /// Turns the connection's report flags into the batch parameters and has the new status add
        /// the matching remote commands to the context.
        /// </summary>
        private InventoryBatchStatus GetInventoryBatchStatus(RemoteCommandBatchContext remoteCommandBatchContext)
        {
            var inventoryBatchStatus = new InventoryBatchStatus();

            var inventoryBatchParameters = new InventoryBatchParameters();
            // The one ShowSystemInformations flag switches on all ten hardware and system
            // categories below it, and device collection as well.
            inventoryBatchParameters.IncludeBios = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeCDRom = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeComputer = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeMemory = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeMonitor = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeMotherBoard = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeOperatingSystem = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeProcessor = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeSound = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludeVideo = this.Connection.InventoryReport.ShowSystemInformations;

            // Each remaining category follows its own report flag.
            inventoryBatchParameters.IncludeLogicalDisk = this.Connection.InventoryReport.ShowLogicalDrives;
            inventoryBatchParameters.IncludeNetwork = this.Connection.InventoryReport.ShowNetworkAdapters;
            inventoryBatchParameters.IncludeAccount = this.Connection.InventoryReport.ShowLocalAccounts;
            inventoryBatchParameters.IncludeProgram = this.Connection.InventoryReport.ShowProducts;
            inventoryBatchParameters.IncludeHotFixes = this.Connection.InventoryReport.ShowWindowsHotFixs;
            inventoryBatchParameters.IncludeShare = this.Connection.InventoryReport.ShowShares;
            inventoryBatchParameters.IncludeDevice = this.Connection.InventoryReport.ShowSystemInformations;
            inventoryBatchParameters.IncludePrinters = this.Connection.InventoryReport.ShowPrinters;
            inventoryBatchParameters.IncludeStartUp = this.Connection.InventoryReport.ShowStartUp;

            inventoryBatchStatus.AddRemoteCommands(remoteCommandBatchContext, inventoryBatchParameters);

            return inventoryBatchStatus;
        }

        /// <summary>
        /// Passes the callback as the worker argument; BackgroundWorker throws if it is started
        /// again while still busy.
        /// </summary>
        private void GenerateReport(Action<InventorySystemInformation> onCompleted)
        {
            m_backgroundWorker.RunWorkerAsync(onCompleted);
        }

        /// <summary>
        /// Finds the connection that stores inventory history: null for a missing or dynamic
        /// connection, otherwise the stored copy of the connection.
        /// </summary>
        private Connection GetParentConnectionForRemoteCommand(Connection connection)
        {
            if (connection == null || connection.IsDynamic)
            {
                return null;
            }

            Connection parentConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID);

            // The parent ID is read from this controller's Connection, not from the argument, and
            // when set it takes the place of the lookup by ID.
            if (!string.IsNullOrWhiteSpace(Connection.InventoryReport.ParentConnectionID))
            {
                parentConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID);
            }

            return parentConnection;
        }

        /// <summary>
        /// Moves result handling onto the UI thread.
        /// </summary>
        private void backgroundWorker_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            Kernel.UIService.Invoke(() =>
            {
                try
                {
                    // A worker error shows a generic message and goes to the debug log; no
                    // callback runs in that case.
                    if (e.Error != null)
                    {
                        Kernel.UIService.Invoke(() =>
                        {
                            UIManager.ShowErrorMessage(MsgResources.UnableToAccessInventoryReport, window: View.Window);
                        });
                        LogManager.LogDebug(e.Error);
                        return;
                    }

                    // The result runs only when it is a parameterless Action; any other result is
                    // ignored.
                    var onCompleted = e.Result as Action;
                    if (onCompleted != null)
                    {
                        onCompleted();
                    }
                }
                finally
                {
                    // In the finally block, so the busy state is cleared on success, on error and
                    // when no callback runs.
                    Generating = false;
                }
            });
        }

        private void ClearTree()
        {
            this.ReportTree.Clear(null);
        }

        /// <summary>
        /// Builds the HTML from the inventory, host label and flags and fills ReportTree along the
        /// way; the frame loads it with no base URL.
        /// </summary>
        private void LoadSystemInformationReport(InventorySystemInformation inventorySystemInformation)
        {
            wvReport.MainFrame.LoadHtmlString(InventoryManager.GetSystemInformationHtml(this.Connection, inventorySystemInformation, this.Host, this.Connection.InventoryReport.ShowSystemInformations, this.ReportTree), null);
        }

        /// <summary>
        /// Shows the options sheet for the connection and returns false on any result other than
        /// OK.
        /// </summary>
        private bool GotoOptions()
        {
            var frm = new InventoryReportOptionsViewController(this.Connection);

            if (DialogHelper.RunSheetForController(frm, View.Window) != DialogResult.OK)
            {
                return false;
            }

            // Copies back only these six flags; the shares, printers and startup flags on the
            // connection stay as they were.
            this.Connection.InventoryReport.ShowSystemInformations = frm.InventoryReport.ShowSystemInformations;
            this.Connection.InventoryReport.ShowLogicalDrives = frm.InventoryReport.ShowLogicalDrives;
            this.Connection.InventoryReport.ShowNetworkAdapters = frm.InventoryReport.ShowNetworkAdapters;
            this.Connection.InventoryReport.ShowLocalAccounts = frm.InventoryReport.ShowLocalAccounts;
            this.Connection.InventoryReport.ShowProducts = frm.InventoryReport.ShowProducts;
            this.Connection.InventoryReport.ShowWindowsHotFixs = frm.InventoryReport.ShowWindowsHotFixs;

            return true;
        }

        /// <summary>
        /// Adds the inventory to the parent connection's history unless it matches the latest saved
        /// entry; a null inventory or no parent saves nothing.
        /// </summary>
        private void SaveHistory(InventorySystemInformation inventorySystemInformation)
        {
            if (inventorySystemInformation == null)
            {
                return;
            }

            Connection connection = GetParentConnectionForRemoteCommand(this.Connection);
            if (connection == null)
            {
                return;
            }

            AttachmentItem latest = InventoryHistoryManager.GetLastInventory(connection);

            // Deserializes the latest history attachment; when that gives no
            // InventorySystemInformation, the new inventory is saved as the first entry.
            InventorySystemInformation oldInventory = (SerializationManager.LoadObjectFromBytes(Kernel.DataSourceService.DataSource.Attachment.GetDocument(latest), typeof(InventorySystemInformation))
                        as InventorySystemInformation);

            if (oldInventory == null)
            {
                InventoryHistoryManager.SaveHistory(connection, inventorySystemInformation);
                return;
            }

            // if inventories are equals, don't save a new entry
            if (InventoryManager.InventoryIsEqual(SerializationManager.SaveObjectToString(inventorySystemInformation),
                    SerializationManager.SaveObjectToString(oldInventory)))
            {
                return;
            }

            InventoryHistoryManager.SaveHistory(connection, inventorySystemInformation);
        }

        /// <summary>
        /// Sets the title and the bound host label; the host text comes from this controller's
        /// Connection, which Setup assigned just before.
        /// </summary>
        private void SetupControls(Connection connection)
        {
            Text = connection.Name;
            this.Host = string.Format(MsgResources.InventoryInformationOfX, Connection.InventoryReport.Host);
        }

        /// <summary>
        /// The first call stores the inventory, sorts its products by name and saves history; later
        /// calls only redraw the inventory already held.
        /// </summary>
        private void onInventoryReady(InventorySystemInformation inventorySystemInformation)
        {
            if (m_systemInformation == null)
            {
                m_systemInformation = inventorySystemInformation;
                // A first collection that returns nothing closes the whole embedded view.
                if (m_systemInformation == null)
                {
                    EmbeddedViewManager.Close(EmbeddedContainer);
                    return;
                }

                if (m_systemInformation.Products != null)
                {
                    if (m_systemInformation.Products.Any())
                    {
                        // Sorting before SaveHistory means the stored copy and the report list
                        // products in name order.
                        m_systemInformation.Products = m_systemInformation.Products.OrderBy(p => p.Name).ToArray();
                    }
                }

                SaveHistory(m_systemInformation);
            }

            ClearTree();
            LoadSystemInformationReport(m_systemInformation);
        }

        /// <summary>
        /// Replaces the cached inventory with the refreshed one and redraws it; a null result shows
        /// an error and keeps the old report.
        /// </summary>
        private void onInventoryRefreshed(InventorySystemInformation inventorySystemInformation)
        {
            if (inventorySystemInformation == null)
            {
                UIManager.ShowErrorMessage(MsgResources.ErrorRefreshingInventory, null, null);
                return;
            }

            // A refresh does not call SaveHistory, so refreshed inventories are not added to the
            // history.
            m_systemInformation = inventorySystemInformation;
            ClearTree();
            LoadSystemInformationReport(m_systemInformation);
        }
        #endregion

        #region NSOutlet

        /// <summary>
        /// Outlets are connected from the nib and are disposed and set to null in
        /// ReleaseDesignerOutlets.
        /// </summary>
        [Outlet]
        NSArrayController acHistory { get; set; }

        [Outlet]
        NSLayoutConstraint butSaveToConnectionRight { get; set; }
        [Outlet]
        NSLayoutConstraint butSaveToConnectionWidth { get; set; }

        [Outlet]
        LoadingOverlay loLoadingOverlay { get; set; }

        [Outlet]
        NSOutlineView ovReport { get; set; }
        
        [Outlet]
        NSSegmentedControl tabControls { get; set; }

        [Outlet]
        NSTreeController tcReport { get; set; }

        [Outlet]
        WebView wvReport { get; set; }

        /// <summary>
        /// Disposes each of the eight outlets that are set and clears it, so the managed wrappers
        /// drop their native objects.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (acHistory != null)
            {
                acHistory.Dispose();
                acHistory = null;
            }

            if (butSaveToConnectionRight != null)
            {
                butSaveToConnectionRight.Dispose();
                butSaveToConnectionRight = null;
            }

            if (butSaveToConnectionWidth != null)
            {
                butSaveToConnectionWidth.Dispose();
                butSaveToConnectionWidth = null;
            }

            if (ovReport != null)
            {
                ovReport.Dispose();
                ovReport = null;
            }

            if (tabControls != null)
            {
                tabControls.Dispose();
                tabControls = null;
            }

            if (tcReport != null)
            {
                tcReport.Dispose();
                tcReport = null;
            }

            if (wvReport != null)
            {
                wvReport.Dispose();
                wvReport = null;
            }

            if (loLoadingOverlay != null)
            {
                loLoadingOverlay.Dispose();
                loLoadingOverlay = null;
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Opens the print panel for the web view's frame view.
        /// </summary>
        [Action("butPrintClick:")]
        private void butPrintClick(NSObject sender)
        {
            DialogHelper.ShowPrintWebViewPanel(wvReport.MainFrame.FrameView, View.Window);
        }

        /// <summary>
        /// Asks for options again before each refresh; cancelling the sheet leaves the current
        /// report in place.
        /// </summary>
        [Action("butRefreshClick:")]
        private void butRefreshClick(NSObject sender)
        {
            if (!GotoOptions())
                return;

            GenerateReport(onInventoryRefreshed);
        }

        /// <summary>
        /// Suggests the computer name plus ".html" as the file name and writes the web view's
        /// current HTML to the chosen file.
        /// </summary>
        [Action("butSaveClick:")]
        private void butSaveClick(NSObject sender)
        {
            if (m_systemInformation == null)
            {
                return;
            }

            string computerNameReportHtml = $"{m_systemInformation.ComputerName}.html";

            DialogHelper.ShowSavePanel(new[] { FilterConsts.HTML_FILTER }, computerNameReportHtml, true, true, fileName =>
            {
                // the user canceled save
                if (fileName == null)
                {
                    return;
                }

                File.WriteAllText(fileName, wvReport.GetDocumentText());

            }, View.Window);
        }

        /// <summary>
        /// Copies facts from the cached inventory into the parent connection's metadata and saves
        /// that connection; it stops when there is no parent or no inventory.
        /// </summary>
        [Action("butSaveToConnectionClick:")]
        private void butSaveToConnectionClick(NSObject sender)
        {
	        var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(Connection.InventoryReport.ParentConnectionID);
	        if (connection == null)
	        {
		        return;
	        }

            if (m_systemInformation == null)
            {
                return;
            }

            // An empty system object is put in place so the Domain, SystemType and Manufacturer
            // reads below do not hit null.
            if (m_systemInformation.System == null)
            {
                m_systemInformation.System = new RemoteComputerSystem();
            }

            connection.MetaInformation.Domain = m_systemInformation.System.Domain;
            connection.MetaInformation.MAC = m_systemInformation.MACAddress;
            // The address is resolved again from the host at the time of saving and is null when
            // resolution fails.
            connection.MetaInformation.IP = PingManager.ResolveHostIP(Connection.InventoryReport.Host, true)?.ToString();
            connection.MetaInformation.OS = m_systemInformation.OSName;
            connection.MetaInformation.Architecture = m_systemInformation.System.SystemType;

            if (m_systemInformation.Products != null)
            {
                if (m_systemInformation.Products.Any())
                {
                    // Each product name is followed by CRLF, so three products give three lines
                    // with a trailing line break.
                    connection.MetaInformation.Softwares = string.Empty;
                    foreach (var p in m_systemInformation.Products)
                    {
                        connection.MetaInformation.Softwares += p.Name + "\r\n";
                    }
                }
            }
            if (m_systemInformation.Processors != null)
            {
                if (m_systemInformation.Processors.Any())
                {
                    // Only the first processor's name and core counts are recorded.
                    connection.MetaInformation.Cpu = m_systemInformation.Processors[0].Name;
                    connection.MetaInformation.CPUCoreCount = Convert.ToInt32(m_systemInformation.Processors[0].NumberOfCores);
                    connection.MetaInformation.LogicalCPUCount = Convert.ToInt32(m_systemInformation.Processors[0].NumberOfLogicalProcessors);
                }
            }
            if (m_systemInformation.TotalPhysicalMemory > 0)
            {
                // The total is divided by 1024 twice before it goes into the GB label; for example
                // 16777216 becomes 16.
                connection.MetaInformation.Memory = string.Format(UIResources.lblXGB, m_systemInformation.TotalPhysicalMemory / 1024.0 / 1024.0).ToString(CultureInfo.InvariantCulture);
            }

            if (m_systemInformation.LogicalDrives != null)
            {
				if (m_systemInformation.LogicalDrives.Any())
                {
                    // Entries after the first begin with ", ", and each entry lists name, type,
                    // file system and free over total size on separate lines.
                    connection.MetaInformation.Drives = string.Empty;
                    foreach (var p in m_systemInformation.LogicalDrives)
                    {
                        if (!string.IsNullOrEmpty(connection.MetaInformation.Drives))
                        {
                            connection.MetaInformation.Drives += ", ";
                        }

                        connection.MetaInformation.Drives += UIResources.lblName + ": " + p.Name;
                        connection.MetaInformation.Drives += "\r\n";
                        connection.MetaInformation.Drives += UIResources.lblType + ": " + p.DriveType;
                        connection.MetaInformation.Drives += "\r\n";
                        connection.MetaInformation.Drives += UIResources.lblFileSystem + ": " + p.FileSystem;
                        connection.MetaInformation.Drives += "\r\n";
                        // Sizes are divided by 1024 three times; a Size of 2147483648 is shown as
                        // 2.
                        connection.MetaInformation.Drives += UIResources.lblFreeSpace + ": " + string.Format(UIResources.lblXGB, p.FreeSpace/1024/1024/1024) + " / " + string.Format(UIResources.lblXGB, p.Size/1024/1024/1024);
                    }
                }
			}

            connection.MetaInformation.Vendor = m_systemInformation.System.Manufacturer;
            connection.MetaInformation.SerialNumber = m_systemInformation.SerialNumber;
            // Stamps the metadata with the local time of this copy.
            connection.MetaInformation.LastLoadFromInventoryDate = DateTime.Now;


            // Writes the updated parent connection back to the data source.
            ConnectionManager.SaveConnection(ConnectionManager.DataSource, connection, null, ConnectionDataSourceDestination.Undefined, true, false);

            UIManager.ShowMessage(string.Format(MsgResources.SuccessfullyFilledOutTheInformationForXEntry, connection.Name));
        }

        /// <summary>
        /// Collapses every node of the report outline.
        /// </summary>
        [Action("mnuCollapseAllClick:")]
        private void mnuCollapseAllClick(NSObject sender)
        {
            ovReport.CollapseAll();
        }

        /// <summary>
        /// Builds a diff view of the two selected history entries, with the first selected as the
        /// old side and the second as the new side.
        /// </summary>
        [Action("mnuCompareClick:")]
        private void mnuCompareClick(NSObject sender)
        {
            // CanCompare allows this action only with exactly two selected, but the count is
            // checked again here.
            if (acHistory.SelectedObjects == null || acHistory.SelectedObjects.Length != 2) // sanity-check, shouldn't happen
            {
                return;
            }

            var itemOld = acHistory.SelectedObjects[0] as AttachmentItemModel;
            InventorySystemInformation inventoryOld =
                (SerializationManager.LoadObjectFromBytes(Kernel.DataSourceService.DataSource.Attachment.GetDocument(itemOld.AttachmentItem), typeof(InventorySystemInformation))
                    as InventorySystemInformation);

            var itemNew = acHistory.SelectedObjects[1] as AttachmentItemModel;
            InventorySystemInformation inventoryNew =
                (SerializationManager.LoadObjectFromBytes(Kernel.DataSourceService.DataSource.Attachment.GetDocument(itemNew.AttachmentItem), typeof(InventorySystemInformation))
                    as InventorySystemInformation);

            if (itemOld == null || itemNew == null) // sanity-check, shouldn't happen
            {
                return;
            }

            // Each side is labelled with its attachment's creation date in the current culture and
            // holds the serialized inventory text.
            var frm = new CompareViewController(
                DiffPlexHelper.GenerateDiffHtml(
                    itemOld.AttachmentItem.CreationDate.ToString(CultureInfo.CurrentCulture),
                    SerializationManager.SaveObjectToString(inventoryOld),
                    itemNew.AttachmentItem.CreationDate.ToString(CultureInfo.CurrentCulture),
                    SerializationManager.SaveObjectToString(inventoryNew),
                    ManifestManager.GetText("infrastructure")
                ),
                UIResources.FrmCompare_Inventory_WizardTitle);

            DialogHelper.RunSheetForController(frm);
        }

        /// <summary>
        /// Expands every node of the report outline.
        /// </summary>
        [Action("mnuExpandAllClick:")]
        private void mnuExpandAllClick(NSObject sender)
        {
            ovReport.ExpandAll();
        }

        /// <summary>
        /// Replaces the shown inventory with one read through InventoryManager, but only once an
        /// inventory has already been loaded; a null result keeps the current one.
        /// </summary>
        [Action("mnuLoadInventoryClick:")]
        private void mnuLoadInventoryClick(NSObject sender)
        {
            if (m_systemInformation == null)
            {
                return;
            }

            var inventory = InventoryManager.LoadInventorySystemInformation();
            if (inventory == null)
            {
                return;
            }

            m_systemInformation = inventory;
            ClearTree();
            LoadSystemInformationReport(m_systemInformation);
        }

        /// <summary>
        /// Serializes the cached inventory to a file, suggesting the computer name, or the
        /// connection name when that is blank, plus ".xml".
        /// </summary>
        [Action("mnuSaveInventoryClick:")]
        private void mnuSaveInventoryClick(NSObject sender)
        {
            if (m_systemInformation == null)
            {
                return;
            }

            string xml = $"{(string.IsNullOrWhiteSpace(m_systemInformation.ComputerName) ? Connection.Name : m_systemInformation.ComputerName)}.xml";

            DialogHelper.ShowSavePanel(FilterConsts.INVENTORY_FILTER, xml, false, true, fileName =>
            {
                // the user canceled save
                if (fileName == null)
                {
                    return;
                }

                // A blank path is also rejected, so only a real file name reaches the serializer.
                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return;
                }

                SerializationManager.SaveObjectToFile(fileName, m_systemInformation);

            }, View.Window);
        }


        #endregion
    }
}
