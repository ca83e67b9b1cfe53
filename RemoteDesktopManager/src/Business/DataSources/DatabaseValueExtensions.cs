using System;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>
    /// Values ready for a database parameter: null becomes DBNull, the extension form of
    /// SubDataSource.ToDBString/ToDBGuid.
    /// </summary>
    public static class DatabaseValueExtensions
    {
        /// <summary>The text, cut to maxLength when it is positive; null gives DBNull.</summary>
        public static object ToDBString(this string value, int maxLength = 0)
        {
            if (value == null)
                return DBNull.Value;
            return maxLength <= 0 || value.Length < maxLength ? value : value.Substring(0, maxLength);
        }

        public static object ToDBGuid(this Guid? value) => value.HasValue ? value.Value : DBNull.Value;
    }
}
