/*
 * Hosts the navigation pane: a borderless tab view with one page per navigation mode, each backed
 * by a child controller created with the instance. InitializeTabPages rebuilds two parallel lists,
 * tab pages and view modes, in the same order, so one index names the same entry in both lists and
 * in _tabs. The private vault entry exists only while Kernel.PrivateConnectionService reports
 * support. LoadView has to run before the index or mode properties are read, because they index
 * the mode list. ReloadViews brings the tabs back in line when vault support changes, and
 * RefreshSearchFieldPosition places the connection filter field above or below the tabs.
 */
using AppKit;
using CoreGraphics;
using Daldevel.MMTabBar;
using static Daldevel.RemoteDesktopManager.Decorators.DecoratorManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Business;
using Foundation;
using System;
using System.Collections.Generic;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Action = System.Action;

namespace Daldevel.RemoteDesktopManager
{
	public class NavigationViewController : BaseViewController
	{
		#region Fields

		/// <summary>
		/// Index into _viewModeList, and therefore also into _tabPageList and the tab items; it
		/// starts at 0, which is Tree once the lists are built.
		/// </summary>
		private int _currentViewModeIndex;
		private bool _navigationPaneHidden;

		/// <summary>
		/// Field initializers run under every constructor, so all five child controllers exist
		/// before LoadView asks for their views.
		/// </summary>
		private readonly NavigationFavoriteViewController _navigationFavoriteViewController = new NavigationFavoriteViewController();
		private readonly NavigationSELROVIAViewController _navigationSelroviaViewController = new NavigationSELROVIAViewController();
		private readonly NavigationOpenedSessionsViewController _navigationOpenedSessionsViewController = new NavigationOpenedSessionsViewController();
		private readonly NavigationPersonalConnectionTreeViewController _navigationPersonalConnectionTreeViewController = new NavigationPersonalConnectionTreeViewController();
		private readonly NavigationConnectionTreeViewController _navigationTreeViewController = new NavigationConnectionTreeViewController();

		/// <summary>
		/// Kept in step with _viewModeList by InitializeTabPages; the two lists must never be
		/// filled separately.
		/// </summary>
		private readonly List<TabPage<BaseViewController>> _tabPageList = new List<TabPage<BaseViewController>>();
		private readonly List<ViewMode> _viewModeList = new List<ViewMode>();

		/// <summary>
		/// Replaced by a new instance in LoadView; this first instance only keeps the field
		/// non-null until then.
		/// </summary>
		private NSTabView _tabs = new NSTabView();

		#endregion

		#region Constructors

		public NavigationViewController(IntPtr handle) : base(handle)
		{ }

		[Export("initWithCoder:")]
		public NavigationViewController(NSCoder coder) : base(coder)
		{ }

		public NavigationViewController()
		{ }

		#endregion

		#region Properties

		/// <summary>
		/// Resolves the connection source for the active mode; when the pane is hidden, the
		/// filter's search-result tree is used whatever tab is selected.
		/// </summary>
		public IConnectionSourceMac CurrentConnectionSource
		{
			get
			{
				if (NavigationPaneHidden)
				{
					return Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController.ConnectionTreeViewController;
				}

				// An index outside the list, for example before the lists are built, falls through
				// and returns null instead of throwing.
				if (_currentViewModeIndex >= 0 && _currentViewModeIndex < _viewModeList.Count)
				{
					switch (this._viewModeList[this._currentViewModeIndex])
					{
						case ViewMode.Tree:
							return NavigationTreeViewController.ConnectionTreeViewController;
						case ViewMode.PrivateVault:
							return NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController;
						case ViewMode.Favorites:
							return NavigationFavoriteViewController.CurrentConnectionSource;
						case ViewMode.Selrovia:
							return NavigationSELROVIAViewController;
						// The opened-sessions tab resolves to the main connection tree rather
						// than to the opened-sessions controller.
						case ViewMode.Opened:
							return NavigationTreeViewController.ConnectionTreeViewController;
					}
				}

				// Also reached for any mode without a case above.
				return null;
			}
		}

		/// <summary>
		/// Exported for key-value coding, so bound Cocoa controls can read and set the selected tab
		/// by index.
		/// </summary>
		[Export("currentViewModeIndex")]
		public int CurrentViewModeIndex
		{
			get { return _currentViewModeIndex; }
			set
			{
				WillChangeValue("currentViewModeIndex");
				// The mode is read before any reload because ReloadViews can insert or remove the
				// vault entry and shift later indices. An index outside the current list throws
				// here.
				ViewMode lRequestedMode = _viewModeList[value];

				//When connecting to remove source we need to add the private vault tab, otherwise we need to remove it.
				if (Kernel.PrivateConnectionService.IsSupported())
				{
					if (!_viewModeList.Contains(ViewMode.PrivateVault))
					{
						ReloadViews();
					}
				}
				else if (_viewModeList.Contains(ViewMode.PrivateVault))
				{
					ReloadViews();
				}

				// Re-finds the requested mode after a possible reload. Example: [Tree,
				// PrivateVault, Opened, Favorites, Selrovia] with value 2 asks for Opened; if
				// vault support is gone, the list becomes [Tree, Opened, Favorites, Selrovia] and
				// value becomes 1. A vault request that no longer exists falls back to 0, which is
				// Tree.
				value = _viewModeList.Contains(lRequestedMode) ? _viewModeList.IndexOf(lRequestedMode) : 0;

				bool lModeMatches = OptionManager.Options.StartupViewMode == _viewModeList[value];

				// The tree state is saved only when the old index is the Tree tab and the new mode
				// differs from the stored startup mode.
				if (_currentViewModeIndex == _viewModeList.IndexOf(ViewMode.Tree) && !lModeMatches)
				{
					NavigationTreeViewController.ConnectionTreeViewController.SaveTreeState();
				}

				_currentViewModeIndex = value;

				// Persists the chosen mode as the startup mode, writing only when it differs.
				if (!lModeMatches)
				{
					OptionManager.Options.StartupViewMode = _viewModeList[value];
				}

				// Must pair with WillChangeValue above so key-value observers see exactly one
				// change notification.
				DidChangeValue("currentViewModeIndex");
			}
		}

		public NavigationFavoriteViewController NavigationFavoriteViewController => _navigationFavoriteViewController;

		public NavigationSELROVIAViewController NavigationSELROVIAViewController => _navigationSelroviaViewController;

		public NavigationOpenedSessionsViewController NavigationOpenedSessionsViewController => _navigationOpenedSessionsViewController;

		public bool NavigationPaneHidden
		{
			get { return _navigationPaneHidden; }
			set { _navigationPaneHidden = value; }
		}

		public NavigationPersonalConnectionTreeViewController NavigationPersonalConnectionTreeViewController => _navigationPersonalConnectionTreeViewController;

		public NSTabView NavigationTabs => _tabs;

		public NavigationConnectionTreeViewController NavigationTreeViewController => _navigationTreeViewController;

		public ViewMode ViewMode
		{
			// Throws if the lists are empty, that is, before InitializeTabPages has run.
			get { return _viewModeList[_currentViewModeIndex]; }
			set
			{
				// Bring the mode list in line with current vault support before looking up the index.
				if (Kernel.PrivateConnectionService.IsSupported() != _viewModeList.Contains(ViewMode.PrivateVault))
				{
					ReloadViews();
				}

				// A mode that is not in the list, such as PrivateVault without support, selects
				// index 0 (Tree). Both paths go through CurrentViewModeIndex, so the saving and
				// persisting rules apply.
				if (_viewModeList.Contains(value))
				{
					CurrentViewModeIndex = _viewModeList.IndexOf(value);
				}
				else
				{
					CurrentViewModeIndex = 0;
				}
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Reflects the lists as last built, not the current service support.
		/// </summary>
		public bool ContainsPrivateVault()
		{
			return _viewModeList.Contains(ViewMode.PrivateVault);
		}

		/// <summary>
		/// Clears and rebuilds both lists in matching order. Tree is always first, so index 0 is
		/// always Tree; the vault, when supported, sits at 1 and pushes Opened, Favorites and
		/// Selrovia up by one.
		/// </summary>
		public void InitializeTabPages()
		{
			_tabPageList.Clear();
			_viewModeList.Clear();

			_tabPageList.Add(new TabPage<BaseViewController>(UIResources.mnuAllConnection, _navigationTreeViewController));
			_viewModeList.Add(ViewMode.Tree);

			if (Kernel.PrivateConnectionService.IsSupported())
			{
				_tabPageList.Add(new TabPage<BaseViewController>(UIResources.mnuPrivateVault, _navigationPersonalConnectionTreeViewController));
				_viewModeList.Add(ViewMode.PrivateVault);
			}

			_tabPageList.Add(new TabPage<BaseViewController>(UIResources.mnuOpenedConnection, _navigationOpenedSessionsViewController));
			_viewModeList.Add(ViewMode.Opened);

			_tabPageList.Add(new TabPage<BaseViewController>(UIResources.butFavoriteConnections, _navigationFavoriteViewController));
			_viewModeList.Add(ViewMode.Favorites);

			_tabPageList.Add(new TabPage<BaseViewController>(UIResources.butSELROVIAConnections, _navigationSelroviaViewController));
			_viewModeList.Add(ViewMode.Selrovia);
		}

		/// <summary>
		/// Builds the lists first, because the tab items are created from _tabPageList.
		/// </summary>
		public override void LoadView()
		{
			this.InitializeTabPages();
			var view = new BaseView(ObjectHelper.NSZeroRect);

			// Tabs are hidden (NSNoTabsNoBorder), so pages change only through
			// CurrentViewModeIndex or ViewMode, not by clicking.
			_tabs = new NSTabView
			{
				AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
				TabViewType = NSTabViewType.NSNoTabsNoBorder
			};
			view.AddSubview(_tabs);

			this._tabPageList.ForEach(x =>
			{
				var tabPage = new NSTabViewItem();
				tabPage.Label = x.Label;
				// Each page view resizes with the tab view so it fills the pane.
				x.ViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				tabPage.View = x.ViewController.View;

				_tabs.Add(tabPage);
			});

			this.View = view;
		}

		/// <summary>
		/// Removes every subview and re-adds them for the configured location; any location not
		/// handled below leaves the view empty.
		/// </summary>
		public void RefreshSearchFieldPosition()
		{
			foreach (var lSubview in View.Subviews)
			{
				lSubview.RemoveFromSuperview();
			}

			switch (OptionManager.Options.SearchFieldLocation)
			{
				// The filter field is not added here; the tabs fill the whole view.
				case SearchFieldLocation.NavigationPaneHidden:
				{
					// set in to 0
					_tabs.SetFrameOrigin(new CGPoint(0, 0));
					_tabs.SetFrameSize(View.Frame.Size);
					_tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
					View.AddSubview(_tabs);
					break;
				}
				case SearchFieldLocation.Top:
				{
					Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Square;
					Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.None;
					var lView = Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.View;
					lView.SetFrameOrigin(new CGPoint(-2, -3));
					// Making it 4 wider than the view, starting at x -2, lets it overhang 2 points
					// on each side.
					Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(new CGSize(View.Frame.Width + 4, 25));
					lView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
					View.AddSubview(lView);
					_tabs.SetFrameOrigin(new CGPoint(0, 22));
					// The tabs start at y 22 with height H - 21; with H = 500 that is 479 points.
					// The height mask keeps it tracking the view.
					_tabs.SetFrameSize(new CGSize(View.Frame.Width, View.Frame.Height - 21));
					_tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
					View.AddSubview(_tabs);
					break;
				}
				case SearchFieldLocation.Bottom:
				{
					Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Square;
					Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.None;
					var lView = Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.View;
					// Example: with H = 500 the filter sits at y 477; its MinYMargin mask keeps
					// that distance from the opposite edge as the view resizes.
					lView.SetFrameOrigin(new CGPoint(-2, View.Frame.Height - 23));
					Decorators.DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(new CGSize(View.Frame.Width + 4, 25));
					lView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
					View.AddSubview(lView);
					_tabs.SetFrameOrigin(new CGPoint(0, 0));
					// With H = 500 the tabs cover y 0 to 477, up to the filter's origin.
					_tabs.SetFrameSize(new CGSize(View.Frame.Width, View.Frame.Height - 23));
					_tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
					View.AddSubview(_tabs);
					break;
				}
			}
		}

		public void ReloadViews()
		{
			// Rebuilds the lists so the count check below compares against current vault support.
			InitializeTabPages();

			//The views are already ok. No need to change them.
			if (_tabPageList.Count == _tabs.Count)
			{
				return;
			}

			// Removing from the last item down keeps the remaining indices valid during the loop.
			for (var i = _tabs.Items.Length - 1; i >= 0; i--)
			{
				_tabs.Remove(_tabs.Items[i]);
			}

			_tabPageList.ForEach(x =>
			{
				var tabPage = new NSTabViewItem();
				tabPage.Label = x.Label;
				x.ViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
				tabPage.View = x.ViewController.View;

                // Hides the vault page's view whenever the service reports no support.
                tabPage.View.Hidden = !Kernel.PrivateConnectionService.IsSupported() && x.Label == UIResources.mnuPrivateVault;

				_tabs.Add(tabPage);
			});
		}

		#endregion
	}
}
