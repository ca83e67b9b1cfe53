/*
 * Describes the proxy tunnel VPN application as an external type whose settings live in
 * connection.ProxyTunnel rather than connection.VPN. Host, user name and password map to
 * ProxyHost, Username and Password there. The type supports a dynamic port, which is written into
 * LocalPort. It reports no opened connections.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class ProxyTunnelVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ProxyTunnelVPNTypeDescriptor() : base(BusinessResources.VPNApplication_ProxyTunnel, SvgNames.ProxyTunnel)
        {
            Category = VPNTypeCategory.External;
            // Host repository support is taken from HostTypeManager.IsRepositorySupported at
            // construction.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }
        public override VPNApplication Application => VPNApplication.ProxyTunnel;

        public override bool SupportCredentials => true;

        /// <summary>
        /// Enabled so that SetDynamicPort is meaningful for this type.
        /// </summary>
        public override bool SupportDynamicPort => true;

        public override string GetHost(Connection connection)
        {
            return connection?.ProxyTunnel.ProxyHost;
        }

        /// <summary>
        /// Always returns an empty array and ignores processesCached, so no running proxy tunnel is
        /// ever reported as opened.
        /// </summary>
        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            return Array.Empty<OpenedConnection>();
        }

        public override string GetPassword(Connection connection)
        {
            return connection?.ProxyTunnel.Password;
        }

        public override string GetUserName(Connection connection)
        {
            return connection?.ProxyTunnel.Username;
        }

        /// <summary>
        /// A port of zero or less is ignored. For example, 0 leaves LocalPort at its previous
        /// value, while 8080 becomes the new LocalPort.
        /// </summary>
        public override void SetDynamicPort(Connection vpn, int port) 
        {
            if (port <= 0)
            {
                return;
            }

            vpn.ProxyTunnel.LocalPort = port;
        }

        /// <summary>
        /// A null connection is ignored; otherwise the host replaces ProxyHost, which GetHost reads
        /// back.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.ProxyTunnel.ProxyHost = host;
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.ProxyTunnel.Password = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.ProxyTunnel.Username = userName;
        }

    }
}
