/*
 * Provides Daldevel Gateway access for a hub-backed parent data source. While the parent is
 * online, it fetches gateways and health from the hub through DaldevelHubDataSourceManager, and it
 * signs connection tokens locally with the gateway's private key. When the parent is offline or a
 * hub call fails, it falls back to the base class. GenerateToken resolves the gateway ID and
 * checks that the user may use that gateway. It then builds either JMUX or association claims from
 * the connection, signs them, adds an optional KDC proxy URL and registers the session with the
 * hub. The Parent reference supplies the offline flag, the data source ID and the exception
 * handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Daldevel.Gateway.Client.Model;
using Daldevel.Hub.Clients;
using Daldevel.Gateway.Client.Api;
using Daldevel.Gateway.Client.Client;
using Daldevel.Gateway.Utils;
using Daldevel.Picky;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Hub;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class HubDaldevelGatewaySubDataSource : DaldevelGatewaySubDataSource
{
    /// <summary>
    /// Gateway support is turned off entirely when the parent hub is a personal hub.
    /// </summary>
    public override bool IsSupported => !ParentIsHubPersonal;
    
    /// <summary>
    /// The double cast through object means a non-null parent that is not a HubConnectionDataSource
    /// throws InvalidCastException here instead of reading as false.
    /// </summary>
    bool ParentIsHubPersonal => Parent != null && ((HubConnectionDataSource)(object)Parent).IsHubPersonal;
    
    /// <summary>
    /// Builds the session record that GenerateToken reports to the hub. Each call gets a fresh
    /// random ID, a missing destination port becomes 0, and null alternate destinations become an
    /// empty array.
    /// </summary>
    public static DaldevelGatewaySession ExtractSessionData(AssociationClaims claims) =>
        new()
        {
            ID = Guid.NewGuid(),
            GatewayID = claims.ScopeGatewayId,
            Protocol = claims.ApplicationProtocol.Value,
            Type = DaldevelGatewaySessionType.AssociationClaims,
            Host = claims.DestinationHost.Host,
            Port = claims.DestinationHost.Port ?? 0,
            AlternateHosts = claims.AlternateDestinations?
                .Select((destination) => destination.ToString())
                .ToArray() ?? ArrayUtils.Empty,
        };

    /// <summary>
    /// JMUX counterpart of the association overload; it reads Destination and
    /// AdditionalDestinations instead, with the same 0-port and empty-array defaults.
    /// </summary>
    public static DaldevelGatewaySession ExtractSessionData(JmuxClaims claims) =>
        new()
        {
            ID = Guid.NewGuid(),
            GatewayID = claims.ScopeGatewayId,
            Protocol = claims.ApplicationProtocol.Value,
            Type = DaldevelGatewaySessionType.JmuxClaims,
            Host = claims.Destination.Host,
            Port = claims.Destination.Port ?? 0,
            AlternateHosts = claims.AdditionalDestinations?
                .Select((destination) => destination.ToString())
                .ToArray() ?? ArrayUtils.Empty,
        };
    
    /// <summary>
    /// Starts from the base health result and returns it unchanged when offline. Otherwise it fills
    /// in the gateway ID and check time before the network call, so those fields survive even if
    /// the call fails.
    /// </summary>
    public override DaldevelGatewayHealth CheckHealth(Guid gatewayIDOrDefault)
    {
        var health = base.CheckHealth(gatewayIDOrDefault);

        if (Parent.IsOffline)
        {
            return health;
        }

        try
        {
            var gatewayId = ResolveGatewayId(gatewayIDOrDefault);
            
            // GetGateway may itself fall back to the base gateway if the hub call throws, so the
            // health check can target a locally known gateway.
            var gateway = this.GetGateway(gatewayId);

            health.GatewayID = gateway.ID;
            health.TimeChecked = DateTime.Now;

            HealthApi api = new HealthApi(gateway.Host);

            try
            {
                Identity identity = api.GetHealth(0);

                // A mismatched identity only logs and warns the user; the gateway is still
                // reported as up.
                if (gateway.ID != identity.Id)
                {
                    LogManager.LogDebug($"Expected ID {gateway.ID} for this Gateway, but got {identity.Id}");
                    UIManager.ShowWarningMessage(string.Format(MsgResources.GatewayIdMismatch, gateway.ID, identity.Id));
                }

                health.Message = "Healhy!";
                health.Hostname = identity.Hostname;
                health.Up = true;
            }
            catch (Daldevel.Gateway.Client.Client.ApiException apiException)
            {
                health.Message = apiException.Message;
                health.Up = false;
            }

            return health;
        }
        catch (Exception exception)
        {
            this.HandleException(exception);
            return health;
        }
    }
    
    /// <summary>
    /// Returns either a token with a null message or a null token with an error message. No
    /// exception escapes; every failure is turned into a message string.
    /// </summary>
    public override (DaldevelGatewayToken?, string?) GenerateToken(Connection connection, string? alternateHost)
    {
        if (Parent.IsOffline)
        {
            return (null, MsgResources.TheDataSourceIsOffline);
        }
        
        try
        {
            var dataSourceId = Parent.ID;
            // A connection still set to the default gateway ID resolves to the hub's default
            // gateway, or to the first gateway listed.
            var gatewayId = ResolveGatewayId(connection.VPN.DaldevelGatewayID.ToGuid());

            Daldevel.Hub.Clients.Gateway? gatewayClient;
            try
            {
                // Any failure fetching the raw gateway is reported as access denied rather than as
                // the underlying error.
                gatewayClient = DaldevelHubDataSourceManager.GetGatewayRaw(dataSourceId, gatewayId);
            }
            catch (Exception)
            {
                return (null, MsgResources.AccessDeniedConfiguredGatewayCantBeUsedByTheCurrentUser);
            }

            bool canUseGateway = DaldevelHubDataSourceManager.CurrentUserCanUseGateway(dataSourceId, connection, gatewayClient);

            if (!canUseGateway)
            {
                return (null, MsgResources.AccessDeniedConfiguredGatewayCantBeUsedByTheCurrentUser);
            }
            
            var gateway = DaldevelHubDataSourceManager.ConvertToDaldevelGateway(dataSourceId, gatewayClient);

            PrivateKey privateKey;
            try
            {
                // The signing key comes from the hub per gateway; without it no token can be
                // produced, so the cause is logged and a generic message returned.
                privateKey = DaldevelHubDataSourceManager.GetGatewayPrivateKey(dataSourceId, gateway.ID);
            }
            catch (Exception exception)
            {
                LogManager.LogError(exception);
                return (null, MsgResources.GatewayPrivateKeyIsMissing);
            }

            DaldevelGatewaySession session;
            
            // Telnet, Windows Admin Center, web browser, gateway tunnel and PowerShell over WinRM
            // use JMUX claims. Every other type, PowerShell over SSH included, uses association
            // claims, whose protocol mapping throws for unsupported types.
            bool isJmuxSession = connection.ConnectionType switch
            {
                ConnectionType.Telnet or
                       ConnectionType.WindowsAdminCenter or
                       ConnectionType.WebBrowser or
                       ConnectionType.DaldevelGatewayTunnel => true,
                ConnectionType.PowerShell when connection.PowerShell.RemoteConsoleConnectionMode != PowerShellRemoteConsoleConnectionMode.ssh => true,
                _ => false
            };
            
            string token;
            if (isJmuxSession)
            {
                // A null claims result carries its reason in tokenError, for example a tunnel with
                // no listener target and no allow rule.
                var (claims, tokenError) = ExtractJmuxTokenClaims(connection, alternateHost, gateway.ID);
                if (claims == null)
                {
                    return (null, tokenError);
                }
                
                session = ExtractSessionData(claims);
                // The gateway's public key ID is passed with the private key so the gateway can
                // tell which key verifies the signature.
                token = TokenUtils.Sign(claims, privateKey, gateway.PublicKeyId.ToString()).Token;
            }
            else
            {
                AssociationClaims claims = ExtractAssociationTokenClaims(connection, alternateHost, gateway.ID);
                
                session = ExtractSessionData(claims);
                token = TokenUtils.Sign(claims, privateKey, gateway.PublicKeyId.ToString()).Token;
            }

            // Both claim builders receive gateway.ID, so a mismatch only leads to a debug log and
            // the session's ID is still used below.
            if (session.GatewayID != gateway.ID)
            {
                LogManager.LogDebug($"Gateway ID mismatch: {session.GatewayID} != {gateway.ID}");
            }

            // A malformed gateway host makes this constructor throw, which ends in the outer catch
            // with the exception message.
            Uri gatewayUrl = new(gateway.Host);
            
            string? kdcProxyUrl = null;
            // The KDC proxy URL is built only when both the KDC server URL and the Kerberos realm
            // are set. The realm is lowercased inside the signed claims, and the URL is the
            // gateway host, then /jet/KdcProxy/, then the signed token.
            if (!string.IsNullOrEmpty(gateway.KdcServerUrl) && !string.IsNullOrEmpty(gateway.KerberosRealm))
            {
                var kdcSign = TokenUtils.Sign(new KdcClaims(gateway.ID, gateway.KdcServerUrl, gateway.KerberosRealm.ToLower()), privateKey, gateway.PublicKeyId.ToString());
                kdcProxyUrl = gateway.Host + "/jet/KdcProxy/" + kdcSign.Token;
            }

            // The TCP hostname replaces the URL host only for association sessions that have one
            // configured. JMUX sessions always use the URL host. The port defaults to 8080 when
            // RdpPort is null.
            var gatewayToken = new DaldevelGatewayToken
            {
                GatewayID = session.GatewayID,
                SessionID = session.ID,
                GatewayHost = !string.IsNullOrEmpty(gateway.TcpHostname) && session.Type == DaldevelGatewaySessionType.AssociationClaims ? gateway.TcpHostname : gatewayUrl.Host,
                GatewayPort = gateway.RdpPort ?? 8080,
                GatewayUrl = gatewayUrl,
                Token = token,
                KdcProxyUrl = kdcProxyUrl,
                PrimaryDestination = session.Host,
            };

            // The session is registered only after signing succeeds; if registration throws, the
            // outer catch drops the already built token and returns an error.
            DaldevelHubDataSourceManager.CreateGatewaySession(dataSourceId, gateway.ID, session, connection);

            return (gatewayToken, null);
        }
        catch (Exception exception)
        {
            this.HandleException(exception);
            var message = exception.Message;
            if (exception is Daldevel.Hub.Clients.ApiException apiException && apiException.IsForbidden())
            {
                if (apiException.Response.Equals(ForbidResultReason.PlanGatewayConnectionLimit.ToString()))
                {
                    message = MsgResources.YouCanOnlyRunUpTo5ConcurrentSessionsWithAnUnlicensedDaldevelGateway;
                }
            }
            return (null, message);
        }
    }

    /// <summary>
    /// When offline, the ID is passed to the base unresolved; on a hub failure, the base receives
    /// the resolved ID instead.
    /// </summary>
    public override DaldevelGateway GetGateway(Guid gatewayIDOrDefault)
    {
        if (Parent.IsOffline)
        {
            return base.GetGateway(gatewayIDOrDefault);
        }
        
        var dataSourceId = Parent.ID;
        // Resolving a default ID calls GetGateways, so this can hit the hub twice.
        var gatewayId = ResolveGatewayId(gatewayIDOrDefault);

        try
        {
            return DaldevelHubDataSourceManager.GetGateway(dataSourceId, gatewayId);
        }
        catch (Exception exception)
        {
            this.HandleException(exception);
            return base.GetGateway(gatewayId);
        }
    }

    /// <summary>
    /// Returns the hub's gateway list for this data source; when offline or after a reported hub
    /// failure, the base list is returned instead.
    /// </summary>
    public override IEnumerable<DaldevelGateway> GetGateways()
    {
        if (Parent.IsOffline)
        {
            return base.GetGateways();
        }
        
        var dataSourceId = Parent.ID;

        try
        {
            return DaldevelHubDataSourceManager.GetGateways(dataSourceId);
        }
        catch (Exception exception)
        {
            this.HandleException(exception);
            return base.GetGateways();
        }
    }

    /// <summary>
    /// A non-empty alternateHost overrides both host and port; otherwise they come from the
    /// connection. Each call creates a new association ID, so repeated token requests never share
    /// one.
    /// </summary>
    private static AssociationClaims ExtractAssociationTokenClaims(Connection connection, string? alternateHost, Guid gatewayId)
    {
        var host = string.IsNullOrEmpty(alternateHost) ? GetConnectionHost(connection) : ConnectionBusinessHelper.TrimPort(alternateHost);
        var port = string.IsNullOrEmpty(alternateHost) ? GetConnectionPort(connection) : ConnectionBusinessHelper.ExtractPort(alternateHost, -1);

        TargetAddr mainDestination = new("tcp", host, port);

        var associationId = Guid.NewGuid();
        
        var protocol = GetAssociationProtocol(connection);

        AssociationClaims claims = new AssociationClaims(gatewayId, mainDestination, protocol, associationId);

        // Alternate destinations are attached only in Allow or Default mode and only when the list
        // is non-empty; each entry goes through TargetAddr.Parse, which can throw into
        // GenerateToken's catch.
        if (new[] { AlternateHostMode.Allow, AlternateHostMode.Default }.Contains(connection.AlternateHostMode))
        {
            if (connection.AlternateHostList.Length > 0)
            {
                claims.AlternateDestinations = connection.AlternateHostList.Select((g) => TargetAddr.Parse(g)).ToList();
            }
        }

        return claims;
    }

    private static (JmuxClaims?, string?) ExtractJmuxTokenClaims(Connection connection, string? alternateHost, Guid gatewayId)
    {
        TargetAddr mainDestination;
        switch (connection.ConnectionType)
        {
            case ConnectionType.WebBrowser:
            {
                Uri url;
                if (!connection.WebBrowserUrl.Contains("://", StringComparison.OrdinalIgnoreCase))
                {
                    url = new Uri("http://" + connection.WebBrowserUrl);
                }
                else
                {
                    url = new Uri(connection.WebBrowserUrl);
                }

                mainDestination = new TargetAddr(url);
                break;
            }
            case ConnectionType.WindowsAdminCenter:
            {
                Uri url;
                if (!connection.WindowsAdminCenter.Url.Contains("://", StringComparison.OrdinalIgnoreCase))
                {
                    url = new Uri("https://" + connection.WindowsAdminCenter.Url);
                }
                else
                {
                    url = new Uri(connection.WindowsAdminCenter.Url);
                }

                mainDestination = new TargetAddr(url);
                break;
            }
            case ConnectionType.DaldevelGatewayTunnel:
            {
                // The first listener with a target is the main destination. Without one, the first
                // allow rule's target filter is split into host and port, and with no rules either
                // the claims cannot be built.
                var definedTarget = connection.DaldevelGatewayTunnel.Listeners.FirstOrDefault((listener) => listener.Target != null)?.Target;
                if (definedTarget == null)
                {
                    if (connection.DaldevelGatewayTunnel.AllowRules.IsEmpty())
                    {
                        return (null, MsgResources.AtLeastOneJmuxRuleIsExpected);
                    }

                    var firstTargetFilter = connection.DaldevelGatewayTunnel.AllowRules.First().TargetFilter;
                    var host = ConnectionBusinessHelper.TrimPort(firstTargetFilter);
                    var port = ConnectionBusinessHelper.ExtractPort(firstTargetFilter, -1);

                    mainDestination = new TargetAddr("tcp", host, port);
                }
                else
                {
                    mainDestination = TargetAddr.Parse(definedTarget);
                }
                break;
            }
            default:
            {
                var host = string.IsNullOrEmpty(alternateHost) ? GetConnectionHost(connection) : ConnectionBusinessHelper.TrimPort(alternateHost);
                var port = string.IsNullOrEmpty(alternateHost) ? GetConnectionPort(connection) : ConnectionBusinessHelper.ExtractPort(alternateHost, -1);
                mainDestination = new TargetAddr("tcp", host, port);
                break;
            }
        }

        // The protocol lookup returns a value or an error message; if it returned neither, an
        // empty-string error is returned, which still counts as failure because claims stay null.
        var (jmuxProtocol, protocolError) = GetJmuxProtocol(connection);
    
        ApplicationProtocol protocol; 
        if (jmuxProtocol is { } value)
        {
            protocol = value;
        } else if (protocolError is { } error)
        {
            return (null, error);
        }
        else
        {
            return (null, string.Empty);
        }
    
        var associationId = Guid.NewGuid();

        JmuxClaims claims = new JmuxClaims(gatewayId, mainDestination, protocol, associationId);
        
        // For the web browser, the AllowAnyAdditionalHosts setting chooses which of the two
        // additional-host claim methods is applied.
        if (connection.ConnectionType == ConnectionType.WebBrowser)
        {
            if (connection.Web.AllowAnyAdditionalHosts)
            {
                claims.HttpAllowAnyAdditional();
            }
            else
            {
                claims.HttpExpandAdditionals();
            }
        }
        else if (connection.ConnectionType == ConnectionType.DaldevelGatewayTunnel)
        {
            // For a tunnel, the additional destinations are every listener target followed by
            // every allow rule target. Only entries whose string form equals the main destination
            // are left out, so a target appearing both as a listener and as a rule is added twice.
            List<TargetAddr> additionals = new List<TargetAddr>();
            var mainDestinationStringified = mainDestination.ToString();
            
            connection.DaldevelGatewayTunnel.Listeners
                .Select((listener) => listener.Target)
                .FilterOutNull()
                .Select((listenerTarget) => TargetAddr.Parse(listenerTarget))
                .Where((listenerTargetParsed) => !listenerTargetParsed.ToString()!.Equals(mainDestinationStringified))
                .ForEach((listenerTargetParsed) =>
                {
                    additionals.Add(listenerTargetParsed);
                });
            
            connection.DaldevelGatewayTunnel.AllowRules
                .Select((rule) =>
                {
                    string targetFilter = rule.TargetFilter;
                    var host = ConnectionBusinessHelper.TrimPort(targetFilter);
                    var port = ConnectionBusinessHelper.ExtractPort(targetFilter, -1);
                    return new TargetAddr("tcp", host, port);
                })
                .Where((targetFilter) => !targetFilter.ToString().Equals(mainDestinationStringified))
                .ForEach((targetFilter) =>
                {
                    additionals.Add(targetFilter);
                });
            
            claims.AdditionalDestinations = additionals;
        }

        return (claims, null);
    }

    /// <summary>
    /// Maps connection types to association protocols. PowerShell uses SSH-PowerShell only in ssh
    /// mode and WinRM otherwise; the Active Directory console picks LDAPS or LDAP from its flag;
    /// any other type throws with a localized message.
    /// </summary>
    private static ApplicationProtocol GetAssociationProtocol(Connection connection)
    {
        ApplicationProtocol protocol = connection.ConnectionType switch
        {
            ConnectionType.RDPConfigured => ApplicationProtocol.Rdp,
            ConnectionType.ARD => ApplicationProtocol.Ard,
            ConnectionType.VNC => ApplicationProtocol.Vnc,
            ConnectionType.Putty or ConnectionType.SSHTunnel or ConnectionType.SSHShell => ApplicationProtocol.Ssh,
            ConnectionType.SFTPTransfer => ApplicationProtocol.Sftp,
            ConnectionType.SCPTransfer => ApplicationProtocol.Scp,
            ConnectionType.Telnet => ApplicationProtocol.Telnet,
            ConnectionType.PowerShell when connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.ssh => ApplicationProtocol.SshPwsh,
            ConnectionType.PowerShell => HubDaldevelGatewaySubDataSource.GetPowershellWinRMProtocol(connection),
            ConnectionType.ActiveDirectoryConsole => connection.ActiveDirectoryConsole.IsLDAPS ? ApplicationProtocol.Ldaps : ApplicationProtocol.Ldap,
            _ =>
                throw new Exception(string.Format(MsgResources.ThisProtocolIsNotSupportedByDaldevelGatewayX, connection.ConnectionType.ToString()))
        };
        return protocol;
    }

    /// <summary>
    /// VNC keeps its host in its own settings rather than in the common Host field.
    /// </summary>
    private static string GetConnectionHost(Connection c)
        => c.ConnectionType == ConnectionType.VNC ? c.VNC.Host : c.Host;

    /// <summary>
    /// Port precedence is the custom port, then the connection type's host port, then its default
    /// port. For example, a custom port of "abc" fails to parse, is logged, and falls through to
    /// the type lookup. An unknown type yields -1, and a host port of 0 is replaced by the type's
    /// default port.
    /// </summary>
    private static int GetConnectionPort(Connection c)
    {
        if (!string.IsNullOrWhiteSpace(c.CustomPort))
        {
            try
            {
                return int.Parse(c.CustomPort);
            }
            catch (Exception)
            {
                BusinessManager.LogService.LogDebug("Invalid Custom Port: " + c.CustomPort);
            }
        }

        var ct = ConnectionTypeManager.Find(c.ConnectionType, c.ConnectionSubType);

        if (ct == null)
        {
            return -1;
        }

        var port = ct.GetHostPort(c);

        if (port == 0)
        {
            port = ct.GetDefaultPort(c);
        }

        return port;
    }
    
    /// <summary>
    /// Only types on the JMUX path have a protocol here. PowerShell in ssh mode is rejected,
    /// although GenerateToken already routes it to association claims.
    /// </summary>
    private static (ApplicationProtocol?, string?) GetJmuxProtocol(Connection connection)
    {
        switch (connection.ConnectionType)
        {
            case ConnectionType.PowerShell:
            {
                if (connection.PowerShell.RemoteConsoleConnectionMode == PowerShellRemoteConsoleConnectionMode.ssh)
                {
                    var errorMsg = string.Format(MsgResources.ThisProtocolIsNotSupportedByDaldevelGatewayX, connection.PowerShell.RemoteConsoleConnectionMode.ToString());
                    return (null, errorMsg);
                }
                else
                {
                    return (GetPowershellWinRMProtocol(connection), null);
                }
            }
            case ConnectionType.WebBrowser:
            {
                var protocol = connection.WebBrowserUrl.StartsWith("https://", StringComparison.Ordinal) ? ApplicationProtocol.Https : ApplicationProtocol.Http;
                return (protocol, null);
            }
            case ConnectionType.WindowsAdminCenter:
            {
                var protocol = connection.WindowsAdminCenter.Url.StartsWith("http://", StringComparison.Ordinal) ? ApplicationProtocol.Http : ApplicationProtocol.Https;
                return (protocol, null);
            }
            case ConnectionType.Telnet:
                {
                    ApplicationProtocol protocol = ApplicationProtocol.Telnet;
                    return (protocol, null);
                }
            case ConnectionType.DaldevelGatewayTunnel:
                {
                    ApplicationProtocol protocol = ApplicationProtocol.Tunnel;
                    return (protocol, null);
                }
            default:
                {
                    var errorMsg = string.Format(MsgResources.ThisProtocolIsNotSupportedByDaldevelGatewayX, connection.ConnectionType.ToString());
                    return (null, errorMsg);
                }
        }
    }

    /// <summary>
    /// WinRM over HTTPS is chosen when the PowerShell settings enable SSL, otherwise HTTP. A
    /// non-PowerShell connection is only logged and still gets a WinRM protocol.
    /// </summary>
    private static ApplicationProtocol GetPowershellWinRMProtocol(Connection connection)
    {
        if (connection.ConnectionType != ConnectionType.PowerShell)
        {
            LogManager.LogDebug($"Invalid Connection Type: {connection.ConnectionType}");
        }

        if (connection.PowerShell.UseSSL)
        {
            return ApplicationProtocol.WinrmHttpsPwsh;
        }
        
        return ApplicationProtocol.WinrmHttpPwsh;
    }

    /// <summary>
    /// Exceptions are forwarded only when the parent implements IHubExceptionHandler; otherwise
    /// they are dropped silently and callers continue with their fallback values.
    /// </summary>
    void HandleException(Exception e)
    {
        if(Parent is not IHubExceptionHandler hubExceptionHandler) return;
        hubExceptionHandler.HandleException(e);
    }

    /// <summary>
    /// A non-default ID is returned as is. For the default ID, the first gateway flagged IsDefault
    /// wins, then the first gateway listed, and Guid.Empty when the list is empty. The list comes
    /// from GetGateways, so when offline it is the base class's list.
    /// </summary>
    Guid ResolveGatewayId(Guid gatewayId)
    {
        if (gatewayId != DEFAULT_GATEWAY_ID)
        {
            return gatewayId;
        }

        var gateways = GetGateways().ToList();

        var defaultGateway = gateways.FirstOrDefault((DaldevelGateway g) => g.IsDefault);
        if (defaultGateway != null)
        {
            return defaultGateway.ID;
        }
        
        if(gateways.Count == 0)
        {
            return Guid.Empty;
        }
        
        return gateways.First().ID;
    }
}
