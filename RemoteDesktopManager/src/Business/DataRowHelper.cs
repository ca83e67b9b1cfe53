/*
 * Reads typed values out of ADO.NET DataRow fields without throwing in the common missing-value
 * cases. Each getter checks, in order, that the table has the column, that the row is not Deleted,
 * and that the value is not DBNull. If any check fails it returns a fallback (null, zero, a caller
 * default, DateTime.MinValue or Guid.Empty), and only when all pass does it cast or convert. Most
 * nullable getters repeat the same checks and then delegate to the non-nullable getter, so that
 * getter's fallback is never reached from them.
 */
using System;
using System.Data;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Holds no state; each call reads only the row it is given.
    /// </summary>
    public static class DataRowHelper
    {
        public static byte[] GetBinaryField(DataRow dataRow, string fieldName)
        {
            // The column test must come first because indexing a DataRow by an unknown name
            // throws, and || stops before reaching the indexer. Reading a field of a Deleted row
            // through the default version also throws, so the RowState test must come before the
            // DBNull test.
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            // This is a direct cast, so the stored value must already be a byte array or an
            // InvalidCastException follows; no conversion from other types is tried.
            return (byte[])dataRow[fieldName];
        }

        public static bool GetBoolField(DataRow dataRow, string fieldName, bool defaultValue = false)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return defaultValue;
            }

            // Convert.ToBoolean accepts a stored bool, a number (5 gives true, 0 gives false) or
            // the strings "True"/"False" in any case; any other string throws FormatException.
            return Convert.ToBoolean(dataRow[fieldName]);
        }

        public static DateTime GetDateTimeField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                // MinValue is returned for every missing case, so callers can't tell a missing
                // column from a stored MinValue; GetNullableDateTimeField separates the two.
                return DateTime.MinValue;
            }

            // Unlike the numeric getters this is a cast, so a stored date string throws
            // InvalidCastException instead of being parsed.
            return (DateTime)dataRow[fieldName];
        }

        public static decimal GetDecimalField(DataRow dataRow, string fieldName, decimal defaultValue = 0)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return defaultValue;
            }

            // A stored string is parsed with the current culture, so "12,5" and "12.5" can read
            // differently on different machines.
            return Convert.ToDecimal(dataRow[fieldName]);
        }

        public static double GetDoubleField(DataRow dataRow, string fieldName, double defaultValue = 0)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return defaultValue;
            }

            return Convert.ToDouble(dataRow[fieldName]);
        }

        /// <summary>
        /// There is no DBNull test here: DBNull.Value is neither a Guid nor a string, so it falls
        /// through to the IsNullOrEmpty check and yields Guid.Empty.
        /// </summary>
        public static Guid GetGuidField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted)
            {
                return Guid.Empty;
            }

            var value = dataRow[fieldName];

            if (value is Guid)
            {
                return (Guid)value;
            }

            // The as operator gives null for any type other than string, such as a byte array,
            // which also ends in Guid.Empty instead of an exception.
            var str = value as string;

            if (string.IsNullOrEmpty(str))
            {
                return Guid.Empty;
            }

            // A non-empty string that is not a valid Guid format throws FormatException.
            return new Guid(str);
        }

        public static int GetIntField(DataRow dataRow, string fieldName, int defaultValue = 0)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return defaultValue;
            }

            // Convert.ToInt32 rounds fractions to the nearest even integer (2.5 gives 2, 3.5 gives
            // 4) and throws OverflowException outside the int range, e.g. a stored long of
            // 3000000000.
            return Convert.ToInt32(dataRow[fieldName]);
        }

        public static long GetLongField(DataRow dataRow, string fieldName, long defaultValue = 0)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return defaultValue;
            }

            // It rounds the same way as GetIntField and throws OverflowException only for values
            // beyond the long range.
            return Convert.ToInt64(dataRow[fieldName]);
        }

        public static Nullable<bool> GetNullableBoolField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            // The checks above guarantee a value, so GetBoolField's default of false never comes
            // back from here; conversion rules are the same.
            return DataRowHelper.GetBoolField(dataRow, fieldName);
        }

        public static Nullable<DateTime> GetNullableDateTimeField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            // Same cast as GetDateTimeField, but a missing value is reported as null instead of
            // MinValue.
            return (DateTime)dataRow[fieldName];
        }

        public static Nullable<decimal> GetNullableDecimalField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            return DataRowHelper.GetDecimalField(dataRow, fieldName);
        }

        public static Nullable<double> GetNullableDoubleField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            return DataRowHelper.GetDoubleField(dataRow, fieldName);
        }

        public static Nullable<Guid> GetNullableGuidField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            // Guid handling mirrors GetGuidField, except that an empty string maps to null instead
            // of Guid.Empty.
            var value = dataRow[fieldName];

            if (value is Guid)
            {
                return (Guid)value;
            }

            var str = value as string;

            if (string.IsNullOrEmpty(str))
            {
                return null;
            }

            return new Guid(str);
        }

        public static Nullable<int> GetNullableIntField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            return DataRowHelper.GetIntField(dataRow, fieldName);
        }

        public static Nullable<long> GetNullableLongField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            return DataRowHelper.GetLongField(dataRow, fieldName);
        }

        public static string GetStringField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            // ToString turns any stored type into text in its own format (an int 42 becomes "42"),
            // and a stored empty string stays empty instead of becoming null.
            return dataRow[fieldName].ToString();
        }

        public static string GetNullableStringField(DataRow dataRow, string fieldName)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName] == DBNull.Value)
            {
                return null;
            }

            // Behaves exactly like GetStringField above.
            return dataRow[fieldName].ToString();
        }

        /// <summary>
        /// Reads the requested DataRowVersion, e.g. Original to see the value before an edit. The
        /// indexer throws VersionNotFoundException when the row lacks that version, such as
        /// Original on an Added row. A Deleted row returns null even for Original, because RowState
        /// is tested first.
        /// </summary>
        public static string GetStringField(DataRow dataRow, string fieldName, DataRowVersion version)
        {
            if (!dataRow.Table.Columns.Contains(fieldName) ||
                dataRow.RowState == System.Data.DataRowState.Deleted ||
                dataRow[fieldName, version] == DBNull.Value)
            {
                return null;
            }

            return dataRow[fieldName, version].ToString();
        }

    }
}
