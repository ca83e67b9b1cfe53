/*
 * Shows the printers of one remote host as a table inside an embedded connection tab on macOS.
 * Construction prepares the connection, stores its credentials and starts a BackgroundWorker that
 * asks the remote host for its printer list and stores the result in the shared printers field. On
 * completion, the cached list is filtered by the search text and case flag, wrapped in model
 * objects and pushed through key-value-observed exported properties that the array controller,
 * labels and action-bar buttons are bound to. Typing in the search box and toggling case
 * sensitivity re-filter the cached list without contacting the host, with a 250 ms timer
 * collapsing bursts of keystrokes into one reload.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Security;
    using System.Timers;

    using AppKit;

    using CoreGraphics;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.Utils;

    using Foundation;

    /// <summary>
    /// View controller registered with the Objective-C runtime under this name so the nib can
    /// instantiate it; its exported properties are the binding targets for the view.
    /// </summary>
    [Register("EmbeddedRemotePrintersViewController")]
    public class EmbeddedRemotePrintersViewController : BaseEmbeddedViewController
    {
        // ReSharper disable MemberCanBeMadeStatic.Local
        [Export("autoRefresh")]
        private bool AutoRefresh
        {
            get => this.canAutoRefresh;
            set
            {
                // The WillChangeValue/DidChangeValue pair around each assignment raises the
                // key-value observing notifications Cocoa bindings rely on; without them a bound
                // control keeps showing the old value. Every exported property below follows this
                // pattern.
                this.WillChangeValue("autoRefresh");
                this.canAutoRefresh = value;
                this.DidChangeValue("autoRefresh");
            }
        }

        [Export("canCloseConnection")]
        private bool CanCloseConnection
        {
            get => this.canCloseConnection;
            set
            {
                this.WillChangeValue("canCloseConnection");
                this.canCloseConnection = value;
                this.DidChangeValue("canCloseConnection");
            }
        }

        [Export("caseSensitive")]
        private bool CaseSensitive
        {
            get => this.canCaseSensitive;
            set
            {
                this.WillChangeValue("caseSensitive");
                this.canCaseSensitive = value;

                // Switch case sensitivity and redisplay
                if (!this.bwFetchPrinters.IsBusy)
                {
                    this.LoadDataInControls(this.GetPrinters());
                }

                this.DidChangeValue("caseSensitive");
            }
        }

        [Export("lastUpdatedTime")]
        private string LastUpdatedTime
        {
            get => this.lastUpdatedTime;
            set
            {
                this.WillChangeValue("lastUpdatedTime");
                this.lastUpdatedTime = value;
                this.DidChangeValue("lastUpdatedTime");
            }
        }

        [Export("loadingPrinters")]
        private bool LoadingPrinters
        {
            get => this.loadingPrinters;
            set
            {
                this.WillChangeValue("loadingPrinters");
                this.loadingPrinters = value;
                this.DidChangeValue("loadingPrinters");
            }
        }

        [Export("printerModels")]
        private Client.Scaffolds.RemotePrinterModel[] PrinterModels
        {
            get => this.models;
            set
            {
                this.WillChangeValue("printerModels");
                this.models = value;
                this.DidChangeValue("printerModels");
            }
        }

        [Export("printersCount")]
        private string PrintersCount
        {
            get => this.printersCount;
            set
            {
                this.WillChangeValue("printersCount");
                this.printersCount = value;
                this.DidChangeValue("printersCount");
            }
        }

        [Export("searchValue")]
        private string SearchValue
        {
            get => this.searchValue;
            set
            {
                this.WillChangeValue("searchValue");
                this.searchValue = value;

                // These two lines will trigger a delayed setter after a short delay. We don't want to call this setter on each keypress.
                this.delayedSetSearchValueTimer.Stop();
                this.delayedSetSearchValueTimer.Start();
                this.DidChangeValue("searchValue");
            }
        }

        [Export("selectedPrinterIndexes")]
        private NSIndexSet SelectedPrinterIndexes
        {
            get => this.selectedIndexes;
            set
            {
                this.WillChangeValue("selectedPrinterIndexes");
                this.selectedIndexes = value;
                // Changing the selection recomputes the button states, although those states
                // depend on the connection rather than on which rows are selected.
                this.SetControlStates();
                this.DidChangeValue("selectedPrinterIndexes");
            }
        }

        [Export("supportOpen")]
        private bool SupportOpen
        {
            get => this.supportOpen;
            set
            {
                this.WillChangeValue("supportOpen");
                this.supportOpen = value;
                this.DidChangeValue("supportOpen");
            }
        }

        [Export("visiblesCount")]
        private string VisiblesCount
        {
            get => this.visiblesCount;
            set
            {
                this.WillChangeValue("visiblesCount");
                this.visiblesCount = value;
                this.DidChangeValue("visiblesCount");
            }
        }

        #region Private Partial

        /// <summary>
        /// Single worker used for every fetch; it supports cancellation so Disconnecting can ask it
        /// to stop.
        /// </summary>
        private BackgroundWorker bwFetchPrinters = new BackgroundWorker();
        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so both handlers stop the
        /// timer (making it fire once per start) and marshal UI work through
        /// Kernel.UIService.Invoke.
        /// </summary>
        private Timer delayedSetControlsTimer = new Timer(250);
        private Timer delayedSetSearchValueTimer = new Timer(250);

        #region Variables

        /// <summary>
        /// Used for the tab title and as the fallback host when no host is given.
        /// </summary>
        private string connectionName;

        #endregion

        // NSArrayController
        [Outlet]
        private NSArrayController acPrinters { get; set; }

        // Outlets
        [Outlet]
        private Client.Controls.ActionBar abActions { get; set; }

        private bool canAutoRefresh = true;

        private bool canCloseConnection = false;

        /// <summary>
        /// False by default, so filtering ignores case until the menu item toggles it.
        /// </summary>
        private bool canCaseSensitive = false;

        #region Export attributes

        private string lastUpdatedTime = null;

        private bool loadingPrinters = false;

        // Printers array 
        private Client.Scaffolds.RemotePrinterModel[] models = new Client.Scaffolds.RemotePrinterModel[0];

        // All printers in Session
        private Business.RemotePrinter[] printers = null;

        private string printersCount = null;
        private string searchValue = null;
        private NSIndexSet selectedIndexes = null;

        // Connection parameters
        private string sessionHost = null;

        private bool supportOpen = false;
        private string visiblesCount = null;

        [Outlet]
        private NSTableView tvPrinters { get; set; }

        [Outlet]
        private NSMenu tvPrintersMenu { get; set; }

        [Action("mnuCaseSensitiveClick:")]
        private void CaseSensitiveClick(NSObject sender)
        {
            // Toggles through the property rather than the field so observers are notified and the
            // list is re-filtered.
            this.CaseSensitive = !this.CaseSensitive;
        }

        /// <summary>
        /// Disposes each designer outlet that is set and clears the reference, so a repeated call
        /// finds nothing left to dispose.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.acPrinters != null)
            {
                this.acPrinters.Dispose();
                this.acPrinters = null;
            }

            if (this.tvPrinters != null)
            {
                this.tvPrinters.Dispose();
                this.tvPrinters = null;
            }

            if (this.tvPrintersMenu != null)
            {
                this.tvPrintersMenu.Dispose();
                this.tvPrintersMenu = null;
            }

            if (this.abActions != null)
            {
                this.abActions.Dispose();
                this.abActions = null;
            }
        }

        #endregion

        /// <summary>
        /// When true, fetch failures are only logged and no error dialog is shown.
        /// </summary>
        public bool IsSilent { get; set; } = false;

        public new EmbeddedRemotePrintersView View => (EmbeddedRemotePrintersView)base.View;

        //
        // Session credentials
        protected string Domain { get; set; }

        /// <summary>
        /// Kept as a SecureString; it is turned back into a plain string only when a
        /// ConnectionContext is built.
        /// </summary>
        protected SecureString Password { get; set; }

        protected string UserName { get; set; }

        /// <summary>
        /// Native-handle constructor, the form Xamarin.Mac uses to wrap an existing Objective-C
        /// instance; it sets up nothing beyond the base class.
        /// </summary>
        public EmbeddedRemotePrintersViewController(IntPtr handle) : base(handle)
        {
        }

        public EmbeddedRemotePrintersViewController(Connection connection)
            : base("EmbeddedRemotePrintersViewController")
        {
            this.Connection = connection;

            // The worker's handlers are attached before RefreshData, which starts the worker at
            // the end of this constructor.
            this.bwFetchPrinters.WorkerSupportsCancellation = true;
            this.bwFetchPrinters.DoWork += this.BwFetchPrintersDoWork;
            this.bwFetchPrinters.RunWorkerCompleted += this.BwFetchPrintersRunWorkerCompleted;

            // Initialize replaces Connection with the prepared result of connection.Copy() and
            // loads the host credentials from it.
            this.Initialize(connection, connection.NameExpanded, connection.Host, false);
            this.RefreshData();
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            // Each action button's enabled state is bound to an exported key, so it follows
            // SupportOpen and CanCloseConnection whenever SetControlStates assigns them.
            this.abActions.AddActionButton(
                            this.OpenSessionButtonAction,
                            Resources.ConnectTemplate,
                            UIResources.mnuOpenConnection)
                        .Bind(new NSString("enabled"), this, "supportOpen", ObjectHelper.NSDictionaryEmpty);

            this.abActions.AddActionButton(
                            this.CloseSessionButtonAction,
                            Resources.DisconnectTemplate,
                            UIResources.mnuClose)
                        .Bind(new NSString("enabled"), this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);

            // The negate-boolean transformer disables Refresh while loadingPrinters is true, so
            // the user cannot start a second fetch while one is running.
            this.abActions.AddActionButton(
                            this.RefreshButtonAction,
                            NSImage.ImageNamed(NSImageName.RefreshTemplate),
                            UIResources.butRefresh)
                        .Bind(
                            new NSString("enabled"),
                            this,
                            "loadingPrinters",
                            NSDictionary.FromObjectAndKey(
                                Client.AppkitConstants.NSNegateBooleanTransformerName,
                                Client.AppkitConstants.NSValueTransformerNameBindingOption));

            Client.TableViewExportHelper.AddTableViewExportMenus(this.tvPrintersMenu, this.tvPrinters);

            // The debounce timers get their handlers here, together with the rest of the
            // nib-dependent setup.
            this.delayedSetControlsTimer.Elapsed += this.DelayedSetControlsTimerElapsed;
            this.delayedSetSearchValueTimer.Elapsed += this.DelayedSetSearchValueTimerElapsed;

            // The context menu's delegate recomputes control states when the menu opens and,
            // debounced, after it closes.
            this.tvPrintersMenu.Delegate = new MenuDelegate(this);
        }

        public override void Disconnecting()
        {
            base.Disconnecting();

            // Stop backgroundwoker
            if (this.bwFetchPrinters.IsBusy)
            {
                // Only a request: DoWork checks CancellationPending after the remote call returns,
                // so the call itself runs to the end, and the completion handler then sees
                // Cancelled and leaves the UI untouched.
                this.bwFetchPrinters.CancelAsync();
            }
        }

        /// <summary>
        /// Initialize controls with Session information.
        /// </summary>
        /// <param name="listPrinters">Printers informations to put in controls</param>
        public void InitialLoadDataInControls(Business.RemotePrinter[] listPrinters)
        {
            if (listPrinters == null)
            {
                // A null list is ignored without clearing the table.
                return;
            }

            // Clear ArrayController
            this.ClearControlsData();

            // Check if Printers are found
            if (this.printers.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrievePrintersCheckYourCredentials);
                this.SetControlStates();
                return;
            }

            // Set printers to display in PrintersArray
            this.acPrinters.SortDescriptors = new[] { new NSSortDescriptor("Name", true) };

            // Feed printers to array controller array
            var mArray = new List<Client.Scaffolds.RemotePrinterModel>();
            // Each RemotePrinter is wrapped in a RemotePrinterModel, the type the array controller
            // displays.
            listPrinters.ForEach(p => mArray.Add(new Client.Scaffolds.RemotePrinterModel(p)));

            this.PrinterModels = mArray.ToArray();
        }

        /// <summary>
        /// Initialize the session with some values from parameters.
        /// </summary>
        /// <param name="connection">Connection</param>
        /// <param name="connectionName">Name</param>
        /// <param name="host">Host</param>
        /// <param name="enableServerTextBox">Enable to let changing for the host to be used with text box</param>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            if (connection != null)
            {
                // Credentials come from the prepared connection; when connection is null they keep
                // whatever values they had before.
                this.Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

                this.UserName = this.Connection.HostUserName;
                this.Domain = this.Connection.HostDomain;
                this.Password = this.Connection.HostPassword.ToSecureString();
            }
            else
            {
                this.Connection = null;
            }

            this.sessionHost = host;
            this.connectionName = connectionName;

            // Host and name fall back on each other: host "" with name "Office" gives sessionHost
            // "Office". When both are empty, neither changes.
            if (string.IsNullOrEmpty(this.sessionHost))
            {
                this.sessionHost = this.connectionName;
            }

            if (string.IsNullOrEmpty(this.connectionName))
            {
                this.connectionName = this.sessionHost;
            }

            // The title is the localized prefix followed directly by the connection name.
            this.Text = $"{UIResources.FreEmbeddedRemotePrintersTitle}{this.connectionName}";

            // Clear printers
            this.ClearControlsData();
            // Connection is dereferenced by SetControlStates, so it is expected to be non-null
            // here.
            this.SetControlStates();
        }

        /// <summary>
        /// Load Printers information into UI tab controls
        /// </summary>
        /// <param name="listPrinters">Printers informations to put in controls</param>
        public void LoadDataInControls(Business.RemotePrinter[] listPrinters)
        {
            // Clear printers
            this.ClearControlsData();

            // Feed printers to array controller array
            var mArray = new List<Client.Scaffolds.RemotePrinterModel>();
            // listPrinters must not be null; the callers pass GetPrinters(), which always returns
            // an array. Unlike InitialLoadDataInControls, this neither resets the sort nor shows
            // the no-printers message.
            listPrinters.ForEach(p => mArray.Add(new Client.Scaffolds.RemotePrinterModel(p)));

            this.PrinterModels = mArray.ToArray();

            // Update Labels
            this.UpdateLabels();
            this.SetControlStates();
        }

        /// <summary>
        /// Refresh User Interface informations and UI controls.
        /// Run Worker created to fetch database and closing session
        /// </summary>
        /// <param name="async"></param>
        public void RefreshData(bool async = true)
        {
            // Prepare connection with connection parameters (ConnectionOtherParameters)
            this.Connection = SessionToolManager.PrepareConnection(this.Connection, true);

            // If session has a username, it means the server was specified
            // otherwise it's the printer servers
            // Set username, domain and password
            if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
            {
                this.UserName = this.Connection.Tools.PreparedUserName;
                this.Domain = this.Connection.Tools.PreparedDomain;
                this.Password = this.Connection.Tools.PreparedPassword.ToSecureString();
            }

            // Get printers and update UI
            this.GetPrintersAsync();
            // The timestamp records when the fetch was started, because the worker is still
            // running at this point.
            this.UpdateLastUpdatedTime();
            this.SetControlStates();
        }

        /// <summary>
        /// Debounced form of SetControlStates: repeated calls within 250 ms lead to one update on
        /// the UI thread.
        /// </summary>
        public void DelayedSetControlStates()
        {
            this.delayedSetControlsTimer.Stop();
            this.delayedSetControlsTimer.Start();
        }

        public override void SetControlStates()
        {
            this.SetControlStates(false);
        }

        public void SetControlStates(bool ignoreClickedRow = false)
        {
            // Open support depends only on the connection's type and subtype, and closing on the
            // connection manager; the selection plays no part.
            this.SupportOpen = Kernel.ConnectionTypeService.SupportOpen(this.Connection.ConnectionType, this.Connection.ConnectionSubType);
            this.CanCloseConnection = ConnectionManager.CanCloseConnection(this.Connection);
        }

        // Fill files explorer labels
        private void UpdateLabels()
        {
            if (this.printers == null)
            {
                this.PrintersCount = 0 + " " + UIResources.lblPrinters;
                this.VisiblesCount = 0 + " " + UIResources.lblVisible;
            }
            else
            {
                // Plural label only for more than one printer. Example: 3 printers with a filter
                // leaving 1 give "3 " + lblPrinters and "1 " + lblVisible, since models holds the
                // filtered rows.
                this.PrintersCount = this.printers.Length + " " + (this.printers.Length > 1 ? UIResources.lblPrinters : UIResources.lblPrinter);
                this.VisiblesCount = this.models.Length + " " + UIResources.lblVisible;
            }
        }

        // Update last updated time stamp
        private void UpdateLastUpdatedTime()
        {
            // Local time formatted with the format FormatManager supplies.
            this.LastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }

        [Export("validateMenuItem:")]
        private bool ValidateMenuItem(NSMenuItem item)
        {
            // The case-sensitivity item is recognized by its localized title and shows a checkmark
            // that follows the flag.
            if (item.Title == UIResources.mnuCaseSensitive)
            {
                item.State = this.CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            // Every item of this menu, export entries included, is disabled while a fetch is in
            // progress.
            return !this.loadingPrinters;
        }

        private void CloseSessionButtonAction(object sender, EventArgs e)
        {
            // Checks again at click time, because the binding may not have been refreshed since
            // the connection's state changed.
            if (ConnectionManager.CanCloseConnection(this.Connection))
            {
                ConnectionManager.CloseConnection(this.Connection);
            }
        }

        private void OpenSessionButtonAction(object sender, EventArgs e)
        {
            // An already open session is brought to the front; otherwise the connection is opened
            // in normal mode.
            if (ConnectionManager.CanFocusConnection(this.Connection))
            {
                ConnectionManager.FocusConnection(this.Connection);
            }
            else
            {
                var cr = ConnectionManager.OpenConnection(this.Connection, OpenConnectionMode.Normal);
            }
        }

        // Refresh the Printers List
        private void RefreshButtonAction(object sender, EventArgs e)
        {
            this.RefreshData();
        }

        // These timers serve the aim of avoiding too many UI changes
        // and reducing spamming for textbox search content
        private void DelayedSetControlsTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Stop makes the auto-resetting timer fire only once per start.
            this.delayedSetControlsTimer.Stop();
            Kernel.UIService.Invoke(() => { this.SetControlStates(); });
        }

        private void DelayedSetSearchValueTimerElapsed(object sender, ElapsedEventArgs e)
        {
            this.delayedSetSearchValueTimer.Stop();

            // Check if currently busy
            if (!this.bwFetchPrinters.IsBusy)
            {
                Kernel.UIService.Invoke(() => { this.LoadDataInControls(this.GetPrinters()); });
            }
        }

        // Printers fetched, let's show them in components
        private void BwFetchPrintersRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // On cancellation the handler returns at once, leaving LoadingPrinters and the table
            // as they were.
            if (e.Cancelled) return;
            this.LoadingPrinters = false;

            // printers is still null when no fetch has succeeded, so there is nothing to load.
            if (this.printers == null)
            {
                return;
            }

            // Passing the filtered list applies any search typed during the fetch.
            this.InitialLoadDataInControls(this.GetPrinters());
            this.UpdateLabels();
            this.SetControlStates();
        }

        private void BwFetchPrintersDoWork(object sender, DoWorkEventArgs e)
        {
            // Try to retrieve printers, if a connection error occur, user might enter credentials and try
            // to retry manually
            try
            {
                // Runs on the worker thread with the credentials current when the context is
                // built; the result is written straight to the shared field.
                this.printers = RemoteCommandManager.Execute<Business.RemotePrinter[], object>(this.Connection, RemoteCommands.RemotePrinterGetList, this.GetConnectionContext(), null);
            }
            catch (Exception ex)
            {
                // The error is always logged; the dialog adds the host name and the exception
                // message.
                var silentError = LogManager.LogSilentError(ex);

                if (!this.IsSilent)
                {
                    Kernel.UIService.ShowErrorMessage(
                        string.Format(MsgResources.UnableToConnectToHostX, this.sessionHost) + "\r\n" + ex.Message);
                }
            }

            // Checked after the call so that a Disconnecting request made during the call marks
            // the result as cancelled.
            if (this.bwFetchPrinters.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        // Clear printers from ArrayController
        private void ClearControlsData()
        {
            // An empty array rather than null keeps the binding's content valid.
            this.PrinterModels = new Client.Scaffolds.RemotePrinterModel[0];
        }

        // Returns a connection context with username and password
        private ConnectionContext GetConnectionContext()
        {
            // Built fresh for each fetch so it carries the latest credentials and host.
            return new ConnectionContext
            {
                HostUsername = this.UserName,
                HostDomain = this.Domain,
                HostPassword = this.Password.FromSecureString(),
                Host = this.sessionHost
            };
        }

        // Get printers 
        private void GetPrintersAsync()
        {
            // Set before starting so Refresh and the menu are disabled at once; the completion
            // handler sets it back to false. RunWorkerAsync throws if the worker is already busy.
            this.LoadingPrinters = true;
            this.bwFetchPrinters.RunWorkerAsync();
        }

        // Returns an array of printers depending on filter and case sensitivity 
        private Business.RemotePrinter[] GetPrinters()
        {
            // Printers array is null
            if (this.printers == null)
            {
                return new Business.RemotePrinter[0];
            }

            // Printers array has no filter, return whole printers array
            if (string.IsNullOrWhiteSpace(this.searchValue))
            {
                return this.printers;
            }

            var tmpPrinter = new List<Business.RemotePrinter>();

            foreach (var p in this.printers)
            {
                var printerName = p.Name;
                var pName = this.searchValue;

                // Without case sensitivity both sides are lowercased, so search "hp" matches "HP
                // LaserJet"; with it, "hp" does not match. Matching is by substring anywhere in
                // the name.
                if (!this.CaseSensitive)
                {
                    printerName = printerName.ToLower();
                    pName = pName.ToLower();
                }

                if (printerName.Contains(pName))
                {
                    tmpPrinter.Add(p);
                }
            }

            return tmpPrinter.ToArray();
        }
        #endregion
        /// <summary>
        /// Menu delegate that refreshes control states around the context menu's lifetime.
        /// </summary>
        private class MenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedRemotePrintersViewController controller;

            public MenuDelegate(EmbeddedRemotePrintersViewController controller)
            {
                this.controller = controller;
            }

            public override void MenuDidClose(NSMenu menu)
            {
                // Debounced, so states are recomputed 250 ms after the menu closes rather than
                // during its closing.
                this.controller.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                // Immediate recomputation so the menu reflects the current connection state as it
                // appears.
                this.controller.SetControlStates();
            }
        }
    }
}
