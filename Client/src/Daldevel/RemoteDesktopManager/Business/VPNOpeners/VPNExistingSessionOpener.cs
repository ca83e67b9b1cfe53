/*
 * Opens a VPN by reusing another saved session, found by ID first in the data source engine and
 * then in the global engine. Open works on a copy of that session: it decides whether the copy may
 * bring up its own VPN and applies the entry's visibility, parent, credential and port settings.
 * It then either returns the already opened session or opens the copy, and rewrites the calling
 * entry's host, port or proxy settings so the downstream session goes through it. A static counter
 * caps how deeply such opens nest. Close looks up the session the same way and closes it.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Helpers;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business;
using Services.Helpers;
using Daldevel.RemoteDesktopManager.Messages;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Diagnostics;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Managers;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [OpenerForVPNTypeDescriptor(typeof(ExistingSessionVPNTypeDescriptor))]
    public class VPNExistingSessionOpener : VPNOpener
    {
        /// <summary>
        /// Depth of opens in progress: incremented near the start of Open and decremented in its
        /// finally block, so a nested open sees how many are already running. It hides the base
        /// class member of the same name.
        /// </summary>
        public new static int VPNChainingLevel { get; set; }

        /// <summary>
        /// Serialises the read-and-increment and the decrement of VPNChainingLevel.
        /// </summary>
        private static readonly object VPNChainingLevelLock = new object();

        public override VPNApplication Application => VPNApplication.ExistingSession;

        /// <summary>
        /// Returns false when no session ID is set or the session is in neither the data source
        /// nor the global engine.
        /// Otherwise it closes the opened session by that ID. An ID that is not a GUID makes the
        /// Guid constructor throw.
        /// </summary>
        public override bool Close(ConnectionEngine engine, string vpnName, Connection vpn)
        {
            if (string.IsNullOrEmpty(vpn.VPN.ExistingSessionID))
            {
                return false;
            }

            // The data source lookup takes a Guid, while the global engine fallback below takes
            // the raw string.
            Connection vpnConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(new Guid(vpn.VPN.ExistingSessionID));
            if (vpnConnection == null)
            {
                vpnConnection = EngineCurrencyManager.GlobalEngine.FindConnection(vpn.VPN.ExistingSessionID);
            }

            if (vpnConnection == null)
            {
                return false;
            }

            // Closes by the found session's own ID, not by the calling entry's ID.
            OpenedConnectionService.Close(engine, vpnConnection.ID);
            return true;
        }

        public override VpnResult Open(ConnectionEngine engine, Connection vpn, OpenConnectionParameter parameter = null)
        {
            VPNConnection vpnConnection = vpn.VPN;
            if (string.IsNullOrEmpty(vpnConnection.ExistingSessionID))
            {
                // With no session configured, the result is unsuccessful but still carries the
                // entry.
                return new VpnResult(vpn, vpn, string.Empty, false, null, Application, ApplicationSubType);
            }

            // Only the data source is searched here; the global engine fallback comes after the
            // local function.
            var existingConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(vpnConnection.ExistingSessionID);

            // Points the calling entry at the existing session's first port forward as a proxy.
            // Chrome and Edge browsers, Telnet, FTP/FTPS and SCP get their proxy fields set
            // directly; any other type gets a hidden HTTPS proxy tunnel on a random local port and
            // is redirected to it. It reads existingConnection when called, which by then is the
            // copy made below.
            void SetSecureGatewayProxyInformation(int dynamicPort)
            {
                // Without a port forward there is no proxy endpoint, so the entry is left
                // unchanged.
                if (existingConnection.Terminal.PortForwards.Length < 1)
                {
                    LogManager.LogDebug("No tunnel found, unable to start Secure Gateway.", DebugLevel.Diagnostic);
                    return;
                }

                // A positive dynamic port replaces the first forward's source port on the copy,
                // and the copy's dynamic port flag is cleared.
                if (dynamicPort > 0)
                {
                    existingConnection.Terminal.PortForwards[0].SourcePort = dynamicPort;
                    existingConnection.VPN.UseDynamicPort = false;
                }

                // Picks a local port in the dynamic range 49152 to 65535, excluding dynamicPort;
                // only the proxy tunnel branch below uses it.
                int port = PortManager.RandomPort(engine, 49152, 65535, true, true, true, new[] { dynamicPort }, true);
             
                
                // check if the connection type support Proxy Info 
                if ((vpn.ConnectionType == ConnectionType.WebBrowser &&
                     (vpn.WebBrowserApplication == WebBrowserApplication.Chrome ||
                      vpn.WebBrowserApplication == WebBrowserApplication.Edge)))
                {
                    if (vpn.WebBrowserApplication == WebBrowserApplication.Chrome)
                    {
                        // Only Chrome needs its proxy type switched to a fixed server; Edge gets
                        // just the URL, port and blank credentials.
                        vpn.Web.ChromeProxyType = ChromeProxyType.FixedServer;
                    }

                    vpn.Web.ProxyUrl = existingConnection.Terminal.PortForwards[0].Source;
                    vpn.Web.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                    vpn.Web.ProxyUsername = string.Empty;
                    vpn.Web.ProxyPassword = string.Empty;
                }
                else if (vpn.ConnectionType == ConnectionType.Telnet)
                {
                    vpn.Terminal.ProxyMode = ProxyMode.UseProxy;
                    vpn.Terminal.ProxyType = TelnetTerminalProxyType.HttpsProxy;
                    vpn.Terminal.ProxyHost = existingConnection.Terminal.PortForwards[0].Source;
                    vpn.Terminal.ProxyHostPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                    vpn.Terminal.ProxyUsername = string.Empty;
                    vpn.Terminal.ProxyPassword = string.Empty;
                }
                else if (vpn.ConnectionType == ConnectionType.FTP || vpn.ConnectionType == ConnectionType.FTPS)
                {
                    vpn.Ftp.UseProxy = true;
                    vpn.Ftp.ProxyType = FtpProxyType.Http;
                    vpn.Ftp.ProxyUrl = existingConnection.Terminal.PortForwards[0].Source;
                    vpn.Ftp.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                    vpn.Ftp.ProxyAlwaysAskForPassword = false;
                    vpn.Ftp.ProxyUserName = string.Empty;
                    vpn.Ftp.ProxyPassword = string.Empty;
                }
                else if (vpn.ConnectionType == ConnectionType.SCP)
                {
                    vpn.Scp.UseProxy = true;
                    vpn.Scp.ProxyType = ProxyTunnelType.Https;
                    vpn.Scp.ProxyUrl = existingConnection.Terminal.PortForwards[0].Source;
                    vpn.Scp.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;
                    vpn.Scp.ProxyUserName = string.Empty;
                    vpn.Scp.ProxyPassword = string.Empty;
                }
                else
                {
                    var proxyConnection = ConnectionManager.CreateConnectionInstance(engine, ConnectionType.Ssh2HttpProxy, false, true);
                    proxyConnection.Name = vpn.Name + $" ({UIResources.lblGateway})";
                    proxyConnection.ProxyTunnel.Host = vpn.Host;
                    // A negative HostPort falls back to the connection type's default port.
                    proxyConnection.ProxyTunnel.Port = vpn.HostPort < 0 ? ConnectionTypeService.GetDefaultPort(engine, vpn) : vpn.HostPort;
                    // The tunnel authenticates with the existing session's user, password and
                    // credential references.
                    proxyConnection.ProxyTunnel.Username = existingConnection.HostUserName;
                    proxyConnection.ProxyTunnel.Password = existingConnection.HostPassword;
                    proxyConnection.CredentialConnectionID = existingConnection.CredentialConnectionID;
                    proxyConnection.CredentialDynamicValue = existingConnection.CredentialDynamicValue;
                    proxyConnection.CredentialPrivateVaultSearchString = existingConnection.CredentialPrivateVaultSearchString;
                    proxyConnection.PersonalConnectionID = existingConnection.PersonalConnectionID;

                    proxyConnection.ProxyTunnel.ProxyType = ProxyTunnelType.Https;
                    proxyConnection.ProxyTunnel.LocalHost = "localhost";
                    proxyConnection.ProxyTunnel.LocalPort = port;

                    proxyConnection.ProxyTunnel.ProxyHost = existingConnection.Terminal.PortForwards[0].Source;
                    proxyConnection.ProxyTunnel.ProxyPort = existingConnection.Terminal.PortForwards[0].SourcePort;

                    proxyConnection.Visibility = DefaultBoolean.False;

                    // The hidden tunnel is opened before the entry is rewritten to use it.
                    ConnectionManager.OpenConnection(engine, proxyConnection);

                    if (vpn.ConnectionType == ConnectionType.WebBrowser)
                    {
                        string url = vpn.WebBrowserUrl;
                        string hostname = vpn.HostWithPort;
                        string replacedUrl = url.Replace(hostname, $@"localhost:{port}");
                        if (string.Equals(url, replacedUrl))
                        {
                            replacedUrl = url.Replace(vpn.Host, $@"localhost:{port}");
                        }

                        vpn.Host = replacedUrl;
                    }
                    else
                    {
                        // Other types connect to localhost at the picked port.
                        vpn.Host = "localhost";
                        vpn.HostPort = port;
                    }

                    vpn.VPN.SecureGatewayOpenedConnectionID = proxyConnection.ID.ToString();
                }

                // Reached only when a port forward exists; the early return above leaves the wait
                // time unchanged.
                vpn.VPN.ExistingSessionWaitTime = -2;
            }

            if (existingConnection == null)
            {
                existingConnection = EngineCurrencyManager.GlobalEngine.FindConnection(vpnConnection.ExistingSessionID);
            }

            if (existingConnection == null)
            {
                // The result has no session connection, only the entry, and is unsuccessful.
                return new VpnResult(null, vpn, string.Empty, false, null, Application, ApplicationSubType);
            }

            // Everything below changes only the copy, so the saved session keeps its own settings.
            existingConnection = existingConnection.Copy();
            // The copy takes the entry's wait time in place of its own.
            existingConnection.VPN.ExistingSessionWaitTime = vpnConnection.ExistingSessionWaitTime;

            bool allowedChaining;
            try
            {
                // VPN Chaining is only allowed if Root Connection allow it.
                allowedChaining = !engine.HasRootConnection ||
                                  engine.RootConnection.Root.AllowVPNChaining ||
                                  existingConnection.ConnectionType == ConnectionType.SshChain;

                int previousChainingLevel;
                lock (VPNChainingLevelLock)
                {
                    previousChainingLevel = VPNChainingLevel++;
                }

                // The value before the increment counts opens already in progress, so with 5
                // running, this sixth one has chaining turned off.
                if (previousChainingLevel >= 5)
                {
                    LogManager.LogDebug("VPNChainingLevel limit reached.", DebugLevel.Diagnostic);
                    allowedChaining = false;
                }

                if (!allowedChaining)
                {
                    // Without chaining, the copy is opened without its own VPN.
                    existingConnection.VPN.Mode = VPNMode.None;
                }

                if (vpnConnection.OverrideVisibility)
                {
                    existingConnection.Visibility = vpnConnection.Visibility;
                }

                if (vpnConnection.OverrideParent)
                {
                    // The copy gets the calling entry as its parent.
                    existingConnection.ParentLegacy = vpn;
                }

                if (vpnConnection.ForceAllowMultipleConnections)
                {
                    existingConnection.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;
                }

                existingConnection.VPN.ForceLocalhostWithDynamicPort = vpnConnection.ForceLocalhostWithDynamicPort;

                // SSH tunnels and SSH HTTP proxies are recast as VPN entries running NativeSSH or
                // SSH, and take the entry's dynamic port setting.
                if (existingConnection.ConnectionType == ConnectionType.SshTunnel)
                {
                    existingConnection.ConnectionType = ConnectionType.VPN;
                    existingConnection.VPN.Application = VPNApplication.NativeSSH;
                    existingConnection.VPN.UseDynamicPort = vpnConnection.UseDynamicPort;
                }

                if (existingConnection.ConnectionType == ConnectionType.Ssh2HttpProxy)
                {
                    existingConnection.ConnectionType = ConnectionType.VPN;
                    existingConnection.VPN.Application = VPNApplication.SSH;
                    existingConnection.VPN.UseDynamicPort = vpnConnection.UseDynamicPort;
                }

                if (existingConnection.ConnectionType == ConnectionType.VPN && existingConnection.VPN != null)
                {
                    // For SSH-based VPNs, dynamic port is on if either the copy or the entry asks
                    // for it.
                    if (existingConnection.VPN.Application == VPNApplication.NativeSSH ||
                        existingConnection.VPN.Application == VPNApplication.SSH)
                    {
                        existingConnection.VPN.UseDynamicPort = existingConnection.VPN.UseDynamicPort || vpnConnection.UseDynamicPort;
                    }
                }

                // A session that is already open is reused unless the copy allows multiple
                // connections.
                var openedConnectionWatcher = OpenedConnectionService.Find(existingConnection.ID);
                Process process = null;
                
                if (openedConnectionWatcher != null && !OpenedConnectionService.AllowMultipleConnection(existingConnection))
                {
                    // isFile is true when the entry opens externally, either because it is not
                    // embedded or because the parameter forces it; it decides secure gateway
                    // support.
                    var isFile = !vpn.OpenEmbedded || (parameter != null && parameter.Mode == OpenConnectionMode.ForceExternal);
                    if (vpn.VPN.UseOverSecureGateway && ConnectionTypeService.SupportSecureGatewayUsage(vpn.ConnectionType, isFile))
                    {
                        int dynamicPort = 0;

                        // The port reused is the running session's first forward source port, or 0
                        // when it has none.
                        if (openedConnectionWatcher.ConnectionResult?.Connection != null)
                        {
                            if (openedConnectionWatcher.ConnectionResult.Connection.Terminal.PortForwards.Length > 0)
                            {
                                dynamicPort = openedConnectionWatcher.ConnectionResult.Connection.Terminal.PortForwards[0].SourcePort;
                            }
                        }

                        SetSecureGatewayProxyInformation(dynamicPort);
                    }

                    // A VpnResult stored from the earlier open is returned as is.
                    if (openedConnectionWatcher.VpnResult != null)
                    {
                        return openedConnectionWatcher.VpnResult;
                    }

                    if (openedConnectionWatcher.ConnectionResult != null)
                    {
                        process = openedConnectionWatcher.ConnectionResult.Process;

                        // Running SSH shells, tunnels and HTTP proxies yield a result with their
                        // process; other types, or no stored result, get the result with the extra
                        // flag.
                        if (openedConnectionWatcher.ConnectionResult.ConnectionType == ConnectionType.SshShell || openedConnectionWatcher.ConnectionResult.ConnectionType == ConnectionType.SshTunnel || openedConnectionWatcher.ConnectionResult.ConnectionType == ConnectionType.Ssh2HttpProxy)
                        {
                            return new VpnResult(existingConnection, vpn, existingConnection.Name, true, process, Application, ApplicationSubType);
                        }
                    }

                    return new VpnResult(existingConnection, vpn, existingConnection.Name, true, process, Application, ApplicationSubType, true);

                }


                // The entry's credentials override the copy's: a credential entry ID wins;
                // otherwise any user, domain or password replaces the host credentials and clears
                // the copy's credential link.
                if (!string.IsNullOrEmpty(vpnConnection.VPNCredentialConnectionID))
                {
                    existingConnection.VPN.VPNCredentialConnectionID = vpnConnection.VPNCredentialConnectionID;
                    existingConnection.VPN.CredentialConnectionGroup = vpnConnection.CredentialConnectionGroup;
                    existingConnection.VPN.CredentialDynamicDescription = vpnConnection.CredentialDynamicDescription;
                    existingConnection.VPN.CredentialDynamicValue = vpnConnection.CredentialDynamicValue;
                    existingConnection.VPN.PrivateVaultSearchString = vpnConnection.PrivateVaultSearchString;
                }
                else if (!string.IsNullOrEmpty(vpnConnection.UserName) || !string.IsNullOrEmpty(vpnConnection.Domain) || !string.IsNullOrEmpty(vpnConnection.Password))
                {
                    existingConnection.CredentialConnectionID = string.Empty;
                    existingConnection.HostUserName = vpnConnection.UserName;
                    existingConnection.HostDomain = vpnConnection.Domain;
                    existingConnection.HostPassword = vpnConnection.Password;
                }

                ConnectionOverrideManager.ApplyOverride(engine, existingConnection, OverrideMode.OverrideVPN, true);

                ConnectionResult openResult = ConnectionManager.OpenConnection(engine, existingConnection);

                // If the open returns null, the entry is left unchanged and a successful result
                // with no process is still returned.
                if (openResult != null)
                {
                    var isFile = !vpn.OpenEmbedded || (parameter != null && parameter.Mode == OpenConnectionMode.ForceExternal);
                    if(vpn.VPN.UseOverSecureGateway && ConnectionTypeService.SupportSecureGatewayUsage(vpn.ConnectionType, isFile))
                    {
                        SetSecureGatewayProxyInformation(openResult.VpnDynamicPort);   
                    }
                    else
                    {
                        // Without secure gateway use, the entry is pointed at the tunnel:
                        // localhost when the result forces it, or when the result defers to the
                        // global option and that option is on; the dynamic port only when
                        // positive.
                        if (openResult.ForceLocalhost == DefaultBoolean.True ||
                            (openResult.ForceLocalhost == DefaultBoolean.Default &&
                             OptionManager.Options.ForceLocalhostWithDynamicPort == DefaultBoolean.True))
                        {
                            vpn.Host = "localhost";
                        }

                        if (openResult.VpnDynamicPort > 0)
                        {
                            vpn.HostPort = openResult.VpnDynamicPort;
                        }
                    }
                    //If we use use Native SSH as Vpn, because we are doing Switching (SSH);(VPN) session, this allow to be sure that the SSH session is started properly before launching the downstream session
                    process = openResult.Process;
                }

                return new VpnResult(existingConnection, vpn, existingConnection.Name, true, process, Application, ApplicationSubType);
            }
            finally
            {
                // Runs on every exit, including early returns and exceptions, so the depth always
                // drops back.
                lock (VPNChainingLevelLock)
                {
                    VPNChainingLevel--;
                }
            }
        }
    }
}
