/*
 * Exposes a native libappindicator3 status indicator to GTK# code. Either constructor calls a
 * native factory once and stores the returned pointer in handle. Every property and method then
 * passes that pointer to a matching C entry point. Getters that return strings turn the returned
 * UTF-8 char pointer into a managed string through GLib.Marshaller. Getters that return the menu
 * or the secondary target wrap the returned pointer in a new GTK# object, or give null for a zero
 * pointer. The order of calls is free once construction is done, because each member reads only
 * handle and the arguments it is given.
 */
using Gtk;
using System;
using System.Runtime.InteropServices;
using Object = GLib.Object;
using WidgetImpl = Gtk.Widget;

namespace Client.Views
{
    /// <summary>
    /// Wraps a native libappindicator3 indicator through P/Invoke; every member forwards to the
    /// native handle made in the constructor.
    /// </summary>
    public class Indicator : Object
    {
        /// <summary>
        /// Loaded by its soname at the first native call, so the library must be installed or that
        /// call throws DllNotFoundException.
        /// </summary>
        private const string LIB_NAME = "libappindicator3.so.1";


        #region DllImports

        /// <summary>
        /// Its result is stored as handle with no check, so a zero pointer from the library would
        /// be passed on to every later call.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_new")]
        private static extern IntPtr app_indicator_new(string id, string icon_name, IndicatorCategory category);

        /// <summary>
        /// Same as app_indicator_new but with one more string, the icon theme path, passed as the
        /// last argument.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_new_with_path")]
        private static extern IntPtr app_indicator_new_with_path(string id, string icon_name, IndicatorCategory category, string icon_theme_path);

        /// <summary>
        /// Each setter takes the indicator pointer first, matching the C signatures; enums such as
        /// IndicatorStatus cross the boundary as their underlying integer values.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_status")]
        private static extern void app_indicator_set_status(IntPtr self, IndicatorStatus status);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_attention_icon")]
        private static extern void app_indicator_set_attention_icon(IntPtr self, string icon_name);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_attention_icon_full")]
        private static extern void app_indicator_set_attention_icon_full(IntPtr self, string icon_name, string icon_desc);

        /// <summary>
        /// Takes a raw GtkMenu pointer, which the Menu setter gets from the managed widget's
        /// Handle.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_menu")]
        private static extern void app_indicator_set_menu(IntPtr self, IntPtr menu);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_icon")]
        private static extern void app_indicator_set_icon(IntPtr self, string icon_name);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_icon_full")]
        private static extern void app_indicator_set_icon_full(IntPtr self, string icon_name, string icon_desc);

        /// <summary>
        /// The second string is the guide that the Label setter reads back from LabelGuide and
        /// passes again.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_label")]
        private static extern void app_indicator_set_label(IntPtr self, string label, string guide);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_icon_theme_path")]
        private static extern void app_indicator_set_icon_theme_path(IntPtr self, string icon_theme_path);

        /// <summary>
        /// uint matches the unsigned 32-bit index on the native side, so no sign conversion
        /// happens.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_ordering_index")]
        private static extern void app_indicator_set_ordering_index(IntPtr self, uint ordering_index);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_secondary_activate_target")]
        private static extern void app_indicator_set_secondary_activate_target(IntPtr self, IntPtr menuitem);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_set_title")]
        private static extern void app_indicator_set_title(IntPtr self, string title);

        /// <summary>
        /// Getters that return IntPtr give char pointers, which the managed properties only read
        /// through GLib.Marshaller.Utf8PtrToString.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_id")]
        private static extern IntPtr app_indicator_get_id(IntPtr self);

        /// <summary>
        /// The returned value is used directly as the managed enum, so IndicatorCategory and
        /// IndicatorStatus must use the same numeric values as the native enums.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_category")]
        private static extern IndicatorCategory app_indicator_get_category(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_status")]
        private static extern IndicatorStatus app_indicator_get_status(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_icon")]
        private static extern IntPtr app_indicator_get_icon(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_icon_desc")]
        private static extern IntPtr app_indicator_get_icon_desc(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_icon_theme_path")]
        private static extern IntPtr app_indicator_get_icon_theme_path(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_attention_icon")]
        private static extern IntPtr app_indicator_get_attention_icon(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_attention_icon_desc")]
        private static extern IntPtr app_indicator_get_attention_icon_desc(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_title")]
        private static extern IntPtr app_indicator_get_title(IntPtr self);

        /// <summary>
        /// Returns a GtkMenu pointer, or zero when no menu is set; the Menu getter maps zero to
        /// null.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_menu")]
        private static extern IntPtr app_indicator_get_menu(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_label")]
        private static extern IntPtr app_indicator_get_label(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_label_guide")]
        private static extern IntPtr app_indicator_get_label_guide(IntPtr self);

        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_ordering_index")]
        private static extern uint app_indicator_get_ordering_index(IntPtr self);

        /// <summary>
        /// Returns a widget pointer, or zero, that SecondaryActivateTarget wraps as a MenuItem.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_get_secondary_activate_target")]
        private static extern IntPtr app_indicator_get_secondary_activate_target(IntPtr self);

        /// <summary>
        /// The only bound function that builds content from outside data; BuildMenuFromDesktop
        /// passes both strings through unchanged.
        /// </summary>
        [DllImport(LIB_NAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "app_indicator_build_menu_from_desktop")]
        private static extern void app_indicator_build_menu_from_desktop(IntPtr self, string desktop_file, string desktop_profile);
        #endregion




        /// <summary>
        /// Set once in the constructor and never released by this class.
        /// </summary>
        private readonly IntPtr handle;


        /// <summary>
        /// The icon is looked up by name in the current icon theme.
        /// </summary>
        public Indicator(string id, string iconName, IndicatorCategory category)
        {
            // The id, icon name and category go straight to the native call; no theme path is
            // given here.
            handle = app_indicator_new(id, iconName, category);
        }

        /// <summary>
        /// themePath is an extra folder searched for iconName.
        /// </summary>
        public Indicator(string id, string iconName, IndicatorCategory category, string themePath)
        {
            // Stores the pointer from the path-aware factory; all later members treat it the same
            // as one made by the other constructor.
            handle = app_indicator_new_with_path(id, iconName, category, themePath);
        }


        /// <summary>
        /// Id and Category have getters only, since no setter entry points are bound for them; they
        /// keep the values given to the constructor.
        /// </summary>
        public string Id => GLib.Marshaller.Utf8PtrToString(app_indicator_get_id(handle));

        public IndicatorCategory Category => app_indicator_get_category(handle);

        public IndicatorStatus Status
        {
            // Status is read and written natively on every access, with no managed copy kept.
            get => app_indicator_get_status(handle);
            set => app_indicator_set_status(handle, value);
        }

        public string AttentionIcon
        {
            // Returns the current attention icon name as a managed string, converted on each read.
            get => GLib.Marshaller.Utf8PtrToString(app_indicator_get_attention_icon(handle));
            set => app_indicator_set_attention_icon(handle, value);
        }

        /// <summary>
        /// Read-only here; its value is set only together with the icon name through
        /// SetAttentionIconFull.
        /// </summary>
        public string AttentionIconDescription => GLib.Marshaller.Utf8PtrToString(app_indicator_get_attention_icon_desc(handle));

        public string Icon
        {
            get => GLib.Marshaller.Utf8PtrToString(app_indicator_get_icon(handle));
            set => app_indicator_set_icon(handle, value);
        }

        /// <summary>
        /// Read-only; the description can be changed only through SetIconFull.
        /// </summary>
        public string IconDescription => GLib.Marshaller.Utf8PtrToString(app_indicator_get_icon_desc(handle));

        public Menu Menu
        {
            // Each get wraps the native pointer in a new Menu object, so two reads give different
            // managed instances.
            get
            {
                // A fresh native lookup on every read, so a menu set natively elsewhere is still
                // seen.
                IntPtr menu = app_indicator_get_menu(handle);
                return menu == IntPtr.Zero ? null : new Menu(menu);
            }
            // A null menu throws here because Handle is read from the value.
            set => app_indicator_set_menu(handle, value.Handle);
        }

        public string Label
        {
            // The label text is read back from the native side each time rather than cached.
            get => GLib.Marshaller.Utf8PtrToString(app_indicator_get_label(handle));
            // The current guide is read back and passed again, so setting the label keeps the
            // existing width guide.
            set => app_indicator_set_label(handle, value, LabelGuide);
        }

        /// <summary>
        /// This class never changes the guide on its own; the Label setter only sends the current
        /// value back.
        /// </summary>
        public string LabelGuide => GLib.Marshaller.Utf8PtrToString(app_indicator_get_label_guide(handle));

        public string IconThemePath
        {
            get => GLib.Marshaller.Utf8PtrToString(app_indicator_get_icon_theme_path(handle));
            set => app_indicator_set_icon_theme_path(handle, value);
        }
        public uint OrderingIndex
        {
            // The ordering index is a plain unsigned value passed through in both directions.
            get => app_indicator_get_ordering_index(handle);
            set => app_indicator_set_ordering_index(handle, value);
        }

        public WidgetImpl SecondaryActivateTarget
        {
            // The native target is always wrapped as a MenuItem, even though the property type is
            // Widget.
            get
            {
                // A zero pointer means no target is set and gives null.
                IntPtr target = app_indicator_get_secondary_activate_target(handle);
                return target == IntPtr.Zero ? null : new MenuItem(target);
            }
            // A null value throws here because Handle is read from it.
            set => app_indicator_set_secondary_activate_target(handle, value.Handle);
        }

        public string Title
        {
            // Title, like the other string properties, converts the native char pointer on each
            // get.
            get => GLib.Marshaller.Utf8PtrToString(app_indicator_get_title(handle));
            set => app_indicator_set_title(handle, value);
        }

        /// <summary>
        /// Sets the attention icon and its accessible description together, while AttentionIcon
        /// sets only the name.
        /// </summary>
        public void SetAttentionIconFull(string iconName, string iconDescription)
        {
            // Both strings are passed to the native call in one step.
            app_indicator_set_attention_icon_full(handle, iconName, iconDescription);
        }

        /// <summary>
        /// Sets the icon together with its description; the Icon setter sets only the name.
        /// </summary>
        public void SetIconFull(string iconName, string iconDescription)
        {
            // Name and description are passed to the native call together.
            app_indicator_set_icon_full(handle, iconName, iconDescription);
        }

        /// <summary>
        /// Builds the indicator's menu from the actions of the given desktop file and profile.
        /// </summary>
        public void BuildMenuFromDesktop(string desktopFile, string desktopProfile)
        {
            // Both arguments reach the native call as given; the resulting menu can then be read
            // through the Menu getter.
            app_indicator_build_menu_from_desktop(handle, desktopFile, desktopProfile);
        }
    }
}
