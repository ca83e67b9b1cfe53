// Stands in for members of GTK 3.2-3.22 that GtkSharp 3.1.2's existing Gtk classes lack (margins, placeholder
// texts, markup insertion, detaching tabs, popping menus up at a rectangle, ...): extension members that call
// Debian's libgtk-3 directly.
using System.Runtime.InteropServices;
using Gtk;
using static Gtk.NativeNames;

// In the global namespace, as GtkSharp 3.24's instance members are found without a using directive.
public static class Gtk3Additions
{
    extension(Builder builder)
    {
        /// <summary>The object of that id with a reference of its own, for a wrapper's IntPtr constructor; zero when there is none.</summary>
        public IntPtr GetRawOwnedObject(string name)
        {
            var raw = gtk_builder_get_object(builder.Handle, name);
            return raw == IntPtr.Zero ? IntPtr.Zero : g_object_ref(raw);
        }
    }

    extension(Widget widget)
    {
        public int MarginStart
        {
            get => gtk_widget_get_margin_start(widget.Handle);
            set => gtk_widget_set_margin_start(widget.Handle, value);
        }

        public int MarginEnd
        {
            get => gtk_widget_get_margin_end(widget.Handle);
            set => gtk_widget_set_margin_end(widget.Handle, value);
        }

        /// <summary>Whether the widget and all its parents are visible.</summary>
        public bool IsVisible => gtk_widget_is_visible(widget.Handle);

        /// <summary>Whether a mouse click gives the widget the focus.</summary>
        public bool FocusOnClick
        {
            get => gtk_widget_get_focus_on_click(widget.Handle);
            set => gtk_widget_set_focus_on_click(widget.Handle, value);
        }

        /// <summary>From 0 (transparent) to 1 (opaque).</summary>
        public double Opacity
        {
            get => gtk_widget_get_opacity(widget.Handle);
            set => gtk_widget_set_opacity(widget.Handle, value);
        }
    }

    extension(Button button)
    {
        public bool AlwaysShowImage
        {
            get => gtk_button_get_always_show_image(button.Handle);
            set => gtk_button_set_always_show_image(button.Handle, value);
        }
    }

    extension(Entry entry)
    {
        public string PlaceholderText
        {
            get => Marshal.PtrToStringUTF8(gtk_entry_get_placeholder_text(entry.Handle));
            set => gtk_entry_set_placeholder_text(entry.Handle, value);
        }
    }

    extension(CellRendererText renderer)
    {
        public string PlaceholderText
        {
            set
            {
                using var text = new GLib.Value(value);
                g_object_set_property(renderer.Handle, "placeholder-text", in text);
            }
        }
    }

    extension(FontButton button)
    {
        public Pango.FontDescription FontDesc
        {
            get
            {
                var raw = gtk_font_chooser_get_font_desc(button.Handle);
                return raw == IntPtr.Zero ? null : (Pango.FontDescription)GLib.Opaque.GetOpaque(raw, typeof(Pango.FontDescription), true);
            }
            set => gtk_font_chooser_set_font_desc(button.Handle, value.Handle);
        }

        public string Font
        {
            get => GLib.Marshaller.PtrToStringGFree(gtk_font_chooser_get_font(button.Handle));
            set => gtk_font_chooser_set_font(button.Handle, value);
        }

        /// <summary>The size in Pango units.</summary>
        public int FontSize => gtk_font_chooser_get_font_size(button.Handle);
    }

    extension(Grid grid)
    {
        public Widget GetChildAt(int left, int top) => GLib.Object.GetObject(gtk_grid_get_child_at(grid.Handle, left, top)) as Widget;
    }

    extension(Label label)
    {
        public int Lines
        {
            get => gtk_label_get_lines(label.Handle);
            set => gtk_label_set_lines(label.Handle, value);
        }
    }

    extension(Menu menu)
    {
        public void PopupAtRect(Gdk.Window rectWindow, Gdk.Rectangle rect, Gdk.Gravity rectAnchor, Gdk.Gravity menuAnchor, Gdk.Event triggerEvent) =>
            gtk_menu_popup_at_rect(menu.Handle, rectWindow.Handle, in rect, rectAnchor, menuAnchor, triggerEvent?.Handle ?? IntPtr.Zero);
    }

    extension(Notebook notebook)
    {
        public void DetachTab(Widget child) => gtk_notebook_detach_tab(notebook.Handle, child.Handle);
    }

    extension(PopulatePopupArgs args)
    {
        /// <summary>The menu, or the box of a touch popup.</summary>
        public Widget Popup => (Widget)args.Args[0];
    }

    extension(Settings settings)
    {
        public void ResetProperty(string name) => gtk_settings_reset_property(settings.Handle, name);
    }

    extension(ScrolledWindow window)
    {
        public bool OverlayScrolling
        {
            get => gtk_scrolled_window_get_overlay_scrolling(window.Handle);
            set => gtk_scrolled_window_set_overlay_scrolling(window.Handle, value);
        }
    }

    extension(TextBuffer buffer)
    {
        /// <summary>Inserts Pango markup at iter, which then points after it.</summary>
        public void InsertMarkup(ref TextIter iter, string markup) => gtk_text_buffer_insert_markup(buffer.Handle, ref iter, markup, -1);
    }

    extension(TextView view)
    {
        public bool Monospace
        {
            get => gtk_text_view_get_monospace(view.Handle);
            set => gtk_text_view_set_monospace(view.Handle, value);
        }
    }

    extension(Window window)
    {
        /// <summary>The widget the window is attached to (GTK 3.4), for its placement and stacking.</summary>
        public Widget AttachedTo
        {
            get => GLib.Object.GetObject(gtk_window_get_attached_to(window.Handle)) as Widget;
            set => gtk_window_set_attached_to(window.Handle, value?.Handle ?? IntPtr.Zero);
        }

        /// <summary>Closes the window as its title bar's close button would (GTK 3.10): the delete event runs first.</summary>
        public void Close() => gtk_window_close(window.Handle);
    }

    extension(TreeView view)
    {
        public uint NColumns => gtk_tree_view_get_n_columns(view.Handle);

        /// <summary>Whether a single click activates a row (GTK 3.8).</summary>
        public bool ActivateOnSingleClick
        {
            get => gtk_tree_view_get_activate_on_single_click(view.Handle);
            set => gtk_tree_view_set_activate_on_single_click(view.Handle, value);
        }
    }

    extension(TargetFlags)
    {
        public static TargetFlags SameApp => TargetFlags.App;
        public static TargetFlags SameWidget => TargetFlags.Widget;
    }

    [DllImport(Gtk3)] private static extern IntPtr gtk_builder_get_object(IntPtr raw, string name);
    [DllImport(Gtk3)] private static extern void gtk_window_close(IntPtr raw);
    [DllImport(GObject)] private static extern IntPtr g_object_ref(IntPtr raw);
    [DllImport(GObject)] private static extern void g_object_set_property(IntPtr raw, string name, in GLib.Value value);
    [DllImport(Gtk3)] private static extern int gtk_widget_get_margin_start(IntPtr raw);
    [DllImport(Gtk3)] private static extern bool gtk_widget_get_focus_on_click(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_widget_set_focus_on_click(IntPtr raw, bool focusOnClick);
    [DllImport(Gtk3)] private static extern double gtk_widget_get_opacity(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_widget_set_opacity(IntPtr raw, double opacity);
    [DllImport(Gtk3)] private static extern void gtk_widget_set_margin_start(IntPtr raw, int margin);
    [DllImport(Gtk3)] private static extern int gtk_widget_get_margin_end(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_widget_set_margin_end(IntPtr raw, int margin);
    [DllImport(Gtk3)] private static extern bool gtk_widget_is_visible(IntPtr raw);
    [DllImport(Gtk3)] private static extern bool gtk_button_get_always_show_image(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_button_set_always_show_image(IntPtr raw, bool always);
    [DllImport(Gtk3)] private static extern IntPtr gtk_entry_get_placeholder_text(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_entry_set_placeholder_text(IntPtr raw, string text);
    [DllImport(Gtk3)] private static extern IntPtr gtk_font_chooser_get_font_desc(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_font_chooser_set_font_desc(IntPtr raw, IntPtr description);
    [DllImport(Gtk3)] private static extern IntPtr gtk_font_chooser_get_font(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_font_chooser_set_font(IntPtr raw, string font);
    [DllImport(Gtk3)] private static extern int gtk_font_chooser_get_font_size(IntPtr raw);
    [DllImport(Gtk3)] private static extern IntPtr gtk_grid_get_child_at(IntPtr raw, int left, int top);
    [DllImport(Gtk3)] private static extern int gtk_label_get_lines(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_label_set_lines(IntPtr raw, int lines);
    [DllImport(Gtk3)] private static extern void gtk_menu_popup_at_rect(IntPtr raw, IntPtr window, in Gdk.Rectangle rect, Gdk.Gravity rectAnchor, Gdk.Gravity menuAnchor, IntPtr triggerEvent);
    [DllImport(Gtk3)] private static extern void gtk_notebook_detach_tab(IntPtr raw, IntPtr child);
    [DllImport(Gtk3)] private static extern void gtk_settings_reset_property(IntPtr raw, string name);
    [DllImport(Gtk3)] private static extern bool gtk_scrolled_window_get_overlay_scrolling(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_scrolled_window_set_overlay_scrolling(IntPtr raw, bool overlay);
    [DllImport(Gtk3)] private static extern void gtk_text_buffer_insert_markup(IntPtr raw, ref TextIter iter, string markup, int length);
    [DllImport(Gtk3)] private static extern bool gtk_text_view_get_monospace(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_text_view_set_monospace(IntPtr raw, bool monospace);
    [DllImport(Gtk3)] private static extern uint gtk_tree_view_get_n_columns(IntPtr raw);
    [DllImport(Gtk3)] private static extern IntPtr gtk_window_get_attached_to(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_window_set_attached_to(IntPtr raw, IntPtr widget);
    [DllImport(Gtk3)] private static extern bool gtk_tree_view_get_activate_on_single_click(IntPtr raw);
    [DllImport(Gtk3)] private static extern void gtk_tree_view_set_activate_on_single_click(IntPtr raw, bool single);
}
