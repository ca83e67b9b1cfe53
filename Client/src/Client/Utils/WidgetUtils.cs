/*
 * Extension and helper methods for GTK widgets, tree and list models, combo boxes, menus and
 * widget templates. When a caller passes -1 as the column, most model helpers read a row's value
 * from the column that GetSharpValueIndex detects. Appends, removals and writes pass through
 * TreeModelSort and TreeModelFilter layers by converting iters to the child model, so they reach
 * the underlying ListStore or TreeStore. Find, FindAndRemove and GetFirstChildOfType test all of a
 * container's direct children before they recurse into child containers. ReplaceBy and
 * SwitchParent move widgets between parents. Several helpers keep per-widget state in the widget's
 * Data table under fixed keys, so each save call must come before its matching reset call.
 */
using Daldevel;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Helpers;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.Utils;
using Client.Forms;
using Client.Forms.Components;
using Client.Helpers;
using Gdk;
using Gtk;
using GLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Application = Gtk.Application;
using Grid = Gtk.Grid;
using Menu = Gtk.Menu;
using MenuItem = Gtk.MenuItem;
using Object = GLib.Object;
using Window = Gtk.Window;
using System.Runtime.CompilerServices;
using Daldevel.RemoteDesktopManager.Services;
using System.Runtime.InteropServices;

namespace Client.Utils
{
    using Rectangle = Gdk.Rectangle;

    public static partial class WidgetUtils
    {
        #region Non-public Properties/fields

        /// <summary>
        /// A single-child bin that limits the width it hands to its child to maxWidth. When
        /// centering is on, the limited child is placed in the middle of the wider allocation.
        /// </summary>
        private class MaxWidthContainer : Bin
        {
            /// <summary>
            /// When false, a capped child keeps the allocation's left X and is only narrowed.
            /// </summary>
            public bool CenterWhenMaxReached { get; set; } = true;

            private readonly int maxWidth;

            public MaxWidthContainer(int maxWidth)
            {
                this.maxWidth = maxWidth;

                // With Start alignment the container keeps to the left of any extra space its
                // parent offers. Horizontal centering happens only through the offset computed in
                // OnSizeAllocated, and only once the cap applies.
                Halign = Align.Start;
            }

            /// <summary>
            /// Only allocations wider than maxWidth are changed. Narrower ones go to the base class
            /// as given, so the child then fills the whole allocation.
            /// </summary>
            protected override void OnSizeAllocated(Rectangle allocation)
            {
                if (allocation.Width > maxWidth)
                {
                    if (CenterWhenMaxReached)
                    {
                        // The child container's border width is added to the offset. With no
                        // container child it stays 0.
                        int borderWidth = 0;
                        if (Child is Container container)
                        {
                            borderWidth = (int)container.BorderWidth;
                        }

                        // Centers the child within the allocation, keeping its X offset. For example,
                        // X 0, width 800, max 600 and border 6 give X = 400 - 300 + 6 = 106 and width
                        // 600. Each half is rounded down separately.
                        allocation.X += (allocation.Width / 2 - maxWidth / 2) + borderWidth;
                    }

                    // The width is capped whether or not centering ran. With CenterWhenMaxReached
                    // false, an 800-wide allocation at X 0 becomes X 0, width maxWidth.
                    allocation.Width = maxWidth;
                }

                base.OnSizeAllocated(allocation);
            }
        }

        /// <summary>
        /// GType name of the column type that holds managed objects in GTK models.
        /// GtkSharpValueType is resolved from it.
        /// </summary>
        private const string MODEL_VALUE_COLUMN_NAME = "GtkSharpValue";
        /// <summary>
        /// Native binding for the GTK call that builds a widget's children from its class template.
        /// It is called only by InitTemplate, which passes the widget's native handle.
        /// </summary>
        [DllImport("libgtk-3.so.0", EntryPoint = "gtk_widget_init_template")]
        private static extern nint gtk_widget_init_template(nint widget);
        #endregion

        #region Methods

        /// <summary>
        /// Moves widget under newParent and does nothing if it is already there. A null newParent
        /// leaves the widget detached from its old parent.
        /// </summary>
        public static void SwitchParent(this Widget widget, Container newParent)
        {
            if (widget.Parent == newParent)
                return;

            // A Container parent has to release the widget through Remove. Otherwise Unparent
            // detaches it from whatever non-container parent it has.
            if (widget.Parent is Container oldParent)
            {
                oldParent.Remove(widget);
                newParent?.Add(widget);
            }
            else
            {
                widget.Unparent();
                newParent?.Add(widget);
            }
        }

        /// <summary>
        /// Runs action once, on the widget's next Drawn signal. The handler variable is declared
        /// before it is assigned so the lambda can refer to itself. It unsubscribes before calling
        /// action, so a redraw that the action causes does not run it again.
        /// </summary>
        public static void DoAfterNextDraw(this Widget widget, Action<Widget> action)
        {
            DrawnHandler handler = null;
            handler = (o, args) =>
            {
                if (!(o is Widget sender)) return;

                sender.Drawn -= handler;
                action(sender);
            };
            widget.Drawn += handler;
        }

        /// <summary>
        /// Runs action once, on the next SizeAllocated signal. It uses the same self-unsubscribing
        /// handler as DoAfterNextDraw, so a reallocation triggered by the action does not repeat
        /// it.
        /// </summary>
        public static void DoAfterSizeAllocated(this Widget widget, Action<Widget> action)
        {
            SizeAllocatedHandler handler = null;
            handler = (o, args) =>
            {
                if (!(o is Widget sender)) return;

                sender.SizeAllocated -= handler;
                action(sender);
            };
            widget.SizeAllocated += handler;
        }

        /// <summary>
        /// Builds a menu that mirrors existing buttons and menu items. Each entry is cast to
        /// Widget, so every IActionable passed must also be a Widget. Separator items move into the
        /// new menu unchanged. Every other entry gets a new MenuItem that follows the source's
        /// visibility and sensitivity through property notifications and forwards activation back
        /// to the source.
        /// </summary>
        public static Menu MakeMenuFromExistingButtons(IEnumerable<IActionable> buttons, bool keepImages = true)
        {
            var menu = new Menu();

            foreach (var actionable in buttons)
            {
                var child = (Widget)actionable;

                // The separator widget itself is put into the new menu, not a copy, and it is
                // forced visible.
                if (child is SeparatorMenuItem)
                {
                    child.Visible = true;
                    menu.Add(child);
                    continue;
                }

                var item = new MenuItem
                {
                    Visible = child.Visible,
                };

                var name = string.Empty;

                // These handlers keep the mirror item in step after creation. Toggling the
                // source's visible or sensitive property updates the menu item at once.
                child.AddNotification("visible", (o, args) => item.Visible = child.Visible);
                child.AddNotification("sensitive", (o, args) => item.Sensitive = child.Sensitive);

                // A MenuButton's popup children are mirrored recursively into a submenu. They must
                // be IActionable as well, or the cast throws.
                if (child is MenuButton menubutton)
                {
                    var submenu = MakeMenuFromExistingButtons(menubutton.Popup.Children.Select(w => (IActionable)w), true);
                    item.Submenu = submenu;
                }

                if (child is Button btn)
                {
                    // When the button has a label, the name comes from the button. Otherwise it
                    // comes from the first Label found inside it, or is null when there is none.
                    name = btn.Label != null ? btn.Name : btn.GetFirstChildOfType<Label>()?.Name;

                    // MenuButtons were given a submenu above and get no click forwarding.
                    if (!(btn is MenuButton))
                    {
                        // Visibility and sensitivity are checked when the item is activated, not
                        // when it is created. A click reaches the button only if the button is
                        // shown and enabled at that moment.
                        item.Activated += (sender, args) =>
                        {
                            if (!child.Visible)
                            {
                                return;
                            }

                            if (!child.Sensitive)
                            {
                                return;
                            }

                            btn.Click();
                        };
                    }
                }
                else if (child is MenuItem menuItemWidget)
                {
                    // The same label-or-inner-Label rule as for buttons. The source's own name is
                    // also copied first, so an item whose inner-Label lookup fails still keeps a
                    // name.
                    name = menuItemWidget.Label != null ? menuItemWidget.Name : menuItemWidget.GetFirstChildOfType<Label>()?.Name;
                    item.Name = menuItemWidget.Name;
                    item.Activated += (sender, args) =>
                    {
                        if (!menuItemWidget.Sensitive)
                        {
                            return;
                        }

                        if (!menuItemWidget.Visible)
                        {
                            return;
                        }

                        menuItemWidget.Activate();
                    };
                }

                // The name starts as an empty string, so an entry that is neither a Button nor a
                // MenuItem gets an empty name. The tooltip is used as visible text only when the
                // Label lookup returned null.
                if (name != null)
                {
                    item.Name = name;
                }
                else
                {
                    item.Label = child.TooltipText;
                }

                menu.Add(item);
            }

            // Translation runs once over the finished menu, after every item name has been
            // assigned.
            Translate(menu);

            return menu;
        }

        #region Window

        /// <summary>
        /// Shrinks a window to its natural size by switching resizing off, then puts the previous
        /// Resizable value back after the next draw.
        /// </summary>
        public static void ResizeToSmallest(this Window window)
        {
            // The original flag is read before it is cleared, so the deferred callback restores it
            // rather than false.
            var isResizable = window.Resizable;
            window.DoAfterNextDraw(w => ((Window)w).Resizable = isResizable);
            window.Resizable = false;
        }

        #endregion Window

        #region TreeView
        /// <summary>
        /// Unlike the Any and All overloads, valueIndex has no default here. GetValues still turns
        /// -1 into the detected value column.
        /// </summary>
        public static bool Exists<T>(this TreeView tv, Func<T, bool> predicate, int valueIndex)
        {
            return tv.GetValues<T>(valueIndex).Any(predicate);
        }

        /// <summary>
        /// True when every row's value that is a T passes the predicate. Rows of other types are
        /// skipped, and an empty model gives true. The default column is 1, not the detected one.
        /// </summary>
        public static bool All<T>(this TreeView tv, Func<T, bool> predicate, int valueIndex = 1)
        {
            return GetValues<T>(tv, valueIndex).All(predicate);
        }

        /// <summary>
        /// The same as the TreeView overload, but on a model directly. Sort and filter layers are
        /// looked through to the base store's rows.
        /// </summary>
        public static bool All<T>(this ITreeModel model, Func<T, bool> predicate, int valueIndex = 1)
        {
            return GetValues<T>(model, valueIndex).All(predicate);
        }

        /// <summary>
        /// With no predicate, this reports whether any row holds a T in the column.
        /// </summary>
        public static bool Any<T>(this TreeView tv, Func<T, bool> predicate = null, int valueIndex = 1)
        {
            return predicate == null
                ? tv.GetValues<T>(valueIndex).Any()
                : tv.GetValues<T>(valueIndex).Any(predicate);
        }

        /// <summary>
        /// With no predicate, the check reads every value as object from the detected column and
        /// ignores valueIndex. With a predicate it reads T values from valueIndex.
        /// </summary>
        public static bool Any<T>(this ITreeModel model, Func<T, bool> predicate = null, int valueIndex = 1)
        {
            return predicate == null
                ? model.GetValues<object>().Any()
                : model.GetValues<T>(valueIndex).Any(predicate);
        }

        /// <summary>
        /// Resets a column to the width its content needs. It first forces a fixed 5-pixel width
        /// and queues a resize, then returns to GrowOnly sizing with no fixed width.
        /// </summary>
        public static void BestFitColumn(this TreeViewColumn column)
        {
            // A null column, for example a lookup that found nothing, is ignored.
            if (column == null)
            {
                return;
            }

            // The narrow fixed pass drops any width the column had grown to, because a GrowOnly
            // column does not shrink by itself.
            column.Sizing = TreeViewColumnSizing.Fixed;
            column.FixedWidth = 5;
            column.QueueResize();

            column.Sizing = TreeViewColumnSizing.GrowOnly;
            // This will resize the column to its min required width
            column.FixedWidth = -1;
            column.QueueResize();
        }

        /// <summary>
        /// Clears the store under any sort or filter layers. A null model or any other model type
        /// is left alone.
        /// </summary>
        public static void Clear(this TreeView tv)
        {
            switch (tv.GetMainModel())
            {
                case ListStore ls:
                    ls.Clear();
                    break;
                case TreeStore ts:
                    ts.Clear();
                    break;
            }
        }

        /// <summary>
        /// The same as TreeView.Clear, for a combo box's model.
        /// </summary>
        public static void ClearStore(this ComboBox cb)
        {
            switch (cb.Model.GetMainModel())
            {
                case ListStore ls:
                    ls.Clear();
                    break;

                case TreeStore ts:
                    ts.Clear();
                    break;
            }
        }
        #endregion

        #region Image
        /// <summary>
        /// The three image helpers swap the size suffix in the image's Name and translate it again;
        /// see ScaleImage.
        /// </summary>
        public static void ToMediumImage(this Image image)
        {
            ScaleImage(image, "Medium");
        }

        public static void ToSmallImage(this Image image)
        {
            ScaleImage(image, "Small");
        }

        public static void ToLargeImage(this Image image)
        {
            ScaleImage(image, "Large");
        }
        #endregion

        /// <summary>
        /// Pops up menu when the secondary mouse button is released over widget and condition
        /// accepts the widget. A widget that does not listen for button releases is wrapped in a
        /// new EventBox, and the handler is attached to the box.
        /// </summary>
        public static void SetContextMenu(this Widget widget, Menu menu, Predicate<Widget> condition = null, Action<Widget> beforePopup = null)
        {
            // A null condition means the menu is always shown.
            condition ??= _ => true;

            var w = widget;

            if ((widget.Events & EventMask.ButtonReleaseMask) == 0)
            {
                // The widget doesn't support button click events, so we need to wrap it in an EventBox
                var eventBox = new EventBox()
                {
                    Visible = widget.Visible,
                };
                eventBox.AddEvents((int)EventMask.ButtonReleaseMask);
                // Passing false keeps the widget alive. ReplaceBy puts the box in the widget's
                // slot in a Grid or Box parent, and SwitchParent then moves the widget into the
                // box. ReplaceBy must run first, while the widget still has its old parent to
                // locate the slot.
                widget.ReplaceBy(eventBox, false);
                widget.SwitchParent(eventBox);

                // If the widget is later moved elsewhere, the box is put into the new place and
                // the widget is moved back inside it, so the context menu keeps working. The early
                // return ends the handler for the re-parenting into eventBox that this handler
                // itself performs.
                widget.ParentSet += (o, args) =>
                {
                    if (widget.Parent == eventBox)
                        return;

                    widget.ReplaceBy(eventBox, false);
                    widget.SwitchParent(eventBox);
                };

                // From here on the handler goes on the wrapper, but the condition below is still
                // given the original widget.
                w = eventBox;
            }

            w.ButtonReleaseEvent += (o, args) =>
            {
                // Every button release is marked as handled, including primary clicks and releases
                // the condition rejects, so none of them propagate to parent widgets.
                args.RetVal = true;

                // Button 3 is the secondary mouse button. Any other button, or a rejected
                // condition, ends here.
                if (args.Event.Button != 3 || !condition(widget))
                    return;

                menu.Popup();
            };
        }

        /// <summary>
        /// Selects the entry whose value Equals defaultValue. The comparison calls Equals on each
        /// enumerated value, so defaultValue itself may be null.
        /// </summary>
        public static void PopulateLocalized<T>(
            this ComboBox comboBox,
            T defaultValue,
            IList<T> excludedValues = null,
            Dictionary<T, string> overridenStrings = null)
        {
            PopulateLocalized(comboBox, value => value.Equals(defaultValue), excludedValues, overridenStrings);
        }

        /// <summary>
        /// Appends a row of (localized text, value) for each value that
        /// EnumHelper.EachLocalizedValue yields, with excludedValues and overridenStrings passed
        /// through to it. Rows are added only when the model is a ListStore. With any other model
        /// nothing is appended, and iter is TreeIter.Zero.
        /// </summary>
        public static void PopulateLocalized<T>(
            this ComboBox comboBox,
            Predicate<T> isDefault = null,
            IList<T> excludedValues = null,
            Dictionary<T, string> overridenStrings = null)
        {
            var valueSelected = false;
            var store = comboBox.Model as ListStore;

            EnumHelper.EachLocalizedValue<T>((value, text) =>
            {
                var iter = store?.AppendValues(text, value) ?? TreeIter.Zero;

                // Each match activates its row again, so when several values match, the last one
                // stays active.
                if (isDefault != null && isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }, excludedValues, overridenStrings);

            // With no match, the first row is chosen, so a filled combo box starts with a
            // selection. An empty store leaves nothing active.
            if (!valueSelected && store != null && store.GetIterFirst(out var iter))
            {
                comboBox.SetActiveIter(iter);
            }
        }

        /// <summary>
        /// Fills a ListStore directly with (text, value) rows, with no selection step. A null store
        /// makes every step do nothing.
        /// </summary>
        public static void PopulateLocalized<T>(
            this ListStore store,
            IList<T> excludedValues = null,
            Dictionary<T, string> overridenStrings = null)
        {
            EnumHelper.EachLocalizedValue<T>((value, text) =>
            {
                store?.AppendValues(text, value);
            }, excludedValues, overridenStrings);
        }

        /// <summary>
        /// Like PopulateLocalized, but over the values in the caller's list instead of all of T's
        /// values.
        /// </summary>
        public static void PopulateLocalizedFromList<T>(
            this ComboBox comboBox,
            IEnumerable<T> list,
            T defaultValue,
            IList<T> excludedValues = null,
            Dictionary<T, string> overridenStrings = null)
        {
            PopulateLocalizedFromList(comboBox, list, value => value.Equals(defaultValue), excludedValues, overridenStrings);
        }

        /// <summary>
        /// isDefault is required here and is called for every value, so a null predicate throws on
        /// the first row.
        /// </summary>
        public static void PopulateLocalizedFromList<T>(
            this ComboBox comboBox,
            IEnumerable<T> list,
            Predicate<T> isDefault,
            IList<T> excludedValues = null,
            Dictionary<T, string> overridenStrings = null)
        {
            var valueSelected = false;
            var store = comboBox.Model as ListStore;

            EnumHelper.EachLocalizedValuesFromList(list, (value, text) =>
            {
                var iter = store?.AppendValues(text, value) ?? TreeIter.Zero;

                if (isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }, excludedValues, overridenStrings);

            if (!valueSelected && store != null && store.GetIterFirst(out var iter))
            {
                comboBox.SetActiveIter(iter);
            }
        }

        /// <summary>
        /// Selects the entry whose key Equals defaultValue.
        /// </summary>
        public static void PopulateFromDictionary<T>(
            this ComboBox comboBox,
            Dictionary<T, string> dictionary,
            T defaultValue)
        {
            PopulateFromDictionary(comboBox, dictionary, value => value.Equals(defaultValue));
        }

        /// <summary>
        /// Each dictionary value becomes the displayed text in column 0, and its key becomes the
        /// stored value in column 1. Rows follow the dictionary's enumeration order, and the last
        /// matching key ends up active.
        /// </summary>
        public static void PopulateFromDictionary<T>(
            this ComboBox comboBox,
            Dictionary<T, string> dictionary,
            Predicate<T> isDefault)
        {
            var valueSelected = false;
            var store = comboBox.Model as ListStore;

            foreach (var kvp in dictionary)
            {
                var iter = store?.AppendValues(kvp.Value, kvp.Key) ?? TreeIter.Zero;

                if (isDefault(kvp.Key))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }

            if (!valueSelected && store != null && store.GetIterFirst(out var firstIter))
            {
                comboBox.SetActiveIter(firstIter);
            }
        }

        /// <summary>
        /// Selects the entry whose value Equals defaultValue.
        /// </summary>
        public static void PopulateFromList<T>(
            this ComboBox comboBox,
            IEnumerable<T> list,
            T defaultValue)
        {
            PopulateFromList(comboBox, list, value => value.Equals(defaultValue));
        }

        /// <summary>
        /// Rows hold only the value itself, so the store's first column must accept T. A null
        /// isDefault means the first row is selected.
        /// </summary>
        public static void PopulateFromList<T>(
            this ComboBox comboBox,
            IEnumerable<T> list,
            Predicate<T> isDefault = null)
        {
            var valueSelected = false;
            var store = comboBox.Model as ListStore;

            EnumHelper.EachValuesFromList(list, value =>
            {
                var iter = store?.AppendValues(value) ?? TreeIter.Zero;

                if (isDefault != null && isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            });

            if (!valueSelected && store != null && store.GetIterFirst(out var iter))
            {
                comboBox.SetActiveIter(iter);
            }
        }

        /// <summary>
        /// Rows are (textValue(item), item). Nothing happens unless the model is a ListStore, and a
        /// later match replaces an earlier one as the active row.
        /// </summary>
        public static void PopulateObjectsFromList<T>(
            this ComboBox comboBox,
            IEnumerable<T> list,
            Func<T, string> textValue,
            Predicate<T> isDefault)
        {
            if (!(comboBox.Model is ListStore store))
            {
                return;
            }

            var valueSelected = false;

            foreach (var item in list)
            {
                var iter = store.AppendValues(textValue(item), item);
                if (isDefault(item))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }

            if (!valueSelected && store.GetIterFirst(out var itr))
            {
                comboBox.SetActiveIter(itr);
            }
        }

        /// <summary>
        /// Finds the row whose value Equals defaultValue.
        /// </summary>
        public static void SetItemText<T>(
            this ComboBox comboBox,
            T defaultValue,
            string text,
            int textColumn = 0,
            int valueColumn = 1)
        {
            SetItemText<T>(comboBox, value => value.Equals(defaultValue), text, textColumn, valueColumn);
        }

        /// <summary>
        /// Rewrites the text column of the first row whose value column holds a T that isValue
        /// accepts. Foreach stops at that row because the callback returns true. Rows holding
        /// another type or null are skipped. For example, rows (Low, 1) and (High, 2) with isValue
        /// v == 2 and text Max become (Low, 1) and (Max, 2).
        /// </summary>
        public static void SetItemText<T>(
            this ComboBox comboBox,
            Predicate<T> isValue,
            string text,
            int textColumn = 0,
            int valueColumn = 1)
        {
            if (!(comboBox.Model is ListStore store))
            {
                return;
            }

            store.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, valueColumn) is T value) || !isValue(value))
                {
                    return false;
                }

                model.SetValue(iter, textColumn, text);
                return true;
            });
        }

        /// <summary>
        /// Removes every direct child row of parentIter and returns their value-column objects,
        /// leaving out nulls. Removing a row also removes its own descendants, whose values are not
        /// collected.
        /// </summary>
        public static object[] ClearChildren(this TreeView tv, TreeIter parentIter)
        {
            TreePath parentPath = tv.Model.GetPath(parentIter);
            TreePath childrenPath = parentPath.Copy();
            List<object> collectedValues = new();
            int valueIndex = tv.Model.GetSharpValueIndex();

            // Down turns the parent path into the path of its first child, for example 2 into 2:0.
            childrenPath.Down();

            // GetIter fails once no child remains at that position, and that ends the loop.
            while (parentPath.IsAncestor(childrenPath) && tv.Model.GetIter(out var iter, childrenPath))
            {
                var value = tv.Model.GetValue(iter, valueIndex);

                if (value != null)
                    collectedValues.Add(value);

                tv.Model.Remove(ref iter);

                // Rows shift up after a removal, so the path is rebuilt to the first child instead
                // of being advanced.
                childrenPath = parentPath.Copy();
                childrenPath.Down();
            }

            return collectedValues.ToArray();
        }

        /// <summary>
        /// Stores the vertical offset of the enclosing ScrolledWindow under saved-vscroll for
        /// ResetScrollPosition. The key is added, not assigned, so it must be absent;
        /// ResetScrollPosition removes it after use.
        /// </summary>
        public static void SaveScrollPosition(this TreeView tv)
        {
            var scroll = tv.GetParentOfType<ScrolledWindow>();
            if (scroll == null)
            {
                return;
            }

            double position = scroll.Vadjustment.Value;
            tv.Data.Add("saved-vscroll", position);
        }

        /// <summary>
        /// Scrolls back to the saved offset and then forgets it. Nothing happens without a scrolled
        /// parent or a saved double.
        /// </summary>
        public static void ResetScrollPosition(this TreeView tv)
        {
            if (tv.GetParentOfType<ScrolledWindow>() == null)
            {
                return;
            }

            if (!(tv.Data["saved-vscroll"] is double value))
            {
                return;
            }

            // The offset is truncated to whole pixels, so 120.7 becomes 120.
            tv.ScrollToPoint(0, (int)value);
            tv.Data.Remove("saved-vscroll");
        }

        /// <summary>
        /// Because useAlign is false, GTK ignores the 1f alignments and scrolls only as far as
        /// needed to show the row. The tree must have at least one column.
        /// </summary>
        public static void ScrollToIter(this TreeView tv, TreeIter iter)
        {
            var path = tv.Model.GetPath(iter);
            tv.ScrollToCell(path, tv.Columns[0], false, 1f, 1f);
        }

        /// <summary>
        /// Appends under parent, or at top level when parent is null. The model-level overload
        /// handles sort and filter layers.
        /// </summary>
        public static TreeIter AppendValues(this TreeView tv, TreeIter? parent, params object[] values)
        {
            return AppendValues(tv.Model, parent, values);
        }

        public static TreeIter AppendValues(this TreeView tv, params object[] values)
        {
            return AppendValues(tv.Model, values);
        }

        /// <summary>
        /// Finds or creates a chain of group rows under parent, one level for each segment that
        /// GroupConnectionManager.SplitGroup returns. Each level is matched against the path built
        /// so far, joined with backslashes. Segments A, B and C look up A, then A\B, then A\B\C,
        /// each under the row found or made for the previous one. Returns the deepest row.
        /// </summary>
        public static TreeIter FindOrAddNodeGroup(this TreeView tv,
            TreeIter parent,
            string groupName,
            int groupCol,
            object tag)
        {
            // TreeIter.Zero as parent means there is no anchor row, so nothing is searched or
            // added.
            if (TreeIter.Zero.Equals(parent))
            {
                return TreeIter.Zero;
            }

            var groupSplit = GroupConnectionManager.SplitGroup(groupName, false);
            string currentGroupPath = string.Empty;
            foreach (var group in groupSplit)
            {
                if (!string.IsNullOrEmpty(currentGroupPath))
                {
                    currentGroupPath += "\\" + group;
                }
                else
                {
                    currentGroupPath = group;
                }

                parent = tv.FindOrAddNodeSubGroup(parent, currentGroupPath, group, groupCol, tag);
            }

            return parent;
        }

        /// <summary>
        /// Searches only the direct children of root for a row whose groupCol holds groupName, as a
        /// plain string, a StringTag's Value or a Connection's Group. If none matches, a row is
        /// appended under root.
        /// </summary>
        public static TreeIter FindOrAddNodeSubGroup(this TreeView tv,
            TreeIter root,
            string groupName,
            string text,
            int groupCol,
            object tag)
        {
            // Ignore the current node if there is no parent node.
            if (TreeIter.Zero.Equals(root))
            {
                return TreeIter.Zero;
            }

            int i = 0;
            // The post-increment asks for child 0, 1, 2 and so on. IterNthChild fails after the
            // last child, which ends the scan.
            while (tv.Model.IterNthChild(out var child, root, i++))
            {
                var sharpValue = tv.Model.GetValue(child, groupCol);

                string value = sharpValue switch
                {
                    string s => s,
                    StringTag sTag => sTag.Value,
                    Connection connectionValue => connectionValue.Group,
                    _ => null
                };

                // String equality here is ordinal and case-sensitive, so Servers and servers are
                // separate groups.
                if (value == groupName)
                {
                    return child;
                }
            }

            // Ajout du groupe s'il n'existe pas.
            if (tag is string strTag)
            {
                // A string tag is stored as a StringTag, not as a bare string.
                tag = new StringTag(strTag);
            }

            // The new row is (text, themed group icon, full group path, tag), so the model's first
            // four columns must take those types.
            return tv.AppendValues(root, text, ImageResources.GetSvgSmallImage(SvgNames.Group, ImagePaletteType.Themed, ImageEffect.None).ToPixbuf(), groupName, tag);
        }

        /// <summary>
        /// Returns the first row, in Foreach order, whose colTxt value is a string exactly equal to
        /// text. It returns TreeIter.Zero when nothing matches or tv is null.
        /// </summary>
        public static TreeIter FindTreeNodeByText(this TreeView tv, string text, int colTxt = 0)
        {
            if (tv == null)
            {
                return TreeIter.Zero;
            }

            TreeIter result = TreeIter.Zero;
            tv.Model.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, colTxt) is string itemText))
                {
                    return false;
                }

                if (!itemText.Equals(text, StringComparison.Ordinal))
                {
                    return false;
                }

                result = iter;

                return true;
            });

            return result;
        }

        /// <summary>
        /// Appends a top-level row to the combo box's model, through any sort or filter layers.
        /// </summary>
        public static TreeIter AppendValues(this ComboBox cb, params object[] values)
        {
            return AppendValues(cb.Model, values);
        }

        /// <summary>
        /// Appends a row of the GTK model
        /// </summary>
        /// <param name="store">The model on which to append the row</param>
        /// <param name="values">The new row's values</param>
        /// <returns>An iterator for the new row</returns>
        public static TreeIter AppendValues(this ITreeModel store, params object[] values)
        {
            // Sort and filter models cannot take rows directly. The row goes into the child model,
            // recursively through any further layers, and its iter is converted back into the
            // wrapper's iter. Any other model type gives TreeIter.Zero.
            return store switch
            {
                TreeStore ts => ts.AppendValues(values),
                ListStore ls => ls.AppendValues(values),
                TreeModelSort sort => sort.ConvertChildIterToIter(sort.Model.AppendValues(values)),
                TreeModelFilter filter => filter.ConvertChildIterToIter(filter.ChildModel.AppendValues(values)),
                _ => TreeIter.Zero
            };
        }

        /// <summary>
        /// A null parent means a top-level row, handled by the overload without a parent.
        /// </summary>
        public static TreeIter AppendValues(this ITreeModel store, TreeIter? parent, params object[] values)
        {
            if (parent == null)
                return store.AppendValues(values);

            return store switch
            {
                TreeStore ts => ts.AppendValues(parent.Value, values),
                ListStore ls => ls.AppendValues(parent.Value, values),
                TreeModelSort sort => sort.ConvertChildIterToIter(sort.Model.AppendValues(parent.Value, values)),
                TreeModelFilter filter => filter.ConvertChildIterToIter(filter.ChildModel.AppendValues(parent.Value, values)),
                _ => TreeIter.Zero
            };
        }

        /// <summary>
        /// Links sensitivity across each grid row. When any child's sensitive property changes,
        /// every cell in that child's top row is set to the same value. The column count and the
        /// child list are taken once here, so children added later get no handler.
        /// </summary>
        public static void EnableAutoRowSensitivity(this Grid grid)
        {
            var nbCol = grid.GetColumnCount();

            grid.Children.ForEach((widget) =>
            {
                widget.AddNotification("sensitive", (_, _) =>
                {
                    // A widget that has since left this grid is ignored.
                    if (!(grid[widget] is Grid.GridChild gridChild))
                        return;

                    var rowN = gridChild.TopAttach;

                    // With 3 columns and a child on row 2, cells (0,2), (1,2) and (2,2) are
                    // updated. Setting an unchanged value notifies nothing, so the handlers on the
                    // other cells do not loop.
                    for (int i = 0; i < nbCol; ++i)
                    {
                        var associatedWidget = grid.GetChildAt(i, rowN);
                        if (associatedWidget != null)
                            associatedWidget.Sensitive = gridChild.Child.Sensitive;
                    }
                });
            });
        }

        /// <summary>
        /// Returns the first widget that matches. All direct children are tested before any child
        /// container is searched, and sub-containers are searched in child order. A matching
        /// container is returned without being searched. Gives null when nothing matches.
        /// </summary>
        public static Widget Find(this Container container, Predicate<Widget> predicate)
        {
            var children = new List<Container>();
            foreach (var child in container.Children)
            {
                if (!predicate(child))
                {
                    if (child is Container childContainer)
                        children.Add(childContainer);
                    continue;
                }

                return child;
            }

            return children.Select(subContainer => subContainer.Find(predicate)).FirstOrDefault(subWidget => subWidget != null);
        }

        /// <summary>
        /// The same search order as Find with a predicate, matching on exact Name.
        /// </summary>
        public static Widget Find(this Container container, string id)
        {
            var children = new List<Container>();

            foreach (var child in container.Children)
            {
                if (child.Name == id)
                {
                    return child;
                }

                if (child is Container childContainer)
                {
                    children.Add(childContainer);
                }
            }

            return children.Select(subContainer => subContainer.Find(id)).FirstOrDefault(found => found != null);
        }

        /// <summary>
        /// Removes widget from wherever it sits below root, using the same order as Find, and
        /// reports whether it was found. Any stops at the first subtree that removed it.
        /// </summary>
        public static bool FindAndRemove(this Container root, Widget widget)
        {
            var children = new List<Container>();

            foreach (Widget child in root)
            {
                if (child == widget && child.Parent is Container container)
                {
                    container.Remove(child);
                    return true;
                }

                if (child is Container subContainer)
                {
                    children.Add(subContainer);
                }
            }

            return children.Any(subContainer => subContainer.FindAndRemove(widget));
        }

        /// <summary>
        /// Replaces a widget by another. This work in conjuction with WidgetUtils.Find and WidgetUtils.FindAndRemove functions to modify the
        /// UI at runtime.
        /// </summary>
        /// <param name="widget">The widget instance to replace</param>
        /// <param name="newWidget">The new widget that will replace the old one</param>
        /// <param name="disposeOldWidget">Utility param that specifies if we also want to dispose of the removed widget</param>
        public static void ReplaceBy(this Widget widget, Widget newWidget, bool disposeOldWidget = true)
        {
            // Puts newWidget in widget's slot in a Grid or Box parent and removes widget. A widget
            // with no container parent returns before the try block.
            if (!(widget.Parent is Container parent))
            {
                return;
            }

            // When disposeOldWidget is true, the finally block disposes widget after every path
            // through the try. That includes the early returns and parents that are neither Grid
            // nor Box.
            try
            {
                switch (parent)
                {
                    // Replace the widget for grids
                    case Grid grid:
                        {
                            if (!(grid[widget] is Grid.GridChild gridChild))
                            {
                                return;
                            }

                            // The new widget takes the old one's left and top cell, with a
                            // one-by-one span.
                            grid.Attach(newWidget, gridChild.LeftAttach, gridChild.TopAttach, 1, 1);
                            grid.Remove(widget);
                            break;
                        }

                    // Replace the widget for box
                    case Box box:
                        {
                            if (!(box[widget] is Box.BoxChild boxChild))
                            {
                                return;
                            }

                            // Pack type and position are read before removal, because the child
                            // record goes away with the widget. Add appends newWidget at the end,
                            // and the saved position then moves it back. Replacing the third of
                            // four children leaves the new one third.
                            var packtype = boxChild.PackType;
                            var position = boxChild.Position;

                            box.Remove(widget);
                            box.Add(newWidget);

                            if (box[newWidget] is Box.BoxChild newWidgetChild)
                            {
                                newWidgetChild.PackType = packtype;
                                newWidgetChild.Position = position;
                            }

                            break;
                        }
                }
            }
            finally
            {
                if (disposeOldWidget)
                {
                    widget.Dispose();
                }
            }
        }

        /// <summary>
        /// Lazily yields every descendant of type T, depth first. A matching child is yielded but
        /// not searched, so a container of type T hides its own descendants.
        /// </summary>
        public static IEnumerable<T> GetAllChildrenOfType<T>(this Container root)
        {
            foreach (var child in root.Children)
            {
                switch (child)
                {
                    case T childOfType:
                        yield return childOfType;
                        break;

                    case Container childContainer:
                        foreach (var result in childContainer.GetAllChildrenOfType<T>())
                        {
                            yield return result;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// The base store under the view's model, or null when the view has none.
        /// </summary>
        public static ITreeModel GetMainModel(this TreeView tv)
        {
            return tv.Model.GetMainModel();
        }

        /// <summary>
        /// Strips every sort and filter layer, however deeply nested. Sort over Filter over
        /// ListStore gives the ListStore.
        /// </summary>
        public static ITreeModel GetMainModel(this ITreeModel model)
        {
            var current = model;
            while (current is TreeModelSort or TreeModelFilter)
            {
                current = current.GetChildModel();
            }

            return current;
        }

        /// <summary>
        /// Removes a single layer only. Any model that is not a sort or filter model is returned as
        /// it is.
        /// </summary>
        public static ITreeModel GetChildModel(this ITreeModel model)
        {
            ITreeModel current = model;
            switch (current)
            {
                case TreeModelFilter filter:
                    current = filter.ChildModel;
                    break;

                case TreeModelSort sort:
                    current = sort.Model;
                    break;
            }

            return current;
        }

        /// <summary>
        /// The column count is the furthest right edge of any child. Children at left 0 width 2 and
        /// left 3 width 1 give 4. Unused columns in between count, and an empty grid gives 0.
        /// </summary>
        public static int GetColumnCount(this Grid grid)
        {
            var nbCol = 0;
            foreach (var child in grid.Children)
            {
                if (!(grid[child] is Grid.GridChild gridChild))
                {
                    continue;
                }

                var left = gridChild.LeftAttach;
                var width = gridChild.Width;
                var columnNumber = left + width;
                nbCol = nbCol >= columnNumber ? nbCol : columnNumber;
            }
            return nbCol;
        }

        /// <summary>
        /// The same direct-children-first order as Find. A null root gives null.
        /// </summary>
        public static T GetFirstChildOfType<T>(this Container root) where T : class
        {
            if (root == null)
            {
                return default;
            }

            var children = new List<Container>();

            foreach (var child in root.Children)
            {
                switch (child)
                {
                    case T childOfType:
                        return childOfType;
                    case Container containerChild:
                        children.Add(containerChild);
                        break;
                }
            }

            return children.Select(containerChild => containerChild.GetFirstChildOfType<T>()).FirstOrDefault(result => result != null);
        }

        /// <summary>
        /// Returns the first row in Foreach order whose value at valueIndex Equals value, or
        /// TreeIter.Zero. Null cells are skipped. -1 is not resolved here; the default column is 1.
        /// </summary>
        public static TreeIter GetIterFromValue(this ITreeModel model, object value, int valueIndex = 1)
        {
            TreeIter result = TreeIter.Zero;

            model.Foreach((nmodel, path, iter) =>
            {
                var currentValue = model.GetValue(iter, valueIndex);

                if (currentValue == null || !currentValue.Equals(value))
                {
                    return false;
                }

                result = iter;
                return true;
            });

            return result;
        }

        /// <summary>
        /// Matches with Equals on each row's value.
        /// </summary>
        public static TreeIter GetIter<T>(this ITreeModel model, T value, int valueIndex = -1)
        {
            return model.GetIter<T>(v => v.Equals(value), valueIndex);
        }

        /// <summary>
        /// -1 resolves to the detected value column. Returns the first row, in Foreach order, whose
        /// cell is a T the predicate accepts, or TreeIter.Zero.
        /// </summary>
        public static TreeIter GetIter<T>(this ITreeModel model, Predicate<T> predicate, int valueIndex = -1)
        {
            TreeIter result = TreeIter.Zero;

            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            model.Foreach((_, path, iter) =>
            {
                var value = model.GetValue(iter, valueIndex);

                if (!(value is T tValue) || !predicate(tValue))
                {
                    return false;
                }

                result = iter;
                return true;
            });

            return result;
        }

        /// <summary>
        /// Returns the nearest ancestor of type T. The loop only ends with parent null, so the
        /// final line gives null when no ancestor matches. A MissingIntPtrCtorException raised
        /// while getting a parent wrapper also gives null.
        /// </summary>
        public static T GetParentOfType<T>(this Widget widget) where T : Widget
        {
            try
            {
                var parent = widget.Parent;
                while (parent != null)
                {
                    if (parent is T desiredParent)
                    {
                        return desiredParent;
                    }

                    parent = parent.Parent;
                }

                return parent as T;
            }
            catch (MissingIntPtrCtorException)
            {
                return default;
            }
        }

        /// <summary>
        /// Copies the widget's on-screen area and scales it to fit the requested size with its
        /// aspect ratio kept. Both scale factors are computed and the smaller is used. A 400x200
        /// widget asked for 100x100 gives scales 0.25 and 0.5, so the result is 100x50. -1 keeps
        /// that dimension at its original size.
        /// </summary>
        public static Pixbuf GetPixbuf(this Widget widget, int outputWidth = -1, int outputHeight = -1)
        {
            var allocation = widget.Allocation;
            var originalWidth = allocation.Width;
            var originalHeight = allocation.Height;

            outputWidth = outputWidth == -1 ? originalWidth : outputWidth;
            outputHeight = outputHeight == -1 ? originalHeight : outputHeight;

            double scaleX = (double)outputWidth / allocation.Width;
            double scaleY = (double)outputHeight / allocation.Height;

            double scale = Math.Min(scaleX, scaleY);

            int scaledWidth = (int)(allocation.Width * scale);
            int scaledHeight = (int)(allocation.Height * scale);

            var pixbuf = Pixbuf.FromWindow(widget.Window, 0, 0, allocation.Width, allocation.Height);

            return pixbuf.ScaleSimple(scaledWidth, scaledHeight, InterpType.Bilinear);
        }

        /// <summary>
        /// Reports whether any row's valueIndex cell is a string exactly equal to name, compared
        /// ordinally. Column 0 is the default.
        /// </summary>
        public static bool ContainsName(this ComboBox comboBox, string name, int valueIndex = 0)
        {
            bool isValueFound = false;
            comboBox.Model.Foreach((model, path, iter) =>
            {
                if (model.GetValue(iter, valueIndex) is string nameValue && nameValue.Equals(name, StringComparison.Ordinal))
                {
                    isValueFound = true;
                    return true; // Stop enumerating
                }
                return false; // Continue enumerating
            });

            return isValueFound;
        }

        /// <summary>
        /// Gives default when nothing is active or when the active row's cell is not a T.
        /// </summary>
        public static T GetSelectedValue<T>(this ComboBox comboBox, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = comboBox.Model.GetSharpValueIndex();
            }

            if (!comboBox.GetActiveIter(out var iter))
            {
                return default;
            }

            if (comboBox.Model.GetValue(iter, valueIndex) is T value)
            {
                return value;
            }

            return default;
        }

        /// <summary>
        /// Records the selected rows as path strings such as 0:2 under selected-nodes. Any older
        /// record is removed first, so Add does not find the key already present. Positions are
        /// kept, not rows, so after the model changes a saved path may point to a different row.
        /// </summary>
        public static void SaveSelectedNodes(this TreeView tv)
        {
            tv.Data.Remove("selected-nodes");
            var selectedNodes = new List<string>();
            tv.Selection.SelectedForeach((_, path, _) =>
            {
                selectedNodes.Add(path.ToString());
            });
            tv.Data.Add("selected-nodes", selectedNodes.ToArray());
        }

        /// <summary>
        /// Selects each saved path again, expanding it and its ancestors. The view scrolls so the
        /// row sits a quarter of the way down, and with several paths the last one decides the
        /// scroll. The record is not removed, so it can be applied more than once.
        /// </summary>
        public static void ResetSelectedNodes(this TreeView tv)
        {
            string[] selectedNodesStr;

            // A missing record, a record of another type or an error while reading it means
            // nothing is restored.
            try
            {
                if (!(tv.Data["selected-nodes"] is string[] selectedNodes))
                {
                    return;
                }

                selectedNodesStr = selectedNodes;
            }
            catch
            {
                return;
            }

            foreach (var selectedNode in selectedNodesStr)
            {
                var path = new TreePath(selectedNode);
                tv.ExpandToPath(path);
                tv.Selection.SelectPath(path);
                tv.ScrollToCell(path, null, true, 0.25f, 0);
            }
        }

        /// <summary>
        /// Takes the first selected path only. Unlike the combo box version, the cell is cast
        /// rather than type-tested, so a value that is not a T throws.
        /// </summary>
        public static T GetSelectedValue<T>(this TreeView tv, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = tv.Model.GetSharpValueIndex();
            }

            var iter = tv.Selection.GetSelectedRows().FirstOrDefault();
            if (iter == null)
            {
                return default;
            }

            if (!tv.Model.GetIter(out TreeIter titer, iter))
            {
                return default;
            }

            return (T)tv.Model.GetValue(titer, valueIndex);
        }

        /// <summary>
        /// Collects the values of the selected rows that hold a T, in selection order. Each
        /// selected path is resolved against the main model under any sort or filter layers.
        /// </summary>
        public static IEnumerable<T> GetSelectedValues<T>(this TreeView tv, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = tv.Model.GetSharpValueIndex();
            }

            var result = new List<T>();

            foreach (var iter in tv.Selection.GetSelectedRows())
            {
                if (iter == null)
                {
                    return null;
                }

                if (!tv.GetMainModel().GetIter(out TreeIter titer, iter))
                {
                    continue;
                }

                if (tv.Model.GetValue(titer, valueIndex) is T tValue)
                {
                    result.Add(tValue);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first value, in Foreach order, that is a T the predicate accepts, or
        /// default(T). -1 resolves to the detected column.
        /// </summary>
        public static T FirstOrDefault<T>(this ITreeModel model, Predicate<T> predicate, int valueIndex = -1)
        {
            var result = default(T);

            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            model.Foreach((_, _, titer) =>
            {
                if (!(model.GetValue(titer, valueIndex) is T value) || !predicate(value))
                {
                    return false;
                }

                result = value;
                return true;
            });

            return result;
        }

        /// <summary>
        /// Visits every row, because the callback always returns false. The default column is 1 and
        /// is not detected.
        /// </summary>
        public static void ForEach<T>(this ITreeModel model, Action<T> action, int valueIndex = 1)
        {
            model.Foreach((_, _, titer) =>
            {
                if (model.GetValue(titer, valueIndex) is T value)
                {
                    action(value);
                }

                return false;
            });
        }

        /// <summary>
        /// Runs the action on each value of the store that passes the filter, and redraws its row.
        /// </summary>
        public static void ForEachItem<T>(this TreeView tv, Action<T> action, ITreeModel store, int valueIndex, Predicate<T> filter = null)
        {
            // EmitRowChanged lets views redraw a row whose object was changed in place. Changing
            // an object's fields does not notify the model by itself.
            store.Foreach((model, path, titer) =>
            {
                if (model.GetValue(titer, valueIndex) is T value && (filter == null || filter(value)))
                {
                    action(value);
                    model.EmitRowChanged(path, titer);
                }

                return false;
            });
        }

        /// <summary>
        /// Calls action on each widget in the size group.
        /// </summary>
        public static void Foreach(this SizeGroup sizeGroup, Action<Widget> action)
        {
            foreach (var widget in sizeGroup.Widgets)
            {
                action(widget);
            }
        }

        /// <summary>
        /// Builds the full result list at once, not lazily, so later model changes do not alter it.
        /// </summary>
        public static IEnumerable<T> Where<T>(this ITreeModel model, Predicate<T> predicate, int valueIndex = 1)
        {
            var list = new List<T>();
            model.Foreach((_, _, titer) =>
            {
                if (model.GetValue(titer, valueIndex) is T value && predicate(value))
                {
                    list.Add(value);
                }

                return false;
            });

            return list;
        }

        /// <summary>
        /// Counts the rows whose cell is a T the predicate accepts.
        /// </summary>
        public static int Count<T>(this ITreeModel model, Predicate<T> predicate, int valueIndex = 1)
        {
            var count = 0;
            model.Foreach((_, _, titer) =>
            {
                if (model.GetValue(titer, valueIndex) is T value && predicate(value))
                {
                    count++;
                }

                return false;
            });

            return count;
        }

        /// <summary>
        /// Sort and filter layers are looked through, so values come from every row of the base
        /// store in its own order. A filter that shows 2 of 5 rows still gives 5 values.
        /// </summary>
        public static IEnumerable<T> GetValues<T>(this ITreeModel model, int valueIndex = -1)
        {
            if (model is TreeModelSort or TreeModelFilter)
            {
                return GetValues<T>(model.GetChildModel(), valueIndex);
            }

            // -1 is resolved only after unwrapping, against the base store's columns.
            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            List<T> values = new List<T>();
            model.Foreach((_, _, titer) =>
            {
                if (model.GetValue(titer, valueIndex) is T value)
                {
                    values.Add(value);
                }

                return false;
            });

            return values;
        }

        /// <summary>
        /// Adds each iter to the selection. In single selection mode each call replaces the
        /// previous one.
        /// </summary>
        public static void SelectIter(this TreeView tv, params TreeIter[] iters)
        {
            foreach (var iter in iters)
            {
                tv.Selection.SelectIter(iter);
            }
        }

        public static IEnumerable<T> GetValues<T>(this ComboBox cb, int valueIndex = -1)
        {
            return GetValues<T>(cb.Model, valueIndex);
        }

        public static IEnumerable<T> GetValues<T>(this TreeView tv, int valueIndex = -1)
        {
            return GetValues<T>(tv.Model, valueIndex);
        }

        /// <summary>
        /// For a container, true when GTK has marked one of its direct children as the focus child.
        /// The container's own focus is not checked. Any other widget reports its own focus.
        /// </summary>
        public static bool IsChildFocused(this Widget widget, Widget[] excludedWidgets = null)
        {
            if (widget is Container container)
            {
                return container.FocusChild != null;
            }
            else
            {
                return widget.HasFocus;
            }
        }

        /// <summary>
        /// False for null, and for a window with no GDK window yet.
        /// </summary>
        public static bool IsFullscreen(this Window window)
        {
            if (window == null)
            {
                return false;
            }
            var gdkWindow = window.Window;
            return gdkWindow != null && gdkWindow.IsFullscreen();
        }

        /// <summary>
        /// Tests only the Fullscreen bit of the GDK window's state.
        /// </summary>
        public static bool IsFullscreen(this Gdk.Window window)
        {
            return (window.State & WindowState.Fullscreen) == WindowState.Fullscreen;
        }

        /// <summary>
        /// Converts the iter through each sort or filter layer down to the base store and removes
        /// the row there. The caller's iter is updated by ref only when the model is itself a
        /// store. Other model types are ignored.
        /// </summary>
        public static void Remove(this ITreeModel model, ref TreeIter iter)
        {
            switch (model)
            {
                case TreeModelFilter filter:
                    {
                        var realIter = filter.ConvertIterToChildIter(iter);
                        Remove(filter.ChildModel, ref realIter);
                        break;
                    }
                case TreeModelSort sort:
                    {
                        var realIter = sort.ConvertIterToChildIter(iter);
                        Remove(sort.Model, ref realIter);
                        break;
                    }
                case TreeStore treeStore:
                    treeStore.Remove(ref iter);
                    break;

                case ListStore listStore:
                    listStore.Remove(ref iter);
                    break;
            }
        }

        public static void SelectNone(this ComboBox comboBox) => comboBox.SetActiveIter(TreeIter.Zero);

        /// <summary>
        /// Re-add or remove a container's separator children depending on their state.<br/>
        /// This is designed to work with menu popup in GTK4.<br/>
        /// Basically, it will add or remove a separator widget depeding on <br/>
        /// its visibility and the one of its siblings
        /// </summary>
        /// <param name="container">The container to update</param>
        public static void UpdateSeparators(this Container container)
        {
            // Walks the children once, keeping the last visible child that counts as content. A
            // separator is hidden when it would come first or straight after a visible separator.
            // It is shown again when it follows visible content. A trailing visible separator is
            // hidden at the end. Sep, Item, Sep, Sep, Item, Sep ends as hidden, shown, shown,
            // hidden, shown, hidden.
            Widget previousChild = null;
            foreach (var child in container.Children)
            {
                // A visible container with no visible children is skipped entirely, so an empty
                // section does not count as content.
                if (child is Container childContainer && child.Visible)
                {
                    // Sections with nested containers
                    if (childContainer.Children.LastOrDefault(w => w.Visible) == null)
                        continue;

                    // Non-empty sections
                    previousChild = child;
                }

                // A first separator, or one after a visible separator, is redundant.
                bool removeOrHideSeparator = child is Separator && (
                    (previousChild is Separator && previousChild.Visible) || previousChild == null);

                if (removeOrHideSeparator)
                    child.Visible = false;

                // A hidden separator that follows visible content is shown again and becomes the
                // new last child.
                if (child.Visible)
                    previousChild = child;
                else if (child is Separator && previousChild is not Separator && 
                    previousChild != null && previousChild.Visible)
                {
                    child.Visible = true;
                    previousChild = child;
                }
            }

            // Last Separator in container needs to be removed
            if (previousChild is Separator && previousChild.Visible)
                previousChild.Visible = false;
        }

        /// <summary>
        /// Removes rows from the last selected to the first, so each removal leaves the paths still
        /// to be removed unchanged. With rows 1 and 3 selected, removing 1 first would shift path 3
        /// onto the old row 4.
        /// </summary>
        public static void RemoveSelected(this TreeView tv)
        {
            foreach (var selectedPath in tv.Selection.GetSelectedRows().Reverse())
            {
                if (tv.Model.GetIter(out TreeIter iter, selectedPath))
                {
                    tv.Model.Remove(ref iter);
                }
            }
        }

        /// <summary>
        /// Removes every row whose cell Equals value. It searches again from the start after each
        /// removal instead of removing inside Foreach, so the cost grows with rows times matches.
        /// </summary>
        public static void RemoveValue(this ITreeModel model, object value, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            TreeIter iter;
            while (!(iter = model.GetIterFromValue(value, valueIndex)).Equals(TreeIter.Zero))
            {
                model.Remove(ref iter);
            }
        }

        /// <summary>
        /// Wraps widget in a MaxWidthContainer. When the widget has a parent, the wrapper is
        /// appended to that parent with Add rather than placed at the old position. Without a
        /// parent, the wrapper stays unparented and can be reached through widget.Parent.
        /// </summary>
        public static void SetMaxWidth(this Widget widget, int maxWidth)
        {
            var listBoxParent = widget.Parent as Container;
            var container = new MaxWidthContainer(maxWidth);

            if (listBoxParent != null)
            {
                listBoxParent.Remove(widget);
                listBoxParent.Add(container);
            }

            container.Add(widget);
            // ShowAll makes both the wrapper and the wrapped widget visible.
            container.ShowAll();
        }

        /// <summary>
        /// Utility method to hide a separator if no other widgets are visible afterward
        /// </summary>
        /// <param name="menu">The GTK menu in which we need to modify the separator states</param>
        public static void SetSeparatorStates(this Menu menu)
        {
            // Walks the items from last to first, so each separator already knows whether a
            // visible item lies below it before the next separator or the end of the menu.
            // Submenus are processed recursively. If no visible item lies above the topmost
            // separator left shown, it is hidden too. For Sep, A, Sep, hidden B, both separators
            // end up hidden.
            var isNextWidgetVisible = false;
            SeparatorMenuItem separatorToHide = null;

            if (menu == null)
                return;

            foreach (var widget in menu.Children.Reverse())
            {
                if (widget is SeparatorMenuItem separator)
                {
                    // The flag is reset after each separator, so it then tracks the items above
                    // this separator.
                    separator.Visible = isNextWidgetVisible;
                    isNextWidgetVisible = false;
                    if (!separator.Visible)
                        continue;

                    separatorToHide = separator;
                }
                else if (widget is MenuItem item)
                {
                    if (item.Submenu is Menu submenu)
                        SetSeparatorStates(submenu);

                    if (item.Visible)
                        isNextWidgetVisible = true;
                }
            }

            if (!isNextWidgetVisible && separatorToHide != null)
                separatorToHide.Visible = false;
        }


        /// <summary>
        /// Matches with Equals on each row's value.
        /// </summary>
        public static bool SelectValue<T>(this ComboBox comboBox, T value, int valueColumn = -1)
        {
            return comboBox.SelectValue<T>(v => v.Equals(value), valueColumn);
        }

        /// <summary>
        /// Activates the first matching row and reports whether one was found. Nothing changes when
        /// no row matches. -1 resolves to the detected column.
        /// </summary>
        public static bool SelectValue<T>(this ComboBox comboBox, Predicate<T> predicate, int valueColumn = -1)
        {
            if (valueColumn == -1)
            {
                valueColumn = comboBox.Model.GetSharpValueIndex();
            }

            var model = comboBox.Model;
            if (model == null)
            {
                return false;
            }

            var iter = model.GetIter(predicate, valueColumn);

            var result = !iter.Equals(TreeIter.Zero);

            if (result)
            {
                comboBox.SetActiveIter(iter);
            }

            return result;
        }



        /// <summary>
        /// Stores tag in the widget's Data under tag, replacing any earlier value.
        /// </summary>
        public static void SetTag(this Widget widget, object tag)
        {
            widget.Data["tag"] = tag;
        }

        /// <summary>
        /// The value is cast, so an unset tag gives null for reference types and throws for value
        /// types.
        /// </summary>
        public static T GetTag<T>(this Widget widget)
        {
            return (T)widget.Data["tag"];
        }

        /// <summary>
        /// Utility function to retrieve the index of a GtkSharpValue column<br/>
        /// Check against "GtkSharpValue" custom type and fallbacks to value that makes sense
        /// </summary>
        /// <param name="model">The GTK model in which we try to retrieve the GtkSharpValue index</param>
        /// <returns>The storeId of the GtkSharpValue column</returns>
        public static int GetSharpValueIndex(this ITreeModel model)
        {
            // Column 1 is preferred when it holds that type. Otherwise the highest-numbered such
            // column wins. Failing both, the result is 1 when there are two or more columns, else
            // 0. Types string, Pixbuf, string, value type give 3; two string columns give 1; a
            // single column gives 0.
            static bool CheckColumn(ITreeModel model, int i)
            {
                return model.GetColumnType(i) == GtkSharpValueType;
            }

            var nCols = model.NColumns;

            var hasMoreThanOneColumn = nCols > 1;
            if (hasMoreThanOneColumn && CheckColumn(model, 1))
            {
                return 1;
            }

            // Reverse loop to find custom column, typically at the end
            for (var i = nCols - 1; i >= 0; i--)
            {
                if (i != 1 && CheckColumn(model, i)) return i;
            }

            // Default to "1" if we have more than one column
            return hasMoreThanOneColumn ? 1 : 0;
        }

        /// <summary>
        /// Matches with Equals on each row's value.
        /// </summary>
        public static bool SelectValue<T>(this TreeView tv, T value, int valueColumn = -1)
        {
            return tv.SelectValue<T>(v => v.Equals(value), valueColumn);
        }

        /// <summary>
        /// Selects the first matching row and reports whether one was found. In multiple selection
        /// mode earlier selections stay.
        /// </summary>
        public static bool SelectValue<T>(this TreeView tv, Predicate<T> predicate, int valueColumn = -1)
        {
            var model = tv.Model;
            if (model == null)
            {
                return false;
            }

            if (valueColumn == -1)
            {
                valueColumn = model.GetSharpValueIndex();
            }

            var iter = model.GetIter(predicate, valueColumn);

            var result = !iter.Equals(TreeIter.Zero);

            if (result)
            {
                tv.Selection.SelectIter(iter);
            }

            return result;
        }

        /// <summary>
        /// For a sort or filter model, the iter is converted to the child model's iter and the call
        /// recurses on the child, so nested layers are peeled off one per step. A null model does
        /// nothing.
        /// </summary>
        public static void SetValue(this ITreeModel model, TreeIter iter, int column, object value)
        {
            var child = model.GetChildModel();

            switch (model)
            {
                case TreeModelFilter filter:
                    {
                        child.SetValue(filter.ConvertIterToChildIter(iter), column, value);
                        break;
                    }
                case TreeModelSort sort:
                    {
                        child.SetValue(sort.ConvertIterToChildIter(iter), column, value);
                        break;
                    }

                default:
                    if (model == null)
                    {
                        return;
                    }

                    model.SetValue(iter, column, value);
                    break;
            }
        }

        /// <summary>
        /// Sets one value per column, in column order, on the base store. values must have at least
        /// as many entries as the model has columns.
        /// </summary>
        public static void SetValues(this ITreeModel model, TreeIter iter, params object[] values)
        {
            var child = model.GetChildModel();

            switch (model)
            {
                case TreeModelFilter filter:
                    {
                        child.SetValues(filter.ConvertIterToChildIter(iter), values);
                        break;
                    }
                case TreeModelSort sort:
                    {
                        child.SetValues(sort.ConvertIterToChildIter(iter), values);
                        break;
                    }

                default:
                    if (model == null)
                    {
                        return;
                    }

                    for (int column = 0; column < model.NColumns; column++)
                    {
                        model.SetValue(iter, column, values[column]);
                    }
                    break;
            }
        }

        /// <summary>
        /// Shows or hides every widget in the size group together.
        /// </summary>
        public static void SetVisible(this SizeGroup sizeGroup, bool isVisible)
        {
            foreach (var widget in sizeGroup.Widgets)
            {
                widget.Visible = isVisible;
            }
        }

        /// <summary>
        /// Hands the container to BuilderHelper.Translate.
        /// </summary>
        public static void Translate(this Container container)
        {
            BuilderHelper.Translate(container);
        }

        /// <summary>
        /// Overwrites the columns of the first selected row with values, in column order. Nothing
        /// happens when no row is selected.
        /// </summary>
        public static void UpdateSelectedRow(this TreeView tv, params object[] values)
        {
            var firstSelectedRow = tv.Selection.GetSelectedRows().FirstOrDefault();
            if (firstSelectedRow == null)
            {
                return;
            }

            tv.Model.GetIter(out var selectedIter, firstSelectedRow);
            tv.Model.SetValues(selectedIter, values);
        }

        #region GTK4 Utils

        /// <summary>
        /// Utility function that find the ID of the first GTK widget that is not of
        /// type Gtk.Menu* or Gtk.Popover*, starting from a caller file path
        /// The GTK file must have the same path and similar names as source file
        /// </summary>
        /// <param name="filePath">The path caller file</param>
        /// <returns>The ID of the glade file's widget</returns>
        public static string GetTopLevelWidgetID([CallerFilePath] string filePath = "")
        {
            // The compiler fills filePath with the caller's source path. Its extension is changed
            // to glade, so Forms/Main.cs looks for the embedded resource matching
            // Forms/Main.glade. A missing or invalid resource gives null.
            if (string.IsNullOrEmpty(filePath))
                return null;

            filePath = Path.ChangeExtension(filePath, "glade");

            var xml = new XmlDocument();
            try
            {
                xml.LoadXml(ResourceHelper.GetDataFromResource(ResourceHelper.GetFullResourceNameFromPath(filePath)));
            }
            catch
            {
                return null;
            }


            var possibleWidgets = new List<XmlNode>();
            // Only the object elements directly under the interface root are checked, not nested
            // children. Objects with no id are skipped.
            foreach (XmlNode node in xml.SelectSingleNode("interface").SelectNodes("object"))
            {
                if (node is null || string.IsNullOrEmpty(node.Attributes?["id"]?.Value))
                    continue;

                // Stores, adjustments, size groups and the other listed classes are never the
                // result. The first object of any other class is returned at once. Menus and
                // popovers are kept as fallbacks, and the first of them is used only when nothing
                // else is found.
                switch (node.Attributes["class"]?.Value)
                {
                    case "GtkSizeGroup":
                    case "GtkTreeStore":
                    case "GtkListStore":
                    case "GtkAdjustment":
                    case "GtkTextBuffer":
                    case "GtkTreeModelFilter":
                    case "GtkTreeModelSort":
                    case "GtkPopoverMenu":
                    case "GtkImage":
                        break;
                    case "GtkMenu":
                    case "GtkPopover":
                        possibleWidgets.Add(node);
                        break;
                    default:
                        return node.Attributes["id"]?.Value;
                }
            }

            return possibleWidgets.Count > 0 ? possibleWidgets[0].Attributes?["id"]?.Value : null;
        }

        /// <summary>
        /// Walks the ancestors, not the widget itself, to the nearest IEngine and returns its
        /// Engine. Without one it falls back to EngineCurrencyManager.CurrentUIEngine.
        /// </summary>
        public static ConnectionEngine GetParentTouchEngine(this Widget widget)
        {
            var parent = widget;
            while ((parent = parent.Parent) != null)
            {
                if (parent is IEngine engine)
                    return engine.Engine;
            }
            return EngineCurrencyManager.CurrentUIEngine;
        }
        /// <summary>
        /// The same ancestor walk, looking for the nearest ITouchPasswordList. Without one it gives
        /// null.
        /// </summary>
        public static PasswordListItem GetParentTouchPasswordList(this Widget widget)
        {
            var parent = widget;
            while ((parent = parent.Parent) != null)
            {
                if (parent is ITouchPasswordList itouchPassword)
                    return itouchPassword.TouchPasswordListItem;
            }
            return null;
        }

        /// <summary>
        /// Passes the widget's native handle to the GTK template call.
        /// </summary>
        public static void InitTemplate(this Widget widget)
        {
            gtk_widget_init_template(widget.Handle);
        }

        /// <summary>The same for a widget named by its own type, as BindTemplateChildren&lt;T&gt; is called.</summary>
        public static void InitTemplate<T>(this T widget) where T : Widget => InitTemplate((Widget)widget);

        /// <summary>
        /// Fills each instance field of T marked with ChildAttribute with the descendant whose Name
        /// equals the field name, found through Find. T is the static type, so fields declared only
        /// on a more derived runtime type are not bound. A field with no matching widget keeps its
        /// value.
        /// </summary>
        public static void BindTemplateChildren<T>(this T widget) where T : Widget
        {
            var fields = typeof(T).GetFields(System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public)
                .Where(f => f.CustomAttributes.Any(a => a.AttributeType == typeof(ChildAttribute)));

            Widget root = widget;
            // For a Button the search starts at the button's content.
            if (widget is Button buttonWidget)
                root = buttonWidget.Child;

            foreach (var fi in fields)
            {
                if (root is Container child)
                {
                    var foundWidget = child.Find(fi.Name);
                    if (foundWidget != null)
                        fi.SetValue(widget, foundWidget);
                }
            }
        }

        #endregion

        #region Non-public methods

        /// <summary>
        /// Ratio that fits w1 by h1 inside w2 by h2 without enlarging. It is 1 when the first size
        /// already fits, else the smaller of the two ratios. 800x600 into 400x400 gives min(0.5,
        /// 0.667) = 0.5.
        /// </summary>
        private static double GetScaleRatio(int w1, int h1, int w2, int h2)
        {
            if (w2 >= w1 && h2 >= h1)
            {
                return 1;
            }

            var hr = (double)w2 / w1;
            var vr = (double)h2 / h1;

            return Math.Min(hr, vr);
        }

        /// <summary>
        /// Switches an image between size variants by replacing the size word in its Name and
        /// translating it again, so iconSmall set to Medium becomes iconMedium. Replace changes
        /// every ordinal occurrence of that word, not only the ending.
        /// </summary>
        private static void ScaleImage(Image image, string toFormat)
        {
            var formats = new[]
            {
                "Small",
                "Medium",
                "Large"
            };

            var fromFormat = formats.FirstOrDefault(format => image.Name.EndsWith(format));

            // A name still equal to GtkImage, a name ending in none of the three sizes, or an
            // image already at the target size is left alone.
            if (image.Name == "GtkImage" || fromFormat == null || fromFormat == toFormat)
            {
                return;
            }

            image.Name = image.Name.Replace(fromFormat, toFormat, StringComparison.Ordinal);
            BuilderHelper.Translate(image);
        }

        /// <summary>
        /// Resolved once, when the class is first used. GetSharpValueIndex compares column types
        /// against it.
        /// </summary>
        private static readonly GType GtkSharpValueType = GType.FromName(MODEL_VALUE_COLUMN_NAME);

        #endregion Non-public methods

        #endregion Methods
    }
}
