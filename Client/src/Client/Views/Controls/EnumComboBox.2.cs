/*
 * Sets up a combo box to list enum values: a two-column model with display text and the managed
 * value, plus a text renderer, then optional localized filling for a given enum type.
 */
using System;
using System.Collections.Generic;
using Client.Utils;
using GLib;

namespace Client.Views.Controls;

public class EnumComboBox : Gtk.ComboBox
{
    public EnumComboBox()
    {
        Init(this);
    }

    public EnumComboBox(IntPtr raw) : base(raw)
    {
        Init(this);
    }

    public static void Init(Gtk.ComboBox comboBox)
    {
        // Column 0 holds the label. Column 1 uses GtkSharp's managed-value type, so it can store
        // any .NET object, such as an enum value.
        comboBox.Model = new Gtk.ListStore(GType.String, GType.FromName("GtkSharpValue"));

        Gtk.CellRendererText cell = new Gtk.CellRendererText();
        comboBox.PackStart(cell, false);

        // Only column 0 is rendered, and the stored value stays hidden.
        comboBox.SetAttributes(cell, "text", 0);
    }

    public static void Init<T>(Gtk.ComboBox comboBox, T defaultValue = default, T[] excluded = null,
        Dictionary<T, string> overridenStrings = null) where T : struct, Enum
    {
        Init(comboBox);

        comboBox.PopulateLocalized(defaultValue, excluded, overridenStrings);
    }
}
