/*
 * Opens the native TFTP connection type inside an embedded view. The two attributes register this
 * connector for the same descriptor with both flag values. CreateFrame builds the view as an
 * EmbeddedNativeTftpViewController from the engine and the embedded connection result.
 */
using Client;
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors;

[ConnectorForConnectionTypeDescriptor(typeof(NativeTftpConnectionTypeDescriptor), false)]
[ConnectorForConnectionTypeDescriptor(typeof(NativeTftpConnectionTypeDescriptor), true)]
internal class EmbeddedNativeTftpConnector : EmbeddedConnector
{
	public EmbeddedNativeTftpConnector(ConnectionEngine engine) : base(engine)
	{
	}

	protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
	{
		return new EmbeddedNativeTftpViewController(Engine, result);
	}
}
