using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using FileService = Daldevel.RemoteDesktopManager.Mac.FileService;
using OptionService = Daldevel.RemoteDesktopManager.Mac.OptionService;

namespace Client.Tests;

/// <summary>
/// Data source files and the generator's options, through Kernel's services registered as 024's ServiceInitializer does.
/// </summary>
public class EntryServicesTests
{
    public EntryServicesTests()
    {
        ServiceContainer.Register(typeof(IOptionService), new OptionService());
        ServiceContainer.Register(typeof(IApplicationService), DispatchProxy.Create<IApplicationService, ApplicationDescriptorOnly>());
        ServiceContainer.Register(typeof(IFileService), new FileService());
    }

    /// <summary>
    /// 024's ApplicationService is held out of the build (GlobalManager and Client don't build yet); until the client is
    /// pushed it hands out its own RemoteDesktopManagerDescriptor, and that is all FileService reads of it.
    /// </summary>
    public class ApplicationDescriptorOnly : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == "get_Descriptor" ? new global::RemoteDesktopManager.RemoteDesktopManagerDescriptor() : throw new NotSupportedException(targetMethod.Name);
    }

    [Fact]
    public void ADataSourcesOfflineFilesLieInItsOwnLocalFolder()
    {
        var engine = new BaseOfflineEngine(ConnectionEngine.Dummy);
        var folder = Path.Combine(Kernel.FileService.LocalApplicationDirectory, ConnectionEngine.Dummy.DataSource.IDString, "Offline");

        Assert.Equal(folder, Path.GetDirectoryName(engine.RepositoriesFileName));
        Assert.Equal(folder, Path.GetDirectoryName(engine.OfflineFileName));
        Assert.StartsWith(ConnectionEngine.Dummy.DataSource.IDString, Path.GetFileName(engine.OfflineFileName));
    }

    [Fact]
    public void AChosenPatternMovesToTheEndOfTheRecentListAndTheOldestAreDropped()
    {
        var options = (Option)Kernel.OptionService.Options;
        options.SELROVIAPasswordPatternMaxItem = 3;
        var generator = options.PasswordGenerator;

        foreach (var pattern in new[] { "a", "b", "c", "a", "d" })
        {
            generator.AddSELROVIAPattern(pattern);
        }

        Assert.Equal(new[] { "c", "a", "d" }, generator.SELROVIAPatternArray);
    }
}
