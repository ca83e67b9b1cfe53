/*
 * Opens Google Drive entries in an embedded view. It is declared for both embedded and
 * non-embedded use, so either kind of request ends up inside the application.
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
    [ConnectorForConnectionTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor), embedded: false)]
    [ConnectorForConnectionTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor), embedded: true)]
    public class EmbeddedGoogleDriveConnector : EmbeddedConnector
    {
        protected override IEmbeddedView CreateFrame(EmbeddedConnectionResult result)
        {
            try
            {
                return NewFrame(result);
            }
            catch (Exception ex)
            {
                // Errors from the view constructor are logged silently, and the null return
                // cancels the connection in EmbeddedConnector.Connect.
                LogManager.LogSilentError(ex);
                return null; //connection cancel
            }
        }

        private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
        {
            return new EmbeddedGoogleDriveView(connectionResult);
        }
    }
}
