using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils
{
    /// <summary>
    /// Array and sequence helpers that treat null as empty.
    /// </summary>
    public static class ArrayUtils
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        /// <summary>
        /// An empty string array, shared: an empty array can't be changed.
        /// </summary>
        public static string[] Empty { get; } = [];

        /// <summary>
        /// Returns a new array with the item appended; a null array gives a one-item array.
        /// </summary>
        public static T[] AddToArray<T>(T[] array, T item)
        {
            return [.. array ?? [], item];
        }

        /// <summary>
        /// Joins the arrays in order; null arrays count as empty.
        /// </summary>
        public static T[] Concat<T>(params T[][] arrays)
        {
            return arrays.Where(a => a != null).SelectMany(a => a).ToArray();
        }

        public static T[] FilterOutNull<T>(IEnumerable<T> values) where T : class
        {
            return values?.Where(v => v != null).ToArray() ?? [];
        }

        /// <summary>
        /// Position of the first item equal to value, or -1 (also for a null array).
        /// </summary>
        public static int IndexOf<T>(T[] array, T value)
        {
            return array == null ? -1 : System.Array.IndexOf(array, value);
        }

        /// <summary>
        /// The bytes as lower-case hexadecimal, two digits each.
        /// </summary>
        public static string BytesToString(this byte[] bytes)
        {
            return System.Convert.ToHexString(bytes).ToLowerInvariant();
        }
    }
}
