using System.Reflection;
using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Managers.Migrate;
using Daldevel.RemoteDesktopManager.Services;
using AddOnService = Daldevel.RemoteDesktopManager.Mac.AddOnService;
using DataSourceService = Daldevel.RemoteDesktopManager.Mac.DataSourceService;
using FileService = Daldevel.RemoteDesktopManager.Mac.FileService;
using ConnectionTypeService = Daldevel.RemoteDesktopManager.Mac.ConnectionTypeService;
using DocumentTypeService = Daldevel.RemoteDesktopManager.Mac.DocumentTypeService;
using GroupConnectionService = Daldevel.RemoteDesktopManager.Mac.GroupConnectionService;
using OptionService = Daldevel.RemoteDesktopManager.Mac.OptionService;
using VPNService = Daldevel.RemoteDesktopManager.Mac.VPNService;

namespace Client.Tests;

/// <summary>
/// Data source switches, VPN inheritance, documents and add-on values, through Kernel's services registered as 024's
/// ServiceInitializer does. One class: the data source in use is the core's static state.
/// </summary>
public class SessionServicesTests
{
    public SessionServicesTests()
    {
        ServiceContainer.Register(typeof(IOptionService), new OptionService());
        ServiceContainer.Register(typeof(IApplicationService), DispatchProxy.Create<IApplicationService, EntryServicesTests.ApplicationDescriptorOnly>());
        ServiceContainer.Register(typeof(IFileService), new FileService());
        ServiceContainer.Register(typeof(IConnectionTypeService), new ConnectionTypeService());
        ServiceContainer.Register(typeof(IGroupConnectionService), new GroupConnectionService());
        ServiceContainer.Register(typeof(IDataSourceService), new DataSourceService());
        ServiceContainer.Register(typeof(IVPNService), new VPNService());
        ServiceContainer.Register(typeof(IDocumentTypeService), new DocumentTypeService());
        ServiceContainer.Register(typeof(IAddOnService), new AddOnService());
        ServiceContainer.Register(typeof(IUIService), DispatchProxy.Create<IUIService, NoMainWindowYet>());
    }

    /// <summary>
    /// 024's UIService is held out of the build (its pieces need views that don't build yet); before the main window
    /// is made its FrmMain is null, and that is all the data source switch reads of it.
    /// </summary>
    public class NoMainWindowYet : DispatchProxy
    {
        protected override object Invoke(MethodInfo targetMethod, object[] args) =>
            targetMethod.Name == "get_FrmMain" ? null : throw new NotSupportedException(targetMethod.Name);
    }

    /// <summary>
    /// Runs the body with the given data sources configured; they are taken out again afterwards.
    /// </summary>
    private static void WithDataSources(Action body, params BaseConnectionDataSource[] dataSources)
    {
        foreach (var dataSource in dataSources)
        {
            Kernel.OptionService.OptionSensitive.AddOrUpdateDataSource(dataSource);
        }

        try
        {
            body();
        }
        finally
        {
            foreach (var dataSource in dataSources)
            {
                Kernel.OptionService.OptionSensitive.RemoveDataSource(dataSource);
            }
        }
    }

    [Fact]
    public void ASwitchAHandlerCancelsKeepsTheDataSourceInUse()
    {
        var first = new EmptyConnectionDataSource { Name = "U17 first" };
        var second = new EmptyConnectionDataSource { Name = "U17 second" };
        WithDataSources(() =>
        {
            ConnectionManager.DataSource = first;
            IDataSourceService.DataSourceChangingEventHandler cancel = (_, e) => e.Cancel = e.NewDataSource == second;
            Kernel.DataSourceService.DataSourceChanging += cancel;
            try
            {
                ConnectionManager.DataSource = second;
                Assert.Same(first, ConnectionManager.DataSource);
            }
            finally
            {
                Kernel.DataSourceService.DataSourceChanging -= cancel;
            }

            ConnectionManager.DataSource = second;
            Assert.Same(second, ConnectionManager.DataSource);
        }, first, second);
    }

    [Fact]
    public void AnEntrySetToInheritGetsItsFoldersVPNAndTheOriginalIsUnchanged()
    {
        var dataSource = new EmptyConnectionDataSource { Name = "U17 VPN" };
        WithDataSources(() =>
        {
            ConnectionManager.DataSource = dataSource;
            var engine = EngineCurrencyManager.DataSourceEngine;
            var folder = new Connection { Name = "Site", ConnectionType = ConnectionType.Group, Group = "Site", RepositoryID = engine.RepositoryID };
            folder.VPN.Mode = VPNMode.AlwaysConnect;
            folder.VPN.Application = VPNApplication.Microsoft;
            folder.VPN.Name = "office";
            engine.InternalConnectionList.Add(folder);
            var server = new Connection { Name = "server", ConnectionType = ConnectionType.RDPConfigured, Group = "Site", RepositoryID = engine.RepositoryID };
            server.VPN.Mode = VPNMode.InheritFromParent;

            var prepared = ConnectionManager.Prepare(server, false, false, true);

            Assert.Equal(VPNMode.AlwaysConnect, prepared.VPN.Mode);
            Assert.Equal(VPNApplication.Microsoft, prepared.VPN.Application);
            Assert.Equal("office", prepared.VPN.VPNName);
            Assert.Equal(VPNMode.InheritFromParent, server.VPN.Mode);
            Assert.Equal("office", folder.VPN.VPNName);
        }, dataSource);
    }

    [Fact]
    public void AnOfficeAddOnEntryBecomesADocumentOfItsFilesKind()
    {
        var entry = new Connection { ConnectionType = ConnectionType.Application, ConnectionSubType = "1619150F-6EF6-4850-98F7-5E335B72DFB2" };
        entry.AddOn.Properties = new OfficeConfiguration { Filename = "/tmp/report.docx" }.ToXml();

        Assert.True(new MigrateIntegratedOfficeDocumentAddOnsAction().Migrate(entry));

        Assert.Equal(ConnectionType.Document, entry.ConnectionType);
        Assert.Equal(DocumentConnectionType.Word, entry.Document.DocumentType);
        Assert.Equal("/tmp/report.docx", entry.Document.Filename);
    }

    [Fact]
    public void AnAddOnsPasswordIsStoredEncryptedAndReadBack()
    {
        var configuration = new SimpleHelpConfiguration { Password = "s3cret!" };

        Assert.NotEqual("s3cret!", configuration.SafePassword);
        Assert.False(string.IsNullOrEmpty(configuration.SafePassword));
        Assert.Equal("s3cret!", new SimpleHelpConfiguration { SafePassword = configuration.SafePassword }.Password);
    }
}
