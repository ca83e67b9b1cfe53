/*
 * Extension helpers for GTK# widgets, tree and combo box models, menus and windows. Most model
 * helpers pick a value column, where -1 means auto-detect through GetSharpValueIndex. They then
 * walk rows with Foreach, which stops at the first row whose callback returns true. Sort and
 * filter models are unwrapped through GetChildModel or GetMainModel, so appends, removals and
 * writes reach the underlying ListStore or TreeStore. Widget helpers reparent or replace children
 * while keeping grid cells and box packing, and menu helpers mirror existing buttons and tidy
 * separator visibility.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml;
using Cairo;
using Client.Controls;
using Client.Core.Config;
using Client.Helpers;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Services.Linux;
using Daldevel.RemoteDesktopManager.Session;
using Daldevel.Utils;
using Gdk;
using GLib;
using Gtk;
using Application = Gtk.Application;
using Image = Gtk.Image;
using Key = Gdk.Key;
using TreeModel  = Gtk.ITreeModel;
using TreeModelSort = Gtk.TreeModelSort;
using TreeModelFilter = Gtk.TreeModelFilter;
using TreeModelForeachFunc = Gtk.TreeModelForeachFunc;
using Color = Gdk.Color;
using Menu = Gtk.Menu;
using MenuItem = Gtk.MenuItem;
using Object = GLib.Object;
using SeparatorMenuItem = Gtk.SeparatorMenuItem;
using Timer = System.Threading.Timer;
using Window = Gtk.Window;

namespace Client.Utils
{
    /// <summary>
    /// Most public members are extension methods on the GTK type named by their first parameter;
    /// GetTopLevelWidgetID is a plain static call.
    /// </summary>
    public static class WidgetUtils
    {
        private const string MODEL_VALUE_COLUMN_NAME = "GtkSharpValue";
        /// <summary>
        /// Resolved once, when the class is initialized. GetSharpValueIndex compares model column
        /// types with this GType to find the column holding managed values.
        /// </summary>
        private static readonly GType GtkSharpValueType = GType.FromName(MODEL_VALUE_COLUMN_NAME);

        /// <summary>
        /// A Container parent is left through Remove, while any other parent (or none) is detached
        /// with Unparent. A null newParent only detaches the widget. If the widget is already under
        /// newParent, the method does nothing, so repeating a call has no effect.
        /// </summary>
        public static void SwitchParent(this Widget widget, Container newParent)
        {
            if (widget.Parent == newParent)
            {
                return;
            }
            if (widget.Parent is not Container currentParent)
            {
                widget.Unparent();
                newParent?.Add(widget);
            }
            else
            {
                currentParent.Remove(widget);
                newParent?.Add(widget);
            }
        }
        
        /// <summary>
        /// Runs action once, on the first Drawn signal after the call. The local handler
        /// unsubscribes itself before invoking action, so later redraws do not repeat it. If the
        /// widget never draws, action never runs.
        /// </summary>
        public static void DoAfterNextDraw(this Widget widget, Action<Widget> action)
        {
            void DrawCallback(object o, DrawnArgs args)
            {
                if (o is not Widget w)
                {
                    return;
                }

                // Detaching before calling action means that a redraw the action itself causes
                // does not re-enter this handler.
                w.Drawn -= DrawCallback;
                action(w);
            }

            widget.Drawn += DrawCallback;
        }

        /// <summary>
        /// Builds a Menu that mirrors existing widgets. Separator menu items are added themselves
        /// and forced visible. Every other widget gets a new MenuItem that tracks its Visible and
        /// Sensitive state and forwards activation to it. MenuButtons get a recursive submenu built
        /// from their popup's children. The cast to Widget requires every IActionable to be a
        /// Widget.
        /// </summary>
        public static Menu MakeMenuFromExistingButtons(IEnumerable<IActionable> buttons, bool keepImages = true)
        {
            var menu = new Menu();

            foreach (IActionable button in buttons)
            {
                var widget = (Widget)button;

                if (widget is SeparatorMenuItem)
                {
                    widget.Visible = true;
                    menu.Add(widget);
                    continue;
                }

                // The item starts with the source's current visibility; the notifications below
                // keep it in step afterwards.
                MenuItem item = new MenuItem { Visible = widget.Visible };
                string tName = string.Empty;

                // Property notifications copy each later change of the source's Visible and
                // Sensitive onto the item.
                widget.AddNotification("visible", (_, _) => { item.Visible = widget.Visible; });
                widget.AddNotification("sensitive", (_, _) => { item.Sensitive = widget.Sensitive; });

                if (widget is MenuButton menuButton)
                {
                    // Each child of the popup is cast to IActionable, so all of them must
                    // implement it; the recursive call builds and translates its own submenu.
                    var submenu = MakeMenuFromExistingButtons(menuButton.Popup.Children.Cast<IActionable>().ToArray());
                    item.Submenu = submenu;
                }
                // A MenuButton also enters this branch for naming, but gets no click forwarding
                // because its submenu already provides the action.
                if (widget is Button btn)
                {
                    // Uses the button's Name when it has a label, otherwise the Name of the first
                    // Label nested inside it. tName stays null when neither exists, which leads to
                    // the tooltip fallback below.
                    tName = btn.Label != null ? btn.Name : btn.GetFirstChildOfType<Label>()?.Name;

                    if (btn is not MenuButton)
                    {
                        item.Activated += (sender, args) =>
                        {
                            // Visibility and sensitivity are checked again at activation time, so
                            // a hidden or insensitive source is not clicked, even if the item was
                            // activated.
                            if (!widget.Visible || !widget.Sensitive)
                            {
                                return;
                            }

                            btn.Click();
                        };
                    }
                }

                if (widget is MenuItem menuItemWidget)
                {
                    // The same naming rule as for buttons applies. item.Name is also set here, but
                    // is overwritten below when a name was found.
                    tName = menuItemWidget.Label != null ? menuItemWidget.Name : menuItemWidget.GetFirstChildOfType<Label>()?.Name;
                    item.Name = menuItemWidget.Name;
                    item.Activated += (sender, args) =>
                    {
                        if (!menuItemWidget.Sensitive || !menuItemWidget.Visible)
                        {
                            return;
                        }

                        menuItemWidget.Activate();
                    };
                }

                // When no name was found, the item shows the source's tooltip text as its label.
                if (tName != null)
                {
                    item.Name = tName;
                }
                else
                {
                    item.Label = widget.TooltipText;
                }

                menu.Add(item);
            }

            // Translation runs once on the finished menu, after all its items have been added.
            menu.Translate();

            return menu;
        }

        /// <summary>
        /// The original Resizable value is captured and restored by a one-shot draw handler. The
        /// window spends the time up to its next draw with Resizable false, and GTK sizes a window
        /// that cannot be resized to its requested size.
        /// </summary>
        public static void ResizeToSmallest(this Window window)
        {
            var initialResizeValue = window.Resizable;
            window.DoAfterNextDraw(w => ((Window)w).Resizable = initialResizeValue);
            window.Resizable = false;
        }

        /// <summary>
        /// A Bin that caps its child's allocated width at maxWidth and, when CenterWhenMaxReached
        /// is true (the default), moves the capped allocation to the middle of the space offered.
        /// Halign Fill makes the container take the full offered width, so the cap and the
        /// centering are applied to the real available space.
        /// </summary>
        class MaxWidthContainer : Bin
        {
            private readonly int maxWidth;
            
            public bool CenterWhenMaxReached { get; set; } = true;

            public MaxWidthContainer(int maxWidth)
            {
                this.maxWidth = maxWidth;
                this.Halign = Align.Fill;
            }

            /// <summary>
            /// Allocations no wider than maxWidth pass through unchanged, so below the cap the
            /// child follows the offered width.
            /// </summary>
            protected override void OnSizeAllocated(Gdk.Rectangle allocation)
            {
                if (allocation.Width > maxWidth)
                {
                    if (CenterWhenMaxReached)
                    {
                        int borderWidth = 0;
                        
                        if (this.Child is Container childContainer)
                        {
                            borderWidth = (int) childContainer.BorderWidth;
                        }
                        
                        // This centers within the allocation, keeping its X offset, and adds the
                        // child's border width. For example, an allocation at X 0, 800 wide, with
                        // a max of 400 and a border of 6 gives X = 400 - 200 + 6 = 206.
                        allocation.X = allocation.X + allocation.Width / 2 - maxWidth / 2 + borderWidth;
                    }

                    // The width is capped only after X has been computed, because the centering
                    // formula needs the original width.
                    allocation.Width = maxWidth;
                }

                base.OnSizeAllocated(allocation);
            }
        }

        #region GtkTreeView

        /// <summary>
        /// Works like Any with a predicate, but here valueIndex must be given. Values come from
        /// GetValues, which reads through sort and filter wrappers to the underlying rows.
        /// </summary>
        public static bool Exists<T>(this TreeView tv, Func<T, bool> predicate, int valueIndex)
        {
            return GetValues<T>(tv, valueIndex).Any(predicate);
        }

        /// <summary>
        /// Returns true for an empty model. Rows whose value is not a T are dropped by GetValues
        /// before the predicate runs, so they never make the result false.
        /// </summary>
        public static bool All<T>(this TreeView tv, Func<T, bool> predicate, int valueIndex = 1)
        {
            return GetValues<T>(tv, valueIndex).All(predicate);
        }

        public static bool All<T>(this TreeModel model, Func<T, bool> predicate, int valueIndex = 1)
        {
            return GetValues<T>(model, valueIndex).All(predicate);
        }

        /// <summary>
        /// Without a predicate, reports whether at least one row holds a T in the value column.
        /// </summary>
        public static bool Any<T>(this TreeView tv, Func<T, bool> predicate = null, int valueIndex = 1)
        {
            if (predicate == null)
            {
                return GetValues<T>(tv, valueIndex).Any();
            }

            return GetValues<T>(tv, valueIndex).Any(predicate);
        }

        public static bool Any<T>(this TreeModel model, Func<T, bool> predicate = null, int valueIndex = 1)
        {
            if (predicate == null)
            {
                return GetValues<object>(model).Length > 0;
            }

            return GetValues<T>(model, valueIndex).Any(predicate);
        }

        /// <summary>
        /// Forces the column to be measured again; a null column is ignored. Fixing it at 5 pixels
        /// discards the width it had grown to. Switching back to GrowOnly with FixedWidth -1 then
        /// lets the tree view widen it to fit the current content.
        /// </summary>
        public static void BestFitColumn(this TreeViewColumn column)
        {
            if (column == null)
            {
                return;
            }

            // We reset the min width of the column

            column.Sizing = TreeViewColumnSizing.Fixed;
            // GrowOnly never narrows a column by itself, so without this shrink step a column that
            // was once wide would stay wide.
            column.FixedWidth = 5;
            column.QueueResize();

            // We reset it to default (we allow the tree to set it's min width)

            column.Sizing = TreeViewColumnSizing.GrowOnly;
            column.FixedWidth = -1;

            column.QueueResize();
        }

        /// <summary>
        /// Clears the store underneath any sort or filter wrappers, found through GetMainModel.
        /// Models that are neither a ListStore nor a TreeStore are left untouched.
        /// </summary>
        public static void Clear(this TreeView tv)
        {
            var store = (TreeModel)tv.GetMainModel();

            if (store is ListStore listStore)
            {
                listStore.Clear();
            }
            else
            {
                if (store is TreeStore treeStore)
                {
                    treeStore.Clear();
                }
            }
        }

        /// <summary>
        /// Uses the same unwrapping and clearing as Clear, applied to the combo box's model.
        /// </summary>
        public static void ClearStore(this ComboBox cb)
        {
            var store = (TreeModel)cb.Model.GetMainModel();

            if (store is ListStore listStore)
            {
                listStore.Clear();
            }
            else
            {
                if (store is TreeStore treeStore)
                {
                    treeStore.Clear();
                }
            }
        }

        /// <summary>
        /// The three size helpers only rename the image through ScaleImage. A name without a Small,
        /// Medium or Large suffix, or already at the target size, leaves the image unchanged.
        /// </summary>
        public static void ToMediumImage(this Gtk.Image image)
        {
            ScaleImage(image, "Medium");
        }
        public static void ToSmallImage(this Gtk.Image image)
        {
            ScaleImage(image, "Small");
        }
        public static void ToLargeImage(this Gtk.Image image)
        {
            ScaleImage(image, "Large");
        }
        /// <summary>
        /// Pops up menu when the secondary button is released over the widget and condition accepts
        /// it; condition defaults to always true. A widget that does not already receive
        /// button-release events is first wrapped in a new EventBox, which takes its place, and the
        /// handler is attached to that box.
        /// </summary>
        public static void SetContextMenu(this Widget widget, Menu menu, Predicate<Widget> condition = null)
        {
            condition ??= _ => true;

            var toAttach = widget;

            if ((widget.Events & Gdk.EventMask.ButtonReleaseMask) == 0) // widget doesn't capture ButtonReleaseEvent => Wrap it
            {
                var eventbox = new EventBox() { Visible = widget.Visible };
                eventbox.AddEvents((int)Gdk.EventMask.ButtonReleaseMask);

                // The order matters. ReplaceBy needs the widget still in its old parent to find
                // the grid cell or box slot for the EventBox, and it must not dispose the widget.
                // Only then does SwitchParent move the widget inside the box.
                widget.ReplaceBy(eventbox, disposeOldWidget: false);
                widget.SwitchParent(eventbox);

                // If the widget is later moved somewhere else, the EventBox is swapped into the
                // new spot and the widget goes back inside it, so the context menu keeps working.
                // The early return when the parent already is the EventBox matters because
                // SwitchParent itself changes the parent again.
                widget.ParentSet += (o, args) =>
                {
                    if (widget.Parent == eventbox)
                    {
                        return;
                    }

                    widget.ReplaceBy(eventbox, disposeOldWidget: false);
                    widget.SwitchParent(eventbox);
                };

                toAttach = eventbox;
            }

            // RetVal is set to true for every release, including other buttons and releases the
            // condition rejects, so a release handled here does not reach parent widgets.
            toAttach.ButtonReleaseEvent += (o, args) =>
            {
                args.RetVal = true;
                // Button 3 is the secondary mouse button. condition receives the original widget,
                // not the EventBox.
                if (args.Event.Button != 3 || !condition(widget))
                {
                    return;
                }

                menu.Popup();
            };
        }

        public static void PopulateLocalized<T>(this ComboBox comboBox, T defaultValue, T[] excludedValues = null, Dictionary<T, string> overridenStrings = null)
        {
            // Chooses the default row by calling Equals on each value against defaultValue.
            PopulateLocalized(comboBox, value => value.Equals(defaultValue), excludedValues, overridenStrings);
        }

        /// <summary>
        /// Appends one row per localized value from EnumHelper, with the text in column 0 and the
        /// value in column 1. Every match calls SetActiveIter again, so the last value that
        /// isDefault accepts stays active. Existing rows are kept, so a second call adds the values
        /// again unless the store is cleared first, for example with ClearStore. If the model is
        /// not a ListStore, no rows are added.
        /// </summary>
        public static void PopulateLocalized<T>(this ComboBox comboBox, Predicate<T> isDefault = null, T[] excludedValues = null, Dictionary<T, string> overridenStrings = null)
        {
            bool valueSelected = false;

            ListStore store = comboBox.Model as ListStore;

            EnumHelper.EachLocalizedValue<T>((value, text) =>
            {
                TreeIter iter = store?.AppendValues(text, value) ?? TreeIter.Zero;

                if (isDefault != null && isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }, excludedValues, overridenStrings);

            // When nothing matched, the first row becomes active, which may be a row that existed
            // before this call.
            if (!valueSelected && store != null && store.GetIterFirst(out TreeIter first))
            {
                comboBox.SetActiveIter(first);
            }
        }

        /// <summary>
        /// Uses the same row layout as the combo box overload, with no selection involved.
        /// </summary>
        public static void PopulateLocalized<T>(this ListStore store, T[] excludedValues = null, Dictionary<T, string> overridenStrings = null)
        {
            EnumHelper.EachLocalizedValue<T>((value, text) =>
            {
                store?.AppendValues(text, value);
            }, excludedValues, overridenStrings);
        }
        public static void PopulateLocalizedFromList<T>(this ComboBox comboBox, IEnumerable<T> list, T defaultValue, T[] excludedValues = null, Dictionary<T, string> overridenStrings = null)
        {
            // Chooses the default row by calling Equals on each value against defaultValue.
            PopulateLocalizedFromList(comboBox, list, value => value.Equals(defaultValue), excludedValues, overridenStrings);
        }

        /// <summary>
        /// Like PopulateLocalized, but the values come from list. isDefault is called without a
        /// null check, so it must be supplied.
        /// </summary>
        public static void PopulateLocalizedFromList<T>(this ComboBox comboBox, IEnumerable<T> list, Predicate<T> isDefault, T[] excludedValues = null, Dictionary<T, string> overridenStrings = null)
        {
            bool valueSelected = false;

            ListStore store = comboBox.Model as ListStore;
            EnumHelper.EachLocalizedValuesFromList<T>(list, (value, text) =>
            {
                TreeIter iter = store?.AppendValues(text, value) ?? TreeIter.Zero;

                if (isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }, excludedValues, overridenStrings);

            if (!valueSelected && store != null && store.GetIterFirst(out TreeIter first))
            {
                comboBox.SetActiveIter(first);
            }
        }

        public static void PopulateFromDictionary<T>(this ComboBox comboBox, Dictionary<T, string> dictionary, T defaultValue)
        {
            // Chooses the default key by calling Equals on each key against defaultValue.
            PopulateFromDictionary(comboBox, dictionary, value => value.Equals(defaultValue));
        }

        /// <summary>
        /// Each pair becomes a row with the dictionary's string in column 0 and its key in column
        /// 1, in the dictionary's enumeration order. The last key accepted by isDefault ends up
        /// active, and the first row is used when none is accepted.
        /// </summary>
        public static void PopulateFromDictionary<T>(this ComboBox comboBox, Dictionary<T, string> dictionary, Predicate<T> isDefault)
        {
            bool valueSelected = false;

            ListStore store = comboBox.Model as ListStore;

            foreach (var pair in dictionary)
            {
                TreeIter iter = store?.AppendValues(pair.Value, pair.Key) ?? TreeIter.Zero;

                if (isDefault(pair.Key))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }

            if (!valueSelected && store != null && store.GetIterFirst(out TreeIter first))
            {
                comboBox.SetActiveIter(first);
            }
        }

        public static void PopulateFromList<T>(this ComboBox comboBox, IEnumerable<T> list, T defaultValue)
        {
            // Chooses the default row by calling Equals on each value against defaultValue.
            PopulateFromList(comboBox, list, value => value.Equals(defaultValue));
        }

        /// <summary>
        /// Each row holds only the value, in column 0, unlike the text/value rows of the other
        /// populate helpers. The model's first column must therefore accept T.
        /// </summary>
        public static void PopulateFromList<T>(this ComboBox comboBox, IEnumerable<T> list, Predicate<T> isDefault)
        {
            bool valueSelected = false;

            ListStore store = comboBox.Model as ListStore;

            EnumHelper.EachValuesFromList<T>(list, value =>
            {
                TreeIter iter = store?.AppendValues(value) ?? TreeIter.Zero;

                if (isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            });

            if (!valueSelected && store != null && store.GetIterFirst(out TreeIter first))
            {
                comboBox.SetActiveIter(first);
            }
        }

        /// <summary>
        /// Stores the label that textValue produces in column 0 and the object itself in column 1.
        /// If the model is not a ListStore, the method returns before touching anything. When no
        /// object matches isDefault, the first row is selected.
        /// </summary>
        public static void PopulateObjectsFromList<T>(this ComboBox comboBox, IEnumerable<T> list, Func<T, string> textValue, Predicate<T> isDefault)
        {
            var store = comboBox.Model as ListStore;

            if (store == null)
            {
                return;
            }

            bool valueSelected = false;

            foreach (var value in list)
            {
                TreeIter iter = store.AppendValues(textValue(value), value);

                if (isDefault(value))
                {
                    valueSelected = true;
                    comboBox.SetActiveIter(iter);
                }
            }

            if (!valueSelected && store.GetIterFirst(out TreeIter first))
            {
                comboBox.SetActiveIter(first);
            }
        }

        public static void SetItemText<T>(this ComboBox comboBox, T defaultValue, string text, int textColumn = 0, int valueColumn = 1)
        {
            // Finds the row by calling Equals on each value against defaultValue.
            SetItemText(comboBox, value => value.Equals(defaultValue), text, textColumn: textColumn, valueColumn: valueColumn);
        }

        /// <summary>
        /// Rewrites the text of the first row whose valueColumn holds a T accepted by isValue. The
        /// callback returns true on that row, which ends Foreach, so later matching rows keep their
        /// text. With the default columns, SetItemText(cb, someValue, "New") replaces column 0 of
        /// the row whose column 1 equals someValue.
        /// </summary>
        public static void SetItemText<T>(this ComboBox comboBox, Predicate<T> isValue, string text, int textColumn = 0, int valueColumn = 1)
        {
            var store = comboBox.Model as ListStore;

            if (store == null)
            {
                return;
            }

            store.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, valueColumn) is T type) || !isValue(type))
                {
                    return false;
                }

                model.SetValue(iter, textColumn, text);
                return true;
            });
        }

        /// <summary>
        /// Delegates to the TreeModel overload, which routes the append to the model actually
        /// holding rows.
        /// </summary>
        public static TreeIter AppendValues(this TreeView tv, TreeIter? parent, params object[] values)
        {
            return tv.Model.AppendValues(parent, values);
        }

        public static TreeIter AppendValues(this TreeView tv, params object[] values)
        {
            return tv.Model.AppendValues(values);
        }

        /// <summary>
        /// Creates any missing nodes along a group path under parent and returns the deepest one.
        /// Each level is matched by its cumulative path: if SplitGroup yields A, B, C, the lookups
        /// use "A", then "A\B", then "A\B\C", while each node's displayed text is just its own
        /// segment. A TreeIter.Zero parent returns Zero without creating anything.
        /// </summary>
        public static TreeIter FindOrAddNodeGroup(this TreeView tv, TreeIter parent, string groupName, int groupCol, object tag)
        {
            if (parent.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            var groups = GroupConnectionManager.SplitGroup(groupName, false);
            string currentGroupName = string.Empty;

            foreach (var group in groups)
            {
                if (!string.IsNullOrEmpty(currentGroupName))
                {
                    currentGroupName += $"\\{group}";
                }
                else
                {
                    currentGroupName = group;
                }

                // parent advances to the node just found or created, so each level is looked for
                // only among the children of the previous level.
                parent = tv.FindOrAddNodeSubGroup(parent, currentGroupName, group, groupCol, tag);
            }

            return parent;
        }

        /// <summary>
        /// Scans only the direct children of root, by index, reading groupCol as either a plain
        /// string or a StringTag; the first child whose name equals groupName exactly wins.
        /// Otherwise a new row is appended with text, the small group-folder pixbuf, groupName and
        /// tag, in that column order. Later lookups find such rows only when groupCol points at a
        /// column holding the group name.
        /// </summary>
        public static TreeIter FindOrAddNodeSubGroup(this TreeView tv, TreeIter root, string groupName, string text, int groupCol, object tag)
        {
            if (root.Equals(TreeIter.Zero))
            {
                return TreeIter.Zero;
            }

            for (int i = 0; tv.Model.IterNthChild(out TreeIter itr, root, i); i++)
            {
                object value = tv.Model.GetValue(itr, groupCol);
                string itrgrp = value is string ? (string)value  : value is StringTag ? ((StringTag)value).Value : null;
                if (itrgrp == groupName)
                {
                    return itr;
                }
            }

            // A string tag is wrapped in StringTag before it is stored, and the lookup above
            // accepts both forms.
            if (tag is string s)
            {
                tag = new StringTag(s);
            }

            return tv.AppendValues(root, text, ImageResources.GroupFolderSmall.ToPixbuf(), groupName, tag);
        }

        public static TreeIter AppendValues(this ComboBox cb, params object[] values)
        {
            return cb.Model.AppendValues(values);
        }
        
        /// <summary>
        /// Appends to whatever kind of model this is. For a filter, the row goes into the filter's
        /// child model and the new iter is converted back to the filter's iter space. Any other
        /// model type is not changed and yields TreeIter.Zero.
        /// </summary>
        public static TreeIter AppendValues(this TreeModel store, params object[] values)
        {
            switch (store)
            {
                case TreeStore ts:
                    return ts.AppendValues(values);
                case ListStore ls:
                    return ls.AppendValues(values);
                case TreeModelSort ms:
                    return ms.AppendValues(values);
                case TreeModelFilter mf:
                    return mf.ConvertChildIterToIter(mf.ChildModel.AppendValues(values));
            }

            return TreeIter.Zero;
        }

        /// <summary>
        /// Uses the same routing, with a parent iter for tree stores. A null parent falls back to a
        /// top-level append.
        /// </summary>
        public static TreeIter AppendValues(this TreeModel store, TreeIter? parent, params object[] values)
        {
            if (parent == null)
            {
                return store.AppendValues(values);
            }

            switch (store)
            {
                case TreeStore ts:
                    return ts.AppendValues((TreeIter)parent, values);
                case ListStore ls:
                    return ls.AppendValues((TreeIter)parent, values);
                case TreeModelSort ms:
                    return ms.AppendValues((TreeIter)parent, values);
                case TreeModelFilter mf:
                    return mf.ConvertChildIterToIter(mf.ChildModel.AppendValues((TreeIter)parent, values));
            }

            return TreeIter.Zero;
        }

        /// <summary>
        /// Ties sensitivity to grid rows: when any child's Sensitive changes, every widget found in
        /// that child's row takes the same value. The column count is measured once, and only
        /// children present at the time of the call get the notification, so columns or children
        /// added later are not covered.
        /// </summary>
        public static void EnableAutoRowSensitivity(this Grid grid)
        {
            int nbCol = grid.GetColumnCount();

            grid.Children.ForEach(widget =>
            {
                widget.AddNotification("sensitive", (_, _) =>
                {
                    if (grid[widget] is not Grid.GridChild gridChild)
                    {
                        return;
                    }

                    int row = gridChild.TopAttach;

                    for (int i = 0; i < nbCol; i++)
                    {
                        var child = grid.GetChildAt(i, row);
                        if (child != null)
                        {
                            child.Sensitive = gridChild.Child.Sensitive;
                        }
                    }
                });
            });
        }

        /// <summary>
        /// Direct children are tested first, and only then are the child containers searched, one
        /// after another and each to its full depth. A match nested in an earlier container
        /// therefore wins over one in a later container. FirstOrDefault on the lazy Select stops at
        /// the first hit, and null means no match.
        /// </summary>
        public static Widget Find(this Container container, System.Predicate<Widget> predicate)
        {
            var subcontainers = new List<Container>();
            foreach (var child in container.Children)
            {
                if (predicate(child))
                    return child;
                if (child is Container subContainer)
                    subcontainers.Add(subContainer);
            }

            return subcontainers.Select(subContainer => Find(subContainer, predicate)).FirstOrDefault(subWidget => subWidget != null);
        }

        /// <summary>
        /// Removes widget from whichever container under root holds it, using the same search order
        /// as Find. Returns true on the first removal; Any stops descending once a subtree
        /// succeeds. Returns false when the widget is not found.
        /// </summary>
        public static bool FindAndRemove(this Container root, Widget widget)
        {
            var subcontainers = new List<Container>();

            foreach (var child in root)
            {
                if (child == widget)
                {
                    if(child.Parent is Container container)
                    {
                        container.Remove(child);
                        return true;
                    }
                }
                
                if (child is Container subContainer)
                    subcontainers.Add(subContainer);
            }

            return subcontainers.Any(subContainer => FindAndRemove(subContainer, widget));
        }

        /// <summary>
        /// Puts newWidget in widget's place. In a Grid it goes to the same left and top cell with
        /// width and height 1; in a Box it gets the same pack type and position. Other parents
        /// leave the layout as it is, and without a Container parent the method returns at once.
        /// The finally block runs for every container branch, so with disposeOldWidget true the old
        /// widget is disposed even when the default branch returns without replacing it.
        /// </summary>
        public static void ReplaceBy(this Widget widget, Widget newWidget, bool disposeOldWidget = true)
        {
            if (!(widget.Parent is Container container))
            {
                return;
            }

            try
            {
                switch (container)
                {
                    case Grid grid:
                        {
                            if (grid[widget] is not Grid.GridChild gridChild)
                            {
                                break;
                            }
                            grid.Attach(newWidget, gridChild.LeftAttach, gridChild.TopAttach, 1, 1);
                            grid.Remove(widget);
                            break;
                        }
                    case Box box:
                        {
                            if (box[widget] is not Box.BoxChild boxChild)
                            {
                                break;
                            }
                            // Pack type and position are read before Remove, because the BoxChild
                            // record only describes the widget while it is in the box. Add appends
                            // at the end, and restoring Position moves the new widget back to the
                            // old index.
                            var packType = boxChild.PackType;
                            var position = boxChild.Position;

                            box.Remove(widget);
                            box.Add(newWidget);
                            if (box[newWidget] is Box.BoxChild newBoxChild)
                            {
                                newBoxChild.PackType = packType;
                                newBoxChild.Position = position;
                            }
                            break;
                        }
                    default:
                        return;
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

        public static TreeModel GetMainModel(this TreeView tv)
        {
            return tv.Model.GetMainModel();
        }

        /// <summary>
        /// Unwraps any chain of sort and filter models down to the first model that is neither. A
        /// filter over a sort over a ListStore yields the ListStore, and a plain model is returned
        /// as it is.
        /// </summary>
        public static TreeModel GetMainModel(this TreeModel model)
        {
            var currentModel = model;

            while (currentModel is TreeModelSort or TreeModelFilter)
            {
                currentModel = currentModel.GetChildModel();
            }

            return currentModel;
        }

        /// <summary>
        /// Unwraps exactly one level; any model that is neither a filter nor a sort is returned
        /// unchanged.
        /// </summary>
        public static TreeModel GetChildModel(this TreeModel model)
        {
            var childModel = model;

            switch (childModel)
            {
                case TreeModelFilter mf:
                    childModel = mf.ChildModel;
                    break;
                case TreeModelSort ms:
                    childModel = ms.Model;
                    break;
            }
            
            return childModel;
        }

        /// <summary>
        /// Takes the largest LeftAttach plus Width over all children, which is one past the
        /// rightmost occupied column. A child at column 0 with width 2 and another at column 3 with
        /// width 1 give 4. An empty grid gives 0.
        /// </summary>
        public static int GetColumnCount(this Grid grid)
        {
            var columnCount = 0;
            foreach (var widget in grid.Children)
            {
                if (grid[widget] is not Grid.GridChild gridChild)
                {
                    continue;
                }
                var attachedLeft = gridChild.LeftAttach;
                var width = gridChild.Width;
                var lastColumn = attachedLeft + width;
                columnCount = columnCount >= lastColumn ? columnCount : lastColumn;
            }
            return columnCount;
        }

        /// <summary>
        /// Uses the same search order as Find: direct children first, then each child container in
        /// turn. A null root or no match yields null.
        /// </summary>
        public static T GetFirstChildOfType<T>(this Container root) where T : class
        {
            if (root == null)
            {
                return null;
            }

            var subcontainers = new List<Container>();
            foreach (var child in root.Children)
            {
                if (child is T tchild)
                    return tchild;
                if (child is Container subContainer)
                    subcontainers.Add(subContainer);
            }

            return subcontainers.Select(containerChild => GetFirstChildOfType<T>(containerChild))
                .FirstOrDefault(result => result != null);
        }

        /// <summary>
        /// Returns the first row, in Foreach order, whose cell Equals value, or TreeIter.Zero when
        /// none does. Null cells are skipped, so a null value never matches.
        /// </summary>
        public static TreeIter GetIterFromValue(this TreeModel model, object value, int valueIndex = 1)
        {
            var result = TreeIter.Zero;
            model.Foreach((_, _, iter) =>
            {
                var dbValue = model.GetValue(iter, valueIndex);
                if (dbValue == null || !dbValue.Equals(value))
                {
                    return false;
                }
                result = iter;

                return true;
            });
            return result;
        }

        /// <summary>
        /// Finds the row by calling Equals on each T value against value.
        /// </summary>
        public static TreeIter GetIter<T>(this TreeModel model, T value, int valueIndex = -1)
        {
            return model.GetIter<T>(v => v.Equals(value), valueIndex);
        }

        /// <summary>
        /// The predicate sees only cells that hold a T. The first row it accepts is returned, and
        /// TreeIter.Zero means no match.
        /// </summary>
        public static TreeIter GetIter<T>(this TreeModel model, Predicate<T> predicate, int valueIndex = -1)
        {
            var result = TreeIter.Zero;

            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            model.Foreach((_, _, iter) =>
            {
                if (!(model.GetValue(iter, valueIndex) is T dbValue) || !predicate(dbValue))
                {
                    return false;
                }

                result = iter;

                return true;
            });

            return result;
        }

        /// <summary>
        /// Climbs Parent links until it reaches a T or runs out of parents, and returns null in the
        /// second case. A MissingIntPtrCtorException, raised when GTK# cannot build a managed
        /// wrapper for some parent, also yields null.
        /// </summary>
        public static T GetParentOfType<T>(this Widget widget) where T : Widget
        {
            try
            {
                Widget parent = widget.Parent;

                while (parent is not null and not T)
                {
                    parent = parent.Parent;
                }

                return parent as T;
            }
            catch (MissingIntPtrCtorException)
            {
                return null;
            }
        }

        /// <summary>
        /// Captures the widget by drawing its whole toplevel onto a surface the size of the widget,
        /// shifted so that the widget's area lands at the origin. A size of -1 keeps the allocated
        /// size. Any other size fits the capture into a black canvas of that size, shrinking it
        /// with the aspect ratio preserved but never enlarging it. The widget needs a Gdk window,
        /// because the surface is created from widget.Window.
        /// </summary>
        public static Pixbuf GetPixbuf(this Widget widget, int outputWidth = -1, int outputHeight = -1)
        {
            var width = widget.Allocation.Width;
            var height = widget.Allocation.Height;

            outputWidth = outputWidth == -1 ? width : outputWidth;
            outputHeight = outputHeight == -1 ? height : outputHeight;

            // Translating the toplevel's origin into widget coordinates gives the negative of the
            // widget's offset. For a widget at (120, 40) in its window this is (-120, -40), and
            // the Translate below moves the widget's area to the origin.
            widget.Toplevel.TranslateCoordinates(widget, 0, 0, out int x, out int y);

            Cairo.Surface imageSource = widget.Window.CreateSimilarSurface(Cairo.Content.ColorAlpha, width, height);
            Context context = new Context(imageSource)
            {
                Antialias = Antialias.None
            };

            context.Translate(x, y);
            widget.Toplevel.SizeAllocate(widget.Toplevel.Allocation);
            widget.Toplevel.Draw(context);
            var pixbuf = ImageSurfaceUtils.ToPixbuf(imageSource, 0, 0, width, height);
            
            imageSource.Dispose();
            context.Dispose();

            // No scaling is needed here, so the captured pixbuf is returned directly.
            if (width == outputWidth && height == outputHeight)
            {
                return pixbuf;
            }


            ImageSurface imageResult = new ImageSurface(Format.Argb32, outputWidth, outputHeight);
            context = new Context(imageResult);

            // For a 400x300 capture into 200x200, scale is 0.5, the scaled size is 200x150,
            // translateX is (200 - 200) / 2 = 0 and translateY is (200 - 150) / 2 = 25.
            var scale = GetScaleRatio(width, height, outputWidth, outputHeight);
            var translateX = (outputWidth - (int)(width * scale)) / 2;
            var translateY = (outputHeight - (int)(height * scale)) / 2;

            context.Antialias = Antialias.None;
            // The canvas is painted black first, so the area the scaled capture does not cover
            // stays black rather than transparent.
            context.SetSourceRGB(0, 0, 0);
            context.Paint();
            context.Scale(scale, scale);
            Gdk.CairoHelper.SetSourcePixbuf(context, pixbuf, translateX, translateY);
            context.Paint();

            // The full-size capture is disposed once it has been painted into the result, and is
            // then replaced by the converted result.
            pixbuf.Dispose();
            pixbuf = ImageSurfaceUtils.ToPixbuf(imageResult, 0, 0, outputWidth, outputHeight);

            context.Dispose();
            imageResult.Dispose();

            return pixbuf;
        }

        /// <summary>
        /// Reports whether any row's column holds a string equal to name, compared ordinally and
        /// case-sensitively; the walk stops at the first hit. The default column 0 is the text
        /// column the populate helpers write.
        /// </summary>
        public static bool ContainsName(this ComboBox comboBox, string name, int valueIndex = 0)
        {
            bool isValueFound = false;

            comboBox.Model.Foreach((model, path, iter) =>
            {
                if (!(model.GetValue(iter, valueIndex) is string dbValue) || !dbValue.Equals(name, StringComparison.Ordinal))
                {
                    return false;
                }

                isValueFound = true;
                return true;
            });

            return isValueFound;
        }

        /// <summary>
        /// Returns default(T) when no row is active or the active cell is not a T. For value types,
        /// a missing selection therefore looks the same as a stored default value.
        /// </summary>
        public static T GetSelectedValue<T>(this ComboBox comboBox, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = comboBox.Model.GetSharpValueIndex();
            }

            if (comboBox.GetActiveIter(out TreeIter iter))
            {
                object value = comboBox.Model.GetValue(iter, valueIndex);

                if (value is T cast)
                {
                    return cast;
                }
            }

            return default;
        }

        /// <summary>
        /// Stores the selected rows as path strings under "selected-nodes" in the view's Data,
        /// replacing any earlier snapshot. Paths are positions, not row identities, so
        /// ResetSelectedNodes later reselects whatever rows sit at those positions.
        /// </summary>
        public static void SaveSelectedNodes(this TreeView tv)
        {
            tv.Data.Remove("selected-nodes");

            List<string> selectedNodes = new List<string>();
            tv.Selection.SelectedForeach((model, path, iter) => { selectedNodes.Add(path.ToString()); });

            tv.Data.Add("selected-nodes", selectedNodes.ToArray());
        }

        /// <summary>
        /// Applies a snapshot taken by SaveSelectedNodes: each path is expanded, selected and
        /// scrolled to a quarter of the way down the view. If the key cannot be read or holds
        /// something else, the method returns without change. The snapshot is kept, so another call
        /// reselects the same paths.
        /// </summary>
        public static void ResetSelectedNodes(this TreeView tv)
        {
            string[] selectedNodes;

            try
            {
                if (!(tv.Data["selected-nodes"] is string[] nodes))
                {
                    return;
                }

                selectedNodes = nodes;
            }
            catch
            {
                return;
            }

            foreach (string pstr in selectedNodes)
            {
                var path = new TreePath(pstr);
                tv.ExpandToPath(path);
                tv.Selection.SelectPath(path);
                tv.ScrollToCell(path, null, true, 0.25f, 0);
            }
        }

        /// <summary>
        /// Casts each selected cell to T directly, rather than testing it with is, so a cell of
        /// another type throws InvalidCastException instead of being skipped.
        /// </summary>
        public static T[] GetSelectedValues<T>(this TreeView tv, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = tv.Model.GetSharpValueIndex();
            }

            var values = new List<T>();
            foreach (TreePath path in tv.Selection.GetSelectedRows())
            {
                if (path == null)
                {
                    return null;
                }

                if (tv.Model.GetIter(out TreeIter iter, path))
                {
                    values.Add((T)tv.Model.GetValue(iter, valueIndex));
                }
            }

            return values.ToArray();
        }

        /// <summary>
        /// Returns the first cell that holds a T accepted by predicate, or default(T) when there is
        /// none.
        /// </summary>
        public static T FirstOrDefault<T>(this TreeModel model, Predicate<T> predicate, int valueIndex = -1)
        {
            var result = default(T);
            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            model.Foreach((_, _, iter) =>
            {
                var value = model.GetValue(iter, valueIndex);
                if (!(value is T type) || !predicate(type))
                {
                    return false;
                }
                result = type;
                return true;
            });

            return result;
        }

        /// <summary>
        /// The callback always returns false, so every row is visited and action runs for each cell
        /// holding a T. Unlike GetValues, valueIndex defaults to 1 rather than to auto-detection.
        /// </summary>
        public static void ForEach<T>(this TreeModel model, Action<T> action, int valueIndex = 1)
        {
            model.Foreach((_, _, iter) =>
            {
                if (model.GetValue(iter, valueIndex) is T type)
                {
                    action.Invoke(type);
                }
                return false;
            });
        }

        /// <summary>
        /// Visits every row and collects the cells holding a T that predicate accepts, in Foreach
        /// order.
        /// </summary>
        public static T[] Where<T>(this TreeModel model, Predicate<T> predicate, int valueIndex = 1)
        {
            var list = new List<T>();

            model.Foreach((_, _, iter) =>
            {
                if (model.GetValue(iter, valueIndex) is T type && predicate(type))
                {
                    list.Add(type);
                }
                return false;
            });

            return list.ToArray();
        }

        /// <summary>
        /// Sort and filter wrappers are unwrapped first, so the values come from the underlying
        /// model in its own order, including rows that a filter hides. valueIndex -1 is resolved
        /// only after unwrapping, against the underlying model's columns.
        /// </summary>
        public static T[] GetValues<T>(this TreeModel model, int valueIndex = -1)
        {
            switch (model)
            {
                case TreeModelSort or TreeModelFilter:
                    return GetValues<T>(model.GetChildModel(), valueIndex);
            }

            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            var values = new List<T>();

            model.Foreach((_, _, iter) =>
            {
                if (model.GetValue(iter, valueIndex) is T type)
                {
                    values.Add(type);
                }
                return false;
            });

            return values.ToArray();
        }

        /// <summary>
        /// Adds each iter to the selection; in single-selection mode only the last one stays
        /// selected.
        /// </summary>
        public static void SelectIter(this TreeView tv, params TreeIter[] iters)
        {
            iters.ForEach(iter => tv.Selection.SelectIter(iter));
        }

        public static T[] GetValues<T>(this ComboBox cb, int valueIndex = -1)
        {
            return cb.Model.GetValues<T>(valueIndex);
        }

        public static T[] GetValues<T>(this TreeView tv, int valueIndex = -1)
        {
            return tv.Model.GetValues<T>(valueIndex);
        }

        /// <summary>
        /// A container reports whether it has a focus child, which GTK sets on containers along the
        /// path to the focused widget. Any other widget reports its own HasFocus.
        /// </summary>
        public static bool IsChildFocused(this Widget widget, Widget[] excludedWidgets = null)
        {
            if (widget is Container container)
            {
                return container.FocusChild != null;
            }

            return widget.HasFocus;
        }

		/// <summary>
		/// Returns false, rather than throwing, when the window or its Gdk window is null, as is
		/// the case before the window is realized.
		/// </summary>
		public static bool IsFullscreen(this Window window)
		{
			Gdk.Window win;
			
			return window != null && (win = window.Window) != null && win.IsFullscreen();
		}

		/// <summary>
		/// Checks the Fullscreen flag in the window's current state bits.
		/// </summary>
		public static bool IsFullscreen(this Gdk.Window window)
		{
			return ((window.State & WindowState.Fullscreen) == WindowState.Fullscreen);
		}
		
        /// <summary>
        /// Converts the iter through each filter or sort layer down to the store that owns the row,
        /// and removes the row there; other model types are ignored. Only a direct ListStore or
        /// TreeStore call updates the caller's iter, because through a wrapper the converted child
        /// iter is a local copy.
        /// </summary>
        public static void Remove(this TreeModel model, ref TreeIter iter)
        {
            switch (model)
            {
                case TreeModelFilter filter:
                    {
                        var child = filter.ConvertIterToChildIter(iter);
                        Remove(filter.ChildModel, ref child);
                        return;
                    }
                case TreeModelSort sort:
                    {
                        var child = sort.ConvertIterToChildIter(iter);
                        Remove(sort.Model, ref child);
                        return;
                    }
                case TreeStore store:
                    store.Remove(ref iter);
                    return;
                case ListStore list:
                    list.Remove(ref iter);
                    return;
            }
        }

        /// <summary>
        /// Sets TreeIter.Zero as the active iter to leave the combo box with no active row.
        /// </summary>
        public static void SelectNone(this ComboBox comboBox)
        {
            comboBox.SetActiveIter(TreeIter.Zero);
        }

        /// <summary>
        /// Recomputes separator visibility across a container's direct children. A separator stays
        /// or becomes visible only when the previous visible widget is not a separator. Separators
        /// at the top or right after a visible separator are hidden, and a trailing visible
        /// separator is hidden at the end. For children [sep, entry, sep, sep, label, sep], all
        /// initially visible, only the second sep stays visible.
        /// </summary>
        public static void UpdateSeparators(this Container container)
        {
            Widget previousVisibleWidget = null;

            foreach (var child in container.Children)
            {
                // A visible container whose children are all hidden shows nothing, so it is
                // skipped and does not count as content before a separator.
                if (child is Container childCont && child.Visible)
                {
                    if (childCont.Children.LastOrDefault(w => w.Visible) == null)
                    {
                        continue;
                    }

                    previousVisibleWidget = childCont;
                }

                bool shouldHideSeparator = child is Separator;

                if (shouldHideSeparator)
                {
                    //  Dont show separator if any of the following are false
                    shouldHideSeparator = previousVisibleWidget switch
                    {
                        //  Dont show two consecutive separators
                        Separator { Visible: true } => true,
                        Separator { Visible: false } => false,
                        //  Dont show separator on top
                        null => true,
                        _ => false
                    };
                }

                if (shouldHideSeparator)
                {
                    child.Visible = false;
                }

                // Hidden children are skipped, except a separator that follows a visible
                // non-separator: it is shown again and becomes the previous widget.
                if (!child.Visible)
                {
                    //  Revert change if last element is separator
                    if (child is Separator && previousVisibleWidget is not Separator &&
                        previousVisibleWidget != null && previousVisibleWidget.Visible)
                    {
                        child.Visible = true;
                        previousVisibleWidget = child;
                    }

                    continue;
                }

                previousVisibleWidget = child;
            }

            //  Dont show separator on bottom
            if (previousVisibleWidget is Separator { Visible: true } separator)
            {
                separator.Visible = false;
            }
        }
        
        /// <summary>
        /// Removes the selected rows from last to first. Deleting a later row does not shift the
        /// paths of earlier rows still waiting to be removed. Each removal goes through Remove,
        /// which reaches the underlying store.
        /// </summary>
        public static void RemoveSelected(this TreeView tv)
        {
            TreePath[] paths = tv.Selection.GetSelectedRows();

            foreach (TreePath path in paths.Reverse().ToArray())
            {
                TreeModel model = tv.Model;

                if (!model.GetIter(out TreeIter iter, path))
                {
                    continue;
                }

                model.Remove(ref iter);
            }
        }

        /// <summary>
        /// Removes every row whose cell Equals value. After each removal the search starts again
        /// from the first row, until GetIterFromValue returns TreeIter.Zero, so n matches cost n +
        /// 1 scans.
        /// </summary>
        public static void RemoveValue(this TreeModel model, object value, int valueIndex = -1)
        {
            if (valueIndex == -1)
            {
                valueIndex = model.GetSharpValueIndex();
            }

            for (TreeIter iter = model.GetIterFromValue(value, valueIndex); !iter.Equals(TreeIter.Zero); iter = model.GetIterFromValue(value, valueIndex))
            {
                model.Remove(ref iter);
            }
        }

        /// <summary>
        /// Wraps the widget in a MaxWidthContainer and adds the wrapper to the widget's old parent.
        /// Without a Container parent, the wrapper is built around the widget but placed nowhere.
        /// ShowAll makes the wrapper and the widget's whole subtree visible.
        /// </summary>
        public static void SetMaxWidth(this Widget widget, int maxWidth)
        {
            var parent = widget.Parent as Container;

            var frame = new MaxWidthContainer(maxWidth);

            if (parent != null)
            {
                parent.Remove(widget);
                parent.Add(frame);
            }

            frame.Add(widget);
            frame.ShowAll();
        }

        /// <summary>
        /// Walks the items from last to first. validItem records whether a visible item has been
        /// seen since the last separator, meaning below it, so a separator is shown only when a
        /// visible item follows it before the next separator or the end. Submenus are processed
        /// recursively whether or not their item is visible. For [s0, A, s1, s2, B, s3], all
        /// visible, only s2 remains shown.
        /// </summary>
        public static void SetSeparatorStates(this Menu menu)
        {
            var validItem = false;
            SeparatorMenuItem lastSeparator = null;

            if (menu == null)
            {
                return;
            }

            foreach (var child in menu.Children.Reverse())
            {
                if (child is SeparatorMenuItem separator)
                {
                    separator.Visible = validItem;
                    if (separator.Visible)
                    {
                        lastSeparator = separator;
                    }
                    validItem = false;
                    continue;
                }

                if (!(child is MenuItem item))
                    continue;

                if (item.Submenu is Menu submenu)
                {
                    submenu.SetSeparatorStates();
                }

                if (item.Visible)
                {
                    validItem = true;
                }
            }

            // lastSeparator ends as the topmost separator shown. When no visible item sits above
            // it, it is hidden so the menu does not start with a separator.
            if (!validItem && lastSeparator != null)
            {
                lastSeparator.Visible = false;
            }
        }

        public static bool SetValue<T>(this ComboBox comboBox, T value, int valueColumn = -1)
        {
            // Finds the value by calling Equals on each T against value.
            return comboBox.SetValue(v => v.Equals(value), valueColumn);
        }

        /// <summary>
        /// Activates the first row whose cell holds a T accepted by predicate and returns whether
        /// one was found. When none matches, the current active row is left as it was.
        /// </summary>
        public static bool SetValue<T>(this ComboBox comboBox, Predicate<T> predicate, int valueColumn = -1)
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

            TreeIter iter = model.GetIter(predicate, valueColumn);

            if (!iter.Equals(TreeIter.Zero))
            {
                comboBox.SetActiveIter(iter);
            }

            return !iter.Equals(TreeIter.Zero);
        }

        /// <summary>
        /// Picks the value column. Column 1 wins when it has the GtkSharpValue type, which fits the
        /// text/value layout the populate helpers write. Otherwise the highest-numbered other
        /// column with that type is used. Failing both, the result is 1 for models with several
        /// columns and 0 for a single-column model. With four columns where only columns 2 and 3
        /// have that type, the backward scan returns 3.
        /// </summary>
        public static int GetSharpValueIndex(this TreeModel model)
        {
            var nColumns = model.NColumns;
            var moreThanOneColumn = nColumns > 1;
            var valueIndex = 1;
            
            bool CheckColumn(int i) => model.GetColumnType(i) == GtkSharpValueType;

            if (moreThanOneColumn && CheckColumn(valueIndex))
            {
                return valueIndex;
            }

            for (int i = nColumns - 1; i >= 0; i--)
            {
                if (i != valueIndex && CheckColumn(i))
                {
                    return i;
                }
            }

            return moreThanOneColumn ? valueIndex : 0;
        }

        public static bool SetValue<T>(this TreeView tv, T value, int valueColumn = -1)
        {
            // Finds the value by calling Equals on each T against value.
            return tv.SetValue(item => item.Equals(value), valueColumn);
        }

        /// <summary>
        /// Adds the first matching row to the selection and reports whether one was found. Unlike
        /// ResetSelectedNodes, it neither expands nor scrolls.
        /// </summary>
        public static bool SetValue<T>(this TreeView tv, Predicate<T> predicate, int valueColumn = -1)
        {
            if (tv.Model == null)
            {
                return false;
            }

            if (valueColumn == -1)
            {
                valueColumn = tv.Model.GetSharpValueIndex();
            }

            TreeIter iter = tv.Model.GetIter(predicate, valueColumn);

            var found = !iter.Equals(TreeIter.Zero);

            if (found)
            {
                tv.Selection.SelectIter(iter);
            }

            return found;
        }

        /// <summary>
        /// Writes values[i] into column i for every column of the underlying store, converting the
        /// iter through each filter or sort layer first. values needs at least NColumns entries,
        /// otherwise indexing throws IndexOutOfRangeException.
        /// </summary>
        public static void SetValues(this TreeModel model, TreeIter iter, params object[] values)
        {
            var childModel = model.GetChildModel();
            if (model is TreeModelFilter filter)
            {
                childModel.SetValues(filter.ConvertIterToChildIter(iter), values);
                return;
            }

            if (model is TreeModelSort sort)
            {
                childModel.SetValues(sort.ConvertIterToChildIter(iter), values);
                return;
            }

            if (model is null)
            {
                return;
            }

            for (int i = 0; i < model.NColumns; i++)
            {
                model.SetValue(iter, i, values[i]);
            }
        }

        /// <summary>
        /// Shows or hides every widget registered in the size group.
        /// </summary>
        public static void SetVisible(this SizeGroup sizeGroup, bool isVisible)
        {
            foreach (var widget in sizeGroup.Widgets)
            {
                widget.Visible = isVisible;
            }
        }

        /// <summary>
        /// Delegates to BuilderHelper.Translate; ScaleImage uses the same call after renaming an
        /// image.
        /// </summary>
        public static void Translate(this Container container)
        {
            BuilderHelper.Translate(container);
        }
        /// <summary>
        /// Overwrites all columns of the first selected row through SetValues, leaving any other
        /// selected rows as they are. With no selection, nothing changes.
        /// </summary>
        public static void UpdateSelectedRow(this TreeView tv, params object[] values)
        {
            var firstPath = tv.Selection.GetSelectedRows().FirstOrDefault();

            if (firstPath == null)
            {
                return;
            }

            tv.Model.GetIter(out TreeIter iter, firstPath);

            tv.Model.SetValues(iter, values);
        }

        /// <summary>
        /// CallerFilePath supplies the path of the calling source file. Its extension is swapped
        /// for .glade, and the XML that ResourceHelper returns for that path is parsed, so a caller
        /// in Dialogs/Foo.cs reads the data for Dialogs/Foo.glade. The first top-level object with
        /// an id whose class is not in the skip list wins. If there is none, the first menu or
        /// popover found is used. A missing path or a failure to load the XML returns null.
        /// </summary>
        public static string GetTopLevelWidgetID([CallerFilePath] string filePath = "")
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return null;
            }

            filePath = Path.ChangeExtension(filePath, "glade");

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                xmlDoc.LoadXml(ResourceHelper.GetDataFromResource(ResourceHelper.GetFullResourceNameFromPath(filePath)));
            }
            catch
            {
                return null;
            }

            List<XmlNode> nodePopups = new List<XmlNode>();

            XmlNode interfaceNode = xmlDoc.SelectSingleNode("interface");
            XmlNodeList objects = interfaceNode.SelectNodes("object");
            foreach (XmlNode objectNode in objects)
            {
                if (objectNode == null) continue;
                // Objects without an id cannot be fetched by id, so they are never chosen.
                if (string.IsNullOrEmpty(objectNode.Attributes?["id"]?.Value)) continue;

                switch (objectNode.Attributes["class"]?.Value)
                {
                    // These classes are models, size groups, adjustments, buffers and images,
                    // which can appear as top-level objects next to the main widget, so they are
                    // passed over.
                    case "GtkSizeGroup":
                    case "GtkTreeStore":
                    case "GtkListStore":
                    case "GtkAdjustment":
                    case "GtkTextBuffer":
                    case "GtkTreeModelFilter":
                    case "GtkTreeModelSort":
                    case "GtkPopoverMenu":
                    case "GtkImage":
                        continue;
                    case "GtkMenu":
                    case "GtkPopover":
                        nodePopups.Add(objectNode);
                        continue;
                    default:
                        return objectNode.Attributes["id"]?.Value;
                }
            }

            if (nodePopups.Count < 1)
            {
                return null;
            }

            XmlAttributeCollection attributes = nodePopups[0].Attributes;
            return attributes?["id"]?.Value;
        }
        
		/// <summary>
		/// Returns 1 when the target is at least as large in both dimensions, so nothing is
		/// enlarged. Otherwise it returns the smaller ratio, so the whole source fits: 100x100 into
		/// 200x50 gives min(2.0, 0.5) = 0.5.
		/// </summary>
		private static double GetScaleRatio(int w1, int h1, int w2, int h2)
		{
			if (w2 >= w1 && h2 >= h1)
            {
                return 1.0;
            }

			double ratioX = (double)w2 / w1;
			double ratioY = (double)h2 / h1;

			return Math.Min(ratioX, ratioY);
		}

		/// <summary>
		/// Rewrites the Small, Medium or Large suffix of the image's Name and runs
		/// BuilderHelper.Translate on the image again, so "iconSmall" with toFormat "Large" becomes
		/// "iconLarge". Nothing happens for the name GtkImage, for a name without one of the
		/// suffixes, or for an image already at the requested size.
		/// </summary>
		private static void ScaleImage(Gtk.Image image, string toFormat)
        {
            string[] formatList = { "Small", "Medium", "Large" };

            string from = formatList.FirstOrDefault(format => image.Name.EndsWith(format));
            
            if (image.Name == "GtkImage" || from == null || from == toFormat)
            {
                return;
            }

            image.Name = image.Name.Replace(from, toFormat, StringComparison.Ordinal);
            BuilderHelper.Translate(image);
        }

        #endregion
    }
}
