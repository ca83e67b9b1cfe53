using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// The command line kind: the session tools and scripts run their generated command through its connector.
    /// </summary>
    public class CommandLineConnectionTypeDescriptor : ConnectionTypeDescriptor
    {
        public CommandLineConnectionTypeDescriptor() : base(UIResources.lblCommandLine, ConnectionType.CommandLine, SvgNames.CommandLine)
        {
        }
    }
}
