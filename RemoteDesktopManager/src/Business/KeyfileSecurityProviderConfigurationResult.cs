using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>A configured key file provider: the key file written, whose key opens the master key at once.</summary>
    public class KeyfileSecurityProviderConfigurationResult : SecurityProviderConfigurationResult
    {
        public KeyfileSecurityProviderConfigurationResult(IConnectionDataSource dataSource, string filePath, string configuration)
            : base(dataSource, true, configuration)
        {
            this.FilePath = filePath;
        }

        public string FilePath { get; }
    }
}
