using System.Data;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads a typed value from a row, as <see cref="DataRowUtils.GetValueEx{T}"/> does.
    /// </summary>
    public static class ListUtils
    {
        public static T GetValue<T>(DataRow row, string columnName, T defaultValue = default) => row.GetValueEx(columnName, defaultValue);

        public static string GetValue(DataRow row, string columnName) => row.GetValueEx<string>(columnName);
    }
}
