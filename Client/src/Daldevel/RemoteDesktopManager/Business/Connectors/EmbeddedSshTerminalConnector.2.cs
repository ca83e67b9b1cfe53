/*
 * Serves native SSH shell connections and one PuTTY registration with an embedded SSH terminal
 * view, logging any construction exception and returning null instead.
 */
using System;
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), 2, true)]
    public class EmbeddedSshTerminalConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return new EmbeddedSshTerminalView(result);
            }
            catch (Exception exception)
            {
                // The error is only logged, so the caller gets a null frame rather than the
                // exception.
                RemoteDesktopManager.Managers.LogManager.LogSilentError(exception, true);
                return null;
            }
        }
    }
}
