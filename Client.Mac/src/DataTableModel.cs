using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Array model over a DataTable: its content holds one dictionary per row (the row's values by
    /// column name) for the table's bindings, and "CurrentRow" is the first selected row.
    /// </summary>
    [Register("DataTableModel")]
    public class DataTableModel : SimpleArrayModel
    {
        private const string CURRENT_ROW = "CurrentRow";

        public DataTableModel() : this(null)
        {
        }

        public DataTableModel(DataTable table)
        {
            Load(table);
        }

        public DataTable BackingTable { get; private set; }

        public IEnumerable<DataRow> RowsReadOnly => BackingTable.Rows;

        /// <summary>
        /// The first selected row, or null when nothing is selected.
        /// </summary>
        public DataRow CurrentRow
        {
            get
            {
                if (SelectionIndexes.Count == 0)
                {
                    return null;
                }

                var index = SelectionIndexes.FirstIndex;
                return index < (nuint)BackingTable.Rows.Count ? BackingTable.Rows[(int)index] : null;
            }
        }

        /// <summary>
        /// Shows another table: its rows replace the content, and the selection is cleared.
        /// </summary>
        public void Load(DataTable table)
        {
            BackingTable = table ?? new DataTable();
            ContentArray = new NSMutableArray(BackingTable.Rows.Select(ToDictionary).ToArray());
            SelectionIndexes = new NSIndexSet();
        }

        public void SelectRow(nuint index)
        {
            SelectionIndexes = new NSIndexSet(index);
        }

        public override void RemoveAllObjects()
        {
            BackingTable.Rows.Clear();
            base.RemoveAllObjects();
            SelectionIndexes = new NSIndexSet();
        }

        protected override void SelectionIndexDidChange()
        {
            WillChangeValue(CURRENT_ROW);
            DidChangeValue(CURRENT_ROW);
            base.SelectionIndexDidChange();
        }

        private NSObject ToDictionary(DataRow row)
        {
            var dictionary = new NSMutableDictionary();
            foreach (var column in BackingTable.Columns.Select(c => c.ColumnName))
            {
                var value = row[column];
                dictionary.Add(new NSString(column), value == null ? NSNull.Null : FromObject(value is Guid ? value.ToString() : value));
            }

            return dictionary;
        }
    }
}
