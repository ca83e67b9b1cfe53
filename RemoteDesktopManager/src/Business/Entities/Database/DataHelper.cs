namespace A
{
    using System;
    using System.Data;

    using Daldevel.Utils;

    /// <summary>
    /// Typed reads of inventory rows (the entities that import this namespace); DataRowUtils does the conversion.
    /// </summary>
    public static class DataHelper
    {
        public static Guid GetGuid(DataRow row, string columnName) => row.GetGuid(columnName);

        public static string GetString(DataRow row, string columnName) => row.GetString(columnName);

        public static int GetInt32(DataRow row, string columnName, int defaultValue) => row.GetInt(columnName, defaultValue);
    }
}
