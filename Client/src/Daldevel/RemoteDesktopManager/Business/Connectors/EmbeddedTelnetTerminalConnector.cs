/*
 * Opens an embedded Telnet terminal view for the native Telnet type and for the other terminal
 * descriptor when its protocol value is Telnet. Any exception while building the view is logged
 * silently and yields null.
 */
using Client;
using Client.Interfaces;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using System;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [ConnectorForConnectionTypeDescriptor(typeof(NativeTelnetConnectionTypeDescriptor), true)]
  [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), (int)PuttyProtocolType.Telnet, true)]
  public class EmbeddedTelnetTerminalConnector : EmbeddedConnector
  {
    public EmbeddedTelnetTerminalConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      try
      {
        // The view is built directly inside the try block, without a separate factory method.
        return new EmbeddedTelnetTerminalView(result);
      }
      catch (Exception ex)
      {
        LogManager.LogSilentError(ex, true);
        return null;
      }
    }
  }
}
