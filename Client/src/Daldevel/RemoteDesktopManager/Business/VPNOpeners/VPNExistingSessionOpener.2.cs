/*
 * Uses another stored connection, named by ExistingSessionID, as the VPN for an entry: Open
 * launches or reuses that connection, and Close closes it. Open searches the data source engine
 * first and then the global engine, edits a copy of the match, limits VPN chaining, applies
 * credentials, then either returns an already opened instance or opens the copy. The static
 * VPNChainingLevel counter is shared by every instance and subclass; it is incremented under a
 * lock before this work and decremented in finally. When the entry runs over a secure gateway, a
 * local function points the entry's proxy or host settings at the first port forward of the
 * session.
 */
using Client;
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingSessionVPNTypeDescriptor))]
    public class VPNExistingSessionOpener : VPNOpener
    {
        /// <summary>
        /// Number of Open calls currently between the increment and the finally block, counted
        /// across all instances, subclasses and threads; nested openings raise it one step per
        /// level.
        /// </summary>
        public static int VPNChainingLevel { get; set; }

        /// <summary>
        /// Guards the read-and-increment and the decrement of VPNChainingLevel, since the property
        /// by itself is not atomic.
        /// </summary>
        private static readonly object VPNChainingLevelLock = new object();

        public override VPNApplication Application => VPNApplication.ExistingSession;

        public override bool Close(string vpnName, Connection vpn)
        {
            if (string.IsNullOrEmpty(vpn.VPN.ExistingSessionID) == false)
            {
                // For the data source lookup the ID is parsed as a Guid, which throws
                // FormatException if the string is not in GUID form; the global engine is searched
                // with the raw string.
                Connection existingConnection = Managers.EngineCurrencyManager.DataSourceEngine.FindConnection(new Guid(vpn.VPN.ExistingSessionID));
                if (existingConnection == null)
                {
                    existingConnection = Managers.EngineCurrencyManager.GlobalEngine.FindConnection(vpn.VPN.ExistingSessionID);
                }

                if (existingConnection != null)
                {
                    // Closes the opened instance by the found connection's ID, not by the ID of
                    // the VPN entry.
                    OpenedConnectionService.Close(existingConnection.ID);
                    return true;
                }
            }

            // Returns false when the ID is empty or neither engine has a matching connection.
            return false;
        }

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            VPNConnection vpnConn = vpn.VPN;
            if (!string.IsNullOrEmpty(vpnConn.ExistingSessionID))
            {
                // Looked up here, before the local function, because the function captures this
                // variable; later reassignments (global fallback, Copy) are visible inside it, and
                // it is only called after them.
                Connection existingConnection = Managers.EngineCurrencyManager.DataSourceEngine.FindConnection(vpnConn.ExistingSessionID);

                // Points the entry at the session's first port forward: it optionally overwrites
                // that forward's source port, then either sets a direct proxy (Chrome/WebView2
                // browser, Telnet, FTP, SCP) or opens a hidden local proxy tunnel for any other
                // type. In every case that gets past the port-forward check, the wait time is set
                // to -2.
                void SetSecureGatewayProxyInformation(int dynamicPort)
                {
                    // With no port forward nothing is changed, not even the wait time.
                    if (existingConnection.Terminal.PortForwards.Length < 1)
                    {
                        Managers.LogManager.LogDebug("No tunnel found, unable to start Secure Gateway.");
                        return;
                    }

                    // A positive port from the caller replaces the forward's source port and turns
                    // off dynamic ports on the copy; for example, 3200 makes the proxy settings
                    // below use 3200.
                    if (dynamicPort > 0)
                    {
                        existingConnection.Terminal.PortForwards[0].SourcePort = dynamicPort;
                        existingConnection.VPN.UseDynamicPort = false;
                    }

                    //We skip the original port 'dynamicPort' to prevent conflict in case it is using the local port passed by the caller 
                    // ex.: RDP connection asks for port 3200 for the VPN the free port choosen was 3200 since it wasn't use yet, 
                    // then we create the local tunnel on port 3200 but when we need the tunnel port for the RDP connection to use as local port it is not available anymore
                    int tunnelPort = Kernel.PortService.RandomPort(49152, 65535, true, true, true, new[] { dynamicPort }, true);

                    // Browsers other than Chrome and WebView2 are not handled here and fall
                    // through to the tunnel branch, where the URL is rewritten.
                    if (vpn.ConnectionType == ConnectionType.WebBrowser && (vpn.WebBrowserApplication == WebBrowserApplication.Chrome || vpn.WebBrowserApplication == WebBrowserApplication.WebView2))
                    {
                        if (vpn.WebBrowserApplication == WebBrowserApplication.Chrome)
                        {
                            // Only Chrome gets an explicit proxy type; WebView2 gets the address,
                            // port and blank credentials alone.
                            vpn.Web.ChromeProxyType = ChromeProxyType.ProxySettings;
                        }

                        vpn.Web.ProxyUrl = existingConnection.Terminal.PortForwards[0].Source;
                        vpn.Web.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                        vpn.Web.ProxyUsername = string.Empty;
                        vpn.Web.ProxyPassword = string.Empty;
                    }

                    else if (vpn.ConnectionType == ConnectionType.Telnet)
                    {
                        // Telnet goes through the forward as a custom HTTP CONNECT proxy.
                        vpn.Terminal.ProxyMode = ProxyMode.Custom;
                        vpn.Terminal.ProxyType = TelnetTerminalProxyType.HttpConnect;
                        vpn.Terminal.ProxyHost = existingConnection.Terminal.PortForwards[0].Source;
                        vpn.Terminal.ProxyHostPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                        vpn.Terminal.ProxyUsername = string.Empty;
                        vpn.Terminal.ProxyPassword = string.Empty;
                    }
                    else if (vpn.ConnectionType == ConnectionType.Ftp || vpn.ConnectionType == ConnectionType.FTP)
                    {
                        // Both FTP connection types go through the forward as an HTTPS proxy and
                        // are set not to prompt for a proxy password.
                        vpn.Ftp.UseProxy = true;
                        vpn.Ftp.ProxyType = FtpProxyType.HTTPS;
                        vpn.Ftp.ProxyUrl = existingConnection.Terminal.PortForwards[0].Source;
                        vpn.Ftp.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                        vpn.Ftp.ProxyAlwaysAskForPassword = false;
                        vpn.Ftp.ProxyUserName = string.Empty;
                        vpn.Ftp.ProxyPassword = string.Empty;
                    }
                    else if (vpn.ConnectionType == ConnectionType.SCP)
                    {
                        // SCP uses the same HTTPS proxy approach as FTP.
                        vpn.Scp.UseProxy = true;
                        vpn.Scp.ProxyType = ProxyTunnelType.HTTPS;
                        vpn.Scp.ProxyUrl = existingConnection.Terminal.PortForwards[0].Source;
                        vpn.Scp.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                        vpn.Scp.ProxyUserName = string.Empty;
                        vpn.Scp.ProxyPassword = string.Empty;
                    }
                    else
                    {
                        // For any other type, a hidden ProxyTunnel connection is created that
                        // listens on localhost:tunnelPort and reaches the entry's real host
                        // through the forward, using the session's credentials and credential
                        // links.
                        Connection proxyTunnel =
                            Managers.ConnectionManager.CreateConnectionInstance(ConnectionType.ProxyTunnel);
                        proxyTunnel.Name = vpn.Name + " (" + Properties.UIResources.lblGateway + ")";

                        proxyTunnel.ProxyTunnel.Host = vpn.Host;
                        // A negative HostPort stands for the type's default port.
                        proxyTunnel.ProxyTunnel.Port = vpn.HostPort < 0
                            ? Kernel.ConnectionTypeService.GetDefaultPort(vpn)
                            : vpn.HostPort;
                        proxyTunnel.ProxyTunnel.Username = existingConnection.HostUserName;
                        proxyTunnel.ProxyTunnel.Password = existingConnection.HostPassword;

                        proxyTunnel.CredentialConnectionID = existingConnection.CredentialConnectionID;
                        proxyTunnel.CredentialDynamicValue = existingConnection.CredentialDynamicValue;
                        proxyTunnel.CredentialPrivateVaultSearchString = existingConnection.CredentialPrivateVaultSearchString;
                        proxyTunnel.PersonalConnectionID = existingConnection.PersonalConnectionID;

                        proxyTunnel.ProxyTunnel.ProxyType = ProxyTunnelType.HTTPS;
                        proxyTunnel.ProxyTunnel.LocalHost = "localhost";
                        proxyTunnel.ProxyTunnel.LocalPort = tunnelPort;
                        proxyTunnel.ProxyTunnel.ProxyHost = existingConnection.Terminal.PortForwards[0].Source;
                        proxyTunnel.ProxyTunnel.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                        proxyTunnel.Visibility = DefaultBoolean.False;

                        // The tunnel is opened before the entry is rewritten to point at it.
                        Managers.ConnectionManager.OpenConnection(proxyTunnel);

                        if (vpn.ConnectionType == ConnectionType.WebBrowser)
                        {
                            string webBrowserUrl = vpn.WebBrowserUrl;
                            string currentHostAndPort = vpn.HostWithPort;
                            string newWebBrowserUrl = webBrowserUrl.Replace(currentHostAndPort, "localhost:" + tunnelPort);
                            if (string.Equals(webBrowserUrl, newWebBrowserUrl))
                                newWebBrowserUrl = webBrowserUrl.Replace(vpn.Host, "localhost:" + tunnelPort);

                            // The whole rewritten URL is stored in Host; WebBrowserUrl itself is
                            // not changed.
                            vpn.Host = newWebBrowserUrl;
                        }
                        else
                        {
                            // Non-browser types connect to the local tunnel port instead of the
                            // real host.
                            vpn.Host = "localhost";
                            vpn.HostPort = tunnelPort;
                        }

                        // Records the hidden tunnel's ID in the entry's VPN settings.
                        vpn.VPN.SecureGatewayOpenedConnectionID = proxyTunnel.ID.ToString();
                    }

                    // We don't need to wait the vpn if a secure gateway is started
                    vpn.VPN.ExistingSessionWaitTime = -2;
                }

                // Not in the data source: fall back to the global engine.
                if (existingConnection == null)
                {
                    existingConnection = Managers.EngineCurrencyManager.GlobalEngine.FindConnection(vpnConn.ExistingSessionID);
                }

                if (existingConnection == null)
                {
                    // No match in either engine yields an unsuccessful result with a null
                    // connection.
                    return new VpnResult(null, vpn, string.Empty, false, null, Application, ApplicationSubType, false);
                }

                // All later edits go to the object returned by Copy, and the local function reads
                // it through the captured variable.
                existingConnection = existingConnection.Copy(null);
                // The copy takes the entry's wait time, so a -2 set by an earlier gateway setup
                // carries over.
                existingConnection.VPN.ExistingSessionWaitTime = vpn.VPN.ExistingSessionWaitTime;


                ConnectionResult connection;
                Process ps;

                try
                {
                    // Chaining is allowed unless a root connection exists with AllowVPNChaining
                    // turned off.
                    bool allowChaining = true;
                    if (Managers.RootConnectionManager.HasRootConnection)
                    {
                        if (Managers.RootConnectionManager.RootConnection.Root.AllowVPNChaining == false)
                        {
                            allowChaining = false;
                        }
                    }

                    // A VPN link (a VPN entry of the ExistingSession kind) keeps chaining even
                    // when the root setting disallows it.
                    if (existingConnection.ConnectionType == ConnectionType.VPN && existingConnection.VPN.Application == VPNApplication.ExistingSession)
                    {
                        //VPN Link should always be use
                        
                        allowChaining = true;
                    }

                    int previousChainingLevel;
                    lock (VPNChainingLevelLock)
                    {
                        // Post-increment gives the level before this call: the outermost Open sees
                        // 0, and the sixth concurrent or nested one sees 5, which disables
                        // chaining. This check comes after the VPN-link exception, so it also
                        // limits links.
                        previousChainingLevel = VPNChainingLevel++;
                    }

                    if (previousChainingLevel >= 5)
                    {
                        //we limit the number of VPN chain to avoid possible bad recursive loop
                        //ex: vlink that start a vpn, that start a vlink.
                        
                        Managers.LogManager.LogDebug("VPNChainingLevel limit reached.");
                        allowChaining = false;
                    }

                    if (!allowChaining)
                    {
                        // NoVPN makes the copy open without its own VPN, which ends the chain at
                        // this level.
                        existingConnection.VPN.Mode = VPNMode.NoVPN;
                    }

                    if (vpnConn.OverrideVisibility)
                    {
                        existingConnection.Visibility = vpnConn.Visibility;
                    }

                    if (vpnConn.OverrideParent)
                    {
                        // The entry becomes the copy's legacy parent.
                        existingConnection.ParentLegacy = vpn;
                    }

                    if (vpnConn.ForceAllowMultipleConnections)
                    {
                        existingConnection.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;
                    }

                    // The entry's force-localhost choice is copied onto the session whether or not
                    // it is set.
                    existingConnection.VPN.ForceLocalhostWithDynamicPort = vpnConn.ForceLocalhostWithDynamicPort;

                    // An SSH shell session is turned into a VPN entry using NativeSSH and takes
                    // the entry's dynamic-port choice.
                    if (existingConnection.ConnectionType == ConnectionType.SSHShell)
                    {
                        existingConnection.ConnectionType = ConnectionType.VPN;
                        existingConnection.VPN.Application = VPNApplication.NativeSSH;
                        existingConnection.VPN.UseDynamicPort = vpnConn.UseDynamicPort;
                    }

                    // A proxy tunnel session is turned into a VPN entry using
                    // ExistingDaldevelGatewaySSH, in the same way.
                    if (existingConnection.ConnectionType == ConnectionType.ProxyTunnel)
                    {
                        existingConnection.ConnectionType = ConnectionType.VPN;
                        existingConnection.VPN.Application = VPNApplication.ExistingDaldevelGatewaySSH;
                        existingConnection.VPN.UseDynamicPort = vpnConn.UseDynamicPort;
                    }

                    if (existingConnection.ConnectionType == ConnectionType.VPN &&
                        existingConnection.VPN != null &&
                        (existingConnection.VPN.Application == VPNApplication.NativeSSH || existingConnection.VPN.Application == VPNApplication.ExistingDaldevelGatewaySSH))
                    {
                        // For these two applications dynamic ports are on if either the session or
                        // the entry asks for them.
                        existingConnection.VPN.UseDynamicPort = existingConnection.VPN.UseDynamicPort || vpnConn.UseDynamicPort;
                    }



                    // Looks for an instance of the session that is already open.
                    var openedConnection = OpenedConnectionService.Find(existingConnection.ID);

                    ps = null;

                    // An open instance is reused only when the session does not allow multiple
                    // connections; otherwise a new one is opened below.
                    if (openedConnection != null &&
                        !OpenedConnectionService.AllowMultipleConnection(existingConnection))
                    {
                        // The connection counts as external when it is not embedded or the caller
                        // asked for New mode.
                        var openExternal = !vpn.OpenEmbedded || (parameter != null &&
                                                                 parameter.Mode == OpenConnectionMode.New);
                        if (vpn.VPN.UseOverSecureGateway && Kernel.ConnectionTypeService.SupportSecureGatewayUsage(vpn.ConnectionType, openExternal))
                        {
                            var dynamicPort = 0;

                            // The reused instance's first forward supplies the port; with no
                            // forward it stays 0 and the source port is left alone.
                            if (openedConnection.ConnectionResult?.Connection != null && openedConnection.ConnectionResult.Connection.Terminal.PortForwards.Length > 0)
                            {
                                dynamicPort = openedConnection.ConnectionResult.Connection.Terminal.PortForwards[0]
                                    .SourcePort;
                            }

                            //The openedConnection is using a nested VPN, that's why we need to set the proxys settings.
                            SetSecureGatewayProxyInformation(dynamicPort);
                        }

                        // A VPN result stored on the open instance is returned as it is, without
                        // the port and host handling done for fresh openings.
                        if (openedConnection.VpnResult != null)
                        {
                            return openedConnection.VpnResult;
                        }

                        if (openedConnection.ConnectionResult != null)
                        {
                            ps = openedConnection.ConnectionResult.Process;

                            // These connection types return a non-cascading result; any other
                            // reused instance returns isCascading true.
                            if (openedConnection.ConnectionResult.ConnectionType == ConnectionType.RDPConfigured ||
                                openedConnection.ConnectionResult.ConnectionType == ConnectionType.SSHShell ||
                                openedConnection.ConnectionResult.ConnectionType == ConnectionType.ProxyTunnel)
                            {
                                return new VpnResult(existingConnection, vpn,
                                    existingConnection.Name, true, ps, Application,
                                    ApplicationSubType,
                                    isCascading: false);
                            }
                        }

                        return new VpnResult(existingConnection, vpn,
                            existingConnection.Name, true, ps, Application,
                            ApplicationSubType,
                            isCascading: true);
                    }

                    // A linked VPN credential takes precedence; only when none is set do a plain
                    // username, domain or password from the entry replace the session's host
                    // credentials and clear its credential link.
                    if (!string.IsNullOrEmpty(vpnConn.VPNCredentialConnectionID))
                    {
                        existingConnection.VPN.VPNCredentialConnectionID = vpnConn.VPNCredentialConnectionID;
                        existingConnection.VPN.CredentialConnectionGroup = vpnConn.CredentialConnectionGroup;
                        existingConnection.VPN.CredentialDynamicDescription = vpnConn.CredentialDynamicDescription;
                        existingConnection.VPN.CredentialDynamicValue = vpnConn.CredentialDynamicValue;
                        existingConnection.VPN.PrivateVaultSearchString = vpnConn.PrivateVaultSearchString;
                    }
                    else if (!string.IsNullOrEmpty(vpnConn.UserName) || !string.IsNullOrEmpty(vpnConn.Domain) ||
                             !string.IsNullOrEmpty(vpnConn.Password))
                    {
                        existingConnection.CredentialConnectionID = string.Empty;
                        existingConnection.HostUserName = vpnConn.UserName;
                        existingConnection.HostDomain = vpnConn.Domain;
                        existingConnection.HostPassword = vpnConn.Password;
                    }

                    // Connection-only overrides are applied after credentials, right before
                    // opening.
                    Managers.ConnectionOverrideManager.ApplyOverride(existingConnection, OverrideMode.ConnectionOnly, true);

                    connection = Managers.ConnectionManager.OpenConnection(existingConnection);

                    if (connection != null)
                    {
                        var openExternal = !vpn.OpenEmbedded || (parameter != null &&
                                                                 parameter.Mode == OpenConnectionMode.New);
                        if (vpn.VPN.UseOverSecureGateway && Kernel.ConnectionTypeService.SupportSecureGatewayUsage(vpn.ConnectionType, openExternal))
                        {
                            // Over a secure gateway the dynamic port reported by the open goes to
                            // the local function instead of HostPort.
                            SetSecureGatewayProxyInformation(connection.VpnDynamicPort);
                        }
                        else
                        {
                            // Localhost is forced when the result says True, or when it says Auto
                            // and the global option is True.
                            if (connection.ForceLocalhost == DefaultBoolean.True || (connection.ForceLocalhost == DefaultBoolean.Auto && Managers.OptionManager.Options.ForceLocalhostWithDynamicPort == DefaultBoolean.True))
                            {
                                vpn.Host = "localhost";
                            }

                            // A positive dynamic port replaces the entry's port; 0 keeps the
                            // configured one.
                            if (connection.VpnDynamicPort > 0)
                            {
                                vpn.HostPort = connection.VpnDynamicPort;
                            }
                        }

                        ps = connection.Process;
                    }

                    // Success is reported even when OpenConnection returned null, in which case
                    // the process is null.
                    return new VpnResult(existingConnection, vpn,
                        existingConnection.Name, true, ps, Application,
                        ApplicationSubType,
                        isCascading: false);
                }
                finally
                {
                    // Runs on every return and exception in the try, so each increment above is
                    // undone once.
                    lock (VPNChainingLevelLock)
                    {
                        VPNChainingLevel--;
                    }
                }
            }

            // An empty ExistingSessionID gives an unsuccessful result that carries the entry
            // itself.
            return new VpnResult(vpn, vpn, string.Empty, false, null, Application, ApplicationSubType, false);
        }
    }
}
