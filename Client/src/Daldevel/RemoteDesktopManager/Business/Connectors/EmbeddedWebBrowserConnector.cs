/*
 * Creates the embedded web browser view for this connection type, passing both the engine and the
 * connection result to NewFrame. CreateFrame catches any exception from construction, logs it
 * silently and returns null instead of a view.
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
  [ConnectorForConnectionTypeDescriptor(typeof(WebBrowserConnectionTypeDescriptor), true)]
  public class EmbeddedWebBrowserConnector : EmbeddedConnector
  {
    public EmbeddedWebBrowserConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      try
      {
        return NewFrame(engine, result);
      }
      catch (Exception ex)
      {
        // The error is logged silently, with no message to the user, and null signals that no view
        // was made.
        LogManager.LogSilentError(ex, true);
        return null;
      }
    }

    private static IEmbeddedView NewFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
    {
      return new EmbeddedWebBrowserView(engine, connectionResult);
    }
  }
}
