/*
 * Wires the front end's service implementations into shared static registries at startup.
 * Initialize stores one new instance per service type in ServiceContainer, keyed by the type
 * given, then RegisterBusinessManagerServices assigns implementations to static properties of
 * BusinessManager and sets two static hooks. It has to run before code resolves these services,
 * since ServiceContainer.Resolve returns null for a type never registered. A second call replaces
 * every instance with a fresh one, because registration and property assignment both overwrite.
 */
using Client;
using Core;
using Core.Graphics;
using Daldevel.RemoteDesktopManager.Controls;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Graphics;
using Gtk;

namespace Daldevel.RemoteDesktopManager
{
    public static class ServiceInitializer
    {
        public static void Initialize()
        {
            // The key is the abstract base BaseKeyboardSimulator, not an interface, and Resolve
            // looks up typeof(T) exactly, so callers must ask for that exact type.
            ServiceContainer.Register(typeof(BaseKeyboardSimulator), new KeyboardSimulator());
            ServiceContainer.Register(typeof(IActionService), new ActionService());
            ServiceContainer.Register(typeof(IDiagnosticService), new DiagnosticService());
            ServiceContainer.Register(typeof(IUIService), new UIService());
            ServiceContainer.Register(typeof(IEmbeddedViewService), new EmbeddedViewService());
            ServiceContainer.Register(typeof(ICyberArkAimService), new CyberArkAimService());
            ServiceContainer.Register(typeof(IImageUtilsService), new ImageUtilsService());
            ServiceContainer.Register(typeof(IScreenHelperService), new ScreenHelperService());
            ServiceContainer.Register(typeof(INavigationInternalService), new NavigationInternalService());
            ServiceContainer.Register(typeof(IBitmapWrapperFactory), new BitmapWrapperFactory());
            ServiceContainer.Register(typeof(IConnectorFactory), new ConnectorFactory());
            ServiceContainer.Register(typeof(IVPNOpenerFactory), new VPNOpenerFactory());
            ServiceContainer.Register(typeof(ITerminalScriptService), new TerminalScriptService());
            ServiceContainer.Register(typeof(ITerminalService), new TerminalService());

            RegisterBusinessManagerServices();
        }

        private static void RegisterBusinessManagerServices()
        {
            BusinessManager.AddOnService = new BusinessAddOnService();
            BusinessManager.ApplicationService = new BusinessApplicationService();
            BusinessManager.CertificateService = new BusinessCertificateService();
            BusinessManager.ConnectionService = new BusinessConnectionService();
            BusinessManager.DataSourceService = new BusinessDataSourceService();
            BusinessManager.EncryptionService = new BusinessEncryptionService();
            BusinessManager.ImageService = new BusinessImageService();
            BusinessManager.LogService = new BusinessLogService();
            BusinessManager.OpenedConnectionService = new BusinessOpenedConnectionService();
            BusinessManager.OptionService = new BusinessOptionService();
            BusinessManager.SecurityProviderService = new BusinessSecurityProviderService();
            BusinessManager.UIService = new BusinessUIService();
            BusinessManager.SupportService = new BusinessSupportService();
            BusinessManager.LinuxCredentialService = new LinuxCredentialService();

#pragma warning disable 0612, 0618

            ImageResources.SvgConverterService = new ImageManager.SvgConverterService();
            // The lambda runs on every call, so it reads the culture at use time and falls back to
            // the current thread's UI culture when the original culture's DateTimeFormat is null.
            FormatManager.DateTimeFormatInfoGetter = () => LocalizationManager.OriginalCultureInfo.DateTimeFormat ?? System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
#pragma warning restore 
        }
    }
}
