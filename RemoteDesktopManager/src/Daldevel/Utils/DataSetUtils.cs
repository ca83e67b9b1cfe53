using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Tests on values read from data sets.
    /// </summary>
    public static class DataSetUtils
    {
        public static bool IsNullOrDBNull(this object value) => value == null || value is DBNull;

        /// <summary>True for null, DBNull and a value whose text is empty.</summary>
        public static bool IsNullOrDBNullOrEmpty(object value) => IsNullOrDBNull(value) || string.IsNullOrEmpty(Convert.ToString(value));
    }
}
