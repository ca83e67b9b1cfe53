/*
 * Connector for file explorer entries, registered for its descriptor only with the true flag
 * value. CreateFrame hands the connection result to a new EmbeddedFileExplorerViewController,
 * which serves as the embedded view.
 */
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(FileExplorerConnectionTypeDescriptor), true)]
	public class EmbeddedFileExplorerConnector : EmbeddedConnector
	{
		public EmbeddedFileExplorerConnector()
		{
		}

		protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
		{
			return new EmbeddedFileExplorerViewController(result);
		}
	}
}
