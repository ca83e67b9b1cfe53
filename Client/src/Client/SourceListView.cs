/*
 * Builds a Cocoa sidebar list. The view loads its contents from a nib, pins the nib's top view to
 * its own edges and wires a custom outline view to its own delegate and data source. Callers pass
 * an array of header items, each holding child items. The data source serves headers at the root
 * and children beneath them. The delegate builds cells, refuses selection of headers and reports
 * selection of standard items through an event. Each header row has a show/hide button, bound
 * through key-value observing to the header's "showing" and "showHideHidden" properties; hovering
 * the header cell reveals the button, and clicking it expands or collapses that header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using Daldevel.RemoteDesktopManager;
using Foundation;

namespace Client
{
    /// <summary>
    /// Register exposes the class to the Objective-C runtime under this name, so the nib can
    /// instantiate it.
    /// </summary>
    [Register("SourceListView")]
    public class SourceListView : BaseView
    {
        /// <summary>
        /// Outlets stay null until Initialize loads the "SourceListView" nib with this view as
        /// owner.
        /// </summary>
        [Outlet]
        private SourceListOutlineView ovItems { get; set; }
        [Outlet]
        private NSView topView { get; set; }

        public SourceListView (IntPtr handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public SourceListView (NSCoder coder) : base (coder)
        {
        }

        /// <summary>
        /// Forwards subscriptions to the outline view. While ovItems is still null, add and remove
        /// do nothing, so handlers must be attached after Initialize has loaded the nib.
        /// </summary>
        public event SourceListOutlineView.SelectionChangedHandler OnSelectionChanged
        {
            add { if (ovItems != null) ovItems.OnSelectionChanged += value; }
            remove { if (ovItems != null) ovItems.OnSelectionChanged -= value; }
        }

        public SourceListOutlineView OutlineView
        {
            get { return ovItems; }
        }

        /// <summary>
        /// Hands the headers to the outline view, which reloads and expands them. Nothing happens
        /// before the nib has set the outlet.
        /// </summary>
        public void LoadItems(HeaderListItem[] items)
        {
            if (ovItems != null)
            {
                ovItems.LoadItems(items);
            }
        }

        /// <summary>
        /// RowForItem returns -1 for an item that is not currently displayed, for example a child
        /// of a collapsed header, so only visible items get selected.
        /// </summary>
        public void SelectItem(StandardListItem item, bool byExtendingSelection)
        {
            nint index = ovItems.RowForItem(item);

            if (index >= 0 && index < ovItems.RowCount)
            {
                SelectRow(index, byExtendingSelection);
            }
        }

        public void SelectRow(nint row, bool byExtendingSelection)
        {
            if (ovItems != null)
            {
                ovItems.SelectRow(row, byExtendingSelection);
            } 
        }

        /// <summary>
        /// The order matters: the nib load fills topView and ovItems, which are used right after.
        /// Disabling autoresizing-mask translation on both views keeps implicit constraints from
        /// clashing with the four edge constraints (multiplier 1, constant 0) that make topView
        /// fill this view exactly. The outline's delegate and data source are attached last.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();

            NSArray nibObjects;
            NSBundle.MainBundle.LoadNibNamed("SourceListView", this, out nibObjects);

            topView.TranslatesAutoresizingMaskIntoConstraints = false;
            AddSubview(topView);
            TranslatesAutoresizingMaskIntoConstraints = false;
            AddConstraints(new[]
            {
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Leading, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Leading, 1, 0),
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Trailing, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Trailing, 1, 0),
                NSLayoutConstraint.Create(topView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, this,
                    NSLayoutAttribute.Bottom, 1, 0),
            });

            ovItems.Initialize();
        }

        /// <summary>
        /// Disposes both outlets and sets them to null, so the null checks in the members above
        /// skip them afterwards.
        /// </summary>
        private void ReleaseDesignerOutlets()
        {
            if (topView != null)
            {
                topView.Dispose();
                topView = null;
            }

            if (ovItems != null)
            {
                ovItems.Dispose();
                ovItems = null;
            }
        }

        /// <summary>
        /// A top-level group row. Showing and ShowHideHidden are exported and raise
        /// Will/DidChangeValue, so the bound show/hide button follows changes to them.
        /// </summary>
        public class HeaderListItem : ListItem
        {
            private bool showing;
            private bool isExpandingOrCollapsing;
            /// <summary>
            /// Starts true, so the header's button stays hidden until the pointer enters the header
            /// cell.
            /// </summary>
            private bool isShowHideHidden = true;

            public HeaderListItem(string text, StandardListItem[] children) : base(text, children)
            {
            }

            /// <summary>
            /// Set by the show/hide button only for the duration of its expand or collapse call,
            /// and read by ShouldShowOutlineCell.
            /// </summary>
            public bool IsExpandingOrCollapsing
            {
                get { return isExpandingOrCollapsing; }
                set { isExpandingOrCollapsing = value; }
            }

            [Export("showHideHidden")]
            public bool ShowHideHidden
            {
                get { return isShowHideHidden; }
                set
                {
                    WillChangeValue("showHideHidden");
                    isShowHideHidden = value;
                    DidChangeValue("showHideHidden");
                }
            }

            [Export("showing")]
            public bool Showing
            {
                get { return showing; }
                set
                {
                    WillChangeValue("showing");
                    showing = value;
                    DidChangeValue("showing");
                }
            }
        }

        /// <summary>
        /// Common base for outline rows. It derives from NSObject so instances can be handed to
        /// NSOutlineView as items, and it keeps the display text plus an ordered list of child
        /// items.
        /// </summary>
        public abstract class ListItem : NSObject
        {
            private readonly string text;
            readonly List<StandardListItem> children = new List<StandardListItem>();

            /// <summary>
            /// A null children array leaves the item with an empty child list.
            /// </summary>
            protected ListItem(string text, StandardListItem[] children = null)
            {
                this.text = text;

                if (children != null)
                {
                    this.children.AddRange(children);
                }
            }

            /// <summary>
            /// Returns a new array on every call, so changing the result does not change the item.
            /// The outline sees changes made through AddChild, RemoveChild or SortChildren only
            /// when it queries the data source again, for example after ReloadData.
            /// </summary>
            public StandardListItem[] Children
            {
                get { return children.ToArray(); }
            }

            public string Text
            {
                get { return text; }
            }

            public void AddChild(StandardListItem child)
            {
                children.Add(child);
            }

            /// <summary>
            /// Removes the first equal occurrence. Nothing happens if the child is absent.
            /// </summary>
            public void RemoveChild(StandardListItem child)
            {
                children.Remove(child);
            }

            /// <summary>
            /// List.Sort is not stable, so children that compare equal may swap order.
            /// </summary>
            public void SortChildren(Comparison<StandardListItem> comparer)
            {
                children.Sort(comparer);
            }
        }

        /// <summary>
        /// An outline view that shows headers at the root and StandardListItem rows beneath them.
        /// Its nested delegate and data source read its header array and selection.
        /// </summary>
        [Register("SourceListOutlineView")]
        public class SourceListOutlineView : NSOutlineView
        {
            public delegate void SelectionChangedHandler(StandardListItem item);

            /// <summary>
            /// Null until LoadItems runs; the data source treats null as zero root items.
            /// </summary>
            private HeaderListItem[] headerListItems;
            private SelectionChangedHandler onSelectionChanged;

            public event SelectionChangedHandler OnSelectionChanged
            {
                add { onSelectionChanged += value; }
                remove { onSelectionChanged -= value; }
            }

            public SourceListOutlineView()
            {
            }

            public SourceListOutlineView(NSCoder coder) : base(coder)
            {
            }

            public SourceListOutlineView(NSObjectFlag t) : base(t)
            {
            }

            public SourceListOutlineView(IntPtr handle) : base(handle)
            {
            }


            /// <summary>
            /// ItemAtRow returns null when SelectedRow is -1, and a header row fails the cast, so
            /// both cases yield null.
            /// </summary>
            private StandardListItem selectedItem
            {
                get { return ItemAtRow(SelectedRow) as StandardListItem; }
            }

            /// <summary>
            /// Declining first-responder status keeps the outline from taking keyboard focus.
            /// </summary>
            public override bool AcceptsFirstResponder()
            {
                return false;
            }

            /// <summary>
            /// Shifts every cell 32 points left, clamped at 0, and stretches it to the full view
            /// width. Example: r.X of 48 gives 16, and r.X of 20 gives 0.
            /// </summary>
            public override CoreGraphics.CGRect GetCellFrame(nint column, nint row)
            {
                var r = base.GetCellFrame(column, row);

                return new CoreGraphics.CGRect(Math.Max(r.X - 32, 0), r.Y, Bounds.Width, r.Height);
            }

            /// <summary>
            /// Must run before LoadItems, because the data source and delegate answer every query
            /// the outline makes.
            /// </summary>
            public void Initialize()
            {
                Delegate = new OutlineDelegate(this);
                DataSource = new OutlineDataSource(this);
            }

            /// <summary>
            /// ExpandItem with a null item and true expands all items recursively, so every header
            /// and nested child starts out expanded.
            /// </summary>
            public void LoadItems(HeaderListItem[] items)
            {
                headerListItems = items;

                ReloadData();
                ExpandItem(null, true);
            }
            class OutlineDataSource : NSOutlineViewDataSource
            {
                private readonly SourceListOutlineView owner;

                public OutlineDataSource(SourceListOutlineView owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// A null item means the root, served from the header array. An index past the end
                /// returns null; for example, with two headers, childIndex 2 yields null. Non-root
                /// items serve their own children.
                /// </summary>
                public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
                {
                    if (item == null)
                    {
                        if (owner.headerListItems == null)
                        {
                            return null;
                        }

                        if (childIndex >= owner.headerListItems.Length)
                        {
                            return null;
                        }

                        return owner.headerListItems[(int) childIndex];
                    }

                    var parent = item as ListItem;

                    if (parent == null)
                    {
                        return null;
                    }

                    if (childIndex >= parent.Children.Length)
                    {
                        return null;
                    }

                    return parent.Children[(int) childIndex];
                }

                /// <summary>
                /// Root count is the number of headers. An item that is not a ListItem reports zero
                /// children.
                /// </summary>
                public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
                {
                    if (item == null)
                    {
                        if (owner.headerListItems == null)
                        {
                            return 0;
                        }

                        return owner.headerListItems.Length;
                    }

                    var parent = item as ListItem;

                    return parent?.Children.Length ?? 0;
                }

                /// <summary>
                /// Wraps the item text in an NSString. The views built in GetView set their text
                /// fields directly.
                /// </summary>
                public override NSObject GetObjectValue(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
                {
                    if (item == null)
                    {
                        return null;
                    }

                    var listItem = item as ListItem;

                    return listItem == null ? null : new NSString(listItem.Text);
                }

                /// <summary>
                /// The invisible root is always expandable. Other items expand only when they have
                /// at least one child, so a header with no children shows no disclosure.
                /// </summary>
                public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
                {
                    if (item == null)
                    {
                        return true;
                    }

                    var listItem = item as ListItem;

                    return listItem == null ? false : listItem.Children.Length > 0;
                }
            }

            class OutlineDelegate : NSOutlineViewDelegate
            {
                private readonly SourceListOutlineView owner;
                private StandardListItem lastSelectedItem;

                public OutlineDelegate(SourceListOutlineView owner)
                {
                    this.owner = owner;
                }

                /// <summary>
                /// Header rows are one point taller than standard rows.
                /// </summary>
                public override nfloat GetRowHeight(NSOutlineView outlineView, NSObject item)
                {
                    if (item is HeaderListItem)
                    {
                        return 25;
                    }
                    return 24;
                }

                /// <summary>
                /// Picks a cell template from the nib by identifier: "HeaderCell" for headers,
                /// "MainCell" for items with an image and "NoImageCell" otherwise. Any other item
                /// gets a null view. For headers, the show/hide button is searched only among the
                /// cell's direct subviews, and it is linked to this outline and bound to the
                /// header's properties only when it is found.
                /// </summary>
                public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
                {
                    NSTableCellView view = null;

                    if (item is HeaderListItem)
                    {
                        var headerListItem = item as HeaderListItem;

                        view = outlineView.MakeView("HeaderCell", this) as NSTableCellView;
                        view.TextField.StringValue = headerListItem.Text;

                        var button = view.Subviews.FirstOrDefault(v => v is SourceListShowHideButton) as
                            SourceListShowHideButton;

                        if (button != null)
                        {
                            button.OutlineView = owner;
                            button.Item = headerListItem;
                            button.Bind(new NSString("showing"), headerListItem, "showing", ObjectHelper.NSDictionaryEmpty);
                            button.Bind(new NSString("hidden"), headerListItem, "showHideHidden", ObjectHelper.NSDictionaryEmpty);
                            ((HeaderTableCellView) view).Item = headerListItem;
                        }
                    }
                    else if (item is StandardListItem)
                    {
                        var listItem = item as StandardListItem;

                        // Having an image is what decides between the two standard cell templates.
                        var showIcon = listItem.Image != null;

                        if (showIcon)
                        {
                            view = outlineView.MakeView("MainCell", this) as NSTableCellView;

                            view.TextField.StringValue = listItem.Text;
                            view.ImageView.Image = listItem.Image;
                        }
                        else
                        {
                            view = outlineView.MakeView("NoImageCell", this) as NSTableCellView;

                            view.TextField.StringValue = listItem.Text;
                        }
                    }

                    return view;
                }

                /// <summary>
                /// AppKit puts the collapsed item in UserInfo under the "NSObject" key. Clearing
                /// Showing updates the bound button.
                /// </summary>
                public override void ItemDidCollapse(NSNotification notification)
                {
                    var headerListItem =
                        notification.UserInfo.ValueForKey(new NSString("NSObject")) as HeaderListItem;

                    if (headerListItem != null)
                    {
                        headerListItem.Showing = false;
                    }
                }

                /// <summary>
                /// Marks the header as shown. Collapsing a header clears the selection when the
                /// selected row disappears, and SelectionDidChange cannot restore it while the row
                /// is hidden, since RowForItem returns -1. The last selected item is therefore
                /// reselected here once expansion makes its row visible again.
                /// </summary>
                public override void ItemDidExpand(NSNotification notification)
                {
                    var headerListItem =
                        notification.UserInfo.ValueForKey(new NSString("NSObject")) as HeaderListItem;

                    if (headerListItem != null)
                    {
                        headerListItem.Showing = true;

                        if (owner.selectedItem == null && lastSelectedItem != null)
                        {
                            var index = owner.RowForItem(lastSelectedItem);

                            if (index > -1)
                            {
                                owner.SelectRow(index, false);
                            }
                        }
                    }
                }

                /// <summary>
                /// Remembers a newly selected standard item and raises the event with it. When the
                /// selection becomes empty, the remembered item is reselected if its row is
                /// visible, so the list keeps a selection after one has been made.
                /// </summary>
                public override void SelectionDidChange(NSNotification notification)
                {
                    if (owner != null)
                    {
                        var item = owner.selectedItem;

                        if (item != null)
                        {
                            lastSelectedItem = item;

                            if (owner.onSelectionChanged != null)
                            {
                                owner.onSelectionChanged(lastSelectedItem);
                            }
                        }
                        else
                        {
                            if (lastSelectedItem != null)
                            {
                                var index = owner.RowForItem(lastSelectedItem);

                                if (index > -1)
                                {
                                    owner.SelectRow(index, false);
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Headers can never be selected, so clicking them leaves the selection unchanged.
                /// </summary>
                public override bool ShouldSelectItem(NSOutlineView outlineView, NSObject item)
                {
                    return !(item is HeaderListItem);
                }

                /// <summary>
                /// Hides the disclosure triangle on every row, except on a header whose button is
                /// currently expanding or collapsing it.
                /// </summary>
                public override bool ShouldShowOutlineCell(NSOutlineView outlineView, NSObject item)
                {
                    var headerItem = item as HeaderListItem;
                    if (headerItem != null && headerItem.IsExpandingOrCollapsing)
                    {
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// A header cell that tracks the mouse to show its show/hide button only while the
            /// pointer is over it.
            /// </summary>
            [Register("HeaderTableCellView")]
            class HeaderTableCellView : NSTableCellView
            {
                private NSTrackingArea trackingArea;
                private HeaderListItem item;

                public HeaderTableCellView()
                {
                }

                public HeaderTableCellView(NSCoder coder) : base(coder)
                {
                }

                public HeaderTableCellView(NSObjectFlag t) : base(t)
                {
                }

                public HeaderTableCellView(IntPtr handle) : base(handle)
                {
                }

                /// <summary>
                /// Each frame change replaces the tracking area. With InVisibleRect, AppKit ignores
                /// the given rect and tracks the visible part of the cell.
                /// </summary>
                public override CoreGraphics.CGRect Frame
                {
                    get
                    {
                        return base.Frame;
                    }
                    set
                    {
                        base.Frame = value;
                        if (trackingArea != null)
                        {
                            RemoveTrackingArea(trackingArea);
                        }
                        // Tracking is active while the app is active and reports enter, exit and
                        // move events to this cell.
                        trackingArea = new NSTrackingArea(Frame, NSTrackingAreaOptions.ActiveInActiveApp | NSTrackingAreaOptions.MouseEnteredAndExited | NSTrackingAreaOptions.MouseMoved | NSTrackingAreaOptions.InVisibleRect, this, new NSDictionary());
                        AddTrackingArea(trackingArea);
                    }
                }

                public HeaderListItem Item
                {
                    get { return item; }
                    set { item = value; }
                }

                /// <summary>
                /// Item is set only in GetView, and only when the header cell contains a show/hide
                /// button. Clearing ShowHideHidden reveals the button through its "hidden" binding.
                /// </summary>
                public override void MouseEntered(NSEvent theEvent)
                {
                    base.MouseEntered(theEvent);

                    Item.ShowHideHidden = false;
                }

                /// <summary>
                /// Hides the button again when the pointer leaves the header cell.
                /// </summary>
                public override void MouseExited(NSEvent theEvent)
                {
                    base.MouseExited(theEvent);

                    Item.ShowHideHidden = true;
                }

                /// <summary>
                /// Detaches the current tracking area before the base dispose.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                    if (trackingArea != null)
                    {
                        RemoveTrackingArea(trackingArea);
                    }
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// A header's toggle button. It expands or collapses its header in the linked outline and
        /// shows a "hide" or "show" title taken from the resources.
        /// </summary>
        [Register("SourceListShowHideButton")]
        class SourceListShowHideButton : NSButton
        {
            private bool isShowing;
            private HeaderListItem item;
            private SourceListOutlineView ovItems;

            public SourceListShowHideButton()
            {
                Initialize();
            }

            public SourceListShowHideButton(CoreGraphics.CGRect frameRect) : base(frameRect)
            {
                Initialize();
            }

            public SourceListShowHideButton(NSCoder coder) : base(coder)
            {
                Initialize();
            }

            public SourceListShowHideButton(NSObjectFlag t) : base(t)
            {
                Initialize();
            }

            public SourceListShowHideButton(IntPtr handle) : base(handle)
            {
                Initialize();
            }

            public HeaderListItem Item
            {
                get { return item; }
                set { item = value; }
            }

            public SourceListOutlineView OutlineView
            {
                get { return ovItems; }
                set { ovItems = value; }
            }

            /// <summary>
            /// Exported so the "showing" binding can set it from the header's Showing. Setting an
            /// unchanged value returns early, with no change notification and no title update.
            /// Example: true sets the title to lblHide, and false sets it to lblShow.
            /// </summary>
            [Export("showing")]
            public bool showing
            {
                get { return isShowing; }
                set
                {
                    if (isShowing == value)
                    {
                        return;
                    }
                    WillChangeValue("showing");
                    isShowing = value;
                    DidChangeValue("showing");
                    Title = isShowing ? Daldevel.RemoteDesktopManager.Properties.UIResources.lblHide : Daldevel.RemoteDesktopManager.Properties.UIResources.lblShow;
                }
            }

            /// <summary>
            /// Drops the references to the header and the outline before the base dispose.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Item = null;
                OutlineView = null;
                base.Dispose(disposing);
            }

            /// <summary>
            /// Called from every constructor. A ShowsStateBy of 0 stops the cell from drawing an
            /// on/off state. The action is routed to btnClicked on this same instance through the
            /// "click:" selector.
            /// </summary>
            private void Initialize()
            {
                Cell.ShowsStateBy = 0;
                Action = new ObjCRuntime.Selector("click:");
                Target = this;
            }

            /// <summary>
            /// Flips showing first, which updates the title, then expands or collapses through the
            /// animator proxy. The flag on the header is raised for the duration of the call and
            /// cleared in finally, even if the call throws. Example: on an expanded header (showing
            /// true), a click sets showing to false, the title becomes lblShow and CollapseItem
            /// runs; ItemDidCollapse then sets the header's Showing to false.
            /// </summary>
            [Export("click:")]
            private void btnClicked(NSObject obj)
            {
                showing = !showing;
                Item.IsExpandingOrCollapsing = true;
                try
                {
                    if (showing)
                    {
                        OutlineView.Animator.ExpandItem(Item);
                    }
                    else
                    {
                        OutlineView.Animator.CollapseItem(Item);
                    }
                }
                finally
                {
                    Item.IsExpandingOrCollapsing = false;
                }
            }
        }

        /// <summary>
        /// A selectable row. An optional image chooses the cell template, and Tag holds any object
        /// the caller wants to attach.
        /// </summary>
        public class StandardListItem : ListItem
        {
            private readonly NSImage image;
            private object tag;

            public StandardListItem(string text, NSImage image = null, StandardListItem[] children = null) :
                base(text, children)
            {
                this.image = image;
            }

            public NSImage Image
            {
                get { return image; }
            }

            public object Tag
            {
                get { return tag; }
                set { tag = value; }
            }
        }
    }
}
