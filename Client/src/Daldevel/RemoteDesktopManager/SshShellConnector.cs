/*
 * Opens SSH shell sessions. The connector is registered both for the native SSH shell descriptor
 * and for the Putty descriptor when its type is SshShell. Connect hands the connection and open
 * mode to ConnectShell and returns that result unchanged.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Business.Putty;
using Foundation;
using AppKit;
using Daldevel.RemoteDesktopManager.Business.Utils;

namespace Daldevel.RemoteDesktopManager
{
	[Client.ConnectorForConnectionTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor), false)]
    [Client.ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), ConnectionType.SshShell, false)]
    public partial class SshShellConnector : BaseConnector
	{
		public override Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			return ConnectShell(connection, openConnectionMode);
		}

	}
}
