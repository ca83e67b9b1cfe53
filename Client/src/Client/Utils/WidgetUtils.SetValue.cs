using System;
using Gtk;

namespace Client.Utils
{
    /// <summary>
    /// The combo box selection under the name other versions' callers give it (SetValue): the same
    /// as SelectValue, true when a row holds the value and is now the active one.
    /// </summary>
    public static partial class WidgetUtils
    {
        public static bool SetValue<T>(this ComboBox comboBox, T value, int valueColumn = -1) => comboBox.SelectValue(value, valueColumn);

        public static bool SetValue<T>(this ComboBox comboBox, Predicate<T> predicate, int valueColumn = -1) => comboBox.SelectValue(predicate, valueColumn);
    }
}
