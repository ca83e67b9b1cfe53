/*
 * Sets up a ComboBox to pick enum values. It uses a two-column ListStore with display text in
 * column 0 and the stored value in column 1, and only column 0 is drawn as text. The generic Init
 * also fills the list through PopulateLocalized, passing the default value, the excluded values
 * and any text overrides.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using Gtk;

namespace Client.Views.Controls
{
    public class EnumComboBox : ComboBox
    {
        public EnumComboBox()
        {
            Init(this);
        }

        public EnumComboBox(IntPtr raw) : base(raw)
        {
            Init(this);
        }

        public static void Init(ComboBox comboBox)
        {
            // In GtkSharp, "GtkSharpValue" is the type used for managed objects, so column 1 can
            // hold the enum value itself.
            comboBox.Model = new ListStore(GLib.GType.String, GLib.GType.FromName("GtkSharpValue"));
            var typeCellRenderer = new CellRendererText();
            comboBox.PackStart(typeCellRenderer, false);
            comboBox.AddAttribute(typeCellRenderer, "text", 0);
        }

        /// <summary>
        /// The T constraint limits this overload to enum types. It runs the plain Init first, so
        /// the model exists before the list is filled.
        /// </summary>
        public static void Init<T>(ComboBox comboBox, T defaultValue = default, T[] excluded = null, Dictionary<T, string> overridenStrings = null)
            where T: struct, Enum
        {
            Init(comboBox);
            comboBox.PopulateLocalized(defaultValue, excluded, overridenStrings);
        }
    }
}
