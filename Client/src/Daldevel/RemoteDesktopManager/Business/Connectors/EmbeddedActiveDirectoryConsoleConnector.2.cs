/*
 * Provides the embedded view for Active Directory console entries, building it from the connection
 * result and leaving container handling to EmbeddedConnector.Connect.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(ActiveDirectoryConsoleConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedActiveDirectoryConsoleConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return NewFrame(result);
            }
            catch (Exception ex)
            {
                // Errors thrown by the view constructor are only logged silently. Returning null
                // tells EmbeddedConnector.Connect to stop before opening a container, so the user
                // gets no message.
                LogManager.LogSilentError(ex);
                return null; //connection cancel
            }
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
        {
            return new EmbeddedActiveDirectoryConsoleView(connectionResult);
        }
    }
}
