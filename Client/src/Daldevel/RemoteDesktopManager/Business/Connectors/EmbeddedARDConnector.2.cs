/*
 * Shows Apple Remote Desktop entries inside the application by wrapping the connection result in
 * an embedded view, while EmbeddedConnector.Connect handles the rest of the opening.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using System;
using System.Reflection;

using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
    [Obfuscation]
    [ConnectorForConnectionTypeDescriptor(typeof(AppleRemoteDesktopConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedARDConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return NewFrame(result);
            }
            catch (Exception ex)
            {
                // Any failure while building the view is logged without a prompt, and the null
                // return makes EmbeddedConnector.Connect cancel the connection.
                LogManager.LogSilentError(ex);
                return null; //connection cancel
            }
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
        {
            return new EmbeddedARDView(connectionResult);
        }
    }
}
