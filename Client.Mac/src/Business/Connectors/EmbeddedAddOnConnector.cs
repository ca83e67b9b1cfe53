/*
 * Opens add-on session entries through the embedded connector path. SecureCRT and NoMachine
 * add-ons go to the non-embedded AddOnConnector, and every other add-on goes through the base
 * embedded Connect. CreateFrame returns null for every result.
 */
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using RemoteDesktopManager.AddOn;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (AddOnConnectionTypeDescriptor), true)]
    public class EmbeddedAddOnConnector : EmbeddedConnector
    {
        /// <summary>
        /// Add-on given at construction. Connect tests its runtime type to choose the route.
        /// </summary>
        private readonly ISessionAddOn addonObject;

        public EmbeddedAddOnConnector(ISessionAddOn sessionAddOn)
        {
            this.addonObject = sessionAddOn;
        }

        public override ConnectionResult Connect(Connection connection, OpenConnectionMode openConnectionMode,
            IForm undockedWindow)
        {
            // Only these two add-on kinds take the non-embedded route. The undocked window is not
            // passed to AddOnConnector.
            if (this.addonObject is SecureCRTAddOn || this.addonObject is NoMachineAddOn)
            {
                AddOnConnector addOnConnection = new AddOnConnector(this.addonObject);
                return addOnConnection.Connect(connection, openConnectionMode);
            }
            else
            {
                return base.Connect(connection, openConnectionMode, undockedWindow);
            }
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            // No view is built for any result, whatever it contains.
            return null;
        }
    }
}
