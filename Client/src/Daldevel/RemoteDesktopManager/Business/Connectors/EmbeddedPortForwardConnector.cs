/*
 * Supplies the embedded SSH port forwarding view for this connection type, plus a static helper
 * that prepares a terminal. CreateFrame only constructs the view and does not call SetTerminal.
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
  [ConnectorForConnectionTypeDescriptor(typeof(NativePortForwardConnectionTypeDescriptor), true)]  // just list all the types that are handled by this connector
  public class EmbeddedPortForwardConnector : EmbeddedConnector
  {
    public EmbeddedPortForwardConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    /// <summary>
    /// A null terminal is ignored. Otherwise the shared SSH terminal setup runs with the engine as
    /// given, because, unlike the tunnel connector's helper, this one does not check the engine
    /// first.
    /// </summary>
    public static void SetTerminal(ConnectionEngine engine, XtermSsh terminal, Connection connection)
    {
      if (terminal == null)
        return;
      DaldevelTerminalManager.SetupSshTerminal(engine, terminal, connection);
    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      return new EmbeddedSSHPortForwardView(result);
    }
  }
}
