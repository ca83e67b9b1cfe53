using System.Security;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The credentials stored for a data source's PowerShell (custom credentials) connection.
    /// </summary>
    public class DataSourcePowerShellCredentials
    {
        public SecureString Password { get; set; }

        public string UserName { get; set; }
    }
}
