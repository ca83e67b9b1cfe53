/*
 * Opens add-on sessions. A split add-on whose descriptor is the AnyDesk one is passed to
 * AddOnConnector, and every other add-on goes through the embedded path of EmbeddedConnector.
 */
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Forms;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(AddOnConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedAddOnConnector : EmbeddedConnector
    {
        /// <summary>
        /// The add-on given at construction decides the branch taken in Connect and is handed on to
        /// AddOnConnector.
        /// </summary>
        private readonly ISessionAddOn sessionAddOn;

        public EmbeddedAddOnConnector(ISessionAddOn sessionAddOn)
        {
            this.sessionAddOn = sessionAddOn;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode,
            IForm undockedWindow)
        {
            // Only this exact combination, a SplitSessionAddOn carrying an AnyDeskAddOnDescriptor,
            // leaves the embedded path.
            if (sessionAddOn is SplitSessionAddOn splitSessionAddOn &&
                splitSessionAddOn.Descriptor is AnyDeskAddOnDescriptor)
            {
                return new AddOnConnector(sessionAddOn).Connect(connection, openConnectionMode);
            }

            return base.Connect(connection, openConnectionMode, undockedWindow);
        }

        /// <summary>
        /// Always null, so for add-ons that take the base path, EmbeddedConnector.Connect returns
        /// null and no container is opened.
        /// </summary>
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            return null;
        }
    }
}
