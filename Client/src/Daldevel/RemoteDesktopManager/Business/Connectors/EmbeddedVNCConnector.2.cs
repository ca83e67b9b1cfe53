/*
 * Builds the embedded VNC view for VNC connections; construction goes through a private NewFrame
 * helper called inside CreateFrame's try block, so any exception is logged through LogSilentError
 * and a null frame is returned.
 */
using System;
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(VNCConnectionTypeDescriptor), true)]
    public class EmbeddedVNCConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return NewFrame(result);
            }
            catch (Exception exception)
            {
                Managers.LogManager.LogSilentError(exception, true);
                return null;
            }
        }

        /// <summary>
        /// Unlike the RDP helper, this passes the result on without altering the connection.
        /// </summary>
        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
        {
            return new EmbeddedVNCView(connectionResult);
        }
    }
}
