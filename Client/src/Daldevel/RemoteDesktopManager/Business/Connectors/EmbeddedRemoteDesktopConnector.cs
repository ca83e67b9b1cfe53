/*
 * Creates the embedded remote desktop view for this connection type. Before construction, NewFrame
 * resolves an entry's Default screen size from the global options. CreateFrame catches any
 * failure, logs it silently and returns null.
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
  [ConnectorForConnectionTypeDescriptor(typeof(RDPConnectionTypeDescriptor), true)]
  public class EmbeddedRemoteDesktopConnector : EmbeddedConnector
  {
    public EmbeddedRemoteDesktopConnector(ConnectionEngine engine)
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

    /// <summary>
    /// Connection is not checked for null here. A null entry throws inside this method, and
    /// CreateFrame's handler turns that into a null view.
    /// </summary>
    private static IEmbeddedView NewFrame(EmbeddedConnectionResult connectionResult)
    {
      // Default is replaced on the entry itself by the global RDP display size. Custom width
      // and height are copied only when that global size is Custom.
      if (connectionResult.Connection.ScreenSize == ScreenSize.Default)
      {
        // Written onto the connection object itself, so the resolved size stays on that object
        // after this call. Example: with a global size of Custom, width 1280 and height 720, a
        // Default entry becomes Custom at 1280 by 720; with any other global size, only ScreenSize
        // changes.
        connectionResult.Connection.ScreenSize = Managers.OptionManager.Options.RDPDisplaySize;
        if (OptionManager.Options.RDPDisplaySize == ScreenSize.Custom)
        {
          connectionResult.Connection.RDP.CustomWidth = Managers.OptionManager.Options.RDPCustomWidth;
          connectionResult.Connection.RDP.CustomHeight = Managers.OptionManager.Options.RDPCustomHeight;
        }
      }

      return new EmbeddedRDPView(connectionResult);
    }

  }
}
