// Stands in for GtkSharp 3.24's GLib.TypeNameAttribute, Gtk.TemplateAttribute and Gtk.ChildAttribute, which
// GtkSharp 3.1.2 lacks: GtkBuilder finds a widget registered through GLib.Object.RegisterGType under the
// name its TypeName gives (glade's class="PasswordStrength"), and that widget class gets the template named
// by its Template attribute, read from the embedded resources of the widget's assembly.
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace GLib
{
    /// <summary>The GType name a managed widget is known by in .glade files.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TypeNameAttribute(string name) : Attribute
    {
        public string Name { get; } = name;
    }
}

namespace Gtk
{
    /// <summary>The embedded .glade resource holding the widget's template.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class TemplateAttribute(string resourceName) : Attribute
    {
        public string ResourceName { get; } = resourceName;
    }

    /// <summary>Marks a field bound to the template child of the same name.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ChildAttribute : Attribute;

    internal static unsafe class BuilderTypes
    {
        private static delegate* unmanaged<IntPtr, IntPtr, IntPtr> original;
        private static delegate* unmanaged<IntPtr, uint, IntPtr, IntPtr, void> setProperty;
        private static readonly Dictionary<string, Type> named = [];
        private static readonly HashSet<Type> templated = [];
        private static int scannedAssemblies;

        /// <summary>Puts GetTypeFromName in GtkBuilderClass.get_type_from_name, after GTK's own lookup (GTK thread only).</summary>
        public static void Install()
        {
            var klass = g_type_class_ref(gtk_builder_get_type());
            var slot = (IntPtr*)(klass + (nint)((GLib.GType)typeof(GLib.Object)).GetClassSize());
            original = (delegate* unmanaged<IntPtr, IntPtr, IntPtr>)*slot;
            *slot = (IntPtr)(delegate* unmanaged<IntPtr, IntPtr, IntPtr>)&GetTypeFromName;
        }

        [UnmanagedCallersOnly]
        private static IntPtr GetTypeFromName(IntPtr builder, IntPtr name)
        {
            var gtype = original(builder, name);
            if (gtype != IntPtr.Zero)
            {
                Icon.Map(gtype, name);
                return gtype;
            }
            try
            {
                var type = Find(Marshal.PtrToStringUTF8(name));
                if (type != null) return Prepare(type).Val;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
            }
            return IntPtr.Zero;
        }

        [UnmanagedCallersOnly]
        private static void SetProperty(IntPtr instance, uint id, IntPtr value, IntPtr pspec)
        {
            // A GValue holds its pointer after its GType; without an instance GtkSharp creates the wrapper once constructed.
            if (*(IntPtr*)(value + sizeof(IntPtr)) == IntPtr.Zero && Marshal.PtrToStringUTF8(g_param_spec_get_name(pspec)) == "gtk-sharp-managed-instance") return;
            setProperty(instance, id, value, pspec);
        }

        private static Type Find(string name)
        {
            if (named.TryGetValue(name, out var type)) return type;
            var assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length == scannedAssemblies) return null;
            scannedAssemblies = assemblies.Length;
            foreach (var assembly in assemblies.Where(a => !a.IsDynamic && a.GetReferencedAssemblies().Any(r => r.Name == "glib-sharp")))
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                foreach (var t in types)
                    if (t.GetCustomAttribute<GLib.TypeNameAttribute>() is { } attribute) named.TryAdd(attribute.Name, t);
            }
            return named.GetValueOrDefault(name);
        }

        /// <summary>Registers the type (its static constructor calls RegisterGType) and sets its class template once.</summary>
        private static GLib.GType Prepare(Type type)
        {
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            var gtype = (GLib.GType)type;
            var klass = g_type_class_ref(gtype.Val);
            // GObjectClass.set_property: GtkSharp 3.1.2 fails on the null managed instance that GTK sets when
            // it, not managed code, creates the object.
            var slot = (IntPtr*)(klass + 3 * IntPtr.Size);
            if (*slot != (IntPtr)(delegate* unmanaged<IntPtr, uint, IntPtr, IntPtr, void>)&SetProperty)
            {
                setProperty = (delegate* unmanaged<IntPtr, uint, IntPtr, IntPtr, void>)*slot;
                *slot = (IntPtr)(delegate* unmanaged<IntPtr, uint, IntPtr, IntPtr, void>)&SetProperty;
            }
            if (type.GetCustomAttribute<TemplateAttribute>() is { } template && templated.Add(type))
            {
                var resource = type.Assembly.GetManifestResourceNames()
                    .FirstOrDefault(n => n == template.ResourceName || n.EndsWith("." + template.ResourceName))
                    ?? throw new InvalidOperationException($"No resource {template.ResourceName} for {type}");
                using var reader = new StreamReader(type.Assembly.GetManifestResourceStream(resource));
                // GTK checks the template's class against the GType's own name.
                var xml = Regex.Replace(reader.ReadToEnd(), "(<template[^>]*\\sclass=\")[^\"]*", m => m.Groups[1].Value + gtype);
                var bytes = System.Text.Encoding.UTF8.GetBytes(xml);
                fixed (byte* data = bytes)
                    gtk_widget_class_set_template(klass, g_bytes_new(data, (nuint)bytes.Length));
            }
            return gtype;
        }

        [DllImport("libgobject-2.0.so.0")] private static extern IntPtr g_type_class_ref(IntPtr type);
        [DllImport("libgobject-2.0.so.0")] private static extern IntPtr g_param_spec_get_name(IntPtr pspec);
        [DllImport("libglib-2.0.so.0")] private static extern IntPtr g_bytes_new(byte* data, nuint size);
        [DllImport("libgtk-3.so.0")] private static extern IntPtr gtk_builder_get_type();
        [DllImport("libgtk-3.so.0")] private static extern void gtk_widget_class_set_template(IntPtr klass, IntPtr bytes);
    }
}
