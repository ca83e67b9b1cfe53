using System;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The host, credential and system views of an entry: each kind keeps these in its own settings, so they are
    /// read and written through the connection type service, which asks the kind's descriptor.
    /// </summary>
    public partial class Connection
    {
        /// <summary>
        /// The host as the entry itself stores it, for when no connection type service is there to ask.
        /// </summary>
        public string GetHost() => Url;

        /// <summary>
        /// The host as the kind shows it, with its variables resolved when <paramref name="resolve"/> is set.
        /// </summary>
        public string GetHost(bool resolve, Managers.ConnectionEngine engine) => ConnectionTypeService.GetHost(this, resolve);

        private string _HostExtended() => ConnectionTypeService.GetHostExtended(this);

        private string _HostFull() => ConnectionTypeService.GetHostFull(this);

        private void _HostFull(string value) => ConnectionTypeService.SetHostFull(this, value);

        private bool _HostHasPromptForCredentials() => ConnectionTypeService.GetHostHasPromptForCredentials(this);

        private string _HostPassword(bool resolving) => ConnectionTypeService.GetHostPassword(this, resolving ? CredentialResolveMode.Resolve : CredentialResolveMode.NotResolve);

        private void _HostPassword(string value) => ConnectionTypeService.SetHostPassword(this, value);

        private int _HostPort() => ConnectionTypeService.GetHostPort(this);

        private void _HostPort(int value) => ConnectionTypeService.SetHostPort(this, value);

        private string _HostUrl() => ConnectionTypeService.GetHostUrl(this);

        private void _HostUrl(string value) => ConnectionTypeService.SetHostUrl(this, value);

        private string _HostUrlMain() => ConnectionTypeService.GetHostUrlMain(this);

        private string _HostUserName(bool resolving) => ConnectionTypeService.GetHostUserName(this, resolving);

        private void _HostUserName(string value) => ConnectionTypeService.SetHostUserName(this, value);

        private string _HostWithPort() => ConnectionTypeService.GetHostWithPort(this);

        private void _HostWithPort(string value) => ConnectionTypeService.SetHostWithPort(this, value);

        private bool _IsLinux() => _GetOSType() == OSType.Linux;

        private bool _IsMac() => _GetOSType() == OSType.Mac;

        private bool _IsWindows() => _GetOSType() == OSType.Windows;

        /// <summary>
        /// From the system recorded for the host, else the kind's default one: Unknown when neither names a known one.
        /// </summary>
        private OSType _GetOSType()
        {
            string os = metaInformation != null && !string.IsNullOrEmpty(metaInformation.OS) ? metaInformation.OS : DefaultOS;
            if (string.IsNullOrEmpty(os))
            {
                return OSType.Unknown;
            }

            if (os.Contains("windows", StringComparison.OrdinalIgnoreCase))
            {
                return OSType.Windows;
            }

            if (os.Contains("mac", StringComparison.OrdinalIgnoreCase) || os.Contains("os x", StringComparison.OrdinalIgnoreCase))
            {
                return OSType.Mac;
            }

            if (os.Contains("linux", StringComparison.OrdinalIgnoreCase))
            {
                return OSType.Linux;
            }

            return os.Contains("unix", StringComparison.OrdinalIgnoreCase) ? OSType.Unix : OSType.Unknown;
        }
    }
}
