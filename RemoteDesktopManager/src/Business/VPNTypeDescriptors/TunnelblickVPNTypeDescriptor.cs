/*
 * Describes the Tunnelblick VPN application as an external type backed by the shared fields of
 * connection.VPN. The host is Name, and the credentials are Domain, Password and UserName. Opened
 * connections are never reported, so running sessions cannot be found from the process list.
 * Getters return null for a null connection, and setters ignore one.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class TunnelblickVPNTypeDescriptor : VPNTypeDescriptor
    {
        public TunnelblickVPNTypeDescriptor() : base(BusinessResources.VPNApplication_Tunnelblick, SvgNames.Tunnelblick)
        {
            Category = VPNTypeCategory.External;
        }

        public override VPNApplication Application => VPNApplication.Tunnelblick;

        public override bool SupportCredentials => true;

        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            // Tunnelblick VPN operates without a linked processed.
            return Array.Empty<OpenedConnection>();
        }
        /// <summary>
        /// Returns null for a null connection; otherwise it returns the shared VPN Domain.
        /// </summary>
        public override string GetDomain(Connection connection)
        {
            VPNConnection vpn = connection?.VPN;
            return vpn?.Domain;
        }

        /// <summary>
        /// The host is the VPN's Name field. That is the same field the Microsoft descriptor uses
        /// as host for predefined entries.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            return connection?.VPN.Name;
        }

        public override string GetPassword(Connection connection)
        {
            return connection?.VPN.Password;
        }

        public override string GetUserName(Connection connection)
        {
            return connection?.VPN.UserName;
        }

        public override void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Domain = domain;
        }

        /// <summary>
        /// Overwrites VPN.Name, so the host and the VPN's name are one value for this type.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Name = host;
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.Password = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }

            connection.VPN.UserName = userName;
        }

    }
}
