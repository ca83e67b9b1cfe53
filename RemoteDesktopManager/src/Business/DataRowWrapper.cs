using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Base of the typed row views (ConnectionLogRow, UserProfileRow): reads and writes the wrapped row's
    /// columns by name. A wrapper with no row, or a DBNull value, reads as the type's default (null for the
    /// nullable fields), as DataRowHelper reads it; a null written to a nullable field stores DBNull.
    /// </summary>
    public abstract class DataRowWrapper
    {
        protected DataRowWrapper()
        {
        }

        protected DataRowWrapper(DataRow dataRow)
        {
            DataRow = dataRow;
        }

        public DataRow DataRow { get; set; }

        /// <summary>The row's ID column as text, or null when the row or its table has none.</summary>
        public string DataRowID => DataRow != null && DataRow.Table.Columns.Contains("ID") ? DataRow["ID"]?.ToString() : null;

        /// <summary>The table whose columns the wrapper reads.</summary>
        public abstract string TableName { get; }

        private void SetField(string name, object value) => DataRow[name] = value ?? DBNull.Value;

        // Reads go through DataRowHelper: a missing column, DBNull or a deleted row give the default.
        private T Get<T>(Func<DataRow, string, T> read, string name) => DataRow == null ? default : read(DataRow, name);

        protected string GetStringField(string name) => Get(DataRowHelper.GetStringField, name);
        protected void SetStringField(string name, string value) => SetField(name, value);

        protected bool GetBoolField(string name) => Get((row, field) => DataRowHelper.GetBoolField(row, field), name);
        protected void SetBoolField(string name, bool value) => SetField(name, value);
        protected bool? GetNullableBoolField(string name) => Get(DataRowHelper.GetNullableBoolField, name);
        protected void SetNullableBoolField(string name, bool? value) => SetField(name, value);

        protected int? GetNullableIntField(string name) => Get(DataRowHelper.GetNullableIntField, name);
        protected void SetNullableIntField(string name, int? value) => SetField(name, value);

        protected decimal? GetNullableDecimalField(string name) => Get(DataRowHelper.GetNullableDecimalField, name);
        protected void SetNullableDecimalField(string name, decimal? value) => SetField(name, value);

        protected DateTime GetDateTimeField(string name) => Get(DataRowHelper.GetDateTimeField, name);
        protected void SetDateTimeField(string name, DateTime value) => SetField(name, value);
        protected DateTime? GetNullableDateTimeField(string name) => Get(DataRowHelper.GetNullableDateTimeField, name);
        protected void SetNullableDateTimeField(string name, DateTime? value) => SetField(name, value);

        protected Guid GetGuidField(string name) => Get(DataRowHelper.GetGuidField, name);
        protected void SetGuidField(string name, Guid value) => SetField(name, value);
        protected Guid? GetNullableGuidField(string name) => Get(DataRowHelper.GetNullableGuidField, name);
        protected void SetNullableGuidField(string name, Guid? value) => SetField(name, value);
    }
}
