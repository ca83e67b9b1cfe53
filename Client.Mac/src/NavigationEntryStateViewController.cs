/*
 * Lists connection states (check-out, edit lock, running) in a table and offers a context menu to
 * act on the row under the pointer or the first selected row. LoadStateConnections rebuilds the
 * rows from ConnectionStateManager.ConnectionStateInformations. CanViewStateInformation filters
 * them by option flags and the current user, and each state whose connection still resolves is
 * wrapped in a ConnectionStateInformationItem for the array controller. The filter flags live in
 * OptionManager.OptionExtension and are saved on every set. The check-in, release-lock and
 * flag-as-closed actions run in a fixed order: change the state, refresh the shared list, then
 * reload. OutlineMenuDelegate shows only the menu actions that fit the clicked row's state.
 */
using AppKit;
using Client;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Registers the class with the Objective-C runtime under this name so interface files can
    /// create it by name.
    /// </summary>
    [Register("NavigationEntryStateViewController")]
    public class NavigationEntryStateViewController : BaseViewController
    {
        // ------------------------------------------------------------------------
        bool _canSeeAll;
        /// <summary>
        /// Backs StatesConnections, whose exported key is statesConnections; LoadStateConnections
        /// replaces it as a whole array rather than changing it in place.
        /// </summary>
        ConnectionStateInformationItem[] _statesConnections;
        readonly Timer _hasUserActivityTimer = new Timer();

        // ------------------------------------------------------------------------
        public NavigationEntryStateViewController(nint handle) : base(handle)
        {
        }

        // ------------------------------------------------------------------------
        [Export("initWithCoder:")]
        public NavigationEntryStateViewController(NSCoder coder): base(coder)
        {
        }

        // ------------------------------------------------------------------------
        public NavigationEntryStateViewController() : base(nameof(NavigationEntryStateViewController), NSBundle.MainBundle)
        {
        }

        // ------------------------------------------------------------------------
        [Export("canSeeAll")]
        public bool CanSeeAll
        {
            get
            {
                return _canSeeAll;
            }
            set
            {
                // The assignment is wrapped in will/did change notifications for key-value
                // observing.
                WillChangeValue(nameof(CanSeeAll));
                _canSeeAll = value;
                DidChangeValue(nameof(CanSeeAll));
            }
        }

        // ------------------------------------------------------------------------
        [Export("canShowCheckOut")]
        public bool CanShowCheckOut
        {
            get
            {
                // The flag lives in the shared option object, not in this controller, so it
                // outlasts the view and is shared with anything else that reads the options.
                return OptionManager.OptionExtension.ShowCheckOutStates;
            }
            set
            {
                WillChangeValue(nameof(CanShowCheckOut));
                OptionManager.OptionExtension.ShowCheckOutStates = value;
                DidChangeValue(nameof(CanShowCheckOut));
                // Saving comes after DidChangeValue, so observers already see the new value when
                // the options are written out.
                OptionManager.SaveAllOptions();
            }
        }

        // ------------------------------------------------------------------------
        [Export("canShowEditLock")]
        public bool CanShowEditLock
        {
            get
            {
                return OptionManager.OptionExtension.ShowLockEditStates;
            }
            set
            {
                WillChangeValue(nameof(CanShowEditLock));
                OptionManager.OptionExtension.ShowLockEditStates = value;
                DidChangeValue(nameof(CanShowEditLock));
                OptionManager.SaveAllOptions();
            }
        }

        // ------------------------------------------------------------------------
        [Export("canShowRunning")]
        public bool CanShowRunning
        {
            get
            {
                return OptionManager.OptionExtension.ShowRunningStates;
            }
            set
            {
                WillChangeValue(nameof(CanShowRunning));
                OptionManager.OptionExtension.ShowRunningStates = value;
                DidChangeValue(nameof(CanShowRunning));
                // Persists through OptionManager.SaveOptions.
                OptionManager.SaveOptions();
            }
        }

        // ------------------------------------------------------------------------
        public AllConnectionView ConnectionView { get; set; }

        // ------------------------------------------------------------------------
        [Export("canShowAll")]
        public bool ShowAll
        {
            get
            {
                return OptionManager.OptionExtension.ShowAllStates;
            }
            set
            {
                WillChangeValue(nameof(ShowAll));
                OptionManager.OptionExtension.ShowAllStates = value;
                DidChangeValue(nameof(ShowAll));
                OptionManager.SaveOptions();
            }
        }

        // ------------------------------------------------------------------------
        [Export("statesConnections")]
        public ConnectionStateInformationItem[] StatesConnections {
            get
            {
                return _statesConnections;
            }
            set
            {
                WillChangeValue(nameof(StatesConnections));
                _statesConnections = value;
                DidChangeValue(nameof(StatesConnections));
            }
        }

        // ------------------------------------------------------------------------
        public new NavigationEntryStateView View => (NavigationEntryStateView)base.View;

        // ------------------------------------------------------------------------
        Business.Connection CurrentConnection
        {
            get
            {
                // A clicked row (for example a right-click) is the one every menu action works on.
                nint clickedRow = tvStateEntries != null ? tvStateEntries.ClickedRow : -1;
                // ClickedRow is -1 when the menu or action did not start over a row, so the lookup
                // falls through to the selection. The index applies to ArrangedObjects, not
                // StatesConnections, because the table shows the sorted arrangement.
                if (clickedRow > -1 && acStateEntries != null)
                {
                    var arranged = acStateEntries.ArrangedObjects().Cast<ConnectionStateInformationItem>().ToArray();
                    // Guards against a clicked index past the arranged list, for example after the
                    // rows were rebuilt shorter.
                    if (clickedRow < arranged.Length)
                    {
                        // The clicked row wins even when FindConnection returns null; in that case
                        // the selection is not consulted.
                        return EngineCurrencyManager.DataSourceEngine.FindConnection(arranged[clickedRow].ConnectionID);
                    }
                }

                // This step yields only selected rows, filtered to those whose connection still
                // resolves.
                var entries = GetStateEntriesConnections();

                // Otherwise the first selected connection is used; null when nothing is selected
                // or no selected entry still resolves.
                return entries.Length > 0 ? entries[0] : null;
            }
        }

        // ------------------------------------------------------------------------
        public override void AwakeFromNib()
        {
            // Bind visibility menu checkbox
            miShowAll.Bind(nameof(miShowAll.State), this, "canShowAll", null);
            // Each menu item's check state follows the matching exported boolean, so toggling an
            // option through its setter updates the checkbox.
            miShowCheckOut.Bind(nameof(miShowCheckOut.State), this, "canShowCheckOut", null);
            miShowLockEdit.Bind(nameof(miShowLockEdit.State), this, "canShowEditLock", null);
            miShowRunning.Bind(nameof(miShowRunning.State), this, "canShowRunning", null);

            // The transformer turns the item's integer image index into an image from the small
            // image list.
            var imageTransformer = new ImageListIndexToImageTransformer(Kernel.ImageService.SmallImageList);
            // The first column's image comes from the arranged objects through the transformer.
            // Other columns are not bound here.
            tvStateEntries.TableColumns()[0].Bind(NSCell.ImageBinding,
                acStateEntries, $"arrangedObjects.{nameof(ConnectionStateInformationItem.Image)}", new NSObjectExtensions.BindingOptions
                {
                    ValueTransformer = imageTransformer
                });
            // The delegate's NeedsUpdate runs before the context menu opens and hides the actions
            // that do not fit the clicked row.
            cmStateEntry.Delegate = new OutlineMenuDelegate(this);
            tvStateEntries.Menu = cmStateEntry;
            // Sorting uses State, the resolved display text, so rows are ordered alphabetically by
            // that text and not by enum value.
            acStateEntries.SortDescriptors = new[]{
                new NSSortDescriptor(nameof(ConnectionStateInformationItem.State), true)
            };

            // NSArrayController, still need to Refresh entry manually with RearrangeObjects
            acStateEntries.RearrangeObjects();

            // Base setup runs only after the bindings, menu and sort order are in place.
            base.AwakeFromNib();

            // Double Click action
            tvStateEntries.DoubleClick += tvStateEntries_DoubleClick;
        }
        /// <summary>
        /// A double-click on empty table space gives ClickedRow -1 and is ignored. Otherwise the
        /// connection is located in the navigation pane.
        /// </summary>
        public void tvStateEntries_DoubleClick(object sender, EventArgs e)
        {
            if(tvStateEntries.ClickedRow == -1)
			{
                return;
			}

            SelectCurrentConnectionInNavPane();

        }
        // ------------------------------------------------------------------------
        public Business.Connection[] GetStateEntriesConnections()
        {
            // The gate passes on either a clicked row or a selection, but only SelectedObjects is
            // read. A right-click with nothing selected therefore returns an empty array.
            if (tvStateEntries != null && acStateEntries != null &&
                IsClickedRowValid(tvStateEntries, acStateEntries))
            {
                var ret = new List<Business.Connection>();

                foreach (var state in acStateEntries.SelectedObjects.Cast<ConnectionStateInformationItem>().ToArray())
                {
                    // Selected entries whose connection no longer exists are dropped, so the
                    // result can be shorter than the selection.
                    var c = EngineCurrencyManager.DataSourceEngine.FindConnection(state.ConnectionID);

                    if (c != null)
                    {
                        ret.Add(c);
                    }
                }

                return ret.ToArray();
            }

            // Returns an empty array, not null, so callers can index-check with Length.
            return new Business.Connection[0];
        }

        // ------------------------------------------------------------------------
        public void LoadStateConnections()
        {
            // Administrator status is read again on every load.
            CanSeeAll = SecurityManager.IsAdministrator;
            // Only the selected row's index is remembered, not the item. After the reload,
            // whatever entry lands at that position becomes selected.
            nint oldSelection = -1;
            if (acStateEntries.SelectedObjects.Any())
            {
                oldSelection = tvStateEntries.SelectedRow;
            }

            // The controller is cleared before the emptiness check, so a null or empty shared list
            // leaves no rows.
            acStateEntries.Clear();

            if (ConnectionStateManager.ConnectionStateInformations == null || ConnectionStateManager.ConnectionStateInformations.Length < 1)
            {
                return;
            }

            var entries = new List<ConnectionStateInformationItem>();

            foreach (var states in ConnectionStateManager.ConnectionStateInformations)
            {
                // Filtered states are skipped before the connection lookup, so hidden types never
                // cost a FindConnection call.
                if (!CanViewStateInformation(states))
                {
                    continue;
                }

                var connection = EngineCurrencyManager.DataSourceEngine.FindConnection(states.ConnectionID);

                // States whose connection cannot be found, for example a deleted entry, produce no
                // row.
                if (connection != null)
                {
                    entries.Add(new ConnectionStateInformationItem(states, connection));
                }
            }

            // A single assignment publishes the whole new list with one change notification.
            StatesConnections = entries.ToArray();
            // Clamps the old index to the new last row. For example, old row 5 with 3 rows now
            // selects row 2; with 0 rows it becomes -1 and nothing is selected.
            oldSelection = (nint)Math.Min(oldSelection, (tvStateEntries.RowCount - 1));
            if (oldSelection > -1)
            {
                // Passing false replaces the selection instead of adding to it.
                tvStateEntries.SelectRow(oldSelection, false);
                return;
            }
            // Runs when no earlier selection applies or the table is now empty.
            tvStateEntries.DeselectRow(0);
        }

        // ------------------------------------------------------------------------
        /// <summary>
        /// Determine if a StateInformation should be viewable in the state pane
        /// </summary>
        /// <param name="stateInformation">ConnectionStateInformation</param>
        /// <returns>if row can be visible</returns>
        bool CanViewStateInformation(ConnectionStateInformation stateInformation)
        {
            // Hide all their of the same type
            if(!CanShowCheckOut)
                if (stateInformation.State == ConnectionStateType.CheckOut)
                    return false;

            // Each type filter only hides its own state; types not covered by a flag pass through
            // to the user check.
            if (!CanShowEditLock)
                if (stateInformation.State == ConnectionStateType.EditLock)
                    return false;

            // The same per-type rule applies to running entries.
            if (!CanShowRunning)
                if (stateInformation.State == ConnectionStateType.Running)
                    return false;

            // Hide connection thatis not ours
            if ((!ShowAll || !SecurityManager.IsAdministrator))
            {
                // Other users' entries show only when ShowAll is on and the user is an
                // administrator. An administrator with ShowAll off sees only their own entries.
                var currentUserId = SecurityManager.UserInfoID;
                // Without a current user ID, every entry is hidden whenever this branch applies.
                if (!currentUserId.HasValue || stateInformation.UserID != currentUserId.Value)
                    return false;
            }

            // Reaching here means the type flag allows the state and either ownership matches or
            // an administrator chose to see all.
            return true;
        }

        // ------------------------------------------------------------------------
        public override bool Release()
        {
            // When the base class declines to release, nothing here is disposed and false is
            // passed on.
            if (!base.Release())
            {
                return false;
            }

            // The menu is reached through the table, so it must be disposed before the table
            // itself.
            tvStateEntries.Menu.Dispose();
            tvStateEntries.Dispose();
            return true;
        }

        // ------------------------------------------------------------------------
        bool IsClickedRowValid(NSTableView outlineView, NSArrayController controller)
        {
            // True when the user clicked a row or has any selection; either one lets
            // GetStateEntriesConnections read the selection.
            return outlineView.ClickedRow > -1 || controller.SelectedObjects.Any();
        }

        // ------------------------------------------------------------------------
        void SelectCurrentConnectionInNavPane()
        {
            // Resolved once so the view mode and the selection both use the same connection.
            var connection = CurrentConnection;
            if (connection == null)
            {
                return;
            }
            // The view mode is switched first so the navigation pane shows the branch holding the
            // connection: Personal for private ones, Sessions otherwise.
            if (connection.IsPrivate)
            {
                GlobalManager.CurrentViewMode = ViewMode.Personal;
            }
            else
            {
                GlobalManager.CurrentViewMode = ViewMode.Sessions;
            }
            ((IConnectionSource)GlobalManager.MainForm).SelectConnection(connection);
        }

        // ------------------------------------------------------------------------
        #region View Action

        // ------------------------------------------------------------------------
        [Action("miCheckIn_Click:")]
        void CheckInClick(NSObject sender)
        {
            // Acts on CurrentConnection. The shared states are refreshed before reloading so the
            // rebuilt rows reflect the check-in.
            ActionManager.CheckIn(CurrentConnection);
            ConnectionStateManager.RefreshConnectionStates();
            LoadStateConnections();
        }

        // ------------------------------------------------------------------------
        [Action("miFlagAsClosed_Click:")]
        void FlagAsClosedClick(NSObject sender)
        {
            // Marks the running entries of this connection ID as closed, then follows the same
            // refresh-then-reload order.
            DataSourceManager.DataSource.State.MarkAsClosedRunnings(CurrentConnection.ID);
            ConnectionStateManager.RefreshConnectionStates();
            LoadStateConnections();
        }

        // ------------------------------------------------------------------------
        [Action("miLocateNavPane_Click:")]
        void LocateNavPaneClick(NSObject sender)
        {
            // Nothing happens when neither a clicked row nor a selection resolves to a connection.
            if (CurrentConnection == null)
            {
                return;
            }

            SelectCurrentConnectionInNavPane();
        }

        // ------------------------------------------------------------------------
        [Action("miRefresh_Click:")]
        void RefreshClick(NSObject sender)
        {
            // Refreshes the shared state list, then rebuilds the rows from it.
            ConnectionStateManager.RefreshConnectionStates();
            LoadStateConnections();
        }

        // ------------------------------------------------------------------------
        [Action("miReleaseLock_Click:")]
        void ReleaseLockClick(NSObject sender)
        {
            // The release result is kept in a local; refresh and reload run either way.
            bool success = DataSourceManager.DataSource.State.ReleaseLockEdit(CurrentConnection.ID);
            ConnectionStateManager.RefreshConnectionStates();
            LoadStateConnections();
        }

        // ------------------------------------------------------------------------
        [Action("miShowAll_Click:")]
        void ShowAllClick(NSObject sender)
        {
            // The setter saves the option. Only a reload follows, because filtering reuses the
            // shared list already loaded.
            ShowAll = !ShowAll;
            LoadStateConnections();
        }
        // ------------------------------------------------------------------------
        [Action("miShowCheckOut_Click:")]
        void ShowCheckOutClick(NSObject sender)
        {
            // Toggles and saves the check-out filter, then rebuilds the rows from the existing
            // shared list.
            CanShowCheckOut = !CanShowCheckOut;
            LoadStateConnections();
        }

        // ------------------------------------------------------------------------
        [Action("miShowLockEdit_Click:")]
        void ShowLockEditClick(NSObject sender)
        {
            // Toggles and saves the edit-lock filter, then rebuilds the rows.
            CanShowEditLock = !CanShowEditLock;
            LoadStateConnections();
        }

        // ------------------------------------------------------------------------
        [Action("miShowRunning_Click:")]
        void ShowRunningClick(NSObject sender)
        {
            // Toggles and saves the running filter, then rebuilds the rows.
            CanShowRunning = !CanShowRunning;
            LoadStateConnections();
        }
        #endregion

        // ------------------------------------------------------------------------
        #region Outlets

        // ------------------------------------------------------------------------
        [Outlet]
        NSArrayController acStateEntries { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenu cmStateEntry { get; set; }


        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miCheckIn { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miFlagAsClosed { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miLocateNavPane { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miRefresh { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miReleaseLock { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miShowAll { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miShowCheckOut { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miShowLockEdit { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSMenuItem miShowRunning { get; set; }

        // ------------------------------------------------------------------------
        [Outlet]
        NSTableView tvStateEntries { get; set; }

        // ------------------------------------------------------------------------
        void ReleaseDesignerOutlets()
        {
            // Each outlet is disposed and then nulled, so the null checks elsewhere (as in
            // CurrentConnection) see it as gone.
            if (acStateEntries != null)
            {
                acStateEntries.Dispose();
                acStateEntries = null;
            }

            if (tvStateEntries != null)
            {
                tvStateEntries.Dispose();
                tvStateEntries = null;
            }

            if (cmStateEntry != null)
            {
                cmStateEntry.Dispose();
                cmStateEntry = null;
            }

            if (miCheckIn != null)
            {
                miCheckIn.Dispose();
                miCheckIn = null;
            }

            if (miReleaseLock != null)
            {
                miReleaseLock.Dispose();
                miReleaseLock = null;
            }

            if (miFlagAsClosed != null)
            {
                miFlagAsClosed.Dispose();
                miFlagAsClosed = null;
            }

            if (miLocateNavPane != null)
            {
                miLocateNavPane.Dispose();
                miLocateNavPane = null;
            }

            if (miRefresh != null)
            {
                miRefresh.Dispose();
                miRefresh = null;
            }

            if (miShowAll != null)
            {
                miShowAll.Dispose();
                miShowAll = null;
            }

            if (miShowCheckOut != null)
            {
                miShowCheckOut.Dispose();
                miShowCheckOut = null;
            }

            if (miShowLockEdit != null)
            {
                miShowLockEdit.Dispose();
                miShowLockEdit = null;
            }

            if (miShowRunning != null)
            {
                miShowRunning.Dispose();
                miShowRunning = null;
            }
        }

        #endregion

        // ------------------------------------------------------------------------
        class OutlineMenuDelegate : NSMenuDelegate
        {
            /// <summary>
            /// Keeps the owning controller so the delegate can reach its private outlets.
            /// </summary>
            readonly NavigationEntryStateViewController _controller;

            public OutlineMenuDelegate(NavigationEntryStateViewController controller)
            {
                _controller = controller;
            }

            /// <summary>
            /// Left empty; highlighting an item changes nothing.
            /// </summary>
            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Resets to the default first: the three state actions hidden and Locate shown.
            /// Visibility from an earlier opening therefore never carries over.
            /// </summary>
            public override void NeedsUpdate(NSMenu menu)
            {
                nint clickedRow = _controller.tvStateEntries.ClickedRow;
                _controller.miCheckIn.Hidden = true;
                _controller.miReleaseLock.Hidden = true;
                _controller.miFlagAsClosed.Hidden = true;
                _controller.miLocateNavPane.Hidden = false;

                // Uses the arranged (sorted) objects so the clicked index matches the row on
                // screen.
                var arrayVersion = _controller.acStateEntries.ArrangedObjects().Cast<ConnectionStateInformationItem>().ToArray();
                ConnectionStateInformationItem data = null;
                // A menu opened outside any row shows no state action and no Locate.
                if (clickedRow == -1 )
                {
                    _controller.miLocateNavPane.Hidden = true;
                    return;
                }
                if ( clickedRow < arrayVersion.Length)
                {
                     data = arrayVersion[clickedRow];
                }

                // At most one state action becomes visible. For example, a right-click on an
                // EditLock row leaves only Release Lock and Locate.
                switch (data.StateType)
                {
                    case ConnectionStateType.CheckOut:
                        _controller.miCheckIn.Hidden = false;
                        break;
                    case ConnectionStateType.EditLock:
                        _controller.miReleaseLock.Hidden = false;
                        break;
                    case ConnectionStateType.Running:
                        _controller.miFlagAsClosed.Hidden = false;
                        break;
                }
            }
        }

        // ------------------------------------------------------------------------
        #region Item

        // ------------------------------------------------------------------------
        public class ConnectionStateInformationItem : NSObject
        {
            // ------------------------------------------------------------------------
            readonly Business.Connection _connection;
            /// <summary>
            /// Keeps the raw state so StateType can expose the enum value alongside the display
            /// text.
            /// </summary>
            readonly ConnectionStateInformation _connectionState;
            readonly string _userName;

            // ------------------------------------------------------------------------
            string _state;

            // ------------------------------------------------------------------------
            public ConnectionStateInformationItem(ConnectionStateInformation connectionState, Business.Connection connection)
            {
                // The user name is looked up once per item. It refreshes only when
                // LoadStateConnections builds new items.
                _userName = UserManager.GetUserNameByUserInfoID(connectionState.UserID);
                _connection = connection;
                _connectionState = connectionState;
                // The display text is fixed at construction, so the sort key stays stable while
                // the row exists.
                ResolveState();
            }

            // ------------------------------------------------------------------------
            [Export("connectionID")]
            public Guid ConnectionID
            {
                // CurrentConnection and GetStateEntriesConnections use this ID to look the
                // connection up again.
                get { return _connection.ID; }
            }

            // ------------------------------------------------------------------------
            [Export("connectionName")]
            public string ConnectionName
            {
                get { return _connection.Name; }
            }

            // ------------------------------------------------------------------------
            [Export("group")]
            public string Group
            {
                get { return _connection.Group; }
            }

            // ------------------------------------------------------------------------
            [Export("image")]
            public int Image
            {
                get
                {
                    // The image index is computed on every read instead of being cached.
                    return Kernel.ImageService.GetImageIndex(_connection);
                }
            }

            // ------------------------------------------------------------------------
            [Export("state")]
            public string State
            {
                // This display text is both what sorting uses and what the state column can show.
                get { return _state; }
            }

            // ------------------------------------------------------------------------
            public ConnectionStateType StateType
            {
                // Not exported to key-value coding; only the menu delegate reads it to pick which
                // action to show.
                get { return _connectionState.State; }
            }

            // ------------------------------------------------------------------------
            [Export("user")]
            public string User
            {
                get { return _userName; }
            }

            // ------------------------------------------------------------------------
            private void ResolveState()
            {
                // Finds the enum entry whose integer Value equals the state's value and takes its
                // Text as the display string.
                var t = UIHelper.GetEnumValues<ConnectionStateType>().ToManagedArray<Client.Scaffolds.EnumValueModel>().FirstOrDefault(x => x.Value == (int)_connectionState.State);
                _state = t.Text;
            }
        }
        #endregion
    }
}
