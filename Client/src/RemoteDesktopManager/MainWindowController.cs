/*
 * Drives the macOS main window. LoadWindow builds a vertical split view holding the navigation
 * pane and a splitable tab container. It also builds a floating child window that hosts the
 * navigation pane when overlapping navigation is on, and a ribbon-and-footer layout that
 * ReinitializeWindow swaps in or out to match the options. Key-value observers on the navigation
 * trees and lists route selection changes to SelectedConnectionChanged, which restarts a 100 ms
 * timer whose handler publishes CurrentConnectionModel on the UI thread. Refresh and control-state
 * updates are held back by nesting counters, so Disable and Enable calls come in pairs. After the
 * window is shown and unlocked, a one-shot NSTimer runs the first-load sequence, and a 500 ms
 * timer then drives periodic ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using Foundation;
using System.Timers;
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Forms;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using Client.Controls;
using Client.Objects;
using Daldevel.RemoteDesktopManager.Decorators;
using Connection = Daldevel.RemoteDesktopManager.Business.Connection;

namespace RemoteDesktopManager
{
    /// <summary>
    /// Implements the main-form, tab-host and splitable-form roles. Most connection queries pass
    /// through to the navigation controller's current connection source. When that chain is null
    /// they give null, false, an empty array or the enum default instead.
    /// </summary>
    public class MainWindowController : Client.BaseWindowController, IMainFormMac, ITabHost, ISplitableForm
    {
        /// <summary>
        /// Passes an empty string to the base constructor; the window itself is built later in
        /// LoadWindow. Tray-icon visibility follows the saved option. The two System.Timers timers
        /// get their handlers here: the 100 ms selection-refresh timer, and the 500 ms tick timer,
        /// which is only enabled at the end of AfterFirstLoad.
        /// </summary>
        public MainWindowController() : base(string.Empty)
        {
            TrayiconManager.Visible = OptionManager.Options.TrayiconVisibility == UIElementVisibility.Visible;
            navigationTextViewList.Elapsed += NavigationTextViewList_Elapsed;
            navigationWaitTimer.Interval = 500;
            navigationWaitTimer.Elapsed += NavigationWaitTimer_Elapsed;
        }

        /// <summary>
        /// Forwards subscriptions to whichever connection source is current at the time of the add
        /// or remove call. It dereferences the navigation controller, so it is used after
        /// LoadWindow has set it.
        /// </summary>
        public event EventHandler OnAfterLoadConnections
        {
            add { _navigationViewController.CurrentConnectionSource.OnAfterLoadConnections += value; }
            remove { _navigationViewController.CurrentConnectionSource.OnAfterLoadConnections -= value; }
        }

        /// <summary>
        /// Narrowest width, in points, the navigation pane may take. The split delegate keeps the
        /// divider between this and the content width minus this. InitializeMenuToolbar gives the
        /// pane this width when it starts at zero.
        /// </summary>
        private const float _navigationWidthMin = 50;
        private NSView _mainContentView;
        private RDMBaseView _mainWindowView;
        private Client.Scaffolds.ConnectionModel _currentConnectionModel;
        /// <summary>
        /// Nesting counter. DisableRefreshTimer increments it and EnableRefreshTimer decrements it,
        /// and NormalRefreshViewTimer does nothing while it is above zero.
        /// </summary>
        private int _refreshViewDisable;
        /// <summary>
        /// Nesting counter for SetControlStates. DisableSetControlStates increments it,
        /// EnableSetControlStates decrements it, and SetControlStates returns at once while it is
        /// above zero.
        /// </summary>
        private int _setControlStatesDisable;
        /// <summary>
        /// Set by FinalizeLoading after SetupUI has attached the navigation toolbars.
        /// ReinitializeWindow only detaches toolbars or moves the navigation tabs once this is
        /// true.
        /// </summary>
        private bool _uiFinalized;
        /// <summary>
        /// False until RefreshAllConnectionView first loads the tree. While false, a full reload
        /// happens even when RefreshConnections reports no change. ResetFirstLoadedConnections
        /// clears it again.
        /// </summary>
        private bool _firstLoadedConnections;
        /// <summary>
        /// One-shot timer scheduled by ShowMainFormWindowElements. FirstLoadTick invalidates and
        /// clears it after it fires.
        /// </summary>
        private NSTimer _fistLoadTimer;
        private FloatingTreeWindow _floatingTreeWindow;
        private WindowFooter _footerView;
        /// <summary>
        /// True for 500 ms after the floating navigation window is hidden. During that time
        /// ShowNavigation leaves the window hidden and only sets the toggles off.
        /// </summary>
        private bool _navigationRecentlyHidden;
        /// <summary>
        /// Created lazily by the NavigationRecentlyHidden setter. Its Elapsed handler stops it and
        /// clears the flag.
        /// </summary>
        private System.Timers.Timer _navigationHiddenTimer;
        /// <summary>
        /// Horizontal split with the ribbon on top and _splitView below; part of the ribbon layout
        /// only.
        /// </summary>
        private NSSplitView _mainSplitView;
        /// <summary>
        /// Root of the ribbon layout, holding _mainSplitView and the footer. It becomes
        /// _mainContentView when the ribbon is enabled.
        /// </summary>
        private NSView _ribbonContentView;
        private NavigationViewController _navigationViewController;
        private NotificationsWindowController _notificationsWindowController;
        /// <summary>
        /// Set when the navigation tab toolbar should move while the pane is hidden, or when the
        /// pane starts with zero width. ShowNavigation then calls UpdateNavigationTabLocation and
        /// clears the flag.
        /// </summary>
        private bool _postNavigationLayoutToolBar;
        /// <summary>
        /// Set by SelectConnectionNodeOnly so the next RefreshConnectionState skips
        /// NavigationRefreshSelection. The finally block of that method clears it.
        /// </summary>
        private bool _ignoreBindSelectConnection;
        /// <summary>
        /// Ribbon-disabled option value last applied by ReinitializeWindow. If the option has
        /// changed while the window is full screen, ReinitializeWindow leaves full screen first.
        /// </summary>
        private bool _disableRibbonMac;
        private NSToolbar _mainWindowToolbar;
        private RibbonView _ribbonView;
        /// <summary>
        /// Set by SelectedConnectionChanged for any change other than the navigation controller's
        /// ViewMode. It tells RefreshConnectionState whether to run NavigationRefreshSelection, and
        /// that method resets it afterwards.
        /// </summary>
        private bool _refreshSelection;
        /// <summary>
        /// Vertical split with the navigation pane at index 0 and the tab container at index 1.
        /// Many methods index Subviews[0] and Subviews[1] directly and rely on that order.
        /// </summary>
        private RDMSplitView _splitView;
        /// <summary>
        /// Split view inside the floating window. With overlapping navigation, index 0 is the
        /// navigation pane and index 1 the placeholder _navigationView.
        /// </summary>
        private RDMSplitView _navigationSplitView;
        /// <summary>
        /// Wraps the splitable tab container view. Edge constraints make the container fill
        /// whatever frame the split view gives this wrapper.
        /// </summary>
        private NSView _tabContainerView;
        private NSToolbar _navigationToolbar;
        private NSMenu _connectionContextMenu;
        private SplitableTabContainerViewController _splitableTabContainer;
        /// <summary>
        /// When true, RefreshAllConnectionView does not show the wait-progress indicator.
        /// </summary>
        private bool _useSilentRefresh;
        /// <summary>
        /// When true, RefreshAllConnectionView returns at once without loading anything.
        /// </summary>
        private bool _disableRefresh;
        private readonly ApplicationLoginViewController _loginViewController = new ApplicationLoginViewController();
        /// <summary>
        /// Windows closed by LockOtherWindows, each paired with whether it was miniaturized at the
        /// time. UnlockOtherWindows restores them from this list and then clears it.
        /// </summary>
        private readonly List<(NSWindow, bool)> _hiddenWindows = new List<(NSWindow, bool)>();
        /// <summary>
        /// 100 ms debounce timer for selection changes. NormalRefreshViewTimer stops and restarts
        /// it, so a burst of changes leads to one RefreshConnectionState after the last change. The
        /// handler marshals that call to the UI thread.
        /// </summary>
        private readonly System.Timers.Timer navigationTextViewList = new System.Timers.Timer(100);
        private readonly NSView _navigationView = new NSView();
        /// <summary>
        /// Tick timer, interval set to 500 ms in the constructor. Its handler disables it while
        /// Tick runs and re-enables it afterwards, so ticks never overlap.
        /// </summary>
        private readonly System.Timers.Timer navigationWaitTimer = new System.Timers.Timer();
        /// <summary>
        /// Captured by NormalRefreshViewTimer: whether control-state updates were enabled when the
        /// refresh was scheduled. It is handed to the SetControlStatesDisabler that wraps
        /// RefreshConnectionState.
        /// </summary>
        private bool _refreshSetControlStates = true;

        /// <summary>
        /// The active tab view cast to IForm, or null when there is no tab container or no active
        /// tab.
        /// </summary>
        public override IForm ActiveMdiChild => (IForm)SplitableTabContainerViewController?.ActiveTabContainer?.ActiveTabView;

        public override NSButton ActiveMdiChildButton => SplitableTabContainerViewController?.ActiveTabContainer?.ActiveTabButton;

        /// <summary>
        /// Built in LoadWindow; its delegate rebuilds the menu items each time the menu is about to
        /// show.
        /// </summary>
        public NSMenu ConnectionContextMenu
        {
            get { return _connectionContextMenu; }
            private set { _connectionContextMenu = value; }
        }

        public ITreeConnectionSource CurrentAllConnectionTree
        {
            get { return _navigationViewController?.NavigationTreeViewController?.ConnectionTreeViewController; }
        }

        public Connection CurrentConnection
        {
            get { return _navigationViewController?.CurrentConnectionSource?.CurrentConnection; }
        }

        /// <summary>
        /// Exported for key-value coding under the key currentConnectionModel. The setter sends
        /// will-change and did-change notifications, so bindings and observers see each assignment
        /// made by RefreshConnectionState.
        /// </summary>
        [Export("currentConnectionModel")]
        public Client.Scaffolds.ConnectionModel CurrentConnectionModel
        {
            get
            {
                return _currentConnectionModel;
            }
            set
            {
                WillChangeValue("currentConnectionModel");
                _currentConnectionModel = value;
                DidChangeValue("currentConnectionModel");
            }
        }

        /// <summary>
        /// Gives an empty array rather than null when the navigation chain is missing, so callers
        /// can iterate without a null check.
        /// </summary>
        public Connection[] CurrentConnections
        {
            get
            {
                return _navigationViewController?.CurrentConnectionSource?.CurrentConnections ?? new Connection[0];
            }
        }

        public Connection[] CurrentConnectionsWithGroups
        {
            get
            {
                return _navigationViewController?.CurrentConnectionSource?.CurrentConnectionsWithGroups ?? new Connection[0];
            }
        }

        public Connection CurrentConnectionWithGroup
        {
            get
            {
                return _navigationViewController?.CurrentConnectionSource?.CurrentConnectionWithGroup;
            }
        }

        public Connection CurrentFocusedConnection
        {
            get { return _navigationViewController?.CurrentConnectionSource?.CurrentFocusedConnection; }
        }

        public string CurrentGroup
        {
            get { return _navigationViewController?.CurrentConnectionSource?.CurrentGroup; }
        }

        public Connection CurrentGroupConnection
        {
            get { return _navigationViewController?.CurrentConnectionSource?.CurrentGroupConnection; }
        }

        public ITreeListNode[] CurrentSelectedNodes
        {
            get { return _navigationViewController?.CurrentConnectionSource?.CurrentSelectedNodes; }
        }

        /// <summary>
        /// Stored on MainFormManager, not on this controller, so other code reading the manager
        /// sees the same flag.
        /// </summary>
        public bool ExecutingFirstLoad
        {
            get { return MainFormManager.ExecutingFirstLoad; }
            set { MainFormManager.ExecutingFirstLoad = value; }
        }

        /// <summary>
        /// Reads and writes the connection filter text held by the filter decorator; FilterText
        /// returns the same value.
        /// </summary>
        public string Filter
        {
            get { return DecoratorManager.FilterControlDecorator.ConnectionFilter.Filter; }
            set { DecoratorManager.FilterControlDecorator.ConnectionFilter.Filter = value; }
        }

        public string FilterText => Filter;

        public bool IsConnectionRootSelected
        {
            get { return _navigationViewController?.CurrentConnectionSource?.IsConnectionRootSelected == true; }
        }

        public bool IsGroupSelected
        {
            get { return _navigationViewController?.CurrentConnectionSource?.IsGroupSelected == true; }
        }

        /// <summary>
        /// True while the login view is the child shown in the main window view, that is after Lock
        /// and before Unlock.
        /// </summary>
        public bool IsLocked
        {
            get
            {
                return _mainContentView != null && _loginViewController != null && _mainWindowView.ChildView == _loginViewController.View;
            }
        }

        public bool Loading
        {
            get { return _navigationViewController?.CurrentConnectionSource?.Loading == true; }
        }

        /// <summary>
        /// Enumerates the tab views lazily, casting each one to IForm; GetTabPageIndex relies on
        /// this order.
        /// </summary>
        public override IEnumerable<IForm> MdiChildren
        {
            get
            {
                foreach (var viewController in SplitableTabContainerViewController.TabViews)
                    yield return (IForm)viewController;
            }
        }

        /// <summary>
        /// Falls back to the enum's default value when there is no current connection source.
        /// </summary>
        public ConnectionRootType RootType
        {
            get { return _navigationViewController?.CurrentConnectionSource?.RootType ?? default(ConnectionRootType); }
        }

        public SplitableTabContainerViewController SplitableTabContainer
        {
            get { return SplitableTabContainerViewController; }
        }

        public SplitableTabContainerViewController SplitableTabContainerViewController
        {
            get { return _splitableTabContainer; }
            private set { _splitableTabContainer = value; }
        }

        public string Title
        {
            get { return Window.Title; }
            set { Window.Title = value; }
        }

        /// <summary>
        /// Only the AllConnections view mode yields the tree. Every other mode gives null, even
        /// though the tree controller exists.
        /// </summary>
        public ITreeConnectionSource TreeSource
        {
            get
            {
                if (UIManager.ViewMode == ViewMode.AllConnections)
                {
                    return _navigationViewController?.NavigationTreeViewController?.ConnectionTreeViewController;
                }
                else
                {
                    return null;
                }
            }
        }

        public bool UseSilentRefresh
        {
            get { return _useSilentRefresh; }
            set { _useSilentRefresh = value; }
        }

        protected bool DisableRefresh
        {
            get { return _disableRefresh; }
            set { _disableRefresh = value; }
        }

        protected bool IsDisableRefreshTimer => _refreshViewDisable > 0;

        protected bool IsDisableSetControlStates => _setControlStatesDisable > 0;

        /// <summary>
        /// Setting true starts the 500 ms timer, whose handler sets the backing field back to
        /// false. Setting false only writes the field and does not stop a running timer. The timer
        /// is created on the first set.
        /// </summary>
        private bool NavigationRecentlyHidden
        {
            get { return _navigationRecentlyHidden; }
            set
            {
                if (_navigationHiddenTimer == null)
                {
                    _navigationHiddenTimer = new System.Timers.Timer(500);
                    _navigationHiddenTimer.Elapsed += NavigationHiddenTimer_Elapsed;
                }

                _navigationRecentlyHidden = value;

                if (_navigationRecentlyHidden)
                {
                    _navigationHiddenTimer.Start();
                }
            }
        }

        /// <summary>
        /// No-op before LoadWindow creates the tab container. A form that is not an
        /// NSViewController is passed on as null.
        /// </summary>
        public override void ActivateMdiChild(IForm form)
        {
            if (SplitableTabContainerViewController == null)
            {
                return;
            }

            SplitableTabContainerViewController.SelectTab(form as NSViewController);
        }

        /// <summary>
        /// No-op before the tab container exists. atStart places the new tab first instead of last.
        /// </summary>
        public void AddTab(BaseViewController view, bool atStart = false)
        {
            if (SplitableTabContainerViewController == null)
            {
                return;
            }

            SplitableTabContainerViewController.AddNewTab(view, atStart);
        }

        /// <summary>
        /// Reloads the active view with the current filter. The tree state is saved first only when
        /// no filter was applied before or smart auto-expand is off. With the navigation pane
        /// hidden, the search result view is reloaded too. LastAppliedFilter is set after the
        /// reload, so the next call compares against this filter.
        /// </summary>
        public void ApplyFilter()
        {
            if (string.IsNullOrEmpty(FilterManager.LastAppliedFilter) || OptionManager.Options.DisableSmartAutoExpandFilter)
            {
                SaveTreeState();// Save current state to prevent opened node to always collapse after applying a filter.
            }

            if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
            {
                LoadSearchResultView(false);
            }

            // Only the three tree-based modes reload here. MostRecentlyUsed and OpenedSessions
            // keep their current content.
            switch (UIManager.ViewMode)
            {
                case ViewMode.AllConnections:
                    LoadAllConnectionView(false);
                    break;
                case ViewMode.Favorites:
                    RefreshFavoritesConnectionView();
                    break;
                case ViewMode.PrivateVaults:
                    RefreshPersonalConnectionView();
                    break;
            }

            FilterPromptHelper.ShowFilterPrompt(false);
            FilterManager.LastAppliedFilter = Filter;

            if (EmbeddedViewManager.FreEmbeddedDashboard != null)
            {
                EmbeddedViewManager.FreEmbeddedDashboard.SetControlStates();
            }
        }

        public void BeginRename()
        {
            _navigationViewController.CurrentConnectionSource.BeginRename();
        }

        /// <summary>
        /// Always false, and FocusFilter below is empty, so there is never a filter field to focus
        /// from here.
        /// </summary>
        public bool CanFocusFilter()
        {
            return false;
        }

        /// <summary>
        /// Walks three levels of subviews from the window's content view, matching each by
        /// Objective-C class name, to find a button whose enabled state decides whether quitting is
        /// allowed. If any level is not found, the answer is true.
        /// </summary>
        public bool CanQuit()
        {
            // With no window there is nothing to inspect, so quitting is allowed.
            if (Window == null)
            {
                return true;
            }

            NSView containerView = null;
            var index = 0;
            // Takes the first direct subview of the content view whose class name matches; the
            // loop stops as soon as one is found.
            while (containerView == null && index < Window.ContentView.Subviews.Length)
            {
                var subview = Window.ContentView.Subviews[index];
                if (subview != null && subview.Class.Name == "")
                {
                    containerView = subview;
                }
                index++;
            }

            if (containerView == null)
            {
                return true;
            }

            NSView childView = null;
            index = 0;
            // Same search one level down, inside the container found above.
            while (childView == null && index < containerView.Subviews.Length)
            {
                var subview = containerView.Subviews[index];
                if (subview != null && subview.Class.Name == "")
                {
                    childView = subview;
                }
                index++;
            }

            if (childView == null)
            {
                return true;
            }

            NSButton button = null;
            index = 0;
            // At the third level a match only counts if it is an NSButton. A matching view of
            // another type leaves button null, and the search goes on with the next subview.
            while (button == null && index < childView.Subviews.Length)
            {
                var subview = childView.Subviews[index];
                if (subview != null && subview.Class.Name == "")
                {
                    button = subview as NSButton;
                }
                index++;
            }

            if (button == null)
            {
                return true;
            }

            return button.Enabled;
        }

        public void CheckForUpdate()
        {
            ActionManager.CheckForUpdate(false);
        }

        /// <summary>
        /// Calls nest and each must be matched by EnableRefreshTimer. Example: two disables and one
        /// enable leave the counter at 1, so the debounce timer still cannot start.
        /// </summary>
        public void DisableRefreshTimer()
        {
            _refreshViewDisable++;
        }

        public void DisableSetControlStates()
        {
            _setControlStatesDisable++;
        }

        /// <summary>
        /// Decrements the counter; once it reaches zero it is clamped there and the debounce timer
        /// is restarted, so a refresh skipped while disabled still happens. An extra enable at zero
        /// clamps to zero rather than going negative, and it also restarts the timer.
        /// </summary>
        public void EnableRefreshTimer()
        {
            _refreshViewDisable--;
            if (_refreshViewDisable <= 0)
            {
                _refreshViewDisable = 0;
                NormalRefreshViewTimer();
            }
        }

        /// <summary>
        /// Same nesting as EnableRefreshTimer. When the counter reaches zero, SetControlStates runs
        /// unless shouldSetControlStates is false.
        /// </summary>
        public void EnableSetControlStates(bool shouldSetControlStates = true)
        {
            _setControlStatesDisable--;
            if(_setControlStatesDisable <= 0)
            {
                _setControlStatesDisable = 0;

                if (shouldSetControlStates)
                {
                    SetControlStates();
                }
            }
        }

        /// <summary>
        /// No-op when there is no navigation controller or no current connection source.
        /// </summary>
        public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
        {
            if(_navigationViewController == null || _navigationViewController.CurrentConnectionSource == null)
            {
                return;
            }

            _navigationViewController.CurrentConnectionSource.ExpandGroup(groupName, connectionRootType);
        }

        /// <summary>
        /// Attaches the navigation tab toolbar and applies the initial pane state. It indexes split
        /// view subviews, so it runs after LoadWindow. From then on ReinitializeWindow may detach
        /// and reattach toolbars.
        /// </summary>
        public void FinalizeLoading()
        {
            SetupUI();
            _uiFinalized = true;
        }

        public void FocusFilter()
        {
        }

        /// <summary>
        /// Width of the navigation pane: subview 0 of the floating split view with overlapping
        /// navigation, otherwise subview 0 of the main split view.
        /// </summary>
        public nfloat GetNavigationWidth()
        {
            return (OptionManager.Options.UseOverlappingNavigation ? _navigationSplitView.Subviews[0] : _splitView.Subviews[0]).Frame.Size.Width;
        }

        /// <summary>
        /// Position of the container among MdiChildren, compared by reference, or -1 when it is
        /// absent. Example: with tabs A, B and C, asking for C returns 2.
        /// </summary>
        public int GetTabPageIndex(IEmbeddedContainerView container)
        {
            var index = 0;
            foreach (IForm childForm in MdiChildren)
            {
                if ((object)childForm == container)
                {
                    return index;
                }
                ++index;
            }

            return -1;
        }

        /// <summary>
        /// Reloads the all-connections tree from ConnectionManager.Connections and passes saveState
        /// to the tree. No-op before the navigation controller and its tree exist.
        /// </summary>
        public void LoadAllConnectionView(bool saveState)
        {
            if (_navigationViewController == null || _navigationViewController.NavigationTreeViewController.ConnectionTreeViewController == null)
            {
                return;
            }

            _navigationViewController.NavigationTreeViewController.ConnectionTreeViewController.LoadConnectionList(ConnectionManager.Connections, saveState);
        }

        /// <summary>
        /// Loads the filter's search result tree: private connections in PrivateVaults mode, the
        /// full connection list in every other mode.
        /// </summary>
        public void LoadSearchResultView(bool saveState)
        {
            if (_navigationViewController.NavigationTreeViewController.ConnectionTreeViewController == null)
            {
                return;
            }
            if (UIService.ViewMode == ViewMode.PrivateVaults)
            {
                DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.LoadPersonalConnections();
            }
            else
            {
                DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController.LoadConnectionList(ConnectionManager.Connections, saveState);
            }
        }

        /// <summary>
        /// Builds the window centred on the main screen at 1024 by 800 points. Its origin is half
        /// the screen size minus half the window size; a 1920 by 1080 screen gives x 448 and y 140.
        /// The window then gets its split views, floating tree window, tab container and selection
        /// observers. FrameAutosaveName lets AppKit restore a saved frame over this default. The
        /// split views and navigation controller are built before InitializeMainWindowView, which
        /// runs ReinitializeWindow. RestoreLayout runs after both split views have their panes.
        /// </summary>
        public override void LoadWindow()
        {
            //initial window size
            var x = NSScreen.MainScreen.Frame.Width / 2 - 512;
            var y = NSScreen.MainScreen.Frame.Height / 2 - 400;

            var xFrame = new CGRect(x, y, 1024, 800);

            var window = new MainWindow(xFrame,
                NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable,
                NSBackingStore.Buffered,
                true)
            {
                HasShadow = true,
                ShowsToolbarButton = true,
                Restorable = true,
                FrameAutosaveName = "MainWindow",
                CollectionBehavior = NSWindowCollectionBehavior.FullScreenPrimary
            };

            window.AcceptsMouseMovedEvents = true;

            Window = window;

            // The window delegate is the shared app main window object, not this controller.
            Window.Delegate = MainFormManager.AppMainWindow;

            // The shown handler starts the post-show sequence, or defers it until unlock when the
            // app is locked.
            this.OnWindowShown += MainWindowController_OnWindowShown;

            _splitView = new RDMSplitView();
            _splitView.DividerStyle = NSSplitViewDividerStyle.Thin;
            _splitView.IsVertical = true;
            _splitView.Frame = window.ContentView.Frame;
            _splitView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            _splitView.AutosaveName = "MainWindowSplitView";

            // Floating child window, 250 points wide and placed against _splitView, which hosts
            // the navigation pane when overlapping navigation is on. When it loses focus it hides
            // itself, and when it moves its placeholder pane is collapsed.
            _floatingTreeWindow = new FloatingTreeWindow(Window, _splitView, 250f);
            _floatingTreeWindow.DidLoseFocus += _floatingTreeWindow_DidLoseFocus;
            _floatingTreeWindow.DidAdjustPosition += _floatingTreeWindow_DidAdjustPosition;

            // Starts with only the placeholder _navigationView. ReinitializeWindow moves the
            // navigation pane in ahead of it when overlapping navigation is on.
            _navigationSplitView = new RDMSplitView();
            _navigationSplitView.DividerStyle = NSSplitViewDividerStyle.Thin;
            _navigationSplitView.IsVertical = true;
            _navigationSplitView.Frame = _floatingTreeWindow.ContentView.Frame;
            _navigationSplitView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            // This delegate returns an empty effective rect for the divider, so the divider has no
            // area to drag from.
            _navigationSplitView.Delegate = new ConstrainMaxCoordinateSplitViewDelegate();
            _navigationSplitView.AddSubview(_navigationView);
            _floatingTreeWindow.ContentView.AddSubview(_navigationSplitView);

            _splitView.Delegate = new SplitViewDelegate(this);

            // The navigation controller is shared with the navigation bar decorator. Its view
            // becomes index 0 of _splitView, and the tab container added below becomes index 1.
            _navigationViewController = DecoratorManager.NavBarControlDecorator.NavigationViewController;
            InitializeConnectionContextMenu(_navigationViewController);
            _splitView.AddSubview(_navigationViewController.View);

            TabContainerViewController tabContainerViewController = new TabContainerViewController(true, false, true);
            tabContainerViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            SplitableTabContainerViewController controller = new SplitableTabContainerViewController(tabContainerViewController, null);
            SplitableTabContainerViewController = controller;
            window.SplitableTabContainer = controller;

            _tabContainerView = new NSView();
            _tabContainerView.TranslatesAutoresizingMaskIntoConstraints = false;
            controller.View.TranslatesAutoresizingMaskIntoConstraints = false;
            _tabContainerView.AddSubview(controller.View);
            _tabContainerView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(controller.View, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _tabContainerView, NSLayoutAttribute.Left, 1.0f, 0.0f),
                NSLayoutConstraint.Create(controller.View, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _tabContainerView, NSLayoutAttribute.Top, 1.0f, 0.0f),
                NSLayoutConstraint.Create(controller.View, NSLayoutAttribute.Right, NSLayoutRelation.Equal, _tabContainerView, NSLayoutAttribute.Right, 1.0f, 0.0f),
                NSLayoutConstraint.Create(controller.View, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, _tabContainerView, NSLayoutAttribute.Bottom, 1.0f, 0.0f) });

            _splitView.AddSubview(_tabContainerView);
            _splitView.AdjustSubviews();
            // Initial divider at 250 points, matching the floating window's width. RestoreLayout
            // may replace this with a saved width.
            _splitView.SetPositionOfDivider(250, 0);
            _navigationViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // Update main menu status
            UIManager.ContextMenuManager.SetControlStates();

            // Connect connections tree view
            MainFormManager.RegisterFrameConnectionView(this, _navigationViewController.NavigationTreeViewController.ConnectionTreeViewController);
            MainFormManager.RegisterFrameConnectionView(this, _navigationViewController.NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController);

            // Every selection observer routes to SelectedConnectionChanged. Together they cover
            // the all, private, favorites list, favorites tree, and search trees. The SELROVIA list is
            // observed separately in RefreshSELROVIAConnectionView because its model is replaced on
            // each reload.
            ObservingHandler.StartObserving(_navigationViewController.NavigationTreeViewController.ConnectionTreeViewController,
                _navigationViewController.NavigationTreeViewController.ConnectionTreeViewController.SelectedNodeKey,
                NSKeyValueObservingOptions.New, SelectedConnectionChanged);

            ObservingHandler.StartObserving(_navigationViewController.NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController,
                _navigationViewController.NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController.SelectedNodeKey,
                NSKeyValueObservingOptions.New, SelectedConnectionChanged);
            ObservingHandler.StartObserving(_navigationViewController.NavigationFavoriteViewController.ConnectionListViewController,
                "CurrentSelection", NSKeyValueObservingOptions.New, SelectedConnectionChanged);

            ObservingHandler.StartObserving(_navigationViewController.NavigationFavoriteViewController.ConnectionTreeViewController,
                _navigationViewController.NavigationFavoriteViewController.ConnectionTreeViewController.SelectedNodeKey,
                NSKeyValueObservingOptions.New, SelectedConnectionChanged);

            // Outer view of the window. Its single child is either _mainContentView or the login
            // view, which is how Lock and Unlock switch screens.
            _mainWindowView = new RDMBaseView(window.ContentView.Bounds);
            _mainWindowView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            // Sets _mainContentView through ReinitializeWindow, so it must run before AddChildView
            // below uses that field.
            InitializeMainWindowView();

            // Registered after InitializeMainWindowView has called
            // FilterControlDecorator.Initialize.
            ObservingHandler.StartObserving(DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController,
                DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController.SelectedNodeKey,
                NSKeyValueObservingOptions.New, SelectedConnectionChanged);

            _mainWindowView.AddChildView(_mainContentView);
            window.ContentView.AddSubview(_mainWindowView);
            RestoreLayout();

            // Every resize of either split view saves the layout through SaveLayout.
            _splitView.DidResize += _splitView_DidResize;
            _navigationSplitView.DidResize += _navigationSplitView_DidResize;

            // Title text is hidden on Yosemite and later; the Title property still reads and
            // writes it.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.OSXYosemite)
            {
                Window.TitleVisibility = NSWindowTitleVisibility.Hidden;
            }

            // If the lock service is already locked at startup, the login view is shown at once,
            // without animation.
            if (LockService.IsLocked)
            {
                Lock(false);
            }
        }

        public void Lock()
        {
            Lock(true);
        }

        /// <summary>
        /// Does nothing when the login view is already shown. Otherwise it closes the other
        /// top-level windows and swaps in the login view. The view slides from the top, unless the
        /// app window is miniaturizing or animate is false. It then revalidates toolbar items and
        /// disables the grouped toolbar controls.
        /// </summary>
        public void Lock(bool animate)
        {
            if (_mainWindowView.ChildView != _loginViewController.View)
            {
                LockOtherWindows();

                if (!MainFormManager.AppMainWindow.Miniaturizing && animate)
                {
                    _mainWindowView.ReplaceChildView(_loginViewController.View, RDMChildViewAnimationEffect.SlideTop);
                }
                else
                {
                    _mainWindowView.RemoveChildView();
                    _mainWindowView.AddChildView(_loginViewController.View);
                }

                Window.Toolbar.ValidateVisibleItems();
                DecoratorManager.ToolbarControlDecorator.GroupedControlsEnabled = false;
                Window.StyleMask = Window.StyleMask;
            }
        }

        public void NotifyCurrentConnectionListChanged()
        {
        }

        /// <summary>
        /// Saves tree state and skips the online check.
        /// </summary>
        public void RefreshAllConnectionView()
        {
            RefreshAllConnectionView(true, false);
        }

        /// <summary>
        /// Loads the all-connections tree, doing a full reload only when the data changed. First,
        /// the first refresh for each data source ID opens that source's before-connect VPN
        /// connection if its file yields one. The VPN copy gets a new ID, check-out and offline
        /// access disabled, an empty status and, when the source asks for it, override credentials.
        /// It is then recorded against the data source ID.
        /// </summary>
        public void RefreshAllConnectionView(bool saveState, bool checkOnline, bool forced=true)
        {
            BaseConnectionDataSource currentDataSource;

            if (DisableRefresh)
            {
                return;
            }

            // If the VPN for data source was not opened, open it.
            currentDataSource = DataSourceManager.DataSource;
            // The ID is recorded before the attempt, so a VPN that fails to open is not retried
            // while the ID stays in the list.
            if (!VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Contains(currentDataSource.ID))
            {
                VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Add(currentDataSource.ID);

                var vpnConnection = ImportExportManager.GetVPNConnectionFromRDMFile(currentDataSource.BeforeConnectVPNFileName);
                if (vpnConnection != null)
                {
                    try
                    {
                        var openedConnectionParameter = new OpenConnectionParameter(OpenConnectionMode.New);
                        openedConnectionParameter.IsBeforeDataSourceLoad = true;
                        // Given a new GUID each time, so the opened connection never carries the
                        // ID read from the file.
                        vpnConnection.ID = Guid.NewGuid();
                        vpnConnection.Security.CheckOutMode = CheckOutMode.Disabled;
                        vpnConnection.Security.CheckOutCommentMode = CheckOutCommentMode.Disabled;
                        vpnConnection.Security.AllowOffline = AllowOffline.Disabled;
                        vpnConnection.Status = string.Empty;
                        if (currentDataSource.BeforeConnectVPNOverrideCredentials)
                        {
                            vpnConnection.HostUserName = currentDataSource.BeforeConnectVPNUsername;
                            vpnConnection.HostDomain = currentDataSource.BeforeConnectVPNDomain;
                            vpnConnection.HostPassword = currentDataSource.BeforeConnectVPNPassword;
                        }
                        var connectionResult = ConnectionManager.OpenConnection(vpnConnection, openedConnectionParameter, null);
                        VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Add(new KeyValuePair<Guid, Connection>(currentDataSource.ID, vpnConnection));
                    }
                    catch (Exception ex)
                    {
                        // A failure is logged silently and reported to the user, and the refresh
                        // goes on without the VPN.
                        LogManager.LogSilentError(ex);

                        UIManager.ShowErrorMessage(MsgResources.FailedToConnectToTheDataSourcesVPN);
                    }

                }
            }

            // Silent refreshes skip the progress indicator. The finally block hides it only if it
            // was shown, even when loading throws.
            var showWaitProgress = !UseSilentRefresh;
            if (showWaitProgress)
            {
                UIManager.ShowWaitProgress(MsgResources.LoadingConnections);
            }

            try
            {
                // Full reload when RefreshConnections reports a change or nothing has been loaded
                // yet; otherwise only the tree root is refreshed. Example: the first call after
                // startup always reloads, even if RefreshConnections returns false.
                if (ConnectionManager.RefreshConnections(null) || !_firstLoadedConnections)
                {
                    ConnectionStateManager.RefreshConnectionStates();
                    LogActions.DoFlagAsClosedAutoRefresh();
                    _firstLoadedConnections = true;

                    LoadAllConnectionView(saveState);
                }
                else
                {
                    _navigationViewController.NavigationTreeViewController.ConnectionTreeViewController.RefreshRoot();
                }
            }
            finally
            {
                if (showWaitProgress)
                {
                    UIManager.HideWaitProgress();
                }
            }
        }

        public void RefreshDashboard()
        {
            SetControlStates();
        }

        public void RefreshDataSources()
        {
            _navigationViewController.NavigationTreeViewController.DataSourceListViewController.RefreshDataSource();
            _navigationViewController.NavigationTreeViewController.RepositoryListViewController.RefreshRepositories(false);
        }

        public void RefreshFavoritesConnectionView()
        {
            _navigationViewController.NavigationFavoriteViewController.LoadFavoriteConnections();
        }

        /// <summary>
        /// The list model is replaced on reload, so it is observed here rather than in LoadWindow.
        /// </summary>
        public void RefreshSELROVIAConnectionView()
        {
            // The previous list model is unobserved before reloading, because LoadSELROVIAConnections
            // may replace it. The new model is observed afterwards, so at most one observer is
            // attached.
            if(_navigationViewController.NavigationSELROVIAViewController.ListModel != null)
            {
                ObservingHandler.StopObserving(_navigationViewController.NavigationSELROVIAViewController.ListModel, "SelectedIndex", SelectedConnectionChanged);
            }

            // Connections are refreshed before the list is rebuilt from them.
            ConnectionManager.RefreshConnections(null);

            _navigationViewController.NavigationSELROVIAViewController.LoadSELROVIAConnections();

            ObservingHandler.StartObserving(_navigationViewController.NavigationSELROVIAViewController.ListModel, "SelectedIndex", NSKeyValueObservingOptions.New, SelectedConnectionChanged);
        }

        /// <summary>
        /// With null, the opened-sessions list just reloads. Otherwise connections are refreshed,
        /// auto-refresh is off during the reload, and afterwards it is set to the given value.
        /// </summary>
        public void RefreshOpenedConnectionView(bool? autoRefresh)
        {
            if (autoRefresh == null)
            {
                _navigationViewController.NavigationOpenedSessionsViewController.LoadOpenedConnections();
            }
            else
            {
                ConnectionManager.RefreshConnections(null);
                _navigationViewController.NavigationOpenedSessionsViewController.AutoRefresh = false;
                _navigationViewController.NavigationOpenedSessionsViewController.LoadOpenedConnections();
                _navigationViewController.NavigationOpenedSessionsViewController.AutoRefresh = autoRefresh.Value;
            }
        }

        public void RefreshPersonalConnectionView()
        {
            _navigationViewController.NavigationPersonalConnectionTreeViewController.LoadPersonalConnections();
        }

        public void RefreshRepositories()
        {
            _navigationViewController.NavigationTreeViewController.RepositoryListViewController.RefreshRepositories(false);
        }

        public void RefreshSearchResultView()
        {
            LoadSearchResultView(true);
        }

        public void RefreshSelectedDataSource()
        {
            if (_navigationViewController == null || _navigationViewController.NavigationTreeViewController.DataSourceListViewController == null)
            {
                return;
            }

            _navigationViewController.NavigationTreeViewController.DataSourceListViewController.RefreshSelectedDataSource();
        }

        public virtual void RefreshToolTips()
        {

        }

        /// <summary>
        /// Saves tree state. RefreshViewChangeRepository does the same without saving it.
        /// </summary>
        public void RefreshView(bool checkOnline)
        {
            RefreshViewBase(true, checkOnline);
        }

        /// <summary>
        /// Central refresh. Control-state updates and the debounce timer are disabled for the whole
        /// run and re-enabled in finally. Selection changes raised while views reload therefore
        /// restart the debounce timer only once, when EnableRefreshTimer runs, and SetControlStates
        /// runs once at the end.
        /// </summary>
        public void RefreshViewBase(bool saveState, bool checkOnline)
        {
            DisableSetControlStates();
            DisableRefreshTimer();

            try
            {

                // Navigation part: reloads the navigation views, syncs the view mode and the
                // selected tab, and reloads search results when the pane is hidden.
                if (DecoratorManager.NavBarControlDecorator != null && DecoratorManager.NavBarControlDecorator.NavigationViewController != null)
                {
                    UIService.RefreshNavigationToolbar();

                    DecoratorManager.NavBarControlDecorator.NavigationViewController.ReloadViews();
                    DecoratorManager.NavBarControlDecorator.NavigationViewController.ViewMode = UIManager.ViewMode;

                    if (_navigationViewController != null && _navigationViewController.NavigationTabs != null)
                    {
                        _navigationViewController.NavigationTabs.SelectAt(DecoratorManager.NavBarControlDecorator.NavigationViewController.CurrentViewModeIndex);
                    }

                    if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
                    {

                        RefreshSearchResultView();
                    }
                }

                // Refresh Connection tree view content
                switch (UIManager.ViewMode)
                {
                    case ViewMode.AllConnections:
                        RefreshAllConnectionView(saveState, checkOnline);
                        break;
                    case ViewMode.PrivateVaults:
                        RefreshPersonalConnectionView();
                        break;
                    case ViewMode.Favorites:
                        RefreshFavoritesConnectionView();
                        break;
                    case ViewMode.MostRecentlyUsed:
                        RefreshSELROVIAConnectionView();
                        break;
                    case ViewMode.OpenedSessions:
                        RefreshOpenedConnectionView(true);
                        break;
                }

                UIService.RefreshNavigationToolbar();

                // Refresh other views
                if (UIManager.FrmAdvancedSearch != null)
                {
                    UIManager.FrmAdvancedSearch.RefreshData();
                }
                if (EmbeddedViewManager.FreEmbeddedDashboard != null)
                {
                    EmbeddedViewManager.FreEmbeddedDashboard.LoadSessionTools();
                }
            }
            finally
            {
                EnableRefreshTimer();
                EnableSetControlStates();
            }
        }

        public void RefreshViewChangeRepository(bool checkOnline)
        {
            RefreshViewBase(false, checkOnline);
        }

        /// <summary>
        /// Applies ribbon, footer and navigation options to the window; InitializeMainWindowView
        /// also calls it during setup. It rebuilds the style mask and picks the ribbon layout
        /// (_ribbonContentView with the ribbon toolbar) or the plain layout (_splitView with the
        /// navigation toolbar). It then moves the navigation pane between the main split view and
        /// the floating window. Last, the main window view's child is replaced with the chosen
        /// content.
        /// </summary>
        public void ReinitializeWindow()
        {
            // Full-screen state is read first. If the ribbon option changed while full screen, the
            // window leaves full screen and the new mask is built without the full-screen flag.
            var fullScreen = (Window.StyleMask & NSWindowStyle.FullScreenWindow) == NSWindowStyle.FullScreenWindow;

            if (_disableRibbonMac != OptionManager.Options.DisableRibbonMac && Window != null && fullScreen)
            {
                Window.ToggleFullScreen (this);
                fullScreen = false;
            }

            var newstyle = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable;
            if (fullScreen)
            {
                newstyle |= NSWindowStyle.FullScreenWindow;
            }

            if (SystemHelper.GetOSXVersion() < SystemHelper.MacOSSierra)
            {
                newstyle |= NSWindowStyle.TexturedBackground; //absence of this flag is causing a lot of problem, don't remove this or you suffer the consequences!
            }

            // The mask is assigned only when it differs from the current one.
            if (Window.StyleMask != newstyle)
            {
                Window.StyleMask = newstyle;
            }

            if (!OptionService.DisableRibbonMac)
            {
                _disableRibbonMac = false;

                if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
                {
                    Window.TitlebarAppearsTransparent = true;
                    Window.MovableByWindowBackground = true;
                }

                Window.BackgroundColor = ColorConstants.MainWindowBackground;

                // Ribbon layout: the main split view is emptied and refilled with the ribbon on
                // top and _splitView below, which MainSplitViewDelegate lays out.
                _mainSplitView.Subviews.ForEach(c => c.RemoveFromSuperview());
                _mainSplitView.AddSubview(_ribbonView);
                _mainSplitView.AddSubview(_splitView);

                InitializeFooter();

                _mainWindowToolbar = DecoratorManager.RibbonControlDecorator.InitializeToolbar(Window);
                Window.Toolbar.ValidateVisibleItems();

                _mainContentView = _ribbonContentView;
                _mainWindowView.BackgroundColour = NSColor.WindowBackground;
            }
            else
            {
                _disableRibbonMac = true;

                if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
                {
                    Window.TitlebarAppearsTransparent = false;
                    Window.MovableByWindowBackground = false;
                }

                Window.BackgroundColor = NSColor.WindowBackground;

                _navigationToolbar = DecoratorManager.ToolbarControlDecorator.Initialize(Window);
                Window.Toolbar.ValidateVisibleItems();

                _mainContentView = _splitView;
                _mainWindowView.BackgroundColour = NSColor.WindowBackground;
            }

            _navigationViewController.RefreshSearchFieldPosition();

            // With docked navigation, the toggles follow whether pane 0 is hidden.
            if (!OptionManager.Options.UseOverlappingNavigation)
            {
                SetNavigationsToggle(_splitView.Subviews[0].Hidden ? NSCellStateValue.Off : NSCellStateValue.On, true);
            }

            // The floating window is ordered out before it is set up again. HideNavigation or
            // ShowNavigation below then decides visibility.
            _floatingTreeWindow.OrderOut(this);

            // Overlapping navigation. Once setup is finished, the main split view's toolbar and
            // its Hidden observer are removed. If the pane still sits in _splitView, the floating
            // window takes its width, and the pane and then the placeholder move into the floating
            // split view, keeping the pane at index 0. The pane then starts hidden.
            if (OptionManager.Options.UseOverlappingNavigation)
            {
                if (_uiFinalized)
                {
                    var item = _splitView.DetachToolbar();
                    ObservingHandler.StopObserving(item, "Hidden", _splitViewToolbarToggled);
                }

                if (_splitView.Subviews.Contains(_navigationViewController.View))
                {
                    _floatingTreeWindow.SetFrame(new CGRect(_floatingTreeWindow.Frame.X, _floatingTreeWindow.Frame.Y, _navigationViewController.View.Frame.Width, _floatingTreeWindow.Frame.Height), false);
                    _navigationViewController.View.RemoveFromSuperview();
                    _navigationView.RemoveFromSuperview();

                    _navigationSplitView.AddSubview(_navigationViewController.View);
                    _navigationSplitView.AddSubview(_navigationView);
                }

                if (_uiFinalized)
                {
                    UpdateNavigationTabLocation();
                }

                HideNavigation();

                OptionManager.Options.ShowSessionSectionPane = false;
            }
            else if (_splitView.Subviews.Length < 2)
            {
                if (_uiFinalized)
                {
                    _navigationSplitView.DetachToolbar();
                }

                if (_navigationSplitView.Subviews.Contains(_navigationViewController.View))
                {
                    _navigationViewController.View.RemoveFromSuperview();
                    _tabContainerView.RemoveFromSuperview();

                    _splitView.AddSubview(_navigationViewController.View);
                    _splitView.AddSubview(_tabContainerView);
                }

                ShowNavigation();

                OptionManager.Options.ShowSessionSectionPane = true;
            }

            // The main window view is emptied and given the chosen content, resized to fill the
            // window.
            _mainWindowView.Subviews.ForEach(c => c.RemoveFromSuperview());
            _mainWindowView.AddChildView(_mainContentView);

            _mainContentView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

            _mainWindowView.Frame = Window.ContentView.Frame;
        }

        /// <summary>
        /// Needs the tab container to exist; batch is passed through unchanged.
        /// </summary>
        public void RemoveTab(BaseViewController view, bool batch = false)
        {
            SplitableTabContainerViewController.RemoveTab(view, batch);
        }

        public void ResetFirstLoadedConnections()
        {
            _firstLoadedConnections = false;
        }

        /// <summary>
        /// Persists pane frames. It returns early before setup, when _splitView has no panes, or
        /// when docked navigation does not have exactly two panes. The view saved is the navigation
        /// pane if it sits directly in the active split view, otherwise its superview.
        /// </summary>
        public void SaveLayout()
        {
            if (_splitView == null || _navigationViewController == null || _splitView.Subviews.Length == 0 || (!OptionManager.Options.UseOverlappingNavigation && _splitView.Subviews.Length != 2))
            {
                return;
            }

            var splitView = OptionManager.Options.UseOverlappingNavigation ? _navigationSplitView : _splitView;
            var view = _navigationViewController.View.Superview == splitView ? (NSView)_navigationViewController.View : _navigationViewController.View.Superview;
            if (view == null)
            {
                return;
            }

            // A collapsed docked pane is saved with width 0, which RestoreLayout applies again
            // later.
            var value = new SplitViewsSavePosition
            {
                ConnectionTreeWidth = !OptionManager.Options.UseOverlappingNavigation && _splitView.IsSubviewCollapsed(_splitView.Subviews[0]) ? 0 : (float)view.Frame.Width,
                ConnectionTreeHeight = (float)view.Frame.Height,
                ConnectionTreeX = (float)view.Frame.X,
                ConnectionTreeY = (float)view.Frame.Y,

            };

            // Tab container width and X come from the live view only when a saved layout already
            // exists, and height and Y are copied from that layout. Without one these fields keep
            // their defaults.
            var save = LayoutManager.LoadLayout<SplitViewsSavePosition>();
            if (save != null)
            {
                value.TabContainerWidth = (float)_tabContainerView.Frame.Width;
                value.TabContainerHeight = save.TabContainerHeight;

                value.TabContainerX = (float)_tabContainerView.Frame.X;
                value.TabContainerY = save.TabContainerY;
            }

            LayoutManager.SaveLayout(value);
        }

        public void SaveOptions()
        {
            MainFormManager.SaveOptions(this);
        }

        /// <summary>
        /// Saves only the all-connections tree state, and is null-safe along the whole chain.
        /// </summary>
        public void SaveTreeState()
        {
            if (_navigationViewController is null)
            {
                return;
            }

            _navigationViewController
                .NavigationTreeViewController
                ?.ConnectionTreeViewController
                ?.SaveTreeState();
        }

        public void SelectClickedRow()
        {
            _navigationViewController.CurrentConnectionSource.SelectClickedRow();
        }

        public void SelectConnection(Connection connection, bool extendSelection)
        {
            if (_navigationViewController == null || _navigationViewController.CurrentConnectionSource == null)
            {
                return;
            }

            _navigationViewController.CurrentConnectionSource.SelectConnection(connection, extendSelection);
        }

        public void SelectConnection(Connection connection)
        {
            SelectConnection(connection, false);
        }

        /// <summary>
        /// Selects the connection without focus side effects: the flag makes the next selection
        /// refresh skip NavigationRefreshSelection. An already selected connection is left alone
        /// and the flag is not set.
        /// </summary>
        public void SelectConnectionNodeOnly(Connection connection)
        {
            if (!Selected(connection))
            {
                _ignoreBindSelectConnection = true;
                SelectConnection(connection, false);
            }
        }

        /// <summary>
        /// The first connection replaces the selection and each later one extends it. Example: [A,
        /// B, C] selects A with extend false, then B and C with extend true. An empty array changes
        /// nothing.
        /// </summary>
        public void SelectConnections(Connection[] connections, bool includeGroups = false)
        {
            var extendSelection = false;
            foreach (var con in connections)
            {
                SelectConnection(con, extendSelection);
                extendSelection = true;
            }
        }

        /// <summary>
        /// Unknown IDs are ignored. Otherwise the data source becomes current and the data source
        /// list refreshes its selected entry.
        /// </summary>
        public void SelectDataSource(Guid dataSourceId)
        {
            var ds = DataSourceService.FindDataSource(dataSourceId);

            if (ds == null)
            {
                return;
            }

            ConnectionManager.DataSource = ds;
            RefreshSelectedDataSource();
        }

        /// <summary>
        /// Compares by ID against the current selection, so another instance of the same connection
        /// counts as selected. False when the navigation chain is missing.
        /// </summary>
        public bool Selected(Connection connection)
        {
            if (_navigationViewController == null || _navigationViewController.CurrentConnectionSource == null)
            {
                return false;
            }

            return _navigationViewController.CurrentConnectionSource.CurrentConnections.Any(x => x.ID == connection.ID);
        }

        public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
        {
            _navigationViewController.CurrentConnectionSource.SelectGroup(groupName, connectionRootType);
        }

        /// <summary>
        /// Updates the main and embedded menus and, with the ribbon enabled, the status bar and
        /// ribbon. It then repositions the data source and repository toolbars. While
        /// DisableSetControlStates calls are outstanding it returns at once, and
        /// EnableSetControlStates runs it when the last one is released.
        /// </summary>
        public void SetControlStates()
        {
            if (IsDisableSetControlStates)
            {
                return;
            }

            UIManager.MainMenuManager.SetControlStates();
            DecoratorManager.MainMenuControlDecorator.UpdateMainMenu();
            UIManager.EmbeddedMenuManager.SetControlStates();


            if (!OptionService.DisableRibbonMac)
            {
                DecoratorManager.StatusBarControlDecorator.SetControlStates();
                DecoratorManager.RibbonControlDecorator.UpdateRibbonViews();
            }

            UpdateDataSourceAndRepositoryLocation();
        }

        /// <summary>
        /// Sets the width of pane 0 in the active split view and leaves its height unchanged.
        /// </summary>
        public void SetNavigationWidth(nfloat width)
        {
            NSView navigationView = OptionManager.Options.UseOverlappingNavigation ? _navigationSplitView.Subviews[0] : _splitView.Subviews[0];
            navigationView.SetFrameSize(new CGSize(width, navigationView.Frame.Height));
        }

        public void SetToolbarItemsVisibility()
        {
            DecoratorManager.ToolbarControlDecorator.NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.Right;
            DecoratorManager.RibbonControlDecorator.NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.Right;
        }

        public void ShowSearch(bool forceShow)
        {
        }

        /// <summary>
        /// The notifications window is created on first use and reused afterwards.
        /// </summary>
        public void ShowNotificationsWindow()
        {
            if (_notificationsWindowController == null)
            {
                _notificationsWindowController = new NotificationsWindowController();
            }

            _notificationsWindowController.Window.OrderFront(this);
        }

        public void SplitTabView(EmbeddedContainerViewController embeddedView, bool vertically = true)
        {
            SplitableTabContainerViewController.Split(embeddedView, vertically);
        }

        public void SplitTabView(bool vertically = true)
        {
            SplitableTabContainerViewController.SplitActive(vertically);
        }

        /// <summary>
        /// Flips and saves the dashboard option, then opens or closes the dashboard to match.
        /// </summary>
        public void ToggleDashboard()
        {
            OptionManager.Options.ShowDashboardSectionPane = !OptionManager.Options.ShowDashboardSectionPane;
            OptionManager.SaveOptions(false);

            if (OptionManager.Options.ShowDashboardSectionPane)
            {
                ShowDashboard();
            }
            else
            {
                HideDashboard();
            }
        }

        /// <summary>
        /// Shows the pane when it is hidden: for overlapping navigation that means the floating
        /// window is not visible, otherwise that pane 0 is collapsed. The session pane option
        /// records the new state.
        /// </summary>
        public void ToggleNavigation()
        {
            if (OptionManager.Options.UseOverlappingNavigation ? !_floatingTreeWindow.IsVisible : _splitView.IsSubviewCollapsed(_splitView.Subviews[0]))
            {
                ShowNavigation();
                OptionManager.Options.ShowSessionSectionPane = true;
            }
            else
            {
                HideNavigation();
                OptionManager.Options.ShowSessionSectionPane = false;
            }
        }

        /// <summary>
        /// Always returns true after starting an animated unlock.
        /// </summary>
        public bool Unlock()
        {
            Unlock(true);
            return true;
        }

        /// <summary>
        /// Mirror of Lock. It acts only while the login view is shown. It restores the hidden
        /// windows and brings the main window forward. The content is swapped back, sliding from
        /// the bottom when animated, and the grouped toolbar controls are enabled again.
        /// </summary>
        public void Unlock(bool animate)
        {
            if (_mainWindowView.ChildView == _loginViewController.View)
            {
                UnlockOtherWindows();

                Window.OrderFront(this);
                if (animate)
                {
                    _mainWindowView.ReplaceChildView(_mainContentView, RDMChildViewAnimationEffect.SlideBottom);
                }
                else
                {
                    _mainWindowView.RemoveChildView();
                    _mainWindowView.AddChildView(_mainContentView);
                }

                Window.Toolbar.ValidateVisibleItems();
                DecoratorManager.ToolbarControlDecorator.GroupedControlsEnabled = true;
                Window.StyleMask = Window.StyleMask;

            }
        }

        /// <summary>
        /// Updates the all-connections tree, then the other active list. Does nothing when that
        /// tree is not available.
        /// </summary>
        public void UpdateConnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            if (CurrentAllConnectionTree == null)
            {
                return;
            }

            CurrentAllConnectionTree.UpdateConnectedConnection(id, groupName, remoteAppName);
            RefreshOtherViews();
        }

        public void UpdateDataSourceAndRepositoryLocation()
        {
            _navigationViewController.NavigationTreeViewController.RepositionToolbars();
        }

        /// <summary>
        /// Same as UpdateConnectedConnection, and also refreshes the dashboard's connection
        /// controls.
        /// </summary>
        public virtual void UpdateDisconnectedConnection(Guid id, string groupName, string remoteAppName)
        {
            if (CurrentAllConnectionTree == null)
            {
                return;
            }

            CurrentAllConnectionTree.UpdateDisconnectedConnection(id, groupName, remoteAppName);
            RefreshOtherViews();

            if (EmbeddedViewManager.FreEmbeddedDashboard != null)
            {
                EmbeddedViewManager.FreEmbeddedDashboard.RefreshConnectionInControls();
            }
        }

        private void _splitView_DidResize(object sender, EventArgs e)
        {
            SaveLayout();
        }

        private void _navigationSplitView_DidResize(object sender, EventArgs e)
        {
            SaveLayout();
        }

        /// <summary>
        /// Moves the navigation tabs only while the pane is visible. Otherwise the move is deferred
        /// through _postNavigationLayoutToolBar, which ShowNavigation acts on.
        /// </summary>
        public void UpdateNavigationTabLocation()
        {
            if (OptionManager.Options.UseOverlappingNavigation ? _floatingTreeWindow.IsVisible : !_splitView.Subviews[0].Hidden)
            {
                UpdateTabPosition();
            }
            else
            {
                _postNavigationLayoutToolBar = true;
            }
        }

        protected void ApplicationIdleTimer_ApplicationIdle(ApplicationIdleTimer.ApplicationIdleEventArgs e)
        {
            MainFormManager.DoApplicationIdle(e);
        }

        /// <summary>
        /// Refreshes the active list other than the all-connections tree. When the pane is hidden
        /// and navigation is docked, it also refreshes the search results.
        /// </summary>
        protected void RefreshOtherViews()
        {
            switch (UIManager.ViewMode)
            {
                case ViewMode.Favorites:
                    RefreshFavoritesConnectionView();
                    break;
                case ViewMode.PrivateVaults:
                    RefreshPersonalConnectionView();
                    break;
                case ViewMode.MostRecentlyUsed:
                    RefreshSELROVIAConnectionView();
                    break;
                case ViewMode.OpenedSessions:
                    RefreshOpenedConnectionView(true);
                    break;
            }

            if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
            {
                if (!OptionManager.Options.UseOverlappingNavigation)
                {
                    RefreshSearchResultView();
                }
            }

        }

        /// <summary>
        /// Runs on each tick of the 500 ms timer through ThreadManager.Invoke.
        /// </summary>
        protected virtual void Tick()
        {
            TickManager.Tick();
            RefreshToolTips();
        }

        /// <summary>
        /// After the floating window moves, its placeholder pane is set to zero width and the split
        /// view re-laid out, so the navigation pane fills the window.
        /// </summary>
        private void _floatingTreeWindow_DidAdjustPosition(object sender, EventArgs e)
        {
            if (OptionManager.Options.UseOverlappingNavigation)
            {
                if (_navigationSplitView.Subviews.Length >= 2)
                {
                    _navigationSplitView.Subviews[1].Frame = new CGRect(_navigationSplitView.Subviews[1].Frame.X, _navigationSplitView.Subviews[1].Frame.Y, 0, _navigationSplitView.Subviews[1].Frame.Height);
                    _navigationSplitView.AdjustSubviews();
                }
            }
        }

        /// <summary>
        /// With overlapping navigation, focus leaving the floating window hides it, which also
        /// starts the recently-hidden period.
        /// </summary>
        private void _floatingTreeWindow_DidLoseFocus(object sender, EventArgs e)
        {
            if (OptionManager.Options.UseOverlappingNavigation)
            {
                HideNavigation();
                OptionManager.Options.ShowSessionSectionPane = false;
            }
        }

        /// <summary>
        /// Removes the ViewMode observer and both toolbars before SetupToolbar attaches new ones.
        /// This keeps at most one ViewMode observer and one Hidden observer attached.
        /// </summary>
        private void UpdateTabPosition()
        {
            ObservingHandler.StopObserving(_navigationViewController, "ViewMode", SelectedConnectionChanged);

            var item = _splitView.DetachToolbar();
            ObservingHandler.StopObserving(item, "Hidden", _splitViewToolbarToggled);

            _navigationSplitView.DetachToolbar();

            SetupToolbar();
        }

        /// <summary>
        /// The delegate rebuilds the menu's items each time the menu is about to show.
        /// </summary>
        private void InitializeConnectionContextMenu(NavigationViewController navigationViewController)
        {
            ConnectionContextMenu = new NSMenu();
            ConnectionContextMenu.Delegate = new ConnectionContextMenuDelegate(navigationViewController);
        }

        /// <summary>
        /// Replaces the window content view and builds the ribbon layout inside _ribbonContentView:
        /// the ribbon, a 24-point footer and the horizontal main split view. ReinitializeWindow
        /// then chooses and installs the layout. The selected ribbon page title is read first and
        /// selected again at the end, so calling this again keeps the same page.
        /// </summary>
        private void InitializeMainWindowView()
        {
            var selectedPage = _ribbonView?.SelectedPage?.Title;

            Window.ContentView = new BaseColoredView(Window.ContentView.Frame) { BackgroundColor = NSColor.WindowBackground };
            Window.ContentView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;

            Window.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable;
            Window.BackgroundColor = NSColor.WindowBackground;

            _ribbonView = new RibbonView();
            _ribbonView.Frame = new CGRect(0,
                                             Window.ContentView.Frame.Height - 24,
                                             Window.ContentView.Frame.Width,
                                             94);
            _ribbonView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin;
            _ribbonView.Initialize();

            _ribbonContentView = new BaseView(new CGRect(new CGPoint(0, 0), Window.ContentView.Frame.Size));
            _ribbonContentView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;

            _footerView = new WindowFooter();
            _footerView.Frame = new CGRect(0, 0, _ribbonContentView.Frame.Width, 24);
            _footerView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin;
            _footerView.Initialize();

            // The main split starts 24 points up, above the footer, and fills the rest.
            // InitializeFooter moves it down to 0 when the footer is disabled.
            _mainSplitView = new BaseSplitView()
            {
                Frame = new CGRect(0, 24, _ribbonContentView.Frame.Width, _ribbonContentView.Frame.Height - 24),
                AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin,
                IsVertical = false,
                DividerStyle = NSSplitViewDividerStyle.Thin,
                Delegate = new MainSplitViewDelegate(),
            };

            _mainSplitView.AddSubview(_ribbonView);
            _mainSplitView.AddSubview(_splitView);
            _ribbonContentView.AddSubview(_mainSplitView);

            _ribbonContentView.AddSubview(_footerView);

            DecoratorManager.FilterControlDecorator.Initialize();

            Window.ContentView.AddSubview(_mainWindowView);

            ReinitializeWindow();
            DecoratorManager.RibbonControlDecorator.Initialize(_ribbonView);

            DecoratorManager.StatusBarControlDecorator.Initialize(Window, _footerView);

            if (!OptionService.DisableRibbonMac && _ribbonView != null)
            {
                _ribbonView.SelectPage(selectedPage);
            }
        }

        /// <summary>
        /// Applies the saved pane and tab frames again; nothing happens when no layout was saved.
        /// The floating window gets the pane's width, so both modes open at the same width. The tab
        /// container's Y is forced to 0 and its height kept.
        /// </summary>
        private void RestoreLayout()
        {
            var save = LayoutManager.LoadLayout<SplitViewsSavePosition>();
            if (save == null)
            {
                return;
            }

            NSView navigationView = OptionManager.Options.UseOverlappingNavigation ? _navigationSplitView.Subviews[0] : _splitView.Subviews[0];
            var frame = navigationView.Frame;
            frame.Width = save.ConnectionTreeWidth;
            frame.X = save.ConnectionTreeX;
            frame.Y = save.ConnectionTreeY;
            navigationView.Frame = frame;

            _floatingTreeWindow.SetFrame(new CGRect(_floatingTreeWindow.Frame.X, _floatingTreeWindow.Frame.Y, frame.Width, frame.Height), false);

            frame = _tabContainerView.Frame;
            frame.Width = save.TabContainerWidth;
            frame.Height = _tabContainerView.Frame.Height;
            frame.X = save.TabContainerX;
            frame.Y = 0;
            _tabContainerView.Frame = frame;
        }

        /// <summary>
        /// Shows or hides the 24-point footer to match DisableFooterMac and shifts the main split
        /// view. Example: with a 600-point content view and the footer enabled, the footer spans 0
        /// to 24 and the split starts at 24 with height 576. Disabling gives the footer height 0
        /// and the split the full 600. Nothing changes when the footer already matches the option.
        /// </summary>
        private void InitializeFooter()
        {
            if (_footerView.Frame.Height <= 0)
            {
                if (!OptionService.DisableFooterMac)
                {
                    _footerView.Frame = new CGRect(0, 0, _ribbonContentView.Frame.Width, 24);
                    _mainSplitView.Frame = new CGRect(0, 24, _ribbonContentView.Frame.Width, _ribbonContentView.Frame.Height - 24);
                    return;
                }
            }

            if (_footerView.Frame.Height > 0)
            {
                if (OptionService.DisableFooterMac)
                {
                    _footerView.Frame = new CGRect(0, 0, _ribbonContentView.Frame.Width, 0);
                    _mainSplitView.Frame = new CGRect(0, 0, _ribbonContentView.Frame.Width, _ribbonContentView.Frame.Height);
                }
            }
        }

        /// <summary>
        /// Pushes the navigation state to every place that shows it: the navigation controller's
        /// hidden flag, the ribbon, the menu text, and the toggle items of whichever toolbars
        /// exist, matched by identifier prefix.
        /// </summary>
        private void SetNavigationsToggle(NSCellStateValue state, bool button_enable = true)
        {
            DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden = state == NSCellStateValue.Off;

            DecoratorManager.RibbonControlDecorator.NavigationState = state;

            UIManager.MainMenuManager.MnuToggleNavigation.Text = state != NSCellStateValue.Off ? UIResources.mnuHideNavigation : UIResources.mnuShowNavigation;

            if (_navigationToolbar != null)
            {
                foreach (var r in _navigationToolbar.Items.Where(x => x.Identifier.StartsWith("NavigationToggle")).ToArray())
                {
                    var toolbarItem = r.View as NSSegmentedControl;
                    if(toolbarItem != null)
                    {
                        toolbarItem.SetSelected(state == NSCellStateValue.On, 0);
                        toolbarItem.SetEnabled(button_enable, 0);
                    }
                }
            }

            if (_mainWindowToolbar != null)
            {
                foreach (var r in _mainWindowToolbar.Items.Where(x => x.Identifier.StartsWith("btn_toggle_nav_")).ToArray())
                {
                    var toolbarItem = r.View as NSButton;
                    if (toolbarItem != null)
                    {
                        toolbarItem.State = state;
                        toolbarItem.Enabled = button_enable;
                    }
                }
            }
        }

        private void SetDashboardToggle(NSCellStateValue state)
        {
            DecoratorManager.RibbonControlDecorator.DashboardState = state;
            UIManager.MainMenuManager.MnuToggleDashboard.Text = state == NSCellStateValue.Off ? UIResources.mnuShowDashboard : UIResources.mnuHideDashboard;
        }

        private void ShowDashboard()
        {
            SetDashboardToggle(NSCellStateValue.On);
            EmbeddedViewManager.OpenDashboard(this);
        }

        /// <summary>
        /// Overlapping mode orders the floating window out and starts the recently-hidden period.
        /// Docked mode hides pane 0 and widens pane 1 to the split view's full width. Either way
        /// the toggles switch off.
        /// </summary>
        private void HideNavigation()
        {
            if (OptionManager.Options.UseOverlappingNavigation)
            {
                _floatingTreeWindow.OrderWindow(NSWindowOrderingMode.Out, Window.WindowNumber);
                NavigationRecentlyHidden = true;
            }
            else
            {
                var part1View = _splitView.Subviews[0];
                var part2View = _splitView.Subviews[1];
                var splitFrame = _splitView.Frame;

                part1View.Hidden = true;

                part2View.SetFrameSize(new CGSize(splitFrame.Width, part2View.Frame.Height));

                _splitView.Display();
            }

            SetNavigationsToggle(NSCellStateValue.Off);
        }

        /// <summary>
        /// Overlapping mode adds the floating window as a child above the main window and makes it
        /// key. If it was hidden less than 500 ms ago or the main window is miniaturized, only the
        /// toggles are set off. Docked mode gives a zero-width pane 0 a width of 60, shows it, and
        /// shrinks pane 1 by the pane width plus the divider. Example: pane 1 is 1000 wide, pane 0
        /// is 250 and the divider is 1, so pane 1 becomes 749 wide starting at x 251.
        /// </summary>
        private void ShowNavigation()
        {
            if (OptionManager.Options.UseOverlappingNavigation)
            {
                if (!NavigationRecentlyHidden && !Window.IsMiniaturized)
                {
                    Window.AddChildWindow(_floatingTreeWindow, NSWindowOrderingMode.Above);
                    _floatingTreeWindow.AdjustPosition();
                    _floatingTreeWindow.OrderWindow(NSWindowOrderingMode.Above, Window.WindowNumber);
                    _floatingTreeWindow.MakeKeyWindow();
                    SetNavigationsToggle(NSCellStateValue.On);
                }
                else
                {
                    SetNavigationsToggle(NSCellStateValue.Off);
                }
            }
            else
            {
                var part1View = _splitView.Subviews[0];
                var part2View = _splitView.Subviews[1];

                var divider = _splitView.DividerThickness;

                if (part1View.Frame.Width == 0)
                {
                    part1View.SetFrameSize(new CGSize(60, part1View.Frame.Height));
                }

                part1View.Hidden = false;

                part2View.SetFrameSize(new CGSize(part2View.Frame.Width - divider - part1View.Frame.Width, part2View.Frame.Height));
                part2View.SetFrameOrigin(new CGPoint(part1View.Frame.Width + divider, part2View.Frame.Y));

                _splitView.Display();

                SetNavigationsToggle(NSCellStateValue.On);
            }

            // A tab-toolbar move deferred while the pane was hidden runs now, and the flag is
            // cleared either way.
            if (_postNavigationLayoutToolBar)
                UpdateNavigationTabLocation();
            _postNavigationLayoutToolBar = false;
        }

        /// <summary>
        /// Closes every visible or miniaturized top-level window except sheets and the main window.
        /// It records whether each was miniaturized and marks BaseWindow instances as locked.
        /// Windows with a parent are skipped.
        /// </summary>
        private void LockOtherWindows()
        {
            var windows = NSApplication.SharedApplication.GetOrderedWindows();

            foreach (NSWindow window in windows)
            {
                if (window.ParentWindow == null)
                {
                    if (!window.IsSheet && !(window is MainWindow))
                    {
                        if (window.IsVisible || window.IsMiniaturized)
                        {
                            _hiddenWindows.Add((window, window.IsMiniaturized));

                            if (window is BaseWindow baseWindow)
                            {
                                baseWindow.Locked = true;
                            }

                            window.Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Marks the form as shown. If the app is locked, the rest of the setup waits for the login
        /// view's unlock event.
        /// </summary>
        private void MainWindowController_OnWindowShown(object sender, EventArgs e)
        {
            UIManager.MainFormShown = true;
            LogManager.LogDebug("Form Loaded", DebugLevel.Info, false);

            if (!LockService.IsLocked)
            {
                ShowMainFormWindowElements(sender, e);
            }
            else
            {
                _loginViewController.OnApplicationDidUnlock += ShowMainFormWindowElements;
            }
        }

        /// <summary>
        /// Unsubscribes itself first, so a later unlock event does not run it again. It starts the
        /// idle timer, checks registration, and runs a background update check when startup checks
        /// are on and auto update is not disabled. It then schedules FirstLoadTick once after 0.05
        /// seconds on the run loop.
        /// </summary>
        private void ShowMainFormWindowElements(object sender, EventArgs e)
        {
            _loginViewController.OnApplicationDidUnlock -= ShowMainFormWindowElements;

            ApplicationIdleTimer.ApplicationIdle += ApplicationIdleTimer_ApplicationIdle;
            ApplicationIdleTimer.Start();

            var focusListByDefault = OptionManager.Options.FocusListByDefault;

            MainFormManager.CheckRegistration();

            //Updater
            if (OptionManager.Options.CheckForUpdateAtStartup)
            {
                if (!OptionManager.Options.DisableAutoUpdate)
                {
                    UpdateService.CheckForUpdateInBackground();
                }
            }

            _fistLoadTimer = NSTimer.CreateScheduledTimer(0.05, this, new ObjCRuntime.Selector("tmFirstLoad_Tick"), null, false);
        }

        private void HideDashboard()
        {
            SetDashboardToggle(NSCellStateValue.Off);
            EmbeddedViewManager.CloseDashboard();
        }

        /// <summary>
        /// Runs after a selection change. If the selected connection has an embedded open session
        /// and no group is selected, its tab is focused when AutoFocusTabOnItemSelect is on, and
        /// nothing else happens. Otherwise the dashboard is focused when auto-focus and the
        /// dashboard pane are both on.
        /// </summary>
        private void NavigationRefreshSelection()
        {
            if (CurrentConnectionModel != null)
            {
                if (OpenedConnectionManager.IsOpenedEmbedded(CurrentConnectionModel.Connection))
                {
                    if (!IsGroupSelected)
                    {
                        if (OptionManager.Options.AutoFocusTabOnItemSelect)
                        {
                            OpenedConnectionManager.Focus(CurrentConnectionModel.Connection.ID, CurrentConnectionModel.Connection.ConnectionType, CurrentConnectionModel.Connection.GroupMain);
                        }

                        return;
                    }
                }
            }


            if (OptionManager.Options.AutoFocusDashboard)
            {
                if (OptionManager.Options.ShowDashboardSectionPane)
                {
                    EmbeddedViewManager.FocusDashboard();
                }
            }
        }

        /// <summary>
        /// Reopens the windows in the order they were closed, miniaturizing those that were
        /// miniaturized. It then empties the list so a later lock starts fresh.
        /// </summary>
        private void UnlockOtherWindows()
        {
            foreach (var tuple in _hiddenWindows)
            {
                NSWindow window = tuple.Item1;
                bool wasMiniaturized = tuple.Item2;

                if (window is BaseWindow baseWindow)
                {
                    baseWindow.Locked = false;
                }

                if (wasMiniaturized)
                {
                    window.OrderBack(this);
                    window.Miniaturize(this);
                }
                else
                {
                    window.OrderFront(this);
                }
            }

            _hiddenWindows.Clear();
        }

        /// <summary>
        /// Handler for the docked toolbar's Hidden observer: a new value of true sets the toggles
        /// off, and false sets them on. It also schedules a selection refresh.
        /// </summary>
        private void _splitViewToolbarToggled(string keyPath, NSObject ofObject, NSDictionary change)
        {
            SetNavigationsToggle(((NSNumber)change[AppkitConstants.NSKeyValueChangeNewKey]).BoolValue ? NSCellStateValue.Off : NSCellStateValue.On);
            NormalRefreshViewTimer();
        }

        /// <summary>
        /// Restarts the 100 ms debounce unless refreshing is disabled; stopping first resets the
        /// interval. Whether control-state updates are enabled right now is captured for the later
        /// refresh.
        /// </summary>
        private void NormalRefreshViewTimer()
        {
            if (IsDisableRefreshTimer)
            {
                return;
            }

            navigationTextViewList.Stop();
            _refreshSetControlStates = !IsDisableSetControlStates;
            navigationTextViewList.Start();
        }

        /// <summary>
        /// Selector target of the one-shot first-load NSTimer. Any exception is logged, and the
        /// timer is invalidated and cleared in every case.
        /// </summary>
        [Export("tmFirstLoad_Tick")]
        private void FirstLoadTick()
        {
            try
            {
                BeforeFirstLoad();
                DoFirstLoad();
                AfterFirstLoad();
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }
            finally
            {
                _fistLoadTimer.Invalidate();
                _fistLoadTimer = null;
            }
        }

        private void BeforeFirstLoad()
        {
            MainFormManager.BeforeFirstLoad(this);
        }

        private void DoFirstLoad()
        {
            MainFormManager.DoFirstLoad(this);
        }

        /// <summary>
        /// Refreshes views and data sources, then runs the app-level first-load work with
        /// control-state updates held back and released once in finally. A playlist failure is
        /// handled on its own, so it does not stop the dashboard setup. Last, the tick timer
        /// starts, auto-open runs, the form is marked ready and the activation policy follows the
        /// taskbar option: Regular keeps a Dock icon, Accessory has none.
        /// </summary>
        private void AfterFirstLoad()
        {
            RefreshView(false);
            RefreshDataSources();

            if (PrivateConnectionService.IsSupported())
            {
                // Called through UIManager.FrmMain rather than on this instance directly.
                UIManager.FrmMain.UpdateNavigationTabLocation();
            }

            DisableSetControlStates();
            try
            {
                MainFormManager.AfterFirstLoad();

                if (OptionManager.Options.ShowDashboardSectionPane)
                {
                    MainFormManager.InitializeDashboard(this);
                }
                else
                {
                    DecoratorManager.RibbonControlDecorator.DashboardState = NSCellStateValue.Off;
                }

                try
                {
                    PlayListManager.OpenPlayListOnStartup();
                }
                catch (Exception exception)
                {
                    LogManager.HandleException(exception);
                }
            }
            finally
            {
                EnableSetControlStates();
            }

            navigationWaitTimer.Enabled = true;
            AutoOpenManager.Process();
            UIManager.MainFormReady = true;
            NSApplication.SharedApplication.ActivationPolicy = OptionManager.Options.TaskbarVisibility == UIElementVisibility.Visible ? NSApplicationActivationPolicy.Regular : NSApplicationActivationPolicy.Accessory;
        }

        private void SetupUI()
        {
            SetupToolbar();
            InitializeMenuToolbar();
        }

        /// <summary>
        /// Applies the initial pane state, with the toggles following whether docked pane 0 is
        /// hidden. A navigation view of width 0 is hidden and given the 50-point minimum width,
        /// which the floating window also takes. The tab toolbar move is then deferred until the
        /// pane is shown.
        /// </summary>
        private void InitializeMenuToolbar()
        {
            NSView navigationView = OptionManager.Options.UseOverlappingNavigation ? _navigationSplitView.Subviews[0] : _splitView.Subviews[0];

            if (!OptionManager.Options.UseOverlappingNavigation)
            {
                SetNavigationsToggle(_splitView.Subviews[0].Hidden ? NSCellStateValue.Off : NSCellStateValue.On, true);
            }

            if (_navigationViewController.View.Frame.Width == 0)
            {
                _splitView.Subviews[0].Hidden = true;

                var frame = navigationView.Frame;
                frame.Width = _navigationWidthMin;
                navigationView.Frame = frame;

                _floatingTreeWindow.SetFrame(new CGRect(_floatingTreeWindow.Frame.X, _floatingTreeWindow.Frame.Y, frame.Width, frame.Height), false);
                _postNavigationLayoutToolBar = true;
            }

            if (!OptionManager.Options.UseOverlappingNavigation)
            {
                OptionManager.Options.ShowSessionSectionPane = !_splitView.Subviews[0].Hidden;
            }
        }

        /// <summary>
        /// Builds the navigation tab bar, with the private-vault tab only when private connections
        /// are supported, and ties it both ways. The tab bar's selectedTabItemIndex is bound to
        /// NavigationTabs and to the navigation controller's ViewMode. The toolbar goes on the
        /// active split view at the top or bottom. In docked mode its Hidden state is observed to
        /// keep the toggles in sync.
        /// </summary>
        private void SetupToolbar()
        {
            RDMSplitViewToolbar navigationSplitViewToolbar = new RDMSplitViewToolbar();
            navigationSplitViewToolbar.ContentAlign = RDMToolbarContentAlign.Centered;
            navigationSplitViewToolbar.ItemDelimiterEnabled = false;
            navigationSplitViewToolbar.AutoresizingMask = NSViewResizingMask.WidthSizable;

            RDMTabBarView tabBarToolbarItem = new RDMTabBarView();
            RDMTabBarItem rdmTabBarItem1 = new RDMTabBarItem(Resources.AllTemplate) { ToolTip = UIResources.mnuAllConnection };
            RDMTabBarItem rdmTabBarItem2 = new RDMTabBarItem(Resources.PersonalConnectionTemplate) { ToolTip = UIResources.mnuPrivateVault };
            RDMTabBarItem rdmTabBarItem3 = new RDMTabBarItem(Resources.OpenedOutlineTemplate) { ToolTip = UIResources.mnuOpenedConnection };
            RDMTabBarItem rdmTabBarItem4 = new RDMTabBarItem(Resources.FavoriteTemplate) { ToolTip = UIResources.mnuFavorites };
            RDMTabBarItem rdmTabBarItem5 = new RDMTabBarItem(Resources.SELROVIATemplate) { ToolTip = UIResources.butSELROVIAConnections };

            if (PrivateConnectionService.IsSupported())
            {
                tabBarToolbarItem.Items = new List<RDMTabBarItem> { rdmTabBarItem1, rdmTabBarItem2, rdmTabBarItem3, rdmTabBarItem4, rdmTabBarItem5 };
            }
            else
            {
                tabBarToolbarItem.Items = new List<RDMTabBarItem> {rdmTabBarItem1, rdmTabBarItem3, rdmTabBarItem4, rdmTabBarItem5};
            }


            // Width is item count times item width, so the four-item bar is one item width
            // narrower than the five-item bar.
            tabBarToolbarItem.SetToolbarItemWidth(tabBarToolbarItem.Items.Count * tabBarToolbarItem.TabBarItemWidth);

            tabBarToolbarItem.DrawBackground = false;
            _navigationViewController.NavigationTabs.Bind(new NSString("selectedTabItemIndex"), tabBarToolbarItem,
                                                          "selectedTabItemIndex",
                                                          ObjectHelper.NSDictionaryEmpty);

            var viewMode = _navigationViewController.ViewMode;
            // Without private vault support, the PrivateVaults mode falls back to AllConnections,
            // since that tab is absent.
            if (!PrivateConnectionService.IsSupported() && viewMode == ViewMode.PrivateVaults)
            {
                viewMode = ViewMode.AllConnections;
            }
            _navigationViewController.Bind(new NSString("ViewMode"), tabBarToolbarItem, "selectedTabItemIndex", ObjectHelper.NSDictionaryEmpty);
            // Through this observer, a tab switch reaches SelectedConnectionChanged with
            // _refreshSelection false.
            ObservingHandler.StartObserving(_navigationViewController, "ViewMode", NSKeyValueObservingOptions.New, SelectedConnectionChanged);

            // Assigned after the observer is attached, so the change is observed.
            _navigationViewController.ViewMode = viewMode;

            navigationSplitViewToolbar.AddItem(tabBarToolbarItem, RDMToolbarItemAlign.Left);

            var tabPosition = RDMSplitViewToolbarEdge.Top;
            if (OptionManager.Options.NavigationTabLocation == DataSourceLocation.Bottom)
            {
                tabPosition = RDMSplitViewToolbarEdge.Bottom;
            }

            RDMSplitView splitView;

            if (OptionManager.Options.UseOverlappingNavigation)
            {
                splitView = _navigationSplitView;
            }
            else
            {
                splitView = _splitView;
            }

            NSView view = splitView.AttachToolbar(navigationSplitViewToolbar, 0, tabPosition);

            if (!OptionManager.Options.UseOverlappingNavigation)
            {
                ObservingHandler.StartObserving(view, "Hidden", NSKeyValueObservingOptions.New, _splitViewToolbarToggled);
            }

            splitView.IsDraggingHandleEnabled = true;
            splitView.ShowToolbar();
        }

        /// <summary>
        /// Every observed selection or mode change lands here. _refreshSelection is true unless the
        /// change is the navigation controller's ViewMode, so switching tabs updates the current
        /// model without focusing tabs or the dashboard.
        /// </summary>
        private void SelectedConnectionChanged(string keyPath, NSObject ofObject, NSDictionary change)
        {
            _refreshSelection = ofObject != _navigationViewController || keyPath != "ViewMode";

            NormalRefreshViewTimer();
        }

        private void NavigationHiddenTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _navigationHiddenTimer.Stop();
            _navigationRecentlyHidden = false;
        }

        /// <summary>
        /// Runs on a timer thread. It stops itself, skips the refresh when the data source is
        /// neither logged in nor offline, and marshals RefreshConnectionState to the UI thread.
        /// </summary>
        private void NavigationTextViewList_Elapsed(object sender, ElapsedEventArgs e)
        {
            navigationTextViewList.Stop();

            if (!ConnectionManager.DataSource.IsLogged && !OfflineManager.IsOffline)
            {
                return;
            }

            UIService.Invoke(() =>
            {
                RefreshConnectionState();
            });
        }

        /// <summary>
        /// Disabling the timer during Tick prevents overlapping ticks; the finally block turns it
        /// back on even if Invoke throws.
        /// </summary>
        private void NavigationWaitTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            navigationWaitTimer.Enabled = false;
            try
            {
                ThreadManager.Invoke(() => Tick(), false, false);
            }
            finally
            {
                navigationWaitTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Publishes the navigation source's current model as CurrentConnectionModel, which fires
        /// the change notifications, and raises the connection-changed event. When there was no
        /// model before and the source has none either, the dashboard updates its control states
        /// first. Selection focus runs only for changes flagged by SelectedConnectionChanged and
        /// not suppressed by SelectConnectionNodeOnly. Both flags reset in finally, so one refresh
        /// uses them up.
        /// </summary>
        private void RefreshConnectionState()
        {
            using (new SetControlStatesDisabler(_refreshSetControlStates))
            {
                try
                {
                    if (CurrentConnectionModel == null)
                    {
                        if (_navigationViewController.CurrentConnectionSource.CurrentConnectionModel == null)
                        {
                            if (EmbeddedViewManager.FreEmbeddedDashboard != null)
                                EmbeddedViewManager.FreEmbeddedDashboard.SetControlStates();
                        }
                    }

                    CurrentConnectionModel = _navigationViewController.CurrentConnectionSource.CurrentConnectionModel;

                    ConnectionManager.InvokeConnectionChanged();

                    if (!_ignoreBindSelectConnection && _refreshSelection)
                    {
                        NavigationRefreshSelection();
                    }
                }
                finally
                {
                    _ignoreBindSelectConnection = false;
                    _refreshSelection = false;
                }
            }
        }

        /// <summary>
        /// Main window subclass. It sends change notifications for its toolbar, and can refuse
        /// focus to the filter's search popover. Close requests go to the tab container, and any
        /// mouse-down focuses the tab container under the click.
        /// </summary>
        public class MainWindow : TabWindow
        {
            public MainWindow()
            {
            }

            public MainWindow(NSCoder coder) : base(coder)
            {
            }

            public MainWindow(NSObjectFlag t) : base(t)
            {
            }

            public MainWindow(IntPtr handle) : base(handle)
            {
            }

            public MainWindow(CGRect contentRect, NSWindowStyle style, NSBackingStore bufferingType,
                bool deferCreation) : base(contentRect, style, bufferingType, deferCreation)
            {
            }

            /// <summary>
            /// The setter is overridden to send toolbar change notifications, so key-value
            /// observers of toolbar see each new toolbar.
            /// </summary>
            [Export("toolbar")]
            public override NSToolbar Toolbar
            {
                get { return base.Toolbar; }
                set
                {
                    WillChangeValue("toolbar");
                    base.Toolbar = value;
                    DidChangeValue("toolbar");
                }
            }

            /// <summary>
            /// Refuses the change only when all of these hold: the responder is a view in a window
            /// other than this one and the current first responder's window, and the current event
            /// did not come from that window. That window's content must also be the search result
            /// view, and the filter must report that its popover cannot become first responder.
            /// Every other request goes to the base class.
            /// </summary>
            public override bool MakeFirstResponder(NSResponder responder)
            {
                if (responder != FirstResponder)
                {
                    if (responder is NSView)
                    {
                        NSWindow responderWindow = (responder as NSView).Window;

                        NSWindow currentWindow = null;

                        var firstResponder = FirstResponder;

                        if (firstResponder is NSWindow)
                        {
                            currentWindow = firstResponder as NSWindow;
                        }
                        else if (firstResponder is NSView)
                        {
                            currentWindow = (firstResponder as NSView).Window;
                        }

                        if (responderWindow != null && responderWindow != this && responderWindow != currentWindow)
                        {
                            if (CurrentEvent().Window != responderWindow)
                            {
                                // For some weird reason when the filter is visible sometimes it will become the first responder
                                // Even if the user clicked on other views of the window, so this patch will prevent that by not 
                                // accepting the filter will become a first responder, only if it's the mouse or keyboard resigning/becoming the first
                                // responder

                                if (responderWindow.ContentView == DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.View)
                                {
                                    if (!DecoratorManager.FilterControlDecorator.ConnectionFilter.PopoverCanBecomeFirstResponder)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                return base.MakeFirstResponder(responder);
            }

            /// <summary>
            /// Empty handler, so the window responds to the orderOutForDrag: selector and nothing
            /// happens.
            /// </summary>
            [Export("orderOutForDrag:")]
            public void OrderOutForDrag(NSObject sender)
            {
            }

            /// <summary>
            /// Close requests go to the tab container's PerformClose instead of the base window
            /// close.
            /// </summary>
            public override void PerformClose(NSObject sender)
            {
                (WindowController as MainWindowController).SplitableTabContainerViewController.PerformClose(sender);
            }

            /// <summary>
            /// Before normal dispatch, any left, right or other mouse-down walks up from the
            /// clicked view to the nearest TabContainerView and focuses it. Clicks outside any tab
            /// container change nothing.
            /// </summary>
            public override void SendEvent(NSEvent theEvent)
            {
                if (theEvent.Type == NSEventType.LeftMouseDown || theEvent.Type == NSEventType.RightMouseDown || theEvent.Type == NSEventType.OtherMouseDown)
                {
                    NSView hitView = ContentView.HitTest(theEvent.LocationInWindow);

                    if (hitView != null)
                    {
                        NSView parentView = hitView;

                        while (!(parentView is TabContainerView) && parentView != null)
                        {
                            parentView = parentView.Superview;
                        }

                        if (parentView != null)
                        {
                            (parentView as TabContainerView).Focus();
                        }
                    }
                }

                base.SendEvent(theEvent);
            }

            /// <summary>
            /// Menu action that focuses the filter toolbar item when one exists.
            /// </summary>
            [Export("findInDataSource:")]
            private void _findInDataSource(NSObject sender)
            {
                if (UIManager.FilterToolbarItem != null)
                {
                    UIManager.FilterToolbarItem.Focus();
                }
            }


            [Export("findQuickly:")]
            private void _findQuickly(NSObject sender)
            {
                FindQuicklyWindow.SharedFindQuicklyWindow.MakeKeyAndOrderFront(sender);
            }
        }

        private class ConnectionContextMenuDelegate : NSMenuDelegate
        {
            private readonly NavigationViewController _navigationViewController;

            public ConnectionContextMenuDelegate(NavigationViewController navigationViewController)
            {
                _navigationViewController = navigationViewController;
            }

            public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
            {
            }

            /// <summary>
            /// Refreshes session tools before opening. If nothing is selected, or exactly one node
            /// without a parent is selected, the clicked row becomes the selection, so the menu
            /// acts on the row that was clicked.
            /// </summary>
            public override void MenuWillOpen(NSMenu menu)
            {
                UIManager.ContextMenuManager.RefreshSessionTools();

                var source = _navigationViewController.CurrentConnectionSource;

                if (source.CurrentConnections.Length == 0 ||
                    source.CurrentSelectedNodes != null &&
                    source.CurrentSelectedNodes.Length == 1 &&
                    source.CurrentSelectedNodes[0] != null &&
                    source.CurrentSelectedNodes[0].ParentNode == null)
                {
                    if (source.CurrentSelectedNodes == null || source.CurrentSelectedNodes.Length <= 1)
                    {
                        source.SelectClickedRow();
                    }
                }
            }

            /// <summary>
            /// Rebuilds the items every time: it clears the menu, updates control states, then adds
            /// each shared menu item cast to ToolStripMenuItem.
            /// </summary>
            public override void NeedsUpdate(NSMenu menu)
            {
                menu.RemoveAllItems();
                UIManager.ContextMenuManager.SetControlStates();
                UIManager.ContextMenuManager.Menus.ForEach(item => menu.AddItem((ToolStripMenuItem)item));
            }
        }

        private class MainSplitViewDelegate : NSSplitViewDelegate
        {
            /// <summary>
            /// An empty effective rect gives the divider no area to drag from, so the ribbon height
            /// can only change in code.
            /// </summary>
            public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect,
                CGRect drawnRect, nint dividerIndex)
            {
                return CGRect.Empty;
            }

            /// <summary>
            /// Keeps the top view's height and gives the rest, minus the divider, to the bottom
            /// view; y 0 is the top edge, as NSSplitView uses flipped coordinates. Example: bounds
            /// 700 tall, top 94, divider 1: bottom starts at y 95 with height 605, top at y 0 with
            /// height 94.
            /// </summary>
            public override void Resize(NSSplitView splitView, CGSize oldSize)
            {
                var frame = splitView.Bounds;
                var topView = splitView.Subviews[0];
                var bottomView = splitView.Subviews[1];
                var topHeight = topView.Bounds.Size.Height;

                frame.Height = frame.Size.Height - (topHeight + splitView.DividerThickness);
                frame.Y = frame.Y + topHeight + splitView.DividerThickness;
                bottomView.Frame = frame;

                frame.Height = topHeight;
                frame.Y = 0;
                topView.Frame = frame;
            }
        }

        private class SplitViewDelegate : BaseSplitViewDelegate
        {
            private readonly MainWindowController _parent;

            public SplitViewDelegate(MainWindowController parent)
            {
                _parent = parent;
            }

            /// <summary>
            /// Only the navigation pane can collapse; the tab container never does.
            /// </summary>
            public override bool CanCollapse(NSSplitView splitView, NSView subview)
            {
                return subview == splitView.Subviews[0];
            }

            /// <summary>
            /// Any proposed divider position below 50 points is clamped to 50.
            /// </summary>
            public override nfloat ConstrainSplitPosition(NSSplitView splitView, nfloat proposedPosition, nint subviewDividerIndex)
            {
                if (proposedPosition < _navigationWidthMin)
                {
                    return _navigationWidthMin;
                }

                return proposedPosition;
            }

            /// <summary>
            /// The tab side keeps at least 50 points: the divider's maximum is content width minus
            /// 50, e.g. 1024 minus 50 gives 974.
            /// </summary>
            public override nfloat SetMaxCoordinateOfSubview(NSSplitView splitView, nfloat proposedMaximumPosition, nint subviewDividerIndex)
            {
                return _parent.Window.ContentView.Bounds.Width - _navigationWidthMin;
            }

            public override nfloat SetMinCoordinateOfSubview(NSSplitView splitView, nfloat proposedMinimumPosition, nint subviewDividerIndex)
            {
                return _navigationWidthMin;
            }

            /// <summary>
            /// On window resize only the tab container changes size, and the navigation pane keeps
            /// its width.
            /// </summary>
            public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
            {
                return view == _parent._tabContainerView;
            }

            /// <summary>
            /// Double-clicking divider 0 collapses the navigation pane.
            /// </summary>
            public override bool ShouldCollapseForDoubleClick(NSSplitView splitView, NSView subview, nint doubleClickAtDividerIndex)
            {
                return doubleClickAtDividerIndex == 0;
            }
        }

        private class ConstrainMaxCoordinateSplitViewDelegate : BaseSplitViewDelegate
        {
            public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
            {
                return CGRect.Empty;
            }
        }
    }
}
