using System;
using System.Linq;
using Foundation;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Scaffolds
{
	/// <summary>
	/// The members the SSH terminal settings page edits besides the stored settings: its post-login commands as
	/// array-controller items, the gateway's credential entry and the proxy entries it may link.
	/// </summary>
	public partial class TerminalConnectionModel
	{
		private CommandString[] afterConnectMacros;
		private ConnectionModel gatewayCredentialConnection;
		private ConnectionModel[] availableProxies;

		/// <summary>
		/// Whether the entry edited is an SSH terminal, as the SSH page sets it when it loads; the model's own state.
		/// </summary>
		public bool IsSSH { get; set; }

		/// <summary>
		/// The post-login commands being edited; the page copies them from and back to the entry's AfterConnectMacros.
		/// </summary>
		[Export("afterConnectMacros")]
		public CommandString[] AfterConnectMacros
		{
			get => afterConnectMacros;
			set
			{
				WillChangeValue("afterConnectMacros");
				afterConnectMacros = value;
				DidChangeValue("afterConnectMacros");
			}
		}

		/// <summary>
		/// The credential entry the gateway uses; setting it stores the entry's ID.
		/// </summary>
		[Export("gatewayCredentialConnection")]
		public ConnectionModel GatewayCredentialConnection
		{
			get => gatewayCredentialConnection;
			set
			{
				WillChangeValue("gatewayCredentialConnection");
				gatewayCredentialConnection = value;
				SSHGatewayCredentialConnectionID = value?.Connection == null ? string.Empty : value.Connection.ID.ToString();
				DidChangeValue("gatewayCredentialConnection");
			}
		}

		/// <summary>
		/// The proxy tunnel entries of the data source, which the entry may link as its proxy.
		/// </summary>
		public ConnectionModel[] AvailableProxies => availableProxies ??= ConnectionManager.Connections
			.Where(c => c.ConnectionType == ConnectionType.ProxyTunnel).Select(c => new ConnectionModel(c)).ToArray();

		/// <summary>
		/// Links the given proxy entry.
		/// </summary>
		public void SetSelectedProxy(Connection proxy)
		{
			LinkedProxyID = proxy.ID.ToString();
		}
	}
}
