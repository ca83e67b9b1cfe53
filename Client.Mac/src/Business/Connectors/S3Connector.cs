/*
 * Supplies the embedded S3 browser view, registered under its descriptor with false only. If
 * building the view controller throws, the error is logged and no view is returned.
 */
using System;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Client;
using Daldevel.RemoteDesktopManager.Forms;
using Daldevel.RemoteDesktopManager.Business.Connectors;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof (S3ConnectionTypeDescriptor), false)]
    public class S3Connector : EmbeddedConnector
    {
        public S3Connector()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {
                // The result is passed to the controller as is, with no credential or settings
                // preparation here.
                return new EmbeddedS3ViewController(connectionResult);
            }
            catch (Exception ex)
            {
                LogManager.LogError(ex);
                return null;
            }
        }
    }
}
