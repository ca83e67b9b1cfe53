/*
 * Builds and runs the main window. LoadWindow assembles a docked split view (navigation pane plus
 * tab area), a floating window holding an overlapping split view, a ribbon layout and a login
 * view. ReinitializeWindow then chooses the ribbon or toolbar layout and docked or overlapping
 * navigation from the options. After the window is shown and unlocked, a one-shot timer runs the
 * first load, and a 500 ms timer drives periodic ticks from then on. Observed selection changes
 * feed a debounced timer that updates CurrentConnectionModel; Lock and Unlock swap the layout and
 * the login view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using AppKit;
using Client;
using Client.Controls;
using Client.Objects;
using CoreGraphics;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services.Managers;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using Timer = System.Timers.Timer;
using static Daldevel.RemoteDesktopManager.GlobalManager;

namespace RemoteDesktopManager
{
	#region Constructors

	public partial class MainWindowController : BaseWindowController, IMainFormMac, IConnectionSourceMac
	{
		#region Constructors

		/// <summary>
		/// Only wires the timer handlers; the window and its views are built later in LoadWindow.
		/// </summary>
		public MainWindowController() : base(string.Empty)
		{
			InitializeTimers();
		}

		#endregion
	}

	#endregion

	#region Methods

	public partial class MainWindowController : BaseWindowController, IMainFormMac
	{
		#region Events

		/// <summary>
		/// Forwards to whichever connection source is current at the moment of add or remove. A
		/// handler added before a source switch stays on the earlier source, and
		/// NavigationViewController must already exist.
		/// </summary>
		public event EventHandler OnAfterLoadConnections
		{
			add { NavigationViewController.CurrentConnectionSource.OnAfterLoadConnections += value; }
			remove { NavigationViewController.CurrentConnectionSource.OnAfterLoadConnections -= value; }
		}

		#endregion

		#region Public methods

		public override void ActivateMdiChild(IForm form)
		{
			// A form that is not an NSViewController reaches SelectTab as null through the
			// as-cast.
			SplitableTabContainerViewController?.SelectTab(form as NSViewController);
		}

		public void AddTab(BaseViewController view, bool atStart = false)
		{
			SplitableTabContainerViewController?.AddNewTab(view, atStart);
		}

		/// <summary>
		/// Tree state is saved only when no filter was applied before (LastAppliedFilter empty) or
		/// smart auto-expand is off. Successive filter edits therefore keep the state saved before
		/// the first filter.
		/// </summary>
		public void ApplyFilter()
		{
			if (string.IsNullOrEmpty(FilterManager.LastAppliedFilter) || OptionManager.Options.DisableSmartAutoExpandFilter)
			{
				this.SaveTreeState();
			}

			// With the navigation pane hidden, the results also go to the search result view,
			// without saving that view's state.
			if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
			{
				this.LoadSearchResultView(false);
			}

			// Reloads only the current mode's view; other modes, such as Opened, are not reloaded
			// here.
			switch (Kernel.UIService.ViewMode)
			{
				case ViewMode.AllConnection:
					this.LoadAllConnectionView(false);
					break;
				case ViewMode.Favorites:
					this.RefreshFavoritesConnectionView();
					break;
				case ViewMode.PrivateVault:
					this.RefreshPersonalConnectionView();
					break;
			}

			FilterPromptHelper.ShowFilterPrompt(false);

			// Recorded after reloading, so the next call compares against the filter now in
			// effect.
			FilterManager.LastAppliedFilter = Filter;

			if (EmbeddedViewManager.FreEmbeddedDashboard != null)
			{
				EmbeddedViewManager.FreEmbeddedDashboard.SetControlStates();
			}
		}

		public void BeginRename()
		{
			NavigationViewController.CurrentConnectionSource.BeginRename();
		}

		/// <summary>
		/// Always false; FocusFilter below does nothing.
		/// </summary>
		public bool CanFocusFilter()
		{
			return false;
		}

		/// <summary>
		/// Finds a close button by Objective-C class name: the first RDMBaseView under the content
		/// view, the first BaseSplitView inside it, then the first RDMButton inside that. Returns
		/// that button's Enabled state. A missing window or any missing step in this walk allows
		/// quitting.
		/// </summary>
		public bool CanQuit()
		{
			if (this.Window == null) return true;

			NSView mainView = null;
			// The walk starts from the content view, because the base view is a direct child of
			// the content view.
			foreach (var item in this.Window.ContentView.Subviews)
			{
				if (item == null) continue;
				if (item.Class.Name == "RDMBaseView")
				{
					mainView = item;
					break;
				}
			}

			if (mainView == null) return true;

			NSView splitView = null;
			foreach (var item in mainView.Subviews)
			{
				if (item == null) continue;

				if (item.Class.Name == "BaseSplitView")
				{
					splitView = item;
					break;
				}
			}

			if (splitView == null) return true;

			NSButton closeButton = null;
			// The loop condition ends the scan at the first RDMButton found.
			for (int i = 0; closeButton == null && i < splitView.Subviews.Length; i++)
			{
				var button = splitView.Subviews[i];

				if (button != null && button.Class.Name == "RDMButton")
				{
					closeButton = button as NSButton;
				}
			}

			if (closeButton == null) return true;

			return closeButton.Enabled;
		}

		public void CheckForUpdate()
		{
			ActionManager.CheckForUpdate(false);
		}

		/// <summary>
		/// Each call must be paired with EnableRefreshTimer, because nesting is counted.
		/// </summary>
		public void DisableRefreshTimer()
		{
			_disableRefreshTimerCounter++;
		}

		public void DisableSetControlStates()
		{
			_disableSetControlStatesCounter++;
		}

		/// <summary>
		/// Once the count reaches zero, the debounce timer is restarted, so a selection change made
		/// while disabled is still processed. An extra enable is clamped at zero.
		/// </summary>
		public void EnableRefreshTimer()
		{
			_disableRefreshTimerCounter--;
			if (_disableRefreshTimerCounter <= 0)
			{
				_disableRefreshTimerCounter = 0;
				StartRefreshTimer();
			}
		}

		/// <summary>
		/// At zero, SetControlStates runs once to apply the updates skipped meanwhile, unless the
		/// caller passes false. Example: two disables and one enable leave the count at 1, and
		/// nothing runs.
		/// </summary>
		public void EnableSetControlStates(bool shouldSetControlStates = true)
		{
			_disableSetControlStatesCounter--;
			if (_disableSetControlStatesCounter <= 0)
			{
				_disableSetControlStatesCounter = 0;
				if (shouldSetControlStates)
				{
					SetControlStates();
				}
			}
		}

		public void ExpandGroup(string groupName, ConnectionRootType connectionRootType)
		{
			if (NavigationViewController == null || NavigationViewController?.CurrentConnectionSource == null)
			{
				return;
			}
			NavigationViewController.CurrentConnectionSource.ExpandGroup(groupName, connectionRootType);
		}

		/// <summary>
		/// The toolbar is built before _isLoaded is set; ReinitializeWindow only detaches toolbars
		/// once _isLoaded is true.
		/// </summary>
		public void FinalizeLoading()
		{
			LoadToolBar();
			_isLoaded = true;
		}

		public void FocusFilter()
		{
			// not supported on mac. Should be set on the entire application supplied by VS Mac 
		}

		/// <summary>
		/// Reads the first subview of whichever split view the overlapping-navigation option
		/// selects; that subview is the navigation pane.
		/// </summary>
		public nfloat GetNavigationWidth()
		{
			NSView navigationView = OptionManager.Options.UseOverlappingNavigation ? layoutOverlappingNavigationSplitView.Subviews[0] : layoutNormalNavigationSplitView.Subviews[0];
			return navigationView.Frame.Size.Width;
		}

		/// <summary>
		/// Compares by reference in MdiChildren order, which counts only IForm tab views. Returns
		/// -1 when the container is not found.
		/// </summary>
		public int GetTabPageIndex(IEmbeddedContainerView container)
		{
			int index = 0;
			foreach (IForm f in MdiChildren)
			{
				if (f == container)
				{
					return index;
				}

				index++;
			}

			return -1;
		}

		/// <summary>
		/// Does nothing until the navigation tree controller exists; otherwise it loads every
		/// connection from ConnectionManager into the tree.
		/// </summary>
		public void LoadAllConnectionView(bool saveState)
		{
			if (NavigationViewController == null || NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController == null)
			{
				return;
			}

			NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController.LoadConnectionList(ConnectionManager.Connections, saveState);
		}

		/// <summary>
		/// In PrivateVault mode the search result view loads personal connections; in every other
		/// mode it loads the full connection list.
		/// </summary>
		public void LoadSearchResultView(bool saveState)
		{
			if (NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController == null)
			{
				return;
			}

			if (Kernel.UIService.ViewMode == ViewMode.PrivateVault)
			{
				DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.LoadPersonalConnections();
			}
			else
			{
				DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController.LoadConnectionList(ConnectionManager.Connections, saveState);
			}
		}

		/// <summary>
		/// Order matters here. The navigation view and the tab area enter the docked split view
		/// before the divider is set. InitializeLayout needs mainContentView and both split views
		/// to exist. RestoreLayout runs only once everything is in the window. Every selection
		/// observer registered here calls NavigationConnectionListSelectionDidChange.
		/// </summary>
		public override void LoadWindow()
		{
			// Centers a 1024×800 window on the main screen: x = width/2 − 512 and y = height/2 −
			// 400. On a 1920×1080 screen the origin is (448, 140).
			var wf = new nfloat((NSScreen.MainScreen.Frame.Width / 2) - 512);
			var hf = new nfloat((NSScreen.MainScreen.Frame.Height / 2) - 400);
			this.Window = new MainWindow(new CGRect(wf, hf, 1024, 800), NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable, NSBackingStore.Buffered, true)
			{
				HasShadow = true,
				ShowsToolbarButton = true,
				Restorable = true,
				FrameAutosaveName = "MainWindoFramewAutosave",
				CollectionBehavior = NSWindowCollectionBehavior.FullScreenPrimary, //an issue in Yosemite forces the main window to exit fullscreen in the fullscreen animation if this is not set
				AcceptsMouseMovedEvents = true,
			};

			// The window delegate is shared through MainFormManager.
			Window.Delegate = MainFormManager.WindowDelegateMac;

			// The first load waits for this event and does not run from LoadWindow.
			OnWindowShown += MainWindowController_OnWindowShown;

			layoutNormalNavigationSplitView = new RDMSplitView()
			{
				DividerStyle = NSSplitViewDividerStyle.Thin,
				IsVertical = true,
				Frame = Window.ContentView.Frame,
				AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
				AutosaveName = "connectionTreeAutoSaveName"
			};

			// Normal Overlapping
			floatingNavigationView = new FloatingTreeWindow(Window, layoutNormalNavigationSplitView, 250);
			// Losing focus hides the floating pane in overlapping mode. A position change
			// collapses the content side of the overlapping split view.
			floatingNavigationView.DidLoseFocus += FloatingNavigationView_DidLoseFocus;
			floatingNavigationView.DidAdjustPosition += FloatingNavigationView_DidAdjustPosition;

			// This split view lives inside the floating window and starts holding only
			// layoutSplitContent. ReinitializeWindow moves the navigation view in here when
			// overlapping mode is on.
			layoutOverlappingNavigationSplitView = new RDMSplitView()
			{
				DividerStyle = NSSplitViewDividerStyle.Thin,
				IsVertical = true,
				Frame = floatingNavigationView.ContentView.Frame,
				AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable,
				Delegate = new LayoutOverlappingDelegate()
			};

			layoutOverlappingNavigationSplitView.AddSubview(layoutSplitContent);
			floatingNavigationView.ContentView.AddSubview(layoutOverlappingNavigationSplitView);

			// Tree for connection List
			layoutNormalNavigationSplitView.Delegate = new LayoutNormalNavigationDelegate(this);


			// The navigation controller belongs to the nav bar decorator; this controller keeps a
			// reference to it and builds the context menu around it.
			NavigationViewController = DecoratorManager.NavBarControlDecorator.NavigationViewController;
			InitializeContextMenu(NavigationViewController);

			layoutNormalNavigationSplitView.AddSubview(NavigationViewController.View);

			TabContainerViewController tabContainer =
				new TabContainerViewController(allowCloseTab: true);

			tabContainer.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			// The tab container is wrapped so it can be split into several containers.
			// MainWindow.PerformClose reaches it through this property.
			SplitableTabContainerViewController = new SplitableTabContainerViewController(tabContainer);

			((MainWindow)Window).SplitableTabContainer = SplitableTabContainerViewController;

			// mainViewView hosts the tab area, which the constraints below pin to all four of its
			// edges.
			mainViewView = new NSView();
			mainViewView.TranslatesAutoresizingMaskIntoConstraints = false;
			SplitableTabContainerViewController.View.TranslatesAutoresizingMaskIntoConstraints = false;

			mainViewView.AddSubview(SplitableTabContainerViewController.View);

			// https://docs.microsoft.com/en-us/xamarin/mac/platform/constraints?tabs=windows
			mainViewView.AddConstraints(new NSLayoutConstraint[] {
				NSLayoutConstraint.Create (
					SplitableTabContainerViewController.View, NSLayoutAttribute.Top,
					NSLayoutRelation.Equal,mainViewView,
					NSLayoutAttribute.Top,multiplier : 1.0f, constant : 0f),
				NSLayoutConstraint.Create (
					SplitableTabContainerViewController.View, NSLayoutAttribute.Bottom,
					NSLayoutRelation.Equal, mainViewView,
					NSLayoutAttribute.Bottom, multiplier : 1.0f, constant : 0f),
				NSLayoutConstraint.Create (
					SplitableTabContainerViewController.View, NSLayoutAttribute.Left,
					NSLayoutRelation.Equal,mainViewView,
					NSLayoutAttribute.Left,multiplier : 1.0f, constant : 0f),
				NSLayoutConstraint.Create (
					SplitableTabContainerViewController.View, NSLayoutAttribute.Right,
					NSLayoutRelation.Equal,mainViewView,
					NSLayoutAttribute.Right,multiplier : 1.0f, constant : 0f)});

			layoutNormalNavigationSplitView.AddSubview(mainViewView);

			// Both subviews are laid out before the divider moves, so the navigation pane starts
			// 250 points wide.
			layoutNormalNavigationSplitView.AdjustSubviews();

			layoutNormalNavigationSplitView.SetPositionOfDivider(250, 0);
			NavigationViewController.View.AutoresizingMask = NSViewResizingMask.HeightSizable | NSViewResizingMask.WidthSizable;

			ContextMenuManager.SetControlStates();

			// Both the all-connections tree and the personal tree are registered with the main
			// form manager.
			MainFormManager.RegisterFrameConnectionView(this, NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController);
			MainFormManager.RegisterFrameConnectionView(this, NavigationViewController.NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController);
			// Selection changes on the main, personal and favorites trees, and on the favorites
			// list's arrangedObjects, all restart the debounced selection refresh.
			ObservingHandler.StartObserving(NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController, NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController.SelectedNodeKey, NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);
			ObservingHandler.StartObserving(NavigationViewController.NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController, NavigationViewController.NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController.SelectedNodeKey, NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);
			ObservingHandler.StartObserving(NavigationViewController.NavigationFavoriteViewController.ConnectionListViewController, "arrangedObjects", NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);
			ObservingHandler.StartObserving(NavigationViewController.NavigationFavoriteViewController.ConnectionTreeViewController, NavigationViewController.NavigationFavoriteViewController.ConnectionTreeViewController.SelectedNodeKey, NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);
			// mainContentView switches its child between the layout and the login view; IsLocked,
			// Lock and Unlock all compare its ChildView.
			mainContentView = new RDMBaseView(Window.ContentView.Bounds);
			mainContentView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

			// Replaces the window's content view and, through ReinitializeWindow, chooses the
			// layoutSplitContainer (ribbon bar or plain split view) added below.
			InitializeLayout();

			// Registered after InitializeLayout, which runs FilterControlDecorator.Initialize for
			// the filter owning this search result tree.
			ObservingHandler.StartObserving(DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController, DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController.SelectedNodeKey, NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);

			mainContentView.AddChildView(layoutSplitContainer);
			Window.ContentView.AddSubview(mainContentView);

			// Saved widths and positions, if any, override the 250-point default.
			RestoreLayout();

			// Save Layouts
			layoutNormalNavigationSplitView.DidResize += LayoutSplitView_DidResize;
			layoutOverlappingNavigationSplitView.DidResize += LayoutOverlapingSplitView_DidResize;

			if (SystemHelper.GetOSXVersion() >= SystemHelper.OSXYosemite)
			{
				this.Window.TitleVisibility = NSWindowTitleVisibility.Hidden;
			}

			// A window built while the app is locked starts on the login view without the fade.
			if (Kernel.LockService.IsLocked)
			{
				Lock(false);
			}
		}

		/// <summary>
		/// Animated form of Lock(bool).
		/// </summary>
		public void Lock()
		{
			Lock(true);
		}

		/// <summary>
		/// Does nothing when the login view is already shown. Other top-level windows are closed
		/// first and remembered, so Unlock can restore them.
		/// </summary>
		public void Lock(bool animate)
		{
			if (mainContentView.ChildView != applicationLoginViewController.View)
			{
				HideChildWindows();

				// Fades only when animate is true and the shared window delegate is not
				// miniaturizing; otherwise the child view is swapped directly.
				if (!MainFormManager.WindowDelegateMac.Miniaturizing & animate)
				{
					mainContentView.ReplaceChildView(applicationLoginViewController.View, RDMChildViewAnimationEffect.Fade);
				}
				else
				{
					// for some reason the animation does not happen when the window is being closed from taking a screenshot
					mainContentView.RemoveChildView();
					mainContentView.AddChildView(applicationLoginViewController.View);
				}

				Window.Toolbar.ValidateVisibleItems();
				// Grouped toolbar controls stay disabled while locked; Unlock enables them again.
				DecoratorManager.ToolbarControlDecorator.GroupedControlsEnabled = false;

				// refresh the tab bar view position variable in appKit
				Window.StyleMask = Window.StyleMask;
			}
		}

		public void NotifyCurrentConnectionListChanged()
		{

		}

		/// <summary>
		/// Saves tree state and passes false for checkOnline.
		/// </summary>
		public void RefreshAllConnectionView()
		{
			RefreshAllConnectionView(true, false);
		}

		/// <summary>
		/// Returns at once while DisableRefresh is set. The first call for each data source ID may
		/// open that source's pre-connect VPN entry. After that, connections are reloaded fully
		/// only when RefreshConnections reports a change or no full load has happened yet;
		/// otherwise only the tree root is refreshed.
		/// </summary>
		public void RefreshAllConnectionView(bool saveState, bool checkOnline, bool forced = true)
		{
			if (DisableRefresh)
			{
				return;
			}

			var source = DataSourceManager.DataSource;

			// The ID is recorded before the VPN attempt, so later refreshes for the same data
			// source do not try again, even after a failure.
			if (!VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Contains(source.ID))
			{
				VPNManager.VpnOpenedOnFirstConnectDataSourceIDs.Add(source.ID);
				var vpnConnection = ImportExportManager.GetVPNConnectionFromRDMFile(source.BeforeConnectVPNFileName);
				// When the VPN file yields no connection, nothing is opened.
				if (vpnConnection != null)
				{
					try
					{
						var openConnectionParameter = new OpenConnectionParameter(OpenConnectionMode.Normal);
						openConnectionParameter.IsBeforeDataSourceLoad = true;

						// The loaded entry gets a new ID, local check-out and comment modes,
						// always-allowed offline use and an empty status before it is opened.
						vpnConnection.ID = Guid.NewGuid();
						vpnConnection.Security.CheckOutMode = CheckOutMode.Local;
						vpnConnection.Security.CheckOutCommentMode = CheckOutCommentMode.Local;
						vpnConnection.Security.AllowOffline = AllowOffline.Always;
						vpnConnection.Status = string.Empty;

						// The data source's credentials replace the entry's host credentials only
						// when its override flag is set.
						if (source.BeforeConnectVPNOverrideCredentials)
						{
							vpnConnection.HostUserName = source.BeforeConnectVPNUsername;
							vpnConnection.HostDomain = source.BeforeConnectVPNDomain;
							vpnConnection.HostPassword = source.BeforeConnectVPNPassword;
						}

						var res = ConnectionManager.OpenConnection(vpnConnection, openConnectionParameter);

						// Links the opened VPN connection to the data source ID.
						VPNManager.OpenedVpnConnectionsWithLinkedDataSourceIDs.Add(new KeyValuePair<Guid, Connection>(source.ID, vpnConnection));
					}
					catch (Exception e)
					{
						// Errors are logged and shown to the user, and the connection refresh
						// below still runs.
						LogManager.LogSilentError(e);
						MessageBoxHelper.ShowError(MsgResources.FailedToConnectToTheDataSourcesVPN);
					}
				}
			}

			// A silent refresh skips the wait cursor; the finally block resets the cursor only if
			// it was set here.
			bool wasSetDefaultCursor = !UseSilentRefresh;
			if (wasSetDefaultCursor)
			{
				SystemHelper.SetWaitCursor(MsgResources.LoadingConnections);
			}

			try
			{
				// The full path also refreshes connection states and flags auto-refreshed logs as
				// closed. _firstLoadedConnections makes sure this path runs at least once.
				if ((ConnectionManager.RefreshConnections()) || !_firstLoadedConnections)
				{
					ConnectionStateManager.RefreshConnectionStates();

					LogActions.DoFlagAsClosedAutoRefresh();

					_firstLoadedConnections = true;
					LoadAllConnectionView(saveState);
				}
				else
				{
					// No change was reported, so only the root is refreshed and the loaded tree is
					// kept.
					NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController.RefreshRoot();
				}
			}
			finally
			{
				if (wasSetDefaultCursor)
				{
					SystemHelper.ResetDefaultCursor();
				}
			}
		}

		/// <summary>
		/// Refreshing the dashboard is done through SetControlStates.
		/// </summary>
		public void RefreshDashboard()
		{
			SetControlStates();
		}

		/// <summary>
		/// Reloads the data source list and then the repository list.
		/// </summary>
		public void RefreshDataSources()
		{
			NavigationViewController.NavigationTreeViewController.DataSourceListViewController.RefreshDataSource();
			NavigationViewController.NavigationTreeViewController.RepositoryListViewController.RefreshRepositories(false);
		}

		public void RefreshFavoritesConnectionView()
		{
			NavigationViewController.NavigationFavoriteViewController.LoadFavoriteConnections();
		}

		/// <summary>
		/// Observation of the old list model stops before reloading, because LoadSELROVIAConnections may
		/// replace ListModel. Observation then restarts on the current model.
		/// </summary>
		public void RefreshSELROVIAConnectionView()
		{
			if (NavigationViewController.NavigationSELROVIAViewController.ListModel != null)
			{
				ObservingHandler.StopObserving(NavigationViewController.NavigationSELROVIAViewController.ListModel, "arrangedObjects", NavigationConnectionListSelectionDidChange);
			}
			// Connections are refreshed before the list is reloaded.
			var a = ConnectionManager.RefreshConnections();

			NavigationViewController.NavigationSELROVIAViewController.LoadSELROVIAConnections();

			ObservingHandler.StartObserving(NavigationViewController.NavigationSELROVIAViewController.ListModel, "arrangedObjects", NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);

		}

		/// <summary>
		/// With null, opened connections are reloaded and AutoRefresh is left alone. Otherwise
		/// connections are refreshed, AutoRefresh is turned off for the reload, and then it is set
		/// to the given value.
		/// </summary>
		public void RefreshOpenedConnectionView(bool? autoRefresh)
		{
			if (autoRefresh == null)
			{
				NavigationViewController.NavigationOpenedSessionsViewController.LoadOpenedConnections();
				return;
			}

			var a = ConnectionManager.RefreshConnections();
			NavigationViewController.NavigationOpenedSessionsViewController.AutoRefresh = false;
			NavigationViewController.NavigationOpenedSessionsViewController.LoadOpenedConnections();

			NavigationViewController.NavigationOpenedSessionsViewController.AutoRefresh = autoRefresh.Value;
		}

		public void RefreshPersonalConnectionView()
		{
			NavigationViewController.NavigationPersonalConnectionTreeViewController.LoadPersonalConnections();
		}

		public void RefreshRepositories()
		{
			NavigationViewController.NavigationTreeViewController.RepositoryListViewController.RefreshRepositories(false);
		}

		public void RefreshSearchResultView()
		{
			LoadSearchResultView(true);
		}

		/// <summary>
		/// Returns without effect until the data source list controller exists.
		/// </summary>
		public void RefreshSelectedDataSource()
		{
			if (NavigationViewController == null || NavigationViewController?.NavigationTreeViewController?.DataSourceListViewController == null)
			{
				return;
			}

			NavigationViewController.NavigationTreeViewController.DataSourceListViewController.RefreshSelectedDataSource();
		}

		public virtual void RefreshToolTips()
		{

		}

		/// <summary>
		/// Saves tree state; RefreshViewChangeRepository passes false for saveState instead.
		/// </summary>
		public void RefreshView(bool checkOnline)
		{
			RefreshViewBase(true, checkOnline);
		}

		/// <summary>
		/// Suspends control-state updates and the selection timer during the rebuild. The finally
		/// block re-enables both, even if a step throws. That restarts the debounce timer and runs
		/// SetControlStates once.
		/// </summary>
		public void RefreshViewBase(bool saveState, bool checkOnline)
		{
			DisableSetControlStates();
			DisableRefreshTimer();

			try
			{
				if (DecoratorManager.NavBarControlDecorator != null)
				{
					if (DecoratorManager.NavBarControlDecorator.NavigationViewController != null)
					{

						// The navigation toolbar is refreshed here, before the views reload, and
						// again after the mode-specific refresh.
						Kernel.UIService.RefreshNavigationToolbar();

						DecoratorManager.NavBarControlDecorator.NavigationViewController.ReloadViews();
						// Makes the navigation view mode match the UI service and selects the tab
						// at the matching index.
						DecoratorManager.NavBarControlDecorator.NavigationViewController.ViewMode = Kernel.UIService.ViewMode;

						if (NavigationViewController != null)
						{
							if (NavigationViewController.NavigationTabs != null)
							{
								NavigationViewController.NavigationTabs.SelectAt(DecoratorManager.NavBarControlDecorator.NavigationViewController.CurrentViewModeIndex);
							}

						}

						// With the pane hidden, the search result view is reloaded as well, saving
						// its state.
						if (DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden)
						{
							RefreshSearchResultView();
						}
					}
				}

				// Reloads the current mode's view; only AllConnection receives saveState and
				// checkOnline.
				switch (Kernel.UIService.ViewMode)
				{
					case ViewMode.AllConnection:
						RefreshAllConnectionView(saveState, checkOnline);
						break;
					case ViewMode.PrivateVault:
						RefreshPersonalConnectionView();
						break;
					case ViewMode.Favorites:
						RefreshFavoritesConnectionView();
						break;
					case ViewMode.SELROVIA:
						RefreshSELROVIAConnectionView();
						break;
					case ViewMode.Opened:
						RefreshOpenedConnectionView(true);
						break;
				}

				Kernel.UIService.RefreshNavigationToolbar();

				if (FrmAdvancedSearch != null)
				{
					FrmAdvancedSearch.RefreshData();
				}

				if (EmbeddedViewManager.FreEmbeddedDashboard != null)
				{
					EmbeddedViewManager.FreEmbeddedDashboard.LoadSessionTools();
				}
			}
			finally
			{
				EnableRefreshTimer();
				EnableSetControlStates(true);
			}
		}

		public void RefreshViewChangeRepository(bool checkOnline)
		{
			RefreshViewBase(false, checkOnline);
		}

		/// <summary>
		/// Reapplies window style and layout from the options and can run repeatedly. It chooses
		/// the ribbon or toolbar layout and sets layoutSplitContainer to match. It moves the
		/// navigation view between the docked and overlapping split views when that option changed.
		/// Finally it makes layoutSplitContainer the only child of mainContentView.
		/// </summary>
		public void ReinitializeWindow()
		{
			var isInFullScreenMode = (this.Window.StyleMask & NSWindowStyle.FullScreenWindow) == NSWindowStyle.FullScreenWindow;

			// When the ribbon option changed since the last call, full screen is left first, and
			// the style built below then omits FullScreenWindow.
			if (_oldDisableRibbonMac != OptionManager.Options.DisableRibbonMac)
			{
				if (this.Window != null && isInFullScreenMode)
				{
					this.Window.ToggleFullScreen(this); //toggle full screen off
					isInFullScreenMode = false;
				}
			}

			// Window Style
			NSWindowStyle nSWindowStyle = NSWindowStyle.Miniaturizable | NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Resizable;
			if (isInFullScreenMode)
			{
				nSWindowStyle |= NSWindowStyle.FullScreenWindow;
			}

			// TexturedBackground is added only below SystemHelper.MacOSSierra.
			if (SystemHelper.GetOSXVersion() < SystemHelper.MacOSSierra)
			{
				nSWindowStyle |= NSWindowStyle.TexturedBackground;
			}

			// The style mask is assigned only when it differs from the current one.
			if (this.Window.StyleMask != nSWindowStyle)
			{
				this.Window.StyleMask = nSWindowStyle;
			}

			// Application Menu and ribbon properties
			if (!Kernel.OptionService.DisableRibbonMac == true)
			{
				// Ribbon layout: layoutRibbonBar, holding the ribbon, the docked split view and
				// the footer, becomes the container.
				_oldDisableRibbonMac = false;
				if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
				{
					this.Window.TitlebarAppearsTransparent = true;
					this.Window.MovableByWindowBackground = true;
				}

				this.Window.BackgroundColor = ColorConstants.MainWindowBackground;

				// Clearing first leaves the ribbon at index 0 and the docked split view at index
				// 1, the order LayoutSplitContainerDelegate.Resize reads.
				layoutRibbonSplitView.Subviews.ForEach(subView => subView.RemoveFromSuperview());

				layoutRibbonSplitView.AddSubview(_ribbonView);
				layoutRibbonSplitView.AddSubview(layoutNormalNavigationSplitView);

				// Footer height follows the DisableFooterMac option.
				StatusBarInitialization();
				toolBar = DecoratorManager.RibbonControlDecorator.InitializeToolbar(this.Window);
				this.Window.Toolbar.ValidateVisibleItems();

				layoutSplitContainer = layoutRibbonBar;

				mainContentView.BackgroundColour = NSColor.WindowBackground;
			}
			else
			{
				// Toolbar layout: the docked split view itself is the container, with no ribbon
				// and no footer.
				_oldDisableRibbonMac = true;
				if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSSierra)
				{
					this.Window.TitlebarAppearsTransparent = false;
					this.Window.MovableByWindowBackground = false;
				}

				this.Window.BackgroundColor = NSColor.WindowBackground;
				ribbonToolbar = DecoratorManager.ToolbarControlDecorator.Initialize(this.Window);
				this.Window.Toolbar.ValidateVisibleItems();

				layoutSplitContainer = layoutNormalNavigationSplitView;

				mainContentView.BackgroundColour = NSColor.WindowBackground;
			}

			NavigationViewController.RefreshSearchFieldPosition();

			// Try to ensure that the other side is properly repositor and not weird
			if (!OptionManager.Options.UseOverlappingNavigation)
			{
				// In docked mode the menu state mirrors whether the navigation subview is hidden.
				SetNavMenuState(layoutNormalNavigationSplitView.Subviews[0].Hidden ? NSCellStateValue.Off : NSCellStateValue.On, true);
			}

			// The floating window is ordered out on every call; in overlapping mode HideNavigation
			// below keeps it hidden.
			floatingNavigationView.OrderOut(this);

			if (OptionManager.Options.UseOverlappingNavigation)
			{
				// Toolbars exist only after FinalizeLoading. The Visible observer added in
				// AddButtonsToToolbar is removed together with the detached toolbar.
				if (_isLoaded)
				{
					var toolbarView = layoutNormalNavigationSplitView.DetachToolbar();
					ObservingHandler.StopObserving(toolbarView, "Visible", LayoutChanged);
				}

				// Sizes the floating window to the navigation view's current width, then moves the
				// navigation view in at index 0, with layoutSplitContent re-added after it.
				if (layoutNormalNavigationSplitView.Subviews.Contains(NavigationViewController.View))
				{
					floatingNavigationView.SetFrame(new CGRect(floatingNavigationView.Frame.X, floatingNavigationView.Frame.Y, NavigationViewController.View.Frame.Width, floatingNavigationView.Frame.Height), false);
					NavigationViewController.View.RemoveFromSuperview();
					layoutSplitContent.RemoveFromSuperview();
					layoutOverlappingNavigationSplitView.AddSubview(NavigationViewController.View);
					layoutOverlappingNavigationSplitView.AddSubview(layoutSplitContent);
				}

				if (_isLoaded)
				{
					// Rebuilds the tab bar on the new split view, or marks it pending while the
					// pane is hidden.
					UpdateNavigationTabLocation();
				}

				// Overlapping navigation starts hidden, and the option is updated to match.
				HideNavigation();
				OptionManager.Options.ShowSessionSectionPane = false;
			}
			else if (layoutNormalNavigationSplitView.Subviews.Length < 2)
			{
				// Reached when the docked split view has fewer than two subviews because the
				// navigation view left it. The navigation view and mainViewView are moved back in
				// that order, and the pane is shown.
				if (_isLoaded)
				{
					layoutOverlappingNavigationSplitView.DetachToolbar();
				}

				if (layoutOverlappingNavigationSplitView.Subviews.Contains(NavigationViewController.View))
				{
					NavigationViewController.View.RemoveFromSuperview();
					mainViewView.RemoveFromSuperview();
					layoutNormalNavigationSplitView.AddSubview(NavigationViewController.View);
					layoutNormalNavigationSplitView.AddSubview(mainViewView);
				}

				ShowNavigation();
				OptionManager.Options.ShowSessionSectionPane = true;
			}

			// mainContentView is emptied, given layoutSplitContainer and resized to the window's
			// content view.
			mainContentView.Subviews.ForEach(subView => subView.RemoveFromSuperview());
			mainContentView.AddChildView(layoutSplitContainer);
			layoutSplitContainer.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
			mainContentView.Frame = this.Window.ContentView.Frame;
		}

		public void RemoveTab(BaseViewController view, bool batch = false)
		{
			SplitableTabContainerViewController.RemoveTab(view, batch);
		}

		/// <summary>
		/// Makes the next RefreshAllConnectionView do a full reload.
		/// </summary>
		public void ResetFirstLoadedConnections()
		{
			_firstLoadedConnections = false;
		}

		/// <summary>
		/// Saves the navigation pane geometry, and the tab area's X and width when a saved layout
		/// already exists. Skipped while the docked split view lacks its two subviews in docked
		/// mode.
		/// </summary>
		public void SaveLayout()
		{
			if (layoutNormalNavigationSplitView == null || NavigationViewController == null || layoutNormalNavigationSplitView.Subviews.Length == 0 || (!OptionManager.Options.UseOverlappingNavigation && layoutNormalNavigationSplitView.Subviews.Length != 2))
			{
				return;
			}

			var layoutSplitContainer = OptionManager.Options.UseOverlappingNavigation ? layoutOverlappingNavigationSplitView : layoutNormalNavigationSplitView;

			// Uses the navigation view itself when it is a direct child of the split view, and
			// otherwise its superview.
			var navigationView = NavigationViewController.View.Superview == layoutSplitContainer ? NavigationViewController.View : NavigationViewController.View.Superview;

			if (navigationView == null) { return; }

			// A collapsed docked pane is saved with width 0; height and origin come straight from
			// the frame.
			var splitViewsSavePosition = new SplitViewsSavePosition()
			{
				ConnectionTreeWidth = (float)(!OptionManager.Options.UseOverlappingNavigation && layoutNormalNavigationSplitView.IsSubviewCollapsed(layoutNormalNavigationSplitView.Subviews[0]) ? 0 : navigationView.Frame.Width),
				ConnectionTreeHeight = (float)navigationView.Frame.Height,
				ConnectionTreeX = (float)navigationView.Frame.X,
				ConnectionTreeY = (float)navigationView.Frame.Y
			};

			// Tab height and Y are kept from the previously saved layout, and only width and X are
			// updated. With no earlier layout, the tab fields keep their defaults.
			var tabContainer =
				LayoutManager.LoadLayout<SplitViewsSavePosition>();

			if (tabContainer != null)
			{
				splitViewsSavePosition.TabContainerWidth = (float)mainViewView.Frame.Width;
				splitViewsSavePosition.TabContainerHeight = tabContainer.TabContainerHeight;
				splitViewsSavePosition.TabContainerX = (float)mainViewView.Frame.X;
				splitViewsSavePosition.TabContainerY = tabContainer.TabContainerY;
			}

			LayoutManager.SaveLayout(splitViewsSavePosition);
		}

		public void SaveOptions()
		{
			MainFormManager.SaveOptions(this);
		}

		public void SaveTreeState()
		{
			NavigationViewController?.NavigationTreeViewController?.ConnectionTreeViewController?.SaveTreeState();
		}

		public void SelectClickedRow()
		{
			NavigationViewController.CurrentConnectionSource.SelectClickedRow();
		}

		public void SelectConnection(Connection connection, bool extendSelection)
		{
			if (NavigationViewController == null || NavigationViewController?.CurrentConnectionSource == null)
			{
				return;
			}

			NavigationViewController.CurrentConnectionSource.SelectConnection(connection, extendSelection);
		}

		public void SelectConnection(Connection connection)
		{
			this.SelectConnection(connection, false);
		}

		/// <summary>
		/// Does nothing when the connection is already selected. Otherwise the flag makes the
		/// resulting RefreshSelection skip focusing it.
		/// </summary>
		public void SelectConnectionNodeOnly(Connection connection)
		{
			if (!this.Selected(connection))
			{
				_nodeSelectionOnly = true;
				this.SelectConnection(connection, false);
			}
		}

		/// <summary>
		/// The first connection replaces the selection and each later one extends it. Example: for
		/// [A, B, C], A is selected, then B and C are added.
		/// </summary>
		public void SelectConnections(Connection[] connections, bool includeGroups = false)
		{
			bool extendSelection = false;
			foreach (Connection connection in connections)
			{
				this.SelectConnection(connection, extendSelection);
				extendSelection = true;
			}
		}

		/// <summary>
		/// Unknown IDs are ignored; a found data source becomes current before the selected data
		/// source is refreshed.
		/// </summary>
		public void SelectDataSource(Guid dataSourceId)
		{
			var ds = Kernel.DataSourceService.FindDataSource(dataSourceId);
			if (ds == null)
			{
				return;
			}

			ConnectionManager.DataSource = ds;
			RefreshSelectedDataSource();
		}

		/// <summary>
		/// Matches by ID among the current connections; false with no navigation controller or no
		/// source.
		/// </summary>
		public bool Selected(Connection connection)
		{
			return NavigationViewController == null || NavigationViewController?.CurrentConnectionSource == null ? false : NavigationViewController?.CurrentConnectionSource.CurrentConnections.Any(c => c.ID == connection.ID) ?? false;
		}

		public void SelectGroup(string groupName, ConnectionRootType connectionRootType)
		{
			NavigationViewController.CurrentConnectionSource.SelectGroup(groupName, connectionRootType);
		}

		/// <summary>
		/// Skipped while disabled. It updates the main menu and the embedded menu. The status bar
		/// and ribbon are updated only when the ribbon is enabled. Last, the data source toolbars
		/// are repositioned.
		/// </summary>
		public void SetControlStates()
		{
			if (IsDisableSetControlStates)
			{
				return;
			}

			GlobalManager.MainMenuManager.SetControlStates();

			DecoratorManager.MainMenuControlDecorator.UpdateMainMenu();

			GlobalManager.EmbeddedMenuManager.SetControlStates();

			if (!Kernel.OptionService.DisableRibbonMac == true)
			{
				DecoratorManager.StatusBarControlDecorator.SetControlStates();
				DecoratorManager.RibbonControlDecorator.UpdateRibbonViews();
			}

			UpdateDataSourceAndRepositoryLocation();
		}

		/// <summary>
		/// Sets the width of the first subview in the split view selected by the
		/// overlapping-navigation option, keeping its height.
		/// </summary>
		public void SetNavigationWidth(nfloat width)
		{
			var subView = OptionManager.Options.UseOverlappingNavigation ? layoutOverlappingNavigationSplitView.Subviews[0] : layoutNormalNavigationSplitView.Subviews[0];
			subView.SetFrameSize(new CGSize(width, subView.Frame.Height));
		}

		public void SetToolbarItemsVisibility()
		{
			DecoratorManager.ToolbarControlDecorator.NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.RightOfSearch;
			DecoratorManager.RibbonControlDecorator.NavigationToggleRight = OptionManager.Options.NavigationToggleLocation == NavigationToggleLocation.RightOfSearch;
		}

		public void ShowSearch(bool forceShow)
		{

		}

		/// <summary>
		/// Created once and reused; each call brings its window to the front.
		/// </summary>
		public void ShowNotificationsWindow()
		{
			if (_notificationWindowController == null)
			{
				_notificationWindowController = new NotificationsWindowController();
			}

			_notificationWindowController.Window.OrderFront(this);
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
		/// The option is flipped and saved before showing or hiding, so the stored value matches
		/// the new state.
		/// </summary>
		public void ToggleDashboard()
		{
			OptionManager.Options.ShowDashboardSectionPane = !OptionManager.Options.ShowDashboardSectionPane;
			OptionManager.SaveOptions(false);

			if (OptionManager.Options.ShowDashboardSectionPane)
			{
				ShowDashboard();
				return;
			}

			HideDashboard();
		}

		public void ToggleNavigation()
		{
			// Visibility is judged per mode: the floating window's IsVisible in overlapping mode,
			// and a collapsed first subview in docked mode.
			if ((OptionManager.Options.UseOverlappingNavigation && !floatingNavigationView.IsVisible) || (!OptionManager.Options.UseOverlappingNavigation && layoutNormalNavigationSplitView.IsSubviewCollapsed(layoutNormalNavigationSplitView.Subviews[0])))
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
		/// Always returns true after the animated unlock.
		/// </summary>
		public bool Unlock()
		{
			Unlock(true);
			return true;
		}

		/// <summary>
		/// Acts only while the login view is shown. It restores the windows Lock closed, brings the
		/// main window forward and puts layoutSplitContainer back.
		/// </summary>
		public void Unlock(bool animate)
		{
			if (mainContentView.ChildView == applicationLoginViewController.View)
			{
				ShowChildWindows();
				this.Window.OrderFront(this);

				if (animate)
				{
					mainContentView.ReplaceChildView(layoutSplitContainer, RDMChildViewAnimationEffect.Fade);
				}
				else
				{
					mainContentView.RemoveChildView();
					mainContentView.AddChildView(layoutSplitContainer);
				}

				Window.Toolbar.ValidateVisibleItems();
				DecoratorManager.ToolbarControlDecorator.GroupedControlsEnabled = true;

				// refresh the tab bar view position variable in appKit
				Window.StyleMask = Window.StyleMask;
			}
		}

		/// <summary>
		/// Returns without effect when there is no loaded tree; afterwards the other views of the
		/// current mode are refreshed.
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
			NavigationViewController.NavigationTreeViewController.RepositionToolbars();
		}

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

		/// <summary>
		/// Rebuilds the navigation tab bar only while the pane is visible. Otherwise it sets the
		/// pending flag so ShowNavigation rebuilds the bar later.
		/// </summary>
		public void UpdateNavigationTabLocation()
		{
			if (OptionManager.Options.UseOverlappingNavigation ? floatingNavigationView.IsVisible : !layoutNormalNavigationSplitView.Subviews[0].Hidden)
			{
				ReloadNavigationToolbar();
				return;
			}

			_navigationTabLocationPending = true;
		}

		#endregion

		#region Protected/Private methods

		protected void ApplicationIdleTimer_ApplicationIdle(ApplicationIdleTimer.ApplicationIdleEventArgs e)
		{
			MainFormManager.DoApplicationIdle(e);
		}

		/// <summary>
		/// Only wires the handlers. The refresh timer starts through StartRefreshTimer, and the
		/// control-states timer is enabled after the first load.
		/// </summary>
		private void InitializeTimers()
		{
			TrayiconManager.Visible = OptionManager.Options.TrayiconVisibility == UIElementVisibility.Show;

			refreshTimer.Elapsed += refreshTimer_Elapsed;

			_setControlStatesTimer.Interval = 500;
			_setControlStatesTimer.Elapsed += SetControlStatesTimer_Elapsed;
		}

		/// <summary>
		/// Refreshes the current mode's view except AllConnection, which callers update themselves.
		/// Search results reload only when the pane is hidden in docked mode.
		/// </summary>
		protected void RefreshOtherViews()
		{
			switch (Kernel.UIService.ViewMode)
			{
				case ViewMode.Favorites:
					RefreshFavoritesConnectionView();
					break;
				case ViewMode.PrivateVault:
					RefreshPersonalConnectionView();
					break;
				case ViewMode.SELROVIA:
					RefreshSELROVIAConnectionView();
					break;
				case ViewMode.Opened:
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
		/// Invoked through ThreadManager.Invoke from the 500 ms control-states timer.
		/// </summary>
		protected virtual void Tick()
		{
			TickManager.Tick();
			RefreshToolTips();
		}

		/// <summary>
		/// Second half of the first load. It refreshes views and data sources, then runs
		/// AfterFirstLoad and the dashboard setup with control-state updates suspended. After that
		/// it starts the periodic timer, runs auto-open, marks the main form ready and sets the
		/// activation policy.
		/// </summary>
		private void AfterFirstLoad_Tick()
		{
			RefreshView(false);
			RefreshDataSources();
			if (Kernel.PrivateConnectionService.IsSupported(null))
			{
				GlobalManager.MainForm.UpdateNavigationTabLocation();
			}

			DisableSetControlStates();

			try
			{
				MainFormManager.AfterFirstLoad(false);
				if (OptionManager.Options.ShowDashboardSectionPane)
				{
					MainFormManager.InitializeDashboard(this);
				}
				else
				{
					DecoratorManager.RibbonControlDecorator.DashboardState = NSCellStateValue.Off;
				}

				// A playlist failure is handled here, so the rest of startup still runs.
				try
				{
					PlayListManager.OpenPlayListOnStartup();
				}
				catch (Exception ex)
				{
					LogManager.HandleException(ex);
				}
			}
			finally
			{
				EnableSetControlStates(true);
			}

			// Periodic ticks begin only now, after the first load.
			_setControlStatesTimer.Enabled = true;

			AutoOpenManager.Process();

			MainFormReady = true;

			// Regular gives the app a Dock icon and Accessory hides it, following the taskbar
			// visibility option.
			NSApplication.SharedApplication.ActivationPolicy = OptionManager.Options.TaskbarVisibility == UIElementVisibility.Show ?
				NSApplicationActivationPolicy.Regular :
				NSApplicationActivationPolicy.Accessory;
		}

		/// <summary>
		/// Builds the navigation tab bar. Through Cocoa bindings, its selectedIndex drives both the
		/// navigation tabs and NavigationViewController.ViewMode. A ViewMode observer then feeds
		/// the selection refresh. The bar is attached to the active split view at the top or bottom
		/// edge.
		/// </summary>
		private void AddButtonsToToolbar()
		{
			RDMSplitViewToolbar ribbon = new RDMSplitViewToolbar { ContentAlign = RDMToolbarContentAlign.Centered, ItemDelimiterEnabled = false, AutoresizingMask = NSViewResizingMask.WidthSizable };


			var ribbonItems = new RDMTabBarView();

			RDMTabBarItem allSegement = new RDMTabBarItem(Resources.AllTemplate)
			{
				ToolTip = UIResources.mnuAllConnection,
			};

			RDMTabBarItem personalSegment = new RDMTabBarItem(Resources.PersonalConnectionTemplate)
			{
				ToolTip = UIResources.mnuPrivateVault,
			};

			RDMTabBarItem opnedSegment = new RDMTabBarItem(Resources.OpenedOutlineTemplate)
			{
				ToolTip = UIResources.mnuOpenedConnection,
			};

			RDMTabBarItem favoritesSegement = new RDMTabBarItem(Resources.FavoriteTemplate)
			{
				ToolTip = UIResources.mnuFavorites,
			};

			RDMTabBarItem selroviaSegment = new RDMTabBarItem(Resources.SELROVIATemplate)
			{
				ToolTip = UIResources.butSELROVIAConnections,
			};

			// The personal item is included only when private connections are supported, giving
			// five items instead of four.
			if (Kernel.PrivateConnectionService.IsSupported(null))
			{
				ribbonItems.Items = new List<RDMTabBarItem>() { allSegement, personalSegment, opnedSegment, favoritesSegement, selroviaSegment };
			}
			else
			{
				ribbonItems.Items = new List<RDMTabBarItem>() { allSegement, opnedSegment, favoritesSegement, selroviaSegment };
			}
			// Width = item count × item width; for example, five items at width 30 give 150.
			NSView_CNSplitViewToolbar.SetToolbarItemWidth(ribbonItems, ribbonItems.Items.Count * ribbonItems.TabBarItemWidth);

			ribbonItems.DrawBackground = false;

			NavigationViewController.NavigationTabs.Bind(new NSString("selectedIndex"), ribbonItems, "selectedIndex", ObjectHelper.NSDictionaryEmpty);

			// PrivateVault falls back to AllConnection when private connections are unsupported.
			// The value is assigned after the binding and the observer are in place.
			var defaultViewMode = NavigationViewController.ViewMode;
			if (!(Kernel.PrivateConnectionService.IsSupported(null)) && defaultViewMode == ViewMode.PrivateVault)
			{
				defaultViewMode = ViewMode.AllConnection;
			}
			NavigationViewController.Bind(new NSString("ViewMode"), ribbonItems, "selectedIndex", ObjectHelper.NSDictionaryEmpty);
			ObservingHandler.StartObserving(NavigationViewController, "ViewMode", NSKeyValueObservingOptions.New, NavigationConnectionListSelectionDidChange);
			NavigationViewController.ViewMode = defaultViewMode;


			ribbon.AddItem(ribbonItems, RDMToolbarItemAlign.Left);


			// Top by default; the Down location puts the bar on the bottom edge.
			RDMSplitViewToolbarEdge edge = RDMSplitViewToolbarEdge.Top;
			if (OptionManager.Options.NavigationTabLocation == DataSourceLocation.Down)
			{
				edge = RDMSplitViewToolbarEdge.Bottom;
			}

			var navigationSplitView = OptionManager.Options.UseOverlappingNavigation ? layoutOverlappingNavigationSplitView : layoutNormalNavigationSplitView;
			var initalView = navigationSplitView.AttachToolbar(ribbon, 0, edge);

			if (!OptionManager.Options.UseOverlappingNavigation)
			{
				// Used to refresh the button
				ObservingHandler.StartObserving(initalView, "Visible", NSKeyValueObservingOptions.New, LayoutChanged);
			}

			// Enables dragging on the split view that received the bar and shows the toolbar.
			navigationSplitView.IsDraggingHandleEnabled = true;
			navigationSplitView.ShowToolbar();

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
		/// Overlapping mode orders the floating window out and sets ExecuteSearchOrFocus, which
		/// blocks ShowNavigation for about 500 ms. Docked mode hides the first subview and widens
		/// the content to the split view's full width.
		/// </summary>
		private void HideNavigation()
		{
			if (OptionManager.Options.UseOverlappingNavigation)
			{
				floatingNavigationView.OrderWindow(NSWindowOrderingMode.Out, this.Window.WindowNumber);
				ExecuteSearchOrFocus = true;
			}
			else
			{
				var navigationView = layoutNormalNavigationSplitView.Subviews[0];
				var contentView = layoutNormalNavigationSplitView.Subviews[1];
				var splitFrame = layoutNormalNavigationSplitView.Frame;
				navigationView.Hidden = true;
				contentView.SetFrameSize(new CGSize(splitFrame.Width, contentView.Frame.Height));
				layoutNormalNavigationSplitView.Display();
			}

			SetNavMenuState(NSCellStateValue.Off, true);
		}

		/// <summary>
		/// Overlapping mode adds the floating window as a child above the main window, positions it
		/// and makes it key. It does so unless the 500 ms block is active or the main window is
		/// miniaturized, in which case the menu state is set Off. Docked mode unhides the pane and
		/// places the content after it.
		/// </summary>
		private void ShowNavigation()
		{
			if (OptionManager.Options.UseOverlappingNavigation)
			{
				if (!ExecuteSearchOrFocus && !this.Window.IsMiniaturized)
				{
					this.Window.AddChildWindow(floatingNavigationView, NSWindowOrderingMode.Above);
					floatingNavigationView.AdjustPosition();
					floatingNavigationView.OrderWindow(NSWindowOrderingMode.Above, this.Window.WindowNumber);
					floatingNavigationView.MakeKeyWindow();
					SetNavMenuState(NSCellStateValue.On, true);
				}
				else
				{
					SetNavMenuState(NSCellStateValue.Off, true);
				}
			}
			else
			{
				var navigationView = layoutNormalNavigationSplitView.Subviews[0];
				var contentView = layoutNormalNavigationSplitView.Subviews[1];
				var dividerThickness = layoutNormalNavigationSplitView.DividerThickness;

				// A zero-width pane is given 60 points so that it shows up.
				if (navigationView.Frame.Width == 0)
				{
					navigationView.SetFrameSize(new CGSize(60, navigationView.Frame.Height));
				}

				navigationView.Hidden = false;
				// Example: content 1000 wide, navigation 250 and divider 1 give content 749 wide
				// at x = 251.
				contentView.SetFrameSize(new CGSize(contentView.Frame.Width - dividerThickness - navigationView.Frame.Width, contentView.Frame.Height));
				contentView.SetFrameOrigin(new CGPoint(navigationView.Frame.Width + dividerThickness, contentView.Frame.Y));
				layoutNormalNavigationSplitView.Display();
				SetNavMenuState(NSCellStateValue.On, true);
			}

			// Replays a tab bar rebuild that was deferred while the pane was hidden.
			if (_navigationTabLocationPending)
			{
				UpdateNavigationTabLocation();
			}

			_navigationTabLocationPending = false;
		}

		/// <summary>
		/// Called from FinalizeLoading: the tab bar first, then the initial pane state.
		/// </summary>
		private void LoadToolBar()
		{
			AddButtonsToToolbar();
			InitSplitView();
		}

		private void InitSplitView()
		{
			var navigationView = OptionManager.Options.UseOverlappingNavigation ? layoutOverlappingNavigationSplitView.Subviews[0] : layoutNormalNavigationSplitView.Subviews[0];

			if (!OptionManager.Options.UseOverlappingNavigation)
			{
				SetNavMenuState(layoutNormalNavigationSplitView.Subviews[0].Hidden ? NSCellStateValue.Off : NSCellStateValue.On, true);
			}

			// A zero-width navigation view starts hidden at MIN_CONNECTION_TREE_WIDTH, 50 points,
			// with the floating window matched. The tab bar rebuild waits until the pane is shown.
			if (NavigationViewController.View.Frame.Width == 0)
			{
				layoutNormalNavigationSplitView.Subviews[0].Hidden = true;
				var frame = navigationView.Frame;
				frame.Width = MIN_CONNECTION_TREE_WIDTH;
				navigationView.Frame = frame;
				floatingNavigationView.SetFrame(new CGRect(floatingNavigationView.Frame.X, floatingNavigationView.Frame.Y, frame.Width, frame.Height), false);
				_navigationTabLocationPending = true;
			}

			if (!OptionManager.Options.UseOverlappingNavigation)
			{
				// In docked mode, the session pane option is synced with the actual visibility.
				OptionManager.Options.ShowSessionSectionPane = !layoutNormalNavigationSplitView.Subviews[0].Hidden;
			}
		}

		/// <summary>
		/// Removes the ViewMode and Visible observers and detaches both split views' toolbars
		/// before AddButtonsToToolbar registers new ones, so registrations do not pile up.
		/// </summary>
		private void ReloadNavigationToolbar()
		{
			ObservingHandler.StopObserving(NavigationViewController, "ViewMode", NavigationConnectionListSelectionDidChange);
			var toolbarView = layoutNormalNavigationSplitView.DetachToolbar();
			ObservingHandler.StopObserving(toolbarView, "Visible", LayoutChanged);
			layoutOverlappingNavigationSplitView.DetachToolbar();
			AddButtonsToToolbar();
		}

		/// <summary>
		/// Sets the overlapping content subview's width to 0 and relayouts, leaving the floating
		/// window to the navigation view.
		/// </summary>
		private void FloatingNavigationView_DidAdjustPosition(object sender, EventArgs e)
		{
			if (OptionManager.Options.UseOverlappingNavigation)
			{
				if (layoutOverlappingNavigationSplitView.Subviews.Length >= 2)
				{
					var contentView = layoutOverlappingNavigationSplitView.Subviews[1];
					contentView.Frame = new CGRect(contentView.Frame.X, contentView.Frame.Y, 0, contentView.Frame.Height);
					layoutOverlappingNavigationSplitView.AdjustSubviews();
				}
			}
		}

		/// <summary>
		/// In overlapping mode the floating pane hides as soon as it loses focus, and the option is
		/// updated to match.
		/// </summary>
		private void FloatingNavigationView_DidLoseFocus(object sender, EventArgs e)
		{
			if (OptionManager.Options.UseOverlappingNavigation)
			{
				HideNavigation();
				OptionManager.Options.ShowSessionSectionPane = false;
			}
		}

		/// <summary>
		/// When the selected item is a connection open in an embedded tab and no group is selected,
		/// that tab is focused if AutoFocusTabOnItemSelect is set, and the dashboard is left alone.
		/// Otherwise the dashboard is focused when both dashboard options are on.
		/// </summary>
		private void FocusSelectedConnection()
		{
			if (CurrentConnectionModel != null)
			{
				if (OpenedConnectionManager.IsOpenedEmbedded(CurrentConnectionModel.Connection) && !IsGroupSelected)
				{
					if (OptionManager.Options.AutoFocusTabOnItemSelect)
					{
						OpenedConnectionManager.Focus(CurrentConnectionModel.Connection.ID, CurrentConnectionModel.Connection.ConnectionType, CurrentConnectionModel.Connection.GroupMain);
					}

					return;
				}
			}

			if (OptionManager.Options.AutoFocusDashboard && OptionManager.Options.ShowDashboardSectionPane)
			{
				EmbeddedViewManager.FocusDashboard();
			}
		}

		/// <summary>
		/// If the app is unlocked when the window shows, the unlock path runs at once; otherwise it
		/// waits for the login view's unlock event.
		/// </summary>
		private void MainWindowController_OnWindowShown(object sender, EventArgs e)
		{
			MainFormShown = true;
			LogManager.LogDebug("Main window shown", DebugLevel.Info, false);

			if (!Kernel.LockService.IsLocked)
			{
				ApplicationLoginViewController_OnApplicationDidUnlock(sender, e);
				return;
			}

			applicationLoginViewController.OnApplicationDidUnlock += ApplicationLoginViewController_OnApplicationDidUnlock;
		}

		/// <summary>
		/// Unsubscribes first so it runs only once. It starts idle tracking, checks registration,
		/// may start a background update check, then schedules the first load 0.05 s later.
		/// </summary>
		private void ApplicationLoginViewController_OnApplicationDidUnlock(object sender, EventArgs e)
		{
			applicationLoginViewController.OnApplicationDidUnlock -= ApplicationLoginViewController_OnApplicationDidUnlock;

			ApplicationIdleTimer.ApplicationIdle += ApplicationIdleTimer_ApplicationIdle;
			ApplicationIdleTimer.Start();

			MainFormManager.CheckRegistration();

			if (OptionManager.Options.CheckForUpdateAtStartup && !OptionManager.Options.DisableAutoUpdate)
			{
				Kernel.UpdateService.CheckForUpdateInBackground();
			}

			// The selector string must match the Export name on FirstLoad_Tick.
			_firstLoadTimer = NSTimer.CreateScheduledTimer(0.05, this, new Selector("tmFirstLoad_Tick"), null, false);
		}

		/// <summary>
		/// Runs the before, main and after first-load steps in order. Any exception is logged, and
		/// the timer is always invalidated.
		/// </summary>
		[Export("tmFirstLoad_Tick")]
		private void FirstLoad_Tick()
		{
			try
			{
				BeforeFirstLoad();
				DoFirstLoad();
				AfterFirstLoad_Tick();
			}
			catch (Exception e)
			{
				LogManager.LogDebug(e, false, true);
			}
			finally
			{
				_firstLoadTimer.Invalidate();
				_firstLoadTimer = null;
			}
		}

		private void ShowDashboard()
		{
			SetDashboardState(NSCellStateValue.On);
			EmbeddedViewManager.OpenDashboard(this);
		}

		private void HideDashboard()
		{
			SetDashboardState(NSCellStateValue.Off);
			EmbeddedViewManager.CloseDashboard();
		}

		/// <summary>
		/// The ribbon state and the menu text both follow the state: Off offers "show", On offers
		/// "hide".
		/// </summary>
		private void SetDashboardState(NSCellStateValue state)
		{
			DecoratorManager.RibbonControlDecorator.DashboardState = state;
			GlobalManager.MainMenuManager.MnuToggleDashboard.Text = state == NSCellStateValue.Off ? UIResources.mnuShowDashboard : UIResources.mnuHideDashboard;
		}

		/// <summary>
		/// The menu starts empty; its delegate fills it each time it updates.
		/// </summary>
		private void InitializeContextMenu(NavigationViewController sender)
		{
			ConnectionContextMenu = new NSMenu();
			ConnectionContextMenu.Delegate = new ConnectionContextMenuDelegate(sender);
		}

		/// <summary>
		/// Builds the ribbon layout. layoutRibbonBar holds a 24-point footer at the bottom and,
		/// above it, a horizontal split view with the ribbon over the docked split view. The
		/// selected ribbon page title is read before the ribbon is recreated and reselected at the
		/// end.
		/// </summary>
		private void InitializeLayout()
		{
			var selectedPageTitle = _ribbonView?.SelectedPage?.Title;

			this.Window.ContentView = new BaseColoredView(this.Window.ContentView.Frame) { BackgroundColor = NSColor.WindowBackground };
			this.Window.ContentView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
			this.Window.StyleMask = NSWindowStyle.Titled | NSWindowStyle.Closable | NSWindowStyle.Miniaturizable | NSWindowStyle.Resizable;
			this.Window.BackgroundColor = NSColor.WindowBackground;

			_ribbonView = new RibbonView();
			// The ribbon starts 94 points high; LayoutSplitContainerDelegate keeps that height
			// when the split view resizes.
			_ribbonView.Frame = new CGRect(0, this.Window.ContentView.Frame.Height - 24, this.Window.ContentView.Frame.Width, 94);
			_ribbonView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin;
			_ribbonView.Initialize();

			layoutRibbonBar = new BaseView(new CGRect(new CGPoint(0, 0), this.Window.ContentView.Frame.Size));
			layoutRibbonBar.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;

			windowFooter = new WindowFooter();
			windowFooter.Frame = new CGRect(0, 0, layoutRibbonBar.Frame.Width, 24);
			windowFooter.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin;
			windowFooter.Initialize();

			layoutRibbonSplitView = new BaseSplitView();
			// The split view starts at y = 24, above the footer; an 800-point-high bar gives it
			// 776 points.
			layoutRibbonSplitView.Frame = new CGRect(0, 24, layoutRibbonBar.Frame.Width, layoutRibbonBar.Frame.Height - 24);
			layoutRibbonSplitView.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
			layoutRibbonSplitView.IsVertical = false;
			layoutRibbonSplitView.DividerStyle = NSSplitViewDividerStyle.Thin;
			layoutRibbonSplitView.Delegate = new LayoutSplitContainerDelegate();
			layoutRibbonSplitView.AddSubview(_ribbonView);
			layoutRibbonSplitView.AddSubview(layoutNormalNavigationSplitView);

			layoutRibbonBar.AddSubview(layoutRibbonSplitView);
			layoutRibbonBar.AddSubview(windowFooter);

			DecoratorManager.FilterControlDecorator.Initialize();

			this.Window.ContentView.AddSubview(mainContentView);

			// Chooses between this ribbon layout and the plain split view layout, and sets the
			// window style.
			ReinitializeWindow();

			DecoratorManager.RibbonControlDecorator.Initialize(_ribbonView);
			DecoratorManager.StatusBarControlDecorator.Initialize(this.Window, windowFooter);

			// Reselects the page that was open before, only when the ribbon is enabled.
			if (!Kernel.OptionService.DisableRibbonMac && _ribbonView != null)
			{
				_ribbonView.SelectPage(selectedPageTitle);
			}
		}

		/// <summary>
		/// With the footer enabled but zero height, the footer is set to 24 points and the split
		/// view moved above it. With the footer disabled but showing, the footer is set to 0 and
		/// the split view fills the bar. Otherwise the frames stay as they are.
		/// </summary>
		private void StatusBarInitialization()
		{
			if (windowFooter.Frame.Height <= 0 && !Kernel.OptionService.DisableFooterMac)
			{
				windowFooter.Frame = new CGRect(0, 0, layoutRibbonBar.Frame.Width, 24);
				layoutRibbonSplitView.Frame = new CGRect(0, 24, layoutRibbonBar.Frame.Width, layoutRibbonBar.Frame.Height - 24);
				return;
			}

			if (windowFooter.Frame.Height > 0 && Kernel.OptionService.DisableFooterMac)
			{
				windowFooter.Frame = new CGRect(0, 0, layoutRibbonBar.Frame.Width, 0);
				layoutRibbonSplitView.Frame = new CGRect(0, 0, layoutRibbonBar.Frame.Width, layoutRibbonBar.Frame.Height);
			}
		}

		/// <summary>
		/// Applies the saved navigation width and origin to the active mode's navigation view and
		/// to the floating window. The saved tab X and width go to mainViewView, with Y at 0 and
		/// its current height kept. Nothing changes without a saved layout.
		/// </summary>
		private void RestoreLayout()
		{
			var splitViewsSavePosition = LayoutManager.LoadLayout<SplitViewsSavePosition>();
			if (splitViewsSavePosition == null)
			{
				return;
			}

			var navigationView = OptionManager.Options.UseOverlappingNavigation ? layoutOverlappingNavigationSplitView.Subviews[0] : layoutNormalNavigationSplitView.Subviews[0];
			var frame = navigationView.Frame;
			frame.Width = splitViewsSavePosition.ConnectionTreeWidth;
			frame.X = splitViewsSavePosition.ConnectionTreeX;
			frame.Y = splitViewsSavePosition.ConnectionTreeY;
			navigationView.Frame = frame;

			floatingNavigationView.SetFrame(new CGRect(floatingNavigationView.Frame.X, floatingNavigationView.Frame.Y, frame.Width, frame.Height), false);

			frame = mainViewView.Frame;
			frame.Width = splitViewsSavePosition.TabContainerWidth;
			frame.Height = mainViewView.Frame.Height;
			frame.X = splitViewsSavePosition.TabContainerX;
			frame.Y = 0;
			mainViewView.Frame = frame;
		}

		/// <summary>
		/// Off means hidden. It updates the pane flag, the ribbon state, the menu text and the
		/// toolbar toggles whose identifiers start with the listed prefixes.
		/// </summary>
		private void SetNavMenuState(NSCellStateValue state, bool enabled = true)
		{
			DecoratorManager.NavBarControlDecorator.NavigationViewController.NavigationPaneHidden = state == NSCellStateValue.Off;
			DecoratorManager.RibbonControlDecorator.NavigationState = state;
			GlobalManager.MainMenuManager.MnuToggleNavigation.Text = state != NSCellStateValue.Off ? UIResources.mnuHideNavigation : UIResources.mnuShowNavigation;

			if (ribbonToolbar != null)
			{
				// ToArray fixes the matching items before any are changed.
				foreach (var item in ribbonToolbar.Items.Where(i => i.Identifier.StartsWith("ToolbarNavigationToggle")).ToArray())
				{
					var segmentedControl = item.View as NSSegmentedControl;
					if (segmentedControl != null)
					{
						segmentedControl.SetSelected(state == NSCellStateValue.On, 0);
						segmentedControl.SetEnabled(enabled, 0);
					}
				}
			}

			if (toolBar != null)
			{
				foreach (var item in toolBar.Items.Where(i => i.Identifier.StartsWith("RibbonNavigationToggle")).ToArray())
				{
					var button = item.View as NSButton;
					if (button != null)
					{
						button.State = state;
						button.Enabled = enabled;
					}
				}
			}
		}

		/// <summary>
		/// Runs on a System.Timers thread and writes the backing field directly, so the setter does
		/// not restart the timer.
		/// </summary>
		private void _searchOrFocusDelayTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			_searchOrFocusDelayTimer.Stop();
			_executeSearchOrFocus = false;
		}

		/// <summary>
		/// Closes each top-level window that is visible or miniaturized, skipping child windows,
		/// sheets and the main window. BaseWindow instances are marked Locked first, and each
		/// window is recorded with its miniaturized state.
		/// </summary>
		private void HideChildWindows()
		{
			foreach (var window in NSApplication.SharedApplication.GetOrderedWindows())
			{
				if (window.ParentWindow != null || window.IsSheet || window is MainWindow)
				{
					continue;
				}

				if (!window.IsVisible && !window.IsMiniaturized)
				{
					continue;
				}

				_hiddenChildWindows.Add((window, window.IsMiniaturized));

				var baseWindow = window as BaseWindow;
				if (baseWindow != null)
				{
					baseWindow.Locked = true;
				}

				window.Close();
			}
		}

		/// <summary>
		/// Windows that were miniaturized are ordered back and miniaturized again; the rest are
		/// ordered front. The list is emptied afterwards.
		/// </summary>
		private void ShowChildWindows()
		{
			foreach (var hiddenWindow in _hiddenChildWindows)
			{
				var baseWindow = hiddenWindow.window as BaseWindow;
				if (baseWindow != null)
				{
					baseWindow.Locked = false;
				}

				if (hiddenWindow.miniaturized)
				{
					hiddenWindow.window.OrderBack(this);
					hiddenWindow.window.Miniaturize(this);
				}
				else
				{
					hiddenWindow.window.OrderFront(this);
				}
			}

			_hiddenChildWindows.Clear();
		}

		/// <summary>
		/// Every observed change restarts the debounce. A ViewMode change on
		/// NavigationViewController does not request focus; all other changes do.
		/// </summary>
		private void NavigationConnectionListSelectionDidChange(string keyPath, NSObject ofObject, NSDictionary change)
		{
			if (ofObject == NavigationViewController)
			{
				_focusOnSelectionChange = keyPath != "ViewMode";
			}
			else
			{
				_focusOnSelectionChange = true;
			}

			StartRefreshTimer();
		}

		private void LayoutChanged(string keyPath, NSObject ofObject, NSDictionary change)
		{
			// A true new value for the observed Visible key sets the navigation state Off, and
			// false sets it On.
			SetNavMenuState(((NSNumber)change[AppkitConstants.NSKeyValueChangeNewKey]).BoolValue ? NSCellStateValue.Off : NSCellStateValue.On, true);
			StartRefreshTimer();
		}

		/// <summary>
		/// Stop then Start restarts the 100 ms interval, so a burst of changes leads to one
		/// RefreshSelection, 100 ms after the last. Ignored while disabled.
		/// </summary>
		private void StartRefreshTimer()
		{
			if (IsDisableRefreshTimer)
			{
				return;
			}

			refreshTimer.Stop();
			_shouldSetControlStates = !IsDisableSetControlStates;
			refreshTimer.Start();
		}

		private void refreshTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Stopped so it fires only once; RefreshSelection is passed to
			// Kernel.UIService.Invoke.
			refreshTimer.Stop();
			Kernel.UIService.Invoke(new Action(RefreshSelection));
		}

		/// <summary>
		/// Copies the source's current model into CurrentConnectionModel, which raises KVO, and
		/// announces the change. It then focuses the selection unless the node-only flag is set or
		/// no focus was requested; both flags are reset in finally.
		/// </summary>
		private void RefreshSelection()
		{
			using (new SetControlStatesDisabler(_shouldSetControlStates))
			{
				try
				{
					// When nothing was and nothing is selected, the dashboard's control states are
					// refreshed.
					if (CurrentConnectionModel == null && NavigationViewController.CurrentConnectionSource.CurrentConnectionModel == null)
					{
						if (EmbeddedViewManager.FreEmbeddedDashboard != null)
						{
							EmbeddedViewManager.FreEmbeddedDashboard.SetControlStates();
						}
					}

					CurrentConnectionModel = NavigationViewController.CurrentConnectionSource.CurrentConnectionModel;
					ConnectionManager.InvokeConnectionChanged();

					if (!_nodeSelectionOnly && _focusOnSelectionChange)
					{
						FocusSelectedConnection();
					}
				}
				finally
				{
					_nodeSelectionOnly = false;
					_focusOnSelectionChange = false;
				}
			}
		}

		private void SetControlStatesTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Disabled while Tick is handed to ThreadManager.Invoke and re-enabled in finally,
			// which starts a fresh 500 ms interval.
			_setControlStatesTimer.Enabled = false;
			try
			{
				ThreadManager.Invoke(new Action(Tick), false, false);
			}
			finally
			{
				_setControlStatesTimer.Enabled = true;
			}
		}

		private void LayoutSplitView_DidResize(object sender, EventArgs e)
		{
			// Every resize of the docked split view saves the layout.
			SaveLayout();
		}

		private void LayoutOverlapingSplitView_DidResize(object sender, EventArgs e)
		{
			// Every resize of the overlapping split view saves the layout.
			SaveLayout();
		}

		#endregion
	}

	#endregion

	#region Delegate

	public partial class MainWindowController : BaseWindowController, IMainFormMac
	{
		/// <summary>
		/// Supplies the connection context menu on demand from ContextMenuManager, judging the
		/// selection through the given navigation controller.
		/// </summary>
		private class ConnectionContextMenuDelegate : NSMenuDelegate
		{
			private readonly NavigationViewController _owner;

			public ConnectionContextMenuDelegate(NavigationViewController owner)
			{
				_owner = owner;
			}

			public override void MenuWillHighlightItem(NSMenu menu, NSMenuItem item)
			{

			}

			/// <summary>
			/// When nothing is selected, or exactly one root node (no parent) is selected, the
			/// clicked row is selected so the menu acts on it. Several selected nodes are left as
			/// they are.
			/// </summary>
			public override void MenuWillOpen(NSMenu menu)
			{
				ContextMenuManager.RefreshSessionTools();

				if (_owner.CurrentConnectionSource.CurrentConnections.Length == 0 ||
					(_owner.CurrentConnectionSource.CurrentSelectedNodes != null &&
					_owner.CurrentConnectionSource.CurrentSelectedNodes.Length == 1 &&
					_owner.CurrentConnectionSource.CurrentSelectedNodes[0] != null &&
					_owner.CurrentConnectionSource.CurrentSelectedNodes[0].ParentNode == null))
				{
					if (_owner.CurrentConnectionSource.CurrentSelectedNodes == null || _owner.CurrentConnectionSource.CurrentSelectedNodes.Length <= 1)
					{
						_owner.CurrentConnectionSource.SelectClickedRow();
					}
				}

			}

			/// <summary>
			/// Rebuilds every item each time: clears the menu, refreshes states, then adds
			/// ContextMenuManager's menus cast to ToolStripMenuItem.
			/// </summary>
			public override void NeedsUpdate(NSMenu menu)
			{
				menu.RemoveAllItems();

				ContextMenuManager.SetControlStates();

				ContextMenuManager.Menus.ForEach(t => menu.AddItem((ToolStripMenuItem)t));
			}
		}

		/// <summary>
		/// Keeps the docked divider at least 50 points from each side of the window. Only the
		/// navigation pane can collapse, and only the tab area takes up window resizes.
		/// </summary>
		private class LayoutNormalNavigationDelegate : BaseSplitViewDelegate
		{
			private readonly MainWindowController _owner;

			public LayoutNormalNavigationDelegate(MainWindowController owner)
			{
				_owner = owner;
			}

			public override bool CanCollapse(NSSplitView splitView, NSView subview)
			{
				return subview == splitView.Subviews[0];
			}

			public override nfloat ConstrainSplitPosition(NSSplitView splitView, nfloat proposedPosition, nint subviewDividerIndex)
			{
				// Example: a drag to 30 points is held at 50.
				if (proposedPosition < MIN_CONNECTION_TREE_WIDTH)
				{
					return MIN_CONNECTION_TREE_WIDTH;
				}
				return proposedPosition;
			}

			public override nfloat SetMaxCoordinateOfSubview(NSSplitView splitView, nfloat proposedMaximumPosition, nint subviewDividerIndex)
			{
				// For a content view 1024 wide, the divider can move at most to 974.
				return _owner.Window.ContentView.Bounds.Width - MIN_CONNECTION_TREE_WIDTH;
			}

			public override nfloat SetMinCoordinateOfSubview(NSSplitView splitView, nfloat proposedMinimumPosition, nint subviewDividerIndex)
			{
				return MIN_CONNECTION_TREE_WIDTH;
			}

			public override bool ShouldAdjustSize(NSSplitView splitView, NSView view)
			{
				return view == _owner.mainViewView;
			}

			public override bool ShouldCollapseForDoubleClick(NSSplitView splitView, NSView subview, nint doubleClickAtDividerIndex)
			{
				return doubleClickAtDividerIndex == 0; //bug in xamarin.mac overlaping this method with override nfloat ConstrainMinCoordinate(NSSplitView splitView, nfloat proposedMin, nint index)
			}
		}

		/// <summary>
		/// Returns an empty hit area, so the ribbon divider cannot be dragged; Resize keeps the
		/// ribbon's height fixed.
		/// </summary>
		private class LayoutSplitContainerDelegate : NSSplitViewDelegate
		{
			public LayoutSplitContainerDelegate()
			{
			}

			public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
			{
				return CGRect.Empty;
			}

			/// <summary>
			/// The first subview keeps its height and the second gets the rest. Example: bounds 800
			/// high, first 94, divider 1 give the second 705 at y = 95 and the first 94 at y = 0.
			/// </summary>
			public override void Resize(NSSplitView splitView, CGSize oldSize)
			{
				var rect = splitView.Bounds;
				var one = splitView.Subviews[0];
				var two = splitView.Subviews[1];

				nfloat originalOnHeight = one.Bounds.Size.Height;

				rect.Height = rect.Size.Height - (originalOnHeight + splitView.DividerThickness);
				rect.Y = rect.Y + originalOnHeight + splitView.DividerThickness;
				two.Frame = rect;

				rect.Height = originalOnHeight;
				rect.Y = 0;
				one.Frame = rect;

			}
		}

		/// <summary>
		/// Returns the same empty divider hit area for the overlapping split view.
		/// </summary>
		private class LayoutOverlappingDelegate : BaseSplitViewDelegate
		{
			public LayoutOverlappingDelegate()
			{
			}
			public override CGRect GetEffectiveRect(NSSplitView splitView, CGRect proposedEffectiveRect, CGRect drawnRect, nint dividerIndex)
			{
				return CGRect.Empty;
			}

		}

		/// <summary>
		/// Tab window that makes toolbar changes observable and can refuse focus to the search
		/// popover. Close requests go to the tab container, and a click focuses the tab container
		/// under it.
		/// </summary>
		public class MainWindow : TabWindow
		{
			public MainWindow()
			{
			}

			public MainWindow(NSCoder coder)
				: base(coder)
			{
			}

			public MainWindow(NSObjectFlag t)
				: base(t)
			{
			}

			public MainWindow(IntPtr handle)
				: base(handle)
			{
			}

			public MainWindow(CGRect contentRect, NSWindowStyle windowStyle, NSBackingStore bufferingType, bool deferCreation) : base(contentRect, windowStyle, bufferingType, deferCreation)
			{

			}

			/// <summary>
			/// Wrapped in WillChangeValue/DidChangeValue so that observers of "toolbar" see every
			/// assignment.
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
			/// Refuses focus only in one case: the view is in another window, not the first
			/// responder's or the current event's window, that window's content is the search
			/// result view, and the filter does not allow the popover to take focus. All other
			/// cases go to the base.
			/// </summary>
			public override bool MakeFirstResponder(NSResponder responder)
			{
				if (responder != FirstResponder && responder is NSView)
				{
					var window = ((NSView)responder).Window;
					NSWindow fwindow = null;
					var frfirst = FirstResponder;
					if (frfirst is NSWindow)
						fwindow = frfirst as NSWindow;
					else if (frfirst is NSView)
						fwindow = ((NSView)frfirst).Window;

					if (window != null && window != this && window != fwindow)
					{
						if (CurrentEvent().Window != window)
						{
							if (window.ContentView == DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.View)
							{
								if (!DecoratorManager.FilterControlDecorator.ConnectionFilter.PopoverCanBecomeFirstResponder)
								{
									return false;
								}
							}
						}
					}
				}

				return base.MakeFirstResponder(responder);

			}

			[Export("orderOutForDrag:")]
			public void OrderOutForDrag(NSObject sender)
			{

			}

			/// <summary>
			/// Closing goes through the tab container instead of closing the window directly.
			/// </summary>
			public override void PerformClose(NSObject sender)
			{
				((MainWindowController)this.WindowController).SplitableTabContainerViewController.PerformClose(sender);
			}

			/// <summary>
			/// On each mouse-down, walks up from the hit view to the nearest TabContainerView and
			/// focuses it before normal dispatch.
			/// </summary>
			public override void SendEvent(NSEvent theEvent)
			{
				if (theEvent.Type == NSEventType.LeftMouseDown || // normal click
					theEvent.Type == NSEventType.RightMouseDown || // contextual click
					theEvent.Type == NSEventType.OtherMouseDown) // for example click on toolbar
				{
					var hit = ContentView.HitTest(theEvent.LocationInWindow);
					if (hit != null)
					{
						var parent = hit;
						while (!(parent is TabContainerView || parent == null))
						{
							parent = parent.Superview;
						}

						if (parent != null)
						{
							((TabContainerView)parent).Focus();
						}
					}
				}

				base.SendEvent(theEvent);
			}



			/// <summary>
			/// Menu action that focuses the global search field when one exists.
			/// </summary>
			[Export("findInDataSource:")]
			private void FindInDataSource(NSObject sender)
			{
				if (GlobalManager.SearchField != null)
				{
					GlobalManager.SearchField.Focus();

				}
			}

			/// <summary>
			/// Menu action that brings the shared quick-find window forward and makes it key.
			/// </summary>
			[Export("findQuickly:")]
			private void FindQuickly(NSObject sender)
			{
				FindQuicklyWindow.SharedFindQuicklyWindow.MakeKeyAndOrderFront(sender);
			}


		}
	}

	#endregion
}
