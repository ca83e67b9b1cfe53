/*
 * A grid cell whose button lists the names of the selected items and, when clicked, opens a
 * popover with one checkbox per item. The checkboxes are bound to CheckboxItem wrappers, so edits
 * in the popover stay pending. The popover delegate applies them to the shared Item objects only
 * when Done was pressed; otherwise it reverts the wrappers to the stored selection. Canceled is
 * set to true before each showing and after each close, so any dismissal that does not go through
 * Done counts as a cancel.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using System;
using System.Linq;

namespace Daldevel.UIGrid
{
    public class UICheckboxListCell : UICell
    {
        /// <summary>
        /// Caller-supplied entry. Selected is the committed state that GetSelectedValues and the
        /// button title read; the popover changes it only through CheckboxItem.Apply.
        /// </summary>
        public class Item
        {
            public Item(string name, object value)
            {
                Name = name;
                Value = value;
            }

            public string Name { get; }
            public bool Selected { get; set; }
            public object Value { get; }
        }

        private class CheckboxListViewController : NSViewController
        {
            /// <summary>
            /// Holds the pending state of one Item while the popover is open. It derives from
            /// NSObject and exports selected, so the checkbox's value binding can observe and set
            /// it through key-value coding.
            /// </summary>
            private class CheckboxItem : NSObject
            {
                private readonly Item item;
                private bool selected;

                public CheckboxItem(Item item)
                {
                    this.item = item;
                    Selected = item.Selected;
                }

                public string Name
                {
                    get { return item.Name; }
                }

                [Export("selected")]
                public bool Selected
                {
                    get { return selected; }
                    // The WillChangeValue/DidChangeValue pair notifies bound checkboxes, so
                    // changes made in code, such as Check All or Revert, show up in the popover.
                    set
                    {
                        WillChangeValue("selected");
                        selected = value;
                        DidChangeValue("selected");
                    }
                }

                public void Apply()
                {
                    item.Selected = Selected;
                }

                public void Revert()
                {
                    Selected = item.Selected;
                }
            }

            private const float MAX_HEIGHT = 300f;
            private const float MAX_WIDTH = 600f;
            private const float MIN_HEIGHT = 80f;
            private const float MIN_WIDTH = 300f;

            private readonly CheckboxItem[] items;

            public CheckboxListViewController(Item[] items)
            {
                // The wrappers reference the same Item instances as the cell's allItems, so Apply
                // changes what the outer cell reads.
                this.items = items.Select(item => new CheckboxItem(item)).ToArray();
            }

            /// <summary>
            /// Raised by Done and Cancel. The cell handles it by closing the popover, which leads
            /// to PopoverDelegate.DidClose.
            /// </summary>
            public event Action Close;

            /// <summary>
            /// True unless Done was the last action since Reset. PopoverDelegate uses it to choose
            /// between Apply and Revert.
            /// </summary>
            public bool Canceled { get; private set; }

            public void Apply()
            {
                items.ForEach(item => item.Apply());
            }

            public override void LoadView()
            {
                View = new NSView();
                View.TranslatesAutoresizingMaskIntoConstraints = false;

                // Create main grid.
                UIGrid grid = new UIGrid(Class.Name);
                UIBox box = grid.CreateBox(false);

                foreach (var item in items)
                {
                    UICheckBoxCell checkboxCell = new UICheckBoxCell(item.Name);
                    checkboxCell.FitCellWidthToContent();
                    // Binds the checkbox state to the wrapper's exported selected property, so
                    // clicking a checkbox changes only the pending value.
                    checkboxCell.NativeButton.Bind("value", item, "selected", null);
                    box.CreateCheckboxRow(new UICell[] { checkboxCell });
                }

                // Create toolbar grid.
                NSView toolbarView = new NSView();
                toolbarView.TranslatesAutoresizingMaskIntoConstraints = false;
                View.AddSubview(toolbarView);
                // The toolbar is a fixed 28-point strip pinned to the left, right and bottom edges
                // of the view.
                toolbarView.AddConstraint(NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, 28f));
                View.AddConstraints(new[] {
                    NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, View, NSLayoutAttribute.Left, 1f, 0f),
                    NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, View, NSLayoutAttribute.Right, 1f, 0f),
                    NSLayoutConstraint.Create(toolbarView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, View, NSLayoutAttribute.Bottom, 1f, 0f)
                });

                // Check All and Uncheck All sit at the left, 5 points in and 8 points apart. Done
                // and Cancel mirror them at the right edge.
                NSButton checkAllButton = new NSButton();
                checkAllButton.Title = UIResources.lblCheckAll;
                checkAllButton.Activated += CheckAll;
                checkAllButton.TranslatesAutoresizingMaskIntoConstraints = false;
                checkAllButton.BezelStyle = NSBezelStyle.RoundRect;
                checkAllButton.ControlSize = NSControlSize.Small;
                toolbarView.AddSubview(checkAllButton);
                toolbarView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(checkAllButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Left, 1f, 5f),
                    NSLayoutConstraint.Create(checkAllButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Top, 1f, 5f)
                });

                NSButton uncheckAllButton = new NSButton();
                uncheckAllButton.Title = UIResources.butUncheckAll;
                uncheckAllButton.Activated += UncheckAll;
                uncheckAllButton.TranslatesAutoresizingMaskIntoConstraints = false;
                uncheckAllButton.BezelStyle = NSBezelStyle.RoundRect;
                uncheckAllButton.ControlSize = NSControlSize.Small;
                toolbarView.AddSubview(uncheckAllButton);
                toolbarView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(uncheckAllButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, checkAllButton, NSLayoutAttribute.Right, 1f, 8f),
                    NSLayoutConstraint.Create(uncheckAllButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Top, 1f, 5f)
                });

                NSButton doneButton = new NSButton();
                doneButton.Title = UIResources.lblDone;
                doneButton.Activated += Done;
                doneButton.TranslatesAutoresizingMaskIntoConstraints = false;
                doneButton.BezelStyle = NSBezelStyle.RoundRect;
                doneButton.ControlSize = NSControlSize.Small;
                toolbarView.AddSubview(doneButton);
                toolbarView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(doneButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Right, 1f, -5f),
                    NSLayoutConstraint.Create(doneButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Top, 1f, 5f)
                });

                NSButton cancelButton = new NSButton();
                cancelButton.Title = UIResources.lblCancel;
                cancelButton.Activated += Cancel;
                cancelButton.TranslatesAutoresizingMaskIntoConstraints = false;
                cancelButton.BezelStyle = NSBezelStyle.RoundRect;
                cancelButton.ControlSize = NSControlSize.Small;
                toolbarView.AddSubview(cancelButton);
                toolbarView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, doneButton, NSLayoutAttribute.Left, 1f, -8f),
                    NSLayoutConstraint.Create(cancelButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, toolbarView, NSLayoutAttribute.Top, 1f, 5f)
                });

                // Create content view
                CGSize contentViewSize = grid.GetMinimumSize(false, false);
                NSView contentView = grid.EmbedUnder(View, null, toolbarView);
                // Fixes the content size to the grid's minimum size, clamped to 300–600 points
                // wide and 80–300 points high. For example, a minimum of 150 by 420 becomes 300 by
                // 300.
                contentView.AddConstraints(new[] {
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1f, Math.Clamp((float)contentViewSize.Width, MIN_WIDTH, MAX_WIDTH)),
                    NSLayoutConstraint.Create(contentView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1f, Math.Clamp((float)contentViewSize.Height, MIN_HEIGHT, MAX_HEIGHT))
                });
            }

            /// <summary>
            /// Sets Canceled to true, so the next close counts as a cancel unless Done is pressed
            /// first. It is called before each showing and after each close.
            /// </summary>
            public void Reset()
            {
                Canceled = true;
            }

            /// <summary>
            /// Discards pending edits by copying each Item's committed state back into its wrapper.
            /// </summary>
            public void Revert()
            {
                items.ForEach(item => item.Revert());
            }

            private void Cancel(object sender, EventArgs args)
            {
                Canceled = true;
                Close?.Invoke();
            }

            private void CheckAll(object sender, EventArgs args)
            {
                items.ForEach(item => item.Selected = true);
            }

            private void Done(object sender, EventArgs args)
            {
                Canceled = false;
                Close?.Invoke();
            }

            private void UncheckAll(object sender, EventArgs args)
            {
                items.ForEach(item => item.Selected = false);
            }
        }

        /// <summary>
        /// Reacts to every popover close, whether it comes from Done, Cancel, the cell's button or
        /// the popover's own semitransient dismissal. It reaches into the owning cell's private
        /// controller.
        /// </summary>
        private class PopoverDelegate : NSPopoverDelegate
        {
            private readonly UICheckboxListCell container;

            public PopoverDelegate(UICheckboxListCell container)
            {
                this.container = container;
            }

            public override void DidClose(NSNotification notification)
            {
                // Only Done clears Canceled, so any other close reverts the pending checkbox
                // changes.
                if (container.checkboxListViewController.Canceled)
                {
                    container.checkboxListViewController.Revert();
                }
                else
                {
                    container.checkboxListViewController.Apply();
                    // The title is refreshed only after Apply, because it is built from the
                    // committed Item.Selected values.
                    container.NativeCheckboxListButton.Title = container.GetCheckboxListButtonTitle();
                }

                // Restoring Canceled to true stops a later close that bypasses Done from applying
                // anything.
                container.checkboxListViewController.Reset();
            }
        }

        private readonly NSPopover popover = new NSPopover();
        /// <summary>
        /// Holds the same array the caller passed in. Its Item objects are shared with the
        /// controller's wrappers.
        /// </summary>
        private Item[] allItems;
        private CheckboxListViewController checkboxListViewController;

        public UICheckboxListCell(Item[] items)
        {
            Initialize(items);
        }

        public UICheckboxListCell(Item[] items, float width) : base(width)
        {
            Initialize(items);
        }

        public override float Height => 22f;

        public NSButton NativeCheckboxListButton { get; private set; }
        public override NSView NativeView => NativeCheckboxListButton;

        /// <summary>
        /// Returns the values of items whose committed Selected is true, in input order. Edits
        /// still pending in an open popover are not included.
        /// </summary>
        public object[] GetSelectedValues()
        {
            return allItems.Where(item => item.Selected).Select(item => item.Value).ToArray();
        }

        private void ClosePopover()
        {
            popover?.Close();
        }

        /// <summary>
        /// Joins the selected names with a comma and a space. For example, items A, B and C with A
        /// and C selected give "A, C". With none selected, it returns the localized none label in
        /// angle brackets.
        /// </summary>
        private string GetCheckboxListButtonTitle()
        {
            Item[] selectedItems = allItems.Where(item => item.Selected).ToArray();

            if (selectedItems.Length < 1)
            {
                return "<" + UIResources.lblNone + ">";
            }

            return string.Join(", ", selectedItems.Select(item => item.Name));
        }

        private void Initialize(Item[] values)
        {
            allItems = values;

            // The first title is computed before the controller exists, from the Selected values
            // the caller set on the items.
            NativeCheckboxListButton = NSButton.CreateButton(GetCheckboxListButtonTitle(), ShowCheckboxList);
            NativeCheckboxListButton.TranslatesAutoresizingMaskIntoConstraints = false;
            NativeCheckboxListButton.Alignment = NSTextAlignment.Left;

            // System symbol images exist only from macOS Big Sur, so older systems get a text-only
            // button.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
            {
                NativeCheckboxListButton.ImagePosition = NSCellImagePosition.ImageRight;
                NativeCheckboxListButton.Image = NSImage.GetSystemSymbol("chevron.up.chevron.down", null);
            }

            checkboxListViewController = new CheckboxListViewController(allItems);
            checkboxListViewController.Close += ClosePopover;
            popover.ContentViewController = checkboxListViewController;
            // Reading View here makes the controller run LoadView, so the checkbox list is built
            // during construction and its frame size becomes the popover's content size.
            popover.ContentSize = checkboxListViewController.View.Frame.Size;
            popover.Delegate = new PopoverDelegate(this);
            popover.Animates = true;
            // Semitransient lets the system close the popover on some interactions outside it.
            // Those closes leave Canceled true and therefore revert.
            popover.Behavior = NSPopoverBehavior.Semitransient;

            TopPadding = 5f;
            RightPadding = 8f;
        }

        /// <summary>
        /// Toggles the popover. A second click on the button closes it, which counts as a cancel;
        /// opening first resets Canceled.
        /// </summary>
        private void ShowCheckboxList()
        {
            if (popover.Shown)
            {
                popover.Close();
            }
            else
            {
                checkboxListViewController.Reset();
                popover.Show(NativeCheckboxListButton.Bounds, NativeCheckboxListButton, NSRectEdge.MaxYEdge);
            }
        }
    }
}
