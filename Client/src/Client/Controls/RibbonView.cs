/*
 * Hosts ribbon pages behind a row of tab buttons: a 24-point tab bar along the top and a 70-point
 * container below it that holds the one page being shown. Each page is registered with a tab
 * button of the same title, and later lookups link tabs to pages only through that title. A tab
 * click, or SelectPage, which simulates one, turns the other tabs off. It then either shows the
 * page and expands the view to 94 points or collapses it to the tab bar, writing the state to
 * OptionService.Options.RibbonExpanded and the observable visible property. Initialize must run
 * before SetTabsVisibility or any tab click, since both use the views it creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;
using static Daldevel.RemoteDesktopManager.Kernel;
using Foundation;

namespace Client.Controls
{
    public class RibbonView : NSView
    {
        /// <summary>
        /// Holds at most one page at a time; ShowPage swaps it, and the page resizes this container
        /// to its content width.
        /// </summary>
        private NSView _pageContainer;
        private BaseView _tabBar;
        private bool _visible;
        private RibbonPage _selectedPage;

        private readonly List<RibbonPage> _pages = new List<RibbonPage>();
        /// <summary>
        /// Kept in the same order as _pages. Every tab is created here, including hidden ones, and
        /// SetTabsVisibility decides which go on the bar.
        /// </summary>
        private readonly List<RibbonTabButton> _tabButtons = new List<RibbonTabButton>();
        /// <summary>
        /// x position for the next tab during SetTabsVisibility, starting at a 10-point left inset.
        /// </summary>
        private int _tabOffset = 10;

        public RibbonView(CGRect frameRect)
            : base(frameRect)
        {
        }

        public RibbonView()
        {
        }

        public RibbonView(NSCoder coder) : base(coder)
        {
        }

        public RibbonView(NSObjectFlag t) : base(t)
        {
        }

        public RibbonView(IntPtr handle) : base(handle)
        {
        }

        [Export("selectedPage")]
        public RibbonPage SelectedPage
        {
            get { return _selectedPage; }
            private set { _selectedPage = value; }
        }

        [Export("visible")]
        public bool Visible
        {
            get { return _visible; }
            // The KVO notifications around the write let observers bound to "visible" see each
            // change.
            set
            {
                WillChangeValue("visible");
                _visible = value;
                DidChangeValue("visible");
            }
        }

        /// <summary>
        /// The tab stays off the bar until SetTabsVisibility runs. RibbonView is set before
        /// InitializeContent so the page has the reference that SetContentVisibility later needs
        /// for the width limit.
        /// </summary>
        public void AddTabPage(string title, RibbonPage ribbonPage)
        {
            var tabButton = new RibbonTabButton(title);
            tabButton.Activated += TabClicked;
            _tabButtons.Add(tabButton);

            ribbonPage.Title = title;
            ribbonPage.RibbonView = this;
            ribbonPage.InitializeContent();
            _pages.Add(ribbonPage);
        }

        public override void DrawRect(CGRect dirtyRect)
        {
            // Fills only the dirty area with the tab background, then lets the base class draw.
            ColorConstants.RibbonTabBackground.SetFill();
            NSGraphics.RectFill(dirtyRect);
            base.DrawRect(dirtyRect);
        }

        public void Initialize()
        {
            // The tab bar sits at the top edge, since AppKit's origin is bottom-left, and
            // stretches with the view's width.
            _tabBar = new BaseColoredView(new CGRect(0, (int)Frame.Height - 24, (int)Frame.Width, 24))
            {
                AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin,
                BackgroundColor = ColorConstants.MainWindowBackground
            };

            // 70 points tall at the bottom; with the 24-point bar this gives the 94-point height
            // used in Expand.
            _pageContainer = new NSView(new CGRect(0, 0, (int)Frame.Width, 70))
            {
                AutoresizingMask = NSViewResizingMask.MaxXMargin | NSViewResizingMask.MaxYMargin
            };

            // One-point line along the bottom of the tab bar. It survives SetTabsVisibility, which
            // removes only RibbonTabButton subviews.
            var separator = new NSBox(new CGRect(0, 0, _tabBar.Frame.Width, 1))
            {
                AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin,
                BoxType = NSBoxType.NSBoxCustom,
                BorderColor = ColorConstants.RibbonTabBorder
            };

            _tabBar.AddSubview(separator);
            AddSubview(_pageContainer);
            AddSubview(_tabBar);
        }

        public void SelectPage(string name)
        {
            // Nothing happens when that page is already shown and expanded; otherwise the
            // simulated click goes through TabClicked, the same path as a user click.
            if (SelectedPage != null && SelectedPage.Title == name && Visible)
                return;

            var tabButton = _tabButtons.FirstOrDefault(b => b.Title == name);
            if (tabButton != null)
                tabButton.PerformClick(tabButton);
        }

        public void SelectPage(RibbonPage page)
        {
            if (SelectedPage == page && Visible)
                return;

            // Matches by title, so a page not added through AddTabPage finds no tab and nothing
            // happens.
            var tabButton = _tabButtons.FirstOrDefault(b => b.Title == page.Title);
            if (tabButton != null)
                tabButton.PerformClick(tabButton);
        }

        public void SetTabsVisibility()
        {
            // Removes only the tab buttons, back to front, and leaves the separator.
            for (int i = _tabBar.Subviews.Length - 1; i >= 0; i--)
            {
                var tabButton = _tabBar.Subviews[i] as RibbonTabButton;
                if (tabButton != null)
                    tabButton.RemoveFromSuperview();
            }

            _tabOffset = 10;
            // Pages that are hidden or have no visible group get no tab. Example: visible tabs 60
            // and 80 wide land at x 10 and 70, leaving _tabOffset at 150.
            foreach (var tabButton in _tabButtons)
            {
                // With duplicate titles, the first page added wins.
                var page = _pages.First(p => p.Title == tabButton.Title);

                if (!page.Visible)
                    continue;

                if (page.HasVisibleGroup())
                {
                    tabButton.SizeToFit();
                    tabButton.Frame = new CGRect(_tabOffset, 0, tabButton.Frame.Width, 24);
                    _tabBar.AddSubview(tabButton);
                    _tabOffset += (int)tabButton.Frame.Width;
                }
            }
        }

        /// <summary>
        /// Every button except the clicked one is forced Off, so at most one tab is On. The clicked
        /// button's state decides the result: On shows its page and expands; otherwise the ribbon
        /// collapses and SelectedPage keeps the last page shown.
        /// </summary>
        public void TabClicked(object sender, EventArgs args)
        {
            var clickedButton = sender as RibbonTabButton;

            foreach (var tabButton in _tabButtons)
            {
                if (tabButton != clickedButton)
                    tabButton.State = NSCellStateValue.Off;
            }

            if (clickedButton.State == NSCellStateValue.On)
            {
                ShowPage(clickedButton.Title);
                Expand();
                return;
            }

            Collapse();
        }

        /// <summary>
        /// Collapses only when this page's tab is currently On; otherwise nothing changes.
        /// </summary>
        public void ToggleOff(RibbonPage page)
        {
            var tabButton = _tabButtons.FirstOrDefault(b => b.Title == page.Title);
            if (tabButton != null && tabButton.State == NSCellStateValue.On)
            {
                tabButton.State = NSCellStateValue.Off;
                Collapse();
            }
        }

        /// <summary>
        /// The page is added to the container before SetContentVisibility, because that call
        /// resizes the page's Superview.
        /// </summary>
        private void ShowPage(string title)
        {
            var page = _pages.First(p => p.Title == title);

            if (_pageContainer.Subviews.Length != 0)
                _pageContainer.Subviews[0].RemoveFromSuperview();

            // The container's origin is 0,0 in this view, so copying its frame puts the page at
            // the container's origin.
            page.Frame = _pageContainer.Frame;
            page.AutoresizingMask = NSViewResizingMask.MinXMargin | NSViewResizingMask.WidthSizable | NSViewResizingMask.MaxXMargin | NSViewResizingMask.MinYMargin | NSViewResizingMask.HeightSizable | NSViewResizingMask.MaxYMargin;
            _pageContainer.AddSubview(page);
            page.SetContentVisibility();
            SelectedPage = page;
        }

        /// <summary>
        /// The option is written only when it changes. Visible is cleared before the view shrinks
        /// to the tab bar height, and the superview is asked to lay out again.
        /// </summary>
        private void Collapse()
        {
            if (OptionService.Options.RibbonExpanded)
                OptionService.Options.RibbonExpanded = false;

            Visible = false;
            SetFrameSize(new CGSize(Frame.Width, 24f));
            if (Superview != null)
                Superview.NeedsLayout = true;
        }

        /// <summary>
        /// Mirrors Collapse, but Visible is set only after the frame reaches 94 points, so
        /// "visible" observers see the expanded size.
        /// </summary>
        private void Expand()
        {
            if (!OptionService.Options.RibbonExpanded)
                OptionService.Options.RibbonExpanded = true;

            SetFrameSize(new CGSize(Frame.Width, 94f));
            if (Superview != null)
                Superview.NeedsLayout = true;

            Visible = true;
        }
    }
}
