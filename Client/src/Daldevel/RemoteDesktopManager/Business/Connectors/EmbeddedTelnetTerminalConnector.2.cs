/*
 * Serves native Telnet connections and the PuTTY registration carrying 1 with an embedded Telnet
 * terminal view; construction errors are logged and produce no frame.
 */
using System;
using Client;
using Client.Interfaces;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Client.Views.Embedded;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [ConnectorForConnectionTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor), true)]
    [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), 1, true)]
    public class EmbeddedTelnetTerminalConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return new EmbeddedTelnetTerminalView(result);
            }
            catch (Exception exception)
            {
                // Catching here means a failing view constructor ends in a null frame rather than
                // an exception leaving CreateFrame.
                Managers.LogManager.LogSilentError(exception, true);
                return null;
            }
        }
    }
}
