/*
 * Registers the client's concrete implementations at startup in two places: ServiceContainer,
 * keyed by interface or base type, and the static service properties on BusinessManager.
 * Initialize fills the container first and then calls RegisterBusinessManagerServices, which also
 * sets the SVG converter and the date-format source. Each registration creates one new instance
 * here. Initialize must run before any code looks these services up, or the lookups find nothing
 * registered.
 */
using Client;
using Daldevel.Graphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    public static class ServiceInitializer
    {
        public static void Initialize()
        {
            // The keyboard simulator is keyed by its base class BaseKeyboardSimulator rather than
            // an interface, so lookups must ask for that type.
            ServiceContainer.Register(typeof(BaseKeyboardSimulator), new KeyboardSimulator());
            ServiceContainer.Register(typeof(IActionService), new ActionService());
            ServiceContainer.Register(typeof(IDiagnosticService), new DiagnosticService());
            ServiceContainer.Register(typeof(IUIService), new UIService());
            ServiceContainer.Register(typeof(IEmbeddedViewService), new EmbeddedViewService());
            ServiceContainer.Register(typeof(ICyberArkAimService), new CyberArkAimService());
            ServiceContainer.Register(typeof(IImageUtilsService), new ImageUtilsService());
            ServiceContainer.Register(typeof(IScreenHelperService), new ScreenHelperService());
            ServiceContainer.Register(typeof(INavigationInternalService), new NavigationInternalService());
            // These three keys are qualified with Core., so the registered key is the Core type
            // and not a same-named type from the imported namespaces.
            ServiceContainer.Register(typeof(Core.Graphics.IBitmapWrapperFactory), new BitmapWrapperFactory());
            ServiceContainer.Register(typeof(Core.IConnectorFactory), new ConnectorFactory());
            ServiceContainer.Register(typeof(Core.IVPNOpenerFactory), new VPNOpenerFactory());
            ServiceContainer.Register(typeof(ITerminalScriptService), new TerminalScriptService());
            ServiceContainer.Register(typeof(ITerminalService), new TerminalService());

            RegisterBusinessManagerServices();
        }

        /// <summary>
        /// Assigns one business-layer implementation per BusinessManager property, so business code
        /// that reads those properties reaches the client's managers through the adapter classes.
        /// </summary>
        private static void RegisterBusinessManagerServices()
        {
            BusinessManager.AddOnService = new BusinessAddOnService();
            BusinessManager.ApplicationService = new BusinessApplicationService();
            BusinessManager.CertificateService = new BusinessCertificateService();
            BusinessManager.ConnectionService = new BusinessConnectionService();
            BusinessManager.DataSourceService = new BusinessDataSourceService();
            BusinessManager.EncryptionService = new BusinessEncryptionServiceBase();
            BusinessManager.ImageService = new BusinessImageService();
            BusinessManager.LogService = new BusinessLogService();
            BusinessManager.OpenedConnectionService = new BusinessOpenedConnectionService();
            BusinessManager.OptionService = new BusinessOptionService();
            BusinessManager.SecurityProviderService = new BusinessSecurityProviderService();
            BusinessManager.UIService = new BusinessUIService();
            BusinessManager.SupportService = new BusinessSupportService();
            BusinessManager.LinuxCredentialService = new LinuxCredentialService();

            // ImageManager.SvgConverterService is the nested type of ImageManager, set here so
            // that ImageResources can convert SVG content.
            ImageResources.SvgConverterService = new ImageManager.SvgConverterService();
            // The getter is a lambda, so the culture is read on each call rather than once here.
            // If the original culture's DateTimeFormat is null, the current thread's UI culture
            // format is used instead.
            FormatManager.DateTimeFormatInfoGetter = () => LocalizationManager.OriginalCultureInfo.DateTimeFormat ?? System.Threading.Thread.CurrentThread.CurrentUICulture.DateTimeFormat;
        }
    }
}
