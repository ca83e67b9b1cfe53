/*
 * Displays this connection type in the embedded web browser view, which receives the engine as
 * well as the connection result.
 */
using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System.Reflection;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [Obfuscation]
  [ConnectorForConnectionTypeDescriptor(typeof(ILOConnectionTypeDescriptor), true)]
  public class EmbeddedILOConnector : EmbeddedConnector
  {
    public EmbeddedILOConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    /// <summary>
    /// Nothing here checks for a null connection or catches errors, so any exception from the
    /// view's constructor reaches the caller.
    /// </summary>
    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      return new EmbeddedWebBrowserView(engine, result);
    }
  }
}
