using System;
using System.Data;
using System.Globalization;

namespace Daldevel.Utils
{
    /// <summary>
    /// Reads typed values from data rows. A DBNull value, or a column the row's table doesn't have
    /// (older database schemas lack newer columns), gives the default value; a value that can't be
    /// converted to the type asked for throws.
    /// </summary>
    public static class DataRowUtils
    {
        public static T GetValueEx<T>(this DataRow row, string columnName, T defaultValue = default)
        {
            if (row == null || !row.Table.Columns.Contains(columnName)) return defaultValue;
            return ConvertValue(row[columnName], defaultValue);
        }

        public static T Get<T>(this DataRow row, string columnName) => row.GetValueEx<T>(columnName);

        public static T Get<T>(this DataRow row, string columnName, T defaultValue) => row.GetValueEx(columnName, defaultValue);

        /// <summary>
        /// The value, or null when the row holds none; without a type argument the column is read as a number.
        /// </summary>
        public static T? NullableGet<T>(this DataRow row, string columnName) where T : struct => row.GetValueEx<T?>(columnName);

        public static int? NullableGet(this DataRow row, string columnName) => row.GetValueEx<int?>(columnName);

        public static T GetColumnValue<T>(this DataRow row, string columnName, T defaultValue = default) => row.GetValueEx(columnName, defaultValue);

        public static bool GetBoolean(this DataRow row, string columnName, bool defaultValue = false) => row.GetValueEx(columnName, defaultValue);

        public static byte[] GetBytes(this DataRow row, string columnName) => row.GetValueEx<byte[]>(columnName);

        public static string Get(this DataRow row, string columnName) => row.GetValueEx<string>(columnName);

        public static T FieldValue<T>(this DataRow row, string columnName) => row.GetValueEx<T>(columnName);

        public static T GetDBValue<T>(this DataRow row, string columnName, T defaultValue) => row.GetValueEx(columnName, defaultValue);

        public static string GetString(this DataRow row, string columnName) => row.GetValueEx<string>(columnName);

        public static string ToString(this DataRow row, string columnName) => row.GetValueEx<string>(columnName);

        public static Guid ToGuid(this DataRow row, string columnName) => row.GetValueEx<Guid>(columnName);

        public static DateTime ToDateTime(this DataRow row, string columnName) => row.GetValueEx<DateTime>(columnName);

        /// <summary>
        /// The raw value, or null for DBNull or a missing column.
        /// </summary>
        public static object GetDBValue(this DataRow row, string columnName) => row.GetValueEx<object>(columnName);

        public static string TryGetString(this DataRow row, string columnName) => row.GetValueEx<string>(columnName);

        public static string TryGetStringIfDBNull(this DataRow row, string columnName) => row.GetValueEx<string>(columnName);

        public static string StringOrEmpty(this DataRow row, string columnName) => row.GetValueEx(columnName, string.Empty);

        public static string ReadValueAsString(this DataRow row, string columnName) => row.GetValueEx<object>(columnName)?.ToString();

        public static Guid GetGuid(this DataRow row, string columnName) => row.GetValueEx<Guid>(columnName);

        public static Guid GetGuidValueEx(this DataRow row, string columnName) => row.GetValueEx<Guid>(columnName);

        public static int GetInt(this DataRow row, string columnName, int defaultValue = 0) => row.GetValueEx(columnName, defaultValue);

        public static int ToInt(this DataRow row, string columnName, int defaultValue = 0) => row.GetValueEx(columnName, defaultValue);

        public static int GetNumber(this DataRow row, string columnName, int defaultValue = 0) => row.GetValueEx(columnName, defaultValue);

        public static int NumberOrDefault(this DataRow row, string columnName, int defaultValue = 0) => row.GetValueEx(columnName, defaultValue);

        public static int? NumberOrNull(this DataRow row, string columnName) => row.GetValueEx<int?>(columnName);

        public static int? GetIntNull(this DataRow row, string columnName) => row.GetValueEx<int?>(columnName);

        public static long ToLong(this DataRow row, string columnName, long defaultValue = 0) => row.GetValueEx(columnName, defaultValue);

        public static bool GetBool(this DataRow row, string columnName, bool defaultValue = false) => row.GetValueEx(columnName, defaultValue);

        public static bool ToBoolean(this DataRow row, string columnName, bool defaultValue = false) => row.GetValueEx(columnName, defaultValue);

        public static bool BoolOrDefault(this DataRow row, string columnName, bool defaultValue = false) => row.GetValueEx(columnName, defaultValue);

        public static bool TryGetBool(this DataRow row, string columnName, bool defaultValue = false) => row.GetValueEx(columnName, defaultValue);

        public static DateTime? GetDateTime(this DataRow row, string columnName) => row.GetValueEx<DateTime?>(columnName);

        public static DateTime? GetDateTimeNull(this DataRow row, string columnName) => row.GetValueEx<DateTime?>(columnName);

        public static DateTime? TryGetDateTime(this DataRow row, string columnName) => row.GetValueEx<DateTime?>(columnName);

        /// <summary>
        /// The stored date marked as UTC, which is how the data sources write it.
        /// </summary>
        public static DateTime? GetUTCDateTime(this DataRow row, string columnName)
        {
            var value = row.GetValueEx<DateTime?>(columnName);
            return value.HasValue ? DateTime.SpecifyKind(value.Value, DateTimeKind.Utc) : null;
        }

        /// <summary>
        /// Converts a database value: Guids from their text or bytes, enums from their number or
        /// name, the rest through IConvertible with the invariant culture.
        /// </summary>
        public static T ConvertValue<T>(object value, T defaultValue = default)
        {
            if (value == null || value is DBNull) return defaultValue;
            if (value is T typed) return typed;
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(Guid))
                return (T)(object)(value is byte[] bytes ? new Guid(bytes) : Guid.Parse(value.ToString()!));
            if (type.IsEnum)
                return (T)(value is string name ? Enum.Parse(type, name, true) : Enum.ToObject(type, value));
            if (type == typeof(string))
                return (T)(object)Convert.ToString(value, CultureInfo.InvariantCulture);
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
