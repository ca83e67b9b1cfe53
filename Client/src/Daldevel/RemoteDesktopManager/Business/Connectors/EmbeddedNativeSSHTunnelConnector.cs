/*
 * Supplies the embedded tunnel view for this connection type, plus a static helper that prepares
 * an SSH terminal. CreateFrame only constructs the view and does not call SetupTerminal, which
 * runs the shared terminal setup on its own.
 */
using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.Protocols;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [ConnectorForConnectionTypeDescriptor(typeof(NativeSshTunnelConnectionTypeDescriptor), true)]  // just list all the types that are handled by this connector
  public class EmbeddedNativeSshTunnelConnector : EmbeddedConnector
  {
    public EmbeddedNativeSshTunnelConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    /// <summary>
    /// Hands terminal configuration to the shared terminal manager once the engine has been
    /// checked.
    /// </summary>
    public static void SetupTerminal(ConnectionEngine engine, XtermSsh terminal, Connection connection)
    {
      // The engine is passed by ref, so this call may replace the local engine before it reaches
      // SetupSshTerminal.
      EngineCurrencyManager.AssertNotNull(ref engine);
      DaldevelTerminalManager.SetupSshTerminal(engine, terminal, connection);
    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      return new EmbeddedNativeSSHTunnelView(result);
    }
  }
}
