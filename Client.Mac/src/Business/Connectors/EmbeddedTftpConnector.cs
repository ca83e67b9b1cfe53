/*
 * Internal connector that opens native TFTP entries in an embedded view, registered for the TFTP
 * descriptor with both flag values. Every type is written with its full namespace. CreateFrame
 * wraps the connection result in an EmbeddedNativeTftpViewController without any other setup or
 * error handling.
 */
using Daldevel.RemoteDesktopManager.Business;
using Client;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[global::Client.ConnectorForConnectionTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.NativeTftpConnectionTypeDescriptor), true)]
	[global::Client.ConnectorForConnectionTypeDescriptor(typeof(Daldevel.RemoteDesktopManager.Business.NativeTftpConnectionTypeDescriptor), false)]
	internal class EmbeddedTftpConnector : Daldevel.RemoteDesktopManager.Business.Connectors.EmbeddedConnector
	{
		public EmbeddedTftpConnector()
		{
		}

		protected override Daldevel.RemoteDesktopManager.Managers.IEmbeddedView CreateFrame(Daldevel.RemoteDesktopManager.Business.Connectors.Results.EmbeddedConnectionResult result)
		{
			return new Daldevel.RemoteDesktopManager.EmbeddedNativeTftpViewController(result);
		}
	}
}
