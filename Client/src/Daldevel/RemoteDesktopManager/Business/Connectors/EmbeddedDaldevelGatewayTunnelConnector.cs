/*
 * Embeds a gateway tunnel view for entries of that connection type; the view is created by
 * CreateFrame within the shared EmbeddedConnector flow.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using EmbeddedDaldevelGatewayTunnelView = Client.Views.Embedded.EmbeddedDaldevelGatewayTunnelView;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{	
	[ConnectorForConnectionTypeDescriptor(typeof(DaldevelGatewayTunnelConnectionTypeDescriptor), true)]
	public class EmbeddedDaldevelGatewayTunnelConnector : EmbeddedConnector
	{
		public EmbeddedDaldevelGatewayTunnelConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		/// <summary>
		/// A null connection gives no view and so a null connection result. Otherwise the result is
		/// passed to the view's constructor and also assigned to its ConnectionResult property.
		/// </summary>
		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result) {
			if (result.Connection == null)
			{
				return null;
			}

			return new EmbeddedDaldevelGatewayTunnelView(result)
			{
				ConnectionResult = result,
			};
		}
	}
}
