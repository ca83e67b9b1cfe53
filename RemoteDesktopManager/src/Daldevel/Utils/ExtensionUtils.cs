using System;
using System.Collections.Generic;
using System.Linq;

namespace Daldevel.Utils
{
    /// <summary>
    /// Extension methods: conversions of text to Guids and enums (an empty, null or malformed text
    /// gives Guid.Empty, or null for the nullable forms) and sequence helpers.
    /// </summary>
    public static class ExtensionUtils
    {
        public static bool IsEmpty<T>(this IEnumerable<T> values)
        {
            return values == null || !values.Any();
        }

        /// <summary>
        /// The values, or none when null.
        /// </summary>
        public static T[] OrEmpty<T>(this T[] values) => values ?? Array.Empty<T>();

        /// <summary>A one-item array holding the value.</summary>
        public static T[] ToSingleArray<T>(this T value) => new[] { value };

        public static IEnumerable<T> OrEmpty<T>(this IEnumerable<T> values) => values ?? Enumerable.Empty<T>();

        /// <summary>
        /// Removes every item that matches; true when one was removed.
        /// </summary>
        public static bool Remove<T>(this List<T> list, Predicate<T> match) => list.RemoveAll(match) > 0;

        /// <summary>
        /// Aggregate that gives valueIfEmpty for an empty sequence instead of throwing.
        /// </summary>
        public static T Aggregate<T>(this IEnumerable<T> values, Func<T, T, T> func, T valueIfEmpty)
        {
            using var enumerator = values.GetEnumerator();
            if (!enumerator.MoveNext())
            {
                return valueIfEmpty;
            }

            T result = enumerator.Current;
            while (enumerator.MoveNext())
            {
                result = func(result, enumerator.Current);
            }

            return result;
        }

        public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
        {
            foreach (var value in values)
                action(value);
        }

        public static Guid ToGuid(this string value)
        {
            return Guid.TryParse(value, out var result) ? result : Guid.Empty;
        }

        public static Guid ToGuid(this Guid value)
        {
            return value;
        }

        public static Guid? ToGuidNullable(this string value)
        {
            return Guid.TryParse(value, out var result) ? result : null;
        }

        public static bool IsGuid(this string value)
        {
            return Guid.TryParse(value, out _);
        }

        /// <summary>
        /// Parses the enum name (case ignored) or number; anything else gives defaultValue.
        /// </summary>
        public static T ToEnum<T>(this string value, T defaultValue = default) where T : struct, Enum
        {
            return Enum.TryParse(value, true, out T result) ? result : defaultValue;
        }

        /// <summary>
        /// The enum value with that number.
        /// </summary>
        public static T ToEnum<T>(this int value) where T : struct, Enum
        {
            return (T)Enum.ToObject(typeof(T), value);
        }

        /// <summary>
        /// The value as it is shown and stored: its name.
        /// </summary>
        public static string ToValueString(this Enum value)
        {
            return value.ToString();
        }
    }
}
