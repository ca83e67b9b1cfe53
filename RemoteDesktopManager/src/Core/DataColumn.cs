/*
 * Describes a table column by name and .NET type; both are set only by the constructors.
 */
using System;

namespace Core
{
    public class DataColumn
    {
        /// <summary>
        /// Constructors chain to the two-argument form: with no name the column is named
        /// string.Empty, and with no type the type is string.
        /// </summary>
        public DataColumn() : this(string.Empty) { }
        public DataColumn(string columnName) : this(columnName, typeof(string)) { }
        public DataColumn(string columnName, Type dataType)
        {
            this.ColumnName = columnName;
            this.DataType = dataType;
        }

        public string ColumnName { get; private set; }
        public Type DataType { get; private set; }
    }
}
