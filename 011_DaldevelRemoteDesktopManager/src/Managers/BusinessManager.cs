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
        private static BusinessAddOnService _addOnService;
        private static BusinessApplicationService _applicationServie;
        private static BusinessCertificateService _certificateService;
        private static BusinessConnectionService _connectionService;
        private static BusinessDataSourceService _dataSourceService;
        private static BusinessEncryptionService _encryptionService;
        private static BusinessFormatService _formatService;
        private static BusinessHelperService _helperService;
        private static BusinessImageService _imageService;
        private static BusinessLocalizationService _localizationService;
        private static BusinessLogService _logService;
        private static BusinessOptionService _optionService;
        private static BusinessProfilerService _profilerService;
        private static BusinessRepositoryService _repositoryService;
        private static BusinessSecurityService _securityService;
        private static BusinessUIService _uiService;
        private static BusinessVariableService _variableService;
        private static IBusinessSecurityProviderService _securityProviderService;

        public static BusinessAddOnService AddOnService
        {
            // The getters take no lock, so two threads reading at once on first access can each
            // build an instance, with only one kept.
            get { return _addOnService ?? (_addOnService = new BusinessAddOnService()); }
        }

        public static BusinessApplicationService ApplicationService
        {
            get { return _applicationServie ?? (_applicationServie = new BusinessApplicationService()); }
        }

        public static BusinessCertificateService CertificateService
        {
            get { return _certificateService ?? (_certificateService = new BusinessCertificateService()); }
        }

        public static BusinessConnectionService ConnectionService
        {
            get { return _connectionService ?? (_connectionService = new BusinessConnectionService()); }
        }

        public static BusinessDataSourceService DataSourceService
        {
            get { return _dataSourceService ?? (_dataSourceService = new BusinessDataSourceService()); }
        }

        public static BusinessEncryptionService EncryptionService
        {
            get { return _encryptionService ?? (_encryptionService = new BusinessEncryptionService()); }
        }

        public static BusinessFormatService FormatService
        {
            get { return _formatService ?? (_formatService = new BusinessFormatService()); }
        }

        public static BusinessHelperService HelperService
        {
            get { return _helperService ?? (_helperService = new BusinessHelperService()); }
        }

        public static BusinessImageService ImageService
        {
            get { return _imageService ?? (_imageService = new BusinessImageService()); }
        }

        public static BusinessLocalizationService LocalizationService
        {
            get { return _localizationService ?? (_localizationService = new BusinessLocalizationService()); }
        }

        public static BusinessLogService LogService
        {
            get { return _logService ?? (_logService = new BusinessLogService()); }
        }

        public static BusinessOptionService OptionService
        {
            get { return _optionService ?? (_optionService = new BusinessOptionService()); }
        }

        public static BusinessProfilerService ProfilerService
        {
            get { return _profilerService ?? (_profilerService = new BusinessProfilerService()); }
        }

        public static BusinessRepositoryService RepositoryService
        {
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
                _securityProviderService = value;
            }
            get { return _securityProviderService; }
        }

        public static BusinessSecurityService SecurityService
        {
            get { return _securityService ?? (_securityService = new BusinessSecurityService()); }
        }

        public static BusinessUIService UIService
        {
            get { return _uiService ?? (_uiService = new BusinessUIService()); }
        }

        public static BusinessVariableService VariableService
        {
            get { return _variableService ?? (_variableService = new BusinessVariableService()); }
        }

        /// <summary>
        /// These overloads only pass through to BusinessHelper, keeping one entry point for
        /// reflection-style property access.
        /// </summary>
        public static object GetProperty(object source, string containerName, string propertyName)
        {
            return BusinessHelper.GetProperty(source, containerName, propertyName);
        }

        public static bool SetProperty(object source, string propertyName, object value)
        {
            return BusinessHelper.SetProperty(source, propertyName, value);
        }

        public static bool SetProperty(object source, string containerName, string propertyName, object value)
        {
            return BusinessHelper.SetProperty(source, containerName, propertyName, value);
        }
    }
}
