using System;
using System.Collections.Generic;

namespace Client
{
    /// <summary>
    /// The GTK screens in namespace Client.* call the static helpers of Client.Helpers.EnumHelper by the short
    /// name, which Client.EnumHelper hides there; these static extension members of Client.EnumHelper forward
    /// to them (kept out of the class itself, which the macOS screens use without GTK).
    /// </summary>
    public static class EnumHelperGtkExtensions
    {
        extension(EnumHelper)
        {
            public static void EachValue<T>(Action<T> callback, IList<T> excluded = null) =>
                global::Client.Helpers.EnumHelper.EachValue(callback, excluded);

            public static void EachLocalizedValue<T>(Action<T, string> callback, IList<T> excluded = null, Dictionary<T, string> overridenStrings = null) =>
                global::Client.Helpers.EnumHelper.EachLocalizedValue(callback, excluded, overridenStrings);

            public static void EachValuesFromList<T>(IEnumerable<T> values, Action<T> callback) =>
                global::Client.Helpers.EnumHelper.EachValuesFromList(values, callback);

            public static void EachLocalizedValuesFromList<T>(IEnumerable<T> values, Action<T, string> callback, IList<T> excludedValues = null, Dictionary<T, string> overridenStrings = null) =>
                global::Client.Helpers.EnumHelper.EachLocalizedValuesFromList(values, callback, excludedValues, overridenStrings);

            public static string[] GetEnumStringArray<T>(IList<T> excluded = null, Dictionary<T, string> overridenStrings = null) =>
                global::Client.Helpers.EnumHelper.GetEnumStringArray(excluded, overridenStrings);

            public static void PopulateLocalized<T>(Gtk.ComboBox comboBox, Predicate<T> isDefault = null, IList<T> excludedValues = null) =>
                global::Client.Helpers.EnumHelper.PopulateLocalized(comboBox, isDefault, excludedValues);
        }
    }
}
