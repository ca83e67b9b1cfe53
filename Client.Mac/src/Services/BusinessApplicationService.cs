using Daldevel.RemoteDesktopManager.Business;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    //
    // Summary:
    //     Portable Class Library implementation of IApplicationService.
    //     This implementation use Daldevel.RemoteDesktopManager.Managers namepsace. Any
    //     change to this class must stay inline with the Windows implementated for of Daldevel.RemoteDesktopManager.Services.IApplicationService.
    class BusinessApplicationService : IBusinessApplicationService
    {
        //
        // Summary:
        //     Name of the application
        public string ApplicationName => ApplicationManager.ApplicationName;

        //
        // Summary:
        //     Registry path of the application for configuration
        public string RegistryApplicationPath => ApplicationManager.Descriptor.RegistryApplicationPath;

        //
        // Summary:
        //     Registry path of the application for policy population
        public string RegistryPolicyPath => ApplicationManager.Descriptor.RegistryPolicyPath;

        //
        // Summary:
        //     Application reference the computer to be a for development. This information
        //     can be use when we update the product.
        public bool IsDevelopmentComputer => SystemService.IsDevelopmentComputer;

        //
        // Summary:
        //     Brings back a value indicating whether the internet connection is active.
        public bool IsInternetConnected => NetworkHelper.IsInternetConnected;

        //
        // Summary:
        //     Brings back policy information that has been cashed since the last sync.
        public PolicyInformation Policy => PolicyManager.Policy;

        //
        // Summary:
        //     Temporary directory
        public string TempDirectory => FileManager.TempDirectory;

        //
        // Summary:
        //     Get installation paths information of a product
        //
        // Parameters:
        //   installationPathInfo:
        //     Installation path information
        //
        //   fullPath:
        //     True to retrieve all the installation path. False to retrieve just the installation
        //     path or the default path
        //
        //   withDefault:
        //     True to include the default one, False to retrieve just the installation path
        //
        // Returns:
        //     Information
        //
        // Remarks:
        //     Value are fetch from Registry and only fetch on Windows. Other necessary verification
        //     are done to assure that the value is correct
        public string[] GetInstallationPaths(InstallationPathInfo installationPathInfo, bool fullPath, bool withDefault)
        {
            // Forwards to the installation path manager, which owns the registry lookups and
            // checks noted above.
            return InstallationPathManager.GetPaths(installationPathInfo, fullPath, withDefault);
        }

        //
        // Summary:
        //     Get installation paths information of a product
        //
        // Parameters:
        //   name:
        //     Installation path name
        //
        //   fullPath:
        //     True to retrieve all the installation path. False to retrieve just the installation
        //     path or the default path
        //
        //   withDefault:
        //     True to include the default one, False to retrieve just the installation path
        //
        // Returns:
        //     Information
        //
        // Remarks:
        //     Value are fetch from Registry and only fetch on Windows. Other necessary verification
        //     are done to assure that the value is correct
        public string[] GetInstallationPaths(string name, bool fullPath, bool withDefault)
        {
            // Same as the overload above but picks the product by name.
            return InstallationPathManager.GetPaths(name, fullPath, withDefault);
        }
    }
}
