/*
 * Opens the embedded S3 view for the false flag of its descriptor. CreateFrame builds an
 * EmbeddedS3ViewController from the result, and any exception from that constructor is logged with
 * LogError and gives null, so no view opens.
 */
using System;
using Client;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(S3ConnectionTypeDescriptor), false)]
    public class S3Connector : EmbeddedConnector
    {
        public S3Connector() : base()
        {
        }

        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult connectionResult)
        {
            try
            {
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
