/*
 * Creates the embedded view for this connection type by passing the connection result straight to
 * the view's constructor. CreateFrame wraps the construction in NewFrame with a catch-all, so any
 * exception while building the view is logged and turned into a null result instead of reaching
 * the caller.
 */
using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [Obfuscation]
  [ConnectorForConnectionTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor), true)]  // just list all the types that are handled by this connector
  [ConnectorForConnectionTypeDescriptor(typeof(GoogleDriveConnectionTypeDescriptor), false)]
  public class EmbeddedGoogleDriveConnector : EmbeddedConnector
  {
    public EmbeddedGoogleDriveConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      try
      {
        return NewFrame(result);
      }
      catch (Exception ex)
      {
        // The error is logged silently, with no message to the user, and null signals that no view
        // was made.
        LogManager.LogSilentError(ex, true);
        return null;
      }
    }

    private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
    {
      return new EmbeddedGoogleDriveView(connectionResult);
    }
  }
}
