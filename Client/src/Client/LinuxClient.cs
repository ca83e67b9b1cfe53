using System;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Gtk;
using RemoteDesktopManager;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Client
{
    /// <summary>
    /// The Linux program's client and its start: the services registered as the macOS client registers
    /// them (the free edition: no licence check is passed), then the GTK main window, whose loop runs until
    /// Shutdown.
    /// </summary>
    public class LinuxClient : BaseLinuxClient
    {
        private readonly RemoteDesktopManagerDescriptor descriptor = new RemoteDesktopManagerDescriptor();

        public override ApplicationDescriptor ApplicationDescriptor => descriptor;

        public override string ClientID => "{8C220B79-C063-4E0A-9950-C7EE62AAFDF6}";

        protected override void OnRegisterServices()
        {
            // The Avalonia application the GTK views host (AvaloniaWidget's XEmbed plug), on GTK's loop and thread
            LinuxAvaloniaApplication.Setup();

            // ThreadManager's main-thread tool, which the macOS client's first initializer registers in its form
            ThreadManager.RegisterTool(new ThreadTool());

            // A GTK callback's exception goes to the program's handler, as the macOS windows' SendEvent hands it on (a
            // user's cancel, which ends a data source's load, is only logged there).
            GLib.ExceptionManager.UnhandledException += e => LogManager.HandleException((Exception)e.ExceptionObject);

            global::Client.ServiceStack.ServiceInitializer.Initialize();
            Daldevel.RemoteDesktopManager.ServiceInitializer.Initialize();

            // The services the GTK initializer leaves out, which the macOS start registers (the macOS program's
            // platform-free services, shared by both programs)
            ServiceContainer.Register(typeof(IProfileService), new Daldevel.RemoteDesktopManager.Services.ProfileService());
            ServiceContainer.Register(typeof(ITemporaryAccessService), new Daldevel.RemoteDesktopManager.TemporaryAccessService());
            ServiceContainer.Register(typeof(IDomainService), new Daldevel.RemoteDesktopManager.Services.DomainService());
            ServiceContainer.Register(typeof(ISecurityProviderService), new Daldevel.RemoteDesktopManager.Services.SecurityProviderService());
            ServiceContainer.Register(typeof(INameIDService), new Daldevel.RemoteDesktopManager.Services.NameIDService());
            ServiceContainer.Register(typeof(IPrivateKeyService), new Daldevel.RemoteDesktopManager.Services.PrivateKeyService());
            ServiceContainer.Register(typeof(ILocalLogService), new Daldevel.RemoteDesktopManager.Services.LocalLogService());
            ServiceContainer.Register(typeof(IConnectionDefinitionService), new Daldevel.RemoteDesktopManager.Services.ConnectionDefinitionService());
            ServiceContainer.Register(typeof(IAdvancedSearchService), new Daldevel.RemoteDesktopManager.Services.AdvancedSearchService());
            ServiceContainer.Register(typeof(IConnectionOverrideService), new Daldevel.RemoteDesktopManager.Services.ConnectionOverrideService());
            ServiceContainer.Register(typeof(ILogService), new Daldevel.RemoteDesktopManager.Services.LogService());
            ServiceContainer.Register(typeof(IPMProService), new Daldevel.RemoteDesktopManager.Services.PMProService());
            ServiceContainer.Register(typeof(IPrivateConnectionService), new Daldevel.RemoteDesktopManager.Mac.PrivateConnectionService());
            ServiceContainer.Register(typeof(IRDMOService), new Daldevel.RemoteDesktopManager.Mac.RDMOService());
            ServiceContainer.Register(typeof(IRegistrationService), new Daldevel.RemoteDesktopManager.Mac.RegistrationService());
            ServiceContainer.Register(typeof(ISystemService), new Daldevel.RemoteDesktopManager.Mac.SystemService());
            ServiceContainer.Register(typeof(IErrorService), new Daldevel.RemoteDesktopManager.Mac.ErrorService());
            ServiceContainer.Register(typeof(ILocalizationService), new Daldevel.RemoteDesktopManager.Mac.LocalizationService());
            ServiceContainer.Register(typeof(IProxyService), new Daldevel.RemoteDesktopManager.Mac.ProxyService());
            ServiceContainer.Register(typeof(ICountryService), new Daldevel.RemoteDesktopManager.Mac.CountryService());
            ServiceContainer.Register(typeof(IUnsafeEncryptionService), new Daldevel.RemoteDesktopManager.Mac.UnsafeEncryptionService());
            ServiceContainer.Register(typeof(IPortService), new Daldevel.RemoteDesktopManager.Services.PortService());
            ServiceContainer.Register(typeof(IPingService), new Daldevel.RemoteDesktopManager.Services.PingService());
            ServiceContainer.Register(typeof(IPlayListService), new Daldevel.RemoteDesktopManager.Services.PlayListService());
            ServiceContainer.Register(typeof(INetworkService), new Daldevel.RemoteDesktopManager.Services.NetworkService());
            ServiceContainer.Register(typeof(IOptionService), new Daldevel.RemoteDesktopManager.Mac.OptionService());
            ServiceContainer.Register(typeof(IGroupConnectionService), new Daldevel.RemoteDesktopManager.Mac.GroupConnectionService());
            ServiceContainer.Register(typeof(IApplicationService), new Daldevel.RemoteDesktopManager.Mac.ApplicationService());
            ServiceContainer.Register(typeof(IFileService), new Daldevel.RemoteDesktopManager.Mac.FileService());
            ServiceContainer.Register(typeof(IImportExportService), new Daldevel.RemoteDesktopManager.Mac.ImportExportService());
            ServiceContainer.Register(typeof(IConnectionTypeService), new Daldevel.RemoteDesktopManager.Mac.ConnectionTypeService());
            ServiceContainer.Register(typeof(ISessionToolTypeService), new Daldevel.RemoteDesktopManager.Mac.SessionToolTypeService());
            ServiceContainer.Register(typeof(ISyncTypeService), new Daldevel.RemoteDesktopManager.Mac.SyncTypeService());
            ServiceContainer.Register(typeof(IDataSourceTypeService), new Daldevel.RemoteDesktopManager.Mac.DataSourceTypeService());
            // The kinds the GTK data source windows can edit (the macOS service finds its own through its scaffold models).
            foreach (var dataSource in Client.Views.DataSources.DataSourceConnectionFactory.DataSourceTypes)
                Kernel.DataSourceTypeService.RegisterDataSource(dataSource);
            ServiceContainer.Register(typeof(IDataEntryConnectionTypeService), new Daldevel.RemoteDesktopManager.Mac.DataEntryConnectionTypeService());
            ServiceContainer.Register(typeof(IContactTypeService), new Daldevel.RemoteDesktopManager.Mac.ContactTypeService());
            ServiceContainer.Register(typeof(IConsoleService), new Daldevel.RemoteDesktopManager.Mac.ConsoleService());
            ServiceContainer.Register(typeof(IOpenedConnectionService), new Daldevel.RemoteDesktopManager.Mac.OpenedConnectionService());
            ServiceContainer.Register(typeof(ILockService), new Daldevel.RemoteDesktopManager.Mac.LockService());
            ServiceContainer.Register(typeof(ISendKeyService), new Daldevel.RemoteDesktopManager.Mac.SendKeyService());
            ServiceContainer.Register(typeof(IWebBrowserService), new Daldevel.RemoteDesktopManager.Mac.WebBrowserService());
            ServiceContainer.Register(typeof(ITrackingService), new Daldevel.RemoteDesktopManager.Mac.TrackingService());
            ServiceContainer.Register(typeof(ICustomImageService), new Daldevel.RemoteDesktopManager.Mac.CustomImageService());
            ServiceContainer.Register(typeof(IImageService), new Daldevel.RemoteDesktopManager.Mac.ImageService());
            ServiceContainer.Register(typeof(ISupportService), new Daldevel.RemoteDesktopManager.Mac.SupportService());
            ServiceContainer.Register(typeof(IDataSourceService), new Daldevel.RemoteDesktopManager.Mac.DataSourceService());
            ServiceContainer.Register(typeof(IDocumentTypeService), new Daldevel.RemoteDesktopManager.Mac.DocumentTypeService());
            ServiceContainer.Register(typeof(ITemplateService), new Daldevel.RemoteDesktopManager.Mac.TemplateService());
            ServiceContainer.Register(typeof(IHtmlExportService), new Daldevel.RemoteDesktopManager.Mac.HtmlExportService());
            ServiceContainer.Register(typeof(IVPNService), new Daldevel.RemoteDesktopManager.Mac.VPNService());
            ServiceContainer.Register(typeof(IQuickConnectService), new Daldevel.RemoteDesktopManager.Mac.QuickConnectService());
            ServiceContainer.Register(typeof(IAddOnService), new Daldevel.RemoteDesktopManager.Mac.AddOnService());
            ServiceContainer.Register(typeof(IKeychainService), new Daldevel.RemoteDesktopManager.Mac.KeychainService());
            ServiceContainer.Register(typeof(ICredentialService), new Daldevel.RemoteDesktopManager.Mac.CredentialService());
            ServiceContainer.Register(typeof(IRDPService), new Daldevel.RemoteDesktopManager.Mac.RDPService());
            ServiceContainer.Register(typeof(IEventService), new Daldevel.RemoteDesktopManager.Mac.EventService());
            ServiceContainer.Register(typeof(ICertificateService), new Daldevel.RemoteDesktopManager.Mac.CertificateService());
            // One notification service serves the user notices and the tray notifier's tooltips, as in the macOS program.
            var notifications = new Daldevel.RemoteDesktopManager.Services.UserNotificationService();
            ServiceContainer.Register(typeof(IUserNotificationService), notifications);
            ServiceContainer.Register(typeof(ITrayNotifierService), notifications);
            ServiceContainer.Register(typeof(IClipboardService), new Daldevel.RemoteDesktopManager.Mac.ClipboardService());
            ServiceContainer.Register(typeof(IInstallationPathService), new Daldevel.RemoteDesktopManager.Mac.InstallationPathService());
            ServiceContainer.Register(typeof(IRtfHelperService), new Daldevel.RemoteDesktopManager.Mac.RtfHelperService());
            ServiceContainer.Register(typeof(ITwoFactorService), new Daldevel.RemoteDesktopManager.Mac.TwoFactorService());
            ServiceContainer.Register(typeof(IReportService), new Daldevel.RemoteDesktopManager.Mac.ReportService());
            ServiceContainer.Register(typeof(IConnectionStringService), new Daldevel.RemoteDesktopManager.Mac.ConnectionStringService());
            ServiceContainer.Register(typeof(ITeamPassService), new Daldevel.RemoteDesktopManager.Mac.TeamPassService());
            ServiceContainer.Register(typeof(ILastPassService), new Daldevel.RemoteDesktopManager.Mac.LastPassService());
            ServiceContainer.Register(typeof(IOnePasswordService), new Daldevel.RemoteDesktopManager.Mac.OnePasswordService());
            ServiceContainer.Register(typeof(IStickyPasswordService), new Daldevel.RemoteDesktopManager.Mac.StickyPasswordService());
            ServiceContainer.Register(typeof(IZohoVaultService), new Daldevel.RemoteDesktopManager.Mac.ZohoVaultService());
            ServiceContainer.Register(typeof(IActiveDirectoryService), new Daldevel.RemoteDesktopManager.Mac.ActiveDirectoryService());
            ServiceContainer.Register(typeof(ITunnelblickService), new Daldevel.RemoteDesktopManager.Mac.TunnelblickService());
            BusinessManager.FormatService = new BusinessFormatService();
            BusinessManager.LocalizationService = new BusinessLocalizationService();
            BusinessManager.ProfilerService = new BusinessProfilerService();
            BusinessManager.RepositoryService = new BusinessRepositoryService();
            BusinessManager.SecurityService = new BusinessSecurityService();
            BusinessManager.VariableService = new BusinessVariableService();

            base.OnRegisterServices();

            RegistrationService.IsFreeEdition = true;

            // The options (with the data sources: a first start adds the local one) load once the services are
            // registered, as the macOS start's first phase loads them, before the start reads them.
            OptionManager.LoadOptions();
        }

        public static void Main(string[] args)
        {
            GtkExtras.Init();
            Gtk.Application.Init();

            var client = new LinuxClient();
            if (!client.Initialize(args))
            {
                return;
            }

            var window = new Client.Windows.MainWindow(client.FirstLaunch);
            window.Show();

            Gtk.Application.Run();
        }
    }
}
