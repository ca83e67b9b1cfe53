/*
 * Registers an embedded connector for VNC entries, under the true flag only. CreateFrame hands the
 * connection result to NewFrame, which builds the VNC view, and swallows any failure from it.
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
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [Obfuscation]
  [ConnectorForConnectionTypeDescriptor(typeof(VNCConnectionTypeDescriptor), true)]
  public class EmbeddedVNCConnector : EmbeddedConnector
  {
    public EmbeddedVNCConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    /// <summary>
    /// An exception from the VNC view constructor is logged silently and becomes a null result
    /// instead of reaching the caller.
    /// </summary>
    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      try
      {
        // The view is built inside the try, so an error from its construction is caught below and
        // never reaches the caller.
        return NewFrame(result);
      }
      catch (Exception ex)
      {
        LogManager.LogSilentError(ex, true);
        // No error message is shown to the user here, unlike the dashboard connector.
        return null;
      }
    }

    /// <summary>
    /// Only the connection result reaches the view; neither engine is passed on.
    /// </summary>
    private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
    {
      return new EmbeddedVNCView(connectionResult);
    }
  }
}
