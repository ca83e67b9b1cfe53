using Core;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Services;
using DataSourceService = Daldevel.RemoteDesktopManager.Mac.DataSourceService;
using OptionService = Daldevel.RemoteDesktopManager.Mac.OptionService;
using TemplateService = Daldevel.RemoteDesktopManager.Mac.TemplateService;

namespace Client.Tests;

/// <summary>
/// Local templates through Kernel's template service, registered as 024's ServiceInitializer does.
/// </summary>
public class TemplateServiceTests
{
    [Fact]
    public void ALocalTemplateAddedIsFoundAgain()
    {
        ServiceContainer.Register(typeof(IOptionService), new OptionService());
        ServiceContainer.Register(typeof(IDataSourceService), new DataSourceService());
        ServiceContainer.Register(typeof(ITemplateService), new TemplateService());
        var template = new Connection { ConnectionType = ConnectionType.RDPConfigured, Name = "Office desktop", LocalTemplate = true };

        Kernel.TemplateService.LegacyAddTemplate(template, false);
        try
        {
            Assert.Same(template, Kernel.TemplateService.FindTemplate(template.IDString));
            Assert.Same(template, Kernel.TemplateService.FindTemplateByName("office desktop"));
        }
        finally
        {
            ((Option)Kernel.OptionService.Options).Templates.Remove(template);
        }
    }
}
