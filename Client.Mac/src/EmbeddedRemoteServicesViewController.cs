/*
 * Lists the services reported by a remote host for one connection, filters them by display name,
 * and starts, stops or restarts the selected ones. A BackgroundWorker fetches the raw array into
 * _services; on completion PrepareResults filters it, each item is wrapped in a
 * RemoteServiceModel, and the result is published through the key-value-observed serviceModels
 * property, whose items the acServices array controller arranges for the table. SetControlStates
 * recomputes the other observed flags from the current selection and connection, and AwakeFromNib
 * binds the action bar buttons to those flags. Search typing and context-menu closes are debounced
 * with 250 ms timers whose callbacks hop back to the UI thread. Every remote command is sent with
 * credentials taken from the prepared connection and rebuilt into a fresh context.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using AppKit;
using Daldevel.Utils;
using Foundation;
using System.Security;
using Client;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using ObjCRuntime;
using Client.Controls;
using Core;
using Daldevel.Utils.Mac;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name lets AppKit create this class from the nib through the handle
    /// constructor below.
    /// </summary>
    [Register("EmbeddedRemoteServicesViewController")]
    public class EmbeddedRemoteServicesViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// Runs the service-list fetch off the UI thread; CancelAsync only sets a flag that DoWork
        /// checks after the remote call returns.
        /// </summary>
        private readonly BackgroundWorker LoadingWorker = new BackgroundWorker();
        /// <summary>
        /// Debounce timer for recomputing button states after the context menu closes. Its Elapsed
        /// handler stops it, so each Start gives one tick 250 ms later.
        /// </summary>
        private readonly Timer RefreshTimer = new Timer(250);
        /// <summary>
        /// Debounce timer for the search box: every keystroke restarts it, so filtering runs once,
        /// 250 ms after the last change.
        /// </summary>
        private readonly Timer SearchTimer = new Timer(250);
        private bool _autoRefresh = true;
        /// <summary>
        /// Filtered, wrapped view of _services that is actually shown; its length is the "visible"
        /// count.
        /// </summary>
        private RemoteServiceModel[] _serviceModelsField;
        private bool _canCloseConnection = false;
        private bool _canStartService = false;
        private bool _canStopService = false;
        private bool _caseSensitive = false;
        private bool _hasSelection;
        private string _lastUpdatedTime;
        private bool _loadingServices = false;
        private string _searchValue;
        private NSIndexSet _selectedServiceIndexesField;
        private string _servicesCount;
        private bool _supportOpen = false;
        private string _visiblesCount;
        /// <summary>
        /// Unfiltered result of the last successful fetch. It stays null until a fetch succeeds and
        /// keeps its old value when a later fetch throws.
        /// </summary>
        private RemoteService[] _services;
        /// <summary>
        /// Host to query. Initialize sets it to the connection name when no host is given.
        /// </summary>
        private string _host;
        private string _connectionName;

        /// <summary>
        /// Used when the object is created from a nib. Unlike the other constructor, it neither
        /// hooks the worker events nor starts a load.
        /// </summary>
        public EmbeddedRemoteServicesViewController(nint handle) : base(handle)
        {
        }

        public EmbeddedRemoteServicesViewController(Connection connection) : base("FrmEmbeddedRemoteServices")
        {
            Connection = connection;

            // Cancellation must be enabled before Disconnecting calls CancelAsync, or that call
            // throws.
            LoadingWorker.WorkerSupportsCancellation = true;
            LoadingWorker.DoWork += LoadingWorkerOnDoWork;
            LoadingWorker.RunWorkerCompleted += LoadingWorkerOnRunWorkerCompleted;
            
            // The connection name and host come from the connection itself, and the server field
            // is not editable here.
            Initialize(connection, connection.NameExpanded, connection.Host, false);
            // Starts the first fetch immediately, so the list begins loading as soon as the
            // controller is built.
            RefreshData();
        }

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acServices { get; set; }

        /// <summary>
        /// When true, a failed fetch is only logged and no error dialog is shown.
        /// </summary>
        public bool IsSilent { get; set; } = false;

        [Outlet]
        private NSTableView tvServices { get; set; }

        [Outlet]
        private NSMenu tvServicesMenu { get; set; }

        public EmbeddedRemoteServicesView View => (EmbeddedRemoteServicesView)base.View;

        protected string Domain { get; set; }

        /// <summary>
        /// Kept as a SecureString between calls and turned back into a plain string only inside
        /// PrepareContext for each command.
        /// </summary>
        protected SecureString Password { get; set; }

        protected string UserName { get; set; }

        [Action("butCaseSensitiveClick:")]
        private void ButCaseSensitiveClick(NSObject sender)
        {
            CaseSensitive = !CaseSensitive;
        }

        [Action("butRestartServiceClick:")]
        private void ButRestartServiceClick(NSObject sender)
        {
            RestartServiceClick(sender, EventArgs.Empty);
        }

        [Action("butStartServiceClick:")]
        private void ButStartServiceClick(NSObject sender)
        {
            StartService();
        }

        [Action("butStopServiceClick:")]
        private void ButStopServiceClick(NSObject sender)
        {
            StopService();
        }

        /// <summary>
        /// Releases the four outlet objects and clears the references; the null-conditional calls
        /// let it run when an outlet was never connected or was already cleared.
        /// </summary>
        private new void DisposeControls()
        {
            acServices?.Dispose();
            acServices = null;

            tvServices?.Dispose();
            tvServices = null;

            tvServicesMenu?.Dispose();
            tvServicesMenu = null;

            abActions?.Dispose();
            abActions = null;
        }

        /// <summary>
        /// Each exported property pairs WillChangeValue/DidChangeValue around the write so Cocoa
        /// bindings (button enablement, labels, the table) see the change; writing the backing
        /// field directly would skip those notifications.
        /// </summary>
        [Export("autoRefresh")]
        private bool AutoRefresh
        {
            get { return _autoRefresh; }
            set
            {
                WillChangeValue("autoRefresh");
                _autoRefresh = value;
                DidChangeValue("autoRefresh");
            }
        }

        [Export("canCloseConnection")]
        private bool CanCloseConnection
        {
            get { return _canCloseConnection; }
            set
            {
                WillChangeValue("canCloseConnection");
                _canCloseConnection = value;
                DidChangeValue("canCloseConnection");
            }
        }

        [Export("canStartService")]
        private bool CanStartService
        {
            get { return _canStartService; }
            set
            {
                WillChangeValue("canStartService");
                _canStartService = value;
                DidChangeValue("canStartService");
            }
        }

        [Export("canStopService")]
        private bool CanStopService
        {
            get { return _canStopService; }
            set
            {
                WillChangeValue("canStopService");
                _canStopService = value;
                DidChangeValue("canStopService");
            }
        }

        [Export("caseSensitive")]
        private bool CaseSensitive
        {
            get { return _caseSensitive; }
            set
            {
                WillChangeValue("caseSensitive");
                _caseSensitive = value;

                // Re-filters the current list at once. While a fetch is running it is skipped,
                // because the completion handler filters with the new setting anyway.
                if (!LoadingWorker.IsBusy)
                {
                    LoadDataInControls(PrepareResults());
                }

                DidChangeValue("caseSensitive");
            }
        }

        [Export("hasSelection")]
        private bool HasSelection
        {
            get { return _hasSelection; }
            set
            {
                WillChangeValue("hasSelection");
                _hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

        [Export("lastUpdatedTime")]
        private string LastUpdatedTime
        {
            get { return _lastUpdatedTime; }
            set
            {
                WillChangeValue("lastUpdatedTime");
                _lastUpdatedTime = value;
                DidChangeValue("lastUpdatedTime");
            }
        }

        [Export("loadingServices")]
        private bool LoadingServices
        {
            get { return _loadingServices; }
            set
            {
                WillChangeValue("loadingServices");
                _loadingServices = value;
                DidChangeValue("loadingServices");
            }
        }

        [Export("searchValue")]
        private string SearchValue
        {
            get { return _searchValue; }
            set
            {
                WillChangeValue("searchValue");
                _searchValue = value;
                // Stop then Start restarts the 250 ms countdown, so typing "abc" quickly filters
                // only once, after the "c".
                SearchTimer.Stop();
                SearchTimer.Start();
                DidChangeValue("searchValue");
            }
        }

        [Export("selectedServiceIndexes")]
        private NSIndexSet SelectedServiceIndexes
        {
            get { return _selectedServiceIndexesField; }
            set
            {
                WillChangeValue("selectedServiceIndexes");
                _selectedServiceIndexesField = value;
                // The table selection is bound here, so each selection change recomputes which
                // buttons are enabled.
                SetControlStates(false);
                DidChangeValue("selectedServiceIndexes");
            }
        }

        /// <summary>
        /// Rebuilt on every read, so each access reflects the selection and clicked row at that
        /// moment.
        /// </summary>
        private IEnumerable<RemoteService> SelectedServices => GetSelectedServices();

        [Export("serviceModels")]
        private RemoteServiceModel[] ServiceModels
        {
            get { return _serviceModelsField; }
            set
            {
                WillChangeValue("serviceModels");
                _serviceModelsField = value;
                DidChangeValue("serviceModels");
            }
        }

        [Export("servicesCount")]
        private string ServicesCount
        {
            get { return _servicesCount; }
            set
            {
                WillChangeValue("servicesCount");
                _servicesCount = value;
                DidChangeValue("servicesCount");
            }
        }

        [Export("supportOpen")]
        private bool SupportOpen
        {
            get { return _supportOpen; }
            set
            {
                WillChangeValue("supportOpen");
                _supportOpen = value;
                DidChangeValue("supportOpen");
            }
        }

        [Export("visiblesCount")]
        private string VisiblesCount
        {
            get { return _visiblesCount; }
            set
            {
                WillChangeValue("visiblesCount");
                _visiblesCount = value;
                DidChangeValue("visiblesCount");
            }
        }

        /// <summary>
        /// Builds the action bar once the nib has connected the outlets, which is why the timer
        /// handlers and menu delegate are attached here and not in the constructor.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            var startButton = abActions.AddActionButton(StartServiceClick, Resources.PlayTemplate, Properties.UIResources.butStartService);
            // AppKit ANDs the enabled, enabled2 and enabled3 bindings. Start is therefore usable
            // only when not loading (negated loadingServices), some selected service is stopped,
            // and there is a selection.
            startButton.Bind("enabled", this, "loadingServices", NSDictionary.FromObjectAndKey(
                AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            startButton.Bind("enabled2", this, "canStartService", ObjectHelper.NSDictionaryEmpty);
            startButton.Bind("enabled3", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

            var stopButton = abActions.AddActionButton(StopServiceClick, Resources.StopServiceTemplate, Properties.UIResources.butStopService);
            stopButton.Bind("enabled", this, "loadingServices", NSDictionary.FromObjectAndKey(
                AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            stopButton.Bind("enabled2", this, "canStopService", ObjectHelper.NSDictionaryEmpty);
            stopButton.Bind("enabled3", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

            var restartButton = abActions.AddActionButton(RestartServiceClick, Resources.ResetTemplate, Properties.UIResources.butRestartService);
            restartButton.Bind("enabled", this, "loadingServices", NSDictionary.FromObjectAndKey(
                AppkitConstants.NSNegateBooleanTransformerName, AppkitConstants.NSValueTransformerNameBindingOption));
            // Restart only needs a selection and no load in progress; it does not check the
            // services' states.
            restartButton.Bind("enabled2", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);

            abActions.AddActionButton(OpenConnectionClick, Resources.ConnectTemplate, Properties.UIResources.mnuOpenConnection)
                .Bind("enabled", this, "supportOpen", ObjectHelper.NSDictionaryEmpty);
            abActions.AddActionButton(CloseConnectionClick, Resources.DisconnectTemplate, Properties.UIResources.mnuClose)
                .Bind("enabled", this, "canCloseConnection", ObjectHelper.NSDictionaryEmpty);
            // Refresh is disabled while loading, since starting the worker again while it is busy
            // would fail.
            abActions.AddActionButton(RefreshDataClick, NSImage.ImageNamed(NSImageName.RefreshTemplate),
                Properties.UIResources.butRefresh).Bind("enabled", this, "loadingServices",
                NSDictionary.FromObjectAndKey(AppkitConstants.NSNegateBooleanTransformerName,
                    AppkitConstants.NSValueTransformerNameBindingOption));

            tvServicesMenu.AddTableViewExportMenus(tvServices);
            
            // System.Timers callbacks run on a thread-pool thread; both handlers marshal their UI
            // work back through Kernel.UIService.Invoke.
            RefreshTimer.Elapsed += RefreshTimerOnElapsed;
            SearchTimer.Elapsed += SearchTimerOnElapsed;

            tvServicesMenu.Delegate = new TvServicesMenuDelegate(this);
        }

        /// <summary>
        /// Cancelling makes DoWork set e.Cancel, so the completion handler skips loading the late
        /// result into controls.
        /// </summary>
        public override void Disconnecting()
        {
            base.Disconnecting();

            if (LoadingWorker.IsBusy)
            {
                LoadingWorker.CancelAsync();
            }
        }

        /// <summary>
        /// Called from the worker completion with the already-filtered list. _services is the
        /// unfiltered fetch, so the credentials message appears only when the host returned no
        /// services at all, not when the filter matches nothing.
        /// </summary>
        public void InitialLoadDataInControls(RemoteService[] listServices)
        {
            if (listServices == null)
            {
                return;
            }

            DeleteAllServices();

            // At this point the list has already been cleared, so the table stays empty while the
            // message is shown.
            if (_services.Length == 0)
            {
                Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveServicesCheckYourCredentials);
                SetControlStates();
                return;
            }

            // Sorting by DisplayName ascending is reapplied on each full load, before the models
            // are assigned.
            acServices.SortDescriptors = new[] {new NSSortDescriptor("DisplayName", true)};

            var list = new List<RemoteServiceModel>();
            listServices.ForEach(x =>
            {
                list.Add(new RemoteServiceModel(x));
            });

            ServiceModels = list.ToArray();
        }

        /// <summary>
        /// Resets the controller for a connection: prepares it, takes its host credentials,
        /// resolves the host and title, and clears the list without fetching.
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            var view = View;
            
            if (connection != null)
            {
                // The prepared connection is stored, and the username, domain and password are
                // taken from its host fields. RefreshData may later replace them with prepared
                // tool credentials.
                Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);
                    UserName = Connection.HostUserName;
                    Domain = Connection.HostDomain;
                    Password = Connection.HostPassword.ToSecureString();
            }
            else
            {
                Connection = null;
            }

            _host = host;
            _connectionName = connectionName;

            // Host and connection name each fall back to the other: with host "" and name "srv01",
            // both become "srv01". If both are empty, both stay empty.
            if (string.IsNullOrEmpty(_host))
            {
                _host = _connectionName;
            }
            if (string.IsNullOrEmpty(_connectionName))
            {
                _connectionName = _host;
            }

            // The title uses the name after the fallback, so it shows the host when no connection
            // name was given.
            Text = UIResources.FreEmbeddedRemoteServicesTitle + _connectionName;

            DeleteAllServices();

            SetControlStates();
        }
        
        /// <summary>
        /// Used for re-filtering the already-fetched list (search or case change). Unlike
        /// InitialLoadDataInControls, it has no null or empty checks and does not reset the sort.
        /// It also refreshes the status counts and button states.
        /// </summary>
        public void LoadDataInControls(RemoteService[] listServices)
        {
            DeleteAllServices();

            var list = new List<RemoteServiceModel>();
            listServices.ForEach(x =>
            {
                list.Add(new RemoteServiceModel(x));
            });
            ServiceModels = list.ToArray();

            SetStatusBar();
            SetControlStates();
        }

        /// <summary>
        /// Starts a new fetch. The worker must be idle here; the Refresh button and menu items are
        /// disabled while loadingServices is true.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            Connection = SessionToolManager.PrepareConnection(Connection, true);

            // Prepared tool credentials replace the host credentials only when a prepared username
            // exists. Otherwise the values from Initialize remain.
            if (!string.IsNullOrEmpty(Connection.Tools.PreparedUserName))
            {
                UserName = Connection.Tools.PreparedUserName;
                Domain = Connection.Tools.PreparedDomain;
                Password = Connection.Tools.PreparedPassword.ToSecureString();
            }

            // Returns immediately; the list is filled later by LoadingWorkerOnRunWorkerCompleted.
            RefreshData_BackgroundWork();
            // The time is stamped when the fetch is requested, not when it finishes.
            UpdateLoadedTime();
            SetControlStates();
        }

        /// <summary>
        /// Restarting the timer makes repeated calls within 250 ms collapse into one
        /// SetControlStates on the UI thread.
        /// </summary>
        public void DelayedSetControlStates()
        {
            RefreshTimer.Stop();
            RefreshTimer.Start();
        }

        public override void SetControlStates()
        {
            SetControlStates(false);
        }
        
        /// <summary>
        /// With ignoreClickedRow false, a right-clicked row with at most one selected row counts as
        /// the selection (see GetSelectedServices).
        /// </summary>
        public void SetControlStates(bool ignoreClickedRow = false)
        {
            var selectedServices = GetSelectedServices(ignoreClickedRow);

            HasSelection = selectedServices.Count() > 0;

            var canStart = false;
            var canStop = false;

            // Start is enabled if any selected service is "stopped", and Stop if any is "running".
            // Selecting one of each enables both; other states enable neither.
            foreach (var remoteService in selectedServices)
            {
                if (remoteService != null)
                {
                    if (!canStart)
                        canStart = remoteService.State == "stopped";
                    if (!canStop)
                        canStop = remoteService.State == "running";
                }
            }

            CanStartService = canStart;
            CanStopService = canStop;
            // Open and Close depend only on the connection, not on the selection.
            SupportOpen = Kernel.ConnectionTypeService.SupportOpen(Connection.ConnectionType, Connection.ConnectionSubType);
            CanCloseConnection = ConnectionManager.CanCloseConnection(Connection);
        }

        /// <summary>
        /// Runs on the worker thread. It only stores the fetched array; all control updates happen
        /// in the completion handler on the UI thread.
        /// </summary>
        private void LoadingWorkerOnDoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Sends the current credentials and host from PrepareContext and replaces
                // _services with the host's full, unfiltered list.
                _services = RemoteCommandManager.Execute<RemoteService[], object>(Connection, RemoteCommands.RemoteServiceGetList, PrepareContext(), null);
            }
            catch (Exception ex)
            {
                // A failure leaves _services as it was, so the completion handler either shows the
                // previous list again or, if there was none, stops early.
                var silentSessionError = LogManager.LogSilentError(ex);

                if (!IsSilent)
                {
                    // The dialog is marshalled to the UI thread because this handler runs on the
                    // worker thread.
                    ThreadManager.Invoke(() => DialogHelper.ShowErrorMessage(string.Format(MsgResources.UnableToConnectToHostX, _host) + "\n\n" + ex.Message));
                }
            }

            // Checked only after the remote call, so a cancel requested during the call still lets
            // that call finish.
            if (LoadingWorker.CancellationPending)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// On cancellation nothing is updated, including the loadingServices flag.
        /// </summary>
        private void LoadingWorkerOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (!e.Cancelled)
            {
                LoadingServices = false;

                // If no fetch has ever succeeded, the list stays empty and the status bar and
                // buttons are not refreshed.
                if (_services == null)
                {
                    return;
                }

                // Filters with the current search text and case setting, so any search typed
                // during loading is applied here.
                InitialLoadDataInControls(PrepareResults());
                SetStatusBar();
                SetControlStates();
            }
        }

        private void DeleteAllServices()
        {
            ServiceModels = new RemoteServiceModel[0];
        }

        /// <summary>
        /// Builds a new context on every command, turning the SecureString password back into a
        /// plain string for the remote call.
        /// </summary>
        private ConnectionContext PrepareContext()
        {
            return new ConnectionContext
            {
                HostUsername = UserName,
                HostDomain = Domain,
                HostPassword = StringUtils.FromSecureString(Password),
                Host = _host
            };
        }

        /// <summary>
        /// Returns services for the current selection. A right-click on a row takes priority when
        /// at most one row is selected; with two or more selected rows, the whole selection is
        /// used.
        /// </summary>
        private IEnumerable<RemoteService> GetSelectedServices(bool ignoreClickedRow = false)
        {
            var list = new List<RemoteService>();

            var objArrangedObjects = acServices.ArrangedObjects();

            if (objArrangedObjects == null || objArrangedObjects.Length == 0)
            {
                return list;
            }

            // Example: row 2 is selected and the user right-clicks row 5, so only row 5's service
            // is returned. With rows 2, 3 and 4 selected, a right-click anywhere returns those
            // three.
            if (!ignoreClickedRow)
                if (tvServices.ClickedRow > -1)
                {
                    if (acServices.SelectedObjects.Length < 2)
                    {
                        // ClickedRow indexes ArrangedObjects, which assumes the table rows follow
                        // the array controller's arranged order.
                        if (objArrangedObjects[(long)tvServices.ClickedRow] is RemoteServiceModel model)
                            list.Add(model.RemoteService);
                        return list.ToArray();
                    }
                }

            foreach (var o in acServices.SelectedObjects)
            {
                if (o is RemoteServiceModel model)
                    list.Add(model.RemoteService);
            }

            return list.ToArray();
        }

        private void RefreshData_BackgroundWork()
        {
            // Set before starting so the bindings disable the buttons and menus for the whole
            // fetch.
            LoadingServices = true;

            LoadingWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Shows the total fetched count and the count left after filtering. With no successful
        /// fetch, both show 0.
        /// </summary>
        private void SetStatusBar()
        {
            if (_services == null)
            {
                ServicesCount = 0 + " " + Properties.UIResources.lblServices;
                VisiblesCount = 0 + " " + Properties.UIResources.lblVisible;
                return;
            }

            // Example: 120 fetched and a filter leaving 7 gives "120" with the plural label and
            // "7" with the visible label; exactly one fetched uses the singular label.
            ServicesCount = _services.Length + " " + (_services.Length == 1 ? Properties.UIResources.lblService : Properties.UIResources.lblServices);
            VisiblesCount = ServiceModels.Length + " " + Properties.UIResources.lblVisible;
        }

        private void UpdateLoadedTime()
        {
            LastUpdatedTime = DateTime.Now.ToString(FormatManager.GetTimeFormat(true));
        }
        
        /// <summary>
        /// Filters _services by a substring match on DisplayName. A null list gives an empty array.
        /// </summary>
        private RemoteService[] PrepareResults()
        {
            if (_services == null)
            {
                return new RemoteService[0];
            }

            // If filter is empty, return the results
            if (String.IsNullOrWhiteSpace(SearchValue))
            {
                // The unfiltered array itself is returned, not a copy.
                return _services;
            }

            List<RemoteService> appList = new List<RemoteService>();

            foreach (var service in _services)
            {
                var nameToCompare = service.DisplayName;
                var filterToCompare = SearchValue;

                // Case-insensitive matching lowercases both sides. "win" then matches "Windows
                // Update", but with CaseSensitive on it does not.
                if (!CaseSensitive)
                {
                    nameToCompare = nameToCompare.ToLower();
                    filterToCompare = filterToCompare.ToLower();
                }

                if (nameToCompare.Contains(filterToCompare))
                    appList.Add(service);
            }

            return appList.ToArray();
        }

        /// <summary>
        /// Shows an error dialog for a non-zero command result and does nothing for 0.
        /// </summary>
        private void ServiceCommandHandler(uint error, string fmt, string serviceName)
        {
            string msg = null;

            if (error != 0)
            {
                switch (error)
                {
                    case 2:
                        msg = MsgResources.AccessDenied;
                        break;
                    default:
                        // Code 2 maps to the access-denied text. Any other code is appended to the
                        // unknown-error text; for example, 5 yields the unknown-error text
                        // followed by ":5]".
                        msg = MsgResources.UnknownError + ":" + error.ToString() + "]";
                        break;
                }
            }

            if (msg != null)
            {
                DialogHelper.ShowErrorMessage(fmt + ": " + serviceName + "\n\n" + msg);
            }
        }

        /// <summary>
        /// Asks for confirmation per selected service, sends a start command for each accepted one,
        /// and refreshes once afterwards if any start succeeded and auto-refresh is on.
        /// </summary>
        private void StartService()
        {
            try
            {
                var displayMessage = OverrideMessageAction.Unknown;

                int nbSuccess = 0;

                foreach (var remoteService in SelectedServices)
                {
                    // The last dialog answer controls the loop. YesToAll skips all later prompts,
                    // NoToAll skips all later services, No skips only this one, and Cancel ends
                    // the method, even if earlier starts succeeded.
                    if (displayMessage != OverrideMessageAction.YesToAll)
                    {
                        if (displayMessage == OverrideMessageAction.NoToAll)
                        {
                            continue;
                        }

                        // The last argument is true when exactly one service is selected, which is
                        // recomputed from the current selection on each prompt.
                        var message = new ImportOverrideConfirmationMessageViewController(String.Format(MsgResources.DoYouReallyWantToStartTheServiceX,
                                                                     remoteService.DisplayName), Managers.ImageResources.RibbonRemoteProcessLarge,
                                                                     SelectedServices.Count() == 1);

                        // Runs as a sheet on this view's window; the answer is read from the
                        // controller's Action, not from the return value.
                        var res = DialogHelper.RunSheetForController(message, View.Window);
                        displayMessage = message.Action;

                        if (displayMessage == OverrideMessageAction.No)
                        {
                            continue;
                        }

                        if (displayMessage == OverrideMessageAction.Cancel)
                        {
                            return;
                        }
                    }

                    // Sent with the service Name, while the prompt shows DisplayName. A non-zero
                    // result is reported but does not stop the loop.
                    var error = RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteServiceStart, PrepareContext(), remoteService.Name);

                    ServiceCommandHandler(error, MsgResources.UnableToStartService, remoteService.Name);

                    if (error == 0)
                        nbSuccess++;
                }

                // With three selected services where only one starts, nbSuccess is 1, so the list
                // is still refreshed.
                if (AutoRefresh && nbSuccess > 0)
                {
                    RefreshData();
                }
            }
            catch (Exception e)
            {
                // An exception stops the remaining services and skips the refresh; it is logged
                // and shown once.
                LogManager.LogSilentError(e);
                MessageBoxHelper.ShowError(MsgResources.UnableToStartService + "\n\n" + e.Message);
            }
        }

        /// <summary>
        /// Same confirmation loop and rules as StartService, but sends the stop command and uses
        /// the stop texts.
        /// </summary>
        private void StopService()
        {
            try
            {
                var displayMessage = OverrideMessageAction.Unknown;

                int nbSuccess = 0;

                foreach (var remoteService in SelectedServices)
                {
                    if (displayMessage != OverrideMessageAction.YesToAll)
                    {
                        if (displayMessage == OverrideMessageAction.NoToAll)
                        {
                            continue;
                        }

                        var message = new ImportOverrideConfirmationMessageViewController(String.Format(MsgResources.DoYouReallyWantToStopTheServiceX,
                                                                     remoteService.DisplayName), Managers.ImageResources.RibbonRemoteServiceLarge,
                                                                     SelectedServices.Count() == 1);

                        var res = DialogHelper.RunSheetForController(message, View.Window);
                        displayMessage = message.Action;

                        if (displayMessage == OverrideMessageAction.No)
                        {
                            continue;
                        }

                        if (displayMessage == OverrideMessageAction.Cancel)
                        {
                            return;
                        }
                    }

                    var error = RemoteCommandManager.Execute<uint, string>(Connection, RemoteCommands.RemoteServiceStop, PrepareContext(), remoteService.Name);

                    ServiceCommandHandler(error, MsgResources.UnableToStopService, remoteService.Name);

                    if (error == 0)
                        nbSuccess++;
                }

                if (AutoRefresh && nbSuccess > 0)
                {
                    RefreshData();
                }
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e);
                MessageBoxHelper.ShowError(MsgResources.UnableToStopService + "\n\n" + e.Message);
            }
        }

        /// <summary>
        /// AppKit calls this for menu items targeting this controller. Every item is disabled while
        /// loading, and the case-sensitive item's checkmark follows the CaseSensitive property.
        /// </summary>
        [Export("validateMenuItem:")]
        private bool ValidateMenuItem(NSMenuItem item)
        {
            if (item.Title == UIResources.mnuCaseSensitive)
            {
                item.State = CaseSensitive ? NSCellStateValue.On : NSCellStateValue.Off;
            }

            return !LoadingServices;
        }

        /// <summary>
        /// The check is repeated even though the button's enabled state is bound to the same test,
        /// which may have changed since the last recompute.
        /// </summary>
        private void CloseConnectionClick(object sender, EventArgs eventArgs)
        {
            if (ConnectionManager.CanCloseConnection(Connection))
                ConnectionManager.CloseConnection(Connection);
        }

        /// <summary>
        /// Brings an already open session to the front if possible; otherwise opens the connection.
        /// </summary>
        private void OpenConnectionClick(object sender, EventArgs eventArgs)
        {
            if (ConnectionManager.CanFocusConnection(Connection))
            {
                ConnectionManager.FocusConnection(Connection);
            }
            else
            {
                var result = ConnectionManager.OpenConnection(Connection);
            }
        }

        private void RefreshDataClick(object sender, EventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Restart stops, then starts; the stop does not refresh, so a single refresh follows the
        /// start.
        /// </summary>
        private void RestartServiceClick(object sender, EventArgs e)
        {
            // Writing the field directly suppresses the refresh after the stop without notifying
            // bindings. The start then refreshes once, if auto-refresh was on and a start
            // succeeded. The start asks for its own confirmations and still runs when the stop
            // step is cancelled.
            bool refresh = _autoRefresh;
            _autoRefresh = false;
            StopService();
            _autoRefresh = refresh;
            StartService();
        }

        private void StartServiceClick(object sender, EventArgs e)
        {
            StartService();
        }

        private void StopServiceClick(object sender, EventArgs e)
        {
            StopService();
        }

        /// <summary>
        /// Stopping first turns the auto-resetting timer into a one-shot tick.
        /// </summary>
        private void RefreshTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            RefreshTimer.Stop();
            
            // SetControlStates touches bound UI properties and outlets, so it runs on the UI
            // thread.
            Kernel.UIService.Invoke(delegate
            {
                SetControlStates();
            });
        }
        
        /// <summary>
        /// Applies the search after typing pauses. It is skipped while a fetch is running, because
        /// the completion handler filters with the current text.
        /// </summary>
        private void SearchTimerOnElapsed(object sender, ElapsedEventArgs e)
        {
            SearchTimer.Stop();

            if (!LoadingWorker.IsBusy)
            {
                Kernel.UIService.Invoke(delegate
                {
                    LoadDataInControls(PrepareResults());
                });
            }
        }

        // ReSharper disable once InconsistentNaming
        private class TvServicesMenuDelegate : NSMenuDelegate
        {
            /// <summary>
            /// The delegate keeps the controller so menu events can recompute its button states.
            /// </summary>
            private readonly EmbeddedRemoteServicesViewController _embeddedRemoteServicesViewController = null;

            public TvServicesMenuDelegate(EmbeddedRemoteServicesViewController embeddedRemoteServicesViewController)
            {
                _embeddedRemoteServicesViewController = embeddedRemoteServicesViewController;
            }

            /// <summary>
            /// Deferred by 250 ms, not run during the close callback, so the recompute uses the
            /// table state after the menu has finished closing.
            /// </summary>
            public override void MenuDidClose(NSMenu menu)
            {
                _embeddedRemoteServicesViewController.DelayedSetControlStates();
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Recomputes before the menu shows, taking the right-clicked row into account, so
            /// menu-bound states match the row under the cursor.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                _embeddedRemoteServicesViewController.SetControlStates(false);
            }
        }
    }
}
