/*
 * Shows the machines of one Hyper-V host in an embedded table and lets the user start, shut down,
 * reboot, pause and save them, manage their snapshots, preview them and open RDP sessions to them.
 * The machine list comes from RemoteCommandManager, fetched either on a ThreadManager thread or
 * inline, and LoadDataInControls turns it into HyperVVirtualMachineModel rows. Those rows and
 * other state sit in key-value-observed properties that Cocoa bindings and the action bar watch.
 * Three System.Timers timers drive background work: a 30 second full refresh, a 5 second check
 * that may start a BackgroundWorker polling CPU and memory usage, and a 250 ms debounce for
 * control states. Each action reads its target from CurrentVirtualMachine, sends one remote
 * command with the credentials this controller holds, and most actions then refresh the list.
 */
namespace Daldevel.RemoteDesktopManager
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Globalization;
    using System.Security;

    using Client;
    using Client.Controls;
    using Client.Scaffolds;

    using Daldevel.RemoteDesktopManager.Business;
    using Daldevel.RemoteDesktopManager.Properties;
    using Daldevel.RemoteDesktopManager.Managers;
    using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
    using Daldevel.RemoteDesktopManager.Forms;
    using Daldevel.RemoteDesktopManager.Services;
    using Daldevel.Utils;

    using Foundation;
    using AppKit;
    using ObjCRuntime;

    using Core;

    using CoreGraphics;

    using System.Timers;
    using Core.Extensions;

    /// <summary>
    /// The registered name lets AppKit create this controller from the nib by class name. The
    /// IntPtr constructor serves that path, and the other two load the named view themselves.
    /// </summary>
    [Register("EmbeddedHyperVVirtualMachinesViewController")]
    public class EmbeddedHyperVVirtualMachinesViewController : BaseEmbeddedViewController
    {
        #region Variables

        /// <summary>
        /// Debounce timer for SetControlStates. DelayedSetControlStates restarts it, so only the
        /// last request in a 250 ms window triggers an update.
        /// </summary>
        private readonly Timer _delayedSetControlTimer = new Timer(250);
        /// <summary>
        /// Full list refresh every 30 seconds. It is only enabled through the AutoRefresh setter
        /// and disabled again in Disconnecting.
        /// </summary>
        private readonly Timer _autoRefreshTimer = new Timer(30 * 1000);
        /// <summary>
        /// Fires every 5 seconds and decides whether to start the resource-usage worker. It is
        /// started only by the constructor that takes a Connection.
        /// </summary>
        private readonly Timer _autoRefreshCheckTimer = new Timer(5 * 1000);

        /// <summary>
        /// Polls CPU and memory figures off the UI thread. Its handlers are attached only in the
        /// constructor that takes a Connection.
        /// </summary>
        private readonly BackgroundWorker _autoRefreshWorker = new BackgroundWorker();

        /// <summary>
        /// Version passed with every remote command. Initialize turns None into Auto when the host
        /// OS is Windows.
        /// </summary>
        private HyperVVersion hyperVVersion;

        /// <summary>
        /// Raw machines behind the current table rows. LoadDataInControls replaces it on each load,
        /// and the usage worker reads it to pick the running virtual machines.
        /// </summary>
        private List<HyperVVirtualMachine> machineList;

        /// <summary>
        /// Title suffix. When it is empty, Initialize falls back to the target host.
        /// </summary>
        private string _connectionName;

        /// <summary>
        /// Host used by the parameterless getConnectionContext. When the host passed to Initialize
        /// is empty, it falls back to the connection name.
        /// </summary>
        private string _targetHost;

        #endregion

        public EmbeddedHyperVVirtualMachinesViewController(IntPtr handle) : base(handle)
        {
        }

        /// <summary>
        /// This constructor sets no connection and wires no timers or worker, so neither auto
        /// refresh nor usage polling runs until a caller supplies a connection elsewhere.
        /// </summary>
        public EmbeddedHyperVVirtualMachinesViewController() : base("EmbeddedHyperVVirtualMachinesView")
        {
            this.DisplayVirtualMachinesOnly = false;
        }

        /// <summary>
        /// The order matters here: Initialize prepares the credentials and host that RefreshData
        /// needs, so the first load starts before any timer handler is attached.
        /// </summary>
        public EmbeddedHyperVVirtualMachinesViewController(Connection connection) : base("EmbeddedHyperVVirtualMachinesView")
        {
            Connection = connection;

            // Passing false as the last argument leaves the host text field disabled, because the
            // host comes from the connection.
            this.Initialize(connection, connection.NameExpanded, connection.Host, false);
            // true makes the first fetch run on a ThreadManager thread, so the constructor returns
            // without waiting on the remote host.
            this.RefreshData(true);

            _autoRefreshTimer.Elapsed += this._autoRefreshTimer_Elapsed;
            // Each 5 second tick goes to the handler that may start the usage worker; despite its
            // name, that handler is not tied to a checkbox.
            _autoRefreshCheckTimer.Elapsed += this._cbAutoRefresh_CheckStateChanged;

            _autoRefreshCheckTimer.Start();

            // Shows or hides the four usage columns according to the connection's monitoring
            // flags.
            this.manageHyperVColumns();

            this._autoRefreshWorker.DoWork += this.AutoRefreshWorker_DoWork;
            this._autoRefreshWorker.RunWorkerCompleted += this._bwAutoRefreshGetUsage_RunWorkerCompleted;
            
        }

        #region Properties


        #region Outlets

        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSArrayController acVirtualMachines { get; set; }

        [Outlet]
        private NSTableView tvVirtualMachines { get; set; }

        [Outlet]
        private NSTableColumn tvVirtualMachinesAssignedMemoryColumn { get; set; }

        [Outlet]
        private NSTableColumn tvVirtualMachinesMemoryDemandColumn { get; set; }

        [Outlet]
        private NSMenu tvVirtualMachinesMenu { get; set; }

        [Outlet]
        private NSTableColumn tvVirtualMachinesProcessorUsageColumn { get; set; }

        [Outlet]
        private NSScrollView tvVirtualMachinesScrollView { get; set; }

        [Outlet]
        private NSTableColumn tvVirtualMachinesVirtualProcessorUsageColumn { get; set; }

        #endregion

        private bool _autoRefresh = true;

        /// <summary>
        /// Each exported setter below wraps its assignment in WillChangeValue and DidChangeValue so
        /// that bindings on the same key path, such as the autoRefresh menu item's check mark, see
        /// the change.
        /// </summary>
        [Export("autoRefresh")]
        private bool AutoRefresh
        {
            get { return _autoRefresh; }
            set
            {
                this.WillChangeValue("autoRefresh");

                _autoRefresh = value;
                // Writes the value back into the global options, so toggling it here also changes
                // the default for other Hyper-V views.
                OptionManager.Options.AutoRefreshHyperVVirtualMachines = _autoRefresh;
                // Setting Enabled starts or stops the 30 second timer, so turning auto refresh
                // back on waits a full period before the next refresh.
                _autoRefreshTimer.Enabled = _autoRefresh;

                this.DidChangeValue("autoRefresh");
            }
        }

        private bool _hasParent = false;

        /// <summary>
        /// Bound to the enabled state of the open-parent-hypervisor button. SetControlStates sets
        /// it true whenever a Connection is set.
        /// </summary>
        [Export("hasParent")]
        private bool HasParent
        {
            get { return _hasParent; }
            set
            {
                this.WillChangeValue("hasParent");

                _hasParent = value;

                this.DidChangeValue("hasParent");
            }
        }

        private string _host;

        [Export("host")]
        private string Host
        {
            get { return this._host; }
            set 
            {
                this.WillChangeValue("host");

                this._host = value;

                this.DidChangeValue("host");
            }
        }

        private bool _hostEnabled;

        [Export("hostEnabled")]
        private bool HostEnabled
        {
            get { return _hostEnabled; }
            set 
            {
                this.WillChangeValue("hostEnabled");

                _hostEnabled = value;

                this.DidChangeValue("hostEnabled");
            }
        }

        private NSIndexSet _selectedVirtualMachinesIndexes;

        /// <summary>
        /// A new selection immediately recomputes Selection and HasParent through SetControlStates
        /// before observers are told of the change.
        /// </summary>
        [Export("selectedVirtualMachinesIndexes")]
        private NSIndexSet SelectedVirtualMachinesIndexes
        {
            get { return _selectedVirtualMachinesIndexes; }
            set
            {
                this.WillChangeValue("selectedVirtualMachinesIndexes");

                _selectedVirtualMachinesIndexes = value;
                this.SetControlStates();

                this.DidChangeValue("selectedVirtualMachinesIndexes");
            }
        }


        private HyperVVirtualMachineModel _selection;

        /// <summary>
        /// Model of the machine the actions will target, refreshed by SetControlStates from
        /// CurrentVirtualMachine.
        /// </summary>
        [Export("selection")]
        private HyperVVirtualMachineModel Selection
        {
            get { return _selection; }
            set 
            {
                this.WillChangeValue("selection");

                _selection = value;

                this.DidChangeValue("selection");
            }
        }

        private HyperVVirtualMachineModel[] _virtualMachineModels;

        /// <summary>
        /// Replacing the whole array, never mutating it, is what notifies the bound array
        /// controller. ResetVirtualMachineModels sets it to an empty array rather than null.
        /// </summary>
        [Export("virtualMachineModels")]
        private HyperVVirtualMachineModel[] VirtualMachineModels
        {
            get { return _virtualMachineModels; }
            set 
            {
                this.WillChangeValue("virtualMachineModels");

                _virtualMachineModels = value;

                this.DidChangeValue("virtualMachineModels");
            }
        }

        private bool _refreshing = false;

        /// <summary>
        /// While true, the state-changing buttons and most menu items are disabled, and some are
        /// also hidden, through the bindings made in AwakeFromNib.
        /// </summary>
        [Export("refreshing")]
        public bool Refreshing
        {
            get { return _refreshing; }
            set 
            {
                this.WillChangeValue("refreshing");

                _refreshing = value;

                this.DidChangeValue("refreshing");
            }
        }

        /// <summary>
        /// Set to true at the start of each usage-worker run and cleared in RunWorkerCompleted, so
        /// the 5 second check skips ticks while a query is in progress.
        /// </summary>
        private bool _bwQueryCPURessources = false;

        /// <summary>
        /// When true, LoadDataInControls keeps only entries whose IsVirtual is true and drops the
        /// host's own entry from the list.
        /// </summary>
        public bool DisplayVirtualMachinesOnly { get; set; }

        /// <summary>
        /// When true, the empty-list and connection-failure message boxes are suppressed.
        /// </summary>
        public bool IsSilent { get; set; } = false;

        public EmbeddedHyperVVirtualMachinesView View
        {
            // Casts the base view to the concrete view type loaded from the nib.
            get { return (EmbeddedHyperVVirtualMachinesView)base.View; }
        }

        protected string Domain { get; set; }

        protected SecureString Password { get; set; }

        protected string UserName { get; set; }

        #endregion

        #region Method

        /// <summary>
        /// Builds the action bar. NSNegateBoolean enables a control only while refreshing is false.
        /// Binding hidden without options hides a control while refreshing is true.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.abActions.TranslatesAutoresizingMaskIntoConstraints = false;

            // Options dictionary naming the value transformer that inverts the bound boolean.
            var negateRefreshing = NSDictionary.FromObjectAndKey(new NSString("NSNegateBoolean"), new NSString("NSValueTransformerName"));
            var powerOnButton = this.abActions.AddActionButton(this, new Selector("butStartClick:"), Resources.OpenedTemplate, UIResources.butStart);
            powerOnButton.Bind("enabled", this, "refreshing", negateRefreshing);
            powerOnButton.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            var powerOffButton = this.abActions.AddActionButton(this, new Selector("butShutdownClick:"), Resources.StopServiceTemplate, UIResources.butShutdown);
            powerOffButton.Bind("enabled", this, "refreshing", negateRefreshing);
            powerOffButton.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            var powerRebootButton = this.abActions.AddActionButton(this, new Selector("butRebootClick:"), Resources.ResetTemplate, UIResources.butReboot);
            powerRebootButton.Bind("enabled", this, "refreshing", negateRefreshing);
            powerRebootButton.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            var connectionButton = this.abActions.AddActionButton(this, new Selector("butOpenSessionClick:"), Resources.ConnectTemplate, UIResources.mnuOpenConnection);
            connectionButton.Bind("enabled", this, "refreshing", negateRefreshing);
            connectionButton.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            // The open-parent-hypervisor button follows hasParent rather than refreshing, so it
            // stays visible and usable during a refresh.
            this.abActions.AddActionButton(this, new Selector("butOpenHypervisorClick:"), Resources.ComputerTemplate, UIResources.mnuOpenParentHypervisorHost).Bind("enabled", this, "hasParent", ObjectHelper.NSDictionaryEmpty);

            var saveButton = new ActionBar.MenuItem(UIResources.butSave, this, new Selector("mnuSaveClick:"));
            saveButton.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            saveButton.NativeItem.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            var pauseButton = new ActionBar.MenuItem(UIResources.butPause, this, new Selector("mnuPauseClick:"));
            pauseButton.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            pauseButton.NativeItem.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            // Unlike most items, the create, rename and delete snapshot items and the New item are
            // only disabled during a refresh, not hidden.
            var snapshotSave = new ActionBar.MenuItem(UIResources.mnuSaveSnapshot, this, new Selector("mnuSaveSnapshotClick:"));
            snapshotSave.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            var snapshotRestore = new ActionBar.MenuItem(UIResources.mnuRestoreSnapshot, this, new Selector("mnuRestoreSnapshotClick:"));
            snapshotRestore.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            snapshotRestore.NativeItem.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            var snapshotRename = new ActionBar.MenuItem(UIResources.mnuRenameSnapshot, this, new Selector("mnuRenameSnapshotClick:"));
            snapshotRename.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            var snapshotDelete = new ActionBar.MenuItem(UIResources.mnuDeleteSnapshot, this, new Selector("mnuDeleteSnapshotClick:"));
            snapshotDelete.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);

            var menuNew = new ActionBar.MenuItem(UIResources.mnuNewMac, this, new Selector("mnuNewClick:"));
            menuNew.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            var menuPreview = new ActionBar.MenuItem(UIResources.butPreview, this, new Selector("mnuPreviewClick:"));
            menuPreview.NativeItem.Bind("enabled", this, "refreshing", negateRefreshing);
            menuPreview.NativeItem.Bind("hidden", this, "refreshing", ObjectHelper.NSDictionaryEmpty);
            // This item has no target or action of its own. Only its check mark is bound, and it
            // mirrors autoRefresh.
            var autoRefreshButton = new ActionBar.MenuItem(UIResources.lblAutoRefresh, null);
            autoRefreshButton.NativeItem.Bind("checked", this, "autoRefresh", ObjectHelper.NSDictionaryEmpty);
            var menuButton = this.abActions.AddMenuButton(NSImage.ImageNamed(NSImageName.ActionTemplate), new[]
            {
                saveButton, 
                pauseButton, ActionBar.MenuItem.SeparatorItem,
                snapshotSave, 
                snapshotRestore, 
                snapshotRename,
                snapshotDelete, ActionBar.MenuItem.SeparatorItem,
                menuNew, ActionBar.MenuItem.SeparatorItem,
                menuPreview, ActionBar.MenuItem.SeparatorItem,
                autoRefreshButton
            });

            this.abActions.AddActionButton(this, new Selector("butRefreshClick:"), NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // The delegate updates control states when the context menu opens and again, after a
            // delay, when it closes.
            this.tvVirtualMachinesMenu.Delegate = new VirtualMachinesMenuDelegate(this);

            this.tvVirtualMachines.DoubleClick += this.tblVirtualMachines_DoubleClick;

            // Attached here rather than in the constructor, so the debounce timer works with every
            // constructor.
            this._delayedSetControlTimer.Elapsed += this._delayedSetControlTimer_Elapsed;
        }

        /// <summary>
        /// Stops periodic full refreshes when the session disconnects. The 5 second usage check
        /// timer is left as it is.
        /// </summary>
        public override void Disconnecting()
        {
            _autoRefreshTimer.Enabled = false;

            base.Disconnecting();
        }

        /// <summary>
        /// Disposes each outlet and sets it to null. The null checks make a second call do nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (this.abActions != null)
            {
                this.abActions.Dispose();
                this.abActions = null;
            }

            if (this.acVirtualMachines != null)
            {
                this.acVirtualMachines.Dispose();
                this.acVirtualMachines = null;
            }

            if (this.tvVirtualMachines != null)
            {
                this.tvVirtualMachines.Dispose();
                this.tvVirtualMachines = null;
            }

            if (this.tvVirtualMachinesAssignedMemoryColumn != null)
            {
                this.tvVirtualMachinesAssignedMemoryColumn.Dispose();
                this.tvVirtualMachinesAssignedMemoryColumn = null;
            }

            if (this.tvVirtualMachinesMemoryDemandColumn != null)
            {
                this.tvVirtualMachinesMemoryDemandColumn.Dispose();
                this.tvVirtualMachinesMemoryDemandColumn = null;
            }

            if (this.tvVirtualMachinesMenu != null)
            {
                this.tvVirtualMachinesMenu.Dispose();
                this.tvVirtualMachinesMenu = null;
            }

            if (this.tvVirtualMachinesProcessorUsageColumn != null)
            {
                this.tvVirtualMachinesProcessorUsageColumn.Dispose();
                this.tvVirtualMachinesProcessorUsageColumn = null;
            }

            if (this.tvVirtualMachinesScrollView != null)
            {
                this.tvVirtualMachinesScrollView.Dispose();
                this.tvVirtualMachinesScrollView = null;
            }

            if (this.tvVirtualMachinesVirtualProcessorUsageColumn != null)
            {
                this.tvVirtualMachinesVirtualProcessorUsageColumn.Dispose();
                this.tvVirtualMachinesVirtualProcessorUsageColumn = null;
            }
        }

        /// <summary>
        /// The two CPU columns follow MonitorVMCPUResource and the two memory columns follow
        /// MonitorVMMemoryDemand, matching the figures the usage worker fills in.
        /// </summary>
        private void manageHyperVColumns()
        {
            this.tvVirtualMachinesProcessorUsageColumn.Hidden = !this.Connection.HyperV.MonitorVMCPUResource;
            this.tvVirtualMachinesVirtualProcessorUsageColumn.Hidden = !this.Connection.HyperV.MonitorVMCPUResource;
            this.tvVirtualMachinesMemoryDemandColumn.Hidden = !this.Connection.HyperV.MonitorVMMemoryDemand;
            this.tvVirtualMachinesAssignedMemoryColumn.Hidden = !this.Connection.HyperV.MonitorVMMemoryDemand;
        }

        /// <summary>
        /// System.Timers raises Elapsed on a pool thread, so the refresh is marshalled to the UI
        /// thread. RefreshData then runs asynchronously by default.
        /// </summary>
        private void _autoRefreshTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Kernel.UIService.Invoke(delegate
            {
                this.RefreshData();
            });
        }

        /// <summary>
        /// Runs every 5 seconds on the UI thread and starts a usage query only when three
        /// conditions hold: no query is flagged as running, this view's container is the active MDI
        /// child of the main form, and the worker is not busy. A hidden tab therefore polls
        /// nothing.
        /// </summary>
        private void _cbAutoRefresh_CheckStateChanged(object sender, System.Timers.ElapsedEventArgs e)
        {
            Kernel.UIService.Invoke(delegate
            {
                if (this._bwQueryCPURessources)
                {
                    return;
                }
                
                if (((IForm)Kernel.UIService.FrmMain).ActiveMdiChild != this.EmbeddedContainer)
                {
                    return;
                }

                if (this._autoRefreshWorker.IsBusy)
                {
                    return;
                }

                this.startBWCPURessourcesAsync();
            });
        }

        private void tblVirtualMachines_DoubleClick(object sender, EventArgs e)
        {
            this.onRowDoubleClick(e);

        }

        /// <summary>
        /// Stopping before starting restarts the 250 ms countdown. For example, calls at 0 ms and
        /// 200 ms lead to a single SetControlStates at about 450 ms.
        /// </summary>
        public void DelayedSetControlStates()
        {
            _delayedSetControlTimer.Stop();
            _delayedSetControlTimer.Start();
        }

        private void _delayedSetControlTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping here makes the debounce fire once instead of repeating every 250 ms, since
            // AutoReset keeps its default.
            _delayedSetControlTimer.Stop();

            Kernel.UIService.Invoke(delegate
            {
                this.SetControlStates();
            });
        }

        /// <summary>
        /// Sets up the credentials, Hyper-V version, host and title and clears the table. It must
        /// run before RefreshData, because the remote calls read UserName, Domain, Password and
        /// _targetHost.
        /// </summary>
        public void Initialize(Connection connection, string connectionName, string host, bool enableServerTextBox = true)
        {
            this.HostEnabled = enableServerTextBox;

            if (connection != null)
            {
                // Works on a prepared copy, so credential preparation does not change the caller's
                // connection object.
                this.Connection = SessionToolManager.PrepareConnection(connection.Copy(), true);

                this.UserName = this.Connection.HostUserName;
                this.Domain = this.Connection.HostDomain;
                this.Password = this.Connection.HostPassword.ToSecureString();
                this.hyperVVersion = this.Connection.MetaInformation.HyperVVersion;

                // Only a Windows host with no recorded version is switched to Auto detection.
                // Other operating systems keep the stored value, including None.
                if (this.Connection.MetaInformation.OS == nameof(OSType.Windows))
                {
                    if (this.Connection.MetaInformation.HyperVVersion == HyperVVersion.None)
                    {
                        this.hyperVVersion = HyperVVersion.Auto;
                    }
                }
            }
            else
            {
                this.Connection = null;
            }

            // Host keeps the raw value because OversseeRefresh tests it for emptiness. Only
            // _targetHost and _connectionName get the fallbacks below.
            this.Host = host;
            this._targetHost = host;
            this._connectionName = connectionName;
            // For example, host "" and name "Lab" give _targetHost "Lab", while host "srv1" and
            // name "" give _connectionName "srv1". If both are empty, both stay empty.
            if (string.IsNullOrEmpty(this._targetHost))
            {
                this._targetHost = this._connectionName;
            }
            if (string.IsNullOrEmpty(this._connectionName))
            {
                this._connectionName = this._targetHost;
            }

            this.Text = UIResources.FreEmbeddedHyperVVirtualMachinesTitle + this._connectionName;

            // Goes through the setter, which writes the same value back to the options and enables
            // or disables the 30 second timer.
            this.AutoRefresh = OptionManager.Options.AutoRefreshHyperVVirtualMachines;

            this._autoRefreshWorker.WorkerSupportsCancellation = true;
            this._bwQueryCPURessources = false;

            // Clears the table so that rows from a previous host are not shown before the new list
            // arrives.
            this.ResetVirtualMachineModels();
            this.SetControlStates();
        }

        /// <summary>
        /// Replaces the table content with a fetched list while keeping the selected machine and
        /// the scroll position. machineList is reset first, so a null input leaves it empty while
        /// the current models stay unchanged.
        /// </summary>
        public void LoadDataInControls(HyperVVirtualMachine[] virtualMachines)
        {
            this.machineList = new List<HyperVVirtualMachine>();

            if (virtualMachines == null)
            {
                return;
            }

            if (this.DisplayVirtualMachinesOnly)
            {
                virtualMachines = virtualMachines.Where(x => x.IsVirtual).ToArray();
            }

            this.machineList.AddRange(virtualMachines);

            // An empty result, including one that is empty only after the virtual-only filter,
            // clears the table and shows the credentials message unless IsSilent is set.
            if (virtualMachines.Length == 0)
            {
                this.ResetVirtualMachineModels();
                if (!this.IsSilent)
                {
                    Kernel.UIService.ShowMessage(MsgResources.UnableToRetrieveVirtualMachinesYourCredential, View.Window.ToIWindow());
                }
                this.SetControlStates();
                return;
            }

            // The selection is remembered by ElementName before the models are replaced, because
            // the new models are new objects that the array controller cannot match by reference.
            var previousVirtualMachine = this.CurrentVirtualMachine;
            var selectedVMElementName = previousVirtualMachine?.ElementName;
            // The visible rectangle is captured first, because replacing the array can scroll the
            // table. It is restored after the new models are set.
            var scroll = this.tvVirtualMachinesScrollView.ContentView.DocumentVisibleRect();

            this.ResetVirtualMachineModels();
            var models = new List<HyperVVirtualMachineModel>();
            this.machineList.ForEach(x => models.Add(new HyperVVirtualMachineModel(x)));
            this.VirtualMachineModels = models.ToArray();
            this.tvVirtualMachinesScrollView.ContentView.ScrollToPoint(scroll.Location);
            // Tells the scroll view to sync its scrollers with the clip view that was just moved
            // programmatically.
            this.tvVirtualMachinesScrollView.ReflectScrolledClipView(this.tvVirtualMachinesScrollView.ContentView);

            if (previousVirtualMachine != null && selectedVMElementName != null)
            {
                // Reselects the new model whose ElementName matches the previously selected
                // machine.
                var previousModel = this.VirtualMachineModels.FirstOrDefault(x => x.ElementName == selectedVMElementName);
                this.acVirtualMachines.SelectedObjects = new [] { previousModel };
            }
        }

        /// <summary>
        /// For a HyperVPowerShell connection, credentials are prepared on the existing object;
        /// other types replace Connection with a prepared instance. Non-empty prepared credentials
        /// then replace the ones stored by Initialize.
        /// </summary>
        public void RefreshData(bool async = true)
        {
            if (this.Connection != null)
            {
                if (this.Connection.ConnectionType == ConnectionType.HyperVPowerShell)
                {
                    SessionToolManager.PrepareCredentials(this.Connection);
                }
                else
                {
                    this.Connection = SessionToolManager.PrepareConnection(this.Connection, true);
                }

                if (!string.IsNullOrEmpty(this.Connection.Tools.PreparedUserName))
                {
                    this.UserName = this.Connection.Tools.PreparedUserName;
                    this.Domain = this.Connection.Tools.PreparedDomain;
                    this.Password = this.Connection.Tools.PreparedPassword.ToSecureString();
                }
            }

            this.OversseeRefresh(async);
        }

        /// <summary>
        /// Called after selection changes, when the context menu opens and from the debounce timer.
        /// It re-reads CurrentVirtualMachine so that bindings on selection follow the clicked or
        /// selected row.
        /// </summary>
        public override void SetControlStates()
        {
            this.Selection = this.CurrentVirtualMachine;
            this.HasParent = this.Connection != null;

        }

        /// <summary>
        /// Matches on Name, the instance identifier, ignoring case, not on the display ElementName.
        /// Nothing happens before the first load has created machineList.
        /// </summary>
        public void SetCurrentVirtualMachine(string virtualMachineID)
        {
            if (this.machineList != null)
            {
                var newCurrentVM = this.VirtualMachineModels.FirstOrDefault(x => x.Name.Equals(virtualMachineID, StringComparison.OrdinalIgnoreCase));

                if (newCurrentVM != null && newCurrentVM.ElementName != null)
                {
                    this.acVirtualMachines.SelectedObjects = new [] { newCurrentVM };
                }
            }
        }
        

        /// <summary>
        /// Reading View makes AppKit load the controller's view if it has not been loaded yet.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            var view = this.View;
        }

        private void ResetVirtualMachineModels()
        {
            this.VirtualMachineModels = new HyperVVirtualMachineModel[0];
        }

        /// <summary>
        /// Asks the connection type service for the host that owns this connection. It returns null
        /// when the type is unknown or has no parent, and the button handler then does nothing.
        /// </summary>
        private Connection getParentHypervisorHost()
        {
            var connectionType = Kernel.ConnectionTypeService.Find(this.Connection);

            if (connectionType == null)
            {
                return null;
            }

            var hyperVParent = connectionType.GetParentHypervisorHost(this.Connection);

            if (hyperVParent != null)
            {
                // The returned connection always has Network Level Authentication switched on
                // before it is opened.
                hyperVParent.RDP.NetworkLevelAuthentication = true;
            }
            return hyperVParent;
        }

        /// <summary>
        /// Turns a command result into one message box. A null result, which follows a logged
        /// exception, shows nothing. Success shows the success text. OperationFailedOrWasMalformed
        /// shows either the VM-not-found text with the machine name or the plain error. Any other
        /// code is formatted into failMessageFormat.
        /// </summary>
        private static void manageHyperVReturnCode(HyperVReturnCodeResult result, string machineName, string successMessage, string errorMessage, string failMessageFormat, NSWindow window)
        {
            if (result == null)
            {
                return;
            }

            switch (result.ReturnCode)
            {
                case HyperVReturnCode.Success:
                    Kernel.UIService.ShowMessage(successMessage, window.ToIWindow());
                    break;

                case HyperVReturnCode.OperationFailedOrWasMalformed:
                    if (result.VMCouldNotBeFound)
                    {
                        Kernel.UIService.ShowErrorMessage(String.Format(CultureInfo.InvariantCulture, MsgResources.VirtualMachineXCouldNotBeFound, machineName), null, window.ToIWindow());
                    }
                    else
                    {
                        Kernel.UIService.ShowErrorMessage(errorMessage, null, window.ToIWindow());
                    }
                    break;
                default:
                    // The raw ReturnCode enum value is inserted into the format string using
                    // invariant culture.
                    Kernel.UIService.ShowErrorMessage(String.Format(CultureInfo.InvariantCulture, failMessageFormat, result.ReturnCode), null, window.ToIWindow());
                    break;
            }
        }

        /// <summary>
        /// Runs on the worker's thread. It queries CPU and memory usage only for virtual machines
        /// whose state is Enabled, and only for the figures the connection monitors. Each early
        /// return still leads to RunWorkerCompleted, which clears the busy flag.
        /// </summary>
        private void AutoRefreshWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            this._bwQueryCPURessources = true;
            // Takes a local reference, because LoadDataInControls may assign a new list on the UI
            // thread while this runs.
            var machines = this.machineList;

            if (machines == null)
            {
                return;
            }

            var monitorCPU = this.Connection.HyperV.MonitorVMCPUResource;
            var monitorMemory = this.Connection.HyperV.MonitorVMMemoryDemand;

            if (!monitorCPU && !monitorMemory)
            {
                return;
            }

            // Each machine is identified to the remote command by both its ElementName and its
            // Name.
            var machinesToUpdate = machines.Where(x => x.IsVirtual).Where(x => x.EnabledState == HyperVEnabledState.Enabled).Select(vm => new HyperVGetVMResourcesUsageParameters.Machine(vm.ElementName, vm.Name)).ToArray();

            if (machinesToUpdate.Length == 0)
            {
                return;
            }

            HyperVGetVMResourcesUsageResult[] results = null;
            try
            {
                results = RemoteCommandManager.Execute<HyperVGetVMResourcesUsageResult[], HyperVGetVMResourcesUsageParameters>(this.Connection, RemoteCommands.HyperVGetVMResourcesUsage, this.getConnectionContext(), new HyperVGetVMResourcesUsageParameters()
                {
                    EnabledVirtualMachines = machinesToUpdate,
                    HyperVVersion = this.hyperVVersion,
                    MonitorCPU = monitorCPU,
                    MonitorMemory = monitorMemory
                });
            }
            catch (Exception ex)
            {
                // Logging goes through the UI thread. results stays null afterwards, so the next
                // check returns.
                Kernel.UIService.Invoke(delegate
                {
                    var error = LogManager.LogSilentError(ex, true);
                });
            }
            if (results == null)
            {
                return;
            }

            // Gives back the result to main UI thread
            Kernel.UIService.Invoke(delegate
            {
                // Results are matched to rows by ElementName, ignoring case. Results whose machine
                // has left the table since the query started are skipped.
                foreach (var result in results)
                {
                    var virtualMachine = this.VirtualMachineModels.FirstOrDefault(x => string.Equals(x.ElementName, result.MachineElementName, StringComparison.InvariantCultureIgnoreCase));
                    if (virtualMachine != null)
                    {
                        if (monitorCPU)
                        {
                            // Percentages are truncated by the int cast, so 37.8 shows as "37%". A
                            // missing value clears the cell instead of keeping the old figure.
                            virtualMachine.CPUUsage = result.CPUUsagePct.HasValue ? $"{ (int)result.CPUUsagePct.Value }%" : string.Empty;
                            virtualMachine.VCPUUsage = result.VCPUUsagePct.HasValue ? $"{ (int)result.VCPUUsagePct.Value }%" : string.Empty;
                        }
                        if (monitorMemory){
                        // Memory is shown in whole megabytes, so 2047.6 shows as "2047 MB". A
                        // missing value also becomes an empty string.
                        virtualMachine.AssignedMemory = result.AssignedMemoryMB.HasValue? $"{(int)result.AssignedMemoryMB.Value} MB" : string.Empty;
                        virtualMachine.MemoryDemand = result.MemoryDemandMB.HasValue ? $"{(int)result.MemoryDemandMB.Value} MB" : string.Empty;
                        }
                    }
                }
            });
        }

        private void _bwAutoRefreshGetUsage_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this._bwQueryCPURessources = false;
        }

        private void startBWCPURessourcesAsync()
        {
            this._autoRefreshWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Raises RowDoubleClick for subscribers. Nothing happens when there are none.
        /// </summary>
        private void onRowDoubleClick(EventArgs e)
        {
            this.RowDoubleClick?.Invoke(this, e);
        }

        /// <summary>
        /// Fetches the machine list. An empty Host skips the remote call and passes null to
        /// LoadDataInControls. The async branch uses Host for the context, while the sync branch
        /// uses _targetHost through the parameterless overload.
        /// </summary>
        private void OversseeRefresh(bool async = true)
        {
            if (string.IsNullOrEmpty(this.Host))
            {
                this.LoadDataInControls(null);
                return;
            }

            if (async)
            {
                // Everything inside runs off the UI thread. Refreshing, the load and error logging
                // are each marshalled back, and the finally block makes sure Refreshing returns to
                // false.
                ThreadManager.Execute(() =>
                {
                    try
                    {
                        Kernel.UIService.Invoke(() => { this.Refreshing = true; });

                        var machines = RemoteCommandManager.Execute<HyperVVirtualMachine[], HyperVGetTargetComputersParameters>(this.Connection, RemoteCommands.HyperVGetTargetComputers, this.getConnectionContext(this.Host), new HyperVGetTargetComputersParameters() { HyperVVersion = this.hyperVVersion });

                        ThreadManager.Invoke(() => this.LoadDataInControls(machines), false, false);
                    }
                    catch (Exception ex)
                    {
                        // The async path only logs a failure and shows no message, whatever
                        // IsSilent is set to.
                        ThreadManager.Invoke(() =>
                        {
                            var error = LogManager.LogSilentError(ex, true);
                        }, false, false);
                    }
                    finally
                    {
                        Kernel.UIService.Invoke(() => { this.Refreshing = false; });
                    }
                });
            }
            else
            {
                // The sync path blocks the calling thread until the host answers, and it reports
                // any failure with a message unless IsSilent is set.
                try
                {
                    this.Refreshing = true;

                    var result = RemoteCommandManager.Execute<HyperVVirtualMachine[], HyperVGetTargetComputersParameters>(this.Connection, RemoteCommands.HyperVGetTargetComputers, this.getConnectionContext(), new HyperVGetTargetComputersParameters() { HyperVVersion = this.hyperVVersion });

                    this.LoadDataInControls(result);
                }
                catch
                {
                    if (!this.IsSilent)
                    {
                        Kernel.UIService.ShowMessage(MsgResources.UnableToConnectToHyperVHost, View.Window.ToIWindow());
                    }
                }
                finally
                {
                    this.Refreshing = false;
                }
            }
        }

        /// <summary>
        /// Sends one state-change request and ignores its result. A thrown exception is logged
        /// silently, so the caller sees the outcome only through the refresh that follows.
        /// </summary>
        private void setHyperVMachineState(string machineName, HyperVRequestedState state)
        {
            try
            {
                var result = RemoteCommandManager.Execute<object, HyperVRequestStateChangeParameters>(this.Connection, RemoteCommands.HyperVRequestStateChange, this.getConnectionContext(), new HyperVRequestStateChangeParameters() { HyperVVersion = this.hyperVVersion, MachineElementName = machineName, RequestedState = state });
            }
            catch (Exception ex)
            {
                var logError = LogManager.LogSilentError(ex, true);
            }
        }

        /// <summary>
        /// Does nothing without a target. The start request and the refresh happen only after the
        /// user confirms.
        /// </summary>
        private void startCurrentMachine()
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.StartHyperVMachine, View.Window.ToIWindow()))
            {
                this.setHyperVMachineState(selectedMachine.ElementName, HyperVRequestedState.Enabled);
                this.RefreshData();
            }
        }

        /// <summary>
        /// Builds an embedded Hyper-V RDP connection to the selected machine. Nothing is built when
        /// no machine is selected or the selected entry is not virtual.
        /// </summary>
        private Connection createConnection(bool useEnhancedSessionMode, bool connectToTemplate)
        {
            var selectedVirtualMachine = this.CurrentVirtualMachine?.HyperVVirtualMachine;
            if (selectedVirtualMachine == null)
            {
                return null;
            }

            if (!selectedVirtualMachine.IsVirtual)
            {
                return null;
            }

            Connection newRdpConnection = null;

            // A template set on the host connection takes priority. The two factory calls are only
            // used if no template is set or the template gives back no connection.
            if (!string.IsNullOrWhiteSpace(this.Connection.HyperV.TemplateID))
            {
                newRdpConnection = TemplateManager.CreateFromTemplate(this.Connection.HyperV.TemplateID, false);
            }

            if (newRdpConnection == null)
            {
                if (connectToTemplate)
                {
                    newRdpConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.RDPConfigured, true);
                }
                else
                {
                    newRdpConnection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.RDPConfigured, true);
                }
            }

            newRdpConnection.Name = selectedVirtualMachine.ElementName;

            newRdpConnection.RDP.RDPType = RDPType.HyperV;
            newRdpConnection.RDP.UseEnhancedSessionMode = useEnhancedSessionMode;

            // The session targets the machine by its Name, while the new connection is titled with
            // the display ElementName.
            newRdpConnection.RDP.HyperVInstanceID = selectedVirtualMachine.Name;

            newRdpConnection.Url = this.Connection.Url;
            newRdpConnection.OpenEmbedded = true;

            // The credentials and host are taken from the hypervisor connection, not from the
            // machine.
            newRdpConnection.RDP.UserName = ConnectionManager.ExtractUserName(this.Connection, true);
            newRdpConnection.RDP.Domain = ConnectionManager.ExtractDomain(this.Connection, true);
            newRdpConnection.SetPassword(ConnectionManager.ExtractPassword(this.Connection, true));
            newRdpConnection.Host = ConnectionManager.ExtractHostName(this.Connection, true);

            newRdpConnection.RDP.NetworkLevelAuthentication = true;
            return newRdpConnection;
        }

        private ConnectionContext getConnectionContext(string host)
        {
            // Builds the credentials for each remote command. The password is turned back into a
            // plain string from the SecureString on every call.
            return new ConnectionContext { Host = host, HostDomain = this.Domain, HostPassword = this.Password.FromSecureString(), HostUsername = this.UserName };
        }

        private ConnectionContext getConnectionContext()
        {
            return this.getConnectionContext(this._targetHost);
        }

        /// <summary>
        /// Returns the row the user clicked, for example by right-clicking for the context menu,
        /// when fewer than two rows are selected. Otherwise it returns the first selected model, or
        /// null when the table or selection is empty.
        /// </summary>
        public HyperVVirtualMachineModel CurrentVirtualMachine
        {
            get
            {
                var currentVirtualMachines = this.acVirtualMachines.ArrangedObjects();

                if (currentVirtualMachines == null || currentVirtualMachines.Length == 0)
                {
                    return null;
                }

                if (this.tvVirtualMachines.ClickedRow > -1)
                {
                    if (this.acVirtualMachines.SelectedObjects.Length < 2)
                    {
                        // ClickedRow indexes the arranged objects, meaning the sorted or filtered
                        // order the table shows, not the raw model array.
                        return currentVirtualMachines[(int)this.tvVirtualMachines.ClickedRow] as HyperVVirtualMachineModel;
                    }
                }
                if (this.acVirtualMachines.SelectedObjects.Length == 0)
                {
                    return null;
                }
                return this.acVirtualMachines.SelectedObjects[0] as HyperVVirtualMachineModel;
            }
        }

        public event EventHandler RowDoubleClick;

        /// <summary>
        /// Returns the snapshot names, or null if the command throws. The callers treat null and an
        /// empty array the same way.
        /// </summary>
        private string[] getSnapshots(string machineName)
        {
            string[] result = null;
            try
            {
                result = RemoteCommandManager.Execute<string[], HyperVSnapshotGetNamesParameters>(Connection, RemoteCommands.HyperVSnapshotGetNames, this.getConnectionContext(), new HyperVSnapshotGetNamesParameters() { HyperVVersion = hyperVVersion, MachineElementName = machineName });
            }
            catch (Exception e)
            {
                LogManager.LogSilentError(e, true);
            }

            return result;
        }

        [Action("butOpenHypervisorClick:")]
        private void open_overseeing_Click(NSObject sender)
        {
            var parentHost = getParentHypervisorHost();

            if (parentHost == null)
            {
                return;
            }

            var result = ConnectionManager.OpenConnection(parentHost);
        }

        /// <summary>
        /// A stopped machine that can start is started first, with its own confirmation and
        /// refresh. A 1000 ms pause follows before the RDP session is opened.
        /// </summary>
        [Action("butOpenSessionClick:")]
        private void open_vm_Click(NSObject sender)
        {
            var newRdpConnection = this.createConnection(false, false);

            if (newRdpConnection == null)
            {
                return;
            }

            if (this.CurrentVirtualMachine != null)
            {
                if (this.CurrentVirtualMachine.CanStart)
                {
                    this.startCurrentMachine();
                    Kernel.UIService.Sleep(1000);
                }
            }

            var result = ConnectionManager.OpenConnection(newRdpConnection);
        }

        [Action("butRebootClick:")]
        private void reboot_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.RebootHyperVMachine, View.Window.ToIWindow()))
            {
                this.setHyperVMachineState(selectedMachine.ElementName, HyperVRequestedState.Reboot);
                this.RefreshData();
            }
        }

        /// <summary>
        /// Uses the asynchronous default of RefreshData, so the table stays responsive during the
        /// fetch.
        /// </summary>
        [Action("butRefreshClick:")]
        private void refresh_vm_Click(NSObject sender)
        {
            this.RefreshData();
        }

        [Action("butShutdownClick:")]
        private void shutdown_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.ShutDownHyperVMachine, View.Window.ToIWindow()))
            {
                this.setHyperVMachineState(selectedMachine.ElementName, HyperVRequestedState.ShutDown);
                this.RefreshData();
            }
        }

        [Action("butStartClick:")]
        private void start_vm_Click(NSObject sender)
        {
            this.startCurrentMachine();
        }

        /// <summary>
        /// The snapshot flow runs in order: fetch the names, let the user pick one in a sheet,
        /// confirm, send the command, report the return code and refresh the list. Cancelling any
        /// step stops the flow.
        /// </summary>
        [Action("mnuDeleteSnapshotClick:")]
        private void delete_snapshot_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            var snapshots = this.getSnapshots(selectedMachine.ElementName);

            if (snapshots == null || snapshots.Length == 0)
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.NoSnapshotCouldBeFound, View.Window.ToIWindow());
                return;
            }

            // A one-column table whose column name is the localized snapshot label. The same label
            // is used later to read the chosen row.
            var model = new DataTable();
            model.Columns.Add(UIResources.lblSnapshot);

            snapshots.ForEach(x => model.Rows.Add(x));
            var list = new SelectFromListViewController(model, new[] {
                new ColumnBinding{DataPropertyName = UIResources.lblSnapshot, HeaderText = UIResources.lblSnapshot, Name = "snapshotName", Width = 400 }
            });

            if (DialogHelper.RunSheetForController(list, View.Window) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var currentSnapshot = list.ListModel.CurrentRow[UIResources.lblSnapshot] as string;

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.DeleteHyperVMachineSnapshot, View.Window.ToIWindow()) == true)
            {
                HyperVReturnCodeResult result = null;
                try
                {
                    // Reserved_32769 is passed as the requested state along with the chosen
                    // snapshot name.
                    result = RemoteCommandManager.Execute<HyperVReturnCodeResult, HyperVSnapshotDeleteParameters>(Connection, RemoteCommands.HyperVSnapshotDelete, this.getConnectionContext(), new HyperVSnapshotDeleteParameters() { HyperVVersion = hyperVVersion, MachineElementName = selectedMachine.ElementName, RequestedState = HyperVRequestedState.Reserved_32769, Snapshot = currentSnapshot });
                }
                catch (Exception ex)
                {
                    var logError = LogManager.LogSilentError(ex, true);
                }

                manageHyperVReturnCode(result, selectedMachine.ElementName, MsgResources.TheSnapshotWasSuccessfullyDeleted, MsgResources.DeleteSnapshotFailed, MsgResources.DeleteSnapshotFailedWithErrorX, this.View.Window);

                this.RefreshData();
            }
        }

        /// <summary>
        /// true makes createConnection use CreateConnectionInstance when no template applies. The
        /// result is added as a sub-connection of the host connection.
        /// </summary>
        [Action("mnuNewClick:")]
        private void new_vm_Click(NSObject sender)
        {
            var newRdpConnection = this.createConnection(false, true);

            if (newRdpConnection == null)
            {
                return;
            }

            var result = Kernel.ActionService.AddSubConnection(this.Connection, newRdpConnection, true);
        }

        [Action("mnuPauseClick:")]
        private void pause_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.PauseHyperVMachine, View.Window.ToIWindow()) == true)
            {
                this.setHyperVMachineState(selectedMachine.ElementName, HyperVRequestedState.Paused);
                this.RefreshData();
            }
        }

        /// <summary>
        /// Requests a thumbnail sized by the options. The image is shown in a sheet and disposed by
        /// the using block once the sheet returns.
        /// </summary>
        [Action("mnuPreviewClick:")]
        private void preview_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            NSImage image = null;

            try
            {
                var result = RemoteCommandManager.Execute<HyperVGetThumbnailResult, HyperVGetThumbnailParameters>(Connection, RemoteCommands.HyperVGetThumbnail, this.getConnectionContext(), new HyperVGetThumbnailParameters() { Height = OptionManager.Options.VirtualMachineThumbnailHeight, HyperVVersion = hyperVVersion, MachineElementName = selectedMachine.ElementName, Width = OptionManager.Options.VirtualMachineThumbnailWidth });

                if (result != null)
                {
                    image = result.GetNSImage();
                }
            }
            catch (Exception ex)
            {
                var logError = LogManager.LogSilentError(ex, true);
            }

            if (image != null)
            {
                using (image)
                {
                    var imageController = new ViewImageViewController(image);
                    var r = DialogHelper.RunSheetForController(imageController, View.Window);
                }
            }
        }

        /// <summary>
        /// Unlike delete and restore, renaming asks for no confirmation. A second sheet, pre-filled
        /// with the current name, collects the new name, and an empty name cancels.
        /// </summary>
        [Action("mnuRenameSnapshotClick:")]
        private void rename_snapshot_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            var snapshots = this.getSnapshots(selectedMachine.ElementName);

            if (snapshots == null || snapshots.Length == 0)
            {
                // This warning is passed false instead of the window, unlike the delete flow.
                Kernel.UIService.ShowWarningMessage(MsgResources.NoSnapshotCouldBeFound, false);
                return;
            }

            var model = new DataTable();
            model.Columns.Add(UIResources.lblSnapshot);

            var previousNameList = snapshots.ForEach(x => model.Rows.Add(x));
            var list = new SelectFromListViewController(model, new[] {
                new ColumnBinding{DataPropertyName = UIResources.lblSnapshot, HeaderText = UIResources.lblSnapshot, Name = "snapshotName", Width = 400 }
            });

            if (DialogHelper.RunSheetForController(list, View.Window) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var currentSnapshot = list.ListModel.CurrentRow[UIResources.lblSnapshot] as string;

            var controller = new NewNameViewController(UIResources.lblRenameSnapshot, null, ImageResources.DashboardNewLarge);
            controller.TextValue = currentSnapshot;
            if (DialogHelper.RunSheetForController(controller, View.Window) != System.Windows.Forms.DialogResult.OK || string.IsNullOrEmpty(controller.TextValue))
            {
                return;
            }

            HyperVReturnCodeResult result = null;
            try
            {
                result = RemoteCommandManager.Execute<HyperVReturnCodeResult, HyperVSnapshotRenameParameters>(Connection, RemoteCommands.HyperVSnapshotRename, this.getConnectionContext(), new HyperVSnapshotRenameParameters() { HyperVVersion = hyperVVersion, MachineElementName = selectedMachine.ElementName, NewSnapshotName = controller.TextValue, RequestedState = HyperVRequestedState.Reserved_32769, Snapshot = currentSnapshot });
            }
            catch (Exception ex)
            {
                var logError = LogManager.LogSilentError(ex, true);
            }

            manageHyperVReturnCode(result, selectedMachine.ElementName, MsgResources.TheSnapshotWasSuccessfullyRenamed, MsgResources.RenameSnapshotFailed, MsgResources.RenameSnapshotFailedWithErrorX, this.View.Window);

            // The list is refreshed even when the rename failed.
            this.RefreshData();
        }

        [Action("mnuRestoreSnapshotClick:")]
        private void restore_snapshot_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            var snapshots = this.getSnapshots(selectedMachine.ElementName);

            if (snapshots == null || snapshots.Length == 0)
            {
                Kernel.UIService.ShowWarningMessage(MsgResources.NoSnapshotCouldBeFound, false);
                return;
            }

            var model = new DataTable();
            model.Columns.Add(UIResources.lblSnapshot);

            var previousNameList = snapshots.ForEach(x => model.Rows.Add(x));
            var list = new SelectFromListViewController(model, new[] {
                new ColumnBinding{DataPropertyName = UIResources.lblSnapshot, HeaderText = UIResources.lblSnapshot, Name = "snapshotName", Width = 400 }
            });

            if (DialogHelper.RunSheetForController(list, View.Window) != System.Windows.Forms.DialogResult.OK)
            {
                return;
            }

            var currentSnapshot = list.ListModel.CurrentRow[UIResources.lblSnapshot] as string;

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.RestoreHyperVMachineSnapshot, View.Window.ToIWindow()) == true)
            {
                HyperVReturnCodeResult result = null;
                try
                {
                    result = RemoteCommandManager.Execute<HyperVReturnCodeResult, HyperVSnapshotApplyParameters>(Connection, RemoteCommands.HyperVSnapshotApply, this.getConnectionContext(), new HyperVSnapshotApplyParameters() { HyperVVersion = hyperVVersion, MachineElementName = selectedMachine.ElementName, RequestedState = HyperVRequestedState.Reserved_32769, Snapshot = currentSnapshot });
                }
                catch (Exception ex)
                {
                    var logError = LogManager.LogSilentError(ex, true);
                }

                manageHyperVReturnCode(result, selectedMachine.ElementName, MsgResources.TheSnapshotWasSuccessfullyApplied, MsgResources.ApplySnapshotFailed, MsgResources.ApplySnapshotFailedWithErrorX, this.View.Window);

                this.RefreshData();
            }
        }

        /// <summary>
        /// Save sends Reserved_32769 as the requested state through the same path as the other
        /// power actions.
        /// </summary>
        [Action("mnuSaveClick:")]
        private void save_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.SaveHyperVMachine, View.Window.ToIWindow()) == true)
            {
                this.setHyperVMachineState(selectedMachine.ElementName, HyperVRequestedState.Reserved_32769);
                this.RefreshData();
            }
        }

        [Action("mnuSaveSnapshotClick:")]
        private void save_snapshot_vm_Click(NSObject sender)
        {
            var selectedMachine = this.CurrentVirtualMachine;

            if (selectedMachine == null)
            {
                return;
            }

            if (Kernel.UIService.ShowConfirmationMessage(MsgResources.SaveHyperVMachineSnapshot, View.Window.ToIWindow()) == true)
            {
                HyperVReturnCodeResult result = null;
                try
                {
                    result = RemoteCommandManager.Execute<HyperVReturnCodeResult, HyperVSnapshotCreateParameters>(Connection, RemoteCommands.HyperVSnapshotCreate, this.getConnectionContext(), new HyperVSnapshotCreateParameters() { HyperVVersion = this.hyperVVersion, MachineElementName = selectedMachine.ElementName, RequestedState = HyperVRequestedState.Reserved_32769 });
                }
                catch (Exception ex)
                {
                    var logError = LogManager.LogSilentError(ex, true);
                }

                manageHyperVReturnCode(result, selectedMachine.ElementName, MsgResources.TheSnapshotWasSuccessfullyCreated, MsgResources.CreateSnapshotFailed, MsgResources.CreateSnapshotFailedWithErrorX, this.View.Window);
                this.RefreshData();
            }
        }

        /// <summary>
        /// Pressing Enter in the host field fetches the list again.
        /// </summary>
        [Action("txtHostEnterKeyPressed:")]
        private void txtHostEnterKeyPressed(NSObject sender)
        {
            this.RefreshData();
        }

        #endregion

        /// <summary>
        /// Keeps the targeted machine in step with the context menu. Opening the menu recomputes
        /// the states at once. Closing the menu defers the update through the 250 ms debounce.
        /// </summary>
        private class VirtualMachinesMenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedHyperVVirtualMachinesViewController _controller;
            public VirtualMachinesMenuDelegate(EmbeddedHyperVVirtualMachinesViewController controller)
            {
                this._controller = controller;
            }
            public override void MenuDidClose(NSMenu menu)
            {
                this._controller.DelayedSetControlStates();
            }

            /// <summary>
            /// Highlighting a menu item does not change the control states.
            /// </summary>
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            public override void MenuWillOpen(NSMenu menu)
            {
                this._controller.SetControlStates();
            }
        }
    }
}
