/*
 * Lets the user pick which columns a connection tree shows. The constructor lists every known
 * column except internal model columns. Each row holds a GridColumnInfo, which is the caller's own
 * object when the column is already configured, or a new invisible one otherwise. Toggling flips
 * Visible on the stored info. ChosenColumns merges those flags back into the original column list.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Client.Helpers;
using Client.Views.Controls;
using Gtk;

using Daldevel.RemoteDesktopManager.Business.Options;
using static Client.Views.Controls.ConnectionTreeView;

namespace Client.Windows
{
    public class TreeViewColumnChooserWindow : BaseModalDialog
    {
        [Builder.Object] private readonly ListStore storeColumns;

        [Builder.Object] private readonly TreeView tvColumns;

        /// <summary>
        /// Column indexes of storeColumns: check state, display title and the GridColumnInfo.
        /// </summary>
        private const int MODEL_COLUMN_SELECTED = 0;
        private const int MODEL_COLUMN_NAME = 1;
        private const int MODEL_COLUMN_VALUE = 2;

        private readonly ListViewInfo listViewInfo;

        public TreeViewColumnChooserWindow(ListViewInfo listViewInfo) : this(listViewInfo, BuilderHelper.CreateBuilder(GetStackTraceFilePath()))
        {

        }

        private TreeViewColumnChooserWindow(ListViewInfo listViewInfo, Builder builder): base(builder.GetRawOwnedObject(nameof(TreeViewColumnChooserWindow)))
        {
            builder.Autoconnect(this);
            BuilderHelper.Translate(this);

            this.listViewInfo = listViewInfo;

            var modelColumns = new []
            {
                ConnectionTreeViewColumnID.Value,
                ConnectionTreeViewColumnID.Visible,
                ConnectionTreeViewColumnID.Editable,
                ConnectionTreeViewColumnID.Color,
                ConnectionTreeViewColumnID.Image,
                ConnectionTreeViewColumnID.Selected,
                ConnectionTreeViewColumnID.SelectedVisible
            };

            foreach (var columnName in ColumnNameDictionary.Where(pair => !modelColumns.Contains(pair.Key)))
            {
                var iter = storeColumns.AppendValues(false, ColumnNameToColumnTitle(columnName.Value), new GridColumnInfo(columnName.Value, -1, false));

                try
                {
                    // First throws InvalidOperationException when the column is not configured;
                    // the catch leaves the row with its default invisible info.
                    var info = listViewInfo.Infos.First(info => columnName.Value.Equals(info.Name, StringComparison.OrdinalIgnoreCase));
                    storeColumns.SetValues(iter, info.Visible, ColumnNameToColumnTitle(info.Name), info);
                }
                catch (InvalidOperationException)
                {
                }
            }

            storeColumns.SetSortColumnId(MODEL_COLUMN_NAME, SortType.Ascending);
        }

        /// <summary>
        /// Starts from a shallow copy of the configured infos, so existing order is kept. Rows
        /// turned invisible are removed, and newly visible rows are appended in store order. Each
        /// callback returns false so Foreach visits every row.
        /// </summary>
        public GridColumnInfo[] ChosenColumns
        {
            get
            {
                var returnList = new List<GridColumnInfo>(listViewInfo.Infos.Clone() as GridColumnInfo[]);

                storeColumns.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
                {
                    var info = model.GetValue(iter, MODEL_COLUMN_VALUE) as GridColumnInfo;

                    if (info == null)
                    {
                        return false;
                    }

                    if (!info.Visible)
                    {
                        returnList.Remove(info);
                        return false;
                    }

                    if (!returnList.Contains(info))
                    {
                        returnList.Add(info);
                    }

                    return false;
                });

                return returnList.ToArray();
            }
        }

        /// <summary>
        /// Sets Visible on every row's info and rewrites the row so its check box matches.
        /// </summary>
        private void ChangeAllValues(bool value)
        {
            storeColumns.Foreach((ITreeModel model, TreePath path, TreeIter iter) =>
            {
                var info = model.GetValue(iter, MODEL_COLUMN_VALUE) as GridColumnInfo;

                if (info == null)
                {
                    return false;
                }

                info.Visible = value;
                storeColumns.SetValues(iter, info.Visible, ColumnNameToColumnTitle(info.Name), info);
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
        /// Activating a row toggles it like clicking the check box, by passing the row path as a
        /// string to OnRowToggled.
        /// </summary>
        private void OnRowActivated(object sender, RowActivatedArgs args)
        {
            OnRowToggled(sender, new ToggledArgs{ Args = new object[] { args.Args[0].ToString() }});
        }

        /// <summary>
        /// Ignores paths with no row or no info; otherwise flips Visible and refreshes the row.
        /// </summary>
        private void OnRowToggled(object sender, ToggledArgs args)
        {
            if (!storeColumns.GetIter(out TreeIter iter, new TreePath(args.Path)))
            {
                return;
            }

            GridColumnInfo info = storeColumns.GetValue(iter, MODEL_COLUMN_VALUE) as GridColumnInfo;

            if (info == null)
            {
                return;
            }

            info.Visible = !info.Visible;
            storeColumns.SetValues(iter, info.Visible, ColumnNameToColumnTitle(info.Name), info);
        }
    }
}
