/*
 * Describes the native SSH application as a VPN type that supports credentials, a dynamic port and
 * linking as an SSH VPN. Host, domain, user name and password are read and written on one of the
 * connection's two terminal settings, which GetTerminal picks from the VPN's unified flag. A null
 * connection makes the getters return null and the setters do nothing.
 */
using System.Diagnostics;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

public class NativeSshVPNTypeDescriptor : VPNTypeDescriptor
{
    public NativeSshVPNTypeDescriptor() : base(Properties.BusinessResources.VPNApplication_SSHNative, Managers.SvgNames.Ssh)
    {
        Category                = VPNTypeCategory.DedicatedApplication;
        // Copied once when the descriptor is built, so later changes to the host type manager's
        // answer are not seen by this instance.
        SupportHostRepository   = Managers.HostTypeManager.IsRepositorySupported;
    }

    public override VPNApplication Application => VPNApplication.SSHNative;
    public override bool SupportCredentials => true;
    public override bool SupportDynamicPort => true;
    public override bool SupportLinkableVPNSSH => true;

    public override string? GetDomain(Connection connection)
    {
        if (connection is null)
        {
            return null;
        }

        return GetTerminal(connection).Domain;
    }

    public override string? GetHost(Connection connection)
    {
        if (connection is null)
        {
            return null;
        }

        return GetTerminal(connection).Host;
    }

    /// <summary>
    /// Reports no opened connections and ignores any cached process list passed in.
    /// </summary>
    public override OpenedConnection[] GetOpenedConnections(Process[]? processesCached = null)
    {
        return Array.Empty<OpenedConnection>();
    }

    public override string? GetPassword(Connection connection)
    {
        if (connection is null)
        {
            return null;
        }

        return GetTerminal(connection).Password;
    }

    public override string? GetUserName(Connection connection)
    {
        if (connection is null)
        {
            return null;
        }

        return GetTerminal(connection).Username;
    }

    public override void SetDomain(Connection connection, string domain)
    {
        if (connection is null)
        {
            return;
        }

        GetTerminal(connection).Domain = domain;
    }

    /// <summary>
    /// A port of zero or less is ignored, and so is a connection with no port forwards. Only the
    /// first forward is changed: with port 1080, PortForwards[0].SourcePort becomes 1080. This
    /// method writes to Terminal directly rather than going through GetTerminal, and it does not
    /// guard against a null connection.
    /// </summary>
    public override void SetDynamicPort(Connection vpn, int port)
    {
        if (port <= 0)
        {
            return;
        }

        if (ArrayUtils.IsNullOrEmpty(vpn.Terminal.PortForwards))
        {
            return;
        }

        vpn.Terminal.PortForwards[0].SourcePort = port;
    }

    public override void SetHost(Connection connection, string host)
    {
        if (connection is null)
        {
            return;
        }

        GetTerminal(connection).Host = host;
    }

    public override void SetPassword(Connection connection, string password)
    {
        if (connection is null)
        {
            return;
        }

        GetTerminal(connection).Password = password;
    }

    public override void SetUserName(Connection connection, string userName)
    {
        if (connection is null)
        {
            return;
        }

        GetTerminal(connection).Username = userName;
    }

    /// <summary>
    /// Returns Terminal when the VPN uses unified settings and TerminalMac otherwise, so every
    /// credential and host accessor above reads and writes the same object.
    /// </summary>
    private static TerminalConnection GetTerminal(Connection connection)
    {
        return connection.VPN.UseUnifiedVPN ? connection.Terminal : connection.TerminalMac;
    }
}
