/*
 * Lists a password safe console's managed accounts in a table and lets the user request access and
 * connect to them. A BackgroundWorker logs in with credentials copied from the current Connection,
 * fetches the accounts into _accounts, and logs out; a refresh button or an optional one-minute
 * timer runs it again. Selecting a row sets CurrentAccount, and SetControlStates enables the
 * check-in, open and proxy actions from that account's request fields. PerformConnect reuses an
 * approved request or creates a new one, then opens either a direct RDP/SSH connection with a
 * retrieved password or a proxied session that logs in with a ticket. The search field fills
 * _filteredAccounts, and the table's data source and delegate read that list or the full one
 * according to _isFiltering.
 */
using AppKit;
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Data;
using Daldevel.RemoteDesktopManager.Data.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using Daldevel.RemoteDesktopManager.Interfaces;
using QuartzCore;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Timers;
using Daldevel.Sparkle;
using Client.Controls;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The registered name lets the Objective-C runtime and the nib find and create this controller
    /// under this exact name.
    /// </summary>
    [Register("EmbeddedBeyondTrustPasswordSafeConsoleViewController")]
    public class EmbeddedBeyondTrustPasswordSafeConsoleViewController : BaseEmbeddedViewController
    {
		#region Fields

		/// <summary>
		/// Created in AwakeFromNib rather than loaded from the nib, so it is null until
		/// AwakeFromNib has run.
		/// </summary>
		private NSButton btCheckInRequest;
        /// <summary>
        /// The full account list from the last successful load. The worker replaces the whole list
        /// on the UI thread, and the table shows it whenever no search text is entered.
        /// </summary>
        private List<BeyondTrustPasswordSafeConsoleAccount> _accounts;
        /// <summary>
        /// Its checked state decides whether SetupTimer starts the periodic refresh.
        /// </summary>
        private ActionBar.MenuItem miAutoRefresh;
        /// <summary>
        /// Direct open in the action bar menu; SetControlStates keeps it in step with
        /// mnuActionsOpen.
        /// </summary>
        private ActionBar.MenuItem miOpen;
        /// <summary>
        /// Open through the proxy; SetControlStates keeps it in step with mnuActionsOpenProxy.
        /// </summary>
        private ActionBar.MenuItem miTileOpenThroughProxy;
        /// <summary>
        /// Receives each fetched list after it has been handed to the table, but no table code here
        /// reads it.
        /// </summary>
        private SortableBindingList<BeyondTrustPasswordSafeConsoleAccount> _bindings = new SortableBindingList<BeyondTrustPasswordSafeConsoleAccount>();
        /// <summary>
        /// The accounts whose System matches the search text. The list object is kept and cleared
        /// on each search change instead of being replaced.
        /// </summary>
        private List<BeyondTrustPasswordSafeConsoleAccount> _filteredAccounts;
        /// <summary>
        /// True while the search field has text; the data source and delegate use it to choose
        /// between _filteredAccounts and _accounts.
        /// </summary>
        private bool _isFiltering;
        /// <summary>
        /// Recreated on each auto-refresh toggle and null until the first toggle.
        /// </summary>
        private Timer _refreshTimer;
        /// <summary>
        /// Runs Worker_DoWork off the UI thread; callers check IsBusy first because starting a
        /// BackgroundWorker that is already running throws.
        /// </summary>
        private BackgroundWorker _worker = new BackgroundWorker();
        /// <summary>
        /// Set on entry to Worker_DoWork and cleared in its finally block, so a DoWork that starts
        /// while a load is still marked as running returns at once.
        /// </summary>
        private bool _workerLoopDone;
        /// <summary>
        /// Holds a reference to the selected row's account, so writing RequestId, RequestStatus or
        /// RequestAccessType through it changes what that row shows after the next reload.
        /// </summary>
        private BeyondTrustPasswordSafeConsoleAccount CurrentAccount { get; set; }

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base View with the typed view class; the cast fails if the nib's view has
        /// another type.
        /// </summary>
        public new EmbeddedBeyondTrustPasswordSafeConsoleView View
        {
            get
            {
                return (EmbeddedBeyondTrustPasswordSafeConsoleView)base.View;
            }
        }

        /// <summary>
        /// This property and the four below read one field of the connection's console settings and
        /// give null when Connection is null. They are copied into a new API credential before
        /// every login.
        /// </summary>
        private string BeyondTrustPasswordSafeConsoleAPIAppKey
        {
            get
            {
                return Connection?.BeyondTrustPasswordSafeConsole.ApplicationAPIKey;
            }
        }

        private string BeyondTrustPasswordSafeConsoleDomain
        {
            get
            {
                return Connection?.BeyondTrustPasswordSafeConsole.Domain;
            }
        }

        private string BeyondTrustPasswordSafeConsoleHost
        {
            get
            {
                return Connection?.BeyondTrustPasswordSafeConsole.Host;
            }
        }

        private string BeyondTrustPasswordSafeConsolePassword
        {
            get
            {
                return Connection?.BeyondTrustPasswordSafeConsole.Password;
            }
        }

        private string BeyondTrustPasswordSafeConsoleUsername
        {
            get
            {
                return Connection?.BeyondTrustPasswordSafeConsole.UserName;
            }
        }

        #endregion

        #region Outlets

        /// <summary>
        /// Outlets are filled from the nib before AwakeFromNib runs, and ReleaseDesignerOutlets
        /// disposes them.
        /// </summary>
        [Outlet]
        private ActionBar abActions { get; set; }

        [Outlet]
        private NSMenu mnuActions { get; set; }

        [Outlet]
        private NSMenuItem mnuActionsNew { get; set; }

        [Outlet]
        private NSMenuItem mnuActionsOpen { get; set; }

        [Outlet]
        private NSMenuItem mnuActionsOpenProxy { get; set; }

        [Outlet]
        private NSMenuItem mnuActionsRefresh { get; set; }

        [Outlet]
        private NSMenuItem mnuActionsRequest { get; set; }

        [Outlet]
        private NSProgressIndicator pbLoading { get; set; }

        [Outlet]
        private NSTableView tvConsole { get; set; }

        [Outlet]
        private NSTextField txtEntries { get; set; }

        [Outlet]
        private NSTextField txtLoading { get; set; }

        [Outlet]
        private NSSearchField txtSearch { get; set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Used by the runtime when it wraps an existing native object, such as one loaded from the
        /// nib.
        /// </summary>
        public EmbeddedBeyondTrustPasswordSafeConsoleViewController(nint handle) : base(handle)
        {
		}

        /// <summary>
        /// Passes its own class name to the base along with the embedded connection result.
        /// </summary>
        public EmbeddedBeyondTrustPasswordSafeConsoleViewController(EmbeddedConnectionResult embeddedConnectionResult) : base(embeddedConnectionResult, nameof(EmbeddedBeyondTrustPasswordSafeConsoleViewController))
        {
		}

        #endregion

        #region Methods

        /// <summary>
        /// Builds the action bar, attaches the table's data source, delegate and context menu, and
        /// starts the first load. The lists are created before the data source is set and before
        /// the worker starts, so GetRowCount never sees a null list.
        /// </summary>
        public override void AwakeFromNib()
        {
            base.AwakeFromNib();

            abActions.TranslatesAutoresizingMaskIntoConstraints = false;
            // Buttons appear in the order they are added: check-in, new entry, the action menu,
            // then refresh.
            btCheckInRequest = abActions.AddActionButton(btCheckInRequest_Clicked, Resources.CheckInRequestTemplate, UIResources.butCheckInRequest_ToolTip);
            abActions.AddActionButton(new EventHandler(mnuActionNew_Click), NSImage.ImageNamed(NSImageName.AddTemplate), UIResources.butTableNew_ToolTip);

            miOpen = new ActionBar.MenuItem(UIResources.butOpen, miOpen_Clicked);
            miTileOpenThroughProxy = new ActionBar.MenuItem(UIResources.butTileOpenThroughProxy, miTileOpenThroughProxy_Clicked);
            miAutoRefresh = new ActionBar.MenuItem(UIResources.lblAutoRefresh, miAutoRefresh_Clicked);
            
            // The action menu holds direct open, open through proxy, a separator, and the
            // auto-refresh toggle.
            var btOpen = abActions.AddMenuButton(NSImage.ImageNamed(NSImageName.ActionTemplate), miOpen, miTileOpenThroughProxy, ActionBar.MenuItem.SeparatorItem, miAutoRefresh);
            
            var btRefresh = abActions.AddActionButton(refresh_Clicked, NSImage.ImageNamed(NSImageName.RefreshTemplate), UIResources.mnuRefresh);
            
            // Filtering runs as the search text changes.
            txtSearch.Changed += TxtSearch_Changed;
            _accounts = new List<BeyondTrustPasswordSafeConsoleAccount>();
            _filteredAccounts = new List<BeyondTrustPasswordSafeConsoleAccount>();

            tvConsole.Delegate = new TableViewConsoleDelegate(this);
            tvConsole.DataSource = new TableViewConsoleDataSource(this);

            // The table's right-click menu; its delegate recomputes enabled states each time it
            // opens.
            tvConsole.Menu = mnuActions;
            mnuActions.Delegate = new WindowMenuDelegate(this);

            _worker.DoWork += Worker_DoWork;
            _worker.RunWorkerCompleted += Worker_RunWorkerCompleted;
            // The first load starts as soon as the view is awake; SetControlStates below runs
            // without waiting for it and disables the account actions because nothing is selected
            // yet.
            _worker.RunWorkerAsync();

            SetControlStates();
        }

        /// <summary>
        /// Recomputes every account action's enabled state from CurrentAccount. It is called after
        /// selection changes, menu opening, reloads and each action.
        /// </summary>
        public override void SetControlStates()
		{
			base.SetControlStates();

			// With no row selected the stale account is dropped, so every action below is
			// disabled.
			if (tvConsole.SelectedRow == -1)
			{
				CurrentAccount = null;
			}

			// Check-in needs an existing request that is no longer pending. A request with an id
			// but no status yet is treated as not pending.
			btCheckInRequest.Enabled = CurrentAccount != null && !string.IsNullOrEmpty(CurrentAccount.RequestId) && CurrentAccount.RequestStatus?.ToLowerInvariant() != "pending";

			// Direct open is off once the request's access type is RDP or SSH. For example, a type
			// of "RDP" turns open off and proxy on, "WebSite" turns open on and proxy off, and
			// null (no request yet) turns both on.
			miOpen.Enabled = CurrentAccount != null && (CurrentAccount.RequestAccessType != "RDP" && CurrentAccount.RequestAccessType != "SSH");
			miTileOpenThroughProxy.Enabled = CurrentAccount != null && CurrentAccount.RequestAccessType != "WebSite";

			// The context menu items use the same tests as the action bar items above.
			mnuActionsRequest.Enabled = CurrentAccount != null && !string.IsNullOrEmpty(CurrentAccount.RequestId) && CurrentAccount.RequestStatus?.ToLowerInvariant() != "pending";

			mnuActionsOpen.Enabled = CurrentAccount != null && (CurrentAccount.RequestAccessType != "RDP" && CurrentAccount.RequestAccessType != "SSH");
			mnuActionsOpenProxy.Enabled = CurrentAccount != null && CurrentAccount.RequestAccessType != "WebSite";
		}

		/// <summary>
		/// Runs on the worker thread. UI changes are sent to the UI thread through
		/// ThreadManager.Invoke, while the API calls between them stay on the worker thread.
		/// </summary>
		private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            if (_workerLoopDone)
            {
                return;
            }

            _workerLoopDone = true;

            // A fresh credential is built from the current Connection on every load, so edits to
            // the connection are picked up by the next refresh.
            var cred = new BeyondTrustPasswordSafeConsoleAPICredential();
            cred.Host = BeyondTrustPasswordSafeConsoleHost;
            cred.Username = BeyondTrustPasswordSafeConsoleUsername;
            cred.Domain = BeyondTrustPasswordSafeConsoleDomain;
            cred.Password = BeyondTrustPasswordSafeConsolePassword;
            cred.ApplicationAPIKey = BeyondTrustPasswordSafeConsoleAPIAppKey;

            try
            {
                // Shows the loading indicator and marks the embedded container as busy before the
                // network calls start.
                ThreadManager.Invoke(() =>
                {
                    pbLoading.Hidden = false;
                    txtLoading.Hidden = false;

                    pbLoading.StartAnimation(null);
                    // The bindings are cleared on the UI thread before the new list arrives. The
                    // table itself reads _accounts, not the bindings, so rows stay visible until
                    // the new list is in place.
                    _bindings.Clear();
                    if (EmbeddedContainer != null)
                    {
                        EmbeddedContainer.IsProcessing = true;
                    }

                }, false, false);

                // Login must come before GetManagedAccounts. The finally block calls LogOut even
                // when Login throws.
                BeyondTrustPasswordSafeConsoleHelper.Login(cred);

                // ToList fetches every account on the worker thread before the list reaches the UI
                // thread.
                var accounts = BeyondTrustPasswordSafeConsoleHelper.GetManagedAccounts(cred).ToList();
                // The new list is put in place and the current search is applied again;
                // TxtSearch_Changed also reloads the table.
                ThreadManager.Invoke(() =>
                {
                    _accounts = accounts;
                    TxtSearch_Changed(null, EventArgs.Empty);
                }, false, false);
                _bindings.AddRange(accounts);
            }
            catch (Exception ex)
            {
                // A failed login or fetch is only logged. _accounts keeps the previous list, and
                // the table is still reloaded when the worker completes.
                LogManager.LogSilentError(ex);
            }
            finally
            {
                // Always hides the indicator and clears the busy flag, whether or not the load
                // succeeded.
                ThreadManager.Invoke(() =>
                {
                    pbLoading.Hidden = true;
                    txtLoading.Hidden = true;

                    pbLoading.StopAnimation(null);
                    if (EmbeddedContainer != null)
                    {
                        EmbeddedContainer.IsProcessing = false;
                    }
                    // Counts the full list, not the filtered one; for example, 12 fetched accounts
                    // with 3 matching the search still show "12 Entries".
                    txtEntries.StringValue = _accounts.Count + " Entries";
                }, false, false);

                // Cleared before LogOut, so a load requested during logout is not turned away.
                _workerLoopDone = false;
                BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
            }
        }

        /// <summary>
        /// Reloads the table and recomputes the action states once the load has finished.
        /// </summary>
        private void Worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            ReloadTable();
        }

        private void ReloadTable()
        {
            ThreadManager.Invoke(() =>
            {
                tvConsole.ReloadData();
                SetControlStates();
            }, false, false);
        }

        /// <summary>
        /// Creates a new console connection entry that copies the host, user name, password and API
        /// key from this connection. When a row is selected, it also copies that row's system and
        /// account.
        /// </summary>
        private void mnuActionNew_Click(object sender, EventArgs e)
        {
            var con = ConnectionManager.CreateConnectionInstance(ConnectionType.BeyondTrustPasswordSafeConsole, false);
			con.BeyondTrustPasswordSafeConsole.Host = Connection.BeyondTrustPasswordSafeConsole.Host;
			con.BeyondTrustPasswordSafeConsole.UserName = Connection.BeyondTrustPasswordSafeConsole.UserName;
			con.BeyondTrustPasswordSafeConsole.Password = Connection.BeyondTrustPasswordSafeConsole.Password;
			con.BeyondTrustPasswordSafeConsole.ApplicationAPIKey = Connection.BeyondTrustPasswordSafeConsole.ApplicationAPIKey;
			
            if (CurrentAccount != null)
			{
                con.BeyondTrustPasswordSafeConsole.SystemID = CurrentAccount.SystemID;
                con.BeyondTrustPasswordSafeConsole.SystemName = CurrentAccount.System;

                con.BeyondTrustPasswordSafeConsole.AccountID = CurrentAccount.AccountID;
				con.BeyondTrustPasswordSafeConsole.AccountName = CurrentAccount.Account;

                // The default access type is matched case-insensitively. Any value other than ssh
                // or rdp leaves SessionType at whatever the new instance starts with.
                if (!string.IsNullOrEmpty(CurrentAccount.DefaultAccessType))
                {
                    switch (CurrentAccount.DefaultAccessType.ToLowerInvariant())
                    {
                        case "ssh":
                            con.BeyondTrustPasswordSafeConsole.SessionType = BeyondTrustPasswordSafeConsoleSessionType.SSH;
                            break;

                        case "rdp":
                            con.BeyondTrustPasswordSafeConsole.SessionType = BeyondTrustPasswordSafeConsoleSessionType.RDP;
                            break;
                    }
                }
            }

			ActionManager.AddConnection(con, true, true, false);
		}

		/// <summary>
		/// Flips the auto-refresh check mark, based on the state of the item that was clicked, and
		/// then rebuilds the timer to match. For example, Off becomes On and a one-minute timer
		/// starts.
		/// </summary>
		private void miAutoRefresh_Clicked(object sender, EventArgs e)
        {
            var item = sender as NSMenuItem;
            if (item.State == NSCellStateValue.On)
            {
                miAutoRefresh.State = NSCellStateValue.Off;
            }
            else
            {
                miAutoRefresh.State = NSCellStateValue.On;
            }
            SetupTimer();
        }

        private void miOpen_Clicked(object sender, EventArgs e)
        {
            PerformConnect(false);
            SetControlStates();
        }

        private void miTileOpenThroughProxy_Clicked(object sender, EventArgs e)
        {
            PerformConnect(true);
            SetControlStates();
        }

        /// <summary>
        /// A click during a running load is ignored rather than queued.
        /// </summary>
        private void refresh_Clicked(object sender, EventArgs e)
        {
            if (_worker.IsBusy)
            {
                return;
            }

            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// Checks in (releases) the selected account's request after asking for a reason. It runs
        /// on the UI thread, including the login and release calls.
        /// </summary>
        private void btCheckInRequest_Clicked(object sender, EventArgs e)
        {
			var cred = new BeyondTrustPasswordSafeConsoleAPICredential();
			cred.Host = BeyondTrustPasswordSafeConsoleHost;
			cred.Username = BeyondTrustPasswordSafeConsoleUsername;
			cred.Domain = BeyondTrustPasswordSafeConsoleDomain;
			cred.Password = BeyondTrustPasswordSafeConsolePassword;
			cred.ApplicationAPIKey = BeyondTrustPasswordSafeConsoleAPIAppKey;

			try
            {
                BeyondTrustPasswordSafeConsoleHelper.Login(cred);

                // The settings dialog is shown as a sheet. Only OK with a non-empty reason
                // releases the request; any other result returns, and the finally block logs out.
                var requestSettings = new BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController(true);
                var responseCode = DialogHelper.RunSheetForController(requestSettings);
                switch (responseCode)
                {
                    case System.Windows.Forms.DialogResult.OK:
                    {
                        var reason = requestSettings.Reason;

                        // An empty reason returns from inside the try, so the finally block still
                        // logs out, but SetControlStates at the end is skipped.
                        if (string.IsNullOrEmpty(reason))
                        {
                            return;
                        }


                        // Uses CurrentAccount, which the check-in button requires to be non-null
                        // before it is enabled.
                        BeyondTrustPasswordSafeConsoleHelper.ReleaseRequest(cred, CurrentAccount.RequestId, reason);

                        // The local request fields are cleared only after the release succeeds, so
                        // SetControlStates then disables check-in for this account.
                        CurrentAccount.RequestId = null;
                        CurrentAccount.RequestStatus = null;
                        CurrentAccount.RequestAccessType = null;

                        Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestHasBeenSuccessfullyCheckedIn);
                    }
                    break;
                    default:
                        return;
                }
            }
            catch (Exception ex)
            {
                // If the release throws, the account keeps its request fields and no message is
                // shown.
                LogManager.LogSilentError(ex);
            }
            finally
            {
                BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
            }

            SetControlStates();
        }

        /// <summary>
        /// Works out an approved request for the selected account and opens a connection with it.
        /// connectThroughProxy chooses between a proxied session using a ticket and a direct
        /// connection using the retrieved password.
        /// </summary>
        private void PerformConnect(bool connectThroughProxy)
        {
            if (CurrentAccount == null)
                return;

            // The entry starts as an RDP connection, and its type is set again once the session
            // type is known.
            var RDMrequest = ConnectionManager.CreateConnectionInstance(ConnectionType.RDP, false);
            BeyondTrustPasswordSafeConsoleSessionType requestTypeSwitch = BeyondTrustPasswordSafeConsoleSessionType.RDP;
            string duration = BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController.DefaultDuration;
            string reason = BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController.DefaultReason;
            string systemDetails = string.Empty;
            // Stays true unless an approved request already exists, in which case that request is
            // reused.
            bool createRequest = true;

			var cred = new BeyondTrustPasswordSafeConsoleAPICredential();
			cred.Host = BeyondTrustPasswordSafeConsoleHost;
			cred.Username = BeyondTrustPasswordSafeConsoleUsername;
			cred.Domain = BeyondTrustPasswordSafeConsoleDomain;
			cred.Password = BeyondTrustPasswordSafeConsolePassword;
			cred.ApplicationAPIKey = BeyondTrustPasswordSafeConsoleAPIAppKey;

			// If login fails the method returns at once and does not call LogOut.
			try
            {
                BeyondTrustPasswordSafeConsoleHelper.Login(cred);
            }
            catch (Exception ex)
            {
                LogManager.LogSilentError(ex);
                return;
            }

            // A stored request id is checked against the server's latest request for this system
            // and account, because the stored status may be out of date.
            if (!string.IsNullOrEmpty(CurrentAccount.RequestId))
            {
                // An exception in this block logs out and returns before the outer try.
                try
                {
                    BeyondTrustPasswordSafeConsoleHelper.RefreshRequests(cred);
                    var req = BeyondTrustPasswordSafeConsoleHelper.GetLatestRequest(cred, CurrentAccount.SystemID, CurrentAccount.AccountID);
                    
                    // No latest request is treated as expired or denied. Answering Yes leaves
                    // createRequest true, so a new request is created below.
                    if (req == null)
                    {
                        CurrentAccount.RequestId = null;
                        CurrentAccount.RequestStatus = null;
                        CurrentAccount.RequestAccessType = null;

						if (Locator.Current.GetService<IMessageService>().ShowYesNo(MsgResources.TheRequestHasExpiredOrHasBeenDeniedDoYouWantToSubmitANewRequest, false) != System.Windows.Forms.DialogResult.Yes)
                        {
                            BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
                            return;
                        }
                    }
                    else
                    {
                        CurrentAccount.RequestId = req.RequestId;
                        CurrentAccount.RequestStatus = req.Status;
                        CurrentAccount.RequestAccessType = req.AccessType;

                        // Status is compared case-insensitively. A status that is neither pending
                        // nor approved leaves createRequest true, so a new request is made.
                        if (req.Status.ToLowerInvariant() == "pending")
                        {
                            Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
                            BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
                            return;
                        }
                        else if (req.Status.ToLowerInvariant() == "approved")
                        {
                            createRequest = false;
                            // An approved RDP or SSH request sets the session type directly. Any
                            // other access type asks the user to pick only a session type.
                            switch (req.AccessType.ToLowerInvariant())
                            {
                                case "ssh":
                                    requestTypeSwitch = BeyondTrustPasswordSafeConsoleSessionType.SSH;
                                    break;
                                case "rdp":
                                    requestTypeSwitch = BeyondTrustPasswordSafeConsoleSessionType.RDP;
                                    break;
                                default:
                                    BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController dialogCurrent = new BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController(false);
                                    // SetConnectionType and SessionTypeOnly are called before the
                                    // sheet runs, once the view is loaded so the popup and duration
                                    // field exist. The dialog's SessionType is read afterwards.
                                    _ = dialogCurrent.View;
                                    dialogCurrent.SetConnectionType(CurrentAccount.DefaultAccessType);
                                    dialogCurrent.SessionTypeOnly = true;
									var result = DialogHelper.RunSheetForController(dialogCurrent);
                                    switch (result)
                                    {
                                        case System.Windows.Forms.DialogResult.OK:
                                            requestTypeSwitch = dialogCurrent.SessionType;
                                            break;
                                        default:
                                            BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
                                            return;
                                    }
                                    break;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogManager.LogSilentError(ex);
                    BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
                    return;
                }
            }

            // Asks for the session type, reason and duration of a new request, starting from the
            // account's default duration and access type.
            if (createRequest)
            {
                BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController currentCreateReqestVC = new BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController(false);
				// The default duration and access type are set before the sheet runs, once the view
				// is loaded so its fields exist.
				// Duration, reason and session type are read from the controller only on OK; any
				// other result cancels the connect.
				_ = currentCreateReqestVC.View;
				currentCreateReqestVC.SetDuration(CurrentAccount.DefaultReleaseDuration);
                currentCreateReqestVC.SetConnectionType(CurrentAccount.DefaultAccessType);
				var responseCode = DialogHelper.RunSheetForController(currentCreateReqestVC);
                
                switch (responseCode)
                {
                    case System.Windows.Forms.DialogResult.OK:
                        requestTypeSwitch = currentCreateReqestVC.SessionType;
                        reason = currentCreateReqestVC.Reason;
                        duration = currentCreateReqestVC.Duration;
                        break;
                    default:
                        BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
                        return;
                }
            }

            // Maps the chosen session type to the entry's connection type and to the label sent
            // with the request. For example, SSH sets SSHShell and "SSH".
            switch (requestTypeSwitch)
            {
                case BeyondTrustPasswordSafeConsoleSessionType.SSH:
                    RDMrequest.ConnectionType = ConnectionType.SSHShell;
                    systemDetails = "SSH";
                    break;
                case BeyondTrustPasswordSafeConsoleSessionType.RDP:
                    RDMrequest.ConnectionType = ConnectionType.RDP;
                    systemDetails = "RDP";
                    break;
            }

            // A direct connection always sends "WebSite" in place of the label. For example, a
            // direct RDP open gives ConnectionType RDP with "WebSite", while a proxied SSH open
            // keeps "SSH".
            if (!connectThroughProxy)
            {
                systemDetails = "WebSite";
            }

            try
            {
                var requestID = string.Empty;

                if (createRequest)
                {
                    // The new request id is stored on the account right away, so if GetRequest
                    // returns null the row has an id but no status. SetControlStates then treats
                    // the request as not pending.
                    var req = BeyondTrustPasswordSafeConsoleHelper.CreateRequest(cred, CurrentAccount.SystemID, CurrentAccount.AccountID, duration, reason, systemDetails);
                    requestID = req;
                    CurrentAccount.RequestId = req;

                    // Requests are refreshed after creating one and before looking it up by id.
                    BeyondTrustPasswordSafeConsoleHelper.RefreshRequests(cred);

                    // accesstype cant be known until request is created
                    var request = BeyondTrustPasswordSafeConsoleHelper.GetRequest(cred, req);

                    if (request != null)
                    {
                        CurrentAccount.RequestStatus = request.Status;
                        CurrentAccount.RequestAccessType = request.AccessType;
                    }
                }
                else
                {
                    // An approved request that already exists is reused by id.
                    requestID = CurrentAccount.RequestId;
                }

                // An empty id stops the connect; returning inside the try still runs the finally
                // block, so LogOut is called.
                if (string.IsNullOrEmpty(requestID))
                {
					var result = Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestIdIsNullOrEmptyPleaseMakeSureTheAccountHasThePermissionsToMakeARequest);
					return;
                }

                RDMrequest.Name = CurrentAccount.System;

                if (!connectThroughProxy)
                {
                    // Retrieves the credential released for this request and continues only when
                    // its status is Approved.
                    var cred2 = BeyondTrustPasswordSafeConsoleHelper.GetCredential(cred, requestID);

                    if (cred2.Status == BeyondTrustPasswordSafeConsoleRequestStatus.Unknown)
                    {
                        Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestStatusIsUnknownPleaseMakeSureTheRemoteHostCanBeAccessed);
                        return;
                    }
                    else if (cred2.Status != BeyondTrustPasswordSafeConsoleRequestStatus.Approved)
                    {
                        Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
                        return;
                    }

					string credFormatted = cred2.CredentialFormatted;

                    RDMrequest.Host = CurrentAccount.System;

                    // A port of zero or less keeps the entry's own default port.
                    if (CurrentAccount.Port > 0)
                    {
                        RDMrequest.HostPort = CurrentAccount.Port;
                    }

                    RDMrequest.HostDomain = CurrentAccount.Domain;
                    RDMrequest.HostUserName = CurrentAccount.Account;
                    // The formatted credential becomes the host password, together with the
                    // account's own domain and user name.
                    RDMrequest.HostPassword = credFormatted;

                    ConnectionManager.OpenConnection(RDMrequest, OpenConnectionMode.AutoDetect);
                }
                else
                {
                    // A proxied session supplies its own host, port and ticket, and the ticket is
                    // used as the user name for the session type.
                    var session = BeyondTrustPasswordSafeConsoleHelper.CreateSession(cred, requestID, systemDetails);

                    // Checks the session's status in order: PasswordExpired, then Unknown, then
                    // anything else that is not Approved. Each of these shows a message and opens
                    // nothing.
                    if (session.Status == BeyondTrustPasswordSafeConsoleRequestStatus.PasswordExpired)
                    {
                        Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheSessionHasBeenLockedPleaseContactYourAdministrator);
                        return;
                    }
                    else if (session.Status == BeyondTrustPasswordSafeConsoleRequestStatus.Unknown)
                    {
                        Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestStatusIsUnknownPleaseMakeSureTheRemoteHostCanBeAccessed);
                        return;
                    }
                    else if (session.Status != BeyondTrustPasswordSafeConsoleRequestStatus.Approved)
                    {
                        Locator.Current.GetService<IMessageService>().ShowMessage(MsgResources.TheRequestIsPendingPleaseWaitUntilItIsApprovedCanceledOrExpires);
                        return;
                    }

                    RDMrequest.Host = session.Host;
                    RDMrequest.HostPort = session.Port;
                    switch (requestTypeSwitch)
                    {
                        case BeyondTrustPasswordSafeConsoleSessionType.RDP:
                        {
                            RDMrequest.RDP.UserName = session.Ticket;

                            var result = ConnectionManager.OpenConnection(RDMrequest, OpenConnectionMode.AutoDetect);
                            break;
                        }
                        case BeyondTrustPasswordSafeConsoleSessionType.SSH:
                        {
                            RDMrequest.Terminal.Username = session.Ticket;
                            // No passphrase prompt, so the SSH connection logs in with the ticket
                            // user name alone.
                            RDMrequest.Terminal.PrivateKeyPromptForPassPhrase = false;

                            var result = ConnectionManager.OpenConnection(RDMrequest, OpenConnectionMode.AutoDetect);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure after the dialogs is only logged, and the finally block still logs
                // out.
                LogManager.LogSilentError(e);
            }
            finally
            {
                BeyondTrustPasswordSafeConsoleHelper.LogOut(cred);
            }
        }
        
        /// <summary>
        /// Disposes any existing timer first, then starts a new one only when auto-refresh is
        /// checked, so turning the option off stops the periodic loads.
        /// </summary>
        private void SetupTimer()
        {
            if (_refreshTimer != null)
            {
                _refreshTimer.Dispose();
            }

            if (miAutoRefresh.State != NSCellStateValue.On)
            {
                return;
            }

            // Fires every 60000 ms, which is one minute, and AutoReset makes it repeat.
            _refreshTimer = new Timer(60000);
            _refreshTimer.AutoReset = true;
            // System.Timers raises Elapsed on a thread-pool thread. The handler skips a tick while
            // a load is still running, as refresh_Clicked does.
            _refreshTimer.Elapsed += (s, e) =>
            {
                if (_worker.IsBusy)
                {
                    return;
                }

                _worker.RunWorkerAsync();
            };

            _refreshTimer.Start();
        }

        /// <summary>
        /// Rebuilds _filteredAccounts from the full list whenever the search text changes, and runs
        /// again after each load so new data is filtered too.
        /// </summary>
        private void TxtSearch_Changed(object sender, EventArgs e)
        {
            _isFiltering = false;

            if (!string.IsNullOrEmpty(txtSearch.StringValue))
            {
                _filteredAccounts.Clear();
                _isFiltering = true;
                foreach (BeyondTrustPasswordSafeConsoleAccount account in _accounts)
                {
                    // The match is case-sensitive against the text as typed or in upper case. For
                    // example, "web" matches "web01" and "WEB01" but not "Web01".
                    if (account.System.Contains(txtSearch.StringValue) || account.System.Contains(txtSearch.StringValue.ToUpper()))
                    {
                        _filteredAccounts.Add(account);
                    }
                }
            }

            tvConsole.ReloadData();
        }

        [Action("mnuActionNew_Click:")]
        private void mnuActionNew_Click(NSObject sender)
        {
        }

        [Action("mnuActionOpen_Click:")]
        private void mnuActionOpen_Click(NSObject sender)
        {
        }

        [Action("mnuActionOpenProxy_Click:")]
        private void mnuActionOpenProxy_Click(NSObject sender)
        {
        }

        [Action("mnuActionRefresh_Click:")]
        private void mnuActionRefresh_Click(NSObject sender)
        {
        }

        [Action("mnuActionRequest_Click:")]
        private void mnuActionRequest_Click(NSObject sender)
        {
        }

        /// <summary>
        /// Disposes each outlet that is set and nulls it, so calling this again does nothing.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (mnuActions != null)
            {
                mnuActions.Dispose();
                mnuActions = null;
            }

            if (mnuActionsNew != null)
            {
                mnuActionsNew.Dispose();
                mnuActionsNew = null;
            }

            if (mnuActionsOpen != null)
            {
                mnuActionsOpen.Dispose();
                mnuActionsOpen = null;
            }

            if (mnuActionsOpenProxy != null)
            {
                mnuActionsOpenProxy.Dispose();
                mnuActionsOpenProxy = null;
            }

            if (mnuActionsRefresh != null)
            {
                mnuActionsRefresh.Dispose();
                mnuActionsRefresh = null;
            }

            if (mnuActionsRequest != null)
            {
                mnuActionsRequest.Dispose();
                mnuActionsRequest = null;
            }

            if (pbLoading != null)
            {
                pbLoading.Dispose();
                pbLoading = null;
            }

            if (tvConsole != null)
            {
                tvConsole.Dispose();
                tvConsole = null;
            }

            if (txtEntries != null)
            {
                txtEntries.Dispose();
                txtEntries = null;
            }

            if (txtLoading != null)
            {
                txtLoading.Dispose();
                txtLoading = null;
            }

            if (txtSearch != null)
            {
                txtSearch.Dispose();
                txtSearch = null;
            }

            if (abActions != null)
            {
                abActions.Dispose();
                abActions = null;
            }
        }

        #endregion

        #region Internal classes

        /// <summary>
        /// Reports the row count from whichever list is active when the table asks, and caches that
        /// list in its own field.
        /// </summary>
        public class TableViewConsoleDataSource : NSTableViewDataSource
        {
            private readonly EmbeddedBeyondTrustPasswordSafeConsoleViewController _controller;
            private List<BeyondTrustPasswordSafeConsoleAccount> _accounts;

            public TableViewConsoleDataSource(EmbeddedBeyondTrustPasswordSafeConsoleViewController controller)
            {
                _controller = controller;
                _accounts = new List<BeyondTrustPasswordSafeConsoleAccount>();
            }

            /// <summary>
            /// Chooses the same list as the delegate, so row indexes in GetViewForItem and
            /// ShouldSelectRow line up with this count.
            /// </summary>
            public override nint GetRowCount(NSTableView tableView)
            {
                _accounts = _controller._isFiltering ? _controller._filteredAccounts : _controller._accounts;
                return _accounts.Count;
            }
        }

        /// <summary>
        /// Builds the cells and keeps CurrentAccount in step with the selected row.
        /// </summary>
        private class TableViewConsoleDelegate : NSTableViewDelegate
        {
            private readonly EmbeddedBeyondTrustPasswordSafeConsoleViewController _controller;
            private List<BeyondTrustPasswordSafeConsoleAccount> _accounts;

            public TableViewConsoleDelegate(EmbeddedBeyondTrustPasswordSafeConsoleViewController controller)
            {
                _controller = controller;
                _accounts = new List<BeyondTrustPasswordSafeConsoleAccount>();
            }

            public override void SelectionDidChange(NSNotification notification)
            {
                _controller.SetControlStates();
            }

            /// <summary>
            /// Returns a null view while the active list is empty. Otherwise it reuses or creates a
            /// plain, non-editable text field under the identifier "name".
            /// </summary>
            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                _accounts = _controller._isFiltering ? _controller._filteredAccounts : _controller._accounts;

                NSTextField view = null;

                if (_accounts.Count > 0)
                {
                    // This pattern allows you reuse existing views when they are no-longer in use.
                    // If the returned view is null, you instance up a new view
                    // If a non-null view is returned, you modify it enough to reflect the new data
                    view = (NSTextField)tableView.MakeView("name", this);

                    if (view == null)
                    {
                        // Create a new text field for the cell
                        view = new NSTextField();
                        view.Identifier = "name";
                        view.BackgroundColor = NSColor.Clear;
                        view.Bordered = false;
                        view.Selectable = false;
                        view.Editable = false;
                    }

                    // Columns are matched by title, so renaming a column header in the nib leaves
                    // its cells empty.
                    switch (tableColumn.Title)
                    {
                        case "Status":
                            view.StringValue = StringUtils.NullToEmpty(_accounts[(int)row].RequestStatus);
                            break;

                        case "Type":
                            view.StringValue = StringUtils.NullToEmpty(_accounts[(int)row].RequestAccessTypeString);
                            break;

                        case "System":
                            view.StringValue = StringUtils.NullToEmpty(_accounts[(int)row].System);
                            break;

                        case "Domain":
                            view.StringValue = StringUtils.NullToEmpty(_accounts[(int)row].Domain);
                            break;

                        case "Account":
                            view.StringValue = StringUtils.NullToEmpty(_accounts[(int)row].Account);
                            break;

                        case "Platform":
                            view.StringValue = StringUtils.NullToEmpty(_accounts[(int)row].Platform);
                            break;
                    }
                }

                // Return the view and let the NSTableViewDataSource methods give it life
                return view;
            }

            /// <summary>
            /// Sets CurrentAccount from the active list before approving the selection, so
            /// SetControlStates sees the new account. The row is selected here without extending
            /// the selection.
            /// </summary>
            public override bool ShouldSelectRow(NSTableView tableView, nint row)
            {
                _accounts = _controller._isFiltering ? _controller._filteredAccounts : _controller._accounts;

                _controller.tvConsole.SelectRow(row, false);
                _controller.CurrentAccount = _accounts[(int)row];
                _controller.SetControlStates();

                return true;
            }
        }

        /// <summary>
        /// Recomputes the action states whenever the context menu opens, so its items match the row
        /// under the click.
        /// </summary>
        private class WindowMenuDelegate : NSMenuDelegate
        {
            private readonly EmbeddedBeyondTrustPasswordSafeConsoleViewController _controller;


            public WindowMenuDelegate(EmbeddedBeyondTrustPasswordSafeConsoleViewController controller)
            {
                _controller = controller;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {

            }

            public override void MenuWillOpen(NSMenu menu)
            {
                _controller.SetControlStates();
            }
        }

        #endregion
    }
}
