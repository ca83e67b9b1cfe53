/*
 * Wires up the macOS client's services at start-up. Initialize builds one instance per service
 * interface and passes each to ServiceContainer.Register. It then builds the business-layer
 * services and stores them in BusinessManager's static properties, and finally sets the SVG
 * converter on ImageResources and the history entity's namespace flag. The using aliases above
 * point short names such as ErrorService, FileService and RDMOService at types in the Mac
 * namespace. Every object is constructed inside Initialize in the order written, so it has to run
 * before any code that looks these services up.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Client;
using Client.RemoteDesktopManager.Services;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using BusinessOpenedConnectionService = Daldevel.RemoteDesktopManager.Mac.BusinessOpenedConnectionService;
using BusinessSecurityScoreService = Daldevel.RemoteDesktopManager.Mac.BusinessSecurityScoreService;
using PrivateConnectionService = Daldevel.RemoteDesktopManager.Mac.PrivateConnectionService;
using RegistrationService = Daldevel.RemoteDesktopManager.Mac.RegistrationService;
using SystemService = Daldevel.RemoteDesktopManager.Mac.SystemService;
using OptionService = Daldevel.RemoteDesktopManager.Mac.OptionService;
using ClipboardService = Daldevel.RemoteDesktopManager.Mac.ClipboardService;
using ErrorService = Daldevel.RemoteDesktopManager.Mac.ErrorService;
using LocalizationService = Daldevel.RemoteDesktopManager.Mac.LocalizationService;
using ProxyService = Daldevel.RemoteDesktopManager.Mac.ProxyService;
using CountryService = Daldevel.RemoteDesktopManager.Mac.CountryService;
using UnsafeEncryptionService = Daldevel.RemoteDesktopManager.Mac.UnsafeEncryptionService;
using RtfHelperService = Daldevel.RemoteDesktopManager.Mac.RtfHelperService;
using GroupConnectionService = Daldevel.RemoteDesktopManager.Mac.GroupConnectionService;
using ApplicationService = Daldevel.RemoteDesktopManager.Mac.ApplicationService;
using FileService = Daldevel.RemoteDesktopManager.Mac.FileService;
using ImportExportService = Daldevel.RemoteDesktopManager.Mac.ImportExportService;
using ConsoleService = Daldevel.RemoteDesktopManager.Mac.ConsoleService;
using OpenedConnectionService = Daldevel.RemoteDesktopManager.Mac.OpenedConnectionService;
using LockService = Daldevel.RemoteDesktopManager.Mac.LockService;
using SendKeyService = Daldevel.RemoteDesktopManager.Mac.SendKeyService;
using WebBrowserService = Daldevel.RemoteDesktopManager.Mac.WebBrowserService;
using ImageService = Daldevel.RemoteDesktopManager.Mac.ImageService;
using TrackingService = Daldevel.RemoteDesktopManager.Mac.TrackingService;
using ImageFactory = Daldevel.RemoteDesktopManager.Mac.ImageFactory;
using CustomImageService = Daldevel.RemoteDesktopManager.Mac.CustomImageService;
using DataSourceService = Daldevel.RemoteDesktopManager.Mac.DataSourceService;
using DocumentTypeService = Daldevel.RemoteDesktopManager.Mac.DocumentTypeService;
using TemplateService = Daldevel.RemoteDesktopManager.Mac.TemplateService;
using HtmlExportService = Daldevel.RemoteDesktopManager.Mac.HtmlExportService;
using RDMOService = Daldevel.RemoteDesktopManager.Mac.RDMOService;

// ReSharper disable once CheckNamespace
namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Holds no state of its own; everything it builds is stored in ServiceContainer,
    /// BusinessManager, ImageResources or ConnectionHistoryEntity.
    /// </summary>
    public static class ServiceInitializer
    {
        /// <summary>
        /// Each call constructs a fresh set of every service and assigns the static properties
        /// again; how Register treats an interface it has already seen is decided by
        /// ServiceContainer. An exception from any constructor ends the method and leaves every
        /// later registration and assignment undone.
        /// </summary>
        public static void Initialize()
        {
            // The first argument is the interface as a System.Type taken with typeof, and the
            // second is an instance built on the spot. Each interface therefore gets an object of
            // its own, except the notification center below, which is passed under two interfaces.
            ServiceContainer.Register(typeof(IActionService), new ActionService());
            ServiceContainer.Register(typeof(IDiagnosticService), new DiagnosticService());
            // EmbeddedViewService keeps no fields and either forwards to the static
            // EmbeddedViewManager or returns fixed values, so what it reports depends on that
            // manager's state, not on when this instance was created.
            ServiceContainer.Register(typeof(IEmbeddedViewService), new EmbeddedViewService());
            ServiceContainer.Register(typeof(IUIService), new UIService());
            ServiceContainer.Register(typeof(IPAMService), new PAMService());
            ServiceContainer.Register(typeof(ITemporaryAccessService), new TemporaryAccessService());
            ServiceContainer.Register(typeof(ITrayiconService), new TrayiconService());
            ServiceContainer.Register(typeof(IProfileService), new ProfileService());
            // One notification center serves the user notices and the tray notifier's tooltips.
            var notificationCenter = new NotificationCenterService();
            // Both registrations receive notificationCenter, built once on the line above; writing
            // a separate new NotificationCenterService in each call would give the two interfaces
            // different centers.
            ServiceContainer.Register(typeof(IUserNotificationService), notificationCenter);
            ServiceContainer.Register(typeof(ITrayNotifierService), notificationCenter);

            // Like the types above, the ones down to PMProService have no alias and are found by
            // normal lookup through the enclosing and imported namespaces.
            ServiceContainer.Register(typeof(IClientService), new ClientService());
            ServiceContainer.Register(typeof(IClientEmbeddedViewService), new ClientEmbeddedViewService());
            ServiceContainer.Register(typeof(IClientTerminalBroadcastService), new ClientTerminalBroadcastService());
            ServiceContainer.Register(typeof(ITerminalScriptService), new TerminalScriptService());
            ServiceContainer.Register(typeof(ITerminalService), new TerminalService());
            ServiceContainer.Register(typeof(INavigationInternalService), new NavigationInternalService());
            ServiceContainer.Register(typeof(IDomainService), new DomainService());
            ServiceContainer.Register(typeof(ISecurityProviderService), new SecurityProviderService());
            ServiceContainer.Register(typeof(INameIDService), new NameIDService());
            ServiceContainer.Register(typeof(IPrivateKeyService), new PrivateKeyService());
            ServiceContainer.Register(typeof(ILocalLogService), new LocalLogService());
            ServiceContainer.Register(typeof(IConnectionDefinitionService), new ConnectionDefinitionService());
            ServiceContainer.Register(typeof(ICyberArkAimService), new CyberArkAimService());
            ServiceContainer.Register(typeof(IAdvancedSearchService), new AdvancedSearchService());
            ServiceContainer.Register(typeof(IConnectionOverrideService), new ConnectionOverrideService());
            ServiceContainer.Register(typeof(ILogService), new LogService());
            ServiceContainer.Register(typeof(IPMProService), new PMProService());
            // PrivateConnectionService, RDMOService, RegistrationService and most plain names down
            // to HtmlExportService have using aliases at the top that map them to types in the Mac
            // namespace; editing an alias changes which class is constructed here.
            ServiceContainer.Register(typeof(IPrivateConnectionService), new PrivateConnectionService());
            ServiceContainer.Register(typeof(IRDMOService), new RDMOService());
            ServiceContainer.Register(typeof(IRegistrationService), new RegistrationService());
            ServiceContainer.Register(typeof(ISystemService), new SystemService());
            ServiceContainer.Register(typeof(IClipboardService), new ClipboardService());
            ServiceContainer.Register(typeof(IErrorService), new ErrorService());
            ServiceContainer.Register(typeof(ILocalizationService), new LocalizationService());
            ServiceContainer.Register(typeof(IProxyService), new ProxyService());
            ServiceContainer.Register(typeof(ICountryService), new CountryService());
            ServiceContainer.Register(typeof(IUnsafeEncryptionService), new UnsafeEncryptionService());
            ServiceContainer.Register(typeof(IRtfHelperService), new RtfHelperService());
            // PortService, PingService, PlayListService and NetworkService have no alias and
            // resolve through the enclosing and imported namespaces.
            ServiceContainer.Register(typeof(IPortService), new PortService());
            ServiceContainer.Register(typeof(IPingService), new PingService());
            ServiceContainer.Register(typeof(IPlayListService), new PlayListService());
            ServiceContainer.Register(typeof(INetworkService), new NetworkService());
            ServiceContainer.Register(typeof(IOptionService), new OptionService());
            ServiceContainer.Register(typeof(IGroupConnectionService), new GroupConnectionService());
            ServiceContainer.Register(typeof(IApplicationService), new ApplicationService());
            ServiceContainer.Register(typeof(IFileService), new FileService());
            ServiceContainer.Register(typeof(IImportExportService), new ImportExportService());
            // These lines spell out the Mac types with a global:: prefix, which starts lookup at
            // the root namespace, so a nearer type with the same short name cannot be picked
            // instead.
            ServiceContainer.Register(typeof(IConnectionTypeService), new global::Daldevel.RemoteDesktopManager.Mac.ConnectionTypeService());
            ServiceContainer.Register(typeof(ISessionToolTypeService), new global::Daldevel.RemoteDesktopManager.Mac.SessionToolTypeService());
            ServiceContainer.Register(typeof(ISyncTypeService), new global::Daldevel.RemoteDesktopManager.Mac.SyncTypeService());
            ServiceContainer.Register(typeof(IDataSourceTypeService), new global::Daldevel.RemoteDesktopManager.Mac.DataSourceTypeService());
            ServiceContainer.Register(typeof(IDataEntryConnectionTypeService), new global::Daldevel.RemoteDesktopManager.Mac.DataEntryConnectionTypeService());
            ServiceContainer.Register(typeof(IContactTypeService), new global::Daldevel.RemoteDesktopManager.Mac.ContactTypeService());
            ServiceContainer.Register(typeof(IConsoleService), new ConsoleService());
            ServiceContainer.Register(typeof(IOpenedConnectionService), new OpenedConnectionService());
            ServiceContainer.Register(typeof(ILockService), new LockService());
            ServiceContainer.Register(typeof(ISendKeyService), new SendKeyService());
            ServiceContainer.Register(typeof(IWebBrowserService), new WebBrowserService());
            ServiceContainer.Register(typeof(IImageService), new ImageService());
            ServiceContainer.Register(typeof(ITrackingService), new TrackingService());
            // Core.Graphics is not imported by a using directive here, so its interfaces are
            // written with their namespace, while ImageFactory is the alias for the Mac
            // implementation.
            ServiceContainer.Register(typeof(Core.Graphics.IImageFactory), new ImageFactory());
            ServiceContainer.Register(typeof(ICustomImageService), new CustomImageService());
            // As with the image factory above, the interface comes from Core.Graphics, but here
            // the implementation is named in full rather than through an alias.
            ServiceContainer.Register(typeof(Core.Graphics.IBitmapWrapperFactory), new global::Daldevel.RemoteDesktopManager.Mac.BitmapWrapperFactory());
            ServiceContainer.Register(typeof(ISupportService), new global::Daldevel.RemoteDesktopManager.Mac.SupportService());
            ServiceContainer.Register(typeof(IDataSourceService), new DataSourceService());
            ServiceContainer.Register(typeof(IDocumentTypeService), new DocumentTypeService());
            ServiceContainer.Register(typeof(ITemplateService), new TemplateService());
            ServiceContainer.Register(typeof(IHtmlExportService), new HtmlExportService());
            // From here to the end of the registrations every implementation is named in full with
            // global::, most of them in the Mac namespace.
            ServiceContainer.Register(typeof(IVPNService), new global::Daldevel.RemoteDesktopManager.Mac.VPNService());
            // The VPN opener and connector factories come from the Client namespace rather than
            // Mac, and their interfaces come from Core; both sides are written with global:: so
            // the enclosing namespace cannot shadow them.
            ServiceContainer.Register(typeof(global::Core.IVPNOpenerFactory), new global::Client.VPNOpenerFactory());
            ServiceContainer.Register(typeof(global::Core.IConnectorFactory), new global::Client.ConnectorFactory());
            ServiceContainer.Register(typeof(ITwoFactorService), new global::Daldevel.RemoteDesktopManager.Mac.TwoFactorService());
            ServiceContainer.Register(typeof(IQuickConnectService), new global::Daldevel.RemoteDesktopManager.Mac.QuickConnectService());
            ServiceContainer.Register(typeof(IAddOnService), new global::Daldevel.RemoteDesktopManager.Mac.AddOnService());
            ServiceContainer.Register(typeof(IInstallationPathService), new global::Daldevel.RemoteDesktopManager.Mac.InstallationPathService());
            ServiceContainer.Register(typeof(IKeychainService), new global::Daldevel.RemoteDesktopManager.Mac.KeychainService());
            ServiceContainer.Register(typeof(ICredentialService), new global::Daldevel.RemoteDesktopManager.Mac.CredentialService());
            ServiceContainer.Register(typeof(IRDPService), new global::Daldevel.RemoteDesktopManager.Mac.RDPService());
            ServiceContainer.Register(typeof(IEventService), new global::Daldevel.RemoteDesktopManager.Mac.EventService());
            ServiceContainer.Register(typeof(ICertificateService), new global::Daldevel.RemoteDesktopManager.Mac.CertificateService());
            ServiceContainer.Register(typeof(IReportService), new global::Daldevel.RemoteDesktopManager.Mac.ReportService());
            ServiceContainer.Register(typeof(IConnectionStringService), new global::Daldevel.RemoteDesktopManager.Mac.ConnectionStringService());
            ServiceContainer.Register(typeof(ITeamPassService), new global::Daldevel.RemoteDesktopManager.Mac.TeamPassService());
            ServiceContainer.Register(typeof(ILastPassService), new global::Daldevel.RemoteDesktopManager.Mac.LastPassService());
            ServiceContainer.Register(typeof(IOnePasswordService), new global::Daldevel.RemoteDesktopManager.Mac.OnePasswordService());
            ServiceContainer.Register(typeof(IStickyPasswordService), new global::Daldevel.RemoteDesktopManager.Mac.StickyPasswordService());
            ServiceContainer.Register(typeof(IZohoVaultService), new global::Daldevel.RemoteDesktopManager.Mac.ZohoVaultService());
            ServiceContainer.Register(typeof(IActiveDirectoryService), new global::Daldevel.RemoteDesktopManager.Mac.ActiveDirectoryService());
            ServiceContainer.Register(typeof(ITunnelblickService), new global::Daldevel.RemoteDesktopManager.Mac.TunnelblickService());
            // This is the last ServiceContainer registration; the business-layer services below
            // are stored on BusinessManager instead of being registered in the container.
            ServiceContainer.Register(typeof(IUpdateService), new global::Daldevel.RemoteDesktopManager.Mac.UpdateService());

            // ApplicationServices initialization
           
            var application = new BusinessApplicationService();
            // Every business-layer object is constructed before any BusinessManager property is
            // assigned, so no constructor here can reach another one through BusinessManager as
            // set by this call.
            var connection = new BusinessConnectionService();
            var dataSource = new BusinessDataSourceService();
            var localization = new BusinessLocalizationService();
            var log = new BusinessLogService() ;
            var option = new BusinessOptionService();
            var repository = new BusinessRepositoryService();
            var format = new BusinessFormatService();
            // BusinessSecurityScoreService and BusinessOpenedConnectionService are aliased at the
            // top to the Mac namespace; the other Business-prefixed types have no alias and come
            // from normal name lookup.
            var securityScore = new BusinessSecurityScoreService();
            var securityProvider = new BusinessSecurityProviderService();
            var security = new BusinessSecurityService();
            var variable = new BusinessVariableService();
            var image = new BusinessImageService();
            var ui = new BusinessUIService();
            var addOn = new BusinessAddOnService();
            var openedConnection = new BusinessOpenedConnectionService();
            var certificate = new BusinessCertificateService();
            var profiler = new BusinessProfilerService();
            var support = new BusinessSupportService();
            var keychainService = new BusinessKeychainService();

            // Each variable goes to one static property, with security as the exception; code that
            // reads a BusinessManager service before this block runs sees whatever the property
            // held before.
            BusinessManager.AddOnService = addOn;
            BusinessManager.ApplicationService = application;
            BusinessManager.CertificateService = certificate;
            BusinessManager.ConnectionService = connection;
            BusinessManager.DataSourceService = dataSource;
            // security is assigned here as EncryptionService and again below as SecurityService,
            // so both properties are set from the one BusinessSecurityService built above.
            BusinessManager.EncryptionService = security;
            BusinessManager.FormatService = format;
            BusinessManager.ImageService = image;
            BusinessManager.LocalizationService = localization;
            BusinessManager.LogService = log;
            BusinessManager.OpenedConnectionService = openedConnection;
            BusinessManager.OptionService = option;
            BusinessManager.ProfilerService = profiler;
            BusinessManager.RepositoryService = repository;
            BusinessManager.SecurityProviderService = securityProvider;
            BusinessManager.SecurityScoreService = securityScore;
            BusinessManager.SecurityService = security;
            BusinessManager.UIService = ui;
            BusinessManager.VariableService = variable;
            BusinessManager.SupportService = support;
            BusinessManager.KeychainService = keychainService;



            // This is a plain static assignment on ImageResources, made after the container and
            // BusinessManager are filled; the converter is not passed to ServiceContainer.
            ImageResources.SvgConverterService = new ImageManager.SvgConverterService();

            // Must set this to false, Mac database does not have namespace for entities.
            ConnectionHistoryEntity.UseDaldevelNamespace = false;
        }
    }
}
