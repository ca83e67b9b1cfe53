using System;
using System.Collections.Generic;

namespace Core
{
    public class RowCollection : List<DataRow>
    {
        private readonly DataTable table;

        internal RowCollection(DataTable table) : base()
        {
            this.table = table;
        }

        public DataColumnCollection Columns => this.table.Columns;

        /// <summary>
        /// Rows may only be added through Add(params object[]) so that each row is tied to this
        /// collection.
        /// </summary>
        public new void Add(DataRow item) => throw new NotSupportedException();
        
        public void Add(params object[] values)
        {
            var row = new DataRow(this);
            // Values are matched to columns by position, and extra values beyond the column count
            // are dropped.
            for (int i = 0; i < this.table.Columns.Count; i++)
            {
                // Ensure enough values exist before assigning them
                if (i >= values.Length)
                    row[this.table.Columns[i].ColumnName] = string.Empty; // exception catcher - do not break flow in case a low number of values is given
                else
                    row[this.table.Columns[i].ColumnName] = values[i];
            }
            base.Add(row);
        }
    }
}
