using System.Collections.Generic;
using AppKit;
using Foundation;

namespace Client
{
    /// <summary>
    /// The macOS form: keeps the tree view controller's expanded rows across its reloads (SaveState
    /// before the content is rebuilt, LoadState after). The outline view's rows are NSTreeNodes over
    /// ITreeListNodes; expanded rows are known by their node's FullPath, so they are found again
    /// after the tree controller's content is rebuilt; the selection stays with the controller's
    /// bindings. (The GTK form is Client.Views.Controls.ConnectionTreeStateHelper.)
    /// </summary>
    public class ConnectionTreeStateHelper
    {
        private readonly NSOutlineView outlineView;

        private HashSet<string> expandedRows;

        public ConnectionTreeStateHelper(NSOutlineView outlineView)
        {
            this.outlineView = outlineView;
        }

        public void SaveState()
        {
            var rows = new HashSet<string>();
            for (nint row = 0; row < this.outlineView.RowCount; row++)
            {
                NSObject item = this.outlineView.ItemAtRow(row);
                string key = GetItemKey(item);
                if (key != null && this.outlineView.IsItemExpanded(item))
                {
                    rows.Add(key);
                }
            }

            this.expandedRows = rows;
        }

        /// <summary>
        /// Expands the rows that were expanded at the last SaveState; false when no state was saved.
        /// </summary>
        public bool LoadState()
        {
            if (this.expandedRows == null)
            {
                return false;
            }

            // Expanding a row inserts its children below it, so they are visited later in the loop.
            for (nint row = 0; row < this.outlineView.RowCount; row++)
            {
                NSObject item = this.outlineView.ItemAtRow(row);
                if (this.expandedRows.Contains(GetItemKey(item) ?? string.Empty))
                {
                    this.outlineView.ExpandItem(item);
                }
            }

            return true;
        }

        private static string GetItemKey(NSObject item)
        {
            return ((item as NSTreeNode)?.RepresentedObject as ITreeListNode)?.FullPath;
        }
    }
}
