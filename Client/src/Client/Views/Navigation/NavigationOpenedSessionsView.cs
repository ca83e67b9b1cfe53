/*
 * Shows the user's open remote sessions in a panel that switches between two lists: sessions
 * opened locally, and connection states (check-outs, lock edits, running flags) read from the data
 * source. The source combo drives everything. OnSourceChanged flips the stack page and reloads the
 * matching ListStore, and RefreshOpenedSessions, the refresh menu items, the option toggles and
 * the timer all go through it. Each reload clears its store, refills it, then reselects the row
 * that matched the previous selection. The context-menu handlers act on the selected row and then
 * reload, so the lists reflect the change.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Gtk;
using Client.Helpers;
using Client.Utils;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Action = System.Action;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;
using MenuItem = Gtk.MenuItem;
using ImageResources = Daldevel.RemoteDesktopManager.Managers.ImageResources;

namespace Client.Views.Navigation
{
    public partial class NavigationOpenedSessionsView : BaseView
    {
        /// <summary>
        /// Index of the OpenedConnection object in storeConnections: LoadLocalOpenedConnections
        /// appends six values per row, and the object is the sixth, at index 5.
        /// </summary>
        private const int CONNECTIONLIST_COLUMN_CONNECTION = 5;
        /// <summary>
        /// Index of the ConnectionStateInformationItem in storeConnectionStates, which is likewise
        /// the sixth value appended per row.
        /// </summary>
        private const int STATES_MODEL_VALUE_COLUMN = 5;
        /// <summary>
        /// Column of the combo model that holds the OpenedConnectionSource value that
        /// OnSourceChanged reads.
        /// </summary>
        private const int CB_COLUMN_VALUE = 1;
        
        /// <summary>
        /// Passed to Stack.SetVisibleChildFull, so these must equal the child names of stackViews.
        /// </summary>
        private const string STACK_PAGE_STATES = "States";
        private const string STACK_PAGE_CONNECTIONS = "Connections";

        #region Fields

#pragma warning disable 649
        [Builder.Object] private readonly CheckButton chkShowEntriesFromAllUsers;

        [Builder.Object] private readonly CheckButton chkShowEntriesFromAllVaults;

        [Builder.Object] private readonly CheckMenuItem mnuShowCheckOuts;

        [Builder.Object] private readonly CheckMenuItem mnuShowLockEdits;

        [Builder.Object] private readonly CheckMenuItem mnuShowRunningStates;

        [Builder.Object] private readonly ComboBox cbConnectionSource;

        [Builder.Object] private readonly ListStore storeConnections;

        [Builder.Object] private readonly ListStore storeConnectionStates;

        [Builder.Object] private readonly Menu mnuEntryStates;

        [Builder.Object] private readonly Menu mnuHidden;

        [Builder.Object] private readonly Menu mnuLocal;

        [Builder.Object] private readonly Menu mnuShownEntryStates;

        [Builder.Object] private readonly Menu mnuVPNGroups;

        [Builder.Object] private readonly MenuButton butStateSettings;

        [Builder.Object] private readonly MenuItem mnuDeleteState;

        [Builder.Object] private readonly MenuItem mnuLocateInEntryList;

        [Builder.Object] private readonly MenuItem mnuRefreshEntryStates;

        [Builder.Object] private readonly MenuItem mnuHiddenRefresh;

        [Builder.Object] private readonly MenuItem mnuHiddenUnhide;

        [Builder.Object] private readonly MenuItem mnuFocusSession;

        [Builder.Object] private readonly MenuItem mnuClose;

        [Builder.Object] private readonly MenuItem mnuRefreshLocal;

        [Builder.Object] private readonly MenuItem mnuRefreshVPNGroups;

        [Builder.Object] private readonly MenuItem mnuVpnGroupsDetails;

        [Builder.Object] private readonly SizeGroup sgConnectionStates;

        [Builder.Object] private readonly Stack stackViews;

        [Builder.Object] private readonly TreeView tvLocalConnections;

        [Builder.Object] private readonly TreeView tvConnectionStates;

        private readonly System.Timers.Timer tmRefresh;

#pragma warning restore 649
        #endregion

        #region Constructors

        public NavigationOpenedSessionsView() : this(BuilderHelper.CreateBuilder("/home/runner/work/RDM/RDM/Linux/RemoteDesktopManager/Core/Client/Views/Navigation/NavigationOpenedSessionsView.cs"))
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// Reports and sets whether the periodic refresh timer runs; each set also re-reads the
        /// interval from the options.
        /// </summary>
        public bool AutoRefresh
        {
            get => tmRefresh.Enabled;
            set
            {
                // Stopping first means a new Enabled value and interval take effect from a fresh
                // start instead of continuing a pending tick.
                tmRefresh.Stop();
                tmRefresh.Enabled = value;
                tmRefresh.Interval = OptionManager.Options.OpenedConnectionAutoRefreshInterval;
            }
        }

        #endregion
		
        #region Method

        /// <summary>
        /// Reloads whichever list the combo currently selects by reusing the source-changed
        /// handler.
        /// </summary>
        public void RefreshOpenedSessions()
        {
            OnSourceChanged(this, EventArgs.Empty);
        }

        private OpenedConnectionSource CurrentOpenedConnectionSource
        {
            // Gives the default enum value when the combo has no active item.
            get => cbConnectionSource.GetActiveIter(out _) ? cbConnectionSource.GetSelectedValue<OpenedConnectionSource>() : default;
        }

        private OpenedConnection CurrentLocalOpenedConnection
        {
            // Null when no local row is selected; otherwise the row's OpenedConnection from column
            // 5.
            get => tvLocalConnections.Selection.GetSelected(out ITreeModel model, out TreeIter iter) ? (OpenedConnection) model.GetValue(iter, CONNECTIONLIST_COLUMN_CONNECTION) : null;
        }

        private ConnectionStateInformationItem CurrentConnectionState
        {
            get => tvConnectionStates.GetSelectedValue<ConnectionStateInformationItem>(STATES_MODEL_VALUE_COLUMN);
        }

        /// <summary>
        /// Filters a state row. When the all-users box is off, or the user is neither admin nor
        /// vault owner, only the current user's own states pass. For example, a non-admin never
        /// sees another user's check-out, whatever the checkbox shows. Then the per-type menu
        /// toggle decides, and state types without a toggle always pass.
        /// </summary>
        private bool IsAddStateAllowed(ConnectionStateInformation connectionStateInformation)
        {
            if (!chkShowEntriesFromAllUsers.Active || !Engine.IsAdminOrVaultOwner)
            {
                if (connectionStateInformation.UserID != Engine.Context.User.UserID)
                {
                    return false;
                }
            }

            return connectionStateInformation.State switch
            {
                ConnectionStateType.CheckOut => mnuShowCheckOuts.Active,
                ConnectionStateType.LockEdit => mnuShowLockEdits.Active,
                ConnectionStateType.Running => mnuShowRunningStates.Active,
                _ => true
            };
        }
        
        /// <summary>
        /// Rebuilds the local-session store from OpenedConnectionManager and keeps the selection on
        /// the same ConnectionID across the rebuild.
        /// </summary>
        private void LoadLocalOpenedConnections()
        {
            // A null session list empties the view rather than leaving stale rows.
            if (OpenedConnectionManager.OpenedConnections == null)
            {
                storeConnections.Clear();
                return;
            }
            
            OpenedConnection selectedItem = null;

            // The selection must be captured before Clear, because clearing the store drops it.
            if (tvLocalConnections.Selection.CountSelectedRows() > 0)
            {
                selectedItem = tvLocalConnections.GetSelectedValue<OpenedConnection>(CONNECTIONLIST_COLUMN_CONNECTION);
            }
            
            storeConnections.Clear();
            
            foreach (OpenedConnection openConnection in OpenedConnectionManager.OpenedConnections)
            {
                var connection = Engine.FindConnection(openConnection.ConnectionID);
                
                // The entry icon is null when the connection can no longer be found. The start
                // time is formatted with the invariant culture, so it does not follow the user's
                // locale.
                storeConnections.AppendValues(
                    connection?.GetLargeImage(Engine).ToPixbuf(),
                    openConnection.Title,
                    openConnection.StartTime.ToString(CultureInfo.InvariantCulture),
                    ImageResources.GetSvgSmallImage(SvgNames.Embedded, ImagePaletteType.Hidden).ToPixbuf(),
                    10,
                    openConnection);
            }
            
            // Try to select previously selected item
            if (selectedItem == null)
            {
                return;
            }
            
            // Foreach below stops at the first row whose ConnectionID matches, because returning
            // true ends a GTK model walk, so at most one row is reselected.
            tvLocalConnections.Selection.UnselectAll();
            
            storeConnections.Foreach((model, _, iter) => 
            { 
                var modelItem = model.GetValue(iter, CONNECTIONLIST_COLUMN_CONNECTION) as OpenedConnection;

                if (modelItem == null || modelItem.ConnectionID != selectedItem.ConnectionID)
                {
                    return false;
                }

                tvLocalConnections.Selection.SelectIter(iter);
                return true;
            });
        }

        /// <summary>
        /// Rebuilds the state store from ConnectionStateManager's cached array; the caller
        /// refreshes that cache when needed. A hidden view does nothing, so the store keeps its old
        /// rows until a later call.
        /// </summary>
        private void LoadStateConnections()
        {
            if (!Visible)
            {
                return;
            }
            
            // A null or empty state array both empty the store and skip the reselect logic.
            if (ConnectionStateManager.ConnectionStateInformations == null || ConnectionStateManager.ConnectionStateInformations != null && ConnectionStateManager.ConnectionStateInformations.Length < 1)
            {
                storeConnectionStates.Clear();
                return;
            }
            
            ConnectionStateInformationItem selectedItem = null;
            
            if (tvConnectionStates.Selection.CountSelectedRows() > 0)
            {
                selectedItem = tvConnectionStates.GetSelectedValue<ConnectionStateInformationItem>(STATES_MODEL_VALUE_COLUMN);
            }

            storeConnectionStates.Clear();
            
            foreach (ConnectionStateInformation connectionState in ConnectionStateManager.ConnectionStateInformations)
            {
                // Rows are dropped when the filter rejects them or when the entry no longer
                // resolves, so the store can hold fewer rows than the array.
                if (!IsAddStateAllowed(connectionState))
                {
                    continue;
                }
                
                Connection connection = Engine.FindConnection(connectionState.ConnectionID);

                if (connection == null)
                {
                    continue;
                }

                // The wrapper carries display names looked up here, and it is stored as the last
                // column so menu handlers can read the whole state back from the selection.
                var item = new ConnectionStateInformationItem(connectionState)
                {
                    ConnectionName = connection.Name,
                    Group = connection.Group,
                    User = ConnectionManager.DataSource.Context.User.GetUserNameByUserInfoID(connectionState.UserID)
                };
                
                // State types other than the three known ones show an empty state label.
                storeConnectionStates.AppendValues(
                    connection.GetSmallImage(Engine).ToPixbuf(),
                    item.ConnectionName,
                    item.State == ConnectionStateType.CheckOut ? UIResources.lblCheckOut : 
                    item.State == ConnectionStateType.LockEdit ? UIResources.lblLockEdit :
                    item.State == ConnectionStateType.Running ? UIResources.lblRunning :
                    String.Empty,
                    item.Group,
                    item.User,
                    item);
            }

            // Try to select previously selected item
            if (selectedItem == null)
            {
                return;
            }

            tvConnectionStates.Selection.UnselectAll();

            storeConnectionStates.Foreach((model, _, iter) =>
            {
                var modelItem = model.GetValue(iter, STATES_MODEL_VALUE_COLUMN) as ConnectionStateInformationItem;
                
                // A row matches on both ConnectionID and State, because one entry can appear
                // several times with different state types.
                if (modelItem == null || modelItem.ConnectionID != selectedItem.ConnectionID || modelItem.State != selectedItem.State)
                {
                    return false;
                }

                tvConnectionStates.Selection.SelectIter(iter);
                return true;
            });
        }

        #endregion

        #region events
        /// <summary>
        /// Right-click only. The popup menu is chosen by the current source, and menu item
        /// sensitivity and the delete item's label are set right before showing it.
        /// </summary>
        private void OnButtonReleased(object sender, ButtonReleaseEventArgs arg)
        {
            if (arg.Event.Button != 3) // right click
            {
                return;
            }
            
            Menu menu = CurrentOpenedConnectionSource switch
            {
                OpenedConnectionSource.Local => mnuLocal,
                OpenedConnectionSource.States => mnuEntryStates,
                OpenedConnectionSource.Hidden => mnuHidden,
                OpenedConnectionSource.VPN => mnuVPNGroups,
                _ => null
            };
            
            // Must run before Popup so Focus and Close reflect the current selection and source.
            SetControlStates();

            ConnectionStateInformationItem connectionStateInformation = CurrentConnectionState;

            // The same delete item serves all three state types. Its label is switched to match
            // the selected row, for example Check In for a check-out, and an unknown type keeps
            // the previous label.
            if (connectionStateInformation != null)
            {
                switch (connectionStateInformation.State)
                {
                    case ConnectionStateType.CheckOut:
                        mnuDeleteState.Label = UIResources.lblCheckIn;
                        break;
                    case ConnectionStateType.LockEdit:
                        mnuDeleteState.Label = UIResources.mnuReleaseLockEdit;
                        break;
                    case ConnectionStateType.Running:
                        mnuDeleteState.Label = UIResources.mnuFlagAsClosed;
                        break;
                }
            }

            // Sources without a menu map to null, so no popup appears.
            menu?.Popup();
        }

        /// <summary>
        /// After closing the selected local session, the list is reloaded so the closed row
        /// disappears.
        /// </summary>
        private void OnClose(object sender, EventArgs args)
        {
            CurrentLocalOpenedConnection?.Close();
            
            OnRefresh(sender, args);
        }
        
        /// <summary>
        /// Undoes the selected state according to its type, then refreshes the cached states and
        /// rebuilds the list so the removed row goes away.
        /// </summary>
        private void OnDeleteState(object sender, EventArgs args)
        {
            ConnectionStateInformationItem item = CurrentConnectionState;
            
            if (item == null)
            {
                return;
            }
            
            switch (item.State)
            {
                case ConnectionStateType.CheckOut:
                    // Check-in resolves the entry through the data-source engine and passes the
                    // row owner's user ID, so it acts on that user's check-out, not necessarily
                    // the current user's.
                    var engine = EngineCurrencyManager.DataSourceEngine;
                    var connection = engine.FindConnection(item.ConnectionID);
                    ActionManager.CheckIn(engine, connection, false, new[] {item.UserID});
                    break;
                case ConnectionStateType.LockEdit:
                    Engine.DataSource.State.ReleaseLockEdit(item.ConnectionID);
                    break;
                case ConnectionStateType.Running:
                    Engine.DataSource.State.MarkAsClosedRunnings(item.ConnectionID);
                    break;
            }
            
            ConnectionStateManager.RefreshConnectionStates(Engine);
            LoadStateConnections();
        }

        /// <summary>
        /// Brings the selected local session's window to front by resolving its entry from the
        /// stored ConnectionID.
        /// </summary>
        private void OnFocusSession(object sender, EventArgs args)
        {
            ConnectionManager.FocusConnection(Engine.FindConnection(CurrentLocalOpenedConnection.ConnectionID));
        }

        /// <summary>
        /// Switches the main window to the list that holds the entry (the local-data-source view
        /// for private entries, the shared list otherwise) before asking it to select the entry.
        /// </summary>
        private void OnLocateInEntryList(object sender, EventArgs args)
        {
            if (CurrentConnectionState == null)
            {
                return;
            }
            
            Connection connection = Engine.FindConnection(CurrentConnectionState.ConnectionID);

            UIManager.ViewMode = connection.IsPrivate ? ViewMode.LocalDataSource : ViewMode.List;
            
            ((IConnectionSource) UIManager.FrmMain).SelectConnection(connection);
        }

        private void OnRefresh(object sender, EventArgs args)
        {
            RefreshOpenedSessions();
        }

        /// <summary>
        /// Central reload path. It returns early when the combo has no active item. Sources other
        /// than Local and States leave the visible page and both stores unchanged.
        /// </summary>
        private void OnSourceChanged(object sender, EventArgs args)
        {
            if (!cbConnectionSource.GetActiveIter(out TreeIter iter))
            {
                return;
            }
            
            var source = (OpenedConnectionSource) cbConnectionSource.Model.GetValue(iter, CB_COLUMN_VALUE);
            
            switch (source)
            {
                case OpenedConnectionSource.Local:
                    stackViews.SetVisibleChildFull(STACK_PAGE_CONNECTIONS, StackTransitionType.None);
                    LoadLocalOpenedConnections();
                    break;
                case OpenedConnectionSource.States:
                    stackViews.SetVisibleChildFull(STACK_PAGE_STATES, StackTransitionType.None);
                    // States are re-fetched from the data source on every switch or refresh, while
                    // the local list is read from memory as is.
                    ConnectionStateManager.RefreshConnectionStates(Engine);
                    LoadStateConnections();
                    break;
            }
        }

        private void OnToggleShownEntryStates(object sender, EventArgs args)
        {
            RefreshOpenedSessions();
        }

        /// <summary>
        /// Enables Focus and Close only when a local session is selected on the Local source. Shows
        /// the all-users box only to admins and vault owners, and the all-vaults box only to
        /// administrators whose data source supports that query and who have more than one
        /// repository.
        /// </summary>
        private void SetControlStates()
        {
            var source = CurrentOpenedConnectionSource;
            bool isLocalConnection = CurrentLocalOpenedConnection != null && source == OpenedConnectionSource.Local;
            
            mnuFocusSession.Sensitive = isLocalConnection;
            mnuClose.Sensitive = isLocalConnection;

            chkShowEntriesFromAllUsers.Visible = Engine.IsAdminOrVaultOwner;
            chkShowEntriesFromAllVaults.Visible = Engine.Context.IsAdministrator
                && Engine.DataSource.Log.IsGetOpenedConnectionsFromAllVaultsSupported
                && RepositoryManager.HasMultipleRepositories;

            // Widgets in this size group are the state-specific controls, shown only while the
            // States source is active.
            sgConnectionStates.Widgets.ForEach(widget => widget.Visible = CurrentOpenedConnectionSource == OpenedConnectionSource.States);
        }

        /// <summary>
        /// Refreshes only while the main window is in opened-session view mode, so the timer keeps
        /// running but does no work elsewhere.
        /// </summary>
        private void tmRefresh_Tick(object sender, EventArgs e)
        {
            if (UIManager.ViewMode != ViewMode.OpenedSession)
            {
                return;
            }
            
            // The timer is disabled around the dispatch of the refresh so another tick is not
            // raised during it, and it is re-enabled afterwards.
            tmRefresh.Enabled = false;
            
            ThreadManager.Invoke(RefreshOpenedSessions, false, false);
            
            tmRefresh.Enabled = true;
        }

        /// <summary>
        /// Copies the filter toggles into the option extension only; it does not reload the list.
        /// </summary>
        private void OnStateOptionsChanged(object sender, EventArgs args)
        {
            OptionManager.OptionExtension.ShowCheckOutStates = mnuShowCheckOuts.Active;
            OptionManager.OptionExtension.ShowLockEditStates = mnuShowLockEdits.Active;
            OptionManager.OptionExtension.ShowRunningStates = mnuShowRunningStates.Active;
            OptionManager.OptionExtension.ShowAllStates = chkShowEntriesFromAllUsers.Active;
            OptionManager.OptionExtension.ShowOpenedConnectionsFromAllVaults = chkShowEntriesFromAllVaults.Active;
        }

        #endregion
    }
}
