/*
 * Gathers several preference pages into one view: an outline list of page labels on one side and a
 * tab view holding each page's view. The constructor wraps each page in a TabPage. For every page
 * it adds a tree node for the label and a tab for the view, then enlarges the container to fit the
 * largest page. The tree controller's selection is observed so that the KVO-exported
 * currentTabIndex always holds the first index of the selected path. Closing and key-window
 * updates are forwarded to every page in order.
 */
using AppKit;
using CoreGraphics;
using Foundation;
using System;
using System.Linq;
using Daldevel.RemoteDesktopManager.Utils;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register (@"PagedPreferencesViewController")]
    public class PagedPreferencesViewController : BasePreferencesViewController
    {
        #region Private Fields

        private readonly NSImage _icon;
        private TabPage<BasePreferencesViewController>[] _pages;
        private SimpleTreeModel _preferencesTabsModel;
        private nuint _currentTabIndex = 0;

        #endregion

        #region Constructors

        [Export("initWithCoder:")]
        public PagedPreferencesViewController(NSCoder coder) : base(coder)
        {
        }

        public PagedPreferencesViewController(string title, NSImage icon, BasePreferencesViewController[] pages) : base(@"PagedPreferencesView")
        {
            _preferencesTabsModel = new SimpleTreeModel();

			Title = title;
			_icon = icon;
            // Labels are captured here, before the title binding below, so the outline keeps each
            // page's own title. A null pages array makes Select throw, and an empty one yields no
            // tabs.
            _pages = pages.Select(p => new TabPage<BasePreferencesViewController>(p.Title, p)).ToArray();

            // Allow for the tallest and the widest view in our list
            var maxHeight = View.Frame.Height;
            var maxWidth = View.Frame.Width;

            ovPreferencesTabs.Delegate = new BlockNSOutlineViewDelegate();
            ovPreferencesTabs.IntercellSpacing = new CGSize(3f, 5f);

            foreach (var page in _pages)
            {
                // Nodes and tabs are added in the same order, so outline row n corresponds to tab
                // n.
                _preferencesTabsModel.InsertObject(new TreeNode(page.Label.ToNSString()));
                var tabViewItem = new NSTabViewItem();
                // Binds the page's title to this controller's title, so each page then shows the
                // paged controller's title.
                page.ViewController.Bind("title".ToNSString(), this, "title", ObjectHelper.NSDictionaryEmpty);
                tabViewItem.View = page.ViewController.View;
                var viewHeight = page.ViewController.View.Frame.Height;
                // Each page's width is padded by 200 points before comparison. For example, a
                // 400-wide page requires a 600-wide container.
                var viewWidth = page.ViewController.View.Frame.Width + 200;
                if (maxHeight < viewHeight)
                {
                    maxHeight = viewHeight;
                }

                if (maxWidth < viewWidth)
                {
                    maxWidth = viewWidth;
                }
                tvPreferencesTabs.Add(tabViewItem);
            }
            // The container ends up at least as large as its nib size and never shrinks below it.
            View.SetFrameSize(new CGSize(maxWidth, maxHeight));


            // Seeds the index from the selection that exists before observation starts.
            _CurrentTabIndex = tcPreferencesTabs.SelectionIndexPath.IndexAtPosition(0);

            // Re-reads the first index of the selection path on every selection change, keeping
            // currentTabIndex in step with the outline.
            ObservingHandler.StartObserving(tcPreferencesTabs, "selectionIndexPaths", NSKeyValueObservingOptions.New, (_, _1, _2) =>
            {
                _CurrentTabIndex = tcPreferencesTabs.SelectionIndexPath.IndexAtPosition(0);
            });
        }
        #endregion
        #region Outlets

        [Outlet]
        private NSOutlineView ovPreferencesTabs { get; set; }

        [Outlet]
        private NSTreeController tcPreferencesTabs { get; set; }

        [Outlet]
        private NSTabView tvPreferencesTabs { get; set; }

        /// <summary>
        /// Disposes each outlet that is still set and nulls it, so a second call skips it.
        /// </summary>
        private void _DisposeControls()
        {
            if (ovPreferencesTabs != null)
            {
                ovPreferencesTabs.Dispose();
                ovPreferencesTabs = null;
            }

            if (tcPreferencesTabs != null)
            {
                tcPreferencesTabs.Dispose();
                tcPreferencesTabs = null;
            }

            if (tvPreferencesTabs != null)
            {
                tvPreferencesTabs.Dispose();
                tvPreferencesTabs = null;
            }
        }

        #endregion
        #region Properties

        /// <summary>
        /// The setter brackets the field write with Will/DidChangeValue so bindings on
        /// currentTabIndex see each change.
        /// </summary>
        [Export("currentTabIndex")]
        private nuint _CurrentTabIndex {

            get
            {
                return _currentTabIndex;
            }

            set
            {
                WillChangeValue("currentTabIndex");
                _currentTabIndex = value;
                DidChangeValue("currentTabIndex");
            }
        }

        private TabPage<BasePreferencesViewController>[] Pages
        {
            get
            {
                return _pages;
            }

            set
            {
                _pages = value;
            }
        }
        /// <summary>
        /// Exposed to key-value coding as preferencesTabsModel. Its setter sends no change
        /// notifications.
        /// </summary>
        [Export("preferencesTabsModel")]
        private SimpleTreeModel PreferencesTabsModel
        {
            get
            {
                return _preferencesTabsModel;
            }

            set
            {
                _preferencesTabsModel = value;
            }
        }

        #endregion

        public override void OnClose()
        {
            Array.ForEach(Pages, p => p.ViewController.OnClose());
        }

        public override NSImage Icon
        {
            get { return _icon; }
        }

        public PagedPreferencesView View
        {
            get { return (PagedPreferencesView)base.View; }
        }

        public override void UpdateWhenWindowIsKey()
        {
            Array.ForEach(Pages, p => p.ViewController.UpdateWhenWindowIsKey());
        }

        /// <summary>
        /// Every outline row gets a view made from the NSTableCellView identifier, with this
        /// delegate as owner.
        /// </summary>
        private class BlockNSOutlineViewDelegate : NSOutlineViewDelegate
        {
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                return (NSTableCellView)outlineView.MakeView(@"NSTableCellView", this);
            }
        }
    }
}
