using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Daldevel.AuthBroker.Sdk;

namespace Daldevel.AuthBroker;

/// <summary>
/// Avalonia application. Reads the pending request from <see cref="Request"/>
/// (set by <c>Program.Main</c> before launch) and opens the browser window(s).
/// </summary>
public class App : Application
{
    /// <summary>
    /// Set by <see cref="Program.Main"/> before the Avalonia framework runs.
    /// </summary>
    public static AuthBrokerRequest? Request { get; set; }

    /// <summary>
    /// Holds the broker built for the current request so it lives as long as the app; null when no
    /// request was set before launch.
    /// </summary>
    internal static BrokerHost? Host { get; set; }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
    }

    public override void OnFrameworkInitializationCompleted()
    {
        // Windows open only under the classic desktop lifetime and only when a request was
        // supplied; otherwise the app starts with no main window.
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop
            && Request is not null)
        {
            Host = new BrokerHost(Request);
            var main = Host.CreateWindow();
            desktop.MainWindow = main;
            // Closing the browser window ends the helper process.
            desktop.ShutdownMode = ShutdownMode.OnMainWindowClose;
        }

        base.OnFrameworkInitializationCompleted();
    }
}
