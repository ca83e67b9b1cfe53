/*
 * Describes the SSH native VPN type. It gives fixed metadata and images, says credentials and a
 * dynamic port are supported, and creates a VPNSSHNativeOpener. Host, user name, password and
 * dynamic port are all read from or written to one TerminalConnection on the connection.
 * GetOpenedConnections reports no sessions for this type.
 */
using System.Diagnostics;
using System.Drawing.Design;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class SSHNativeVPNTypeDescriptor : VPNTypeDescriptor
    {
        public SSHNativeVPNTypeDescriptor() : base()
        {

        }

        public override VPNApplication Application => VPNApplication.SSHNative;

        public override Core.Graphics.IImage LargeImage => ImageResources.VPNSshLarge;

        public override string Name => BusinessResources.VPNApplication_SSHNative;

        public override Core.Graphics.IImage SmallImage => ImageResources.VPNSshSmall;

        public override bool SupportCredentials => true;

        public override bool SupportDynamicPort => true;

        public override VPNOpener CreateOpener()
        {
            return new VPNSSHNativeOpener();
        }

        /// <summary>
        /// A null connection gives null. Otherwise the host comes from whichever terminal
        /// GetTerminalConnection picks.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            if (connection == null)
                return null;

            return GetTerminalConnection(connection).Host;
        }
        /// <summary>
        /// Always returns an empty array, whatever processes are passed.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(Process[] processes = null)
        {
            return new OpenedConnection[0];
        }
        public override string GetPassword(Connection connection)
        {
            return connection == null ? null : GetTerminalConnection(connection).Password;
        }
        public override string GetUserName(Connection connection)
        {
            return connection == null ? null : GetTerminalConnection(connection).Username;
        }

        /// <summary>
        /// A port of zero or less does nothing, and so does a terminal without port forwards. Only
        /// the first forward's source port changes: port 8080 with two forwards sets forward [0]
        /// and leaves [1] alone.
        /// </summary>
        public override void SetDynamicPort(Connection vpn, int port)
        {
            if (port <= 0)
                return;

            // This uses the same terminal that the getters and setters pick.
            TerminalConnection terminal = GetTerminalConnection(vpn);
            if (ArrayUtils.IsNullOrEmpty(terminal.PortForwards))
                return;

            terminal.PortForwards[0].SourcePort = port;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
                return;
            GetTerminalConnection(connection).Host = host;
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
                return;
            GetTerminalConnection(connection).Password = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
                return;
            GetTerminalConnection(connection).Username = userName;
        }

        /// <summary>
        /// Returns Terminal when c.VPN.UseUnifiedVPN is true and TerminalMac otherwise. Every
        /// getter and setter goes through here, so a value written is read back from the same
        /// object.
        /// </summary>
        private TerminalConnection GetTerminalConnection(Connection c)
        {
            return c.VPN.UseUnifiedVPN ? c.Terminal : c.TerminalMac;
        }
    }
}
