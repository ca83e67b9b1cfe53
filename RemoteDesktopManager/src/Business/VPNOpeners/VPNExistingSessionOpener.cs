/*
 * Opens a VPN entry by reusing another stored connection, named by ExistingSessionID, as its
 * tunnel. Open finds that connection, edits a copy of it with settings taken from the VPN entry,
 * and then either reuses an instance that is already open or opens the copy through the connection
 * service. After opening, it rewrites the entry's host and port from the result. A static chaining
 * counter, shared by every instance, limits how deeply such entries can open one another, and each
 * counted Open undoes its increment in the finally block. Close finds the referenced connection
 * and closes it by ID.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Daldevel.RemoteDesktopManager.Business.VPNOpeners
{
    public class VPNExistingSessionOpener : VPNOpener
    {
		public VPNExistingSessionOpener() : base()
		{
		}

		/// <summary>
		/// Depth of nested Open calls across all openers. It is raised only when a root connection
		/// exists and allows VPN chaining, and it is lowered again in Open's finally block.
		/// </summary>
		public static int VPNChainingLevel { get; set; }

		public override VPNApplication Application => VPNApplication.ExistingSession;

		/// <summary>
		/// Returns false when the entry has no session ID or the ID matches no stored connection.
		/// Otherwise it asks the opened-connection service to close that connection and returns
		/// true. The ID must parse as a Guid, or the Guid constructor throws.
		/// </summary>
		public override bool Close(string vpnName, Connection vpn)
		{
			if (string.IsNullOrEmpty(vpn.VPN.ExistingSessionID))
				return false;

			Connection existingConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(new Guid(vpn.VPN.ExistingSessionID));

			if (existingConnection == null)
				return false;

			Kernel.OpenedConnectionService.Close(existingConnection.ID);

			return true;
		}

		public override VpnResult Open(Connection vpn, OpenConnectionParameter parameter = null)
        {
			VPNConnection vpnConnection = vpn.VPN;

			// With no session ID, the failed result carries the entry itself in both connection
			// slots.
			if (string.IsNullOrEmpty(vpnConnection.ExistingSessionID))
				return new VpnResult(vpn, vpn, string.Empty, false, null, Application, ApplicationSubType);

			Connection sourceConnection = EngineCurrencyManager.DataSourceEngine.FindConnection(vpnConnection.ExistingSessionID);

			// An unknown ID gives a failed result with a null connection, unlike the case above.
			if (sourceConnection == null)
                return new VpnResult(null, vpn, string.Empty, false, null, Application, ApplicationSubType);

			// The edits below are made on the object returned by Copy, not on the one that
			// FindConnection returned.
			sourceConnection = sourceConnection.Copy();
			sourceConnection.VPN.ExistingSessionWaitTime = vpn.VPN.ExistingSessionWaitTime;

			// Records whether the increment below ran, so the finally block decrements only in
			// that case.
			bool chainingCounted = false;

			try
            {
				// The assignment always yields true and runs only after the first two checks pass,
				// so the counter moves only when chaining is allowed. The postfix ++ compares the
				// old value: at level 4 the test passes and the level becomes 5, and at level 5
				// the test fails, the level becomes 6, and the copy's own VPN is turned off.
				if (!(RootConnectionManager.RootConnection != null && RootConnectionManager.RootConnection.Root.AllowVPNChaining && (chainingCounted = true) && VPNChainingLevel++ < 5))
				{
					// Logs only when the limit is hit, not when chaining is simply disabled or
					// there is no root.
					if (VPNChainingLevel >= 5)
					{
						LogManager.LogDebug("Maximum chaining level reach - Chaining has been limited to avoid infinite loop");
					}

					sourceConnection.VPN.Mode = VPNMode.None;
				}

				if (vpnConnection.OverrideVisibility)
					sourceConnection.Visibility = vpnConnection.Visibility;

				if (vpnConnection.OverrideParent)
					sourceConnection.Parent = vpn;

				if (vpnConnection.ForceAllowMultipleConnections)
				{
					sourceConnection.MetaInformation.AllowMultipleConnections = DefaultBoolean.True;
				}

				sourceConnection.VPN.ForceLocalhostWithDynamicPort = vpnConnection.ForceLocalhostWithDynamicPort;

				// Scripting and secure gateway sources are turned into VPN-type connections with a
				// fixed application, and they take the dynamic-port setting from the entry.
				if (sourceConnection.ConnectionType == ConnectionType.MRD_Scripting)
				{
					sourceConnection.ConnectionType = ConnectionType.VPN;
					sourceConnection.VPN.Application = VPNApplication.PersistentSSHTunnel;
					sourceConnection.VPN.UseDynamicPort = vpnConnection.UseDynamicPort;
				}

				if (sourceConnection.ConnectionType == ConnectionType.SecureGateway)
				{
					sourceConnection.ConnectionType = ConnectionType.VPN;
					sourceConnection.VPN.Application = VPNApplication.SecureGatewayLite;
					sourceConnection.VPN.UseDynamicPort = vpnConnection.UseDynamicPort;
				}

				// VPN
				if (sourceConnection.ConnectionType == ConnectionType.VPN)
				{
					if (sourceConnection.VPN != null)
					{
						// The OR keeps the flag set when the copy already has it, even if the
						// entry does not.
						if (sourceConnection.VPN.Application == VPNApplication.PersistentSSHTunnel || sourceConnection.VPN.Application == VPNApplication.SecureGatewayLite)
						{
							//Close can be called when the VPN connection is an existing session. In that case if the flag is already set, we don't reset it
							sourceConnection.VPN.UseDynamicPort = sourceConnection.VPN.UseDynamicPort || vpnConnection.UseDynamicPort;
						}
					}
				}

				// Reuse path: the source is already open and the service does not allow a second
				// instance of it.
				var alreadyOpenConnection = Kernel.OpenedConnectionService.Find(sourceConnection.ID);
				Process p = null;

				if (alreadyOpenConnection != null && !Kernel.OpenedConnectionService.AllowMultipleConnection(sourceConnection))
                {
					// True when the entry is not embedded, or when the caller opens in VPN mode.
					bool internalOpen = !vpn.OpenEmbedded || (parameter != null && parameter.Mode == OpenConnectionMode.VPN);

					if (vpn.VPN.UseOverSecureGateway)
					{
						if (Kernel.ConnectionTypeService.SupportSecureGatewayUsage(vpn.ConnectionType, internalOpen))
						{
							// Changes the entry vpn, not the copy, so that it reaches its target
							// through the open session's first port forward.
							SetupConnectionWithSecureGatewayForExistingSession(ref sourceConnection, vpn);
						}
					}

					// A VpnResult stored on the open instance is returned unchanged.
					if (alreadyOpenConnection.VpnResult != null)
					{
						return alreadyOpenConnection.VpnResult;
					}

					if (alreadyOpenConnection.ConnectionResult != null)
					{
						p = alreadyOpenConnection.ConnectionResult.Process;

						// For SSH, scripting and secure gateway instances, the result omits the
						// final true argument that the fallback result below passes.
						if (alreadyOpenConnection.ConnectionResult.ConnectionType == ConnectionType.Ssh ||
							alreadyOpenConnection.ConnectionResult.ConnectionType == ConnectionType.MRD_Scripting ||
							alreadyOpenConnection.ConnectionResult.ConnectionType == ConnectionType.SecureGateway)
						{
							return new VpnResult(sourceConnection, vpn, sourceConnection.Name, true, p, Application, ApplicationSubType);
						}
					}

					return new VpnResult(sourceConnection, vpn, sourceConnection.Name, true, p, Application, ApplicationSubType, true);
				}

				// A credential connection on the entry takes priority. Otherwise, a user name,
				// domain or password on the entry replaces the copy's host credentials and clears
				// its credential connection ID.
				if (!string.IsNullOrEmpty(vpnConnection.VPNCredentialConnectionID))
				{
					sourceConnection.VPN.VPNCredentialConnectionID = vpnConnection.VPNCredentialConnectionID;
					sourceConnection.VPN.CredentialConnectionGroup = vpnConnection.CredentialConnectionGroup;
					sourceConnection.VPN.CredentialDynamicDescription = vpnConnection.CredentialDynamicDescription;
					sourceConnection.VPN.CredentialDynamicValue = vpnConnection.CredentialDynamicValue;
					sourceConnection.VPN.PrivateVaultSearchString = vpnConnection.PrivateVaultSearchString;
				}
				else if (!string.IsNullOrEmpty(vpnConnection.UserName) || !string.IsNullOrEmpty(vpnConnection.Domain) || !string.IsNullOrEmpty(vpnConnection.Password))
				{
					sourceConnection.CredentialConnectionID = string.Empty;
					sourceConnection.HostUserName = vpnConnection.UserName;
					sourceConnection.HostDomain = vpnConnection.Domain;
					sourceConnection.HostPassword = vpnConnection.Password;
				}

				LocationManager.SetConnectionReadOnly(sourceConnection, OverrideMode.True, true);

				// A null result leaves p null, yet the method still returns success with the copy.
				ConnectionResult result = Kernel.ConnectionService.OpenConnection(sourceConnection);

				if (result != null)
				{
					bool internalOpen = !vpn.OpenEmbedded || (parameter != null && parameter.Mode == OpenConnectionMode.VPN);

					if (vpn.VPN.UseOverSecureGateway)
					{
						if (Kernel.ConnectionTypeService.SupportSecureGatewayUsage(vpn.ConnectionType, internalOpen))
						{
							SetupConnectionWithSecureGatewayForExistingSession(ref sourceConnection, vpn);
							p = result.Process;
							return new VpnResult(sourceConnection, vpn, sourceConnection.Name, true, p, Application, ApplicationSubType);
						}
					}

					// Localhost is forced when the result demands it, or when the result leaves it
					// to the default and the location context sets it.
					if (result.ForceLocalhost == DefaultBoolean.True || (result.ForceLocalhost == DefaultBoolean.DefaultConstant && LocationManager.Context.ForceLocalhostWithDynamicPort == DefaultBoolean.True))
					{
						//For PuTTY or WFP driver in VPN mode we need to use Localhost and Dynamic Port
						vpn.Host = "127.0.0.1";
					}

					// Only a positive dynamic port replaces the entry's port; 0 keeps the
					// configured one.
					if (result.VpnDynamicPort > 0)
					{
						vpn.HostPort = result.VpnDynamicPort;
					}

					p = result.Process;
				}

				return new VpnResult(sourceConnection, vpn, sourceConnection.Name, true, p, Application, ApplicationSubType);
			}
			finally
			{
				// This runs on every return inside the try, including the reuse returns. Each Open
				// that incremented the counter therefore ends with one decrement.
				if (chainingCounted)
					VPNChainingLevel--;
			}
        }

		/// <summary>
		/// Needs at least one port forward on the open session and uses only the first. Web,
		/// Telnet, FTP/FTPS and SCP entries get a proxy pointed at that forward's source host and
		/// port, with empty proxy credentials. Any other type gets a hidden secure gateway instead.
		/// </summary>
		private static void SetupConnectionWithSecureGatewayForExistingSession(ref Connection otherConnection, Connection srcConnection)
		{
			if (otherConnection.Terminal.PortForwards.Length < 1)
            {
				LogManager.LogDebug("VPN Access - SetupConnectionWithSecureGatewayForExistingSession - Could not get port forward details");
				return;
			}
				
			// Drawn from the 49152–65535 dynamic port range before the type check, although only
			// the gateway branch uses it.
			int loadBalRandomPort = Kernel.PortService.RandomPort(49152, 65535, true, true, true, null, true);

			if (srcConnection.ConnectionType == ConnectionType.WebBrowser)
			{
				srcConnection.Web.ProxyEnabled = true;
				srcConnection.Web.ProxyUrl = otherConnection.Terminal.PortForwards[0].Source;
				srcConnection.Web.ProxyPort = otherConnection.Terminal.PortForwards[0].SourcePort;
				srcConnection.Web.ProxyUsername = string.Empty;
				srcConnection.Web.ProxyPassword = string.Empty;
			}
			else if (srcConnection.ConnectionType == ConnectionType.Telnet)
			{
				srcConnection.Terminal.ProxyMode = ProxyMode.Manual;
				srcConnection.Terminal.ProxyType = TelnetTerminalProxyType.HttpConnect;
				srcConnection.Terminal.ProxyHost = otherConnection.Terminal.PortForwards[0].Source;
				srcConnection.Terminal.ProxyHostPort = otherConnection.Terminal.PortForwards[0].SourcePort;
				srcConnection.Terminal.ProxyUsername = string.Empty;
				srcConnection.Terminal.ProxyPassword = string.Empty;
			}
			else if (srcConnection.ConnectionType == ConnectionType.FTP || srcConnection.ConnectionType == ConnectionType.FTPS)
			{
				//We don't support FTP with Local Port Forwarding so we fix it transparently to use socks5
				srcConnection.Ftp.UseProxy = true;
				srcConnection.Ftp.ProxyType = FtpProxyType.Socks5;
				srcConnection.Ftp.ProxyUrl = otherConnection.Terminal.PortForwards[0].Source;
				srcConnection.Ftp.ProxyPort = otherConnection.Terminal.PortForwards[0].SourcePort;
				srcConnection.Ftp.ProxyAlwaysAskForPassword = false;
				srcConnection.Ftp.ProxyUserName = string.Empty;
				srcConnection.Ftp.ProxyPassword = string.Empty;
			}
			else if (srcConnection.ConnectionType == ConnectionType.SCP)
			{
				//We don't support SCP with Local Port Forwarding so we fix it transparently to use Tunnel(Socks5 Lite)
				srcConnection.Scp.UseProxy = true;
				srcConnection.Scp.ProxyType = ProxyTunnelType.TunnelLite;
				srcConnection.Scp.ProxyUrl = otherConnection.Terminal.PortForwards[0].Source;
				srcConnection.Scp.ProxyPort = otherConnection.Terminal.PortForwards[0].SourcePort;
				srcConnection.Scp.ProxyUserName = string.Empty;
				srcConnection.Scp.ProxyPassword = string.Empty;
			}
			else
			{
				var gateway = Kernel.ConnectionService.CreateConnectionInstance(ConnectionType.SecureGateway, false);
				gateway.Name = srcConnection.Name + " " + "-" + UIResources.gbGateway + "-";
				gateway.ProxyTunnel.Host = srcConnection.Host;
				// A negative HostPort falls back to the default port for the entry's connection
				// type, for example 3389 for RDP if that is its default.
				gateway.ProxyTunnel.Port = srcConnection.HostPort < 0 ? Kernel.ConnectionTypeService.GetDefaultPort(srcConnection) : srcConnection.HostPort;
				gateway.ProxyTunnel.Username = otherConnection.HostUserName;
				gateway.ProxyTunnel.Password = otherConnection.HostPassword;

				//Optional Credential
				gateway.CredentialConnectionID = otherConnection.CredentialConnectionID;
				gateway.CredentialDynamicValue = otherConnection.CredentialDynamicValue;
				gateway.CredentialPrivateVaultSearchString = otherConnection.CredentialPrivateVaultSearchString;

				//Optional PersonalConnection
				gateway.PersonalConnectionID = otherConnection.PersonalConnectionID;

				gateway.ProxyTunnel.ProxyType = ProxyTunnelType.TunnelLite;
				gateway.ProxyTunnel.LocalHost = "127.0.0.1";
				gateway.ProxyTunnel.LocalPort = loadBalRandomPort;
				//Used the port forwarding info from the other connection
				gateway.ProxyTunnel.ProxyHost = otherConnection.Terminal.PortForwards[0].Source;
				gateway.ProxyTunnel.ProxyPort = otherConnection.Terminal.PortForwards[0].SourcePort;
				gateway.Visibility = DefaultBoolean.False;

				// The gateway is opened before the entry is redirected below.
				ConnectionResult result = Kernel.ConnectionService.OpenConnection(gateway);

				//Changed the main connection host to the local end of the gateway tunnel
				srcConnection.Host = "127.0.0.1";
				// The entry now connects to the gateway's local end, and the gateway's ID is kept
				// on the entry's VPN settings.
				srcConnection.HostPort = loadBalRandomPort;
				srcConnection.VPN.SecureGatewayOpenedConnectionID = gateway.ID.ToString();
			}

			//We should not wait for existing session again on reconnect
			srcConnection.VPN.ExistingSessionWaitTime = -2;
		}
    }
}
