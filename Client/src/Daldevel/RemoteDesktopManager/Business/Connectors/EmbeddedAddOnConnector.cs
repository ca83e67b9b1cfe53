/*
 * Opens add-on sessions. A split-session add-on whose descriptor is the AnyDesk one goes to the
 * non-embedded AddOnConnector, and every other add-on goes through the embedded base flow.
 */
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	[ConnectorForConnectionTypeDescriptor(typeof(AddOnConnectionTypeDescriptor), true)]
	public class EmbeddedAddOnConnector : EmbeddedConnector
	{
		/// <summary>
		/// Supplied by the caller and kept for the connector's lifetime; its type and descriptor
		/// decide the routing in Connect.
		/// </summary>
		private readonly ISessionAddOn sessionAddOn;

		public EmbeddedAddOnConnector(ConnectionEngine engine, ISessionAddOn sessionAddOn)
			: base(engine)
		{
			this.sessionAddOn = sessionAddOn;
		}

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode, IForm undockedWindow)
		{
			if (this.sessionAddOn is SplitSessionAddOn && ((SplitSessionAddOn) this.sessionAddOn).Descriptor is AnyDeskAddOnDescriptor)
			{
				return new AddOnConnector(this.sessionAddOn).Connect(connection, openConnectionMode);
			}

			return base.Connect(connection, openConnectionMode, undockedWindow);
		}

		/// <summary>
		/// Returning null makes the inherited Connect stop before opening a container, so the base
		/// path returns null for every add-on.
		/// </summary>
		protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
		{
			return null;
		}
	}
}
