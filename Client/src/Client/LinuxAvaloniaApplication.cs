using Avalonia;
using Avalonia.Themes.Fluent;

namespace Client
{
    /// <summary>
    /// The Avalonia application of the Linux program, which the GTK views host through Avalonia's XEmbed plug
    /// (AvaloniaWidget, EmbeddedAvaloniaView): Avalonia's X11 platform runs on GTK's GLib loop, on GTK's thread, and
    /// its views take the Fluent theme (the theme the macOS hosts give the views not styled like the system).
    /// </summary>
    public class LinuxAvaloniaApplication : Application
    {
        public override void Initialize()
        {
            Styles.Add(new FluentTheme());
        }

        /// <summary>
        /// Sets up the application once, on the calling thread (GTK's), without a loop of its own: GTK's main loop runs
        /// Avalonia's dispatcher. Not on a display other than X11, where the GTK hosts show their notice instead.
        /// </summary>
        public static void Setup()
        {
            if (Current != null || !Gdk.Display.Default.NativeType.ToString().Contains("X11", System.StringComparison.InvariantCultureIgnoreCase))
            {
                return;
            }

            AppBuilder.Configure<LinuxAvaloniaApplication>()
                .UsePlatformDetect()
                .With(new X11PlatformOptions { UseGLibMainLoop = true })
                .SetupWithoutStarting();
        }
    }
}
