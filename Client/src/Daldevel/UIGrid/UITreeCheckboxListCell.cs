/*
 * A grid cell shows a button whose title lists the names of the checked items in a tree, and
 * clicking it opens a popover with that tree as checkboxes in an outline view. Each Item holds its
 * own Selected flag. The same Item objects are shared by the cell, the data source, the row
 * delegate and the popover's controller, so a click changes the selection at once. Before the
 * popover shows, Reset saves every flag and marks the session as canceled. Only the Done button
 * clears that mark, so when the popover closes, PopoverDelegate either puts the saved flags back,
 * or updates the title and raises SelectionChanged.
 */
using AppKit;
using Foundation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.UIGrid
{
    public class UITreeCheckboxListCell : UICell
    {
        private const float MIN_WIDTH = 300; private const float MAX_WIDTH = 600;
        /// <summary>
        /// These limits bound the tree's scroll height: two rows give 44, which becomes 80, and
        /// twenty rows give 440, which becomes 300.
        /// </summary>
        private const float MIN_HEIGHT = 80; private const float MAX_HEIGHT = 300;
        /// <summary>
        /// One node of the checkbox tree, keyed everywhere by reference, since it does not override
        /// Equals or GetHashCode.
        /// </summary>
        public class Item
        {
            public Item(string name, object value)
                : this(name, value, Array.Empty<Item>()) { }

            /// <summary>
            /// Children must not be null, because IsParent and every recursive walk in this class
            /// read its Length or enumerate it.
            /// </summary>
            public Item(string name, object value, Item[] children)
            {
                Name = name;
                Value = value;
                Children = children;
            }

            public Item[] Children { get; }
            public bool IsParent => Children.Length > 0;
            public string Name { get; }
            /// <summary>
            /// Set directly by the checkboxes and the footer buttons; a parent's flag and its
            /// children's flags can differ, since toggling one child leaves its parent unchanged.
            /// </summary>
            public bool Selected { get; set; }
            public object Value { get; }
        }

        /// <summary>
        /// The root items; the cell's selection state lives only in their Selected flags.
        /// </summary>
        private readonly UITreeCheckboxListCell.Item[] allItems;

        /// <summary>
        /// Created once and reused for every open, so its delegate and content controller are set
        /// up a single time.
        /// </summary>
        private readonly NSPopover popover = new NSPopover();
        private TreeListViewController treeViewController;

        /// <summary>
        /// Initialize builds the button with a title taken from the items' starting flags.
        /// </summary>
        public UITreeCheckboxListCell(UITreeCheckboxListCell.Item[] items, float width) : base(width)
        {
            allItems = items;
            Initialize();
        }

        public override float Height => 22;

        public NSButton NativeCheckboxListButton { get; private set; }

        public override NSView NativeView => NativeCheckboxListButton;

        public event Action SelectionChanged;

        /// <summary>
        /// Walks depth first and puts a parent before its children: for A with children B and C,
        /// where A and C are checked, the result is A's value and then C's value.
        /// </summary>
        public object[] GetSelectedValues()
        {
            var selected = new List<object>();
            CollectCheckedValues(allItems, selected);
            return selected.ToArray();
        }

        private void CollectCheckedValues(Item[] items, List<object> values)
        {
            foreach (var item in items)
            {
                if (item.Selected)
                    values.Add(item.Value);
                CollectCheckedValues(item.Children, values);
            }
        }

        private void ClosePopover()
        {
            popover?.Close();
        }

        /// <summary>
        /// Gives names in the same order as GetSelectedValues, joined by ", ", such as "A, C"; with
        /// nothing checked it gives the localized none label in angle brackets.
        /// </summary>
        private string GetButtonTitle()
        {
            var selected = new List<string>();
            CollectSelectedNames(allItems, selected);
            return selected.Count < 1 ? $"<{RemoteDesktopManager.Properties.UIResources.lblNone}>" : string.Join(", ", selected);
        }

        private void CollectSelectedNames(Item[] items, List<string> names)
        {
            foreach (var item in items)
            {
                if (item.Selected)
                    names.Add(item.Name);
                CollectSelectedNames(item.Children, names);
            }
        }

        private void Initialize()
        {
            // The button's action toggles the popover, and the title shows the starting selection.
            NativeCheckboxListButton = NSButton.CreateButton(GetButtonTitle(), ShowTree);
            NativeCheckboxListButton.TranslatesAutoresizingMaskIntoConstraints = false;
            NativeCheckboxListButton.Alignment = NSTextAlignment.Left;
            // SF Symbols images such as the chevron are only available from macOS Big Sur, so
            // older systems get a title-only button.
            if (Client.SystemHelper.GetOSXVersion() >= Client.SystemHelper.MacOSBigSur)
            {
                NativeCheckboxListButton.ImagePosition = NSCellImagePosition.ImageRight;
                NativeCheckboxListButton.Image = NSImage.GetSystemSymbol("chevron.up.chevron.down", null);
            }

            // The controller gets the same Item array, so its footer buttons and checkboxes change
            // the flags that this cell reads.
            treeViewController = new TreeListViewController(allItems);
            treeViewController.Close += ClosePopover;
            
            popover.ContentViewController = treeViewController;
            popover.ContentSize =
                treeViewController.View.Frame.Size; // the popover only ends up seeing its view size at the time we do popover.Show so we need to pre-calculate the size beforehand
            // The delegate keeps a reference to this cell so it can commit or revert when the
            // popover closes.
            popover.Delegate = new PopoverDelegate(this);
            popover.Animates = true;
            // A close from outside the popover leaves Canceled true from Reset, so it reverts like
            // Cancel.
            popover.Behavior = NSPopoverBehavior.Semitransient;
            
            TopPadding = 5;
            RightPadding = 8;
        }

        /// <summary>
        /// A second click on the button while the popover shows closes it, which counts as a
        /// cancel.
        /// </summary>
        private void ShowTree()
        {
            if (popover.Shown)
            {
                popover.Close();
            }
            else
            {
                // Saves the current flags before showing, so that Cancel or an outside close
                // returns to exactly this state.
                treeViewController.Reset();
                popover.Show(NativeCheckboxListButton.Bounds, NativeCheckboxListButton, NSRectEdge.MaxYEdge);
            }
        }

        // NSObject wrapper so NSOutlineView can reference the item
        private sealed class ItemNode : NSObject
        {
            /// <summary>
            /// NSOutlineView needs NSObject items, so each Item is wrapped.
            /// </summary>
            public ItemNode(Item item) => this.Item = item;
            public Item Item { get; }
        }

        private sealed class PopoverDelegate : NSPopoverDelegate
        {
            private readonly UITreeCheckboxListCell container;

            public PopoverDelegate(UITreeCheckboxListCell container)
            {
                this.container = container;
            }

            /// <summary>
            /// Runs on every close path; only Done sets Canceled to false, so only Done changes the
            /// title and raises SelectionChanged.
            /// </summary>
            public override void DidClose(NSNotification notification)
            {
                if (container.treeViewController.Canceled)
                {
                    container.treeViewController.Revert();
                }
                else
                {
                    container.NativeCheckboxListButton.Title = container.GetButtonTitle();
                    container.SelectionChanged?.Invoke();
                }

                // Saves the committed or reverted state and sets Canceled again for the next
                // session.
                container.treeViewController.Reset();
            }
        }

        private sealed class TreeDataSource : NSOutlineViewDataSource
        {
            private readonly ItemNode[] rootNodes;

            // cache one node per Item so stable objects are returned (restoring expansions)
            private readonly Dictionary<Item, ItemNode> nodeCache =
                new Dictionary<UITreeCheckboxListCell.Item, ItemNode>();

            public TreeDataSource(Item[] items)
            {
                // Root nodes are wrapped at once; child nodes are wrapped only when the outline
                // view first asks for them.
                rootNodes = items.Select(GetOrCreate).ToArray();
            }

            /// <summary>
            /// A null item means the invisible root, so childIndex refers to the top-level array.
            /// </summary>
            public override NSObject GetChild(NSOutlineView outlineView, nint childIndex, NSObject item)
            {
                if (item == null)
                    return rootNodes[(int)childIndex]; // root level

                // item—return the child node
                var node = (ItemNode)item;
                return GetOrCreate(node.Item.Children[(int)childIndex]);
            }

            public override nint GetChildrenCount(NSOutlineView outlineView, NSObject item)
            {
                if (item == null)
                    return rootNodes.Length; // root level

                return ((ItemNode)item).Item.Children.Length;
            }

            /// <summary>
            /// Only items with at least one child show a disclosure triangle.
            /// </summary>
            public override bool ItemExpandable(NSOutlineView outlineView, NSObject item)
            {
                return item is ItemNode node && node.Item.IsParent;
            }

            /// <summary>
            /// Returning the same wrapper for an Item on every call keeps the outline view's
            /// expansion state across ReloadData, which it tracks by object identity.
            /// </summary>
            private ItemNode GetOrCreate(Item item)
            {
                if (!nodeCache.TryGetValue(item, out var node))
                {
                    node = new ItemNode(item);
                    nodeCache[item] = node;
                }

                return node;
            }
        }

        private sealed class TreeDelegate : NSOutlineViewDelegate
        {
            private readonly Action selectionChangedCallback;

            public TreeDelegate(Action selectionChangedCallback)
            {
                this.selectionChangedCallback = selectionChangedCallback;
            }

            /// <summary>
            /// Builds a new checkbox for each row request, and its click handler captures this
            /// row's node.
            /// </summary>
            public override NSView GetView(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
            {
                var node = (ItemNode)item;

                var button = new NSButton { Title = node.Item.Name, AutoresizingMask = NSViewResizingMask.WidthSizable };
                button.SetButtonType(NSButtonType.Switch);
                button.State = node.Item.Selected ? NSCellStateValue.On : NSCellStateValue.Off;
                button.Activated += (sender, e) =>
                {
                    var isChecked = ((NSButton)sender).State == NSCellStateValue.On;
                    node.Item.Selected = isChecked;

                    // propagate to children
                    if (node.Item.IsParent)
                    {
                        SetAllChildrenSelected(node.Item.Children, isChecked);
                        outlineView.ReloadData();
                    }

                    selectionChangedCallback?.Invoke();
                };

                return button;
            }

            /// <summary>
            /// Matches the 22 per row that ComputeContentHeight uses to size the scroll view.
            /// </summary>
            public override nfloat GetRowHeight(NSOutlineView outlineView, NSObject item) => 22;

            private static void SetAllChildrenSelected(Item[] children, bool selected)
            {
                foreach (var child in children)
                {
                    child.Selected = selected;
                    SetAllChildrenSelected(child.Children, selected);
                }
            }
        }

        private sealed class TreeListViewController : NSViewController
        {
            public event Action Close;
            /// <summary>
            /// Read by PopoverDelegate when the popover closes; false before the first Reset.
            /// </summary>
            public bool Canceled { get; private set; }

            private readonly Item[] items;
            private NSOutlineView outlineView;

            /// <summary>
            /// Saved flags keyed by Item reference; each SaveStates overwrites the entries.
            /// </summary>
            private readonly Dictionary<Item, bool> savedStates = new Dictionary<UITreeCheckboxListCell.Item, bool>();

            public TreeListViewController(Item[] items)
            {
                this.items = items;
            }

            /// <summary>
            /// Must run before each show, because Revert can only restore what this saved.
            /// </summary>
            public void Reset()
            {
                Canceled = true;
                SaveStates(items);
            }

            /// <summary>
            /// Items with no saved entry keep their current flag.
            /// </summary>
            public void Revert()
            {
                RestoreStates(items);
                // outlineView stays null until LoadView has run, so Revert before the first show
                // only changes the flags.
                outlineView?.ReloadData();
            }

            public override void LoadView()
            {
                View = new NSView();
                View.TranslatesAutoresizingMaskIntoConstraints = false;

                outlineView = new NSOutlineView();
                outlineView.HeaderView = null;
                outlineView.FloatsGroupRows = false;
                outlineView.AllowsColumnResizing = false;
                outlineView.SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.None;

                // Slightly narrower than the 300-wide scroll view, which leaves room for the
                // vertical scroller.
                var column = new NSTableColumn("col") { Width = 280 };
                outlineView.AddColumn(column);
                outlineView.OutlineTableColumn = column;

                var dataSource = new TreeDataSource(items);
                var delegateImpl = new TreeDelegate(OnCheckboxToggled);

                outlineView.DataSource = dataSource;
                outlineView.Delegate = delegateImpl;

                var scrollView = new NSScrollView
                {
                    TranslatesAutoresizingMaskIntoConstraints = false,
                    DocumentView = outlineView,
                    HasVerticalScroller = true,
                    AutohidesScrollers = true,
                    BorderType = NSBorderType.NoBorder
                };
                View.AddSubview(scrollView);

                // footer ------------------------------------------------
                var footer = new NSView();
                footer.TranslatesAutoresizingMaskIntoConstraints = false;
                View.AddSubview(footer);

                // A fixed 28-high strip at the bottom holds the four small buttons.
                footer.AddConstraint(NSLayoutConstraint.Create(footer, NSLayoutAttribute.Height,
                    NSLayoutRelation.Equal,
                    1, 28));

                // The scroll view fills the space above the footer, so the view's total height is
                // the clamped tree height plus 28.
                View.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(footer, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                        View, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(footer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                        View, NSLayoutAttribute.Bottom, 1, 0),
                    NSLayoutConstraint.Create(footer, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                        View, NSLayoutAttribute.Right, 1, 0),

                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal,
                        View, NSLayoutAttribute.Top, 1, 0),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal,
                        View, NSLayoutAttribute.Left, 1, 0),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal,
                        View, NSLayoutAttribute.Right, 1, 0),
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal,
                        footer, NSLayoutAttribute.Top, 1, 0),

                    // fixed width, height follows the content but is capped:
                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Width,
                        NSLayoutRelation.Equal, 1, 300), // required for NSPopover preferred size calculations

                    NSLayoutConstraint.Create(scrollView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1,
                        Math.Clamp(ComputeContentHeight(), MIN_HEIGHT, MAX_HEIGHT))
                });

                // ----------------------------------------------------------
                var btnCheckAll = MakeFooterButton(RemoteDesktopManager.Properties.UIResources.lblCheckAll, CheckAll);
                var btnUncheckAll = MakeFooterButton(RemoteDesktopManager.Properties.UIResources.lblUncheckAll, UncheckAll);
                var btnDone = MakeFooterButton(RemoteDesktopManager.Properties.UIResources.lblDone, Done);
                var btnCancel = MakeFooterButton(RemoteDesktopManager.Properties.UIResources.lblCancel, Cancel);

                footer.AddSubview(btnCheckAll);
                footer.AddSubview(btnUncheckAll);
                footer.AddSubview(btnDone);
                footer.AddSubview(btnCancel);

                footer.AddConstraints(new[]
                {
                    NSLayoutConstraint.Create(btnCheckAll, NSLayoutAttribute.Left,
                        NSLayoutRelation.Equal, footer, NSLayoutAttribute.Left, 1, 5),
                    NSLayoutConstraint.Create(btnCheckAll, NSLayoutAttribute.Top,
                        NSLayoutRelation.Equal, footer, NSLayoutAttribute.Top, 1, 5),

                    NSLayoutConstraint.Create(btnUncheckAll, NSLayoutAttribute.Left,
                        NSLayoutRelation.Equal, btnCheckAll, NSLayoutAttribute.Right, 1, 8),
                    NSLayoutConstraint.Create(btnUncheckAll, NSLayoutAttribute.Top,
                        NSLayoutRelation.Equal, footer, NSLayoutAttribute.Top, 1, 5),

                    NSLayoutConstraint.Create(btnDone, NSLayoutAttribute.Right,
                        NSLayoutRelation.Equal, footer, NSLayoutAttribute.Right, 1, -5),
                    NSLayoutConstraint.Create(btnDone, NSLayoutAttribute.Top,
                        NSLayoutRelation.Equal, footer, NSLayoutAttribute.Top, 1, 5),

                    NSLayoutConstraint.Create(btnCancel, NSLayoutAttribute.Right,
                        NSLayoutRelation.Equal, btnDone, NSLayoutAttribute.Left, 1, -8),
                    NSLayoutConstraint.Create(btnCancel, NSLayoutAttribute.Top,
                        NSLayoutRelation.Equal, footer, NSLayoutAttribute.Top, 1, 5)
                });

                // ----------------------------------------------------------
                outlineView.ReloadData();
                // Passing true expands every descendant as well, so all rows are visible at first,
                // which matches the row count ComputeContentHeight uses.
                outlineView.ExpandItem(null, true); // null is the root
            }

            /// <summary>
            /// Wraps a parameterless action as a small rounded footer button.
            /// </summary>
            private static NSButton MakeFooterButton(string title, Action action)
            {
                var btn = new NSButton
                {
                    Title = title,
                    TranslatesAutoresizingMaskIntoConstraints = false,
                    BezelStyle = NSBezelStyle.RoundRect,
                    ControlSize = NSControlSize.Small
                };
                btn.Activated += (s, e) => action();
                return btn;
            }

            /// <summary>
            /// Closes without committing; PopoverDelegate then restores the saved flags.
            /// </summary>
            private void Cancel()
            {
                Canceled = true;
                Close?.Invoke();
            }

            /// <summary>
            /// Changes every flag at once but raises nothing; the change counts only if Done is
            /// clicked afterwards.
            /// </summary>
            private void CheckAll()
            {
                SetAllSelected(items, true);
                outlineView.ReloadData();
            }

            /// <summary>
            /// Counts every node as if all were expanded, measured once in LoadView: three roots
            /// with two children each give 9 × 22 = 198.
            /// </summary>
            private float ComputeContentHeight()
            {
                return CountTotal(items) * 22; // ~22 px per row
            }

            /// <summary>
            /// The only path that commits the session's changes.
            /// </summary>
            private void Done()
            {
                Canceled = false;
                Close?.Invoke();
            }

            private void OnCheckboxToggled()
            {
                // refresh parent button title – the parent cell handles this via SelectionChanged
            }

            /// <summary>
            /// Depth-first walk that restores each flag found in savedStates.
            /// </summary>
            private void RestoreStates(Item[] items)
            {
                foreach (var item in items)
                {
                    if (savedStates.TryGetValue(item, out bool wasSelected))
                        item.Selected = wasSelected;

                    RestoreStates(item.Children);
                }
            }

            private void SaveStates(Item[] items)
            {
                foreach (var item in items)
                {
                    savedStates[item] = item.Selected;
                    SaveStates(item.Children);
                }
            }

            /// <summary>
            /// Sets every item in the subtree, parents included.
            /// </summary>
            private static void SetAllSelected(Item[] items, bool selected)
            {
                foreach (var item in items)
                {
                    item.Selected = selected;
                    SetAllSelected(item.Children, selected);
                }
            }

            private void UncheckAll()
            {
                SetAllSelected(items, false);
                outlineView.ReloadData();
            }

            /// <summary>
            /// Counts all nodes recursively: roots A with children B and C, plus D, give (1 + 2) +
            /// 1 = 4.
            /// </summary>
            internal static int CountTotal(Item[] items) =>
                items.Sum(i => 1 + CountTotal(i.Children));
        }
    }
}
