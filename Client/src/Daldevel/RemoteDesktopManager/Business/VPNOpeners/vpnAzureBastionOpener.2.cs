/*
 * Opens and closes Azure Bastion connections for remote desktop entries, in one of two modes set
 * on the bastion entry. Opening resolves the target virtual machine, authenticates, looks up the
 * bastion host, and then either copies gateway settings from a generated .rdp string onto the
 * entry or starts a local tunnel. Tunnels are kept in a static dictionary keyed by their context
 * id. That id becomes the VPN name returned to the caller, and the caller must pass it back to
 * Close to find and dispose the tunnel. Errors raised during the background work are captured and
 * shown as user messages after the progress dialog closes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Forms;
using Daldevel.Az;
using Daldevel.Az.Bastion;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    [Client.OpenerForVPNTypeDescriptor(typeof(AzureBastionVPNTypeDescriptor))]
    public class VPNAzureBastionOpener : VPNOpener
    {
        /// <summary>
        /// Shared by all instances of the opener, so any instance can close a tunnel that another
        /// one opened. DoOpen adds an entry only after a tunnel has initialized, and DoClose
        /// removes it before tearing the tunnel down.
        /// </summary>
        private static readonly Dictionary<Guid, Tunnel> Tunnels = new Dictionary<Guid, Tunnel>();

        public override RemoteDesktopManager.VPNApplication Application => RemoteDesktopManager.VPNApplication.AzureBastion;

        public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
            // The same entry is passed as both the target and the bastion connection, so the
            // entry's own AzureBastion settings describe the bastion used to reach it.
            return DoOpen(vpn, vpn);
        }

        public override bool Close(string vpnName, Connection vpn)
        {
            return DoClose(vpnName, vpn);
        }

        /// <summary>
        /// connection is the target whose host, port and RDP gateway fields may be rewritten;
        /// azbConnection supplies the bastion, credential and proxy settings. Returns null only
        /// when a user override exists and no Azure Bastion VPN type is found. Otherwise it returns
        /// a VpnResult whose success flag is false after an error or a cancel.
        /// </summary>
        protected VpnResult DoOpen(Connection connection, Connection azbConnection)
        {
            var userOverride = ConnectionManager.DataSource.Context.UserOverride.GetConnectionOverride(azbConnection);
            if (userOverride != null)
            {
                var vpnType = VPNManager.Find(RemoteDesktopManager.VPNApplication.AzureBastion, string.Empty);
                if (vpnType == null)
                    return null;

                // A per-user override replaces the bastion user name before the credential
                // override and preparation below are applied.
                vpnType.SetUserName(azbConnection, userOverride.UserName);
            }

            ConnectionOverrideManager.ApplyOverride(azbConnection, OverrideMode.Credentials, true);

            CredentialTypeManager.PrepareCredentials(azbConnection, azbConnection.CredentialConnectionID,
                CredentialRepositoryDestination.AzureBastion);

            // The default VPN name is the bastion host. In Tunnel mode it is replaced by the
            // tunnel id, which DoClose parses back into a Guid.
            string vpnName = azbConnection.AzureBastion.Host;

            Exception exception = null;

            var resourceInfo = AzureManager.ResolveAzureResourceInfo(connection);

            // Values resolved from the target entry take priority. The bastion's subscription and
            // resource group, after variable substitution, fill only the fields that are empty.
            if (string.IsNullOrEmpty(resourceInfo.SubscriptionID))
            {
                resourceInfo.SubscriptionID = VariableManager.ReplaceVariables(
                    azbConnection.AzureBastion.SubscriptionID, azbConnection);
            }

            if (string.IsNullOrEmpty(resourceInfo.ResourceGroup))
            {
                resourceInfo.ResourceGroup = VariableManager.ReplaceVariables(
                    azbConnection.AzureBastion.ResourceGroup, azbConnection);
            }

            // The VM name depends on UseEntryNameAsAzureResourceName: an entry named A with host B
            // targets VM A when the flag is set and VM B when it is not.
            var vm = new VirtualMachine(resourceInfo.SubscriptionID, resourceInfo.ResourceGroup,
                connection.AzureResourceInfo.UseEntryNameAsAzureResourceName ? connection.Name : connection.Host);

            LogManager.LogDebug($"Resolved Azure Resource ID: {vm}");

            DialogResult res;
            // One token is shared by every Azure call in the background work. The dialog's cancel
            // action triggers it, and the source is disposed only after the dialog has returned.
            using (var cts = new System.Threading.CancellationTokenSource())
            {
                // Exceptions inside the callback are stored in exception instead of propagating,
                // so they are reported once the dialog is closed.
                res = UIManager.ShowCancellableWaitProgress(MsgResources.OpeningVPNConnection, () =>
                {
                    try
                    {
                        string tenantId = null;
                        // An empty TenantID is passed to the client as null, not as an empty
                        // string.
                        if (!string.IsNullOrEmpty(azbConnection.AzureBastion.TenantID))
                        {
                            tenantId = azbConnection.AzureBastion.TenantID;
                        }

                        var auth = AzureAuthenticator.Create(connection, azbConnection.AzureBastion);

                        var az = new Daldevel.Az.Bastion.Client(auth, AzureManager.GetCloud(azbConnection.AzureBastion.AzureCloud),
                                   tenantId);
                        // Tracks who owns the Bastion client. Once a tunnel is registered, the
                        // tunnel holds the client and the finally block must not dispose it. On
                        // every other path, failures included, the client is disposed here.
                        var clientOwnedByTunnel = false;
                        try
                        {
                            // The host lookup uses the bastion's own subscription and resource
                            // group, not those resolved for the VM, so the bastion can live in a
                            // different group from the target. The async calls are blocked on
                            // synchronously inside the dialog's work callback.
                            var host = az.GetHost(VariableManager.ReplaceVariables(azbConnection.AzureBastion.SubscriptionID, azbConnection), VariableManager.ReplaceVariables(azbConnection.AzureBastion.ResourceGroup, azbConnection), azbConnection.AzureBastion.Host, cts.Token).GetAwaiter().GetResult();

                            switch (azbConnection.AzureBastion.VPNMode)
                            {
                                case AzureBastionVPNMode.NativeClient:
                                    var connectionString = az.GetRdpFile(host, vm, cts.Token).GetAwaiter().GetResult();
                                    // The .rdp content is parsed into a throwaway RDP entry. Only
                                    // host, port and gateway fields are copied onto the target, so
                                    // its other settings stay unchanged.
                                    var conn = ConnectionManager.CreateConnectionInstance(ConnectionType.RemoteDesktop);
                                    if (!ImportExportManager.ImportFromRDPStringAzure(conn, connectionString))
                                    {
                                        LogManager.LogSilentError("Invalid .rdp contents", true);
                                        throw new Exception(MsgResources.InvalidRemoteDesktopSession);
                                    }

                                    connection.SetHost(conn.Host);
                                    connection.HostPort = conn.HostPort;
                                    connection.RDP.AlternateFullAddress = conn.RDP.AlternateFullAddress;
                                    connection.RDP.GatewayHostname = conn.RDP.GatewayHostname;
                                    connection.RDP.GatewayAccessToken = conn.RDP.GatewayAccessToken;
                                    connection.RDP.GatewayCredentialsSource = conn.RDP.GatewayCredentialsSource;
                                    connection.RDP.GatewayUsageMethod = conn.RDP.GatewayUsageMethod;
                                    connection.RDP.GatewayProfileUsageMethod = conn.RDP.GatewayProfileUsageMethod;

                                    break;
                                case AzureBastionVPNMode.Tunnel:
                                    // The connection type descriptor supplies the default port the
                                    // tunnel forwards to, so entry types without a
                                    // ConnectionTypeDescriptor cannot be tunnelled.
                                    var descriptor =
                                        ConnectionTypeManager.GetDescriptor(connection) as ConnectionTypeDescriptor;
                                    if (descriptor == null)
                                    {
                                        throw new Exception(MsgResources.NoPortFound);
                                    }

                                    var context = new WebContext
                                    {
                                        RemoteCertificateValidationCallback = (sender, certificate, chain, errors) =>
                                        {
                                            // The application's own validation runs first. The
                                            // user is prompted only when that validation rejects
                                            // the certificate, and if the prompt throws, the error
                                            // is logged and the certificate stays rejected.
                                            var valid = ApplicationManager.ValidateCertificate(certificate, chain);
                                            if (valid)
                                            {
                                                return valid;
                                            }

                                            try
                                            {
                                                if (certificate != null)
                                                {
                                                    using (var cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(certificate))
                                                    {
                                                        valid = ApplicationManager.ShowCertificatePrompt(cert, chain);
                                                    }
                                                }
                                            }
                                            catch (Exception e)
                                            {
                                                LogManager.LogSilentError(e);
                                            }

                                            return valid;
                                        },
                                        Proxy = GetProxy(azbConnection)
                                    };

                                    var tunnel = new Tunnel(az);

                                    try
                                    {
                                        // The tunnel is added to Tunnels only if Initialize
                                        // succeeds. A tunnel that fails is disposed and rethrown,
                                        // so it never appears in the dictionary and its client is
                                        // freed by the outer finally.
                                        tunnel.Initialize(host, vm, descriptor.GetDefaultPort(connection), cts.Token, connection.HostPort, context);
                                        Tunnels.Add(tunnel.Context.Id, tunnel);
                                        clientOwnedByTunnel = true;
                                    }
                                    catch
                                    {
                                        tunnel.Dispose();
                                        throw;
                                    }

                                    vpnName = tunnel.Context.Id.ToString();

                                    break;
                                default:
                                    throw new Exception(String.Format(MsgResources.UnsupportedEntryTypeX, azbConnection.AzureBastion.VPNMode));
                            }
                        }
                        finally
                        {
                            if (!clientOwnedByTunnel)
                            {
                                az.Dispose();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }, cts.Cancel);
            }

            // A cancelled dialog with no stored exception still gives a failed result, because
            // HandleError returns without showing anything when the exception is null.
            if (exception != null || res != DialogResult.OK)
            {
                HandleError(exception, azbConnection);
                return new VpnResult(connection, azbConnection, vpnName, false, null, Application, ApplicationSubType, false);
            }

            return new VpnResult(connection, azbConnection, vpnName, true, null, Application, ApplicationSubType, false);
        }

        protected bool DoClose(string vpnName, Connection azbConnection)
        {
            // Only Tunnel mode holds state that needs releasing, so native client mode reports
            // success straight away.
            if (azbConnection.AzureBastion.VPNMode != AzureBastionVPNMode.Tunnel)
                return true;

            bool closed = false;

            Exception exception = null;
            // A name that is not a Guid, or an id that is not registered, returns false without
            // showing a dialog. The entry is removed before teardown, so a second Close for the
            // same id also returns false even if this teardown fails.
            if (!Guid.TryParse(vpnName, out var id) || !Tunnels.Remove(id, out var tunnel))
            {
                return false;
            }

            using (var cts = new System.Threading.CancellationTokenSource())
            {
                // Teardown is bounded: the token cancels after five seconds even if the user does
                // nothing.
                cts.CancelAfter(TimeSpan.FromSeconds(5));

                var res = UIManager.ShowCancellableWaitProgress(MsgResources.ClosingVPNConnection, () =>
                {
                    try
                    {
                        // Dispose runs even if Uninitialize throws.
                        try
                        {
                            tunnel?.Uninitialize(cts.Token);
                        }
                        finally
                        {
                            tunnel?.Dispose();
                        }
                        closed = true;
                    }
                    catch (Exception e)
                    {
                        exception = e;
                    }
                }, cts.Cancel);

                // An error is shown only when teardown did not finish. Success also requires the
                // dialog itself to end with OK.
                if (!closed && exception != null)
                {
                    HandleError(exception, azbConnection);
                }

                return res == DialogResult.OK && closed;
            }
        }


        private static IWebProxy GetProxy(Connection azbConnection)
        {
            string address = null;
            string username = null;
            string password = null;
            switch (azbConnection.AzureBastion.ProxyType)
            {
                case AzureBastionProxyType.Http:
                case AzureBastionProxyType.Https:
                    address = $"http://{azbConnection.AzureBastion.ProxyHost}:{azbConnection.AzureBastion.ProxyHostPort}";
                    break;
                default:
                    return null;
            }

            var proxy = new WebProxy(address);

            username = azbConnection.AzureBastion.ProxyUsername;
            password = azbConnection.AzureBastion.ProxyPassword;
            // A resolved credential entry always replaces the inline user name, but it replaces
            // the password only when its own password is non-empty.
            if (!string.IsNullOrEmpty(azbConnection.AzureBastion.ProxyCredentialConnectionID))
            {
                var credentialInfo = BusinessManager.ConnectionService.GetCredentialResolved(azbConnection, azbConnection.AzureBastion.ProxyCredentialConnectionID,
                    CredentialRepositoryDestination.Connection);
                if (credentialInfo != null)
                {
                    username = credentialInfo.UserName;
                    if (!string.IsNullOrEmpty(credentialInfo.Password))
                    {
                        password = credentialInfo.Password;
                    }
                }
            }

            // Credentials are attached only when both the user name and the password are
            // non-empty; otherwise the proxy is used without credentials.
            if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password))
            {
                proxy.Credentials = new NetworkCredential(username, password);
            }
            return proxy;
        }

        /// <summary>
        /// Maps known Azure and Bastion exceptions to localized messages, stays silent on
        /// cancellation, and shows a generic message for any other exception.
        /// </summary>
        private static void HandleError(Exception e, Connection azbConnection)
        {
            if (e == null)
            {
                return;
            }

            string message;
            switch (e)
            {
                case AzHttpException ex:
                    // Each message names the resource id carried by the exception when it has one,
                    // and the bastion host otherwise. Codes other than 403, 401 and 404 are shown
                    // as numbers in the generic failure text.
                    message = ex.Code switch
                    {
                        HttpStatusCode.Forbidden => string.Format(MsgResources.AzureBastionAccessToResourceXForbidden, ex.ResourceID ?? azbConnection.AzureBastion.Host),
                        HttpStatusCode.Unauthorized => string.Format(MsgResources.AzureBastionAccessToResourceXNotAuthorized, ex.ResourceID ?? azbConnection.AzureBastion.Host),
                        HttpStatusCode.NotFound => string.Format(MsgResources.AzureBastionResourceXNotFound, ex.ResourceID ?? azbConnection.AzureBastion.Host),
                        _ => string.Format(MsgResources.AzureBastionFailedToConnectToResourceXWithErrorCodeX,
                            ex.ResourceID ?? azbConnection.AzureBastion.Host, ex.Code)
                    };

                    if (!string.IsNullOrEmpty(ex.Message))
                    {
                        message = message + Environment.NewLine + Environment.NewLine + ex.Message;
                    }

                    // An unauthorized response also flushes this entry's cached Azure credential.
                    if (ex.Code == HttpStatusCode.Unauthorized)
                    {
                        AzureCredentialCache.FlushCredential(azbConnection.IDString);
                    }
                    break;
                case BastionTunnelException ex:
                    message = MsgResources.AzureBastionTunnelError + ". " + ex.Message;
                    break;
                case BastionNotProvisionedException ex:
                    message = string.Format(MsgResources.AzureBastionUnavailableCurrentStateIsX, ex.ProvisioningState);
                    break;
                case BastionNotSupportedException ex:
                    message = string.Format(MsgResources.AzureBastionNotSupportedWithSkuXAndNativeClientX, ex.Sku, ex.NativeClientSupport);
                    break;
                case BastionIPConnectNotSupportedException:
                    message = MsgResources.AzureBastionIpConnectionNotSupported;
                    break;
                // TaskCanceledException derives from OperationCanceledException. Both come from
                // the user cancelling or from the close timeout, so no message is shown.
                case TaskCanceledException:
                case OperationCanceledException:
                    return;
                default:
                    message = MsgResources.AnUnexpectedErrorOccured;
                    break;
            }

            if (!string.IsNullOrEmpty(message))
            {
                UIManager.ShowErrorMessage(message);
            }
        }

    }
}
