using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Services;

namespace Client.Tests;

/// <summary>
/// The macOS start as `dotnet run` runs it: Main sets up the application through the macOS stand-in, its client
/// registers the services, the delegate's launch runs (a first start adds the local data source, and the data source
/// picker makes it current) and the main window's controller is created and loaded.
/// </summary>
public class StartTests
{
    [Fact]
    public void MainStartsTheApplicationUpToItsMainWindow()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateTempSubdirectory("start").FullName);

        typeof(global::RemoteDesktopManager.Client).GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic)!.Invoke(null, new object[] { Array.Empty<string>() });

        Assert.IsType<UIService>(Kernel.UIService);
        Assert.IsType<Daldevel.RemoteDesktopManager.Mac.TemplateService>(Kernel.TemplateService);
        Assert.IsType<Daldevel.RemoteDesktopManager.Mac.ApplicationService>(Kernel.ApplicationService);
        Assert.True(Kernel.RegistrationService.IsFreeEdition);
        Assert.True(GlobalManager.AllPhasesInitialized);
        var local = Assert.IsType<Daldevel.RemoteDesktopManager.Business.DataSources.SQLiteConnectionDataSource>(Assert.Single(Kernel.OptionService.OptionSensitive.DataSources));
        Assert.Same(local, Daldevel.RemoteDesktopManager.Managers.ConnectionManager.DataSource);
        var mainWindow = Assert.IsType<global::RemoteDesktopManager.MainWindowController>(GlobalManager.MainForm);
        Assert.IsType<global::RemoteDesktopManager.MainWindowController.MainWindow>(mainWindow.Window);
    }
}
