/*
 * Describes the Microsoft VPN application as an external type whose credentials are the shared
 * Domain, Password and UserName fields of connection.VPN. The host is worked out from
 * MicrosoftVPNType. For a predefined entry the host is the VPN's Name. For any other type it is
 * MicrosoftVPNServerAddress, with Name as the fallback when that address is empty. GetHost and
 * SetHost branch on the same field, so changing that type changes which field a host edit lands
 * in. Opened connections are never reported.
 */
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.VPNOpeners;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    public class MicrosoftVPNTypeDescriptor : VPNTypeDescriptor
    {
        public MicrosoftVPNTypeDescriptor() : base(BusinessResources.VPNApplication_Microsoft, SvgNames.MicrosoftVPN)
        {
            Category = VPNTypeCategory.External;
            // Host repository support is taken from HostTypeManager.IsRepositorySupported at
            // construction.
            SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }
        public override VPNApplication Application => VPNApplication.Microsoft;
        public override string GetDomain(Connection connection)
        {
            return connection?.VPN.Domain;
        }

        public override string GetHost(Connection connection)
        {
            var vpn = connection?.VPN;
            if (vpn == null)
            {
                return null;
            }
            
            // Example: with a non-predefined type, an empty server address and Name "Office", the
            // result is "Office"; once the address is "hostA", the result is "hostA".
            if (vpn.MicrosoftVPNType != MicrosoftVPNType.Predefined)
            {
                return string.IsNullOrEmpty(vpn.MicrosoftVPNServerAddress) ? vpn.Name :  vpn.MicrosoftVPNServerAddress;
            }

            return vpn.Name;
        }

        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            // Microsoft Windows VPN client operates under the wininit.exe process, creating issues with obtaining
            // correct information from the processes list.  Simply return an empty array of processes.
            return Array.Empty<OpenedConnection>();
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
        /// Mirrors GetHost: a predefined type writes Name, and any other type writes
        /// MicrosoftVPNServerAddress. Setting a null or empty host on a non-predefined type makes
        /// GetHost fall back to Name.
        /// </summary>
        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            var vpn = connection.VPN;

            if (vpn.MicrosoftVPNType == MicrosoftVPNType.Predefined)
            {
                vpn.Name = host;
            }
            else
            {
                vpn.MicrosoftVPNServerAddress = host;
            }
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

        public override bool SupportCredentials => true;

    }
}
