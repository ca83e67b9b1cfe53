/*
 * Base for connectors whose session is shown in an embedded view. Connect creates an
 * EmbeddedConnectionResult carrying the current session-recording parameters. Unless that result
 * reports cancellation, it asks the subclass for a frame through CreateFrame, fills in a default
 * tab title, and opens the frame through EmbeddedViewManager. It returns null whenever any step
 * yields nothing.
 */
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    public abstract class EmbeddedConnector : BaseConnector
    {
        protected EmbeddedConnector()
            : base()
        {
        }

        protected EmbeddedConnector(ConnectionEngine engine)
            : this()
        {
            this.Engine = engine;
        }

        /// <summary>
        /// The engine the connector was created for (null when created without one).
        /// </summary>
        protected ConnectionEngine Engine { get; }

        public override Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode, IForm undockedWindow)
        {
            // Any window that is not an UndockedContainerWindowController is passed on as null.
            var undockedContainer = undockedWindow as UndockedContainerWindowController;
            var preConnectionResult = new EmbeddedConnectionResult(connection.ConnectionType, connection, openConnectionMode, BusinessSessionRecordingParameters.Get());
            if (preConnectionResult.CancelOpenConnection == false)
            {
                var frame = CreateFrame(preConnectionResult);
                if (frame == null)
                    return null;

                // A title set by the subclass is kept; only an empty one is replaced.
                if (String.IsNullOrEmpty(frame.Text))
                {
                    frame.Text = EmbeddedViewManager.GetConnectionTabTitle(connection);
                }

                preConnectionResult.EmbeddedContainer = EmbeddedViewManager.Open(connection, frame, true, openConnectionMode, connection.Undocked, null, true, undockedContainer);

                // A null container means the view could not be opened, so no result is returned.
                if (preConnectionResult.EmbeddedContainer == null)
                    return null;

                return preConnectionResult;
            }

            return null;
        }

        protected abstract IEmbeddedView CreateFrame(EmbeddedConnectionResult result);

        /// <summary>
        /// Opens without an undocked window.
        /// </summary>
        public override Business.Connectors.Results.ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode)
        {
            return this.Connect(connection, openConnectionMode, null);
        }
    }
}
