/*
 * Shows the virtual machines on one VMware server in a table, with toolbar buttons for power,
 * guest, console and new-connection actions. Setup checks the server and credentials, then starts
 * a background task that creates the VMwareClient and calls LoadItems. LoadItems stores the
 * server's list in Results and rebuilds the ArrayContent rows in ItemsController through
 * ThreadManager.Invoke. The button states come from KVO-exported flags, which SetControlStates and
 * RowSelectionDidChange recompute from Results for the selected VM id. A repeating timer and the
 * refresh button run LoadItems again, and single-VM actions update only that VM's entry in Results
 * and its row through RefreshVm.
 */
using AppKit;
using Client;
using Client.Controls;
using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Extensions;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Linq;
using Foundation;
using System;
using System.Collections.Generic;
using System.Timers;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using VimApi;
using Daldevel.VMware;
using System.Threading.Tasks;
using Daldevel.RemoteDesktopManager.Forms;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Controller for the embedded VMware console view; the Register name exposes the class to the
    /// Objective-C runtime under that name, so native code and nibs can create it.
    /// </summary>
    [Register("EmbeddedVMwareConsoleViewController")]
    public class EmbeddedVMwareConsoleViewController : BaseEmbeddedViewController
    {
        /// <summary>
        /// The toolbar buttons are created in AwakeFromNib, and the bindings made there decide
        /// whether each one is enabled or hidden.
        /// </summary>
        private NSButton btOpen;
        private NSButton btOpenVMRC;
        private NSButton btPowerOff;
        private NSButton btStart;
        private NSButton btRefresh;
        private NSButton btRestart;
        private NSButton btShutdown;
        private NSButton btSuspend;

        /// <summary>
        /// Used by the Objective-C runtime when the native side creates the controller around an
        /// existing handle.
        /// </summary>
        public EmbeddedVMwareConsoleViewController(IntPtr handle) : base(handle)
        {           
        }

        /// <summary>
        /// Builds the controller from a connection result and hands the Mac theme string to the
        /// base class.
        /// </summary>
        public EmbeddedVMwareConsoleViewController(EmbeddedConnectionResult result) : base(result, Strings.MacTheme)
        {           
        }

        /// <summary>
        /// Toolbar that hosts the action buttons added in AwakeFromNib.
        /// </summary>
        [Outlet]
        private ActionBar abVMActions { get; set; }

        /// <summary>
        /// Holds the ArrayContent rows on display; ArrangedObjects gives the rows in table order,
        /// which ClickedRow indexes into.
        /// </summary>
        [Outlet]
        private NSArrayController ItemsController { get; set; }

        [Outlet]
        private NSTableView ItemsTable { get; set; }        

        [Outlet]
        private NSProgressIndicator loadingSpinner { get; set; }

        /// <summary>
        /// Opens a console for a VM through a VMRC connection built on the fly from this
        /// connection's VMware settings; connectToVm also calls it.
        /// </summary>
        [Action("RowDoubleClick:")]
        private void RowDoubleClick(NSObject sender)
        {
            // A row picked by right-click or double-click (ClickedRow >= 0) wins over the table
            // selection; the first selected object is the fallback.
            ArrayContent selectedRow = null;
            if (ItemsTable.ClickedRow >= 0)
            {
                selectedRow = (ItemsController.ArrangedObjects()[(int)ItemsTable.ClickedRow] as ArrayContent);
            }

            if (selectedRow == null)
            {
                if (ItemsController.SelectedObjects.Any())
                    selectedRow = ItemsController.SelectedObjects[0] as ArrayContent;
            }

            if (selectedRow != null)
            {
                // The new connection gets the server and credentials from this connection's VMWare
                // settings, plus the VM's id and name from the row.
                var connection = ConnectionManager.CreateConnectionDynamicInstance(ConnectionType.VMRC, false);
                // The console opens embedded only when this connection's VMware console category
                // is VMRC.
                connection.OpenEmbedded = this.Connection.VMWare.VMWareCategory == VMWareConsoleCategory.VMRC;
                connection.Name = selectedRow.name;
                connection.VMRC.Hostname = this.Connection.VMWare.Server;
                connection.VMRC.UserName = this.Connection.VMWare.UserName;
                connection.VMRC.Password = this.Connection.VMWare.Password;
                connection.VMRC.VMWareConsole = VMWareConsoleType.WebBrowser;
                connection.VMRC.VMid = selectedRow.id;

                var result = ConnectionManager.OpenConnection(connection, OpenConnectionMode.Default);
            }
        }

        /// <summary>
        /// Disposes the native outlet objects and sets each property to null; the null checks let a
        /// second call do nothing.
        /// </summary>
        private void CleanupObjects()
        {
            if (abVMActions != null)
            {
                abVMActions.Dispose();
                abVMActions = null;
            }

            if (ItemsController != null)
            {
                ItemsController.Dispose();
                ItemsController = null;
            }

            if (ItemsTable != null)
            {
                ItemsTable.Dispose();
                ItemsTable = null;
            }

            if (loadingSpinner != null)
            {
                loadingSpinner.Dispose();
                loadingSpinner = null;
            }
        }

        /// <summary>
        /// Returns the base view cast to EmbeddedVMwareConsoleView; the cast throws if the view is
        /// of another type.
        /// </summary>
        public new EmbeddedVMwareConsoleView View
        {
            get
            {
                return (EmbeddedVMwareConsoleView)base.View;
            }
        }

        /// <summary>
        /// KVO-exported switch that is stored in the application options rather than in this
        /// controller.
        /// </summary>
        [Export("autoRefresh")]
        bool AutoRefresh
        {
            get
            {
                return OptionManager.Options.AutoRefreshVMwareHostSystem;
            }
            set
            {
                // Writing the option and then the timer between the KVO change calls turns the
                // 30-second auto-refresh on or off at once.
                WillChangeValue("autoRefresh");
                OptionManager.Options.AutoRefreshVMwareHostSystem = value;
                RefreshTimerSetValue();
                DidChangeValue("autoRefresh");
            }

        }

        /// <summary>
        /// Set on a background task in Setup; the list and VM actions all go through it.
        /// </summary>
        private VMwareClient Client { get; set; }

        private string filter;

        /// <summary>
        /// Table filter text; the stored value is lower-cased, so matching ignores case. For
        /// example, "Web" becomes "web" and matches a VM named "WebServer01".
        /// </summary>
        [Export("filter")]
        string Filter
        {
            get { return filter; }
            set
            {
                WillChangeValue("filter");
                if (value != null)
                {
                    this.filter = value.ToLower();
                }
                else
                {
                    this.filter = null;
                }                
                // Rebuilds the rows from the cached Results at once, without asking the server
                // again.
                InternalFilter();
                DidChangeValue("filter");
            }
        }

        private bool hasGuestToolsRunning;

        /// <summary>
        /// Whether guest-level actions (restart and shutdown) apply. A clicked row is computed live
        /// from Results; otherwise the stored flag counts only while something is selected, and
        /// with nothing selected the value is false.
        /// </summary>
        [Export("hasGuestToolsRunning")]
        bool HasGuestToolsRunning
        {
            get
            {
                var position = ItemsTable.ClickedRow;
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                    return GuestToolsRunning(selectedRow.id);
                }

                if (selectedRow == null && ItemsController.SelectedObjects.Any())
                    return hasGuestToolsRunning;

                return false;
            }
            set
            {
                WillChangeValue("hasGuestToolsRunning");
                hasGuestToolsRunning = value;
                DidChangeValue("hasGuestToolsRunning");
            }
        }

        private bool hasSelection;

        /// <summary>
        /// True whenever a row is clicked, otherwise the flag that RowSelectionDidChange sets;
        /// btOpenVMRC's enabled state is bound to it.
        /// </summary>
        [Export("hasSelection")]
        private bool HasSelection
        {
            get
            {
                if (ItemsTable.ClickedRow >= 0)
                    return true;

                return this.hasSelection;
            }
            set
            {
                WillChangeValue("hasSelection");
                this.hasSelection = value;
                DidChangeValue("hasSelection");
            }
        }

        private bool isLoadingVMRC;

        /// <summary>
        /// KVO flag bound to btOpen's hidden state.
        /// </summary>
        [Export("isLoadingVMRC")]
        private bool IsLoadingVMRC
        {
            get
            {
                return isLoadingVMRC;
            }
            set
            {
                WillChangeValue("isLoadingVMRC");
                isLoadingVMRC = value;
                DidChangeValue("isLoadingVMRC");
            }
        }

        private bool isPoweredOn;

        /// <summary>
        /// For a clicked row, computed live from that VM's status in Results; otherwise the stored
        /// flag set by SetControlStates. Bound to the enabled state of the start, power-off,
        /// suspend and connect buttons.
        /// </summary>
        [Export("isPoweredOn")]
        private bool IsPoweredOn
        {
            get
            {
                var position = ItemsTable.ClickedRow;
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                    return PoweredOn(selectedRow.id);
                }

                return selectedRow == null && isPoweredOn;
            }
            set
            {
                WillChangeValue("isPoweredOn");
                isPoweredOn = value;
                DidChangeValue("isPoweredOn");
            }
        }

        private bool isRefreshing;

        /// <summary>
        /// True while a list load is pending; the timer and the refresh button check it so that
        /// loads do not overlap, and btRefresh is enabled only while it is false.
        /// </summary>
        [Export("isRefreshing")]
        bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }
            set
            {
                WillChangeValue("isRefreshing");
                isRefreshing = value;
                DidChangeValue("isRefreshing");
            }
        }

        /// <summary>
        /// Id of the VM selected in the table, or an empty string when nothing is;
        /// SetControlStates, newVMRC and FocusLastSelected read it.
        /// </summary>
        private string lastSelectedId;
        private string LastSelectedId
        {
            get { return lastSelectedId; }
            set { lastSelectedId = value; }
        }

        /// <summary>
        /// System.Timers.Timer created in Setup; its Elapsed event is raised on a thread-pool
        /// thread, not on the UI thread.
        /// </summary>
        private Timer refreshTimer;

        private Timer RefreshTimer
        {
            get { return refreshTimer; }
            set { refreshTimer = value; }
        }

        /// <summary>
        /// The last list fetched from the server. Filtering, id lookups and the power-state checks
        /// all read it, and RefreshVm replaces single entries in it.
        /// </summary>
        private List<VMwareResult> results;

        private List<VMwareResult> Results
        {
            get { return results; }
            set { results = value; }
        }

        /// <summary>
        /// Adds the eight action buttons to the toolbar, each with the selector of its Export
        /// handler in this class, then binds their states to the KVO flags below.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            this.abVMActions.TranslatesAutoresizingMaskIntoConstraints = false;
            btStart = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("powerOnVM:"), Resources.OpenedTemplate, UIResources.butPowerOn);
            btPowerOff = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("powerOffVM:"), Resources.StopServiceTemplate, UIResources.butPowerOff);
            btSuspend = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("suspendVM:"), Resources.SuspendServiceTemplate, UIResources.butSuspend);
            btShutdown = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("shutdownGuest:"), Resources.ShutdownTemplate, UIResources.butShutDownGuest);
            btRestart = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("restartGuest:"), Resources.RestartTemplate, UIResources.butRestartGuest);
            btOpen = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("connectToVm:"), Resources.ConnectTemplate, UIResources.butConnect);
            btOpenVMRC = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("newVMRC:"), Resources.VMRCTemplate, UIResources.butNew);
            btRefresh = this.abVMActions.AddActionButton(this, new ObjCRuntime.Selector("refreshVMs:"), NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.butRefresh);

            // Selection changes update LastSelectedId and the state flags through
            // RowSelectionDidChange.
            this.ItemsTable.SelectionDidChange += RowSelectionDidChange;

            // The negate-boolean transformer flips the bound value: start is enabled only when the
            // VM is not powered on.
            btStart.Bind("enabled", this, "isPoweredOn", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));
            btStart.Bind("hidden", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btStart.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            // Power-off, suspend and connect use isPoweredOn as is, so they are enabled only for a
            // running VM.
            btPowerOff.Bind("enabled", this, "isPoweredOn", ObjectHelper.NSDictionaryEmpty);
            btPowerOff.Bind("hidden", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btPowerOff.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            // Restart and shutdown need guest tools running on a powered-on VM, as
            // GuestToolsRunning checks.
            btRestart.Bind("enabled", this, "hasGuestToolsRunning", ObjectHelper.NSDictionaryEmpty);
            btRestart.Bind("hidden", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btRestart.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            btShutdown.Bind("enabled", this, "hasGuestToolsRunning", ObjectHelper.NSDictionaryEmpty);
            btShutdown.Bind("hidden", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btShutdown.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            btSuspend.Bind("enabled", this, "isPoweredOn", ObjectHelper.NSDictionaryEmpty);
            btSuspend.Bind("hidden", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btSuspend.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            btOpen.Bind("enabled", this, "isPoweredOn", ObjectHelper.NSDictionaryEmpty);
            btOpen.Bind("hidden", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btOpen.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));
            // btOpen alone also ties its hidden binding to isLoadingVMRC.
            btOpen.Bind("hidden", this, "isLoadingVMRC", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            // Creating a VMRC connection is enabled only while a row is selected or clicked.
            btOpenVMRC.Bind("enabled", this, "hasSelection", ObjectHelper.NSDictionaryEmpty);
            btOpenVMRC.Bind("hidden", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));

            // Refresh is enabled only while no load is pending.
            btRefresh.Bind("enabled", this, "isRefreshing", NSDictionary.FromObjectAndKey(global::Client.AppkitConstants.NSNegateBooleanTransformerName, global::Client.AppkitConstants.NSValueTransformerNameBindingOption));
        }

        /// <summary>
        /// Recomputes the power and guest-tools flags from Results for the remembered VM; their
        /// setters raise KVO notifications, and these update the bound buttons.
        /// </summary>
        public override void SetControlStates()
        {
            base.SetControlStates();

            // With no remembered id the flags keep their last values.
            if (!String.IsNullOrEmpty(LastSelectedId))
            {
                IsPoweredOn = PoweredOn(LastSelectedId);
                HasGuestToolsRunning = GuestToolsRunning(LastSelectedId);
            }
        }

        /// <summary>
        /// Checks the VMware settings, asks for missing credentials, starts the refresh timer and
        /// begins the first load in the background. Every path ends in base.Setup.
        /// </summary>
        public override bool Setup(Connection connection, OpenConnectionMode openConnectionMode)
        {
            var vmwareConnection = connection.VMWare;
            // Marked as refreshing before any checks, so the bound buttons reflect a load in
            // progress from the start.
            IsRefreshing = true;
            // Without a server name no client is created and no load starts.
            if (string.IsNullOrEmpty(vmwareConnection.Server))
            {
                MessageBox.Show(MsgResources.CouldNotConnectToVMwareServer);
                return base.Setup(connection, openConnectionMode);
            }

            // A login sheet opens when either the user name or the password is empty.
            if (string.IsNullOrEmpty(vmwareConnection.UserName) || string.IsNullOrEmpty(vmwareConnection.Password))
            {
                var login = new LoginUsernamePasswordViewController(vmwareConnection.UserName, vmwareConnection.Password, UIResources.FrmVMWareLogin_WizardTitle, Managers.ImageResources.SessionVMWareConsoleLarge);
                var diagResult = DialogHelper.RunSheetForController(login);

                // Cancelling, or confirming with both fields empty, closes the view instead of
                // connecting.
                if ((String.IsNullOrEmpty(login.Username) && String.IsNullOrEmpty(login.Password)) || diagResult != System.Windows.Forms.DialogResult.OK)
                {
                    Close();
                    return base.Setup(connection, openConnectionMode);
                }

                // The entered credentials are written back to the connection's VMware settings,
                // and the client uses them.
                vmwareConnection.UserName = login.Username;
                vmwareConnection.Password = login.Password;
            }

            loadingSpinner.StartAnimation(this);

            // 30000 ms gives a reload every 30 seconds while enabled; AutoReset makes it repeat,
            // and the AutoRefresh setter can switch it later.
            RefreshTimer = new Timer(30000);
            RefreshTimer.Elapsed += RefreshTimerElapsed;
            RefreshTimer.AutoReset = true;
            RefreshTimer.Enabled = OptionManager.Options.AutoRefreshVMwareHostSystem;

            // The client is created inside the task, so connecting and fetching the list happen
            // off the calling thread; LoadItems then moves the UI work back through
            // ThreadManager.Invoke.
            Task.Run(() =>
            {
                Client = new VMwareClient(vmwareConnection.Server, vmwareConnection.UserName, vmwareConnection.Password);
                LoadItems();
            });

            return base.Setup(connection, openConnectionMode);
        }

        /// <summary>
        /// Guest memory in use as a whole percent of the configured memory. Example: 512 MB used of
        /// 2048 MB gives 512 / 2048 * 100 = 25; 1000 of 3000 gives 33.33, which Convert.ToInt32
        /// rounds to 33.
        /// </summary>
        private static int CalculatePercentage(VMwareResult result)
        {
            // Both values are read as float, so the division is not integer division and a zero
            // size does not throw DivideByZeroException.
            float memUsage = result.QuickStats.guestMemoryUsage;
            float memMb = result.ConfigSummary.memorySizeMB;

            try
            {
                return Convert.ToInt32((memUsage / memMb) * 100);
            }
            catch (OverflowException)
            {
                // A zero memory size gives infinity or NaN, Convert.ToInt32 throws
                // OverflowException for both, and the result shown is 0.
                return 0;
            }
        }

        /// <summary>
        /// Rebuilds the table from the cached Results using the current filter, without contacting
        /// the server.
        /// </summary>
        private void InternalFilter()
        {
            // Every arranged row is removed first, so the table never mixes old and new rows.
            var removeRange = new NSRange(0, (int)ItemsController.ArrangedObjects().Length);
            ItemsController.Remove(NSIndexSet.FromNSRange(removeRange));
            var toFilter = this.Results;

            // With no cached results the table is left empty.
            if (toFilter == null || toFilter.Count == 0)
                return;

            // A VM matches when its name or its .vmx path contains the lower-cased filter text.
            if (!String.IsNullOrEmpty(filter))
                toFilter = toFilter.Where(vm => vm.Name.ToLower().Contains(filter) || vm.ConfigSummary.vmPathName.ToLower().Contains(filter)).ToList();

            // Each row copies its display values from the VM; numbers become strings and the power
            // and tools states become images and localized text.
            toFilter.ForEach(vm =>
            {
                int memPercent = CalculatePercentage(vm);

                ItemsController.AddObject(new ArrayContent
                {
                    id = vm.Id,
                    note = vm.Note,
                    name = vm.Name,
                    cpuUsageMhz = vm.QuickStats.overallCpuUsage.ToString(),
                    hostMemoryMb = vm.QuickStats.hostMemoryUsage.ToString(),
                    powerImage = PowerImage(vm.Status),
                    status = VmPowerState(vm.Status),
                    guestImage = GuestImage(vm.GuestSummary),
                    guestMemoryPercent = memPercent.ToString(),
                    guestToolTip = GuestToolTip(vm.GuestSummary),
                    path = vm.ConfigSummary.vmPathName,
                });
            });

            // The remembered id is cleared before FocusLastSelected, so no row is selected again
            // after filtering.
            LastSelectedId = String.Empty;   
            FocusLastSelected();
        }

        /// <summary>
        /// Toolbar connect action; same behavior as double-clicking the row.
        /// </summary>
        [Export("connectToVm:")]
        private void connectToVm(NSObject sender)
        {
            RowDoubleClick(sender);
        }

        /// <summary>
        /// Picks the tools status icon. "Not installed" is checked first and wins; then "running";
        /// every other combination, including tools installed but not running, gets the out-of-date
        /// icon.
        /// </summary>
        private NSImage GuestImage(VirtualMachineGuestSummary guest)
        {
            if (guest.toolsVersionStatus2 == "guestToolsNotInstalled")
            {
                return Managers.ImageResources.StatusVMToolsNotReadySmall;
            }

            if (guest.toolsRunningStatus == "guestToolsRunning")
            {
                return Managers.ImageResources.StatusVMToolsReadySmall;
            }

            return Managers.ImageResources.StatusVMToolsOutOfDateSmall;
        }

        /// <summary>
        /// Tooltip text chosen by the same checks, in the same order, as GuestImage.
        /// </summary>
        private string GuestToolTip(VirtualMachineGuestSummary guest)
        {
            if (guest.toolsVersionStatus2 == "guestToolsNotInstalled")
            {
                return BusinessResources.VirtualMachineToolsVersionStatus_guestToolsNotInstalled;
            }

            if (guest.toolsRunningStatus == "guestToolsRunning")
            {
                return BusinessResources.VirtualMachineToolsRunningStatus_guestToolsRunning;
            }

            return BusinessResources.VirtualMachineToolsVersionStatus_guestToolsNeedUpgrade;
        }       

        /// <summary>
        /// Runs off the UI thread: fetches the VM list from the server, then rebuilds the rows
        /// through ThreadManager.Invoke. Called from Setup, from the timer and from the refresh
        /// button.
        /// </summary>
        private void LoadItems()
        {
            try
            {                
                // Results is replaced before the UI work runs, so lookups by id then see the new
                // list.
                Results = this.Client.GetVMList();

                // Same rebuild as InternalFilter, but LastSelectedId is kept, so the previously
                // selected VM is selected again by id after a refresh.
                ThreadManager.Invoke(() =>
                {                    
                    var removeRange = new NSRange(0, (int)ItemsController.ArrangedObjects().Length);
                    ItemsController.Remove(NSIndexSet.FromNSRange(removeRange));
                    var toFilter = this.Results;

                    if (!String.IsNullOrEmpty(filter))
                        toFilter = toFilter.Where(vm => vm.Name.ToLower().Contains(filter) || vm.ConfigSummary.vmPathName.ToLower().Contains(filter)).ToList();

                    toFilter.ForEach(vm =>
                    {
                        int memPercent = CalculatePercentage(vm);

                        ItemsController.AddObject(new ArrayContent
                        {
                            id = vm.Id,
                            note = vm.Note,
                            name = vm.Name,
                            cpuUsageMhz = vm.QuickStats.overallCpuUsage.ToString(),
                            hostMemoryMb = vm.QuickStats.hostMemoryUsage.ToString(),
                            powerImage = PowerImage(vm.Status),
                            status = VmPowerState(vm.Status),
                            guestImage = GuestImage(vm.GuestSummary),
                            guestMemoryPercent = memPercent.ToString(),
                            guestToolTip = GuestToolTip(vm.GuestSummary),
                            path = vm.ConfigSummary.vmPathName,
                        });
                    });

                    FocusLastSelected();
                });
            }
            catch (Exception ex)
            {
                // After a failed load the timer is switched off, so auto-refresh does not keep
                // retrying; the error is logged and a message shown.
                ThreadManager.Invoke(() =>
                {
                    if (RefreshTimer != null)
                    {
                        RefreshTimer.Enabled = false;
                    }
                    LogManager.LogError(ex.Message);
                    MessageBox.Show(MsgResources.CouldNotLoadVirtualMachines);
                });
            }
            finally
            {
                // Runs on success and on failure: clears the refreshing flag, which re-enables
                // refresh, and stops the spinner.
                ThreadManager.Invoke(() =>
                {
                    IsRefreshing = false;
                    loadingSpinner.StopAnimation(this);
                });
            }
        }

        /// <summary>
        /// Builds a VMRC connection for the chosen VM and saves it, after a dialog asks where it
        /// goes.
        /// </summary>
        [Export("newVMRC:")]
        private void newVMRC(NSObject sender)
        {
            try
            {
                VMwareResult vm = null;

                // The VM is fetched fresh from the server by id rather than taken from the cached
                // Results.
                var position = ItemsTable.ClickedRow;
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                    vm = this.Client.GetVM(selectedRow.id);
                }

                // When no row was right-clicked, the remembered selection id is used.
                if (vm == null && !String.IsNullOrEmpty(LastSelectedId))
                {
                    vm = this.Client.GetVM(LastSelectedId);
                }

                // With no VM found or no current connection nothing is created.
                if (vm == null) return;

                var currentConnection = this.Connection;
                if (currentConnection == null) return;

                var newConnection = ConnectionManager.CreateConnectionInstance(ConnectionType.VMRC, false);
                newConnection.Name = vm.Name;

                // Credentials extracted from the current connection come first; the VMware
                // settings fill in a user name or password that is empty.
                newConnection.VMRC.UserName = ConnectionManager.ExtractUserName(currentConnection, true);
                newConnection.VMRC.Password = ConnectionManager.ExtractPassword(currentConnection, true);

                if (String.IsNullOrEmpty(newConnection.VMRC.UserName))
                    newConnection.VMRC.UserName = Connection.VMWare.UserName;

                if (String.IsNullOrEmpty(newConnection.VMRC.Password))
                    newConnection.VMRC.Password = Connection.VMWare.Password;

                // Unlike RowDoubleClick, the host comes from the current connection's Host and not
                // from the VMware server setting.
                newConnection.VMRC.Hostname = currentConnection.Host;
                newConnection.VMRC.VMName = vm.Name;
                newConnection.VMRC.VMid = vm.Id;
                newConnection.VMRC.VMWareConsole = VMWareConsoleType.WebBrowser;

                var dialog = new NewItemTypeSelectionViewController { CurrentConnectionName = currentConnection.NameExpanded };
                var dialogResult = DialogHelper.RunSheetForController(dialog);

                // None adds the connection at top level, OK adds it as a sub-connection of this
                // one, and any other result discards it.
                switch (dialogResult)
                {
                    case System.Windows.Forms.DialogResult.None:
                        ActionManager.AddConnection(newConnection, true, true, false);
                        break;
                    case System.Windows.Forms.DialogResult.OK:
                        ActionManager.AddSubConnection(Connection, newConnection, true);
                        break;
                    default:                        
                        break;
                }
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Asks for confirmation, then powers off the clicked or first selected VM and refreshes
        /// its row once the server task completes.
        /// </summary>
        [Export("powerOffVM:")]
        private void powerOffVM(NSObject sender)
        {
            // ClickedRow is read before the modal question and used after it.
            var position = ItemsTable.ClickedRow;
            var result = MessageBox.ShowQuestionResourcesYesNo(MsgResources.PowerOffVMwareVirtualMachines);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                }

                if (selectedRow == null)
                {
                    if (ItemsController.SelectedObjects.Any())
                        selectedRow = ItemsController.SelectedObjects[0] as ArrayContent;
                }

                if (selectedRow != null)
                {
                    // The VM is looked up in the cached Results by the row's id.
                    var vm = Results.FirstOrDefault(a => a.Id == selectedRow.id);              
                    try
                    {
                        // UntilTaskComplete receives RefreshVm as its callback, so the row is
                        // updated only after the power-off task completes.
                        var task = this.Client.PowerOffVM(vm);
                        this.Client.UntilTaskComplete(task, () => RefreshVm(vm));
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Same flow as powerOffVM, but the VM is powered on.
        /// </summary>
        [Export("powerOnVM:")]
        private void powerOnVM(NSObject sender)
        {
            var position = ItemsTable.ClickedRow;
            var result = MessageBox.ShowQuestionResourcesYesNo(MsgResources.PowerOnVMwareVirtualMachines);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                }

                if (selectedRow == null)
                {
                    if (ItemsController.SelectedObjects.Any())
                        selectedRow = ItemsController.SelectedObjects[0] as ArrayContent;
                }

                if (selectedRow != null)
                {
                    var vm = Results.FirstOrDefault(a => a.Id == selectedRow.id);                    
                    try
                    {
                        var task = this.Client.PowerOnVM(vm);
                        this.Client.UntilTaskComplete(task, () => RefreshVm(vm));
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Icon for a power state; any state other than powered on or suspended gets the plain VM
        /// icon, the same as powered off.
        /// </summary>
        private NSImage PowerImage(VirtualMachinePowerState powerState)
        {            
            switch (powerState)
            {
                case VirtualMachinePowerState.poweredOn:                    
                    return Managers.ImageResources.StatusVMwarePoweredOnSmall;

                case VirtualMachinePowerState.poweredOff:                    
                    return Managers.ImageResources.StatusVMwareVirtualMachineSmall;

                case VirtualMachinePowerState.suspended:
                    return Managers.ImageResources.StatusVMwareSuspendedSmall;

                default:                    
                    return Managers.ImageResources.StatusVMwareVirtualMachineSmall;
            }
        }

        /// <summary>
        /// Localized power state text; states not listed show as powered off.
        /// </summary>
        private string VmPowerState(VirtualMachinePowerState powerState)
        {
            switch (powerState)
            {
                case VirtualMachinePowerState.poweredOn:                    
                    return BusinessResources.VirtualMachinePowerState_poweredOn;

                case VirtualMachinePowerState.poweredOff:                    
                    return BusinessResources.VirtualMachinePowerState_poweredOff;

                case VirtualMachinePowerState.suspended:
                    return BusinessResources.VirtualMachinePowerState_suspended;

                default:                    
                    return BusinessResources.VirtualMachinePowerState_poweredOff;
            }
        }

        /// <summary>
        /// Timer callback on a thread-pool thread; it skips the tick while a load is still pending.
        /// </summary>
        private void RefreshTimerElapsed(object sender, ElapsedEventArgs e)
        {
            if (!IsRefreshing)
            {
                // The flag and the spinner are set through ThreadManager.Invoke because this
                // handler is not on the UI thread.
                ThreadManager.Invoke(() =>
                {
                    IsRefreshing = true;
                    loadingSpinner.StartAnimation(this);
                });

                Task.Run(() => LoadItems());
            }
        }

        /// <summary>
        /// Refresh button handler; it sets the flag and spinner directly, then loads in the
        /// background.
        /// </summary>
        [Export("refreshVMs:")]
        private void refreshVMs(NSObject sender)
        {
            if (!IsRefreshing)
            {
                loadingSpinner.StartAnimation(this);
                IsRefreshing = true;
                Task.Run(() => LoadItems());
            }
        }

        /// <summary>
        /// Asks for confirmation, then restarts the guest OS of the chosen VM.
        /// </summary>
        [Export("restartGuest:")]
        private void restartGuest(NSObject sender)
        {
            var position = ItemsTable.ClickedRow;
            var result = MessageBox.ShowQuestionResourcesYesNo(MsgResources.RestartGuestVMwareVirtualMachines);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {                
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                }

                if (selectedRow == null)
                {
                    if (ItemsController.SelectedObjects.Any())
                        selectedRow = ItemsController.SelectedObjects[0] as ArrayContent;
                }

                if (selectedRow != null)
                {
                    var vm = Results.FirstOrDefault(a => a.Id == selectedRow.id);                    
                    try
                    {
                        // RefreshVm runs as soon as the request returns, not after a task
                        // completes, so the row shows whatever state the server reports at that
                        // moment.
                        this.Client.RestartGuest(vm);
                        RefreshVm(vm);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps LastSelectedId, the state flags and HasSelection in step with the table's first
        /// selected row. RefreshVm also calls it with null arguments to recompute the flags after a
        /// row changes.
        /// </summary>
        private void RowSelectionDidChange(object sender, EventArgs e)
        {
            if (ItemsController.SelectedObjects.Any())
            {
                var position = ItemsController.SelectedObjects[0] as ArrayContent;
                // The row's id is looked up in Results to get the VM it stands for.
                var item = Results.FirstOrDefault(a => a.Id == position.id);
                LastSelectedId = item.Id;
                SetControlStates();
                HasSelection = true;
            }
            else
            {
                // With nothing selected the remembered id is cleared and the selection-bound
                // buttons follow HasSelection.
                LastSelectedId = String.Empty;
                HasSelection = false;
            }
        }

        /// <summary>
        /// Applies the stored auto-refresh option to the timer created in Setup.
        /// </summary>
        private void RefreshTimerSetValue()
        {
            RefreshTimer.Enabled = OptionManager.Options.AutoRefreshVMwareHostSystem;
        }

        /// <summary>
        /// Selects the row whose id matches LastSelectedId again, searching the rows in their shown
        /// (filtered) order. If that VM is not shown, the selection is left as it is.
        /// </summary>
        private void FocusLastSelected()
        {
            if (!String.IsNullOrEmpty(LastSelectedId))
            {
                var list = ItemsController.ArrangedObjects().Cast<ArrayContent>().ToList();
                var index = list.FindIndex(a => a.id == LastSelectedId);
                if (index >= 0)
                    ItemsController.SelectionIndex = Convert.ToUInt64(index);
            }
        }

        /// <summary>
        /// Asks for confirmation, then shuts down the guest OS of the chosen VM; like restartGuest,
        /// it refreshes the row right after the request.
        /// </summary>
        [Export("shutdownGuest:")]
        private void shutdownGuest(NSObject sender)
        {
            var position = ItemsTable.ClickedRow;
            var result = MessageBox.ShowQuestionResourcesYesNo(MsgResources.ShotDownGuestVMwareVirtualMachines);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                }

                if (selectedRow == null)
                {
                    if (ItemsController.SelectedObjects.Any())
                        selectedRow = ItemsController.SelectedObjects[0] as ArrayContent;
                }

                if (selectedRow != null)
                {
                    var vm = Results.FirstOrDefault(a => a.Id == selectedRow.id);                    
                    try
                    {
                        this.Client.ShutdownGuest(vm);
                        RefreshVm(vm);
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Asks for confirmation, then suspends the chosen VM and refreshes its row once the server
        /// task completes.
        /// </summary>
        [Export("suspendVM:")]
        private void suspendVM(NSObject sender)
        {
            var position = ItemsTable.ClickedRow;
            var result = MessageBox.ShowQuestionResourcesYesNo(MsgResources.SuspendVMwareVirtualMachines);
            if (result == System.Windows.Forms.DialogResult.Yes)
            {
                ArrayContent selectedRow = null;
                if (position >= 0)
                {
                    selectedRow = (ItemsController.ArrangedObjects()[(int)position] as ArrayContent);
                }

                if (selectedRow == null)
                {
                    if (ItemsController.SelectedObjects.Any())
                        selectedRow = ItemsController.SelectedObjects[0] as ArrayContent;
                }

                if (selectedRow != null)
                {
                    var vm = Results.FirstOrDefault(a => a.Id == selectedRow.id);
                    try
                    {
                        var task = this.Client.SuspendVM(vm);
                        this.Client.UntilTaskComplete(task, () => RefreshVm(vm));
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches one VM from the server again, replaces its entry in Results and updates its row
        /// in place; the KVO setters on ArrayContent refresh the table cells without a full reload.
        /// </summary>
        private void RefreshVm(VMwareResult vm)
        {           
            try
            {
                vm = this.Client.GetVM(vm.Id);

                // If the id is no longer in Results, FindIndex returns -1 and the indexer throws,
                // which ends in the catch below.
                int indexOf = Results.FindIndex(v => v.Id == vm.Id);
                Results[indexOf] = vm;

                ThreadManager.Invoke(() =>
                {
                    // Only a row that is currently shown is updated; a VM hidden by the filter
                    // changes only in Results.
                    var model = ItemsController.ArrangedObjects().Cast<ArrayContent>();
                    var item = model.FirstOrDefault(a => a.id == vm.Id);

                    if (item != null)
                    {
                        int memPercent = CalculatePercentage(vm);
                        item.note = vm.Note;
                        item.name = vm.Name;
                        item.cpuUsageMhz = vm.QuickStats.overallCpuUsage.ToString();
                        item.hostMemoryMb = vm.QuickStats.hostMemoryUsage.ToString();
                        item.powerImage = PowerImage(vm.Status);
                        item.status = VmPowerState(vm.Status);
                        item.guestImage = GuestImage(vm.GuestSummary);
                        item.guestMemoryPercent = memPercent.ToString();
                        item.guestToolTip = GuestToolTip(vm.GuestSummary);
                        item.path = vm.ConfigSummary.vmPathName;

                        // Recomputes the selection and button flags, since the VM's power or tools
                        // state may have changed.
                        RowSelectionDidChange(null, null);
                    }
                });
            }
            catch (Exception ex)
            {
                // A failed refresh is logged and reported, and the table keeps its old values.
                LogManager.LogError(ex);
                MessageBox.Show(MsgResources.CouldNotUpdateVirtualMachine);
            }
        }

        /// <summary>
        /// Whether the cached entry for the id is powered on; it reads Results, not the server.
        /// </summary>
        private bool PoweredOn(string id)
        {
            var item = Results.FirstOrDefault(n => n.Id == id);
            return item.Status == VirtualMachinePowerState.poweredOn;
        }

        /// <summary>
        /// Requires both that tools report running and that the VM is powered on; the tools check
        /// comes first.
        /// </summary>
        private bool GuestToolsRunning(string id)
        {
            var item = Results.FirstOrDefault(n => n.Id == id);

            if (item.GuestSummary.toolsRunningStatus != "guestToolsRunning")
            {
                return false;
            }

            return PoweredOn(id);
        }

        /// <summary>
        /// Row object for ItemsController; each property is exported under its own name and raises
        /// will/did-change notifications, so changing it updates the bound table cell.
        /// </summary>
        private class ArrayContent : NSObject
        {
            private string cpuUsageMhzValue;
            private NSImage guestImageValue;
            private string guestMemoryPercentValue;
            private string guestToolTipValue;
            private string hostMemoryMbValue;
            private string idValue;
            private string nameValue;
            private string noteValue;
            private string pathValue;
            private NSImage powerImageValue;
            private string statusValue;

            /// <summary>
            /// All properties below have the same shape: a backing field with its setter wrapped in
            /// WillChangeValue and DidChangeValue for its key.
            /// </summary>
            [Export("cpuUsageMhz")]
            public string cpuUsageMhz
            {
                get { return cpuUsageMhzValue; }
                set
                {
                    WillChangeValue("cpuUsageMhz");
                    cpuUsageMhzValue = value;
                    DidChangeValue("cpuUsageMhz");
                }
            }

            [Export("guestImage")]
            public NSImage guestImage
            {
                get { return guestImageValue; }
                set
                {
                    WillChangeValue("guestImage");
                    guestImageValue = value;
                    DidChangeValue("guestImage");
                }
            }

            [Export("guestMemoryPercent")]
            public string guestMemoryPercent
            {
                get { return guestMemoryPercentValue; }
                set
                {
                    WillChangeValue("guestMemoryPercent");
                    guestMemoryPercentValue = value;
                    DidChangeValue("guestMemoryPercent");
                }
            }

            [Export("guestToolTip")]
            public string guestToolTip
            {
                get { return guestToolTipValue; }
                set
                {
                    WillChangeValue("guestToolTip");
                    guestToolTipValue = value;
                    DidChangeValue("guestToolTip");
                }
            }

            [Export("hostMemoryMb")]
            public string hostMemoryMb
            {
                get { return hostMemoryMbValue; }
                set
                {
                    WillChangeValue("hostMemoryMb");
                    hostMemoryMbValue = value;
                    DidChangeValue("hostMemoryMb");
                }
            }

            [Export("id")]
            public string id
            {
                get { return idValue; }
                set
                {
                    WillChangeValue("id");
                    idValue = value;
                    DidChangeValue("id");
                }
            }

            [Export("name")]
            public string name
            {
                get { return nameValue; }
                set
                {
                    WillChangeValue("name");
                    nameValue = value;
                    DidChangeValue("name");
                }
            }

            [Export("note")]
            public string note
            {
                get { return noteValue; }
                set
                {
                    WillChangeValue("note");
                    noteValue = value;
                    DidChangeValue("note");
                }
            }

            [Export("path")]
            public string path
            {
                get { return pathValue; }
                set
                {
                    WillChangeValue("path");
                    pathValue = value;
                    DidChangeValue("path");
                }
            }

            [Export("powerImage")]
            public NSImage powerImage
            {
                get { return powerImageValue; }
                set
                {
                    WillChangeValue("powerImage");
                    powerImageValue = value;
                    DidChangeValue("powerImage");
                }
            }

            [Export("status")]
            public string status
            {
                get { return statusValue; }
                set
                {
                    WillChangeValue("status");
                    statusValue = value;
                    DidChangeValue("status");
                }
            }
        }
    }
}
