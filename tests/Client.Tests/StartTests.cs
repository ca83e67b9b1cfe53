using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Tests;

/// <summary>
/// The program started once as `dotnet run` starts it: Main, through the macOS stand-in, in a new application folder
/// (once per test run: every test class that takes this fixture shares the one started program). Main runs the main
/// loop on its own thread until the process ends; the fixture is ready once the launch and the main window's first load
/// are done. Work the code expects on the main thread goes there through <see cref="OnMain{T}"/>. The shared core's GTK
/// pieces (GDK's keyboard, the terminal emulators it starts) get this machine's display: a private Xvfb (Debian's xvfb)
/// started first, which ends with the run.
/// </summary>
public sealed class StartedProgram
{
    static readonly Dictionary<Type, object> services;
    static readonly Daldevel.RemoteDesktopManager.Business.DataSources.BaseConnectionDataSource dataSource;

    static StartedProgram()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("start").FullName);
        // Xvfb picks a free display and writes its number to stdout (-displayfd 1) once it accepts clients.
        var display = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("Xvfb", "-displayfd 1 -screen 0 1280x1024x24 -nolisten tcp") { RedirectStandardOutput = true })!;
        AppDomain.CurrentDomain.ProcessExit += (_, _) => display.Kill();
        // Both the native environment (GDK reads it) and .NET's (the processes the program starts get it).
        foreach (var (name, value) in new[] { ("DISPLAY", ":" + display.StandardOutput.ReadLine()), ("NO_AT_BRIDGE", "1") })
        {
            setenv(name, value, 1);
            Environment.SetEnvironmentVariable(name, value);
        }
        Exception failure = null;
        var main = new Thread(() =>
        {
            try { typeof(global::RemoteDesktopManager.Client).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { Array.Empty<string>() }); }
            catch (Exception e) { failure = e; }
        }) { IsBackground = true, Name = "Main" };
        main.Start();
        if (!SpinWait.SpinUntil(() => GlobalManager.MainFormReady || !main.IsAlive, TimeSpan.FromMinutes(3)) || !main.IsAlive)
        {
            throw new InvalidOperationException("The program didn't finish its launch and first load", failure);
        }

        services = new Dictionary<Type, object>(RegisteredServices);
        dataSource = ConnectionManager.DataSource;
    }

    /// <summary>
    /// Other test classes register their own services and data sources: each class taking the program gets the
    /// program's back.
    /// </summary>
    public StartedProgram()
    {
        foreach (var (type, service) in services)
        {
            ServiceContainer.Register(type, service);
        }

        ConnectionManager.DataSource = dataSource;
    }

    static System.Collections.Concurrent.ConcurrentDictionary<Type, object> RegisteredServices =>
        (System.Collections.Concurrent.ConcurrentDictionary<Type, object>)typeof(ServiceContainer).GetField("Services", BindingFlags.Static | BindingFlags.NonPublic)!.GetValue(null);

    /// <summary>
    /// Runs the work in the program's main loop and waits for its result.
    /// </summary>
    public static T OnMain<T>(Func<T> work)
    {
        T result = default;
        new Foundation.NSObject().InvokeOnMainThread(() => result = work());
        return result;
    }

    public static void OnMain(Action work) => new Foundation.NSObject().InvokeOnMainThread(work);

    [System.Runtime.InteropServices.DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);
}

/// <summary>
/// The macOS start: its client registers the services, the delegate's launch runs (a first start adds the local data
/// source, and the data source picker makes it current) and the main window's controller is created and loaded; the
/// local data source then keeps the entries saved to it.
/// </summary>
public class StartTests : IClassFixture<StartedProgram>
{
    [Fact]
    public void MainStartsTheApplicationUpToItsMainWindow()
    {
        Assert.IsType<UIService>(Kernel.UIService);
        Assert.IsType<Daldevel.RemoteDesktopManager.Mac.TemplateService>(Kernel.TemplateService);
        Assert.IsType<Daldevel.RemoteDesktopManager.Mac.ApplicationService>(Kernel.ApplicationService);
        Assert.True(Kernel.RegistrationService.IsFreeEdition);
        Assert.True(GlobalManager.AllPhasesInitialized);
        var local = Assert.IsType<SQLiteConnectionDataSource>(Assert.Single(Kernel.OptionService.OptionSensitive.DataSources));
        Assert.Same(local, ConnectionManager.DataSource);
        var mainWindow = Assert.IsType<global::RemoteDesktopManager.MainWindowController>(GlobalManager.MainForm);
        Assert.IsType<global::RemoteDesktopManager.MainWindowController.MainWindow>(mainWindow.Window);
    }

    [Fact]
    public void TheLocalDataSourceStoresAnEntryAndLoadsItAgain()
    {
        var local = Assert.IsType<SQLiteConnectionDataSource>(ConnectionManager.DataSource);

        var connection = new Connection { Name = "Server", ConnectionType = ConnectionType.RDPConfigured };
        ConnectionManager.AddConnection(local, connection);

        // Read again from the file, as the next start reads it.
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Assert.True(Kernel.ConnectionService.RefreshConnections());
        var loaded = Assert.Single(Kernel.ConnectionService.Connections, c => c.ID == connection.ID);
        Assert.Equal((connection.ID, "Server", ConnectionType.RDPConfigured), (loaded.ID, loaded.Name, loaded.ConnectionType));
    }
}
