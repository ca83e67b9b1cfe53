/*
 * Main application window for the GTK client. The constructor builds the header layout from
 * builder-bound widgets, restores the saved window layout, and schedules AfterWindowShown to
 * finish startup: it picks the data source, wires the action buttons and drag-and-drop, and starts
 * the one-second tick timer. The navigation radio buttons change UIManager.ViewMode.
 * RefreshViewBase maps the current mode to a page in navigationStack, which is created on first
 * use, loads that page's data, reapplies the filter and recomputes control states. Most connection
 * queries are forwarded to TreeSource, the tree of the active mode. SetControlStates can be
 * suspended by paired DisableSetControlStates/EnableSetControlStates calls that share a counter,
 * and it re-queues itself on the main thread when called from another thread.
 */
using Client.Helpers;
using Client.Interfaces;
using Client.Managers;
using Client.Menus;
using Client.Objects;
using Client.Utils;
using Client.Views;
using Client.Views.Controls;
using Client.Views.Embedded;
using Client.Views.Navigation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services.Managers;
using GLib;
using Gtk;
using Gdk;
using System;
using System.Collections.Generic;
using System.Linq;
using Action = System.Action;
using ConnectionManager = Daldevel.RemoteDesktopManager.Managers.ConnectionManager;
using Object = GLib.Object;
using ScrolledWindow = Gtk.ScrolledWindow;
using TargetEntry = Gtk.TargetEntry;
using Timeout = GLib.Timeout;

namespace Client.Windows;
/// <summary>
///     This class represents the main form for the whole App and manages all the tabs, windows of the app.
/// </summary>
public class MainWindow : BaseWindow, ILinuxMainForm
{
    //Descendant object
    [Builder.Object] private readonly Button butLockApplication = null!;
    /// <summary>
    /// Navigation radio buttons, one per view mode. Their handlers below change UIManager.ViewMode,
    /// and RefreshViewBase sets Active on the button that matches the mode it is loading.
    /// </summary>
    [Builder.Object] private readonly RadioButton butNavFavorites = null!;
    [Builder.Object] private readonly RadioButton butNavGlobalVault = null!;
    [Builder.Object] private readonly RadioButton butNavSELROVIA = null!;
    [Builder.Object] private readonly RadioButton butNavMyVault = null!;
    [Builder.Object] private readonly RadioButton butNavPamVault = null!;
    [Builder.Object] private readonly RadioButton butNavOpenedSessions = null!;
    [Builder.Object] private readonly RadioButton butNavVault = null!;
    [Builder.Object] private readonly RadioButton butNavAccount = null!;
    [Builder.Object] private readonly Button butOpenTopPane = null!;
    [Builder.Object] private readonly Button butQuickConnect = null!;
    /// <summary>
    /// Notebook that hosts the embedded views. The constructor hands it to EmbeddedViewManager, and
    /// OnTabChanged reads its current page to keep the tree selection in step with the visible tab.
    /// </summary>
    [Builder.Object] private readonly Notebook tabContainer = null!;
    [Builder.Object] private readonly Box headerBox = null!;
    /// <summary>
    /// Holds the "MainView" child and, while the application is locked, a "LockScreen" child that
    /// Lock adds and Unlock removes.
    /// </summary>
    [Builder.Object] private readonly Stack mainStack = null!;
    [Builder.Object] private readonly Box navigationPanel = null!;
    /// <summary>
    /// Pages are added here on first use, each named by the full type name of its view. The same
    /// name is used again to make that page visible.
    /// </summary>
    [Builder.Object] private readonly Stack navigationStack = null!;
    /// <summary>
    /// Its divider position is saved by SaveLayout, restored by RestoreLayout, and reset to 0 by
    /// ReinitializeWindow.
    /// </summary>
    [Builder.Object] private readonly Paned splitView = null!;
    [Builder.Object] private readonly Button butAdd = null!;
    [Builder.Object] private readonly Button butEdit = null!;
    [Builder.Object] private readonly Button butRefresh = null!;
    [Builder.Object] private readonly Grid addGrid = null!;
    [Builder.Object] private readonly HeaderBar titlebar = null!;

    /// <summary>
    /// Created in the constructor but only enabled near the end of AfterWindowShown, so
    /// TickManager.Tick does not run before the window is ready.
    /// </summary>
    private readonly System.Timers.Timer timer;
    private readonly MainMenu mainMenu = new();
    private readonly RDMStatusBar statusBar = new();
    /// <summary>
    /// Single drop target that accepts URI lists, and only from other applications because of
    /// TargetFlags.OtherApp. AfterWindowShown registers it with Drag.DestSet.
    /// </summary>
    private readonly TargetEntry[] targetsOtherApp = { new ("text/uri-list", TargetFlags.OtherApp, 2) };

    /// <summary>
    /// Assigned in InitWidgets from the raw builder object named "advancedPaned".
    /// </summary>
    private AdvancedPaned advancedPaned = null!;
    /// <summary>
    /// Non-null only between Lock and Unlock. Unlock disposes it and sets it back to null, so each
    /// Lock builds a fresh lock screen.
    /// </summary>
    private LockedScreenView? lockedScreenView;
    /// <summary>
    /// This and the other navigation views stay null until their OnNav helper first runs. Members
    /// that use them with ! assume that the page for their mode has already been shown.
    /// </summary>
    private NavigationAccountView? accountView;
    private NavigationConnectionTreeView? connectionTreeView;
    private NavigationFavoritesConnectionTreeView? navigationFavoritesView;
    private NavigationGlobalConnectionTreeView? globalConnectionTreeView;
    private NavigationSELROVIAConnectionView? navigationSELROVIAView;
    private NavigationOpenedSessionsView? openedSessionsView;
    private NavigationPamConnectionTreeView? pamConnectionTreeView;
    private NavigationPersonalConnectionTreeView? personalConnectionTreeView;
    /// <summary>
    /// When true, ToggleMenu and ToggleNavigation return without changing any option.
    /// </summary>
    private bool disableLayoutUpdate;
    /// <summary>
    /// False until the first full load in RefreshAllConnectionView. While false, that method always
    /// takes the full-load branch. ResetFirstLoadedConnections sets it back to false.
    /// </summary>
    private bool firstloadedConnections;
    /// <summary>
    /// Set by the first RefreshViewBase pass. AfterWindowShown starts its own initial refresh only
    /// if no refresh has happened by then.
    /// </summary>
    private bool firstRefreshDone;
    /// <summary>
    /// Nesting depth for DisableSetControlStates. Any value above zero suppresses SetControlStates,
    /// and EnableSetControlStates never lets it go below zero.
    /// </summary>
    private int disableSetControlStatesCount;

    /// <summary>
    /// Filled in AfterWindowShown with the add, edit, lock, quick-connect and refresh buttons.
    /// RefreshActionButtons updates every entry from the current tree selection.
    /// </summary>
    public List<ActionButton> ActionButtons { get; } = new();
    /// <summary>
    /// Starts true, so the first RefreshAllConnectionView does a full load even when the user
    /// cancelled the data source. It is cleared after each full load.
    /// </summary>
    public bool ForceRefreshConnectionView { get; set; } = true;

    public MainWindow(bool firstLaunch) : base()
    {
        // Packs the menu, split view and status bar into headerBox before any code below touches
        // their visibility or layout.
        InitWidgets();
        RefreshUserFeedbackButton();

        // Organize layout
        UIManager.FrmMain = this;
        EmbeddedViewManager.MainTabContainer = tabContainer;
        // The tab notebook is registered with EmbeddedViewManager before the dashboard tab is
        // opened.
        EmbeddedViewManager.OpenDashboard();

        // Adding timer
        timer = new System.Timers.Timer(1000);
        // System.Timers.Timer raises Elapsed on a thread-pool thread, so each tick is marshalled
        // through ThreadManager.Invoke before TickManager.Tick touches the UI.
        timer.Elapsed += (_, _) => ThreadManager.Invoke(TickManager.Tick);

        // Run an onboarding if application is launched for the first time
        if (firstLaunch || OptionManager.Options.PromptOnboardingOnStartUp)
            ActionManager.BeginOnboarding();

        // The rest of startup is deferred: GLib runs AfterWindowShown about 100 ms later on the
        // main loop. Because it returns false, it runs only once.
        SplashScreenManager.ShowSplashScreen(this);
        GLib.Timeout.Add(100, AfterWindowShown);

        // Applies the saved pane visibility, divider, position and window state first, then syncs
        // widget visibility with the options.
        RestoreLayout();
        UpdateLayoutVisibility();
        TrayiconManager.RefreshIndicator();

        // Events
        tabContainer.SwitchPage += OnTabChanged;

        // Automatic backup
        BackupManager.BackupStarted += (ds, _) =>
        {
            // The status message carries the name of the data source being backed up.
            ShowLoadingStatusMessage($"{MsgResources.BackupInProgress} ({ds.Name})");
            // The backup handler pumps pending GTK events so the loading message is drawn before
            // the backup work goes on.
            ApplicationManager.DoEvents(); //Force to refresh window UI
        };

        BackupManager.BackupEnded += (ds, _) =>
        {
            // When the backup ends, the loading message is cleared and a timed notification names
            // the data source that was backed up.
            ClearLoadingStatusMessage();
            StatusNotificationManager.ShowTimedStatusNotification($"{MsgResources.BackupCreated} ({ds.Name})");
        };
    }

    public IForm ActiveMdiChild { get; }

    /// <summary>
    /// Returns 0 when the active mode has no tree created yet. Like the Current* properties below,
    /// it reads from whatever TreeSource is for the current ViewMode.
    /// </summary>
    public ConnectionSourceContext ConnectionSourceContext => ((IConnectionSource?)TreeSource)?.ConnectionSourceContext ?? 0;

    public ITreeConnectionSource? CurrentAllConnectionTree => connectionTreeView?.ConnectionTree;

    public IAllConnectionView CurrentAllConnectionViewFrame => this;

    /// <summary>
    /// This property and its neighbours return null when the active mode's tree has not been
    /// created, so callers must handle null even when a connection looks selected.
    /// </summary>
    public Connection? CurrentConnection => ((IConnectionSource?)TreeSource)?.CurrentConnection;

    public Connection[]? CurrentConnections => ((IConnectionSource?)TreeSource)?.CurrentConnections;

    public Connection[]? CurrentConnectionsWithGroups => ((IConnectionSource?)TreeSource)?.CurrentConnectionsWithGroups;

    public Connection? CurrentConnectionWithGroup => ((IConnectionSource?)TreeSource)?.CurrentConnectionWithGroup;

    public Connection? CurrentFocusedConnection => ((IConnectionSource?)TreeSource)?.CurrentFocusedConnection;

    public string? CurrentGroup => ((IConnectionSource?)TreeSource)?.CurrentGroup;

    public Connection? CurrentGroupConnection => ((IConnectionSource?)TreeSource)?.CurrentGroupConnection;

    public bool ExecutingFirstLoad { get; set; }

    public ITreeConnectionSource? FavoriteConnectionSource => navigationFavoritesView?.ConnectionTree;

    public string? Filter { get; set; }

    public string? FilterText => Filter;

    public ITreeConnectionSource? GlobalConnectionSource => globalConnectionTreeView?.GlobalConnectionTree;

    /// <summary>
    /// This and IsGroupSelected fall back to false when no tree is available for the current mode.
    /// </summary>
    public bool IsConnectionRootSelected => ((IConnectionSource?)TreeSource)?.IsConnectionRootSelected ?? false;

    public bool IsGroupSelected => ((IConnectionSource?)TreeSource)?.IsGroupSelected ?? false;

    /// <summary>
    /// A withdrawn window, such as one hidden by MinimizeOnClose, counts as miniaturized, the same
    /// as an iconified one.
    /// </summary>
    public bool IsMiniaturized => Window.State.HasFlag(WindowState.Iconified) ||
                                  Window.State.HasFlag(WindowState.Withdrawn);

    public bool IsMinimised { get; }

    public IEnumerable<IForm> MdiChildren { get; }

    public ITreeConnectionSource? PamConnectionSource => pamConnectionTreeView?.PamConnectionTree;

    public ITreeConnectionSource? PersonalConnectionSource => personalConnectionTreeView?.ConnectionTree;

    /// <summary>
    /// Defaults to ConnectionTree when TreeSource is null.
    /// </summary>
    public ConnectionRootType RootType => TreeSource?.RootType ?? ConnectionRootType.ConnectionTree;

    /// <summary>
    /// TreeSource maps only the personal, global, favorites and PAM modes to their own trees. Every
    /// other mode, including Account, OpenedConnection and MostRecentlyUsed, falls back to the
    /// all-connections tree, so selection queries in those modes read the main vault tree.
    /// </summary>
    public IConnectionSource? Source => TreeSource;

    /// <summary>
    ///     Get current tree view
    /// </summary>
    /// <value name="TreeSource">The current connection tree view</value>
    public ITreeConnectionSource? TreeSource => UIManager.ViewMode switch
    {
        ViewMode.PersonalConnection => personalConnectionTreeView?.ConnectionTree,
        ViewMode.AzureConnection => globalConnectionTreeView?.GlobalConnectionTree,
        ViewMode.Favorites => navigationFavoritesView?.ConnectionTree,
        ViewMode.PamConnection => pamConnectionTreeView?.PamConnectionTree,
        _ => connectionTreeView?.ConnectionTree
    };

    public bool UseSilentRefresh { get; set; }

    /// <summary>
    /// When true, RefreshAllConnectionView returns at once, and BeginRefreshView in AllConnection
    /// mode returns without calling SetControlStates.
    /// </summary>
    protected bool DisableRefresh { get; set; }

    /// <summary>
    /// Checked by SetControlStates. True while at least one DisableSetControlStates call has no
    /// matching enable.
    /// </summary>
    protected bool IsDisableSetControlStates => disableSetControlStatesCount > 0;

    /// <summary>
    /// Filters the tree of the current mode with Filter, restores the saved expansion when the
    /// filter is empty, and records the filter as the last one applied.
    /// </summary>
    public void ApplyFilter()
    {
        // Tree states are saved before filtering when no filter was active before, or when smart
        // auto-expand is disabled. The expansion saved here is what LoadTreeState reloads once the
        // filter is cleared.
        if (string.IsNullOrEmpty(FilterManager.LastAppliedFilter) || OptionManager.Options.DisableSmartAutoExpandFilter)
            CurrentAllConnectionViewFrame?.SaveStates(true);

        // Only the all-connections, personal and PAM trees are filtered. Other modes leave their
        // views unchanged but still update LastAppliedFilter below.
        switch (UIManager.ViewMode)
        {
            case ViewMode.AllConnection:
                // The ! assumes OnNavVault has already created the tree. RefreshViewBase always
                // calls OnNavVault before it reaches ApplyFilter in this mode.
                connectionTreeView!.ConnectionTree.ApplyFilter(FilterText);
                if (string.IsNullOrEmpty(Filter))
                {
                    connectionTreeView.ConnectionTree.LoadTreeState();

                    // Make sure we have a selection even if everything is collapsed
                    if (connectionTreeView.ConnectionTree.CurrentSelection.Length == 0)
                    {
                        connectionTreeView.ConnectionTree.UnSelectAll();
                        connectionTreeView.ConnectionTree.LoadSelectionState();
                    }
                }

                break;
            case ViewMode.PersonalConnection:
                personalConnectionTreeView!.ConnectionTree.ApplyFilter(FilterText);
                break;
            case ViewMode.PamConnection:
                pamConnectionTreeView!.PamConnectionTree.ApplyFilter(FilterText);
                break;
        }

        // Scrolls the all-connections tree, if it exists, whatever the current mode.
        connectionTreeView?.ConnectionTree.ScrollToSelectedConnection();
        // Stored so the next call can tell whether a filter was active before, which drives the
        // state saving at the start of this method.
        FilterManager.LastAppliedFilter = Filter;
    }

    /// <summary>
    ///     Begin the refresh of the current tree.
    /// </summary>
    public void BeginRefreshView(bool checkOnline)
    {
        // In AllConnection mode the reload goes through ThreadManager.RefreshConnections, and
        // EndRefreshView handles the reload of the tree for that mode. Other modes reload at once
        // through RefreshView.
        if (UIManager.ViewMode == ViewMode.AllConnection)
        {
            if (DisableRefresh)
                return;

            ThreadManager.RefreshConnections(checkOnline);
        }
        else
            RefreshView(checkOnline);

        // Reached in both branches, except when DisableRefresh stops the AllConnection path early.
        SetControlStates();
    }

    /// <summary>
    ///     Disable SetControlStates update. Disable count is an integer.
    ///     For each disable call, you must call the corresponding EnableSetControlStates().
    /// </summary>
    public void DisableSetControlStates()
    {
        // Each call must be balanced by one EnableSetControlStates. Nested callers stack up, so
        // the outermost enable is the one that triggers the update.
        disableSetControlStatesCount++;
    }

    /// <summary>
    ///     Enable SetControlStates update. Enable count is an integer.
    ///     For each enable call, you must call the corresponding DisableSetControlStates().
    ///     Enable SetControlStates may trigger a SetControlStates if required.
    /// </summary>
    public void EnableSetControlStates(bool shouldSetControlStates = true)
    {
        // Example: two disables bring the count to 2. The first enable leaves 1 and does nothing.
        // The second reaches 0 and runs SetControlStates, unless shouldSetControlStates is false.
        disableSetControlStatesCount--;

        if (disableSetControlStatesCount <= 0)
        {
            // Clamps at zero, so an extra enable does not leave a negative count that would later
            // hide a real disable.
            disableSetControlStatesCount = 0;
            if (shouldSetControlStates)
                SetControlStates();
        }
    }

    /// <summary>
    ///     End the refresh of the tree.
    /// </summary>
    public void EndRefreshView(bool checkOnline)
    {
        if (UIManager.ViewMode == ViewMode.AllConnection)
        {
            // Suspending control-state updates means any SetControlStates calls made while the
            // tree reloads are skipped. Exactly one runs at the end, from EnableSetControlStates.
            DisableSetControlStates();

            try
            {
                LoadAllConnectionView(true);
            }
            finally
            {
                // In finally, so the counter is restored and states are recomputed even if the
                // reload throws.
                EnableSetControlStates();
            }
        }
    }

    public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
    {
        // Assumes the current mode has a tree. Unlike SelectGroup, a null TreeSource throws here.
        TreeSource!.ExpandGroup(groupName, connectionRootType);
    }

    /// <summary>
    ///     Possibility to return main window when we want to refer to the good one.
    /// </summary>
    public Gdk.Window GetMainWindow() => Window;

    public void LoadAllConnectionView(bool saveState)
    {
        // An open advanced search window is refreshed with null before the main tree reloads.
        UIManager.AdvancedSearchWindow?.RefreshData(null);
        // Loads the complete ConnectionManager.Connections list in All mode. The ! assumes
        // OnNavVault has created the tree.
        connectionTreeView!.ConnectionTree.LoadConnectionList(ConnectionManager.Connections, ConnectionViewMode.All, saveState: saveState);
    }

    public void Lock()
    {
        // The lock screen is created once per lock and kept in mainStack until Unlock removes it.
        if (lockedScreenView is null)
        {
            lockedScreenView = new LockedScreenView();
            mainStack.AddNamed(lockedScreenView, "LockScreen");
        }

        // Hides every titlebar child so no header control can be used while locked. Unlock makes
        // them visible again.
        titlebar.Foreach(w => w.Visible = false);
        mainStack.SetVisibleChildFull("LockScreen", StackTransitionType.SlideUp);
        // Other application windows are minimized after the lock screen slides in.
        UIManager.MinimizeOtherWindows(UIService.FrmMain);
    }

    public void NotifyCurrentConnectionListChanged()
    {
    }

    public void ShowLoadingStatusMessage(string message)
    {
        statusBar.ShowLoadingMessage(message);
    }

    public void ClearLoadingStatusMessage()
    {
        statusBar.ClearLoadingMessage();
    }

    public (uint contextID, uint messageID) PushStatusMessage(string message)
    {
        // The context id is derived from the message text. The returned pair must be passed back
        // unchanged to RemoveStatusMessage to pop this exact message.
        var context = statusBar.GetContextId(message);
        var messageID = statusBar.Push(context, message);
        return (context, messageID);
    }

    public void RefreshActionButtons()
    {
        // Control states are computed once from the current tree and shared by every action
        // button, then the status bar refreshes its own buttons.
        var states = new ConnectionControlStates(TreeSource);
        ActionButtons.ForEach(button => button.SetControlState(TreeSource, states));
        statusBar.RefreshActionButtons();
    }

    public void RefreshAllConnectionView()
    {
        // Saves tree state, skips the online check and does not force a full load.
        RefreshAllConnectionView(true, false);
    }

    public void RefreshAllConnectionView(bool saveState, bool checkOnline, bool force = false)
    {
        if (DisableRefresh)
            return;

        var datasource = ConnectionManager.DataSource;
        // The data source's pre-connect VPN is attempted at most once per data source ID. The ID
        // is recorded before the attempt, so a failed attempt is not retried on later refreshes.
        if (!VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Contains(datasource.ID))
        {
            VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Add(datasource.ID);
            // A null result means no VPN connection could be read from the data source's
            // configured file, and the refresh continues without one.
            var vpnConnection = ImportExportManager.GetVPNConnectionFromRDMFile(datasource.BeforeConnectVPNFileName);
            if (vpnConnection is not null)
            {
                try
                {
                    // Marked as opened before the data source loads.
                    var openParameter = new OpenConnectionParameter(OpenConnectionMode.ConnectAfter)
                    {
                        IsBeforeDataSourceLoad = true
                    };

                    // The VPN entry gets a new ID, check-out and offline use are disabled, and its
                    // status is cleared before it is opened.
                    vpnConnection.ID = Guid.NewGuid();
                    vpnConnection.Security.CheckOutMode = CheckOutMode.Disabled;
                    vpnConnection.Security.CheckOutCommentMode = CheckOutCommentMode.Disabled;
                    vpnConnection.Security.AllowOffline = AllowOffline.Prohibited;
                    vpnConnection.Status = string.Empty;

                    // When the data source overrides VPN credentials, its username, domain and
                    // password replace those stored in the VPN entry.
                    if (datasource.BeforeConnectVPNOverrideCredentials)
                    {
                        vpnConnection.HostUserName = datasource.BeforeConnectVPNUsername;
                        vpnConnection.HostDomain = datasource.BeforeConnectVPNDomain;
                        vpnConnection.HostPassword = datasource.BeforeConnectVPNPassword;
                    }

                    ConnectionManager.OpenConnection(vpnConnection, openParameter);
                    // Links the opened VPN connection to the data source ID in VPNManager's list.
                    VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Add(new(datasource.ID, vpnConnection));
                }
                catch (Exception e)
                {
                    // A failure is logged silently and shown to the user as a VPN error. The
                    // connection refresh below still runs.
                    LogManager.LogSilentError(e);
                    UIManager.ShowErrorMessage(MsgResources.FailedToConnectToTheDataSourcesVPN);
                }
            }
        }

        // If the user cancelled the data source, the view is left as is, unless the caller forced
        // a refresh or ForceRefreshConnectionView is still set.
        if (datasource.UserCancelled && !force && !ForceRefreshConnectionView)
            return;

        // A full reload happens when ConnectionManager reports changes, when forced, before the
        // first load, when the force flag is set, or while the data source is not ready. Example:
        // a later call with no changes, a ready source and no force takes the else branch, which
        // reloads the tree from the existing list without refreshing connection states.
        if (ConnectionManager.RefreshConnections() || force || !firstloadedConnections || ForceRefreshConnectionView || !datasource.IsReady)
        {
            // The full branch refreshes connection states and flags auto-refresh closing. Only
            // then do both flags record that a full load happened.
            ConnectionStateManager.RefreshConnectionStates();
            LogActions.DoFlagAsClosedAutoRefresh();
            firstloadedConnections = true;
            ForceRefreshConnectionView = false;
            LoadAllConnectionView(saveState);
        }
        else
            connectionTreeView!.ConnectionTree.LoadConnectionList(ConnectionManager.Connections, ConnectionViewMode.All, saveState: saveState);
    }

    public void RefreshDashboard()
    {
        EmbeddedViewManager.RefreshDashboard(this);
    }

    public void RefreshDataSources()
    {
        connectionTreeView?.RefreshDataSources();
        connectionTreeView?.RefreshRepositories(false);
    }

    public void RefreshPamAccount(IPamAccountViewModel account)
    {
        // Both PAM helpers assume the PAM page has been created by OnNavPamVault.
        pamConnectionTreeView!.RefreshAccount(account);
    }

    public void RefreshPamConnectionView(bool isFullLoad = true, bool saveStates = true)
    {
        pamConnectionTreeView!.RefreshConnections(isFullLoad, saveStates);
    }

    public void RefreshRepositories()
    {
        connectionTreeView?.RefreshRepositories(false);
    }

    public void RefreshSectionVisibility()
    {
        mainMenu.Style = OptionManager.Options.Style;
        // The account settings are reloaded only when the account page is the visible navigation
        // child.
        if (accountView != null && navigationStack.VisibleChild == accountView)
            accountView.LoadSettings();
    }

    public void RefreshSelectedDataSource()
    {
        // The connection logs view, if open, is pointed at the newly selected data source ID.
        connectionTreeView?.ChangeDatasource();
        if (EmbeddedViewManager.SharedConnectionLogsView is not null)
            EmbeddedViewManager.SharedConnectionLogsView.CurrentDataSourceID = ConnectionManager.DataSourceID;
    }

    public void RefreshUserFeedbackButton()
    {
        statusBar.RefreshUserFeedbackButton();
    }

    public void RefreshView(bool checkOnline)
    {
        // The three RefreshView variants differ in their arguments. RefreshView saves state,
        // RefreshViewChangeRepository forces without saving state, and RefreshViewForce saves
        // state and forces without an online check.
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

    public void ReinitializeWindow()
    {
        // Restores the default layout options: status bar, labels, navigation and top panes all
        // shown. It then resets the window to 1024x890 and the divider to 0. The options are not
        // saved here.
        OptionManager.Options.ShowStatusBar = true;
        OptionManager.Options.HideUsernameLabel = false;
        OptionManager.Options.HideVersionLabel = false;
        OptionManager.Options.HideEntryCountLabel = false;
        OptionManager.Options.ShowSessionSectionPane = true;
        OptionManager.Options.ShowTopSectionPane = true;
        statusBar.LoadLayoutSettings();
        UpdateLayoutVisibility();
        Window.Resize(1024, 890);
        splitView.Position = 0;
    }

    public void RemoveStatusMessage(uint contextID, uint messageID)
    {
        statusBar.Remove(contextID, messageID);
    }

    public void ResetFirstLoadedConnections()
    {
        // Makes the next RefreshAllConnectionView take the full-load branch again.
        firstloadedConnections = false;
    }

    public void SaveColumns()
    {
        connectionTreeView!.ConnectionTree.SaveColumns();
    }

    public void SaveLayout()
    {
        // Saves window position
        if (IsMiniaturized)
            OptionManager.Options.MainWindowState = LinuxFormWindowState.Iconified;
        else if (Window.State.HasFlag(WindowState.Maximized))
            OptionManager.Options.MainWindowState = LinuxFormWindowState.Maximized;
        else if (Window.State.HasFlag(WindowState.Fullscreen))
            OptionManager.Options.MainWindowState = LinuxFormWindowState.FullScreen;
        else // normal
            OptionManager.Options.MainWindowState = LinuxFormWindowState.Normal;

        // Window size, divider position and screen position go to LayoutManager. RestoreLayout
        // reads them back on the next start.
        Window.GetPosition(out var posX, out var posY);
        LayoutManager.SaveLayout(new LayoutInfo
        {
            WindowWidth = Window.Width,
            WindowHeight = Window.Height,
            SplitViewDividerX = splitView.Position,
            PositionX = posX,
            PositionY = posY
        });
    }

    public void SavePamStates()
    {
        pamConnectionTreeView!.SaveStates();
    }

    public void SaveStates(bool force)
    {
        // Only modes that have their own tree save state. Opened sessions, most recently used,
        // favorites and any other mode do nothing.
        switch (UIManager.ViewMode)
        {
            case ViewMode.AllConnection:
                connectionTreeView?.ConnectionTree?.SaveTreeState();
                break;
            case ViewMode.PersonalConnection:
                personalConnectionTreeView?.ConnectionTree?.SaveTreeState();
                break;
            case ViewMode.AzureConnection:
                globalConnectionTreeView?.GlobalConnectionTree?.SaveTreeState();
                break;
            case ViewMode.PamConnection:
                pamConnectionTreeView?.PamConnectionTree?.SaveTreeState();
                break;
            case ViewMode.OpenedConnection:
            case ViewMode.MostRecentlyUsed:
            case ViewMode.Favorites:
            default: break;
        }
    }

    /// <summary>
    ///     Select the specified connection in the current connection tree
    /// </summary>
    /// <param name="connection"></param>
    /// <param name="extendSelection"></param>
    public void SelectConnection(Connection? connection, bool extendSelection)
    {
        // Does nothing when the current mode has no tree.
        TreeSource?.SelectConnection(connection, extendSelection);
    }

    /// <summary>
    ///     Select the spefified connection in the Current Connection tree
    /// </summary>
    /// <param name="connection"></param>
    public void SelectConnection(Connection? connection)
    {
        // Replaces the current selection instead of extending it.
        SelectConnection(connection, false);
    }

    public void SelectConnections(Connection[]? connections, bool includeGroups = false)
    {
        TreeSource?.SelectConnections(connections, includeGroups);
    }

    public void SelectDataSource(Guid dataSourceId)
    {
        // An unknown ID is ignored and the current data source stays selected.
        if (DataSourceManager.FindDataSource(dataSourceId) is not { } dataSource)
            return;

        // The selected data source changes first, then the main tree and the logs view are
        // refreshed for it.
        ConnectionManager.DataSource = dataSource;
        RefreshSelectedDataSource();
    }

    public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
    {
        TreeSource?.SelectGroup(groupName, connectionRootType);
    }

    /// <summary>
    ///     Use this function to refresh access of UI menu for current selected connection/group..
    /// </summary>
    public void SetControlStates()
    {
        // Off the main thread, the call re-queues itself through ThreadManager.Invoke and returns,
        // so widgets are only touched on the GTK thread.
        if (!ThreadManager.IsMainThread)
        {
            ThreadManager.Invoke(SetControlStates);
            return;
        }

        // Skipped while suspended. EnableSetControlStates runs it once the counter returns to
        // zero.
        if (IsDisableSetControlStates)
            return;

        var ds = ConnectionManager.DataSource;

        // Setup each control based on their actions
        mainMenu?.SetControlStates();
        EmbeddedViewManager.SetControlStates();
        var isDataSourceLogged = ds?.IsLogged == true;
        var isDataSourceOffline = ds?.IsOffline == true;
        var isDataSourceSecuritySupported = ds?.IsSecuritySupported == true;
        // Example: a security-supported data source that is neither logged in nor offline gives
        // true, and every navigation tab below is hidden. butNavVault is never changed here, so
        // the main vault tab stays available.
        var isDataSourceSelectionRequired = !isDataSourceLogged && !isDataSourceOffline && isDataSourceSecuritySupported;

        // hide tabs while a login to the data source is required
        butNavMyVault.Visible = OptionManager.Options.UILayoutOption.ShowTabPersonalConnections && PrivateConnectionManager.IsSupported() && !isDataSourceSelectionRequired;
        // In launcher mode, the PAM, global, opened sessions, SELROVIA and favorites tabs are
        // hidden. My Vault and Account depend only on their own options and support checks.
        butNavPamVault.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabPamVault && PamVaultManager.IsSupported && !isDataSourceSelectionRequired;
        butNavGlobalVault.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabGlobalConnections && GlobalConnectionManager.IsEditSupported(ds) && !isDataSourceSelectionRequired;
        butNavOpenedSessions.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabOpenedConnections && !isDataSourceSelectionRequired;
        butNavSELROVIA.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabSELROVIA && !isDataSourceSelectionRequired;
        butNavFavorites.Visible = !LauncherManager.IsLauncher && OptionManager.Options.UILayoutOption.ShowTabFavorites && FavoriteManager.AllowLocalFavorites && !isDataSourceSelectionRequired;
        butNavAccount.Visible = OptionManager.Options.UILayoutOption.ShowTabAccountView && !isDataSourceSelectionRequired;
        RefreshActionButtons();

        navigationPanel.Visible = OptionManager.Options.ShowSessionSectionPane;

        // If the personal tab has just been hidden while it is the current view, the mode falls
        // back to AllConnection so the view does not stay on a hidden tab.
        if (!butNavMyVault.Visible && UIManager.ViewMode == ViewMode.PersonalConnection)
            UIManager.ViewMode = ViewMode.AllConnection;
        // After the status bar updates, the GTK menu-bar accelerator is cleared when
        // DisableMenuBarAccelKey is set and reset to its default otherwise, on every call.
        statusBar.SetControlStates();

        // If option to disable alt key is enabled clear the binding
        if (OptionManager.Options.DisableMenuBarAccelKey)
            Settings.Default.MenuBarAccel = string.Empty;
        else
            Settings.Default.ResetProperty("gtk-menu-bar-accel");
    }

    public void ToggleMenu()
    {
        // GTK sometime calls multiple times this function
        if (disableLayoutUpdate)
            return;

        // Flips the saved option, persists it, and then applies it through UpdateLayoutVisibility,
        // which also shows or hides butOpenTopPane.
        OptionManager.Options.ShowTopSectionPane = !OptionManager.Options.ShowTopSectionPane;
        OptionManager.SaveOptions(false);
        UpdateLayoutVisibility();
    }

    /// <summary>
    ///     Invert the current visibility status of the navigation panel.
    /// </summary>
    public void ToggleNavigation()
    {
        // GTK sometime calls multiple times this function
        if (disableLayoutUpdate)
            return;

        // Same pattern for the navigation panel. SetControlStates also reads this option, so later
        // state updates keep the panel as toggled.
        OptionManager.Options.ShowSessionSectionPane = !OptionManager.Options.ShowSessionSectionPane;
        OptionManager.SaveOptions(false);
        UpdateLayoutVisibility();
    }

    /// <summary>
    ///     Toggles the visibility of the bottom status bar
    /// </summary>
    public void ToggleStatusBar()
    {
        statusBar.ToggleStatusBar();
    }

    public void Translate()
    {
        // Translates the builder widgets and the menu, then rebuilds the dashboard and the visible
        // account page so their text follows the new language.
        BuilderHelper.Translate(this);
        WidgetUtils.Translate(mainMenu);
        EmbeddedViewManager.RefreshDashboard(this);
        if (accountView != null && navigationStack.VisibleChild == accountView)
            accountView.LoadSettings();
    }

    public bool Unlock()
    {
        // The main view is made visible before the lock screen is removed, so the stack is never
        // left without a visible child. This assumes Lock ran first, because lockedScreenView is
        // dereferenced.
        mainStack.SetVisibleChildFull("MainView", StackTransitionType.SlideDown);
        titlebar.Foreach(w => w.Visible = true);
        mainStack.Remove(lockedScreenView);
        lockedScreenView!.Dispose();
        // Cleared so the next Lock creates a new lock screen.
        lockedScreenView = null;
        return true;
    }

    /// <summary>
    ///     Updates the list with connections. Will move a specific connection to the top of the list.
    /// </summary>
    public void UpdateConnectedConnection(Guid id, string? groupName, string? remoteAppName)
    {
        // After the main tree updates the entry, RefreshOtherViews reloads the view of the active
        // mode if it has one.
        connectionTreeView?.ConnectionTree.UpdateConnectedConnection(id, groupName, remoteAppName);
        RefreshOtherViews();
    }

    /// <summary>
    ///     Updates the list with connections. Will move a specific connection to the top of the list.
    /// </summary>
    public void UpdateDisconnectedConnection(Guid id, string? groupName, string? remoteAppName)
    {
        connectionTreeView?.ConnectionTree.UpdateDisconnectedConnection(id, groupName, remoteAppName);
        RefreshOtherViews();
    }

    public void UpdateLayoutVisibility()
    {
        navigationPanel.Visible = OptionManager.Options.ShowSessionSectionPane;
        statusBar.Visible = OptionManager.Options.ShowStatusBar;

        mainMenu.Visible = OptionManager.Options.ShowTopSectionPane;
        // butOpenTopPane is shown only while the menu is hidden, and its click handler toggles the
        // menu back on.
        butOpenTopPane.Visible = !mainMenu.Visible;
        statusBar.SetControlStates();
        // The menu reloads its layout settings after the status bar states are updated.
        mainMenu.LoadLayoutSettings();
    }

    protected void RefreshOtherViews()
    {
        // AllConnection, Account and MostRecentlyUsed are not reloaded here. The ! dereferences
        // assume the page of the current mode already exists.
        switch (UIManager.ViewMode)
        {
            case ViewMode.OpenedConnection:
                // The opened sessions view is refreshed with auto-refresh left on.
                RefreshOpenedConnectionView(true);
                break;
            case ViewMode.AzureConnection:
                globalConnectionTreeView!.LoadGlobalConnections();
                break;
            case ViewMode.PersonalConnection:
                personalConnectionTreeView!.LoadPersonalConnections();
                break;
            case ViewMode.Favorites:
                navigationFavoritesView!.LoadFavoriteConnections();
                break;
            case ViewMode.PamConnection:
                pamConnectionTreeView!.LoadPamConnections();
                break;
        }
    }

    private bool AfterWindowShown()
    {
        // Runs once from the GLib timeout set in the constructor, after the window has been shown.
        RefreshSectionVisibility();
        if (OptionManager.Options.CheckForUpdateAtStartup && !OptionManager.Options.DisableAutoUpdate)
            UpdateManager.CheckForUpdateAsync();

        // The data source is either chosen by the user at startup or set to the default one.
        if (OptionManager.Options.PromptDataSourceOnStartUp)
            DataSourceManager.SelectDataSource();
        else
            ConnectionManager.DataSource = DataSourceManager.GetDefaultDataSource();

        // Automatic sign-in runs only when it is enabled and internet access is allowed. The
        // stopwatch times the sign-in without a warning modal.
        if (OptionManager.Options.RDMOAutomaticSignIn && SystemService.AllowInternetAccess)
        {
            using var stopwatch = DebugStopwatchManager.Create("Lucid-Login", true, showWarningModal: false);
            try
            {
                // prevent CloudManager from going into offline mode if Lucid login failed and the refresh token is expired
                CloudManager.DisableGoOfflineFromLucidLogin = true;

                CloudManager.Login(false, true);
            }
            finally
            {
                // Reset in finally, so a failed or throwing sign-in does not leave going offline
                // disabled.
                CloudManager.DisableGoOfflineFromLucidLogin = false;
            }
        }

        // Set before the action buttons are created, since they depend on MainFormReady.
        UIService.MainFormReady = true;

        // Anything that depend on MainFormReady should be here
        ActionButtons.Add(new(butAdd, true)
        {
            ActionState = ActionStateManager.AddEntryState
        });
        ActionButtons.Add(new(butEdit, true)
        {
            ActionState = ActionStateManager.EditConnectionState
        });
        ActionButtons.Add(new(butLockApplication, true)
        {
            ActionState = ActionStateManager.LockApplicationState
        });
        ActionButtons.Add(new(butQuickConnect, true)
        {
            ActionState = ActionStateManager.ShowQuickConnectState
        });
        ActionButtons.Add(new(butRefresh, true)
        {
            ActionState = ActionStateManager.RefreshState
        });

        HttpBrowserLinkerManager.Start();

        // Files dropped from another application arrive as a URI list and are passed to
        // ImportDropppedFiles.
        DragDataReceived += ImportExportHelper.ImportDropppedFiles;
        Drag.DestSet(this, DestDefaults.All, targetsOtherApp, DragAction.Default | DragAction.Copy | DragAction.Move | DragAction.Link | DragAction.Private | DragAction.Ask);

        // The UI is marked ready and the tick timer starts. Auto-open processing and the
        // registration check run after that.
        UIManager.Ready = true;
        timer.Enabled = true;
        AutoOpenManager.Process();
        MainFormManager.CheckRegistration(true);

        // Loads the current view only if nothing has refreshed it yet, and does not save tree
        // state on this first pass.
        if (!firstRefreshDone)
            RefreshViewBase(false, false);

        // If the update check found a new version, the update page is selected in the embedded
        // view manager.
        if (UpdateManager.NewVersionFound)
            EmbeddedViewManager.SelectPage(typeof(EmbeddedUpdateAvailableView));

        // Need to resize the window, since COULD open a banner that will overlap the window.
        // We need to take its size into account.
        if (!Window.State.HasFlag(WindowState.Maximized) &&
            !Window.State.HasFlag(WindowState.Fullscreen))
        {
            // Only a normal window is resized to its default size. Maximized and fullscreen
            // windows keep their size.
            Resize(DefaultWidth, DefaultHeight);
        }

        // Returning false removes the GLib timeout, so this method does not run again.
        return false;
    }

    private void InitWidgets()
    {
        // Translates the split view's texts before it is packed into the header.
        WidgetUtils.Translate(splitView);

        // Create menu bar
        headerBox.PackStart(mainMenu, false, true, 0);
        // Packing order: menu at the top, a separator, the split view, then another separator. The
        // status bar is packed from the end.
        headerBox.Add(new Separator(Orientation.Horizontal) { Visible = true, Sensitive = true });

        headerBox.Add(splitView);
        headerBox.Add(new Separator(Orientation.Horizontal) { Visible = true, Sensitive = true });

        // Create status bar
        var p = statusBar.Parent ?? statusBar;
        // If the status bar already sits inside a parent container, that container is packed
        // instead of the bar itself. The advanced paned wrapper is created from the builder object
        // after this.
        headerBox.PackEnd(p, false, true, 0);

        // Override 'Paned' container to customize the default layout on double click
        advancedPaned = new AdvancedPaned(Builder.GetRawOwnedObject("advancedPaned"));
    }

    private void OnNavAccount()
    {
        // Each OnNav helper creates its view the first time, adds it to navigationStack under its
        // full type name, and then switches to it with no transition.
        if (accountView is null)
        {
            accountView = new NavigationAccountView();
            navigationStack.AddNamed(accountView, accountView.GetType().ToString());
        }

        // Unlike the other pages, the account page reloads its settings every time it is shown.
        accountView.LoadSettings();
        navigationStack.SetVisibleChildFull(accountView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavFavoritesConnection()
    {
        if (navigationFavoritesView is null)
        {
            navigationFavoritesView = new NavigationFavoritesConnectionTreeView();
            navigationStack.AddNamed(navigationFavoritesView, navigationFavoritesView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(navigationFavoritesView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavGlobalVault()
    {
        if (globalConnectionTreeView is null)
        {
            globalConnectionTreeView = new NavigationGlobalConnectionTreeView();
            navigationStack.AddNamed(globalConnectionTreeView, globalConnectionTreeView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(globalConnectionTreeView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavSELROVIA()
    {
        if (navigationSELROVIAView is null)
        {
            navigationSELROVIAView = new NavigationSELROVIAConnectionView();
            navigationStack.AddNamed(navigationSELROVIAView, navigationSELROVIAView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(navigationSELROVIAView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavOpenedSessions()
    {
        if (openedSessionsView is null)
        {
            openedSessionsView = new NavigationOpenedSessionsView();
            navigationStack.AddNamed(openedSessionsView, openedSessionsView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(openedSessionsView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavPamVault()
    {
        if (pamConnectionTreeView is null)
        {
            pamConnectionTreeView = new NavigationPamConnectionTreeView();
            navigationStack.AddNamed(pamConnectionTreeView, pamConnectionTreeView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(pamConnectionTreeView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavPersonalVault()
    {
        if (personalConnectionTreeView is null)
        {
            personalConnectionTreeView = new NavigationPersonalConnectionTreeView();
            navigationStack.AddNamed(personalConnectionTreeView, personalConnectionTreeView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(personalConnectionTreeView.GetType().ToString(), StackTransitionType.None);
    }

    private void OnNavVault()
    {
        if (connectionTreeView is null)
        {
            connectionTreeView = new NavigationConnectionTreeView();
            // Only the main vault tree has DataSourceChanged wired, which refreshes the license
            // label and the templates.
            connectionTreeView.DataSourceChanged = OnDataSourceChanged;
            navigationStack.AddNamed(connectionTreeView, connectionTreeView.GetType().ToString());
        }

        navigationStack.SetVisibleChildFull(connectionTreeView.GetType().ToString(), StackTransitionType.None);
    }

    private void RefreshOpenedConnectionView(bool? autoRefresh)
    {
        // Null means a plain refresh of the opened sessions view.
        if (autoRefresh is null)
        {
            openedSessionsView!.RefreshOpenedSessions();
        }
        else
        {
            // We do not want to trigger the refresh. We do not even want to update the connection states.
            ConnectionManager.RefreshConnections();

            // We have to disable it first. Otherwise, it continually enabled/disable the state altering the refresh.
            // Once the view disabled the auto refresh, it will not do it after the view closed.
            openedSessionsView!.AutoRefresh = false;
            // Auto-refresh is switched off for this refresh and then set to the requested value.
            // This refresh runs after ConnectionManager.RefreshConnections, without a
            // connection-state update.
            openedSessionsView.RefreshOpenedSessions();
            openedSessionsView.AutoRefresh = autoRefresh.Value;
        }
    }

    private void RefreshViewBase(bool saveState, bool checkOnline, bool force = false)
    {
        try
        {
            //Load the appropriate page
            switch (UIManager.ViewMode)
            {
                // Each case marks its radio button active, shows the page and loads its data. If
                // the radio handlers run because of the toggle, they return early because ViewMode
                // already matches.
                case ViewMode.AllConnection:
                    butNavVault.Active = true;
                    OnNavVault();
                    RefreshAllConnectionView(saveState, checkOnline, force);
                    break;
                case ViewMode.PersonalConnection:
                    butNavMyVault.Active = true;
                    OnNavPersonalVault();
                    personalConnectionTreeView!.LoadPersonalConnections();
                    break;
                case ViewMode.AzureConnection:
                    butNavGlobalVault.Active = true;
                    OnNavGlobalVault();
                    globalConnectionTreeView!.LoadGlobalConnections();
                    break;
                case ViewMode.OpenedConnection:
                    butNavOpenedSessions.Active = true;
                    OnNavOpenedSessions();
                    openedSessionsView!.RefreshOpenedSessions();
                    break;
                case ViewMode.Favorites:
                    butNavFavorites.Active = true;
                    OnNavFavoritesConnection();
                    navigationFavoritesView!.LoadFavoriteConnections();
                    break;
                case ViewMode.PamConnection:
                    butNavPamVault.Active = true;
                    OnNavPamVault();
                    pamConnectionTreeView!.LoadPamConnections();
                    break;
                // The account page loads its settings in OnNavAccount, so this case has no
                // separate data load.
                case ViewMode.Account:
                    butNavAccount.Active = true;
                    OnNavAccount();
                    break;
                // MostRecentlyUsed mode uses the SELROVIA button and page.
                case ViewMode.MostRecentlyUsed:
                    butNavSELROVIA.Active = true;
                    OnNavSELROVIA();
                    navigationSELROVIAView!.LoadSELROVIAConnections();
                    break;
            }

            // Marks the first refresh as done so AfterWindowShown does not start its own.
            if (!firstRefreshDone)
                firstRefreshDone = true;

            // The current filter is reapplied to whichever page was just loaded.
            ApplyFilter();
        }
        catch (Exception ex)
        {
            // Exceptions are written to the console and not rethrown. The finally block still
            // recomputes control states.
            Console.WriteLine(ex);
        }
        finally
        {
            SetControlStates();
        }
    }

    private void RestoreLayout()
    {
        // Restore window display settings
        if (!OptionManager.Options.ShowTopSectionPane)
            mainMenu.Visible = false; // false avoids updating the UI
        if (!OptionManager.Options.ShowSessionSectionPane)
            navigationPanel.Visible = false;

        statusBar.RestoreLayout();

        LayoutInfo? layout = null;
        // When a saved layout exists, the divider position and window position are restored from
        // it before the window state is applied.
        if (LayoutManager.LoadLayout<LayoutInfo>() is { } loadedLayout)
        {
            layout = loadedLayout;

            // Restore divider position
            splitView.Position = (int)layout.SplitViewDividerX;

            // Restore window position
            Window.Move((int)layout.PositionX, (int)layout.PositionY);
        }

        // A StartupFormState of NotDefined means the window comes back in the state saved by
        // SaveLayout.
        var state = OptionManager.Options.StartupFormState;
        if (state == StartupFormState.NotDefined)
            state = OptionManager.Options.MainWindowState;

        switch (state)
        {
            case StartupFormState.Normal:
                // Saved sizes of zero or below keep the current defaults. Example: a saved width
                // of 0 with height 700 keeps DefaultWidth and sets the height to 700.
                if (layout is not null)
                {
                    // Setting: we restore the width/height of the main window before it was closed.
                    // DefaultWidth & DefaultHeight were set through a we can set in another window
                    // so those value does not match the setting value in Options.MainWindowXXX
                    DefaultWidth = layout.WindowWidth > 0 ? (int)layout.WindowWidth : DefaultWidth;
                    DefaultHeight = layout.WindowHeight > 0 ? (int)layout.WindowHeight : DefaultHeight;

                    Window.Resize((int)DefaultWidth, (int)DefaultHeight);
                }

                break;
            case StartupFormState.Iconified:
                Iconify();
                // Iconified falls through to Normal, so the saved size is there when the window is
                // restored.
                goto case StartupFormState.Normal; // restores size after unminimizing
            case StartupFormState.Maximized:
                // Maximized and fullscreen states do not restore a saved size.
                Maximize();
                break;
            case StartupFormState.FullScreen:
                Fullscreen();
                break;
        }
    }

    //Event member.
    /// <summary>
    ///     Occurs when the selected data source changes. Refreshes the license label and the templates.
    /// </summary>
    private void OnDataSourceChanged(object sender, EventArgs args)
    {
        // Raised by the main vault tree when its data source changes. The license label and the
        // templates are refreshed.
        statusBar.RefreshLicenseLabel();
        ActionManager.RefreshTemplates();
    }

    //Event member.
    /// <summary>
    /// Method use to send key to event listener
    /// </summary>
    [ConnectBefore]
    private void OnKeyPressed(object sender, KeyPressEventArgs args)
    {
        // ConnectBefore places this handler ahead of GTK's default key handling, so shortcuts are
        // looked at first.
        ShortcutManager.HandleKeyPressed(args);
    }

    private void OnNavAccount(object sender, EventArgs args)
    {
        // Each radio handler ignores the signal from the button that is being deactivated, and a
        // repeated selection of the current mode.
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.Account)
            return;
        UIManager.ViewMode = ViewMode.Account;

        // The status bar's search UI is refreshed for the new mode.
        statusBar.RefreshSearchUI(UIManager.ViewMode);
    }

    //Event handler method for the view mode navigation.
    private void OnNavFavorites(object sender, EventArgs args)
    {
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.Favorites)
            return;
        // Favorites and SELROVIA change the mode without refreshing the status bar search UI.
        UIManager.ViewMode = ViewMode.Favorites;
    }

    //Event handler method for the view mode navigation.
    private void OnNavGlobalVault(object sender, EventArgs args)
    {
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.AzureConnection)
            return;
        UIManager.ViewMode = ViewMode.AzureConnection;
        statusBar.RefreshSearchUI(UIManager.ViewMode);
        // Records an analytics feature event and shows the global vault page at once, after the
        // mode changes.
        AnalyticsManager.AddFeatureEvent(FeatureType.EnhancedInventory, "", ""); OnNavGlobalVault();
    }

    private void OnNavSELROVIA(object sender, EventArgs args)
    {
        // The SELROVIA button maps to ViewMode.MostRecentlyUsed.
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.MostRecentlyUsed)
            return;
        UIManager.ViewMode = ViewMode.MostRecentlyUsed;
    }

    //Event handler method for the view mode navigation.
    private void OnNavOpenedSessions(object sender, EventArgs args)
    {
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.OpenedConnection)
            return;
        UIManager.ViewMode = ViewMode.OpenedConnection;
        statusBar.RefreshSearchUI(UIManager.ViewMode);
    }

    //Event handler method for the view mode navigation.
    private void OnNavPersonalVault(object sender, EventArgs args)
    {
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.PersonalConnection)
            return;
        UIManager.ViewMode = ViewMode.PersonalConnection;
        statusBar.RefreshSearchUI(UIManager.ViewMode);
    }

    //Event handler method for the view mode navigation.
    private void OnNavPamVault(object sender, EventArgs args)
    {
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.PamConnection)
            return;

        // The PAM tab does not set ViewMode here. It runs the PAM vault action command with the
        // current source instead.
        ActionStateManager.PamVaultState.ExecuteCommand(Source);

        statusBar.RefreshSearchUI(UIManager.ViewMode);
    }

    //Event handler method for the view mode navigation.
    private void OnNavVault(object sender, EventArgs args)
    {
        if (sender is RadioButton { Active: false } || UIManager.ViewMode == ViewMode.AllConnection)
            return;

        UIManager.ViewMode = ViewMode.AllConnection;
        statusBar.RefreshSearchUI(UIManager.ViewMode);
        // The main vault page is shown at once as well as the mode being changed.
        OnNavVault();
    }

    private void OnOpenTopPaneClicked(object sender, EventArgs args)
    {
        // Toggles the top menu pane back on.
        ToggleMenu();
    }

    /// <summary>
    ///     Occurs when a tab has been added to the notebook. We use this to set the focus on the content of the tab.
    /// </summary>
    private void OnPageAdded(object sender, PageAddedArgs args)
    {
        // Only TabPage children are handled. Focus goes to the tab's embedded content 500 ms
        // later.
        if (args.Child is not TabPage tab)
            return;

        ThreadManager.Push(() => { tab.EmbeddedView.FocusContent(); }, 500); // delay will help Gtk to be fully ready
    }

    /// <summary>
    ///     Occurs when a tab is removed from the notebook. We use this to set the focus on the content of the tab.
    /// </summary>
    private void OnPageRemoved(object sender, PageRemovedArgs args)
    {
        if (args.Child is not TabPage tab)
            return;

        // The same delayed focus call is made for the TabPage that was removed.
        ThreadManager.Push(() => tab.EmbeddedView.FocusContent(), 500); // delay will help Gtk to be fully ready
    }

    /// <summary>
    ///     Occurs when the current tab is changed. We use this to select the corresponding connection in the tree if
    ///     auto-focus is enabled.
    /// </summary>
    private void OnTabChanged(object sender, SwitchPageArgs args)
    {
        // Switching to the dashboard tab recomputes control states so the menu bar matches it.
        if (tabContainer.CurrentPageWidget is EmbeddedDashboardView) // refresh the menu bar for the Dashboard
            SetControlStates();

        if (!OptionManager.Options.AutoFocusItemOnTabSelect)
            return;

        // Nothing is selected when the connection is already focused or when the new page is not a
        // connection container.
        if (EmbeddedViewManager.IsConnectionFocused(CurrentConnection) ||
            tabContainer.CurrentPageWidget is not IFormConnectionContainer container)
            return; // else it will only restart the session

        // Also skipped when the current tree already has that connection selected.
        if (UIManager.CurrentTreeConnectionSource?.CurrentConnection?.ID == container.EmbeddedView?.Connection?.ID)
            return;

        // The CancelFocusDashboard flag is set only on the tree of the current mode, and only for
        // the all-connections, global and PAM modes, before the selection changes.
        switch (UIManager.ViewMode)
        {
            case ViewMode.AllConnection:
                connectionTreeView!.CancelFocusDashboard = true;
                break;
            case ViewMode.AzureConnection:
                globalConnectionTreeView!.CancelFocusDashboard = true;
                break;
            case ViewMode.PamConnection:
                pamConnectionTreeView!.CancelFocusDashboard = true;
                break;
        }

        // Selects the tab's connection in the current tree, replacing the existing selection.
        SelectConnection(container.EmbeddedView.Connection!, false);
    }

    private void OnTabNeedsWindow(object sender, CreateWindowArgs args)
    {
        // Handles a tab being dragged out of the notebook. The undocked window is sized to the
        // page's current allocation and placed at the drop point.
        var window = EmbeddedViewManager.GetUndockedWindow();
        window.SetDefaultSize(args.Page.AllocatedWidth, args.Page.AllocatedHeight);

        var notebook = EmbeddedViewManager.InsertNewNotebookInWindow(window);
        window.Move(args.X, args.Y);
        window.ShowAll();

        // Returning the new notebook through RetVal tells GTK to move the dragged page into it.
        args.RetVal = notebook;
    }

    private void OnToggleNavigation(object sender, EventArgs args)
    {
        ToggleNavigation();
        // After the navigation pane is toggled, the menu reloads its layout settings so its state
        // matches.
        mainMenu.LoadLayoutSettings();
    }

    private void OnToggleTopPane(object sender, EventArgs args)
    {
        ToggleMenu();
        // After the top pane is toggled, the menu reloads its layout settings so its state
        // matches.
        mainMenu.LoadLayoutSettings();
    }

    /// <summary>
    /// Override parent Window event function called when the Window will be closed
    /// </summary>
    /// <param name="sender">not used</param>
    /// <param name="a">Interested in 'Event' the delete event</param>
    private void Window_DeleteEvent(object sender, DeleteEventArgs a)
    {
        // With MinimizeOnClose, setting RetVal stops GTK from destroying the window and the window
        // is only hidden.
        if (OptionManager.Options.MinimizeOnClose)
        {
            a.RetVal = true; // I handled the event, do not Close the Window but Hide
            Hide();
        }
        else if(ActionManager.QuitApplication() == false)
        {
            // Otherwise the application is asked to quit, and a false result cancels the close.
            a.RetVal = true; // Not handled, cancel quit of the application
        }
    }

    /// <summary>
    ///     Called when the window is minimized to refresh the tile Indicator.
    /// </summary>
    private void Window_StateEvent(object sender, WindowStateEventArgs args)
    {
        // Minimizing or withdrawing the window minimizes the application. The tray indicator is
        // refreshed on every state change.
        if (args.Event.NewWindowState.HasFlag(WindowState.Iconified) ||
            args.Event.NewWindowState.HasFlag(WindowState.Withdrawn))
        {
            UIManager.MinimizeApplication();
        }
        TrayiconManager.RefreshIndicator();

        // Example: with Minimized, the taskbar entry is hidden only while iconified. With
        // Maximized, it is hidden while withdrawn. With Always, it is hidden in every state. Any
        // other setting keeps it visible.
        SkipTaskbarHint = OptionManager.Options.TaskbarVisibility switch
        {
            Daldevel.RemoteDesktopManager.UIElementVisibility.Minimized => args.Event.NewWindowState.HasFlag(WindowState.Iconified),
            Daldevel.RemoteDesktopManager.UIElementVisibility.Maximized => args.Event.NewWindowState.HasFlag(WindowState.Withdrawn),
            Daldevel.RemoteDesktopManager.UIElementVisibility.Always => true,
            _ => false,
        };
    }

    private protected override void OnHidden(object sender, EventArgs args)
    {
        // The base hide handling is skipped while the window is withdrawn.
        if (Window.State.HasFlag(WindowState.Withdrawn))
            return;

        base.OnHidden(sender, args);
    }
}
