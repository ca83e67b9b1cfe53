/*
 * Holds one static instance per business service and hands it out through properties. Most getters
 * build a default implementation when their field is null and keep it for later reads, while the
 * setters let other code install a different instance. A replacement set before the first read
 * means the default is never built. A replacement set later only affects later reads; references
 * already taken keep the old instance. Setting null on a lazy property makes the next read build a
 * new default.
 */
using System.Diagnostics.CodeAnalysis;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Services;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Lazy, process-wide access to the business services; each is created on first read and reused
    /// afterwards.
    /// </summary>
    public static class BusinessManager
    {
        /// <summary>
        /// Backing fields for the lazy properties; null means not yet built or cleared by a setter,
        /// and the next getter call fills it.
        /// </summary>
        private static IBusinessAddOnService _addOnService;
        private static IBusinessApplicationService _applicationServie;
        private static IBusinessCertificateService _certificateService;
        private static BusinessConnectionService _connectionService;
        private static BusinessDataSourceService _dataSourceService;
        private static BusinessEncryptionService _encryptionService;
        private static BusinessFormatService _formatService;
        private static BusinessHelperService _helperService;
        private static BusinessImageService _imageService;
        private static BusinessLocalizationService _localizationService;
        private static BusinessLogService _logService;
        private static BusinessOptionService _optionService;
        private static IBusinessProfilerService _profilerService;
        private static IBusinessRepositoryService _repositoryService;
        private static BusinessSecurityService _securityService;
        private static BusinessUIServiceBase _uiService;
        private static IBusinessVariableService _variableService;
        private static IBusinessSecurityProviderService _securityProviderService;

        public static IBusinessAddOnService AddOnService
        {
            // The getters take no lock, so two threads reading at once on first access can each
            // build an instance, with only one kept.
            set { _addOnService = value; }
            // The assignment inside ?? stores the new instance and yields it, so the first read
            // both creates and returns the same object that later reads get.
            get { return _addOnService ?? (_addOnService = new BusinessAddOnService()); }
        }

        public static IBusinessApplicationService ApplicationService
        {
            set { _applicationServie = value; }
            // Built as BusinessApplicationService unless a setter has already installed another
            // IBusinessApplicationService.
            get { return _applicationServie ?? (_applicationServie = new BusinessApplicationService()); }
        }

        public static IBusinessCertificateService CertificateService
        {
            set { _certificateService = value; }
            get { return _certificateService ?? (_certificateService = new BusinessCertificateService()); }
        }

        /// <summary>
        /// Typed by the concrete class rather than an interface, so a replacement must be
        /// BusinessConnectionService or a subclass of it.
        /// </summary>
        public static BusinessConnectionService ConnectionService
        {
            set { _connectionService = value; }
            get { return _connectionService ?? (_connectionService = new BusinessConnectionService()); }
        }

        public static BusinessDataSourceService DataSourceService
        {
            set { _dataSourceService = value; }
            get { return _dataSourceService ?? (_dataSourceService = new BusinessDataSourceService()); }
        }

        public static BusinessEncryptionService EncryptionService
        {
            set { _encryptionService = value; }
            get { return _encryptionService ?? (_encryptionService = new BusinessEncryptionService()); }
        }

        public static BusinessFormatService FormatService
        {
            set { _formatService = value; }
            get { return _formatService ?? (_formatService = new BusinessFormatService()); }
        }

        public static BusinessHelperService HelperService
        {
            // There is no setter, so the helper service cannot be replaced from outside; the
            // lazily built instance is the only one.
            get { return _helperService ?? (_helperService = new BusinessHelperService()); }
        }

        public static BusinessImageService ImageService
        {
            set { _imageService = value; }
            get { return _imageService ?? (_imageService = new BusinessImageService()); }
        }

        public static BusinessLocalizationService LocalizationService
        {
            set { _localizationService = value; }
            get { return _localizationService ?? (_localizationService = new BusinessLocalizationService()); }
        }

        public static BusinessLogService LogService
        {
            set { _logService = value; }
            get { return _logService ?? (_logService = new BusinessLogService()); }
        }

        public static BusinessOptionService OptionService
        {
            set { _optionService = value; }
            get { return _optionService ?? (_optionService = new BusinessOptionService()); }
        }

        public static IBusinessProfilerService ProfilerService
        {
            set { _profilerService = value; }
            // The profiler is exposed through its interface, so any IBusinessProfilerService can
            // stand in for the default BusinessProfilerService.
            get { return _profilerService ?? (_profilerService = new BusinessProfilerService()); }
        }

        public static IBusinessRepositoryService RepositoryService
        {
            set { _repositoryService = value; }
            get { return _repositoryService ?? (_repositoryService = new BusinessRepositoryService()); }
        }

        /// <summary>
        /// The security provider is never created here; it stays null until set from outside, and
        /// the setter replaces any earlier value.
        /// </summary>
        public static IBusinessSecurityProviderService SecurityProviderService
        {
            set
            {
                // Plain assignment with no checks; null is accepted and simply clears the provider
                // again.
                _securityProviderService = value;
            }
            // Unlike the properties above, this read never builds a default, so callers must
            // handle null until something has been set.
            get { return _securityProviderService; }
        }

        /// <summary>
        /// Like the security provider, these five are only set from outside (the front end's
        /// ServiceInitializer) and stay null until then.
        /// </summary>
        public static IBusinessKeychainService KeychainService { get; set; }

        /// <summary>
        /// Auto-property with a public setter; any later assignment silently replaces the earlier
        /// service.
        /// </summary>
        public static IBusinessLinuxCredentialService LinuxCredentialService { get; set; }

        public static IBusinessOpenedConnectionService OpenedConnectionService { get; set; }

        public static IBusinessSecurityScoreService SecurityScoreService { get; set; }

        public static IBusinessSupportService SupportService { get; set; }

        public static BusinessSecurityService SecurityService
        {
            set { _securityService = value; }
            // Security service follows the lazy pattern, so it is available even when the security
            // provider above is still null.
            get { return _securityService ?? (_securityService = new BusinessSecurityService()); }
        }

        public static BusinessUIServiceBase UIService
        {
            set { _uiService = value; }
            // The property type is the base class, while the default built here is
            // BusinessUIService; a setter can install any other subclass.
            get { return _uiService ?? (_uiService = new BusinessUIService()); }
        }

        public static IBusinessVariableService VariableService
        {
            set { _variableService = value; }
            // Variable service defaults to BusinessVariableService on first read when nothing was
            // set.
            get { return _variableService ?? (_variableService = new BusinessVariableService()); }
        }

        /// <summary>
        /// These overloads only pass through to BusinessHelper, keeping one entry point for
        /// reflection-style property access.
        /// </summary>
        public static object GetProperty(object source, string containerName, string propertyName)
        {
            // The result is whatever BusinessHelper returns for the container and property names;
            // nothing is added or checked here.
            return BusinessHelper.GetProperty(source, containerName, propertyName);
        }

        public static bool SetProperty(object source, string propertyName, object value)
        {
            // This overload has no container name and hands the source, name and value straight to
            // BusinessHelper, returning its bool.
            return BusinessHelper.SetProperty(source, propertyName, value);
        }

        public static bool SetProperty(object source, string containerName, string propertyName, object value)
        {
            // The container-aware overload forwards all four arguments unchanged and returns the
            // helper's bool result.
            return BusinessHelper.SetProperty(source, containerName, propertyName, value);
        }
    }
}
