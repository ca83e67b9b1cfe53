/*
 * Walks the values of an enum type, or a given list of values, and hands each one to a callback or
 * collects it, optionally with a display title. Titles come from the caller's override dictionary
 * first, then from LocalizationManager's enum text, and fall back to the value's ToString when
 * both are empty. Exclusion lists use the list's Contains, so the default equality of T decides
 * which values are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Helpers
{
    public static class EnumHelper
    {
        public static void EachValue<T>(Action<T> callback, IList<T> excluded = null)
        {
            // Distinct keeps aliased enum members, which share one value, from reaching the
            // callback twice.
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>().Distinct())
            {
                if (excluded == null || !excluded.Contains(value))
                {
                    callback(value);
                }
            }
        }

        public static void EachLocalizedValue<T>(Action<T, string> callback, IList<T> excluded = null, Dictionary<T, string> overridenStrings = null)
        {
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>().Distinct())
            {
                if (excluded == null || !excluded.Contains(value))
                {
                    if (overridenStrings == null || !overridenStrings.TryGetValue(value, out var title))
                    {
                        title = LocalizationManager.GetEnumText(value);
                    }

                    if (string.IsNullOrEmpty(title))
                    {
                        title = value.ToString();
                    }

                    callback(value, title);
                }
            }
        }

        /// <summary>
        /// Unlike the other methods there is no exclusion list; values are passed in the list's own
        /// order, duplicates included.
        /// </summary>
        public static void EachValuesFromList<T>(IEnumerable<T> values, Action<T> callback)
        {
            foreach (T value in values)
            {
                callback(value);
            }
        }

        /// <summary>
        /// Keeps the given list's order and duplicates, and applies the same title chain as
        /// EachLocalizedValue.
        /// </summary>
        public static void EachLocalizedValuesFromList<T>(IEnumerable<T> values, Action<T, string> callback, IList<T> excludedValues = null, Dictionary<T, string> overridenStrings = null)
        {
            foreach (T value in values)
            {
                if (excludedValues == null || !excludedValues.Contains(value))
                {
                    if (overridenStrings == null || !overridenStrings.TryGetValue(value, out var title))
                    {
                        title = LocalizationManager.GetEnumText(value);
                    }

                    if (string.IsNullOrEmpty(title))
                    {
                        title = value.ToString();
                    }

                    callback(value, title);
                }
            }
        }

        /// <summary>
        /// Same selection and title rules as EachLocalizedValue, but collects only the titles, in
        /// enum declaration order, so indexes match the filtered value order rather than the values
        /// themselves.
        /// </summary>
        public static string[] GetEnumStringArray<T>(IList<T> excluded = null, Dictionary<T, string> overridenStrings = null)
        {
            List<string> strings = new List<string>();
            foreach (T value in Enum.GetValues(typeof(T)).Cast<T>().Distinct())
            {
                if (excluded == null || !excluded.Contains(value))
                {
                    if (overridenStrings == null || !overridenStrings.TryGetValue(value, out var title))
                    {
                        title = LocalizationManager.GetEnumText(value);
                    }

                    if (string.IsNullOrEmpty(title))
                    {
                        title = value.ToString();
                    }

                    strings.Add(title);
                }
            }
            return strings.ToArray();
        }

        /// <summary>
        /// Fills the combo box with the localized values of T (see WidgetUtils.PopulateLocalized).
        /// </summary>
        public static void PopulateLocalized<T>(Gtk.ComboBox comboBox, Predicate<T> isDefault = null, IList<T> excludedValues = null)
        {
            Client.Utils.WidgetUtils.PopulateLocalized(comboBox, isDefault, excludedValues);
        }
    }
}
