/*
 * Builds and runs the main GTK window: a navigation stack of connection panes on one side, a
 * notebook of embedded session tabs, a header decorator (ribbon or menu) and a status bar.
 * Construction loads the widgets from a builder and restores the saved layout, then a one-shot
 * GLib timeout runs AfterWindowShown, which picks the data source, signs in, registers the action
 * buttons, enables drag and drop, starts the tick timer and does the first RefreshViewBase.
 * Navigation radio handlers mostly just set UIManager.ViewMode. RefreshViewBase reads that mode,
 * shows the matching pane (creating it on first use) and reloads it. The selection and query
 * properties route to the pane for the current mode, and while the Account pane is shown they
 * answer from the pane that was shown before it. SetControlStates builds a ConnectionControlStates
 * and pushes it to the decorator, embedded views, action buttons and status bar, and a nesting
 * counter lets callers suspend it.
 */
using Avalonia.Threading;
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Objects;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Client.Views.Controls.Decorators;
using Client.Views.Embedded;
using Client.Views.Navigation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Gdk;
using Gtk;
using UIManager = Daldevel.RemoteDesktopManager.Managers.UIManager;
using GLib;
using GUI.GtkSharp;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Action = System.Action;
using ActionButton = Client.Views.Controls.ActionButton;
using Drag = Gtk.Drag;
using NavigationAccountView = Client.Views.Navigation.NavigationAccountView;
using NavigationOpenedSessionsView = Client.Views.Navigation.NavigationOpenedSessionsView;
using TrayiconManager = Client.Managers.TrayiconManager;
using ShortcutManager = Client.Managers.ShortcutManager;
using IFormConnectionContainer = Client.Interfaces.IFormConnectionContainer;

namespace Client.Windows
{
    using TabPage = Client.Views.Controls.TabPage;

    /// <summary>
    /// Through its interfaces, other managers ask this window for the current selection, filter
    /// text and refreshes, and send it lock, status and layout requests, without knowing which
    /// navigation pane is showing.
    /// </summary>
    public class MainWindow : ApplicationWindow, ILinuxMainForm, IMainForm, IForm, IConnectionSource, IFilter, IConnectionSourceEx, IAllConnectionView, IActionButtonDisplay
    {
        /// <summary>
        /// The [UI] fields are filled by builder.Autoconnect in the private constructor, matching
        /// widget ids in the builder's definition, so none of them can be touched before that call.
        /// </summary>
        [UI] private readonly Box mainBox;
        [UI] private readonly Box headerBox;
        [UI] private readonly Box navigationPanel;
        [UI] private readonly Button butLockApplication;
        [UI] private readonly Button butOpenTopPane;
        [UI] private readonly Button butQuickConnect;
        [UI] private readonly Button butAdd;
        [UI] private readonly Button butEdit;
        [UI] private readonly Button butRefresh;
        [UI] private readonly Grid addGrid;
        [UI] private readonly HeaderBar titlebar;
        [UI] private readonly Notebook tabContainer;
        [UI] private readonly Paned splitView;
        [UI] private readonly RadioButton butNavFavorites;
        [UI] private readonly RadioButton butNavGlobalVault;
        [UI] private readonly RadioButton butNavSELROVIA;
        [UI] private readonly RadioButton butNavMyVault;
        [UI] private readonly RadioButton butNavPamVault;
        [UI] private readonly RadioButton butNavOpenedSessions;
        [UI] private readonly RadioButton butNavVault;
        [UI] private readonly RadioButton butNavAccount;
        [UI] private readonly Separator separatorRibbon;
        [UI] private readonly Stack mainStack;
        [UI] private readonly Stack navigationStack;

        /// <summary>
        /// Only a "text/uri-list" coming from another application is accepted as a drop.
        /// AfterWindowShown registers it with Drag.DestSet, and its DragDataReceived handler passes
        /// the dropped files to ImportExportHelper.
        /// </summary>
        private readonly TargetEntry[] targetsOtherApp = new TargetEntry[]
        {
            new TargetEntry("text/uri-list", TargetFlags.OtherApp, 2)
        };

        private readonly RDMStatusBar statusBar = new RDMStatusBar();

        /// <summary>
        /// This list stays empty until AfterWindowShown adds the five header buttons, so
        /// RefreshActionButtons applies states only to the status bar and decorator before then.
        /// </summary>
        public List<ActionButton> ActionButtons { get; } = [];
        /// <summary>
        /// It starts true so the first RefreshAllConnectionView always does a full load. That load
        /// clears it, and while it is set the early return for a user-cancelled data source is
        /// skipped.
        /// </summary>
        public bool ForceRefreshConnectionView { get; set; } = true;

        /// <summary>
        /// It holds the mode that was active when the Account pane opened, and the routing switches
        /// use it in place of Account. Its initial value is Account, which those switches send to
        /// the main connection tree.
        /// </summary>
        private ViewMode LastViewModeBeforeAccount { get; set; } = ViewMode.Account;

        #region Interface

        /// <summary>
        /// The root widget named "MainWindow" comes from the builder. Autoconnect must run before
        /// Translate because translation and everything after it use the bound fields. accountView
        /// is still null here, so Translate skips its settings reload.
        /// </summary>
        private MainWindow(Builder builder) : base(builder.GetRootWidget(nameof(MainWindow)))
        {
            builder.Autoconnect(this);

            Translate();

            Builder = builder;

            UIManager.RegisterModalWindow(this);

            Title = StaticResources.RemoteDesktopManager;
            Icon = Pixbuf.LoadFromResource(ResourceHelper.GetFullResourceNameFromQualifiedName("Resources.Images.icon.png"));
        }

        /// <summary>
        /// The order matters. InitWidgets packs the status bar before anything writes to it.
        /// EmbeddedViewManager gets the tab notebook before OpenDashboard places the dashboard in
        /// it. The timer is created here but stays disabled until AfterWindowShown. Work that needs
        /// a realized window is deferred to the 100 timeout.
        /// </summary>
        public MainWindow(bool firstLaunch) : this(BuilderHelper.CreateBuilder())
        {
            InitWidgets();
            RefreshUserFeedbackButton();

            // Publishing the window as UIManager.FrmMain this early lets the managers called later
            // in the constructor reach it.
            UIManager.FrmMain = this;

            EmbeddedViewManager.MainTabContainer = tabContainer;
            EmbeddedViewManager.OpenDashboard();

            // System.Timers.Timer raises Elapsed on a thread-pool thread, so TickManager.Tick is
            // marshalled through ThreadManager.Invoke rather than called directly. The interval is
            // 1000 milliseconds.
            timer = new System.Timers.Timer(1000.0);
            timer.Elapsed += (sender, args) => ThreadManager.Invoke(TickManager.Tick);

            // Onboarding starts either on the first launch or whenever the option asks for it on
            // every start-up.
            if (firstLaunch || OptionManager.Options.PromptOnboardingOnStartUp)
            {
                ActionManager.BeginOnboarding();
            }

            // RestoreLayout runs before the splash screen and before UpdateLayoutVisibility, so
            // the saved geometry and pane visibility are in place when the window first appears.
            RestoreLayout();

            SplashScreenManager.ShowSplashScreen(this);

            // We need the window handle to be created before we can call it (for auto sign-in)
            GLib.Timeout.Add(100, AfterWindowShown);

            UpdateLayoutVisibility();

            TrayiconManager.RefreshIndicator();

            tabContainer.SwitchPage += OnTabChanged;

            // During a backup the status bar shows a loading message that names the entry being
            // backed up, and ApplicationManager.DoEvents is called right after setting it.
            BackupManager.BackupStarted += (ce, _) =>
            {
                ShowLoadingStatusMessage($"{MsgResources.BackupInProgress} ({ce.Name})");
                ApplicationManager.DoEvents();
            };

            // When a backup ends, the loading message is cleared and replaced by a timed
            // notification, with 5 passed as its duration.
            BackupManager.BackupEnded += (ce, _) =>
            {
                ClearLoadingStatusMessage();

                StatusNotificationManager.ShowTimedStatusNotification($"{MsgResources.BackupCreated} ({ce.Name})", 5);
            };

            // The application is reported as loaded at the end of the constructor. This happens
            // before AfterWindowShown, which runs later from the GLib timeout.
            IApplicationService.ApplicationLoaded();
        }

        public IForm ActiveMdiChild { get; }

        protected Builder Builder { get; }

        public bool CancelRefreshFromAccountView { get; set; }

        /// <summary>
        /// It falls back to ConnectionTree when Source is null, for example before the pane for the
        /// current mode has been created.
        /// </summary>
        public ConnectionSourceContext ConnectionSourceContext => Source?.ConnectionSourceContext ?? ConnectionSourceContext.ConnectionTree;

        public ITreeConnectionSource CurrentAllConnectionTree => connectionTreeView?.ConnectionTree;

        public IAllConnectionView CurrentAllConnectionViewFrame => this;

        public Connection CurrentConnection => CurrentConnectionEx.Connection;

        /// <summary>
        /// Example: the user is in PamVault and opens Account. RefreshViewBase then sets
        /// LastViewModeBeforeAccount to PamVault, so this resolves through the PAM tree. Only the
        /// main-tree branch guards against a null view; every other branch relies on its pane
        /// having been created by its OnNav method when that mode was entered.
        /// </summary>
        public (ConnectionEngine Engine, Connection Connection) CurrentConnectionEx => (UIManager.ViewMode == ViewMode.Account ? LastViewModeBeforeAccount : UIManager.ViewMode) switch
        {
            ViewMode.Sessions or ViewMode.Vault or ViewMode.Account => connectionTreeView?.ConnectionTree.CurrentConnectionEx ?? (null, null),
            ViewMode.Favorites => ((IConnectionSourceEx)FavoriteConnectionSource).CurrentConnectionEx,
            ViewMode.PersonalVault => personalConnectionTreeView.ConnectionTree.CurrentConnectionEx,
            ViewMode.OpenedSessions => ((IConnectionSourceEx)TreeSource).CurrentConnectionEx,
            ViewMode.SELROVIA => navigationSELROVIAView.CurrentConnectionEx,
            ViewMode.PamVault => pamConnectionTreeView.PamConnectionTree.CurrentConnectionEx,
            ViewMode.Global => globalConnectionTreeView.GlobalConnectionTree.CurrentConnectionEx,
            _ => (null, null)
        };

        /// <summary>
        /// Each element of CurrentConnectionsEx is projected to its CurrentConnection, in the
        /// collection's order.
        /// </summary>
        public Connection[] CurrentConnections => CurrentConnectionsEx.Select(t => t.CurrentConnection).ToArray();

        /// <summary>
        /// The mode mapping is the same as in CurrentConnectionEx, and it gives null for a mode
        /// that has no branch.
        /// </summary>
        public ConnectionCollection CurrentConnectionsEx => (UIManager.ViewMode == ViewMode.Account ? LastViewModeBeforeAccount : UIManager.ViewMode) switch
        {
            ViewMode.Sessions or ViewMode.Vault or ViewMode.Account => connectionTreeView.ConnectionTree.CurrentConnectionsEx,
            ViewMode.Favorites => ((IConnectionSourceEx)FavoriteConnectionSource).CurrentConnectionsEx,
            ViewMode.PersonalVault => personalConnectionTreeView.ConnectionTree.CurrentConnectionsEx,
            ViewMode.OpenedSessions => ((IConnectionSourceEx)TreeSource).CurrentConnectionsEx,
            ViewMode.SELROVIA => navigationSELROVIAView.CurrentConnectionsEx,
            ViewMode.PamVault => pamConnectionTreeView.PamConnectionTree.CurrentConnectionsEx,
            ViewMode.Global => globalConnectionTreeView.GlobalConnectionTree.CurrentConnectionsEx,
            _ => null
        };

        /// <summary>
        /// These group and focus queries all go to Source, so they give null, or false for the bool
        /// ones, when the current mode has no pane yet.
        /// </summary>
        public Connection[] CurrentConnectionsWithGroups => Source?.CurrentConnectionsWithGroups;

        public Connection CurrentConnectionWithGroup => Source?.CurrentConnectionWithGroup;

        public Connection CurrentFocusedConnection => Source?.CurrentFocusedConnection;

        public string CurrentGroup => Source?.CurrentGroup;

        public Connection CurrentGroupConnection => Source?.CurrentGroupConnection;

        protected bool DisableRefresh { get; set; }

        private bool disableLayoutUpdate;

        public bool ExecutingFirstLoad { get; set; }

        public ITreeConnectionSource FavoriteConnectionSource => navigationFavoritesView?.ConnectionTree;

        public string Filter { get; set; }

        public string FilterText => Filter;

        public ITreeConnectionSource GlobalConnectionSource => globalConnectionTreeView?.GlobalConnectionTree;

        public bool IsConnectionRootSelected => Source?.IsConnectionRootSelected ?? false;

        /// <summary>
        /// It is true while at least one DisableSetControlStates call has not yet been matched by
        /// EnableSetControlStates.
        /// </summary>
        protected bool IsDisableSetControlStates => disableSetControlStatesCount > 0;

        public bool IsGroupSelected => Source?.IsGroupSelected ?? false;

        /// <summary>
        /// The window counts as miniaturized when GDK reports it either iconified or withdrawn
        /// (hidden). SaveLayout uses this to store the Minimized state.
        /// </summary>
        public bool IsMiniaturized => (Window.State & Gdk.WindowState.Iconified) == Gdk.WindowState.Iconified || (Window.State & Gdk.WindowState.Withdrawn) == Gdk.WindowState.Withdrawn;

        /// <summary>
        /// Nothing here assigns IsMinimised, so it reads false. Window state is taken from
        /// IsMiniaturized instead.
        /// </summary>
        public bool IsMinimised { get; }

        /// <summary>
        /// It stays false until RefreshAllConnectionView does its first full load.
        /// ResetFirstLoadedConnections sets it back to false to force the next full load.
        /// </summary>
        private bool firstloadedConnections;

        public IEnumerable<IForm> MdiChildren { get; }

        public ITreeConnectionSource PamConnectionSource => pamConnectionTreeView?.PamConnectionTree;

        public ITreeConnectionSource PersonalConnectionSource => personalConnectionTreeView?.ConnectionTree;

        /// <summary>
        /// RefreshViewBase sets this once. Until then RefreshSectionVisibility does not push states
        /// to the decorator, and AfterWindowShown runs the first RefreshViewBase itself.
        /// </summary>
        private bool firstRefreshDone = false;

        public ConnectionRootType RootType => TreeSource == null ? ConnectionRootType.None : TreeSource.RootType;

        /// <summary>
        /// Unlike TreeSource, SELROVIA mode gives the SELROVIA view itself. OpenedSessions mode
        /// defers to TreeSource, which for that mode is the main connection tree. So in SELROVIA
        /// mode SelectConnection and SelectConnections reach different panes.
        /// </summary>
        public IConnectionSource Source => (UIManager.ViewMode == ViewMode.Account ? LastViewModeBeforeAccount : UIManager.ViewMode) switch
        {
            ViewMode.Sessions or ViewMode.Vault or ViewMode.Account => connectionTreeView?.ConnectionTree,
            ViewMode.Favorites => FavoriteConnectionSource,
            ViewMode.PersonalVault => personalConnectionTreeView.ConnectionTree,
            ViewMode.OpenedSessions => TreeSource,
            ViewMode.SELROVIA => navigationSELROVIAView,
            ViewMode.PamVault => pamConnectionTreeView.PamConnectionTree,
            ViewMode.Global => globalConnectionTreeView.GlobalConnectionTree,
            _ => null,
        };

        /// <summary>
        /// Only the personal, global, favorites and PAM panes have their own tree. Every other
        /// mode, including SELROVIA, opened sessions and Account, falls back to the main connection
        /// tree. Unlike Source, this never yields null unless the tree view is not built yet.
        /// </summary>
        public ITreeConnectionSource TreeSource => (UIManager.ViewMode == ViewMode.Account ? LastViewModeBeforeAccount : UIManager.ViewMode) switch
        {
            ViewMode.PersonalVault => personalConnectionTreeView?.ConnectionTree,
            ViewMode.Global => globalConnectionTreeView?.GlobalConnectionTree,
            ViewMode.Favorites => navigationFavoritesView?.ConnectionTree,
            ViewMode.PamVault => pamConnectionTreeView?.PamConnectionTree,
            _ => connectionTreeView?.ConnectionTree,
        };

        public bool UseSilentRefresh { get; set; }

        /// <summary>
        /// It is IntPtr.Zero while the window has no GDK window, that is, before it is realized.
        /// </summary>
        public IntPtr WindowHandle => Window?.Handle ?? IntPtr.Zero;

        /// <summary>
        /// RefreshViewBase sets this at the end of each run. The next run compares it with Account
        /// to detect a return from the Account pane.
        /// </summary>
        private ViewMode LastViewMode { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Filtering uses FilterText (the current Filter) and applies only to the Sessions,
        /// PersonalVault and PamVault trees. In other modes only the scroll and the record of the
        /// applied filter happen.
        /// </summary>
        public void ApplyFilter()
        {
            // The tree state is saved only when no filter was applied last time, or when smart
            // auto-expand is off. This captures the unfiltered expansion before a filter narrows
            // the tree, so LoadTreeState can bring it back once the filter is cleared.
            if (string.IsNullOrEmpty(FilterManager.LastAppliedFilter) || OptionManager.Options.DisableSmartAutoExpandFilter)
            {
                CurrentAllConnectionViewFrame?.SaveStates(true);
            }

            switch (UIManager.ViewMode)
            {
                case ViewMode.Sessions:
                {
                    connectionTreeView.ConnectionTree.ApplyFilter(FilterText);

                    // When the filter is cleared, the saved expansion is restored. If that leaves
                    // nothing selected, the selection is reset and the saved selection is
                    // reloaded.
                    if (string.IsNullOrEmpty(Filter))
                    {
                        connectionTreeView.ConnectionTree.LoadTreeState();
                        if (connectionTreeView.ConnectionTree.CurrentSelection.Length == 0)
                        {
                            connectionTreeView.ConnectionTree.UnSelectAll();
                            connectionTreeView.ConnectionTree.LoadSelectionState();
                        }
                    }
                    break;
                }

                case ViewMode.PersonalVault:
                {
                    personalConnectionTreeView.ConnectionTree.ApplyFilter(FilterText);
                    break;
                }

                case ViewMode.PamVault:
                {
                    pamConnectionTreeView.PamConnectionTree.ApplyFilter(FilterText);
                    break;
                }
            }

            // This runs in every mode and uses the main connection tree directly, so
            // connectionTreeView must already exist.
            connectionTreeView.ConnectionTree.ScrollToSelectedConnection();

            // Recording the filter lets the next call tell whether a filter is already active,
            // which decides whether the tree state gets saved again.
            FilterManager.LastAppliedFilter = Filter;
        }

        /// <summary>
        /// In Sessions mode the reload goes through ThreadManager.RefreshConnections, and
        /// EndRefreshView completes it by rebuilding the tree. Other modes refresh synchronously
        /// through RefreshView. When DisableRefresh blocks the Sessions path, SetControlStates is
        /// skipped as well.
        /// </summary>
        public void BeginRefreshView(bool checkOnline)
        {
            if (UIManager.ViewMode == ViewMode.Sessions)
            {
                if (DisableRefresh)
                {
                    return;
                }

                ThreadManager.RefreshConnections(checkOnline);
            }
            else
            {
                RefreshView(checkOnline);
            }

            SetControlStates();
        }

        public void ClearLoadingStatusMessage()
        {
            statusBar.ClearLoadingMessage();
        }

        /// <summary>
        /// This is a nesting counter for suspending SetControlStates. Example: Disable, Disable,
        /// Enable leaves 1, so there is no refresh; one more Enable reaches 0 and refreshes once.
        /// </summary>
        private int disableSetControlStatesCount;

        public void DisableSetControlStates()
        {
            disableSetControlStatesCount++;
        }

        /// <summary>
        /// The count is clamped at zero, so an extra Enable cannot make later Disable calls
        /// ineffective. States are recomputed only when the outermost suspension ends and the
        /// caller asks for it.
        /// </summary>
        public void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            disableSetControlStatesCount--;

            if (disableSetControlStatesCount <= 0)
            {
                disableSetControlStatesCount = 0;

                if (shouldSetControlStates)
                {
                    SetControlStates();
                }
            }
        }

        /// <summary>
        /// Only Sessions mode rebuilds here, which pairs with the thread refresh started in
        /// BeginRefreshView. States are suspended during the load and restored in finally, so an
        /// exception cannot leave SetControlStates disabled, and exactly one recompute follows.
        /// </summary>
        public void EndRefreshView(bool checkOnline)
        {
            if (UIManager.ViewMode == ViewMode.Sessions)
            {
                DisableSetControlStates();

                try
                {
                    LoadAllConnectionView(true);
                }
                finally
                {
                    EnableSetControlStates();
                }
            }
        }

        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
            Source.ExpandGroup(groupName, connectionRootType);
        }

        public Gdk.Window GetMainWindow()
        {
            return Window;
        }

        /// <summary>
        /// An open advanced search window is refreshed against the current UI engine. Then the
        /// engine is loaded into the navigation view, and its full connection list is loaded into
        /// the tree in All mode.
        /// </summary>
        public void LoadAllConnectionView(bool saveState)
        {
            UIManager.AdvancedSearchWindow?.RefreshData(EngineCurrencyManager.CurrentUIEngine);

            var engine = EngineCurrencyManager.E17132;

            connectionTreeView.LoadEngine(engine);
            connectionTreeView.ConnectionTree.LoadConnectionList(engine, engine.Connections, ConnectionViewMode.All, saveState);
        }

        /// <summary>
        /// The lock screen is created on the first Lock, added to mainStack under "LockScreen", and
        /// disposed by Unlock.
        /// </summary>
        private LockedScreenView lockedScreenView;
        public void Lock()
        {
            if (lockedScreenView == null)
            {
                lockedScreenView = new LockedScreenView();
                mainStack.AddNamed(lockedScreenView, "LockScreen");
            }

            // Every child of the title bar is hidden so the header controls cannot be used while
            // the lock screen shows.
            titlebar.Foreach(w => w.Visible = false);

            mainStack.SetVisibleChildFull("LockScreen", StackTransitionType.SlideUp);

            UIManager.MinimizeOtherWindows(Kernel.UIService.FrmMain);
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        /// <summary>
        /// The returned pair is exactly what RemoveStatusMessage needs to pop this message, so
        /// callers must keep both values.
        /// </summary>
        public (uint ContexID, uint MessageId) PushStatusMessage(string message)
        {
            uint contextID = statusBar.GetContextId(message);
            uint newMsgID = statusBar.Push(contextID, message);
            return (contextID, newMsgID);
        }

        public void CheckForUpdate()
        {
            ActionManager.CheckForUpdate(false);
        }

        /// <summary>
        /// One states object is fanned out to every registered header button, the decorator if one
        /// is set, and the status bar.
        /// </summary>
        public void RefreshActionButtons(ConnectionControlStates states)
        {
            ActionButtons.ForEach(button => button.SetControlState(this, states));

            decorator?.SetControlStates(states);

            statusBar.RefreshActionButtons(states);
        }

        public void RefreshAllConnectionView()
        {
            RefreshAllConnectionView(true, false);
        }

        /// <summary>
        /// Order of work: a one-time VPN connect for the data source, then an early exit if the
        /// user cancelled, then either a full reload with state refresh or a plain relist of the
        /// engine's connections. DisableRefresh skips all of it.
        /// </summary>
        public void RefreshAllConnectionView(bool saveState, bool checkOnline, bool force = false)
        {
            if (DisableRefresh)
            {
                return;
            }

            var ds = ConnectionManager.DataSource;
            var engine = ds.Engine;

            // Each data-source ID is added before the VPN attempt, so a data source gets at most
            // one attempt for as long as the ID stays in the collection, even if the attempt
            // fails.
            if (!VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Contains(ds.ID))
            {
                VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Add(ds.ID);
                Connection connection = ImportExportManager.GetVPNConnectionFromRDMFile(ds.BeforeConnectVPNFileName);

                if (connection != null)
                {
                    try
                    {
                        // The VPN entry is opened in Force mode and marked as opening before the
                        // data source loads.
                        OpenConnectionParameter prm = new OpenConnectionParameter(Daldevel.RemoteDesktopManager.OpenConnectionMode.Force)
                        {
                            IsBeforeDataSourceLoad = true
                        };

                        // The entry gets a fresh ID, needs no checkout, allows an optional
                        // checkout comment, and is not allowed offline. These are set before
                        // opening so its own settings do not block the connection.
                        connection.ID = Guid.NewGuid();
                        connection.Security.CheckOutMode = Daldevel.RemoteDesktopManager.CheckOutMode.NoCheckout;
                        connection.Security.CheckOutCommentMode = CheckOutCommentMode.Optional;
                        connection.Security.AllowOffline = AllowOffline.No;
                        connection.Status = String.Empty;

                        // Credentials stored on the data source replace the entry's host
                        // credentials only when the override flag is set.
                        if (ds.BeforeConnectVPNOverrideCredentials)
                        {
                            connection.HostUserName = ds.BeforeConnectVPNUsername;
                            connection.HostDomain = ds.BeforeConnectVPNDomain;
                            connection.HostPassword = ds.BeforeConnectVPNPassword;
                        }

                        ConnectionManager.OpenConnection(connection, prm);
                        VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Add(new KeyValuePair<Guid, Connection>(ds.ID, connection));
                    }
                    catch (Exception ex)
                    {
                        // A failed VPN connect is logged and shown to the user, and the refresh
                        // below still continues.
                        LogManager.LogSilentError(ex, true);
                        UIManager.ShowErrorMessage(MsgResources.FailedToConnectToTheDataSourcesVPN);
                    }
                }
            }

            // A cancelled data source ends the refresh, unless the call is forced or a full
            // refresh is still pending.
            if (ds.UserCancelled && !force && !ForceRefreshConnectionView)
            {
                return;
            }

            // The full path runs when ConnectionManager.RefreshConnections returns true, when
            // forced, on the first load, when the pending flag is set, or when the data source is
            // not ready. It also clears the pending flag and marks the first load as done.
            if (ConnectionManager.RefreshConnections(engine) || force || !firstloadedConnections || ForceRefreshConnectionView || !ds.IsReady)
            {
                ConnectionStateManager.RefreshConnectionStates(engine);
                LogActions.DoFlagAsClosedAutoRefresh();
                firstloadedConnections = true;

                ForceRefreshConnectionView = false;

                LoadAllConnectionView(saveState);
            }
            else
            {
                // Otherwise the tree is only relisted from the engine's current connections,
                // without refreshing connection states.
                connectionTreeView.ConnectionTree.LoadConnectionList(engine, engine.Connections, ConnectionViewMode.All, saveState);
            }
        }

        public void RefreshDashboard()
        {
            EmbeddedViewManager.RefreshDashboard(this);
        }

        public void RefreshDataSources()
        {
            connectionTreeView?.RefreshDataSources();
            connectionTreeView?.RefreshRepositories();
        }

        public void RefreshPamAccount(IPamAccountViewModel account)
        {
            pamConnectionTreeView?.RefreshAccount(account);
        }

        public void RefreshPamConnectionView(bool isFullLoad = true, bool saveStates = true)
        {
            pamConnectionTreeView?.RefreshConnections(isFullLoad, saveStates);
        }

        public void RefreshRepositories()
        {
            ThreadManager.Invoke(() => connectionTreeView?.RefreshRepositories());
        }

        /// <summary>
        /// The decorator is swapped to match the window style. The current decorator widget leaves
        /// the header first, and a style that is neither Ribbon nor Menu leaves no decorator at
        /// all.
        /// </summary>
        public void RefreshSectionVisibility()
        {
            if (decorator?.Widget != null)
            {
                headerBox.Remove(decorator.Widget);
            }

            decorator = null;

            switch (OptionManager.Options.Style)
            {
                // Ribbon mode packs the decorator's own widget and shows the separator under it.
                case WindowUIStyle.Ribbon:
                    decorator = DecoratorManager.RibbonControlDecorator;
                    headerBox.Add(decorator.Widget);
                    separatorRibbon.Visible = true;
                    break;
                // Menu mode packs the decorator's MainMenu rather than its Widget, and hides the
                // ribbon separator.
                case WindowUIStyle.Menu:
                    decorator = DecoratorManager.MainMenuControlDecorator;
                    headerBox.Add(DecoratorManager.MainMenuControlDecorator.MainMenu);
                    separatorRibbon.Visible = false;
                    break;
            }

            // States are pushed to the new decorator only once RefreshViewBase has run at least
            // once.
            if (firstRefreshDone)
            {
                decorator?.SetControlStates(new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, this));
            }

            // If the Account pane is the visible child of the navigation stack, it reloads its
            // settings.
            if (accountView != null && navigationStack.VisibleChild == accountView)
            {
                accountView.LoadSettings();
            }
        }

        /// <summary>
        /// The tree view switches to the newly selected data source, and the shared connection-logs
        /// view, if it exists, follows the current data-source ID.
        /// </summary>
        public void RefreshSelectedDataSource()
        {
            connectionTreeView?.ChangeDatasource();

            if (EmbeddedViewManager.SharedConnectionLogsView != null)
            {
                EmbeddedViewManager.SharedConnectionLogsView.CurrentDataSourceID = ConnectionManager.DataSourceID;
            }
        }

        public void RefreshUserFeedbackButton()
        {
            statusBar.RefreshUserFeedbackButton();
        }

        /// <summary>
        /// These three variants differ only in the flags passed on. RefreshView saves tree state.
        /// RefreshViewChangeRepository skips saving and forces a full reload. RefreshViewForce
        /// saves, skips the online check and forces.
        /// </summary>
        public void RefreshView(bool checkOnline)
        {
            RefreshViewBase(true, checkOnline);
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
            RefreshViewBase(false, checkOnline, true);
        }

        public void RefreshViewForce()
        {
            RefreshViewBase(true, false, true);
        }

        /// <summary>
        /// Six layout options are reset to their visible defaults, and the status bar and panes are
        /// re-applied from them.
        /// </summary>
        public void ReinitializeWindow()
        {
            OptionManager.Options.ShowStatusBar = true;
            OptionManager.Options.HideUsernameLabel = false;
            OptionManager.Options.HideVersionLabel = false;
            OptionManager.Options.HideEntryCountLabel = false;
            OptionManager.Options.ShowSessionSectionPane = true;
            OptionManager.Options.ShowTopSectionPane = true;

            statusBar.LoadLayoutSettings();
            UpdateLayoutVisibility();
            // The window is resized to 1024 by 890, and the navigation splitter is moved to
            // position 0.
            Window.Resize(1024, 890);

            splitView.Position = 0;
        }

        public void RemoveStatusMessage(uint contextID, uint messageID)
        {
            statusBar.Remove(contextID, messageID);
        }

        public void ResetFirstLoadedConnections()
        {
            firstloadedConnections = false;
        }

        public void SaveColumns()
        {
            connectionTreeView.ConnectionTree.SaveColumns();
        }

        /// <summary>
        /// State checks run in order, so a window that is both minimized and maximized is stored as
        /// Minimized. Position and size go to LayoutManager as a LayoutInfo, the same type
        /// RestoreLayout reads back.
        /// </summary>
        public void SaveLayout()
        {
            // Save Main Window location and state
            if (IsMiniaturized)
            {
                OptionManager.Options.MainWindowState = LinuxFormWindowState.Minimized;
            }
            else if (Window.State.HasFlag(Gdk.WindowState.Maximized))
            {
                OptionManager.Options.MainWindowState = LinuxFormWindowState.Maximized;
            }
            else if (Window.State.HasFlag(Gdk.WindowState.Fullscreen))
            {
                OptionManager.Options.MainWindowState = LinuxFormWindowState.FullScreen;
            }
            else
            {
                OptionManager.Options.MainWindowState = LinuxFormWindowState.Normal;
            }

            // Save the positioning of the main window
            Window.GetPosition(out var xLocation, out var yLocation);

            LayoutManager.SaveLayout<LayoutInfo>(new LayoutInfo
            {
                WindowWidth = Window.Width,
                WindowHeight = Window.Height,
                SplitViewDividerX = splitView.Position,
                PositionX = xLocation,
                PositionY = yLocation
            });
        }

        public void SavePamStates()
        {
            pamConnectionTreeView.SaveStates();
        }

        /// <summary>
        /// Only the Sessions, PersonalVault, Global and PamVault trees save their expansion state.
        /// The other modes do nothing here.
        /// </summary>
        public void SaveStates(bool force)
        {
            switch (UIManager.ViewMode)
            {
                case ViewMode.Sessions:
                {
                    connectionTreeView?.ConnectionTree?.SaveTreeState();
                    break;
                }

                case ViewMode.PersonalVault:
                {
                    personalConnectionTreeView?.ConnectionTree?.SaveTreeState();
                    break;
                }

                case ViewMode.Global:
                {
                    globalConnectionTreeView?.GlobalConnectionTree?.SaveTreeState();
                    break;
                }

                case ViewMode.PamVault:
                {
                    pamConnectionTreeView?.PamConnectionTree?.SaveTreeState();
                    break;
                }
            }
        }

        /// <summary>
        /// A single selection goes to Source, while SelectConnections and SelectGroup go to
        /// TreeSource. In SELROVIA mode the first reaches the SELROVIA view and the others reach
        /// the main tree.
        /// </summary>
        public void SelectConnection(Connection connection, bool extendSelection)
        {
            Source?.SelectConnection(connection, extendSelection);
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            TreeSource?.SelectConnections(connections, includeGroups);
        }

        public void SelectConnections(Connection[] connections) => SelectConnections(connections, false);

        public void BeginRename() => Source?.BeginRename();

        /// <summary>
        /// Whether local favorites are allowed shows or hides the favorites tab, as SetControlStates does.
        /// </summary>
        public void UpdateFavoritesAllowed() => SetControlStates();

        /// <summary>
        /// No search panel to show, as in the macOS main window controllers.
        /// </summary>
        public void ShowSearch(bool forceShow)
        {
        }

        /// <summary>
        /// An ID that DataSourceManager cannot find is ignored, and the current data source stays
        /// as it is.
        /// </summary>
        public void SelectDataSource(Guid dataSourceId)
        {
            var ds = DataSourceManager.FindDataSource(dataSourceId);

            if (ds == null)
            {
                return;
            }

            ConnectionManager.DataSource = ds;
            RefreshSelectedDataSource();
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
            TreeSource?.SelectGroup(groupName, connectionRootType);
        }

        /// <summary>
        /// It recomputes the header, embedded-view and button states and decides which navigation
        /// tabs are visible.
        /// </summary>
        public void SetControlStates()
        {
            // Widget updates must happen on the main thread, so a call from any other thread
            // re-posts itself there and returns.
            if (!ThreadManager.IsMainThread)
            {
                ThreadManager.Invoke(SetControlStates);
                return;
            }

            // Nothing is recomputed while suspended or while no data source is selected.
            if (IsDisableSetControlStates)
            {
                return;
            }

            var ds = ConnectionManager.DataSource;

            if (ds == null)
            {
                return;
            }

            var engine = ds.Engine;
            var states = new ConnectionControlStates(engine, this);

            decorator?.SetControlStates(states);
            EmbeddedViewManager.SetControlStates(states);

            // A data source counts as offline without login when it supports security but is
            // neither logged in nor offline. Example: security supported, not logged in, not
            // offline gives true, and every navigation tab below is hidden.
            var isLogged = ds != null && ds.IsLogged;
            var isOffline = ds != null && ds.IsOffline;
            var isSecuritySupported = ds != null && ds.IsSecuritySupported;
            var isOfflineWithoutLogin = !isLogged && !isOffline && isSecuritySupported;

            // In launcher mode only the personal vault and account tabs can still show. Each tab
            // also needs its layout option and, where checked, engine support.
            butNavMyVault.Visible = OptionManager.Options.UILayoutOption.ShowTabPersonalConnections && PrivateConnectionManager.IsSupported(engine) && !isOfflineWithoutLogin;
            butNavPamVault.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabPamVault && PamVaultManager.IsSupported(engine) && !isOfflineWithoutLogin;
            butNavGlobalVault.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabGlobalConnections && GlobalConnectionManager.IsEditSupported(ds) && !isOfflineWithoutLogin;
            butNavOpenedSessions.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabOpenedConnections && !isOfflineWithoutLogin;
            butNavSELROVIA.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabSELROVIA && !isOfflineWithoutLogin;
            butNavFavorites.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabFavorites && FavoriteManager.AllowLocalFavorites && !isOfflineWithoutLogin;
            butNavAccount.Visible = OptionManager.Options.UILayoutOption.ShowTabAccountView && !isOfflineWithoutLogin;

            RefreshActionButtons(states);

            navigationPanel.Visible = OptionManager.Options.ShowSessionSectionPane;

            // If the personal vault tab was just hidden while it is the current mode, the mode
            // falls back to Sessions so the hidden pane is not left showing.
            if (!butNavMyVault.Visible && UIManager.ViewMode == ViewMode.PersonalVault)
            {
                UIManager.ViewMode = ViewMode.Sessions;
            }

            statusBar.SetControlStates(engine);

            // An empty gtk-menu-bar-accel turns off the GTK key that opens the menu bar, and
            // resetting the property restores GTK's default key.
            if (OptionManager.Options.DisableMenuBarAccelKey)
            {
                Gtk.Settings.Default.MenuBarAccel = String.Empty;
            }
            else
            {
                Gtk.Settings.Default.ResetProperty("gtk-menu-bar-accel");
            }
        }

        public void ShowLoadingStatusMessage(string message)
        {
            statusBar.ShowLoadingMessage(message);
        }

        /// <summary>
        /// The top pane's visibility option is flipped and saved right away, then the layout is
        /// re-applied.
        /// </summary>
        public void ToggleMenu()
        {
            if (disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.ShowTopSectionPane = !OptionManager.Options.ShowTopSectionPane;
            OptionManager.SaveOptions();
            UpdateLayoutVisibility();
        }

        public void ToggleNavigation()
        {
            if (disableLayoutUpdate)
            {
                return;
            }

            OptionManager.Options.ShowSessionSectionPane = !OptionManager.Options.ShowSessionSectionPane;
            OptionManager.SaveOptions();
            UpdateLayoutVisibility();
        }

        public void ToggleStatusBar()
        {
            statusBar.ToggleStatusBar();
        }

        /// <summary>
        /// After the builder widgets are translated, the dashboard and any visible Account pane are
        /// reloaded so their text follows as well.
        /// </summary>
        public void Translate()
        {
            BuilderHelper.Translate(this);

            EmbeddedViewManager.RefreshDashboard(this);
           
            if (accountView != null && navigationStack.VisibleChild == accountView)
            {
                accountView.LoadSettings();
            }
        }

        /// <summary>
        /// It assumes Lock has run, because it removes and disposes lockedScreenView. It always
        /// returns true, and clearing the field lets the next Lock build a new screen.
        /// </summary>
        public bool Unlock()
        {
            mainStack.SetVisibleChildFull("MainView", StackTransitionType.SlideDown);

            titlebar.Foreach(w => w.Visible = true);

            mainStack.Remove(lockedScreenView);
            lockedScreenView.Dispose();
            lockedScreenView = null;

            return true;
        }

        /// <summary>
        /// The main tree is updated first, then RefreshOtherViews reloads whichever secondary pane
        /// is current so it also shows the new connected state.
        /// </summary>
        public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            connectionTreeView?.ConnectionTree.UpdateConnectedConnection(id, groupName, remoteAppName);
            RefreshOtherViews();
        }

        public void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            connectionTreeView?.ConnectionTree.UpdateDisconnectedConnection(id, groupName, remoteAppName);
            RefreshOtherViews();
        }

        /// <summary>
        /// Panes and the status bar are shown or hidden from the options, and the decorator is
        /// refreshed against the E17132 engine.
        /// </summary>
        public void UpdateLayoutVisibility()
        {
            navigationPanel.Visible = OptionManager.Options.ShowSessionSectionPane;
            statusBar.Visible = OptionManager.Options.ShowStatusBar;
            headerBox.Visible = OptionManager.Options.ShowTopSectionPane;
            // The open-top-pane button is visible exactly when the header is hidden, which leaves
            // a control that brings the header back through ToggleMenu.
            butOpenTopPane.Visible = !headerBox.Visible;

            statusBar.RestoreLayout();

            decorator?.SetControlStates(new ConnectionControlStates(EngineCurrencyManager.E17132, this));
        }

        /// <summary>
        /// Sessions, SELROVIA and Account are not reloaded here. Only the secondary panes listed
        /// below reload.
        /// </summary>
        protected void RefreshOtherViews()
        {
            switch (UIManager.ViewMode)
            {
                case ViewMode.OpenedSessions:
                    {
                        RefreshOpenedConnectionView(true);
                        break;
                    }
                case ViewMode.Global:
                    {
                        globalConnectionTreeView.LoadGlobalConnections();
                        break;
                    }
                case ViewMode.PersonalVault:
                    {
                        personalConnectionTreeView.LoadPersonalConnections();
                        break;
                    }
                case ViewMode.Favorites:
                    {
                        navigationFavoritesView.LoadFavoriteConnections();
                        break;
                    }
                case ViewMode.PamVault:
                    {
                        pamConnectionTreeView.LoadPamConnections(true, true);
                        break;
                    }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// A null argument means a manual refresh. Otherwise the engine's connections are
        /// refreshed, and the opened-sessions list reloads with auto-refresh off; the passed value
        /// is restored afterwards.
        /// </summary>
        private void RefreshOpenedConnectionView(bool? autoRefresh)
        {
            // When user click to refresh from the navigation button it will be null
            if (autoRefresh == null)
            {
                openedSessionsView.RefreshOpenedSessions();
            }
            else
            {
                ConnectionManager.RefreshConnections(openedSessionsView.Engine);

                openedSessionsView.AutoRefresh = false;
                openedSessionsView.RefreshOpenedSessions();
                openedSessionsView.AutoRefresh = autoRefresh.Value;
            }
        }

        /// <summary>
        /// Each branch checks the navigation radio button, shows its pane (creating it on first
        /// use) and reloads it. Example: Sessions, then Account, then Sessions again. Entering
        /// Account stores Sessions as LastViewModeBeforeAccount. Coming back then skips the reload,
        /// ApplyFilter and SetControlStates because nothing changed.
        /// </summary>
        private void RefreshViewBase(bool saveState, bool checkOnline, bool force = false)
        {
            try
            {
                CancelRefreshFromAccountView = false;

                // Setting a radio button's Active can emit its toggled signal. The matching OnNav
                // handler then returns early because UIManager.ViewMode already equals its mode,
                // so there is no recursion.
                switch (UIManager.ViewMode)
                {
                    case ViewMode.Sessions:
                    {
                        butNavVault.Active = true;
                        OnNavVault();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.Sessions)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            RefreshAllConnectionView(saveState, checkOnline, force);
                        }
                        break;
                    }

                    case ViewMode.PersonalVault:
                    {
                        butNavMyVault.Active = true;
                        OnNavPersonalVault();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.PersonalVault)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            personalConnectionTreeView.LoadPersonalConnections();
                        }
                        break;
                    }

                    case ViewMode.Global:
                    {
                        butNavGlobalVault.Active = true;
                        OnNavGlobalVault();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.Global)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            globalConnectionTreeView.LoadGlobalConnections();
                        }

                        break;
                    }

                    case ViewMode.OpenedSessions:
                    {
                        butNavOpenedSessions.Active = true;
                        OnNavOpenedSessions();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.OpenedSessions)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            openedSessionsView.RefreshOpenedSessions();
                        }
                        break;
                    }

                    // The Favorites pane reloads the full connection view before loading
                    // favorites, whereas SELROVIA reloads it only when forced.
                    case ViewMode.Favorites:
                    {
                        butNavFavorites.Active = true;
                        OnNavFavoritesConnection();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.Favorites)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            RefreshAllConnectionView(saveState, checkOnline, force);
                            navigationFavoritesView.LoadFavoriteConnections();
                        }
                        break;
                    }

                    case ViewMode.PamVault:
                    {
                        butNavPamVault.Active = true;
                        OnNavPamVault();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.PamVault)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            LastViewMode = ViewMode.PamVault;
                            pamConnectionTreeView.LoadPamConnections(true, true);
                        }
                        break;
                    }

                    case ViewMode.Account:
                    {
                        butNavAccount.Active = true;
                        OnNavAccount();

                        LastViewModeBeforeAccount = LastViewMode;
                        CancelRefreshFromAccountView = true;
                        break;
                    }

                    case ViewMode.SELROVIA:
                    {
                        butNavSELROVIA.Active = true;
                        OnNavSELROVIA();

                        if (LastViewMode == ViewMode.Account && LastViewModeBeforeAccount == ViewMode.SELROVIA)
                        {
                            CancelRefreshFromAccountView = true;
                        }
                        else
                        {
                            if (force)
                            {
                                RefreshAllConnectionView(saveState, checkOnline, true);
                            }

                            navigationSELROVIAView.LoadSELROVIAConnections();
                        }
                        break;
                    }
                }

                // The mode is recorded after the switch so the next run can detect a return from
                // Account.
                LastViewMode = UIManager.ViewMode;

                if (!firstRefreshDone)
                {
                    firstRefreshDone = true;
                }

                statusBar.RefreshSearchUI(UIManager.ViewMode);

                // The filter and engine refresh happen only when the pane actually reloaded.
                if (!CancelRefreshFromAccountView)
                {
                    ApplyFilter();

                    EmbeddedViewManager.RefreshEngine(EngineCurrencyManager.CurrentUIEngine);
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            finally
            {
                // SetControlStates runs in finally, so states are refreshed even if a branch
                // threw, unless the refresh was skipped after a return from Account.
                if (!CancelRefreshFromAccountView)
                {
                    SetControlStates();
                }
            }
        }

        /// <summary>
        /// The header and navigation pane are hidden from the options, then the saved splitter,
        /// position and size are applied, then the start-up window state.
        /// </summary>
        private void RestoreLayout()
        {
            if (!OptionManager.Options.ShowTopSectionPane && headerBox != null)
            {
                headerBox.Visible = false;
            }

            if (!OptionManager.Options.ShowTopSectionPane)
            {
                headerBox.Visible = false;
            }

            if (!OptionManager.Options.ShowSessionSectionPane)
            {
                navigationPanel.Visible = false;
            }

            statusBar.RestoreLayout();

            // Restore Main Window location and state
            LayoutInfo layoutInfo = LayoutManager.LoadLayout<LayoutInfo>();
            
            // A missing saved layout leaves the builder's defaults for the splitter, position and
            // size.
            if (layoutInfo != null)
            {
                splitView.Position = layoutInfo.SplitViewDividerX;
                Window.Move(layoutInfo.PositionX, layoutInfo.PositionY);
            }
            
            var startupFormState = OptionManager.Options.StartupFormState;

            // Default start-up uses the state saved by SaveLayout, parsed by name and ignoring
            // case. Example: a saved Maximized parses to StartupFormState.Maximized, and Maximize
            // is called below.
            if (startupFormState == StartupFormState.Default)
            {
                startupFormState = Enum.Parse<StartupFormState>(OptionManager.Options.MainWindowState.ToString(), true);
            }
            
            // Only positive saved dimensions replace DefaultWidth and DefaultHeight, so a stored
            // zero keeps the default size.
            if (layoutInfo != null)
            {
                DefaultWidth = layoutInfo.WindowWidth > 0 ? layoutInfo.WindowWidth : DefaultWidth;
                DefaultHeight = layoutInfo.WindowHeight > 0 ? layoutInfo.WindowHeight : DefaultHeight;
                Window.Resize(DefaultWidth, DefaultHeight);
            }
            
            switch (startupFormState)
            {
                // Minimized start only sets UIManager.StartMinimized. The window is iconified just
                // below, and again on the first state event in Window_StateEvent.
                case StartupFormState.Minimized:
                {
                    UIManager.StartMinimized = true;
                    break;
                }

                case StartupFormState.Maximized:
                {
                    Maximize();
                    break;
                }

                case StartupFormState.FullScreen:
                {
                    Fullscreen();
                    break;
                }
            }

            if (UIManager.StartMinimized)
            {
                Iconify();
                UrgencyHint = false;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// This runs from the GLib timeout, and returning false removes that timeout, so everything
        /// here runs exactly once. This is why the action buttons and the drag handler are added
        /// only once.
        /// </summary>
        private bool AfterWindowShown()
        {
            using (DebugStopwatchManager.Create("Start up", true, ProfilerLevel.Startup))
            {
                RefreshSectionVisibility();

                if (OptionManager.Options.CheckForUpdateAtStartup && !OptionManager.Options.DisableAutoUpdate)
                {
                    UpdateManager.CheckForUpdateAsync(true, true);
                }

                // The data source is either chosen by the user or taken from the default before
                // automatic sign-in, so the sign-in acts on that data source.
                if (OptionManager.Options.PromptDataSourceOnStartUp)
                {
                    DataSourceManager.SelectDataSource();
                }
                else
                {
                    ConnectionManager.DataSource = DataSourceManager.GetDefaultDataSource();
                }

                // The go-offline flag is suppressed only for the duration of the automatic
                // sign-in, and finally clears it even if Login throws.
                if (OptionManager.Options.RDMOAutomaticSignIn && SystemService.AllowInternetAccess)
                {
                    using var m = DebugStopwatchManager.Create("Lucid-Login");
                    try
                    {
                        CloudManager.DisableGoOfflineFromLucidLogin = true;
                        CloudManager.Login(false, true);
                    }
                    finally
                    {
                        CloudManager.DisableGoOfflineFromLucidLogin = false;
                    }
                }

                // The main form is marked ready only after the data source and sign-in steps.
                Kernel.UIService.MainFormReady = true;

                // Each header button is paired with the action state that decides whether it is
                // enabled. RefreshActionButtons later uses these pairs.
                ActionButtons.Add(new ActionButton(butAdd) { ActionState = ActionStateManager.AddEntryState });
                ActionButtons.Add(new ActionButton(butEdit) { ActionState = ActionStateManager.EditConnectionState });
                ActionButtons.Add(new ActionButton(butLockApplication) { ActionState = ActionStateManager.LockApplicationState });
                ActionButtons.Add(new ActionButton(butQuickConnect) { ActionState = ActionStateManager.ShowQuickConnectState });
                ActionButtons.Add(new ActionButton(butRefresh) { ActionState = ActionStateManager.RefreshState });

                HttpBrowserLinkerManager.Start();

                // Dropped files are imported into the data-source engine that is current at the
                // moment of the drop.
                DragDataReceived += (o, args) =>
                {
                    ImportExportHelper.ImportDropppedFiles(EngineCurrencyManager.DataSourceEngine, o, args);
                };

                Drag.DestSet(this, DestDefaults.Motion | DestDefaults.Highlight | DestDefaults.Drop, targetsOtherApp, DragAction.Default | DragAction.Copy | DragAction.Move | DragAction.Link | DragAction.Private | DragAction.Ask);

                UIManager.Ready = true;

                // Enabling the timer only after UIManager.Ready means TickManager.Tick never runs
                // during start-up.
                timer.Enabled = true;

                AutoOpenManager.Process();

                MainFormManager.CheckRegistration(true);
                statusBar.RefreshLicenseLabel(EngineCurrencyManager.DataSourceEngine);

                // If nothing has refreshed the view yet, one refresh is done without saving state
                // or checking online.
                if (!firstRefreshDone)
                {
                    RefreshViewBase(false, false);
                }

                if (UpdateManager.NewVersionFound)
                {
                    EmbeddedViewManager.SelectPage(typeof(EmbeddedUpdateAvailableView));
                }

                // Unless the window is fullscreen or maximized, it is resized to the default size
                // that RestoreLayout may have set.
                if (!Window.State.HasFlag(Gdk.WindowState.Fullscreen) && !Window.State.HasFlag(Gdk.WindowState.Maximized))
                {
                    Resize(DefaultWidth, DefaultHeight);
                }
            }

            return false;
        }

        /// <summary>
        /// The status bar is packed at the end of mainBox, through its parent container if it
        /// already has one, so the container rather than the bar is what gets packed.
        /// </summary>
        private void InitWidgets()
        {
            mainBox.PackEnd(statusBar.Parent ?? statusBar, false, true, 0);

            advancedPaned = new AdvancedPaned(Builder.GetRawOwnedObject("advancedPaned"));
        }

        /// <summary>
        /// The main tree view calls this when its data source changes. It refreshes the license
        /// label and the action templates.
        /// </summary>
        private void OnDataSourceChanged(object sender, EventArgs args)
        {
            statusBar.RefreshLicenseLabel(EngineCurrencyManager.CurrentUIEngine);
            ActionManager.RefreshTemplates();
        }

        /// <summary>
        /// ConnectBefore makes this handler run before GTK's default key handling, so shortcuts are
        /// seen before focused widgets take the key.
        /// </summary>
        [ConnectBefore]
        private void OnKeyPressed(object sender, KeyPressEventArgs args)
        {
            ShortcutManager.HandleKeyPressed(args);
        }

        private AdvancedPaned advancedPaned;
        private BaseControlDecorator decorator;

        /// <summary>
        /// Each navigation view is null until its OnNav method first shows it. It is then added to
        /// navigationStack under its type name, which is also the name used to show it again.
        /// </summary>
        private NavigationAccountView accountView;
        private NavigationConnectionTreeView connectionTreeView;
        private NavigationFavoritesConnectionTreeView navigationFavoritesView;
        private NavigationGlobalConnectionTreeView globalConnectionTreeView;
        private NavigationSELROVIAConnectionView navigationSELROVIAView;
        private NavigationOpenedSessionsView openedSessionsView;
        private NavigationPamConnectionTreeView pamConnectionTreeView;
        private NavigationPersonalConnectionTreeView personalConnectionTreeView;
        private readonly System.Timers.Timer timer;

        /// <summary>
        /// The account settings reload every time the pane is shown, not only when it is created.
        /// </summary>
        private void OnNavAccount()
        {
            if (accountView == null)
            {
                accountView = new NavigationAccountView();
                navigationStack.AddNamed(accountView, accountView.GetType().ToString());
            }

            accountView.LoadSettings();
            navigationStack.SetVisibleChildFull(accountView.GetType().ToString(), StackTransitionType.None);
        }

        /// <summary>
        /// The radio group also fires for the button that loses its active state, so deactivations
        /// are ignored. Re-selecting the current mode is ignored too. Setting UIManager.ViewMode is
        /// the whole handler, and the same pattern repeats below.
        /// </summary>
        private void OnNavAccount(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.Account)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.Account;
        }

        private void OnNavFavorites(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.Favorites)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.Favorites;
        }

        private void OnNavFavoritesConnection()
        {
            if (navigationFavoritesView == null)
            {
                navigationFavoritesView = new NavigationFavoritesConnectionTreeView();
                navigationStack.AddNamed(navigationFavoritesView, navigationFavoritesView.GetType().ToString());
            }

            navigationStack.SetVisibleChildFull(navigationFavoritesView.GetType().ToString(), StackTransitionType.None);
        }

        private void OnNavGlobalVault()
        {
            if (globalConnectionTreeView == null)
            {
                globalConnectionTreeView = new NavigationGlobalConnectionTreeView();
                navigationStack.AddNamed(globalConnectionTreeView, globalConnectionTreeView.GetType().ToString());
            }

            navigationStack.SetVisibleChildFull(globalConnectionTreeView.GetType().ToString(), StackTransitionType.None);
        }

        private void OnNavGlobalVault(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.Global)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.Global;

            AnalyticsManager.AddFeatureEvent(FeatureType.GlobalVault);
        }

        private void OnNavSELROVIA()
        {
            if (navigationSELROVIAView == null)
            {
                navigationSELROVIAView = new NavigationSELROVIAConnectionView();
                navigationStack.AddNamed(navigationSELROVIAView, navigationSELROVIAView.GetType().ToString());
            }

            navigationStack.SetVisibleChildFull(navigationSELROVIAView.GetType().ToString(), StackTransitionType.None);
        }

        private void OnNavSELROVIA(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.SELROVIA)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.SELROVIA;
        }

        private void OnNavOpenedSessions()
        {
            if (openedSessionsView == null)
            {
                openedSessionsView = new NavigationOpenedSessionsView();
                navigationStack.AddNamed(openedSessionsView, openedSessionsView.GetType().ToString());
            }

            navigationStack.SetVisibleChildFull(openedSessionsView.GetType().ToString(), StackTransitionType.None);
        }

        private void OnNavOpenedSessions(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.OpenedSessions)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.OpenedSessions;
        }

        private void OnNavPamVault()
        {
            if (pamConnectionTreeView == null)
            {
                pamConnectionTreeView = new NavigationPamConnectionTreeView();
                navigationStack.AddNamed(pamConnectionTreeView, pamConnectionTreeView.GetType().ToString());
            }

            navigationStack.SetVisibleChildFull(pamConnectionTreeView.GetType().ToString(), StackTransitionType.None);
        }


        /// <summary>
        /// Unlike the other handlers, the PAM button does not set the mode. It runs the PAM vault
        /// action against the current data source's engine and records an analytics event.
        /// </summary>
        private void OnNavPamVault(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.PamVault)
            {
                return;
            }

            ActionStateManager.PamVaultState.ExecuteCommand(ConnectionManager.DataSource.Engine, this);

            AnalyticsManager.AddFeatureEvent(FeatureType.OpenPamVault);
        }

        private void OnNavPersonalVault()
        {
            if (personalConnectionTreeView == null)
            {
                personalConnectionTreeView = new NavigationPersonalConnectionTreeView();
                navigationStack.AddNamed(personalConnectionTreeView, personalConnectionTreeView.GetType().ToString());
            }

            navigationStack.SetVisibleChildFull(personalConnectionTreeView.GetType().ToString(), StackTransitionType.None);
        }

        private void OnNavPersonalVault(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.PersonalVault)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.PersonalVault;
        }

        /// <summary>
        /// The main tree view is created with OnDataSourceChanged as its callback, and its UI is
        /// refreshed each time it is shown.
        /// </summary>
        private void OnNavVault()
        {
            if (connectionTreeView == null)
            {
                connectionTreeView = new NavigationConnectionTreeView { DataSourceChanged = OnDataSourceChanged, };
                navigationStack.AddNamed(connectionTreeView, connectionTreeView.GetType().ToString());
            }

            connectionTreeView.RefreshUI();
            navigationStack.SetVisibleChildFull(connectionTreeView.GetType().ToString(), StackTransitionType.None);
        }

        private void OnNavVault(object sender, EventArgs args)
        {
            if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.Sessions)
            {
                return;
            }

            UIManager.ViewMode = ViewMode.Sessions;
        }

        private void OnOpenTopPaneClicked(object sender, EventArgs args)
        {
            ToggleMenu();
        }

        /// <summary>
        /// Only notebook children that are TabPage are handled. Focusing the embedded view is
        /// deferred through ThreadManager.Push with a delay of 500.
        /// </summary>
        private void OnPageAdded(object sender, PageAddedArgs args)
        {
            Widget widget = args.Child;

            if (widget is not TabPage tabPage)
            {
                return;
            }

            ThreadManager.Push(() => tabPage.EmbeddedView.FocusContent(), 500);
        }

        private void OnPageRemoved(object sender, PageRemovedArgs args)
        {
            Widget widget = args.Child;
            if (widget is not TabPage tabPage)
            {
                return;
            }

            ThreadManager.Push(() => tabPage.EmbeddedView.FocusContent(), 500);
        }


        /// <summary>
        /// A switch to the dashboard recomputes states because no connection is active there. Then,
        /// if the option is on, the tree selection follows the new tab. Returns inside the try
        /// still reach the finally, which refreshes the decorator. The option check returns before
        /// it.
        /// </summary>
        private void OnTabChanged(object sender, SwitchPageArgs args)
        {
            // Clear grid and others if there is no connections to interact with for the new tab
            if (tabContainer.CurrentPageWidget is EmbeddedDashboardView)
            {
                SetControlStates();
            }

            if (!OptionManager.Options.AutoFocusItemOnTabSelect)
            {
                return;
            }

            // Select connection in tree from tab
            try
            {
                // Nothing is selected when the current connection is already focused, or when the
                // new tab holds no connection container.
                if (EmbeddedViewManager.IsConnectionFocused(CurrentConnection))
                {
                    return;
                }

                if (tabContainer.CurrentPageWidget is not IFormConnectionContainer formContainer)
                {
                    return;
                }

                // The IDs are compared as nullable Guids, so two nulls count as equal and no
                // selection is made.
                var currentConnection = UIManager.CurrentTreeConnectionSource.CurrentConnection?.ID;

                var selectConnection = formContainer.EmbeddedView?.Connection?.ID;

                if (currentConnection == selectConnection)
                {
                    return;
                }

                // The CancelFocusDashboard flag is raised only on the Sessions, Global or PAM pane
                // before the selection. Other modes select without setting it.
                switch (UIManager.ViewMode)
                {
                    case ViewMode.Sessions:
                        {
                            connectionTreeView.CancelFocusDashboard = true;
                            break;
                        }

                    case ViewMode.Global:
                        {
                            globalConnectionTreeView.CancelFocusDashboard = true;
                            break;
                        }

                    case ViewMode.PamVault:
                        {
                            pamConnectionTreeView.CancelFocusDashboard = true;
                            break;
                        }
                }

                // This will either focus the connection in the current visible tree
                // or load the connection tree and focus it.
                SelectConnection(formContainer.EmbeddedView.Connection);
            }
            finally
            {
                // States are recomputed on every run through the try block, even after an early
                // return inside it. The decorator is dereferenced here without a null check.
                ConnectionControlStates states;

                using (DebugStopwatchManager.Create("States", true, ProfilerLevel.O2))
                {
                    states = new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, this);
                }

                using (DebugStopwatchManager.Create("Decorators", true, ProfilerLevel.O2))
                {
                    decorator.SetControlStates(states);
                }
            }
        }

        /// <summary>
        /// GTK asks for a target when a detachable tab is dropped outside the notebook. A new
        /// undocked window is sized to the page, gets a fresh notebook, and is moved to the drop
        /// point. The notebook goes back in RetVal so GTK moves the page into it.
        /// </summary>
        private void OnTabNeedsWindow(object sender, CreateWindowArgs args)
        {
            var window = EmbeddedViewManager.GetUndockedWindow();

            window.SetDefaultSize(args.Page.AllocatedWidth, args.Page.AllocatedHeight);

            var notebook = EmbeddedViewManager.InsertNewNotebookInWindow(window);
            
            window.Move(args.X, args.Y);
            window.ShowAll();

            args.RetVal = notebook;
        }

        /// <summary>
        /// After a toggle the decorator is given fresh states so its controls match the new pane
        /// visibility.
        /// </summary>
        private void OnToggleNavigation(object sender, EventArgs args)
        {
            ToggleNavigation();
            decorator.SetControlStates(new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, this));
        }

        private void OnToggleTopPane(object sender, EventArgs args)
        {
            ToggleMenu();
            decorator.SetControlStates(new ConnectionControlStates(EngineCurrencyManager.CurrentUIEngine, this));
        }

        #endregion

        #region Window Events

        /// <summary>
        /// Setting RetVal to true stops GTK from destroying the window. With minimize-on-close the
        /// window is just hidden. A refused QuitApplication cancels the close. Otherwise the GTK
        /// main loop is told to quit.
        /// </summary>
        private void Window_DeleteEvent(object sender, DeleteEventArgs a)
        {
            if (OptionManager.Options.MinimizeOnClose)
            {
                a.RetVal = true;
                Hide();
                return;
            }

            if (!ActionManager.QuitApplication(true))
            {
                a.RetVal = true;
                return;
            }

            Gtk.Application.Quit();
        }

        /// <summary>
        /// StartMinimized acts once: the first state event clears it and iconifies again. An
        /// iconified or withdrawn state minimizes the application, and the tray indicator is
        /// refreshed on every change.
        /// </summary>
        private void Window_StateEvent(object sender, WindowStateEventArgs args)
        {
            if (UIManager.StartMinimized)
            {
                UIManager.StartMinimized = false;
                Iconify();
            }

            if ((args.Event.NewWindowState & Gdk.WindowState.Iconified) == Gdk.WindowState.Iconified ||
                (args.Event.NewWindowState & Gdk.WindowState.Withdrawn) == Gdk.WindowState.Withdrawn)
            {
                UIManager.MinimizeApplication();
            }
            
            TrayiconManager.RefreshIndicator();

            //Show or Hide in task bar
            switch (OptionManager.Options.TaskbarVisibility)
            {
                // Both skips the taskbar only while iconified, and None only while withdrawn.
                // NonMaximized always skips it, and any other setting always shows the window in
                // the taskbar.
                case UIElementVisibility.Both:
                    SkipTaskbarHint = args.Event.NewWindowState.HasFlag(Gdk.WindowState.Iconified);
                    break;
                case UIElementVisibility.None:
                    SkipTaskbarHint = args.Event.NewWindowState.HasFlag(Gdk.WindowState.Withdrawn);
                    break;
                case UIElementVisibility.NonMaximized:
                    SkipTaskbarHint = true;
                    break;
                default:
                    SkipTaskbarHint = false;
                    break;
            }
        }

        #endregion
    }
}
