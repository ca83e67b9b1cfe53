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

        /// <summary>
        /// The host typed on the kind's page, kept in its Cmd settings.
        /// </summary>
        public override string GetHost(Connection connection) => connection?.Cmd.Host;

        public override void SetHost(Connection connection, string host) => connection.Cmd.Host = host;
    }
}
