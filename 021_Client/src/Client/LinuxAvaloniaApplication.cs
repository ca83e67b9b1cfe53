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
        /// Avalonia's dispatcher.
        /// </summary>
        public static void Setup()
        {
            if (Current != null)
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
