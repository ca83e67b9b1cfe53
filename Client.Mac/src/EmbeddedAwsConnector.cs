/*
 * Connector registered for the AWS console connection descriptor that builds the embedded AWS view
 * for a connection result. CreateFrame constructs an EmbeddedAwsViewController from the result. If
 * construction throws, it logs the exception and returns null instead of a view.
 */
using System;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Logging;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [ConnectorForConnectionTypeDescriptor(typeof(AwsConsoleConnectionTypeDescriptor), false)]
    public class EmbeddedAwsConnector : EmbeddedConnector
    {
        public EmbeddedAwsConnector()
        {

        }

        /// <summary>
        /// Callers must handle a null return, which is what they get when the controller
        /// constructor throws.
        /// </summary>
        protected override Managers.IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {
                return new EmbeddedAwsViewController(connectionResult);
            }
            catch(Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
