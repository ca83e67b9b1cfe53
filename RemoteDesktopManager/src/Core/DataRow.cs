using System.Collections.Generic;
using System.Linq;

namespace Core
{
    /// <summary>
    /// One row of a portable DataTable: its values by column name (a missing column reads as null).
    /// </summary>
    public class DataRow
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal DataRow(RowCollection rows)
        {
            this.Rows = rows;
        }

        public RowCollection Rows { get; }

        public object this[string columnName]
        {
            get => this.values.TryGetValue(columnName, out var value) ? value : null;
            set => this.values[columnName] = value;
        }

        /// <summary>
        /// The value of the table's column at that position.
        /// </summary>
        public object this[int columnIndex] => this[this.Rows.Columns[columnIndex].ColumnName];

        /// <summary>
        /// The row's values in the table's column order.
        /// </summary>
        public IEnumerable<object> Values => this.Rows.Columns.Select(column => this[column.ColumnName]);

        /// <summary>
        /// The row's values by column name.
        /// </summary>
        public static explicit operator Dictionary<string, object>(DataRow row) => row?.values;
    }
}
