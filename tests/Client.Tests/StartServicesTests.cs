using System.Reflection;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using ConnectionTypeService = Daldevel.RemoteDesktopManager.Mac.ConnectionTypeService;
using ConsoleService = Daldevel.RemoteDesktopManager.Mac.ConsoleService;
using DataSourceService = Daldevel.RemoteDesktopManager.Mac.DataSourceService;
using FileService = Daldevel.RemoteDesktopManager.Mac.FileService;
using LockService = Daldevel.RemoteDesktopManager.Mac.LockService;
using OptionService = Daldevel.RemoteDesktopManager.Mac.OptionService;
using SupportService = Daldevel.RemoteDesktopManager.Mac.SupportService;

// The core's managers and Kernel's services are process-wide state: test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Client.Tests;

/// <summary>
/// The lock, the start's arguments, supported kinds and an entry's port, through Kernel's services registered as
/// 024's ServiceInitializer does.
/// </summary>
public class StartServicesTests
{
    public StartServicesTests()
    {
        ServiceContainer.Register(typeof(INameIDService), new NameIDService());
        ServiceContainer.Register(typeof(IOptionService), new OptionService());
        ServiceContainer.Register(typeof(IApplicationService), DispatchProxy.Create<IApplicationService, EntryServicesTests.ApplicationDescriptorOnly>());
        ServiceContainer.Register(typeof(IFileService), new FileService());
        ServiceContainer.Register(typeof(IUIService), DispatchProxy.Create<IUIService, NoMainWindow>());
        ServiceContainer.Register(typeof(IConnectionTypeService), new ConnectionTypeService());
        ServiceContainer.Register(typeof(IConsoleService), new ConsoleService());
        ServiceContainer.Register(typeof(ILockService), new LockService());
        ServiceContainer.Register(typeof(ISupportService), new SupportService());
        ServiceContainer.Register(typeof(IDataSourceService), new DataSourceService());
    }

    /// <summary>
    /// 024's UIService is held out of the build (its window pieces don't build yet); before the main window exists
    /// it has no main form and shows the default view, and that is all these jobs read of it.
    /// </summary>
    public class NoMainWindow : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) => targetMethod.Name switch
        {
            "get_HasMainForm" => false,
            "get_ViewMode" => ViewMode.Default,
            _ => throw new NotSupportedException(targetMethod.Name),
        };
    }

    [Fact]
    public void TheLockStaysOnAfterAWrongPasswordAndOpensWithTheRightOne()
    {
        Kernel.LockService.SaveApplicationLogon("right", 10);
        Kernel.LockService.Lock(false);

        Assert.False(Kernel.LockService.EnsureApplicationUnlocked("wrong"));
        Assert.True(Kernel.LockService.IsLocked);
        Assert.True(Kernel.LockService.EnsureApplicationUnlocked("right"));
        Assert.False(Kernel.LockService.IsLocked);
        Kernel.LockService.ClearApplicationLogon();
    }

    [Fact]
    public void AnRdmLinkGivenAtStartBecomesThePendingOpenRequest()
    {
        var id = Guid.NewGuid();
        var dataSource = new EmptyConnectionDataSource { Name = "T17 start" };
        Kernel.OptionService.OptionSensitive.AddOrUpdateDataSource(dataSource);
        try
        {
            Assert.Null(Kernel.ConsoleService.Run(new[] { "-psn_0_1", $"RDM://open?session={id}&host=server" }));
        }
        finally
        {
            Kernel.OptionService.OptionSensitive.RemoveDataSource(dataSource);
        }

        Assert.Equal(ProtocolHandlerAction.Open, AutoOpenManager.Action);
        Assert.Equal(id, Assert.Single(AutoOpenManager.ConnectionIDs));
        Assert.Equal("server", AutoOpenManager.HostName);
    }

    [Fact]
    public void ASessionKindIsSupportedOnlyWithABuiltConnector()
    {
        Assert.True(new FtpConnectionTypeDescriptor().IsSupported);
        Assert.False(new RadminConnectionTypeDescriptor().IsSupported);
    }

    [Fact]
    public void ASessionsPortIsReadFromItsHostAndWrittenBackIntoIt()
    {
        var server = new Connection { ConnectionType = ConnectionType.RDPConfigured, Host = "server:3390" };

        Assert.Equal(3390, server.HostPort);
        server.HostPort = 4000;
        Assert.Equal("server:4000", server.Host);
    }
}
