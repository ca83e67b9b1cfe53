/*
 * Hosts the navigation pane as a borderless tab view with one tab per view mode, and keeps the
 * selected tab in step with UIManager.ViewMode. InitializeTabPages fills tabPages and
 * viewModeIndexes in lockstep, so a tab's position is also its index into viewModeIndexes. The
 * Private Vault entry exists only when the private connection service reports support, which
 * shifts every later mode by one. The ViewMode and CurrentViewModeIndex setters first rebuild the
 * tabs through ReloadViews if that support has changed, then select the index.
 * CurrentConnectionSource maps the selected mode to the controller that supplies connections, and
 * RefreshSearchFieldPosition arranges the shared search field around the tabs.
 */
using System;
using System.Collections.Generic;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Decorators.DecoratorManager;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Objects.Options;
using Daldevel.RemoteDesktopManager.Properties;
using AppKit;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    public class NavigationViewController : BaseViewController
    {
        /// <summary>
        /// Index into viewModeIndexes of the selected mode; only CurrentConnectionSource checks its
        /// range, so the ViewMode getter throws when it is out of range.
        /// </summary>
        int currentViewModeIndex;
        /// <summary>
        /// When true, CurrentConnectionSource returns the search results tree instead of any tab's
        /// controller.
        /// </summary>
        bool navigationPaneHidden;
        readonly NavigationFavoriteViewController navigationFavoriteViewController = new NavigationFavoriteViewController();
        readonly NavigationSELROVIAViewController navigationSELROVIAViewController = new NavigationSELROVIAViewController();
        readonly NavigationOpenedSessionsViewController navigationOpenedSessionsViewController = new NavigationOpenedSessionsViewController();
        readonly NavigationPersonalConnectionTreeViewController navigationPersonalConnectionTreeViewController = new NavigationPersonalConnectionTreeViewController();
        readonly NavigationConnectionTreeViewController navigationTreeViewController = new NavigationConnectionTreeViewController();
        /// <summary>
        /// Parallel to viewModeIndexes: entry i is the page shown for mode viewModeIndexes[i].
        /// </summary>
        readonly List<TabPage<BaseViewController>> tabPages = new List<TabPage<BaseViewController>>();
        readonly List<ViewMode> viewModeIndexes = new List<ViewMode>();
        /// <summary>
        /// LoadView replaces this with a new instance, so references taken from NavigationTabs
        /// before the view loads point to a different tab view than the one LoadView adds.
        /// </summary>
        NSTabView tabs = new NSTabView();

        #region Constructors

        public NavigationViewController(nint handle)
            : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public NavigationViewController(NSCoder coder)
            : base(coder)
        {
		}

		public NavigationViewController()
		{
		}

		#endregion

		#region Properties
		/// <summary>
		/// Returns the search results tree while the pane is hidden, and otherwise the controller
		/// for the selected mode. Normal and Opened both return the main tree's controller, and an
		/// index outside viewModeIndexes yields null.
		/// </summary>
		public IConnectionSourceMac CurrentConnectionSource
        {
            get
            {
                if (NavigationPaneHidden)
                {
                    return DecoratorManager.FilterControlDecorator.ConnectionFilter.SearchResultViewController
                        .ConnectionTreeViewController;
                }

                if (currentViewModeIndex >= 0 && currentViewModeIndex < viewModeIndexes.Count)
                {
                    switch (viewModeIndexes[currentViewModeIndex])
                    {
                        case ViewMode.Normal: return NavigationTreeViewController.ConnectionTreeViewController;
                        case ViewMode.PrivateVault: return NavigationPersonalConnectionTreeViewController.ConnectionTreeViewController;
                        case ViewMode.Favorite: return NavigationFavoriteViewController.CurrentConnectionSource;
                        case ViewMode.SELROVIA: return NavigationSELROVIAViewController;
                        case ViewMode.Opened: return NavigationTreeViewController.ConnectionTreeViewController;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Exported for key-value observing; the setter wraps its work in WillChangeValue and
        /// DidChangeValue, so observers of currentViewModeIndex are notified around each
        /// assignment.
        /// </summary>
        [Export("currentViewModeIndex")]
        public int CurrentViewModeIndex
        {
            get => currentViewModeIndex;
            set
            {
                WillChangeValue("currentViewModeIndex");

                // Rebuilds the tabs when vault support no longer matches the mode list, so that
                // value is read against the current layout.
                if (Kernel.PrivateConnectionService.IsSupported())
                {
                    if (!viewModeIndexes.Contains(ViewMode.PrivateVault))
                    {
                        // Add PV tab
                        ReloadViews();
                    }
                }
                else
                {
                    if (viewModeIndexes.Contains(ViewMode.PrivateVault))
                    {
                        //Remove PV tab
                        ReloadViews();
                    }
                }

                // value must be a valid index into viewModeIndexes; otherwise the list indexer
                // throws ArgumentOutOfRangeException.
                var sameViewMode = UIManager.ViewMode == viewModeIndexes[value];

                // Saves the main tree's state when the selected tab was Normal and the requested
                // mode differs from UIManager's current mode, before currentViewModeIndex is
                // overwritten.
                if (currentViewModeIndex == viewModeIndexes.IndexOf(ViewMode.Normal) && sameViewMode == false)
                {
                    NavigationTreeViewController.ConnectionTreeViewController.SaveTreeState();
                }

                currentViewModeIndex = value;

                // UIManager.ViewMode is written only when it actually changes, so the same mode is
                // never reassigned.
                if (!sameViewMode)
                {
                    UIManager.ViewMode = viewModeIndexes[value];
                }
                this.DidChangeValue("currentViewModeIndex");
            }
        }

        public NavigationFavoriteViewController NavigationFavoriteViewController => navigationFavoriteViewController;

        public NavigationSELROVIAViewController NavigationSELROVIAViewController => navigationSELROVIAViewController;

        public NavigationOpenedSessionsViewController NavigationOpenedSessionsViewController => navigationOpenedSessionsViewController;

        public bool NavigationPaneHidden
        {
            get => navigationPaneHidden;
            set => navigationPaneHidden = value;
        }

        public NavigationPersonalConnectionTreeViewController NavigationPersonalConnectionTreeViewController => navigationPersonalConnectionTreeViewController;

        public NSTabView NavigationTabs => tabs;

        public NavigationConnectionTreeViewController NavigationTreeViewController => navigationTreeViewController;

        public ViewMode ViewMode
        {
            // Throws when currentViewModeIndex is outside viewModeIndexes.
            get => viewModeIndexes[currentViewModeIndex];
            set
            {
                // Bring the mode list in line with current vault support before looking up the index.
                if (Kernel.PrivateConnectionService.IsSupported() != viewModeIndexes.Contains(ViewMode.PrivateVault))
                {
                    ReloadViews();
                }

                // A mode missing from the list, such as PrivateVault when it is unsupported, falls
                // through to index 0, which InitializeTabPages always fills with Normal.
                if(viewModeIndexes.Contains(value))
                {
                    // With vault support the list is Normal, PrivateVault, Opened, Favorite,
                    // SELROVIA, so Favorite maps to index 3; without support it maps to 2.
                    CurrentViewModeIndex = viewModeIndexes.IndexOf(value);
                    return;
                }

                // Default view is Normal view
                CurrentViewModeIndex = 0;
            }
        }
        #endregion

        public bool ContainsPrivateVault() => viewModeIndexes.Contains(ViewMode.PrivateVault);

        /// <summary>
        /// Rebuilds both lists from scratch in a fixed order. It leaves the NSTabView alone;
        /// LoadView and ReloadViews turn the pages into tab items.
        /// </summary>
        public void InitializeTabPages()
        {

            tabPages.Clear();
            viewModeIndexes.Clear();

            tabPages.Add(new TabPage<BaseViewController>(UIResources.mnuAllConnection, navigationTreeViewController));
            viewModeIndexes.Add(ViewMode.Normal);

            if (Kernel.PrivateConnectionService.IsSupported())
            {
                tabPages.Add(new TabPage<BaseViewController>(UIResources.mnuPrivateVault, navigationPersonalConnectionTreeViewController));
                viewModeIndexes.Add(ViewMode.PrivateVault);
            }

            tabPages.Add(new TabPage<BaseViewController>(UIResources.mnuOpenedConnection, navigationOpenedSessionsViewController));
            viewModeIndexes.Add(ViewMode.Opened);

            tabPages.Add(new TabPage<BaseViewController>(UIResources.butFavoriteConnections, navigationFavoriteViewController));
            viewModeIndexes.Add(ViewMode.Favorite);

            tabPages.Add(new TabPage<BaseViewController>(UIResources.butSELROVIAConnections, navigationSELROVIAViewController));
            viewModeIndexes.Add(ViewMode.SELROVIA);
        }

        #region BaseViewController Override

        public override void LoadView()
        {
			InitializeTabPages();

			var baseView = new BaseView(ObjectHelper.NSZeroRect);

            tabs = new NSTabView();
            tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
            // No tab strip or border is drawn, so the user cannot click between pages; the
            // selected page has to be set from outside the tab view.
            tabs.TabViewType = NSTabViewType.NSNoTabsNoBorder;

            baseView.AddSubview(tabs);

            // Each page's controller view becomes a tab item in list order, so tab index i matches
            // viewModeIndexes[i].
            tabPages.ForEach(tabPage =>
            {
                var tabViewItem = new NSTabViewItem
                {
                    Label = tabPage.Label,
                    View = tabPage.ViewController.View
                };

                tabPage.ViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

                tabs.Add(tabViewItem);
            });

            View = baseView;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Removes every subview of the root view, then adds back the tab view and, unless the
        /// option is Disable, the shared search field from the filter decorator. With Top, the
        /// field starts at (-2,-3) and is 4 wider than the view, so its square bezel overhangs both
        /// edges, and the tabs start at y = 22 with their height cut by 21. With Bottom, the field
        /// sits at height - 23 and the tabs fill y 0 to height - 23. For a view 300 high, Top gives
        /// tabs 279 high and Bottom gives 277.
        /// </summary>
        public void RefreshSearchFieldPosition()
        {
            foreach (var view in View.Subviews)
            {
                view.RemoveFromSuperview();
            }

            switch (OptionManager.Options.SearchFieldLocation)
            {
                case SearchFieldLocation.Disable:
                    tabs.SetFrameOrigin(new CoreGraphics.CGPoint(0, 0));
                    tabs.SetFrameSize(View.Frame.Size);
                    tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    View.AddSubview(tabs);
                    break;
                case SearchFieldLocation.Top:
                    DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Square;
                    DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.None;

                    var searchFieldView = DecoratorManager.FilterControlDecorator.ConnectionFilter.View;
                    searchFieldView.SetFrameOrigin(new CoreGraphics.CGPoint(-2, -3));
                    DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(new CoreGraphics.CGSize(View.Frame.Width + 4, 25));
                    searchFieldView.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxYMargin;
                    View.AddSubview(searchFieldView);

                    tabs.SetFrameOrigin(new CoreGraphics.CGPoint(0, 22));
                    tabs.SetFrameSize(new CoreGraphics.CGSize(View.Frame.Width, View.Frame.Height - 21));
                    
                    tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    View.AddSubview(tabs);
                    break;
                case SearchFieldLocation.Bottom:
                    DecoratorManager.FilterControlDecorator.ConnectionFilter.BezelStyle = NSTextFieldBezelStyle.Square;
                    DecoratorManager.FilterControlDecorator.ConnectionFilter.FocusRingType = NSFocusRingType.None;

                    var searchField = DecoratorManager.FilterControlDecorator.ConnectionFilter.View;
                    searchField.SetFrameOrigin(new CoreGraphics.CGPoint(-2, View.Frame.Height-23));
                    DecoratorManager.FilterControlDecorator.ConnectionFilter.SetSize(new CoreGraphics.CGSize(View.Frame.Width + 4, 25));
                    searchField.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
                    View.AddSubview(searchField);

                    tabs.SetFrameOrigin(new CoreGraphics.CGPoint(0, 0));
                    tabs.SetFrameSize(new CoreGraphics.CGSize(View.Frame.Width, View.Frame.Height - 23));
                    tabs.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;
                    View.AddSubview(tabs);
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the page lists and, when their count differs from the number of tab items,
        /// removes all items and adds one per page. Only counts are compared, so a layout with the
        /// same number of pages keeps its existing items. For example, turning vault support on
        /// grows the list from 4 to 5 pages, which no longer matches the 4 tab items and triggers
        /// the rebuild.
        /// </summary>
        public void ReloadViews()
        {
            InitializeTabPages();

            if (tabPages.Count == tabs.Count)
            {
                // No need to reload tabs if count is match
                return;
            }

            // Clean tabs
            for (int i = tabs.Items.Length - 1; i >= 0; i--)
            {
                // Removes items from the last index down, so the indices still to be removed stay
                // valid as items are taken out.
                tabs.Remove(tabs.Items[i]);
            }

            // Reload tabs
            tabPages.ForEach(tabPage =>
            {
                var tabViewItem = new NSTabViewItem
                {
                    Label = tabPage.Label,
                    View = tabPage.ViewController.View
                };

                tabPage.ViewController.View.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable;

                var tabView = tabViewItem.View;
                // Hides the view of a page whose label equals the Private Vault title while the
                // service reports no support; the match is made by label text.
                tabView.Hidden = !Kernel.PrivateConnectionService.IsSupported() && tabPage.Label == UIResources.mnuPrivateVault;

                tabs.Add(tabViewItem);
            });
        }

        #endregion
    }
}
