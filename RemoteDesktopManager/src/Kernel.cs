/*
 * Static access points to the program's services and components. Each getter asks
 * ServiceContainer.Resolve for the interface it returns and keeps no reference of its own, so the
 * container decides which implementation comes back and whether it is shared. The class holds no
 * mutable state, so reads need no set order among themselves, but every lookup depends on the
 * container having a registration for that type. The connection and encryption services instead
 * forward to BusinessManager and return whatever that manager hands out. Two constants close the
 * class.
 */
namespace Daldevel.RemoteDesktopManager
{
    using Core;
    using Core.Graphics;
    using Services;

    /// <summary>
    /// Being static, the class can't be instantiated or swapped out; to supply a different
    /// implementation of a service, change what ServiceContainer resolves for its interface, not
    /// this class.
    /// </summary>
    public static class Kernel
    {
        #region Services

        /// <summary>
        /// Resolve runs on every read, so two reads in a row make two lookups; code that uses a
        /// service many times in a loop can read it once into a local and reuse that.
        /// </summary>
        public static IActionService ActionService
        {
            get { return ServiceContainer.Resolve<IActionService>(); }
        }

        /// <summary>
        /// What happens when no implementation of the interface is registered, or when a property
        /// is read before registrations are made, is left to ServiceContainer.Resolve; the getter
        /// adds no check, fallback or caching, and the same holds for every getter below.
        /// </summary>
        public static IActiveDirectoryService ActiveDirectoryService
        {
            get { return ServiceContainer.Resolve<IActiveDirectoryService>(); }
        }

        public static IAddOnService AddOnService
        {
            get { return ServiceContainer.Resolve<IAddOnService>(); }
        }

        public static IAdvancedSearchService AdvancedSearchService
        {
            get { return ServiceContainer.Resolve<IAdvancedSearchService>(); }
        }

        public static IApplicationService ApplicationService
        {
            get { return ServiceContainer.Resolve<IApplicationService>(); }
        }

        /// <summary>
        /// LocalLogService and LogService further down resolve two different interfaces, so each is
        /// looked up under its own registration and neither stands in for the other.
        /// </summary>
        public static ILocalLogService LocalLogService
        {
            get { return ServiceContainer.Resolve<ILocalLogService>(); }
        }

        public static IAuthenticationService AuthenticationService
        {
            get { return ServiceContainer.Resolve<IAuthenticationService>(); }
        }

        public static ICertificateService CertificateService
        {
            get { return ServiceContainer.Resolve<ICertificateService>(); }
        }

        public static IClipboardService ClipboardService
        {
            get { return ServiceContainer.Resolve<IClipboardService>(); }
        }

        public static ICloudService CloudService
        {
            get { return ServiceContainer.Resolve<ICloudService>(); }
        }

        public static IConnectionDefinitionService ConnectionDefinitionService
        {
            get { return ServiceContainer.Resolve<IConnectionDefinitionService>(); }
        }

        public static IConnectionOverrideService ConnectionOverrideService
        {
            get { return ServiceContainer.Resolve<IConnectionOverrideService>(); }
        }

        public static IConnectionStatusUIService ConnectionStatusUIService
        {
            get { return ServiceContainer.Resolve<IConnectionStatusUIService>(); }
        }

        public static IConnectionStringService ConnectionStringService
        {
            get { return ServiceContainer.Resolve<IConnectionStringService>(); }
        }

        public static IConnectionTypeService ConnectionTypeService
        {
            get { return ServiceContainer.Resolve<IConnectionTypeService>(); }
        }

        public static IConsoleService ConsoleService
        {
            get { return ServiceContainer.Resolve<IConsoleService>(); }
        }

        /// <summary>
        /// A few properties, such as this one and SyncTypeService, sit out of alphabetical order;
        /// since no getter depends on another, where a property sits in the class has no effect at
        /// run time.
        /// </summary>
        public static IDNSService DNSService
        {
            get { return ServiceContainer.Resolve<IDNSService>(); }
        }

        public static IContactTypeService ContactTypeService
        {
            get { return ServiceContainer.Resolve<IContactTypeService>(); }
        }

        public static ICookiesService CookiesService
        {
            get { return ServiceContainer.Resolve<ICookiesService>(); }
        }

        public static ICustomImageService CustomImageService
        {
            get { return ServiceContainer.Resolve<ICustomImageService>(); }
        }

        public static ICyberArkAimService CyberArkAimService
        {
            get { return ServiceContainer.Resolve<ICyberArkAimService>(); }
        }

        public static ISyncTypeService SyncTypeService
        {
            get { return ServiceContainer.Resolve<ISyncTypeService>(); }
        }

        public static ICountryService CountryService
        {
            get { return ServiceContainer.Resolve<ICountryService>(); }
        }

        public static ICredentialService CredentialService
        {
            get { return ServiceContainer.Resolve<ICredentialService>(); }
        }

        public static IDataEntryConnectionTypeService DataEntryConnectionTypeService
        {
            get { return ServiceContainer.Resolve<IDataEntryConnectionTypeService>(); }
        }

        public static IDataSourceService DataSourceService
        {
            get { return ServiceContainer.Resolve<IDataSourceService>(); }
        }

        public static IDataSourceTypeService DataSourceTypeService
        {
            get { return ServiceContainer.Resolve<IDataSourceTypeService>(); }
        }

        public static IDiagnosticService DiagnosticService
        {
            get { return ServiceContainer.Resolve<IDiagnosticService>(); }
        }

        public static IDocumentTypeService DocumentTypeService
        {
            get { return ServiceContainer.Resolve<IDocumentTypeService>(); }
        }

        public static IDomainService DomainService
        {
            get { return ServiceContainer.Resolve<IDomainService>(); }
        }

        public static IEmbeddedViewService EmbeddedViewService
        {
            get { return ServiceContainer.Resolve<IEmbeddedViewService>(); }
        }

        public static IErrorService ErrorService
        {
            get { return ServiceContainer.Resolve<IErrorService>(); }
        }

        public static IEventService EventService
        {
            get { return ServiceContainer.Resolve<IEventService>(); }
        }

        public static IFileService FileService
        {
            get { return ServiceContainer.Resolve<IFileService>(); }
        }

        public static IGroupConnectionService GroupConnectionService
        {
            get { return ServiceContainer.Resolve<IGroupConnectionService>(); }
        }

        public static IHtmlExportService HtmlExportService
        {
            get { return ServiceContainer.Resolve<IHtmlExportService>(); }
        }

        /// <summary>
        /// ImageService, ImageUtilsService, ImageFactory and BitmapWrapperFactory are four separate
        /// interfaces and four separate lookups; nothing here links them, so a caller must read the
        /// one whose interface has the members it needs.
        /// </summary>
        public static IImageService ImageService
        {
            get { return ServiceContainer.Resolve<IImageService>(); }
        }

        public static IImageUtilsService ImageUtilsService
        {
            get { return ServiceContainer.Resolve<IImageUtilsService>(); }
        }

        public static IImportExportService ImportExportService
        {
            get { return ServiceContainer.Resolve<IImportExportService>(); }
        }

        public static IInstallationPathService InstallationPathService
        {
            get { return ServiceContainer.Resolve<IInstallationPathService>(); }
        }

        public static IKeychainService KeychainService
        {
            get { return ServiceContainer.Resolve<IKeychainService>(); }
        }

        public static IKeywordsService KeywordsService
        {
            get { return ServiceContainer.Resolve<IKeywordsService>(); }
        }

        public static ILastPassService LastPassService
        {
            get { return ServiceContainer.Resolve<ILastPassService>(); }
        }

        public static ILocalizationService LocalizationService
        {
            get { return ServiceContainer.Resolve<ILocalizationService>(); }
        }

        public static ILogService LogService
        {
            get { return ServiceContainer.Resolve<ILogService>(); }
        }

        public static ILockService LockService
        {
            get { return ServiceContainer.Resolve<ILockService>(); }
        }

        public static ILucidService LucidService
        {
            get { return ServiceContainer.Resolve<ILucidService>(); }
        }

        public static IMigrationConnectionService MigrationConnectionService
        {
            get { return ServiceContainer.Resolve<IMigrationConnectionService>(); }
        }

        public static INameIDService NameIDService
        {
            get { return ServiceContainer.Resolve<INameIDService>(); }
        }

        public static INavigationInternalService NavigationInternalService
        {
            get { return ServiceContainer.Resolve<INavigationInternalService>(); }
        }

        public static INetworkService NetworkService
        {
            get { return ServiceContainer.Resolve<INetworkService>(); }
        }

        public static IOnePasswordService OnePasswordService
        {
            get { return ServiceContainer.Resolve<IOnePasswordService>(); }
        }

        public static IOnlineBackupService OnlineBackupService
        {
            get { return ServiceContainer.Resolve<IOnlineBackupService>(); }
        }

        public static IOpenedConnectionService OpenedConnectionService
        {
            get { return ServiceContainer.Resolve<IOpenedConnectionService>(); }
        }

        public static IOptionService OptionService
        {
            get { return ServiceContainer.Resolve<IOptionService>(); }
        }

        public static IPingService PingService
        {
            get { return ServiceContainer.Resolve<IPingService>(); }
        }

        /// <summary>
        /// The property is named PlayList although it resolves IPlayListService; callers reach it
        /// as Kernel.PlayList, so renaming it means updating every caller.
        /// </summary>
        public static IPlayListService PlayList
        {
            get { return ServiceContainer.Resolve<IPlayListService>(); }
        }

        public static IPMProService PMProService
        {
            get { return ServiceContainer.Resolve<IPMProService>(); }
        }

        /// <summary>The business connection service, the same instance BusinessManager hands out.</summary>
        public static Services.BusinessConnectionService ConnectionService => Managers.BusinessManager.ConnectionService;

        /// <summary>The business encryption service, the same instance BusinessManager hands out.</summary>
        public static Services.BusinessEncryptionService EncryptionService => Managers.BusinessManager.EncryptionService;

        /// <summary>
        /// The two BusinessManager forwards just above don't go through the container; from this
        /// getter on, lookups go back to ServiceContainer.Resolve.
        /// </summary>
        public static IPortService PortService
        {
            get { return ServiceContainer.Resolve<IPortService>(); }
        }

        public static IPrivateConnectionService PrivateConnectionService
        {
            get { return ServiceContainer.Resolve<IPrivateConnectionService>(); }
        }

        public static IPrivateKeyService PrivateKeyService
        {
            get { return ServiceContainer.Resolve<IPrivateKeyService>(); }
        }

        public static IProfileService ProfileService
        {
            get { return ServiceContainer.Resolve<IProfileService>(); }
        }

        public static IProxyService ProxyService
        {
            get { return ServiceContainer.Resolve<IProxyService>(); }
        }

        public static IQuickConnectService QuickConnectService
        {
            get { return ServiceContainer.Resolve<IQuickConnectService>(); }
        }

        public static IRDMOService RDMOService
        {
            get { return ServiceContainer.Resolve<IRDMOService>(); }
        }

        public static IRegistrationService RegistrationService
        {
            get { return ServiceContainer.Resolve<IRegistrationService>(); }
        }

        public static IReportService ReportService
        {
            get { return ServiceContainer.Resolve<IReportService>(); }
        }

        /// <summary>
        /// The type is written fully qualified even though Core.Graphics is imported, which binds
        /// both the return type and the lookup key to that namespace's IImageFactory whatever other
        /// imported namespace declares the same name.
        /// </summary>
        public static Core.Graphics.IImageFactory ImageFactory
        {
            get { return ServiceContainer.Resolve<Core.Graphics.IImageFactory>(); }
        }

        public static IRtfHelperService RtfHelperService
        {
            get { return ServiceContainer.Resolve<IRtfHelperService>(); }
        }

        public static IScreenHelperService ScreenHelperService
        {
            get { return ServiceContainer.Resolve<IScreenHelperService>(); }
        }

        public static ISecurityProviderService SecurityProviderService
        {
            get { return ServiceContainer.Resolve<ISecurityProviderService>(); }
        }

        public static ISendKeyService SendKeyService
        {
            get { return ServiceContainer.Resolve<ISendKeyService>(); }
        }

        public static ISessionToolTypeService SessionToolTypeService
        {
            get { return ServiceContainer.Resolve<ISessionToolTypeService>(); }
        }

        public static IStickyPasswordService StickyPasswordService
        {
            get { return ServiceContainer.Resolve<IStickyPasswordService>(); }
        }

        public static ISupportService SupportService
        {
            get { return ServiceContainer.Resolve<ISupportService>(); }
        }

        public static ISystemService SystemService
        {
            get { return ServiceContainer.Resolve<ISystemService>(); }
        }

        public static ITeamPassService TeamPassService
        {
            get { return ServiceContainer.Resolve<ITeamPassService>(); }
        }

        public static ITemplateService TemplateService
        {
            get { return ServiceContainer.Resolve<ITemplateService>(); }
        }

        public static ITerminalService TerminalService
        {
            get { return ServiceContainer.Resolve<ITerminalService>(); }
        }

        public static ITrackingService TrackingService
        {
            get { return ServiceContainer.Resolve<ITrackingService>(); }
        }

        public static ITrayiconService TrayiconService
        {
            get { return ServiceContainer.Resolve<ITrayiconService>(); }
        }

        public static ITunnelblickService TunnelblickService
        {
            get { return ServiceContainer.Resolve<ITunnelblickService>(); }
        }

        public static ITrayNotifierService TrayNotifierService
        {
            get { return ServiceContainer.Resolve<ITrayNotifierService>(); }
        }

        public static ITwoFactorService TwoFactorService
        {
            get { return ServiceContainer.Resolve<ITwoFactorService>(); }
        }

        public static IUIService UIService
        {
            get { return ServiceContainer.Resolve<IUIService>(); }
        }

        public static IUnsafeEncryptionService UnsafeEncryptionService
        {
            get { return ServiceContainer.Resolve<IUnsafeEncryptionService>(); }
        }

        public static IUpdateService UpdateService
        {
            get { return ServiceContainer.Resolve<IUpdateService>(); }
        }

        public static IUserNotificationService UserNotificationService
        {
            get { return ServiceContainer.Resolve<IUserNotificationService>(); }
        }

        public static IVPNService VPNService
        {
            get { return ServiceContainer.Resolve<IVPNService>(); }
        }

        public static IWebBrowserService WebBrowserService
        {
            get { return ServiceContainer.Resolve<IWebBrowserService>(); }
        }

        public static IZohoVaultService ZohoVaultService
        {
            get { return ServiceContainer.Resolve<IZohoVaultService>(); }
        }

        #endregion Services
        #region Components

        /// <summary>
        /// The Components region uses the same Resolve pattern as the services above; regions have
        /// no effect on compiled code, so the split only groups the factories and the RDP service
        /// for readers.
        /// </summary>
        public static IBitmapWrapperFactory BitmapWrapperFactory
        {
            get { return ServiceContainer.Resolve<IBitmapWrapperFactory>(); }
        }

        public static IConnectorFactory ConnectorFactory
        {
            get { return ServiceContainer.Resolve<IConnectorFactory>(); }
        }

        /// <summary>
        /// Named like a service but grouped with the components; it is resolved exactly like every
        /// other getter here.
        /// </summary>
        public static IRDPService RDPService
        {
            get { return ServiceContainer.Resolve<IRDPService>(); }
        }

        public static IVPNOpenerFactory VPNOpenerFactory
        {
            get { return ServiceContainer.Resolve<IVPNOpenerFactory>(); }
        }

        #endregion Components

        #region Constants

        /// <summary>
        /// The text a shared passphrase encrypts into its validation stamp, and the text of the stamp's hash. The
        /// values of the shipped program are not part of the source: these stand in for them (stamps made with other
        /// values don't validate here).
        /// </summary>
        public const string PassphraseValidationRootString = "PASSPHRASE_VALIDATION_ROOT_STRING_PLACEHOLDER";

        /// <summary>
        /// As a public const, its value is copied into every assembly compiled against it, so
        /// changing it only reaches callers that are rebuilt.
        /// </summary>
        public const string VersionKeyString = "VERSION_KEY_STRING_PLACEHOLDER";

        #endregion Constants
    }
}
