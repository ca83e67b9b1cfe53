/*
 * Holds the settings used to open a PowerShell runspace: host, credentials, port, configuration
 * name, run mode, scheme, certificate checks and CredSSP. A new instance starts with the https
 * scheme and Port set to DefaultPort.
 */
namespace Daldevel.RemoteDesktopManager.Business.PowerShellRun
{
    public class PowerShellRunspaceExecutionContext
    {
        public const int DefaultPort = -1;

        public string scheme;

        public PowerShellRunspaceExecutionContext()
        {
            this.Scheme = "https";
            this.Port = DefaultPort;
        }

        public string Hostname { get; set; }
        public string Password { get; set; }
        public int Port { get; set; }
        public string PSConfigName { get; set; }
        public PowerShellRunspaceMode RunMode { get; set; }

        public string Scheme
        {
            get { return scheme; }
            set
            {
                // The setter replaces any value other than exactly "http" or "https" with "https".
                // The check is case-sensitive and also catches null.
                if (value != "http" && value != "https")
                {
                    scheme = "https";
                }
                else
                {
                    scheme = value;
                }
            }
        }

        public bool SkipCACheck { get; set; }
        public bool SkipCNCheck { get; set; }
        public bool SkipRevocationCheck { get; set; }
        public bool UseCredSSP { get; set; }
        public string Username { get; set; }
    }
}
