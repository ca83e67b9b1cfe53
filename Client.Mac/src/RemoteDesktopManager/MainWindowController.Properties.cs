/*
 * Holds the main window controller's state and the read-only views it offers over the navigation
 * pane and the tab area. Most connection properties forward to the navigation controller's current
 * connection source through null-conditional chains. Before LoadWindow builds the navigation view,
 * they yield null, false, an empty array or the enum default. Two counters gate the selection
 * refresh timer and control-state updates. A lazily created 500 ms timer clears the
 * search-or-focus flag some time after it is set.
 */
using System.Collections.Generic;
using AppKit;
using Client;
using Client.Controls;
using Client.Scaffolds;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Decorators;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using Timer = System.Timers.Timer;

namespace RemoteDesktopManager
{
	#region Properties

	public partial class MainWindowController : BaseWindowController, IMainFormMac, IMainForm, IForm, IConnectionSource, IFilter, IConnectionSourceMac, IFormMac, ITabHost, ISplitableForm
	{
		#region Fields

		/// <summary>
		/// Lower bound in points for the navigation pane width. The docked split-view delegate
		/// clamps divider drags to it, and InitSplitView gives a zero-width pane this width.
		/// </summary>
		private const float MIN_CONNECTION_TREE_WIDTH = 50f;

		private NSView layoutSplitContainer;
		private RDMBaseView mainContentView;
		private ConnectionModel _currentConnectionModel;
		/// <summary>
		/// Nesting counter: DisableRefreshTimer increments it and EnableRefreshTimer decrements it,
		/// clamping at zero. Any positive value makes StartRefreshTimer return without starting the
		/// debounce.
		/// </summary>
		private int _disableRefreshTimerCounter;
		/// <summary>
		/// Nesting counter for SetControlStates, paired the same way: DisableSetControlStates
		/// increments it and EnableSetControlStates decrements it. Any positive value makes
		/// SetControlStates return at once.
		/// </summary>
		private int _disableSetControlStatesCounter;
		private bool _isLoaded;
		/// <summary>
		/// False until RefreshAllConnectionView has done one full load. This forces a full reload
		/// the first time even when RefreshConnections reports no change, and
		/// ResetFirstLoadedConnections clears it again.
		/// </summary>
		private bool _firstLoadedConnections;
		/// <summary>
		/// One-shot timer scheduled after unlock; FirstLoad_Tick invalidates it and sets it to null
		/// whether or not loading succeeded.
		/// </summary>
		private NSTimer _firstLoadTimer;
		private FloatingTreeWindow floatingNavigationView;
		private WindowFooter windowFooter;
		private Timer _searchOrFocusDelayTimer;
		private NSSplitView layoutRibbonSplitView;
		private NSView layoutRibbonBar;
		private NavigationViewController NavigationViewController;
		private NotificationsWindowController _notificationWindowController;
		/// <summary>
		/// Set when the navigation tab bar must be rebuilt while the pane is hidden. ShowNavigation
		/// replays UpdateNavigationTabLocation and then clears the flag.
		/// </summary>
		private bool _navigationTabLocationPending;
		/// <summary>
		/// Makes the next RefreshSelection skip focusing the selected connection.
		/// SelectConnectionNodeOnly sets it, and every RefreshSelection resets it in its finally
		/// block.
		/// </summary>
		private bool _nodeSelectionOnly;
		/// <summary>
		/// Ribbon option value applied by the last ReinitializeWindow. When the current option
		/// differs, ReinitializeWindow leaves full screen before it changes the style.
		/// </summary>
		private bool _oldDisableRibbonMac;
		private NSToolbar toolBar;
		private RibbonView _ribbonView;
		/// <summary>
		/// Set by the selection observers. It tells RefreshSelection whether to focus the selected
		/// connection's tab or the dashboard.
		/// </summary>
		private bool _focusOnSelectionChange;
		private RDMSplitView layoutNormalNavigationSplitView;
		private RDMSplitView layoutOverlappingNavigationSplitView;
		private NSView mainViewView;
		private NSToolbar ribbonToolbar;
		private bool _disableRefresh = false;
		private readonly ApplicationLoginViewController applicationLoginViewController = new ApplicationLoginViewController();
		/// <summary>
		/// Windows that HideChildWindows closed on lock, each with its miniaturized flag, so that
		/// ShowChildWindows can restore them and then clear the list.
		/// </summary>
		private readonly List<(NSWindow window, bool miniaturized)> _hiddenChildWindows = new List<(NSWindow window, bool miniaturized)>();
		/// <summary>
		/// Debounces selection changes: each StartRefreshTimer restarts this 100 ms timer, so
		/// RefreshSelection runs once after the last change in a burst.
		/// </summary>
		private readonly Timer refreshTimer = new Timer(100);
		private readonly NSView layoutSplitContent = new NSView();
		/// <summary>
		/// The interval is set to 500 ms in InitializeTimers. The timer is only enabled at the end
		/// of AfterFirstLoad_Tick, and from then on it drives Tick.
		/// </summary>
		private readonly Timer _setControlStatesTimer = new Timer();
		/// <summary>
		/// Taken in StartRefreshTimer as whether control-state updates were enabled at that moment,
		/// and passed to the SetControlStatesDisabler in RefreshSelection.
		/// </summary>
		private bool _shouldSetControlStates = true;

		#endregion

		#region Properties

		public override IForm ActiveMdiChild
		{
			get
			{
				// Null before LoadWindow creates the tab container, or when no container is
				// active.
				if (SplitableTabContainerViewController == null || SplitableTabContainerViewController.ActiveTabContainer == null)
				{
					return null;
				}
				// The cast expects the active tab view to implement IForm; any other view makes it
				// throw InvalidCastException.
				return (IForm)SplitableTabContainerViewController.ActiveTabContainer.ActiveTabView;
			}
		}

		public override NSButton ActiveMdiChildButton
		{
			get
			{
				if (SplitableTabContainerViewController == null || SplitableTabContainerViewController.ActiveTabContainer == null)
				{
					return null;
				}
				return SplitableTabContainerViewController.ActiveTabContainer.ActiveTabButton;
			}
		}

		public NSMenu ConnectionContextMenu { get; private set; }

		/// <summary>
		/// Exported for key-value observing. The WillChangeValue/DidChangeValue pair notifies bound
		/// Cocoa observers on every set, even when the value does not change.
		/// </summary>
		[Export("currentConnectionModel")]
		public ConnectionModel CurrentConnectionModel
		{
			get { return _currentConnectionModel; }
			set
			{
				WillChangeValue("currentConnectionModel");
				_currentConnectionModel = value;
				DidChangeValue("currentConnectionModel");
			}
		}

		public ConnectionRootType RootType
		{
			get
			{
				// Falls back to the enum's default value when no navigation controller or
				// connection source exists yet.
				return NavigationViewController?.CurrentConnectionSource?.RootType ?? default(ConnectionRootType);
			}
		}

		public override IEnumerable<IForm> MdiChildren
		{
			get
			{
				// Lazily yields only the tab views that implement IForm, in TabViews order.
				// GetTabPageIndex counts positions in this same order.
				foreach (var view in SplitableTabContainerViewController.TabViews)
				{
					if (view is IForm)
					{
						yield return (IForm)view;
					}
				}
			}
		}

		public string Filter
		{
			// The filter text lives on the connection filter decorator; this controller keeps no
			// copy of its own.
			get { return DecoratorManager.FilterControlDecorator.ConnectionFilter.Filter; }
			set { DecoratorManager.FilterControlDecorator.ConnectionFilter.Filter = value; }
		}

		public string FilterText
		{
			get { return Filter; }
		}

		public Connection CurrentFocusedConnection
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.CurrentFocusedConnection;
			}
		}

		public string CurrentGroup
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.CurrentGroup;
			}
		}

		public Connection CurrentGroupConnection
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.CurrentGroupConnection;
			}
		}

		public Connection CurrentConnectionWithGroup
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.CurrentConnectionWithGroup;
			}
		}

		public Connection CurrentConnection
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.CurrentConnection;
			}
		}

		public Connection[] CurrentConnections
		{
			get
			{
				// Yields an empty array rather than null, so callers can enumerate it without a
				// check.
				return NavigationViewController?.CurrentConnectionSource?.CurrentConnections ?? new Connection[0];
			}
		}

		public Connection[] CurrentConnectionsWithGroups
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.CurrentConnectionsWithGroups ?? new Connection[0];
			}
		}

		public ITreeListNode[] CurrentSelectedNodes
		{
			get
			{
				// Unlike CurrentConnections, this passes null straight through when no source
				// exists.
				return NavigationViewController?.CurrentConnectionSource?.CurrentSelectedNodes;
			}
		}

		public ITreeConnectionSource CurrentAllConnectionTree
		{
			get
			{
				if (NavigationViewController == null || NavigationViewController?.NavigationTreeViewController == null)
				{
					return null;
				}
				return NavigationViewController?.NavigationTreeViewController.ConnectionTreeViewController;
			}
		}

		public ITreeConnectionSource TreeSource
		{
			get
			{
				// Only the all-connections view mode exposes a tree source; every other mode
				// returns null.
				if (Kernel.UIService.ViewMode == ViewMode.AllConnection)
				{
					if (NavigationViewController == null || NavigationViewController.NavigationTreeViewController == null)
					{
						return null;
					}
					return NavigationViewController.NavigationTreeViewController.ConnectionTreeViewController;
				}
				return null;
			}
		}

		public bool ExecutingFirstLoad
		{
			get
			{
				return MainFormManager.ExecutingFirstLoad;
			}
			set
			{
				MainFormManager.ExecutingFirstLoad = value;
			}
		}

		public bool IsLocked
		{
			get
			{
				// True while the login view is the child shown in mainContentView, which Lock puts
				// there and Unlock takes away.
				return layoutSplitContainer != null && applicationLoginViewController != null && mainContentView.ChildView == applicationLoginViewController.View;
			}
		}

		public string Title
		{
			get
			{
				return Window.Title;
			}

			set
			{
				Window.Title = value;
			}
		}

		public bool Loading
		{
			get
			{
				return NavigationViewController?.CurrentConnectionSource?.Loading ?? false;
			}
		}

		public bool UseSilentRefresh { get; set; } = false;

		protected bool DisableRefresh
		{
			get { return _disableRefresh; }
			set { _disableRefresh = value; }
		}

		public bool IsGroupSelected
		{
			get
			{
				// False when there is no navigation controller or no current source; otherwise the
				// source decides.
				return NavigationViewController == null || NavigationViewController?.CurrentConnectionSource == null ? false : NavigationViewController.CurrentConnectionSource.IsGroupSelected;
			}
		}

		public SplitableTabContainerViewController SplitableTabContainerViewController { get; private set; }

		public SplitableTabContainerViewController SplitableTabContainer
		{
			get { return SplitableTabContainerViewController; }
		}

		public bool IsConnectionRootSelected
		{
			get
			{
				return NavigationViewController == null || NavigationViewController?.CurrentConnectionSource == null ? false : NavigationViewController.CurrentConnectionSource.IsConnectionRootSelected;
			}
		}

		protected bool IsDisableRefreshTimer
		{
			get
			{
				return _disableRefreshTimerCounter > 0;
			}
		}

		protected bool IsDisableSetControlStates
		{
			get
			{
				return _disableSetControlStatesCounter > 0;
			}
		}

		private bool _executeSearchOrFocus = false;

		/// <summary>
		/// Setting true starts a 500 ms timer whose handler resets the backing field to false.
		/// While the flag is true, ShowNavigation does not show the floating pane. Setting false
		/// does not stop a timer that is already running.
		/// </summary>
		private bool ExecuteSearchOrFocus
		{
			get { return _executeSearchOrFocus; }
			set
			{
				if (_searchOrFocusDelayTimer == null)
				{
					// Created on the first set, so the Elapsed handler is attached only once.
					_searchOrFocusDelayTimer = new Timer(500);
					_searchOrFocusDelayTimer.Elapsed += _searchOrFocusDelayTimer_Elapsed;
				}

				_executeSearchOrFocus = value;
				if (_executeSearchOrFocus)
				{
					_searchOrFocusDelayTimer.Start();
				}
			}
		}

		#endregion
	}

	#endregion
}
