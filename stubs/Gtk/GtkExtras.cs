// Stands in for the dll.config maps that GtkSharp 3.1.2 ships for Mono: on .NET its assemblies ask for
// Windows names ("libgtk-3-0.dll"), which are resolved here to Debian's libraries ("libgtk-3.so.0"), and for
// their C glue ("gtksharpglue-3"), which the NuGet package lacks and Debian's libgtk3.0-cil ships.
// It also installs the stand-in's hooks into GTK and GtkSharp (BuilderTypes, the signal subclasses).
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Gtk;

public static class GtkExtras
{
    private static bool initialized;

#pragma warning disable CA2255 // GtkSharp is unusable on .NET until its library names are mapped
    [ModuleInitializer]
    internal static void ModuleInit() => Init();
#pragma warning restore CA2255

    /// <summary>Maps GtkSharp's library names and installs the hooks; a start calls it before Application.Init.</summary>
    public static void Init()
    {
        if (initialized) return;
        initialized = true;
        Type[] wrappers = [typeof(GLib.Object), typeof(GLib.IIcon), typeof(Widget), typeof(Gdk.Window), typeof(Pango.Layout), typeof(Atk.Object), typeof(Cairo.Context)];
        foreach (var assembly in wrappers.Select(t => t.Assembly).Distinct())
            NativeLibrary.SetDllImportResolver(assembly, Resolve);
        BuilderTypes.Install();
        MenuSignals.Register();
    }

    // "libglib-2.0-0.dll" -> "libglib-2.0.so.0", "libcairo-2.dll" -> "libcairo.so.2",
    // "gtksharpglue-3" -> "/usr/lib/cli/gtk-sharp-3.0/libgtksharpglue-3.so"
    private static IntPtr Resolve(string name, Assembly assembly, DllImportSearchPath? path)
    {
        if (name.EndsWith("sharpglue-3"))
            return NativeLibrary.TryLoad($"/usr/lib/cli/{name[..^"sharpglue-3".Length]}-sharp-3.0/lib{name}.so", out var glue) ? glue : IntPtr.Zero;
        if (!name.EndsWith(".dll")) return IntPtr.Zero;
        var stem = name[..^4];
        var dash = stem.LastIndexOf('-');
        return dash < 0 ? IntPtr.Zero : NativeLibrary.TryLoad($"{stem[..dash]}.so.{stem[(dash + 1)..]}", out var handle) ? handle : IntPtr.Zero;
    }
}
