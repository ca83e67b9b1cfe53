namespace Daldevel.RemoteDesktopManager.Business.Entities.Database
{
    using System;
    using System.Data;

    using Daldevel.Utils;

    /// <summary>
    /// Typed reads of inventory rows; DataRowUtils does the conversion.
    /// </summary>
    public static class DBRowReader
    {
        public static Guid GetGuid(DataRow row, string columnName) => row.GetGuid(columnName);

        public static string GetString(DataRow row, string columnName) => row.GetString(columnName);

        public static int GetInt(DataRow row, string columnName, int defaultValue) => DataRowUtils.GetInt(row, columnName, defaultValue);
    }
}
