using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Tests;

/// <summary>
/// The program started once as `dotnet run` starts it: Main, through the macOS stand-in, in a new application folder
/// (once per test run: every test class that takes this fixture shares the one started program).
/// </summary>
public sealed class StartedProgram
{
    static StartedProgram()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("start").FullName);
        typeof(global::RemoteDesktopManager.Client).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { Array.Empty<string>() });
    }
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
        Kernel.ConnectionService.RefreshConnections();
        Assert.Empty(Kernel.ConnectionService.Connections);

        var connection = new Connection { Name = "Server", ConnectionType = ConnectionType.RDPConfigured };
        ConnectionManager.AddConnection(local, connection);

        // Read again from the file, as the next start reads it.
        var engine = EngineCurrencyManager.DataSourceEngine;
        engine.ConnectionCacheID = null;
        engine.InternalConnectionList.Clear();
        Assert.True(Kernel.ConnectionService.RefreshConnections());
        var loaded = Assert.Single(Kernel.ConnectionService.Connections);
        Assert.Equal((connection.ID, "Server", ConnectionType.RDPConfigured), (loaded.ID, loaded.Name, loaded.ConnectionType));
    }
}
