/*
 * Modal dialog for choosing which optional connection-tree columns are visible, one checkbox row
 * per column. Internal model columns get no row. Each row first holds a new hidden GridColumnInfo,
 * which is replaced by the matching entry from the supplied ListViewInfo when there is one. Rows
 * taken from that list hold the same objects, so toggling also changes Visible on the caller's
 * infos. ChosenColumns merges the row states back into a copy of the supplied list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Client.Helpers;
using Client.Views.Controls;
using Daldevel.RemoteDesktopManager.Business.Options;
using Gtk;
using Builder = Gtk.Builder;

namespace Client.Windows
{
    public class TreeViewColumnChooserWindow : BaseModalDialog
    {
        /// <summary>
        /// Store columns: checkbox state, display title, and the GridColumnInfo that the row edits.
        /// </summary>
        private const int MODEL_COLUMN_SELECTED = 0;
        private const int MODEL_COLUMN_NAME = 1;
        private const int MODEL_COLUMN_VALUE = 2;
        [Builder.Object] private readonly ListStore storeColumns;
        [Builder.Object] private readonly TreeView tvColumns;
        private readonly ListViewInfo listViewInfo;

        public TreeViewColumnChooserWindow(ListViewInfo listViewInfo) : this(listViewInfo, BuilderHelper.CreateBuilder())
        {
        }

        private TreeViewColumnChooserWindow(ListViewInfo listViewInfo, Builder builder) : base(builder.GetRawOwnedObject(nameof(TreeViewColumnChooserWindow)))
        {
            // Autoconnect fills storeColumns and tvColumns, so it must run before the store is
            // used below.
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.listViewInfo = listViewInfo;
 
            // Internal columns of the tree model, which the user never chooses.
            var modelColumns = new[]
            {
                ConnectionTreeView.ConnectionTreeViewColumnID.Value,
                ConnectionTreeView.ConnectionTreeViewColumnID.Visible,
                ConnectionTreeView.ConnectionTreeViewColumnID.Editable,
                ConnectionTreeView.ConnectionTreeViewColumnID.Color,
                ConnectionTreeView.ConnectionTreeViewColumnID.Image,
                ConnectionTreeView.ConnectionTreeViewColumnID.Selected,
                ConnectionTreeView.ConnectionTreeViewColumnID.SelectedVisible
            };

            foreach (var columnName in ConnectionTreeView.ColumnNameDictionary.Where(pair =>
                !modelColumns.Contains(pair.Key)))
            {
                var iter = storeColumns.AppendValues(false, ConnectionTreeView.ColumnNameToColumnTitle(columnName.Value),
                    new GridColumnInfo(columnName.Value, -1, false));

                // First throws InvalidOperationException when no info matches the name
                // (case-insensitive), so the row keeps its default hidden info.
                try
                {
                    var more = listViewInfo.Infos.First(info => columnName.Value.Equals(info.Name, StringComparison.OrdinalIgnoreCase));
                    storeColumns.SetValues(iter, more.Visible, ConnectionTreeView.ColumnNameToColumnTitle(more.Name), more);
                }
                catch (InvalidOperationException)
                {
                    // continue if there's no more info for the current column, use default
                }
            }

            // Rows are shown sorted by title.
            storeColumns.SetSortColumnId(MODEL_COLUMN_NAME, SortType.Ascending);
        }

        /// <summary>
        /// Starts from a shallow copy of the supplied infos, removes each hidden row's info and
        /// appends each visible one that is missing. Entries without a row stay as they were. For
        /// example, from [Name, Host], unchecking Host and checking Description gives [Name,
        /// Description]. Returning false from the Foreach callback keeps the walk going.
        /// </summary>
        public GridColumnInfo[] ChosenColumns
        {
            get
            {
                var infos = new List<GridColumnInfo>((GridColumnInfo[])listViewInfo.Infos.Clone());

                storeColumns.Foreach((_, _, iter) =>
                {
                    if (storeColumns.GetValue(iter, MODEL_COLUMN_VALUE) is not GridColumnInfo info)
                    {
                        return false;
                    }

                    if (!info.Visible)
                    {
                        infos.Remove(info);
                        return false;
                    }

                    if (!infos.Contains(info))
                    {
                        infos.Add(info);
                    }
                    return false;
                });

                return infos.ToArray();
            }
        }

        /// <summary>
        /// Sets Visible on every row's info and rewrites the row so its checkbox matches.
        /// </summary>
        private void ChangeAllValues(bool value)
        {
            storeColumns.Foreach((_, _, iter) =>
            {
                if (storeColumns.GetValue(iter, MODEL_COLUMN_VALUE) is not GridColumnInfo info)
                {
                    return false;
                }

                info.Visible = value;
                storeColumns.SetValues(iter, info.Visible, ConnectionTreeView.ColumnNameToColumnTitle(info.Name), info);
                return false;
            });
        }

        private void OnButSelectAll(object sender, EventArgs args)
        {
            ChangeAllValues(true);
        }

        private void OnButSelectNone(object sender, EventArgs args)
        {
            ChangeAllValues(false);
        }

        /// <summary>
        /// Reuses the toggle logic by passing the activated row's path as a string.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            OnRowToggled(sender, new ToggledArgs { Args = new object[] { args.Args[0].ToString() } });
        }

        /// <summary>
        /// Parses the path, ignores rows that cannot be found, flips Visible and rewrites the row's
        /// checkbox and title.
        /// </summary>
        private void OnRowToggled(object sender, ToggledArgs args)
        {
            if (!storeColumns.GetIter(out var iter, new TreePath(args.Path)))
            {
                return;
            }

            if (storeColumns.GetValue(iter, MODEL_COLUMN_VALUE) is not GridColumnInfo info)
            {
                return;
            }

            info.Visible = !info.Visible;
            storeColumns.SetValues(iter, info.Visible, ConnectionTreeView.ColumnNameToColumnTitle(info.Name), info);
        }
    }
}
