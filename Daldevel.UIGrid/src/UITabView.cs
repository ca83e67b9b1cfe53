/*
 * Wraps an AppKit NSTabView whose pages each hold a grid, tracking the wrapper items in a list
 * alongside the native items. AddTab registers a tab with both the native view and the list.
 * EmbedUnder attaches the view to a parent, loads every tab grid the first time it runs, and pins
 * all four edges with constants chosen by the tabless flag and by whether neighbouring views are
 * given. Tabs added after the first EmbedUnder are not loaded by this path, because the flag is
 * already set. GetMinimumSize combines the current frame with each grid's own minimum size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;


namespace Daldevel.UIGrid
{
    /// <summary>
    /// Tab view whose tabs each hold a grid. The tab grids are embedded once, on the first
    /// EmbedUnder call.
    /// </summary>
    public class UITabView : BaseUIContainer
    {
        //======================================================================
        #region Variables

        const float PADDING = 20;
        /// <summary>
        /// TOPPADDING is the gap below a neighbouring top view and the top inset of tabless views;
        /// PADDING is the top inset of tabbed views, their gap above a bottom neighbour, and half
        /// of the extra minimum height.
        /// </summary>
        const float TOPPADDING = 10;

        private NFloat height;
        private string identifier;
        /// <summary>
        /// Set once in Initialize; it picks the tab style and every constraint constant in
        /// EmbedUnder.
        /// </summary>
        private bool isTabless;
        /// <summary>
        /// Guards LoadTabViews so repeated embedding does not load the grids twice.
        /// </summary>
        private bool tabsLoaded;
        private NFloat width;

        /// <summary>
        /// Keeps the same order in which tabs were added to NativeTabView, so Tabs and LoadTabViews
        /// follow that order.
        /// </summary>
        private List<UITabViewItem> tabsList = new List<UITabViewItem>();
        #endregion
        //======================================================================
        #region Constructors

        public UITabView(string identifier, bool tabless = false)
        {
            // Initialize creates NativeTabView, so it has to run before AddTab or EmbedUnder touch
            // it.
            this.Initialize(identifier, tabless);
        }
        #endregion
        //======================================================================
        #region Properties

        public NSTabView NativeTabView { get; private set; }
        /// <summary>
        /// ToArray returns a new array, so callers cannot add or remove entries in the internal
        /// list.
        /// </summary>
        public UITabViewItem[] Tabs { get { return this.tabsList.ToArray(); } }
        #endregion
        //======================================================================
        #region Public Methods

        public UITabViewItem AddTab(string title)
        {
            // Each tab's grid receives this view's identifier.
            var tab = new UITabViewItem(title, this.identifier);
            this.NativeTabView.Add(tab.NativeTabViewItem);
            this.tabsList.Add(tab);

            return tab;
        }

        public override NSView EmbedUnder(NSView parentView, NSView topView = null, NSView bottomView = null)
        {
            // The view is added first because constraints installed on parentView may only relate
            // views inside its hierarchy.
            parentView.AddSubview(this.NativeTabView);

            // Tab grids are loaded only once, even if EmbedUnder is called again.
            if (this.tabsLoaded == false)
            {
                this.LoadTabViews();
                this.tabsLoaded = true;
            }

            NSLayoutConstraint topConstraint;
            if (topView != null)
            {
                // Against a neighbouring view, tabbed views keep a 10-point gap and tabless views
                // sit flush.
                topConstraint = NSLayoutConstraint.Create(this.NativeTabView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, topView, NSLayoutAttribute.Bottom, 1,
                    this.isTabless ? 0 : TOPPADDING);
            }
            else
            {
                // With no top neighbour, the top sits 20 points inside the parent for tabbed views
                // and 10 for tabless ones.
                topConstraint = NSLayoutConstraint.Create(this.NativeTabView, NSLayoutAttribute.Top,
                    NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Top, 1,
                    this.isTabless ? TOPPADDING : PADDING);
            }

            NSLayoutConstraint bottomConstraint;
            if (bottomView != null)
            {
                // Against a bottom neighbour, tabbed views stop 20 points above it and tabless
                // views sit flush.
                bottomConstraint = NSLayoutConstraint.Create(this.NativeTabView, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, bottomView, NSLayoutAttribute.Top, 1,
                    this.isTabless ? 0 : -PADDING);
            }
            else
            {
                // Negative constants place the bottom inside the parent: 20 points in for tabbed
                // views, 5 points for tabless ones.
                bottomConstraint = NSLayoutConstraint.Create(this.NativeTabView, NSLayoutAttribute.Bottom,
                    NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Bottom, 1,
                    this.isTabless ? -5 : -20);
            }



            // Tabbed views are inset 20 points on each side; the right constant is negative so the
            // edge moves inward. Tabless views span the full width.
            parentView.AddConstraints(new NSLayoutConstraint[]
            {
                NSLayoutConstraint.Create(this.NativeTabView, NSLayoutAttribute.Left,
                    NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Left, 1,
                    this.isTabless ? 0 : 20),
                topConstraint,
                NSLayoutConstraint.Create(this.NativeTabView, NSLayoutAttribute.Right,
                    NSLayoutRelation.Equal, parentView, NSLayoutAttribute.Right, 1,
                    this.isTabless ? 0 : -20),
                bottomConstraint
            });

            // Returns the view that was attached, so the caller gets back the view it can
            // constrain against.
            return this.NativeTabView;
        }
        /// <summary>
        /// Returns the larger of the current frame and the biggest tab grid, plus room for the tab
        /// chrome; both flags are ignored.
        /// </summary>
        public override CGSize GetMinimumSize(bool excludeWidthPadding = false, bool includeHeightOfHidden = false)
        {
            // Starting from the current frame means the result never drops below the present size;
            // e.g. a 400-wide frame with a 300-wide grid gives 400.
            NFloat minWidth = this.NativeTabView.Frame.Width;
            NFloat minHeight = this.NativeTabView.Frame.Height;
            foreach (var tab in this.tabsList)
            {
                CGSize size = tab.TabGrid.GetMinimumSize();
                // Each dimension keeps its own maximum, so a 300 by 100 grid and a 200 by 250 grid
                // together give 300 by 250 when the frame is smaller.
                minWidth = minWidth <= size.Width ? size.Width : minWidth;
                minHeight = minHeight <= size.Height ? size.Height : minHeight;
            }

            if (this.isTabless == false)
            {
                // Tabbed views add 15 points of width and 40 of height, e.g. a 300 by 200 grid
                // gives 315 by 240.
                minWidth += 15;
                // PADDING twice is the 40 extra points of height.
                minHeight += PADDING + PADDING;
            }

            return new CGSize(minWidth, minHeight);
        }
        public void SelectTab(UITabViewItem item)
        {
            this.NativeTabView.Select(item.NativeTabViewItem);
        }
        #endregion
        //======================================================================
        #region Private Methods

        private void Initialize(string identifier, bool tabless)
        {
            this.isTabless = tabless;
            this.identifier = identifier;

            // Tabless views get neither tabs nor a border, which is why their constraint constants
            // are smaller or zero.
            var tabStyle = this.isTabless ? NSTabViewType.NSNoTabsNoBorder : NSTabViewType.NSTopTabsBezelBorder;

            // The private subclass carries the identifier so its description names this view.
            this.NativeTabView = new TabView
            {
                TranslatesAutoresizingMaskIntoConstraints = false,
                TabViewType = tabStyle,
                IdentifierLabel = this.identifier
            };
        }

        private void LoadTabViews()
        {
            this.tabsList.ForEach(t => t.LoadTabView());
        }
        #endregion
        //======================================================================
        #region Inner Classes

        private class TabView : NSTabView
        {
            /// <summary>
            /// The description shows the identifier to make the view identifiable while debugging.
            /// </summary>
            public override string Description
            {
                get
                {
                    // A null or empty label falls back to the native description.
                    if (String.IsNullOrEmpty(this.IdentifierLabel))
                    {
                        return base.Description;
                    }

                    return $"<{nameof(UITabView)}: {this.IdentifierLabel}>";
                }
            }
            public string IdentifierLabel { get; set; }

            public TabView()
            { }
            public TabView(CGRect framerect)
                : base(framerect)
            { }
            /// <summary>
            /// The handle is converted to NativeHandle before it is passed to the base constructor.
            /// </summary>
            public TabView(IntPtr intPtr)
                : base((NativeHandle)intPtr)
            { }
            public TabView(NSCoder coder)
                : base(coder)
            { }
            public TabView(NSObjectFlag t)
                : base(t)
            { }

            /// <summary>
            /// Mirrors Description so managed string output shows the same label.
            /// </summary>
            public override string ToString()
            {
                if (String.IsNullOrEmpty(this.IdentifierLabel))
                {
                    return base.ToString();
                }

                return $"<{nameof(UITabView)}: {this.IdentifierLabel}>";
            }
        }
        #endregion
    }
}
