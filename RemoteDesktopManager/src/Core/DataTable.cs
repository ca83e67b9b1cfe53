/*
 * Minimal table whose RowCollection is built with a reference back to this table, so every row
 * operation reads the live Columns list.
 */
namespace Core
{
    public class DataTable
    {
        public DataTable()
        {
            // Columns is created before Rows because RowCollection reads the table's Columns
            // whenever a row is added.
            this.Columns = new DataColumnCollection();
            this.Rows = new RowCollection(this);
        }
        public DataTable(string tableName) : this() { }

        public DataColumnCollection Columns { get; private set; }
        public System.Data.DataTable OriginalDataTable { get; set; }
        public RowCollection Rows { get; private set; }

        public void AcceptChanges()
        {
        }
    }
}
