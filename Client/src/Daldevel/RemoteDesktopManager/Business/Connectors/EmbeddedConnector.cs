/*
 * Base class for connectors that show a session inside the application. Connect builds an
 * EmbeddedConnectionResult, asks the subclass's CreateFrame for a view, and registers that view
 * with EmbeddedViewManager. Any failed step returns null.
 */
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
	public abstract class EmbeddedConnector : BaseCoreConnector
	{
		protected EmbeddedConnector(ConnectionEngine engine)
			: base(engine)
		{
		}

		protected abstract IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result);

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode, Forms.IForm undockedWindow)
		{
			EmbeddedConnectionResult connectionResult = new EmbeddedConnectionResult(connection.ConnectionType, connection, openConnectionMode, BusinessSessionRecordingParameters.Get());

			// Checked before a view is created, so a cancelled open builds no frame.
			if (connectionResult.CancelOpenConnection)
			{
				return null;
			}

			IEmbeddedView frame = this.CreateFrame(Engine, connectionResult);

			if (frame == null)
			{
				return null;
			}
			
			// Placement comes from connection.Undocked, and the undockedWindow argument is not
			// passed on. The result is returned only when Open produced a container.
			connectionResult.EmbeddedContainer = Managers.EmbeddedViewManager.Open(Engine, connection, frame, true, openConnectionMode, connection.Undocked, null);
			
			if (connectionResult.EmbeddedContainer != null)
			{
				return connectionResult;
			}

			return null;
		}

		public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
		{
			// Forwards to the three-argument overload with no undocked window.
			return this.Connect(connection, openConnectionMode, null);
		}

	}

}
