/*
 * Shows two switchable lists for the current data source engine: the sessions open in this client,
 * and entry states (check-outs, lock-edits, running flags) read from ConnectionStateManager. The
 * source combo's value drives OnSourceChanged, which picks the stack page and reloads that list,
 * and RefreshOpenedSessions, the refresh and toggle handlers and the auto-refresh timer all call
 * it. Each reload clears its store, refills it and reselects the row that was selected before,
 * matched by connection ID. A right-click calls SetControlStates to update which items are usable,
 * then pops up the menu for the chosen source. The state actions write through the engine, then
 * reread the states before reloading.
 */
#region

using System;
using System.Globalization;
using System.Timers;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;

#endregion

namespace Client.Views.Navigation
{
    public partial class NavigationOpenedSessionsView : Box
    {
        /// <summary>
        /// Index of the OpenedConnection object in storeConnections; LoadLocalOpenedConnections
        /// appends it as the sixth value, and CurrentLocalOpenedConnection and the selection
        /// restore both read it from here.
        /// </summary>
        private const int CONNECTIONLIST_COLUMN_CONNECTION = 5;
        /// <summary>
        /// Index of the ConnectionStateInformationItem in storeConnectionStates, the sixth value
        /// LoadStateConnections appends after image, name, state label, group and user.
        /// </summary>
        private const int STATES_MODEL_VALUE_COLUMN = 5;
        /// <summary>
        /// Column of the source combo's model that holds the OpenedConnectionSource value
        /// OnSourceChanged casts and switches on.
        /// </summary>
        private const int CB_COLUMN_VALUE = 1;

        /// <summary>
        /// Child names passed to stackViews.SetVisibleChildFull; they must match the names of the
        /// stack's pages.
        /// </summary>
        private const string STACK_PAGE_STATES = "States";
        private const string STACK_PAGE_CONNECTIONS = "Connections";

        /// <summary>
        /// Taken once from EngineCurrencyManager.DataSourceEngine in the constructor; entry
        /// lookups, rights checks and state writes all go to this engine and do not follow later
        /// changes of the data source engine.
        /// </summary>
        private readonly ConnectionEngine engine;

        public ConnectionEngine Engine => engine;

        #region Components

        [Builder.Object] private readonly CheckButton chkShowEntriesFromAllUsers = null;

        [Builder.Object] private readonly CheckButton chkShowEntriesFromAllVaults = null;

        [Builder.Object] private readonly CheckMenuItem mnuShowCheckOuts = null;

        [Builder.Object] private readonly CheckMenuItem mnuShowLockEdits = null;

        [Builder.Object] private readonly CheckMenuItem mnuShowRunningStates = null;

        [Builder.Object] private readonly ComboBox cbConnectionSource = null;

        [Builder.Object] private readonly ListStore storeConnections = null;

        [Builder.Object] private readonly ListStore storeConnectionStates = null;

        [Builder.Object] private readonly Menu mnuEntryStates = null;

        [Builder.Object] private readonly Menu mnuHidden = null;

        [Builder.Object] private readonly Menu mnuLocal = null;

        [Builder.Object] private readonly Menu mnuShownEntryStates = null;

        [Builder.Object] private readonly Menu mnuVPNGroups = null;

        [Builder.Object] private readonly MenuButton butStateSettings = null;

        [Builder.Object] private readonly MenuItem mnuDeleteState = null;

        [Builder.Object] private readonly MenuItem mnuLocateInEntryList = null;

        [Builder.Object] private readonly MenuItem mnuRefreshEntryStates = null;

        [Builder.Object] private readonly MenuItem mnuHiddenRefresh = null;

        [Builder.Object] private readonly MenuItem mnuHiddenUnhide = null;

        [Builder.Object] private readonly MenuItem mnuFocusSession = null;

        [Builder.Object] private readonly MenuItem mnuClose = null;

        [Builder.Object] private readonly MenuItem mnuRefreshLocal = null;

        [Builder.Object] private readonly MenuItem mnuRefreshVPNGroups = null;

        [Builder.Object] private readonly MenuItem mnuVpnGroupsDetails = null;

        [Builder.Object] private readonly SizeGroup sgConnectionStates = null;

        [Builder.Object] private readonly Stack stackViews = null;

        [Builder.Object] private readonly TreeView tvLocalConnections = null;

        [Builder.Object] private readonly TreeView tvConnectionStates = null;

        /// <summary>
        /// A System.Timers.Timer raises Elapsed on a thread pool thread, not the GTK thread; its
        /// handler passes the refresh to ThreadManager.Invoke.
        /// </summary>
        private readonly Timer tmRefresh;

        #endregion

        public NavigationOpenedSessionsView() : this(BuilderHelper.CreateBuilder())
        {
        }

        private NavigationOpenedSessionsView(Builder builder) : base(builder.GetRawOwnedObject(nameof(NavigationOpenedSessionsView)))
        {
            // Fills the [Builder.Object] fields from the builder, so every widget field is still
            // null before this call.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.engine = EngineCurrencyManager.DataSourceEngine;

            // The toggles show the options OnShownStatesOptionChanged saves; they are read before
            // any toggle is set, since each toggle saves them all.
            var options = OptionManager.OptionExtension;
            bool showCheckOuts = options.ShowCheckOutStates, showLockEdits = options.ShowLockEditStates, showRunning = options.ShowRunningStates;
            bool showAllUsers = options.ShowAllStates, showAllVaults = options.ShowOpenedConnectionsFromAllVaults;
            this.mnuShowCheckOuts.Active = showCheckOuts;
            this.mnuShowLockEdits.Active = showLockEdits;
            this.mnuShowRunningStates.Active = showRunning;
            this.chkShowEntriesFromAllUsers.Active = showAllUsers;
            this.chkShowEntriesFromAllVaults.Active = showAllVaults;

            // The sources this view has a page or a menu for.
            this.cbConnectionSource.PopulateLocalizedFromList(new[] { OpenedConnectionSource.OpenedConnection, OpenedConnectionSource.EntryState, OpenedConnectionSource.HiddenEntry, OpenedConnectionSource.VPNGroup }, OpenedConnectionSource.OpenedConnection);

            // AutoRefresh sets the interval and starts it.
            this.tmRefresh = new Timer();
            this.tmRefresh.Elapsed += this.tmRefresh_Tick;

            // Loads the list for the default OpenedConnection source, then SetControlStates sets
            // menu sensitivity and which checkboxes and state widgets are visible for that source.
            this.RefreshOpenedSessions();
            this.SetControlStates();
        }

        /// <summary>
        /// Mirrors the timer's Enabled flag, which tmRefresh_Tick clears for the length of each
        /// tick, so a read during a tick can report false.
        /// </summary>
        public bool AutoRefresh
        {
            get => this.tmRefresh.Enabled;
            set
            {
                // Stopping first and then setting Enabled and Interval makes each assignment
                // restart the count from zero with the interval currently in the options;
                // System.Timers.Timer throws if that interval is not above zero.
                this.tmRefresh.Stop();
                this.tmRefresh.Enabled = value;
                this.tmRefresh.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
            }
        }

        /// <summary>
        /// Reloads whichever list the source combo selects by calling OnSourceChanged directly.
        /// </summary>
        public void RefreshOpenedSessions()
        {
            this.OnSourceChanged(this, EventArgs.Empty);
        }

        private OpenedConnectionSource CurrentOpenedConnectionSource
        {
            get
            {
                // With no active combo item the OpenedConnection source is assumed, so menus and
                // sensitivity behave as for the local session list.
                if (this.cbConnectionSource.GetActiveIter(out var iter))
                {
                    return this.cbConnectionSource.GetSelectedValue<OpenedConnectionSource>();
                }

                return OpenedConnectionSource.OpenedConnection;
            }
        }

        private OpenedConnection CurrentLocalOpenedConnection
        {
            get
            {
                // Null when nothing is selected in tvLocalConnections; the cast relies on column 5
                // holding an OpenedConnection, as LoadLocalOpenedConnections appends.
                if (this.tvLocalConnections.Selection.GetSelected(out var model, out var iter))
                {
                    return (OpenedConnection)model.GetValue(iter, CONNECTIONLIST_COLUMN_CONNECTION);
                }

                return null;
            }
        }

        private ConnectionStateInformationItem CurrentConnectionState =>
            this.tvConnectionStates.GetSelectedValue<ConnectionStateInformationItem>(STATES_MODEL_VALUE_COLUMN);

        /// <summary>
        /// Decides whether a state row is listed. Other users' states pass only for an admin or
        /// vault owner with the all-users box checked; anyone else sees only rows whose UserID
        /// equals the current user's. Check-out, lock-edit and running states then need their own
        /// menu toggle on, while any other state type passes. Example: a non-admin with all three
        /// toggles on still sees only their own rows.
        /// </summary>
        private bool IsAddStateAllowed(ConnectionStateInformation connectionStateInformation)
        {
            if (!this.chkShowEntriesFromAllUsers.Active || !this.engine.IsAdminOrVaultOwner)
            {
                if (connectionStateInformation.UserID != this.engine.Context.User.UserID)
                {
                    return false;
                }
            }

            var addState = connectionStateInformation.State switch
            {
                ConnectionStateType.CheckOut => this.mnuShowCheckOuts.Active,
                ConnectionStateType.LockEdit => this.mnuShowLockEdits.Active,
                ConnectionStateType.Running => this.mnuShowRunningStates.Active,
                _ => true
            };

            return addState;
        }

        private void LoadLocalOpenedConnections()
        {
            // With no open session list, the session store is cleared and this method returns
            // without rebuilding the session list.
            if (OpenedConnectionManager.OpenedConnections == null)
            {
                this.storeConnections.Clear();
                return;
            }

            OpenedConnection selectedItem = null;

            // The selected session is remembered before Clear, since clearing the store drops the
            // selection.
            if (this.tvLocalConnections.Selection.CountSelectedRows() > 0)
            {
                selectedItem = this.tvLocalConnections.GetSelectedValue<OpenedConnection>(CONNECTIONLIST_COLUMN_CONNECTION);
            }

            this.storeConnections.Clear();

            foreach (var state in OpenedConnectionManager.OpenedConnections)
            {
                // A session whose entry cannot be found in the current engine is listed without
                // an image.
                var connection = this.engine.FindConnection(state.ConnectionID);

                // Row layout: entry image, title, start time in invariant culture, status icon,
                // the constant 10, then the OpenedConnection at CONNECTIONLIST_COLUMN_CONNECTION.
                this.storeConnections.AppendValues(connection?.GetLargeImage().ToPixbuf(), state.Title, state.StartTime.ToString(CultureInfo.InvariantCulture),
                    ImageResources.StatusEmbeddedSmall.ToPixbuf(), 10, state);
            }

            if (selectedItem == null)
            {
                return;
            }

            // Reselection matches on ConnectionID; with two sessions of the same entry the first
            // matching row is selected, because returning true ends the Foreach walk.
            this.tvLocalConnections.Selection.UnselectAll();

            this.storeConnections.Foreach((model, _, iter) =>
            {
                if (!(model.GetValue(iter, CONNECTIONLIST_COLUMN_CONNECTION) is OpenedConnection currentItem) || currentItem.ConnectionID != selectedItem.ConnectionID)
                {
                    return false;
                }

                this.tvLocalConnections.Selection.SelectIter(iter);

                return true;
            });
        }

        private void LoadStateConnections()
        {
            // A hidden view is not reloaded at all; its store keeps the old rows until a refresh
            // runs while it is visible.
            if (!this.Visible)
            {
                return;
            }

            // A null or empty state list clears the store and leaves nothing to reselect.
            if (ConnectionStateManager.ConnectionStateInformations == null ||
                ConnectionStateManager.ConnectionStateInformations != null && ConnectionStateManager.ConnectionStateInformations.Length < 1)
            {
                this.storeConnectionStates.Clear();
                return;
            }

            ConnectionStateInformationItem selectedItem = null;

            if (this.tvConnectionStates.Selection.CountSelectedRows() > 0)
            {
                selectedItem = this.tvConnectionStates.GetSelectedValue<ConnectionStateInformationItem>(STATES_MODEL_VALUE_COLUMN);
            }

            this.storeConnectionStates.Clear();

            foreach (var state in ConnectionStateManager.ConnectionStateInformations)
            {
                if (!this.IsAddStateAllowed(state))
                {
                    continue;
                }

                // Unlike the session list, a state whose entry the engine cannot find is skipped
                // instead of being shown without an image.
                var connection = this.engine.FindConnection(state.ConnectionID);

                if (connection == null)
                {
                    continue;
                }

                // The item wraps the raw state and adds display fields; the user name is resolved
                // per row from the state's UserID.
                var connectionStateInformationItem = new ConnectionStateInformationItem(state)
                {
                    ConnectionName = connection.Name,
                    Group = connection.Group,
                    User = UserManager.GetUserNameByUserInfoID(state.UserID)
                };

                // State types outside the three known ones get an empty label.
                this.storeConnectionStates.AppendValues(connection.GetSmallImage().ToPixbuf(), connectionStateInformationItem.ConnectionName, connectionStateInformationItem.State switch
                {
                    ConnectionStateType.CheckOut => UIResources.lblCheckOut,
                    ConnectionStateType.LockEdit => UIResources.lblLockEdit,
                    ConnectionStateType.Running => UIResources.lblRunning,
                    _ => string.Empty
                }, connectionStateInformationItem.Group, connectionStateInformationItem.User, connectionStateInformationItem);
            }

            if (selectedItem == null)
            {
                return;
            }

            // Reselection needs both ConnectionID and State to match, so two rows for the same
            // entry with different states stay distinct.
            this.tvConnectionStates.Selection.UnselectAll();

            this.storeConnectionStates.Foreach((model, _, iter) =>
            {
                if (!(model.GetValue(iter, STATES_MODEL_VALUE_COLUMN) is ConnectionStateInformationItem currentItem) || currentItem.ConnectionID != selectedItem.ConnectionID ||
                    currentItem.State != selectedItem.State)
                {
                    return false;
                }

                this.tvConnectionStates.Selection.SelectIter(iter);
                return true;
            });
        }

        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            // Only the right mouse button, button 3, opens a menu.
            if (arg.Event.Button != 3)
            {
                return;
            }

            // An unknown source maps to null and no menu pops up, though control states and the
            // delete label are still updated.
            var menu = this.CurrentOpenedConnectionSource switch
            {
                OpenedConnectionSource.OpenedConnection => this.mnuLocal,
                OpenedConnectionSource.EntryState => this.mnuEntryStates,
                OpenedConnectionSource.HiddenEntry => this.mnuHidden,
                OpenedConnectionSource.VPNGroup => this.mnuVPNGroups,
                _ => null
            };

            // Runs before the popup so Focus and Close are usable only when a local session is
            // selected and the local source is shown.
            this.SetControlStates();

            // The delete item's label follows the selected state's type; with no state selected
            // the label keeps whatever it was last set to.
            switch (this.CurrentConnectionState)
            {
                case { State: ConnectionStateType.CheckOut }:
                    this.mnuDeleteState.Label = UIResources.butCheckIn;
                    break;
                case { State: ConnectionStateType.LockEdit }:
                    this.mnuDeleteState.Label = UIResources.mnuReleaseLockEdit;
                    break;
                case { State: ConnectionStateType.Running }:
                    this.mnuDeleteState.Label = UIResources.mnuFlagAsClosed;
                    break;
            }

            menu?.Popup();
        }

        private void OnClose(object sender, EventArgs args)
        {
            // With no selection the close is skipped, but the list is refreshed either way.
            this.CurrentLocalOpenedConnection?.Close();
            this.OnRefresh(sender, args);
        }

        private void OnDeleteState(object sender, EventArgs args)
        {
            if (this.CurrentConnectionState is not { } state)
            {
                return;
            }

            // Each state type is undone through its own call: check-outs through
            // ActionManager.CheckIn on the entry, lock-edits and running flags through the
            // engine's state store by connection ID. Any other type writes nothing, but the states
            // are still reread and the list reloaded.
            switch (state.State)
            {
                case ConnectionStateType.CheckOut:
                    ActionManager.CheckIn(this.engine.FindConnection(state.ConnectionID), false);
                    break;
                case ConnectionStateType.LockEdit:
                    this.engine.DataSource.State.ReleaseLockEdit(state.ConnectionID);
                    break;
                case ConnectionStateType.Running:
                    this.engine.DataSource.State.MarkAsClosedRunnings(state.ConnectionID);
                    break;
            }

            // The manager's state list is reread first, since LoadStateConnections only reads
            // ConnectionStateManager.ConnectionStateInformations.
            ConnectionStateManager.RefreshConnectionStates();
            this.LoadStateConnections();
        }

        private void OnFocusSession(object sender, EventArgs args)
        {
            // Expects a selected local session; SetControlStates makes this item sensitive only
            // when one is selected.
            ConnectionManager.FocusConnection(this.engine.FindConnection(this.CurrentLocalOpenedConnection.ConnectionID));
        }

        private void OnLocateInEntryList(object sender, EventArgs args)
        {
            if (this.CurrentConnectionState == null)
            {
                return;
            }

            var connection = this.engine.FindConnection(this.CurrentConnectionState.ConnectionID);

            // The UI view mode is switched to the private or vault list that holds the entry
            // before the entry is selected there.
            UIManager.ViewMode = connection.IsPrivate ? ViewMode.Private : ViewMode.Vault;
            UIManager.FrmMain.SelectConnection(connection);
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            this.RefreshOpenedSessions();
        }

        private void OnSourceChanged(object sender, EventArgs args)
        {
            // No active combo item means no page change and no reload.
            if (!this.cbConnectionSource.GetActiveIter(out var iter))
            {
                return;
            }

            // Only the OpenedConnection and EntryState sources switch the stack and reload; for
            // HiddenEntry and VPNGroup the stack and stores are left as they were. Entry states
            // are refreshed in ConnectionStateManager first so the reload reads fresh data, while
            // the local list reads OpenedConnectionManager as it stands.
            switch ((OpenedConnectionSource)this.cbConnectionSource.Model.GetValue(iter, CB_COLUMN_VALUE))
            {
                case OpenedConnectionSource.OpenedConnection:
                    this.stackViews.SetVisibleChildFull(STACK_PAGE_CONNECTIONS, StackTransitionType.None);
                    this.LoadLocalOpenedConnections();
                    break;
                case OpenedConnectionSource.EntryState:
                    this.stackViews.SetVisibleChildFull(STACK_PAGE_STATES, StackTransitionType.None);
                    ConnectionStateManager.RefreshConnectionStates();
                    this.LoadStateConnections();
                    break;
            }
        }

        /// <summary>
        /// Reloads so the state list applies the toggles IsAddStateAllowed reads.
        /// </summary>
        private void OnToggleShownEntryStates(object sender, EventArgs args)
        {
            this.RefreshOpenedSessions();
        }

        private void SetControlStates()
        {
            var source = this.CurrentOpenedConnectionSource;
            this.mnuFocusSession.Sensitive = this.CurrentLocalOpenedConnection != null && source == OpenedConnectionSource.OpenedConnection;
            this.mnuClose.Sensitive = this.CurrentLocalOpenedConnection != null && source == OpenedConnectionSource.OpenedConnection;
            // Matches IsAddStateAllowed, where other users' states are listed only for admins or
            // vault owners.
            this.chkShowEntriesFromAllUsers.Visible = this.engine.IsAdminOrVaultOwner;
            // The all-vaults box shows only for administrators, on a data source that supports
            // reading opened connections from all vaults, when more than one repository exists.
            this.chkShowEntriesFromAllVaults.Visible = this.engine.Context.IsAdministrator && this.engine.DataSource.Log.IsGetOpenedConnectionsFromAllVaultsSupported &&
                                                       RepositoryManager.HasMultipleRepositories;

            // Every widget in sgConnectionStates is shown on the EntryState source and hidden on
            // any other.
            this.sgConnectionStates.Widgets.ForEach(widget => widget.Visible = this.CurrentOpenedConnectionSource == OpenedConnectionSource.EntryState);
        }

        private void tmRefresh_Tick(object sender, EventArgs e)
        {
            // Ticks do nothing unless the main UI is in the Session view mode.
            if (UIManager.ViewMode != ViewMode.Session)
            {
                return;
            }

            // Enabled is cleared for the call and set again after it; setting it true restarts the
            // full interval from that moment.
            this.tmRefresh.Enabled = false;

            ThreadManager.Invoke(this.RefreshOpenedSessions);
            this.tmRefresh.Enabled = true;
        }

        /// <summary>
        /// Writes all five option flags from the current toggles, whichever one changed; it does
        /// not reload the lists, which pick the values up on their next reload.
        /// </summary>
        private void OnShownStatesOptionChanged(object sender, EventArgs args)
        {
            OptionManager.OptionExtension.ShowCheckOutStates = this.mnuShowCheckOuts.Active;
            OptionManager.OptionExtension.ShowLockEditStates = this.mnuShowLockEdits.Active;
            OptionManager.OptionExtension.ShowRunningStates = this.mnuShowRunningStates.Active;
            OptionManager.OptionExtension.ShowAllStates = this.chkShowEntriesFromAllUsers.Active;
            OptionManager.OptionExtension.ShowOpenedConnectionsFromAllVaults = this.chkShowEntriesFromAllVaults.Active;
        }
    }
}
