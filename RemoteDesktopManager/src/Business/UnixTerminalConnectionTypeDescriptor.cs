/*
 * Describes an embedded terminal connection type that cannot run externally and takes no
 * credentials, whether entered directly or from the credential repository. It overrides no host or
 * credential accessors.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class UnixTerminalConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public UnixTerminalConnectionTypeDescriptor()
            : base(BusinessResources.ConnectionType_UnixTerminal, ConnectionType.UnixTerminal, SvgNames.CommandLine)
        {
            this.ConnectionCategory = ConnectionCategory.Terminal;
            this.SupportExternal = false;
            this.SupportEmbedded = true;
            this.SupportCredentials = false;
            this.SupportCredentialRepository = false;
        }
    }
}
