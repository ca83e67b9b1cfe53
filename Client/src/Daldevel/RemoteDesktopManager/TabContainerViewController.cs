using System;
using System.Collections.Generic;
using System.Linq;

using AppKit;
using CoreGraphics;
using Foundation;

using Client;
using Client.Controls;
using Daldevel.MMTabBar;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// One pane of tabs: a tab bar over a tab view, each tab showing one view controller (the
    /// tab's identifier). SplitableTabContainerViewController arranges the panes and listens to
    /// DidBecomeFocusedContainer, DidRemoveLastTab and ShouldFocusPreviousTab.
    /// </summary>
    public class TabContainerViewController : BaseViewController
    {
        private const float TabBarHeight = 25;

        private readonly bool allowCloseTab;
        private readonly bool canChangeShowTabBar;
        private readonly bool isRemote;
        private NSTabView tabView;

        /// <summary>
        /// Raised by the view when the pane takes the focus (a field: TabContainerView invokes it).
        /// </summary>
        public EventHandler DidBecomeFocusedContainer;

        public event EventHandler DidRemoveLastTab;

        public event EventHandler ShouldFocusPreviousTab;

        public TabContainerViewController(bool allowCloseTab, bool isRemote = false, bool canChangeShowTabBar = false)
        {
            this.allowCloseTab = allowCloseTab;
            this.isRemote = isRemote;
            this.canChangeShowTabBar = canChangeShowTabBar;
        }

        public TabContainerViewController(IntPtr handle) : base(handle)
        {
        }

        public TabContainerViewController(NSCoder coder) : base(coder)
        {
        }

        public new TabContainerView View => (TabContainerView)base.View;

        public MMTabBarView TabBarView { get; private set; }

        /// <summary>
        /// The pane holding the focus; SplitableTabContainerViewController keeps one active pane.
        /// </summary>
        public bool IsActive { get; set; }

        public IEnumerable<NSViewController> TabViews => TabView.Items.Select(item => item.Identifier).OfType<NSViewController>();

        public NSViewController ActiveTabView => TabView.Selected?.Identifier as NSViewController;

        public NSButton ActiveTabButton => TabBarView.SelectedAttachedButton();

        /// <summary>
        /// The size the active tab's view asks for, or zero when it has none.
        /// </summary>
        public CGSize ActiveTabViewPreferredSize => ActiveTabView?.View.PreferredSize ?? CGSize.Empty;

        private NSTabView TabView
        {
            get
            {
                if (tabView == null)
                {
                    var view = base.View;
                }

                return tabView;
            }
        }

        public override void LoadView()
        {
            var view = new TabContainerView(new CGRect(0, 0, 100, 100), this);
            tabView = new NSTabView(new CGRect(0, 0, 100, 100 - TabBarHeight))
            {
                TabViewType = NSTabViewType.NSNoTabsNoBorder,
                AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.HeightSizable,
            };
            tabView.DidSelect += TabSelected;

            var tabBar = new RDMTabbedBarView { Frame = new CGRect(0, 100 - TabBarHeight, 100, TabBarHeight) };
            tabBar.AutoresizingMask = NSViewResizingMask.WidthSizable | NSViewResizingMask.MinYMargin;
            tabBar.TabView = tabView;
            tabBar.PartnerView = tabView;
            tabBar.DisableTabClose = !allowCloseTab;
            tabBar.CanCloseOnlyTab = allowCloseTab;
            tabBar.HideForSingleTab = canChangeShowTabBar && isRemote && !Kernel.OptionService.ShowTabsOnUndockedWindows;
            tabBar.SetStyle(RDMTabbedBarViewStyle.Yosemite);
            TabBarView = tabBar;

            view.AddSubview(tabView);
            view.AddSubview(tabBar);
            base.View = view;
        }

        public bool Contains(NSViewController view) => TabViews.Contains(view);

        public void AddNewTab(NSViewController view) => InsertNewTab(view, TabView.Items.Length);

        /// <summary>
        /// Adds the view as a tab at the index and selects it.
        /// </summary>
        public void InsertNewTab(NSViewController view, int index)
        {
            if (view == null || Contains(view))
            {
                return;
            }

            var item = new NSTabViewItem(view) { View = view.View, Label = view.Title ?? string.Empty };
            TabView.Insert(item, Math.Max(0, Math.Min(index, TabView.Items.Length)));
            TabView.Select(item);
        }

        public void RemoveTab(NSViewController view)
        {
            var item = FindItem(view);

            if (item != null)
            {
                TabView.Remove(item);
            }
        }

        public void SelectTab(NSViewController view)
        {
            var item = FindItem(view);

            if (item != null)
            {
                TabView.Select(item);
            }
        }

        /// <summary>
        /// A tab can be switched to another only when there is another.
        /// </summary>
        public bool CanChangeTabs() => TabView.Items.Length > 1;

        public void SelectNextTab() => TabView.SelectNext(this);

        public void SelectPreviousTab() => TabView.SelectPrevious(this);

        /// <summary>
        /// Closes the active tab: a session container through EmbeddedViewManager, which
        /// disconnects its views, any other view by removing its tab.
        /// </summary>
        public void PerformClose(NSObject sender)
        {
            var active = ActiveTabView;

            if (active is IFormConnectionContainer container)
            {
                EmbeddedViewManager.Close(container);
            }
            else if (active != null)
            {
                RemoveTab(active);
            }
        }

        public void FocusPreviousTab() => ShouldFocusPreviousTab?.Invoke(this, EventArgs.Empty);

        public void RemoveLastTab() => DidRemoveLastTab?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// The pane for workspace saving: one session item per tab that holds an entry.
        /// </summary>
        public WorkspaceTabItem ToWorkspaceTabItem()
        {
            var sessions = TabViews.OfType<IEmbeddedContainerView>()
                .Where(container => container.Connection != null)
                .Select(container => WorkspaceSessionItem.GetEntryItem(container.Connection.ID, container.IsBroadcasting))
                .ToArray();

            return new WorkspaceTabItem((float)View.Frame.Width, (float)View.Frame.Height, sessions);
        }

        public override bool Release()
        {
            if (!base.Release())
            {
                return false;
            }

            if (tabView != null)
            {
                tabView.DidSelect -= TabSelected;
            }

            return true;
        }

        private NSTabViewItem FindItem(NSViewController view) => TabView.Items.FirstOrDefault(item => item.Identifier == view);

        private void TabSelected(object sender, NSTabViewItemEventArgs e)
        {
            View.Focus();
        }
    }
}
