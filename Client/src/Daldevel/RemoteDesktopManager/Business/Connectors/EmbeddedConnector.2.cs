/*
 * Base class for connectors that show a session inside the application. Connect creates an
 * EmbeddedConnectionResult, asks the subclass for a view through CreateFrame, and opens that view
 * in a container through EmbeddedViewManager. A cancel flag on the result, a null view or a null
 * container each end the attempt with a null result.
 */
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    public abstract class EmbeddedConnector : BaseConnector
    {
        protected abstract IEmbeddedView CreateFrame(EmbeddedConnectionResult result);

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode,
            IForm undockedWindow)
        {
            var result = new EmbeddedConnectionResult(connection.ConnectionType, connection, openConnectionMode, BusinessSessionRecordingParameters.Get());

            // Checked before CreateFrame, so a cancelled result never gets a view built.
            if (result.CancelOpenConnection)
            {
                return null;
            }

            IEmbeddedView contentFrame = CreateFrame(result);
            if (contentFrame == null)
                return null;

            // The container is stored on the result, which is returned to the caller only when the
            // container exists.
            result.EmbeddedContainer = EmbeddedViewManager.Open(connection, contentFrame, true, openConnectionMode, connection.Undocked);

            if (result.EmbeddedContainer == null)
            {
                return null; //connection cancel
            }

            return result;
        }

        /// <summary>
        /// The two-argument overload forwards with no undocked window.
        /// </summary>
        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return Connect(connection, openConnectionMode, null);
        }
    }
}
