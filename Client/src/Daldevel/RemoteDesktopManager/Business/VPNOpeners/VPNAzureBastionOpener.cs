/*
 * Opens and closes an Azure Bastion route for a connection, either by rewriting the connection's
 * RDP settings from a Bastion-issued .rdp file or by starting a local tunnel kept in a static
 * table. Open hands off to DoOpen, which applies credential overrides, resolves the target VM's
 * subscription and resource group, picks the mode, then runs the Bastion calls inside a
 * cancellable wait dialog. In tunnel mode the returned VPN name is the tunnel's Guid, and Close
 * later parses that name to find, uninitialize and dispose the same tunnel. Errors caught by
 * either worker go to HandleError, which turns Azure and Bastion exceptions into user messages.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Client;
using Daldevel.Az;
using Daldevel.Az.Bastion;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.VPNTypeDescriptors;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
	[OpenerForVPNTypeDescriptor(typeof(AzureBastionVPNTypeDescriptor))]
	public class VPNAzureBastionOpener : VPNOpener
	{
		/// <summary>
		/// Shared by all instances and keyed by tunnel context id; an entry is added only after
		/// Initialize succeeds and is removed by DoClose before teardown, so closing the same name
		/// twice finds nothing the second time.
		/// </summary>
		private static readonly Dictionary<Guid, Tunnel> Tunnels = new Dictionary<Guid, Tunnel>();
		public override VPNApplication Application => VPNApplication.AzureBastion;

		public override bool Close(VPNAddOnCloseParameters closeParameters)
		{
			return DoClose(closeParameters.VPNName, closeParameters.Session);
		}

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Reviewed.")]
		public override VpnResult Open(ConnectionEngine engine, Connection vpn, OpenConnectionParameter parameter = null)
		{
			base.Open(engine, vpn, parameter);

			// The same entry is passed as both the target and the bastion connection, so the
			// bastion settings are read from the connection being opened.
			return DoOpen(engine, vpn, vpn);
		}

		protected bool DoClose(string vpnName, Connection azbConnection)
		{
			// A name that is not a Guid, such as the bastion host name returned in RemoteDesktop
			// mode, or an id already removed, counts as closed and returns true without showing
			// any UI.
			if (!Guid.TryParse(vpnName, out var tunnelId) || !Tunnels.Remove(tunnelId, out var tunnel))
			{
				return true;
			}

			bool closed = false;
			Exception exception = null;

			using var cts = new CancellationTokenSource();
			// Teardown gets five seconds before the token is cancelled; the dialog's cancel action
			// also calls Cancel on the same source.
			cts.CancelAfter(TimeSpan.FromSeconds(5));

			var result = UIManager.ShowCancellableWaitProgress(MsgResources.ClosingVPNConnection, () =>
			{
				try
				{
					// The inner finally disposes the tunnel even when Uninitialize throws, and
					// that exception then reaches the outer catch.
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

			if (!closed && exception is not null)
			{
				HandleError(exception, azbConnection);
			}

			// Success needs both an OK dialog result and a finished teardown; a cancelled dialog
			// returns false even though the tunnel has already left the table.
			return result is DialogResult.OK && closed;
		}

        [SuppressMessage("Reliability", "CA2000:Dispose objects before losing scope", Justification = "Reviewed.")]
        [SuppressMessage("Security", "CA5364:Do Not Use Deprecated Security Protocols", Justification = "Required for compatibility.")]
        protected VpnResult DoOpen(ConnectionEngine engine, Connection connection, Connection azbConnection)
		{
			engine.AssertNotNull();

			var connectionOverride = engine.Context.UserOverride.GetConnectionOverride(azbConnection, OverrideMode.Credentials);

			// With a credential override present, its user name is written onto the bastion entry
			// through the Azure Bastion VPN type before the override and credential preparation
			// are applied.
			if (connectionOverride != null)
			{
				var vpnType = VPNManager.Find(engine, VPNApplication.AzureBastion);

				vpnType?.SetUserName(azbConnection, connectionOverride.UserName);
			}

			ConnectionOverrideManager.ApplyOverride(engine, azbConnection, OverrideMode.Credentials);
			CredentialTypeManager.PrepareCredentials(engine, azbConnection, new CredentialResolveParameters(azbConnection, CredentialRepositoryDestination.ConnectionOnly), null, null);

			// Default VPN name is the bastion host; tunnel mode replaces it with the tunnel id.
			var vpnName = azbConnection.AzureBastion.Host;

			Exception exception = null;

			var resourceInfo = AzureManager.ResolveAzureResourceInfo(engine, connection);

			// Values from the resolved resource info win; only an empty subscription or resource
			// group falls back to the bastion entry's value after variable replacement.
			if (string.IsNullOrEmpty(resourceInfo.SubscriptionID))
			{
				resourceInfo.SubscriptionID = VariableManager.ReplaceVariables(engine, azbConnection.AzureBastion.SubscriptionID, azbConnection);
			}

			if (string.IsNullOrEmpty(resourceInfo.ResourceGroup))
			{
				resourceInfo.ResourceGroup = VariableManager.ReplaceVariables(engine, azbConnection.AzureBastion.ResourceGroup, azbConnection);
			}

			// The VM's Azure name is the entry name or the entry host, depending on
			// UseEntryNameAsAzureResourceName.
			var vm = new VirtualMachine(resourceInfo.SubscriptionID, resourceInfo.ResourceGroup, connection.AzureResourceInfo.UseEntryNameAsAzureResourceName ? connection.Name : connection.Host);

			LogManager.LogDebug($"Resolved Azure Resource ID: {vm}");

			AzureBastionVPNMode vpnMode = azbConnection.AzureBastion.VPNMode;

			// Global defers to the application options; if the options also hold Global, the
			// switch below throws an unsupported-entry error.
			if (vpnMode is AzureBastionVPNMode.Global)
			{
				vpnMode = OptionManager.Options.AzureBastionVPNMode;
			}

			using (var cts = new CancellationTokenSource())
			{
				var result = UIManager.ShowCancellableWaitProgress(MsgResources.OpeningVPNConnection, () =>
				{
					try
					{
						// An empty tenant id is passed as null.
						string azbTenantId = null;

						if (!string.IsNullOrEmpty(azbConnection.AzureBastion.TenantID))
						{
							azbTenantId = azbConnection.AzureBastion.TenantID;
						}

						AzureAuthenticator auth = AzureAuthenticator.Create(engine, connection, azbConnection.AzureBastion);

						using (var client = new Daldevel.Az.Bastion.Client(auth, AzureManager.GetCloud(azbConnection.AzureBastion.AzureCloud), azbTenantId))
						{
							// The bastion host is looked up with the bastion entry's subscription
							// and group, which may differ from the VM's resolved ones. GetResult
							// blocks this worker delegate until the call ends.
							var bastion = client.GetHost(VariableManager.ReplaceVariables(engine, azbConnection.AzureBastion.SubscriptionID, azbConnection), VariableManager.ReplaceVariables(engine, azbConnection.AzureBastion.ResourceGroup, azbConnection), azbConnection.AzureBastion.Host, cts.Token).GetAwaiter().GetResult();

							switch (vpnMode)
							{
								case AzureBastionVPNMode.RemoteDesktop:
									// Azure AD auth is requested when the host is Azure AD joined
									// or SSO is enabled, otherwise password auth.
									var authType = (connection.RDP.IsAzureADHost || connection.RDP.EnableAzureADSSO) ? AuthType.AzureAD : AuthType.Password;

									// ExtractPort returns -1 when the URL has no port; only a
									// positive port is requested, otherwise the RDP default port
									// is used.
									int rdpPort = ConnectionBusinessHelper.ExtractPort(connection.Url, -1);

									var remoteDesktopFile = client.GetRdpFile(bastion, vm, cts.Token, rdpPort > 0 ? rdpPort : RDPConnectionTypeDescriptor.DefaultPort, authType).GetAwaiter().GetResult();

									// A scratch RDP connection parses the .rdp text, and only its
									// host, port, alternate address, gateway and SSO fields are
									// copied onto the real connection.
									var rdpConnection = ConnectionManager.CreateConnectionInstance(engine, ConnectionType.RDPConfigured, false, true);

									if (!ImportExportManager.ImportFromRDPStringAzure(rdpConnection, remoteDesktopFile))
									{
										LogManager.LogSilentError("Invalid .rdp contents");

										throw new Exception(MsgResources.InvalidRemoteDesktopSession);
									}

									connection.SetHost(rdpConnection.Host);
									connection.HostPort = rdpConnection.HostPort;

									connection.RDP.AlternateFullAddress = rdpConnection.RDP.AlternateFullAddress;
									connection.RDP.GatewayHostname = rdpConnection.RDP.GatewayHostname;
									connection.RDP.GatewayAccessToken = rdpConnection.RDP.GatewayAccessToken;
									connection.RDP.GatewayCredentialsSource = rdpConnection.RDP.GatewayCredentialsSource;
									connection.RDP.GatewayUsageMethod = rdpConnection.RDP.GatewayUsageMethod;
									connection.RDP.GatewayProfileUsageMethod = rdpConnection.RDP.GatewayProfileUsageMethod;
									connection.RDP.EnableAzureADSSO = rdpConnection.RDP.EnableAzureADSSO;

									break;
								case AzureBastionVPNMode.RemoteAccess:
									// The engine's stored copy of the entry is preferred for the
									// port lookup, falling back to the instance passed in.
									var entry = engine.FindConnection(connection.ID) ?? connection;

									if (ConnectionTypeManager.GetDescriptor(engine, entry) is not ConnectionTypeDescriptor connectionDescriptor)
									{
										throw new Exception(MsgResources.NoPortFound);
									}

									var options = new WebContext
									{
										RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) =>
										{
											var result = ApplicationManager.ValidateCertificate(sender, certificate, chain, sslPolicyErrors, null, false);

											if (result)
											{
												return result;
											}

											try
											{
												if (certificate is not null)
												{
													using var cert2 = new X509Certificate2(certificate);

													result = ApplicationManager.ShowCertificatePrompt(engine, cert2, chain, sslPolicyErrors);
												}
											}
											catch (Exception ex)
											{
												LogManager.LogSilentError(ex);
											}

											return result;
										},
										Proxy = GetProxy(azbConnection),
									};

									var tunnel = new Tunnel(client);

									// If Initialize or the table insert throws, the tunnel is
									// disposed and the exception rethrown to the outer catch, so
									// no half-opened tunnel stays in the table.
									try
									{
										tunnel.Initialize(bastion, vm, connectionDescriptor.GetDefaultPort(entry), cts.Token, connection.HostPort, options);

										Tunnels.Add(tunnel.Context.Id, tunnel);
									}
									catch
									{
										tunnel.Dispose();
										throw;
									}

									vpnName = tunnel.Context.Id.ToString();
									break;
								case AzureBastionVPNMode.Global:
									throw new Exception(string.Format(MsgResources.UnsupportedEntryTypeX, vpnMode));
							}
						}
					}
					catch (Exception exc)
					{
						exception = exc;
					}
				}, cts.Cancel);

				// HandleError ignores a null exception, so a plain cancel returns an unsuccessful
				// result without an error message.
				if (exception is not null || result != DialogResult.OK)
				{
					HandleError(exception, azbConnection);

					return new VpnResult(connection, azbConnection, vpnName, false, null, this.Application, this.ApplicationSubType, false);
				}

				return new VpnResult(connection, azbConnection, vpnName, true, null, this.Application, this.ApplicationSubType, false);
			}
		}

		/// <summary>
		/// Only the Http and Https proxy types produce a proxy, both addressed with the http
		/// scheme; any other type returns null and no proxy is set.
		/// </summary>
		private static IWebProxy GetProxy(Connection azbConnection)
		{
			string proxyAddr = null;
			string proxyUser = null;
			string proxyPass = null;

			switch (azbConnection.AzureBastion.ProxyType)
			{
				case AzureBastionProxyType.Http:
				case AzureBastionProxyType.Https:
					proxyAddr = $"http://{azbConnection.AzureBastion.ProxyHost}:{azbConnection.AzureBastion.ProxyHostPort}";
					break;
				default:
					return null;
			}

			var proxy = new WebProxy(proxyAddr);

			proxyUser = azbConnection.AzureBastion.ProxyUsername;
			proxyPass = azbConnection.AzureBastion.ProxyPassword;

			if (!string.IsNullOrEmpty(azbConnection.AzureBastion.ProxyCredentialConnectionID))
			{
				// A linked credential entry always replaces the user name, but replaces the
				// password only when its own is non-empty.
				var tmpCreds = BusinessManager.ConnectionService.GetCredentialResolved(azbConnection, azbConnection.AzureBastion.ProxyCredentialConnectionID);

				if (tmpCreds is not null)
				{
					proxyUser = tmpCreds.UserName;

					if (!string.IsNullOrEmpty(tmpCreds.Password))
					{
						proxyPass = tmpCreds.Password;
					}
				}
			}

			// Credentials are attached only when both user name and password are non-empty.
			if (!string.IsNullOrEmpty(proxyUser) && !string.IsNullOrEmpty(proxyPass))
			{
				proxy.Credentials = new NetworkCredential(proxyUser, proxyPass);
			}

			return proxy;
		}

		/// <summary>
		/// A null exception means nothing to report.
		/// </summary>
		private static void HandleError(Exception e, Connection azbConnection)
		{
			if (e is null)
			{
				return;
			}

			string message;

			switch (e)
			{
				case AzHttpException restEx:
					// When the exception carries no resource id, the bastion host name is shown
					// instead.
					message = restEx.Code switch
					{
						System.Net.HttpStatusCode.Forbidden => string.Format(MsgResources.AzureBastionAccessToResourceXForbidden, restEx.ResourceID ?? azbConnection.AzureBastion.Host),
						System.Net.HttpStatusCode.Unauthorized => string.Format(MsgResources.AzureBastionAccessToResourceXNotAuthorized, restEx.ResourceID ?? azbConnection.AzureBastion.Host),
						System.Net.HttpStatusCode.NotFound => string.Format(MsgResources.AzureBastionResourceXNotFound, restEx.ResourceID ?? azbConnection.AzureBastion.Host),
						_ => string.Format(MsgResources.AzureBastionFailedToConnectToResourceXWithErrorCodeX, restEx.ResourceID ?? azbConnection.AzureBastion.Host, restEx.Code)
					};

					if (!string.IsNullOrEmpty(restEx.Message))
					{
						message = message + Environment.NewLine + Environment.NewLine + restEx.Message;
					}

					// On 401 or 403 the cached Azure credential for this entry is flushed so the
					// next attempt authenticates again.
					if ((int)restEx.Code is 401 or 403)
					{
						AzureCredentialCache.FlushCredential(azbConnection.IDString);
					}

					break;
				case BastionTunnelException tunnelException:
					message = MsgResources.AzureBastionTunnelError + ". " + tunnelException.Message;
					break;
				case BastionNotProvisionedException notProvisionedException:
					message = string.Format(MsgResources.AzureBastionUnavailableCurrentStateIsX, notProvisionedException.ProvisioningState);
					break;
				case BastionNotSupportedException notSupportedEx:
					message = string.Format(MsgResources.AzureBastionNotSupportedWithSkuXAndNativeClientX, notSupportedEx.Sku, notSupportedEx.NativeClientSupport);
					break;
				case BastionIPConnectNotSupportedException:
					message = MsgResources.AzureBastionIpConnectionNotSupported;
					break;
				// Cancellation is silent: no message is shown.
				case TaskCanceledException or OperationCanceledException:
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
