using System;

namespace Daldevel.Utils.Extensions
{
    /// <summary>
    /// String comparisons named by their rule.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Ordinal, case-insensitive equality; two nulls are equal.
        /// </summary>
        public static bool EqualsOrdinalIgnoreCase(this string value, string other)
        {
            return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
        }
    }
}
