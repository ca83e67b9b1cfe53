/*
 * Maps each VPN application to a descriptor that tells the rest of the program what an entry of
 * that type supports and where its host, user name, password and domain live on a Connection. Each
 * class passes a display name and icon to the base constructor, sets a category, and overrides
 * Application plus the Support and Existing flags. The Get and Set overrides read and write a
 * different store for each type: the generic VPN settings, the Cisco-specific fields, the
 * AzureBastion settings or the entry itself. Some overrides drop writes or return null instead.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Managers;
using System.Diagnostics;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors
{
    /// <summary>
    /// Native descriptor for the Apple VPN application. Host, user name, password and domain all go
    /// to the generic fields of connection.VPN, the same fields the Custom descriptor uses.
    /// </summary>
    public class AppleVPNTypeDescriptor : VPNTypeDescriptor
    {
        public AppleVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_Apple, SvgNames.AppleVPN)
        {
            this.Category = VPNTypeCategory.NativeVPN;
            // Whether a host can come from a repository is taken from
            // HostTypeManager.IsRepositorySupported when the descriptor is built.
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override VPNApplication Application => VPNApplication.Apple;

        public override bool SupportCredentials => true;

        public override string GetDomain(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            // The null-conditional also yields null when the entry has no VPN settings object, so
            // a null domain means either no connection or no VPN settings.
            return connection.VPN?.Domain;
        }

        public override string GetHost(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            // The VPN Name field serves as the host, so SetHost and GetHost round-trip through it.
            return connection.VPN.Name;
        }

        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            // The processesCached argument is not used and an empty array is returned, so no open
            // connections are ever reported for this type.
            return new OpenedConnection[0];
        }

        public override string GetPassword(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.Password;
        }

        public override string GetUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.UserName;
        }

        public override void SetDomain(Connection connection, string domain)
        {
            // A null connection turns each setter here into a silent no-op rather than an error.
            if (connection == null)
            {
                return;
            }
            connection.VPN.Domain = domain;
        }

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

    /// <summary>
    /// Cloud descriptor that keeps its host and login hint in connection.AzureBastion. It takes no
    /// credentials, cannot be opened or closed as a VPN, allows opening without the VPN and
    /// supports a dynamic port.
    /// </summary>
    public class AzureBastionVPNTypeDescriptor : VPNTypeDescriptor
    {
        public AzureBastionVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_AzureBastion, SvgNames.Azure)
        {
            Category = VPNTypeCategory.Cloud;
        }

        public override VPNApplication Application => VPNApplication.AzureBastion;

        public override bool SupportCredentials => false;

        public override bool SupportDynamicPort => true;

        public override bool SupportOpenWithoutVPN => true;

        public override bool SupportVPNClose => false;

        public override bool SupportVPNOpen => false;

        /// <summary>
        /// The host typed on the type's page, kept in the entry's AzureBastion settings.
        /// </summary>
        public override string GetHost(Connection connection)
        {
            // Returns null for a null connection through the null-conditional.
            return connection?.AzureBastion.Host;
        }

        public override void SetHost(Connection connection, string host)
        {
            if (connection == null)
            {
                return;
            }

            connection.AzureBastion.Host = host;
        }

        public override void SetDynamicPort(Connection vpn, int port)
        {
            // The port is written to the entry's own HostPort, not to the AzureBastion settings.
            vpn.HostPort = port;
        }

        /// <summary>
        /// Passwords are discarded, in line with SupportCredentials being false.
        /// </summary>
        public override void SetPassword(Connection connection, string password)
        {
        }

        public override void SetUserName(Connection connection, string userName)
        {
            // The user name is stored as the Bastion login hint rather than as a credential.
            connection.AzureBastion.LoginHint = userName;
        }
    }

    /// <summary>
    /// Built-in descriptor whose user name and password live in the dedicated CiscoUserName and
    /// CiscoPassword fields of connection.VPN, separate from the generic VPN credentials used by
    /// the Apple and Custom descriptors.
    /// </summary>
    public class CiscoVPNTypeDescriptor : VPNTypeDescriptor
    {
        public CiscoVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_Cisco, SvgNames.Cisco)
        {
            this.Category = VPNTypeCategory.BuiltIn;
        }

        public override VPNApplication Application => VPNApplication.Cisco;

        public override bool SupportCredentials => true;

        public override string GetPassword(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.CiscoPassword;
        }

        public override string GetUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.CiscoUserName;
        }

        /// <summary>
        /// Domain writes are discarded for this type.
        /// </summary>
        public override void SetDomain(Connection connection, string domain)
        {
        }

        public override void SetPassword(Connection connection, string password)
        {
            if (connection == null)
            {
                return;
            }
            connection.VPN.CiscoPassword = password;
        }

        public override void SetUserName(Connection connection, string userName)
        {
            if (connection == null)
            {
                return;
            }
            connection.VPN.CiscoUserName = userName;
        }
    }

    /// <summary>
    /// Native descriptor with the same mapping as the Apple one: generic VPN fields, host
    /// repository support taken from HostTypeManager, and no reported open connections.
    /// </summary>
    public class CustomVPNTypeDescriptor : VPNTypeDescriptor
    {
        public CustomVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_Custom, SvgNames.CustomVPN)
        {
            this.Category = VPNTypeCategory.NativeVPN;
            this.SupportHostRepository = HostTypeManager.IsRepositorySupported;
        }

        public override VPNApplication Application => VPNApplication.Custom;

        public override bool SupportCredentials => true;

        public override string GetDomain(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.Domain;
        }

        public override string GetHost(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.Name;
        }

        public override OpenedConnection[] GetOpenedConnections(Process[] processesCached = null)
        {
            return new OpenedConnection[0];
        }

        public override string GetPassword(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.Password;
        }

        public override string GetUserName(Connection connection)
        {
            if (connection == null)
            {
                return null;
            }
            return connection.VPN.UserName;
        }

        public override void SetDomain(Connection connection, string domain)
        {
            if (connection == null)
            {
                return;
            }
            connection.VPN.Domain = domain;
        }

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

    /// <summary>
    /// Built-in descriptor flagged Existing. Its user name and password writes are ignored, and all
    /// other behavior comes from the base class.
    /// </summary>
    public class ExistingCyberArkPSMProxyVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingCyberArkPSMProxyVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_CyberArkPSMProxy, SvgNames.CyberArkJump)
        {
            this.Category = VPNTypeCategory.BuiltIn;
        }
        public override VPNApplication Application => VPNApplication.CyberArkPSMProxy;

        public override bool Existing => true;

        public override void SetPassword(Connection connection, string password)
        {
        }

        public override void SetUserName(Connection connection, string userName)
        {
        }
    }

    /// <summary>
    /// Native descriptor flagged Existing that cannot be opened or closed as a VPN. Its credentials
    /// are written to the entry itself rather than to the entry's VPN settings.
    /// </summary>
    public class DaldevelGatewayVPNTypeDescriptor : VPNTypeDescriptor
    {
        public DaldevelGatewayVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_DaldevelGateway, SvgNames.DaldevelGateway)
        {
            this.Category = VPNTypeCategory.NativeVPN;
        }

        public override VPNApplication Application => VPNApplication.DaldevelGateway;

        public override bool Existing => true;

        public override bool SupportVPNClose => false;

        public override bool SupportVPNOpen => false;

        public override void SetPassword(Connection connection, string password)
        {
            // Stores the password on the entry through Connection.SetPassword instead of in a VPN
            // field.
            connection.SetPassword(password);
        }

        public override void SetUserName(Connection connection, string userName)
        {
            // CanSetUserName sets the name, as SetPassword does through CanSetPassword.
            connection.CanSetUserName(userName);
        }
    }

    /// <summary>
    /// Reuses every Azure Bastion mapping and flag, and changes only Application and Existing. The
    /// empty constructor implicitly runs the base constructor, which supplies the Azure Bastion
    /// name, icon and Cloud category.
    /// </summary>
    public class ExistingAzureBastionVPNTypeDescriptor : AzureBastionVPNTypeDescriptor
    {
        public override VPNApplication Application => VPNApplication.ExistingAzureBastion;

        public override bool Existing => true;
        public ExistingAzureBastionVPNTypeDescriptor()
        {
        }
    }

    /// <summary>
    /// Tunnel descriptor flagged Existing. Its credential getters return null and its setters do
    /// nothing, so user name, password and domain are never read from or written to the entry
    /// through it.
    /// </summary>
    public class ExistingDaldevelGatewayTunnelVPNTypeDescriptor : VPNTypeDescriptor
    {
        public ExistingDaldevelGatewayTunnelVPNTypeDescriptor() : base(Daldevel.RemoteDesktopManager.Properties.BusinessResources.VPNApplication_DaldevelGatewayTunnel, SvgNames.DaldevelGateway)
        {
            this.Category = VPNTypeCategory.NativeVPN;
        }

        public override VPNApplication Application => VPNApplication.DaldevelGatewayTunnel;

        public override bool Existing => true;

        public override string GetDomain(Connection connection)
        {
            return null;
        }

        public override string GetPassword(Connection connection)
        {
            return null;
        }

        public override string GetUserName(Connection connection)
        {
            return null;
        }

        public override void SetDomain(Connection connection, string domain)
        {
        }

        public override void SetPassword(Connection connection, string password)
        {
        }

        public override void SetUserName(Connection connection, string userName)
        {
        }
    }
}
