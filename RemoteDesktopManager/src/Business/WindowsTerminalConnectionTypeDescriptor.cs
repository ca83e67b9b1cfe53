/*
 * Describes the Windows Terminal connection type as a command-line entry that can open externally
 * or embedded. It takes no credentials, either stored directly on the entry or drawn from a
 * credential repository.
 */
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class WindowsTerminalConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public WindowsTerminalConnectionTypeDescriptor() : base(BusinessResources.ConnectionType_WindowsTerminal, ConnectionType.WindowsTerminal, SvgNames.WindowsTerminal)
        {
            ConnectionCategory = ConnectionCategory.CommandLine;

            SupportExternal = true;
            SupportEmbedded = true;
            SupportCredentials = false;
            SupportCredentialRepository = false;
        }
    }
}
