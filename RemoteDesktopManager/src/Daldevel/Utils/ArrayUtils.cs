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
        /// The items that are not null, in their order.
        /// </summary>
        public static IEnumerable<T> SkipNulls<T>(this IEnumerable<T> values) where T : class
        {
            return values.Where(value => value != null);
        }

        /// <summary>
        /// Runs the action on each item (none for a null array) and answers the same array.
        /// </summary>
        public static T[] ForEach<T>(this T[] values, System.Action<T> action)
        {
            foreach (var value in values ?? [])
                action(value);
            return values;
        }

        /// <summary>
        /// The values joined with the separator ("a;b"); a null array gives an empty string.
        /// </summary>
        public static string Concat(this string[] values, string separator)
        {
            return values == null ? string.Empty : string.Join(separator, values);
        }

        /// <summary>
        /// An empty string array, shared: an empty array can't be changed.
        /// </summary>
        public static string[] Empty { get; } = [];

        /// <summary>
        /// Returns a new array with the item appended; a null array gives a one-item array.
        /// </summary>
        public static T[] AddToArray<T>(this T[] array, T item)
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

        /// <summary>
        /// The items of both arrays, in order; null arrays count as empty.
        /// </summary>
        public static T[] Merge<T>(this T[] array, T[] other)
        {
            return Concat(array, other);
        }

        /// <summary>
        /// True when the array holds an item equal to value (false for a null array).
        /// </summary>
        public static bool Exists<T>(this T[] array, T value)
        {
            return IndexOf(array, value) >= 0;
        }

        public static T[] NullToEmpty<T>(this T[] array)
        {
            return array ?? [];
        }

        /// <summary>
        /// Returns a new array with the item appended unless the array already holds it.
        /// </summary>
        public static T[] AddToArrayDistinct<T>(this T[] array, T item)
        {
            return Exists(array, item) ? array : AddToArray(array, item);
        }

        /// <summary>
        /// Returns a new array without the items equal to item (an empty array for a null one).
        /// </summary>
        public static T[] Remove<T>(this T[] array, T item)
        {
            return array?.Where(v => !EqualityComparer<T>.Default.Equals(v, item)).ToArray() ?? [];
        }

        public static T[] FilterOutNull<T>(this IEnumerable<T> values) where T : class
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
        /// The bytes as upper-case hexadecimal, two digits each, after "0x" when prefix is set.
        /// </summary>
        public static string ToHex(this byte[] bytes, bool prefix = false)
        {
            return (prefix ? "0x" : string.Empty) + (bytes == null ? string.Empty : System.Convert.ToHexString(bytes));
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
