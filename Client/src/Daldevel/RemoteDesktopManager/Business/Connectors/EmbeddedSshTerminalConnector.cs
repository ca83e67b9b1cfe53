/*
 * Opens an embedded SSH terminal view for the native SSH shell type and for the other terminal
 * descriptor when its protocol value is SSH. Any exception while building the view is logged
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
  [ConnectorForConnectionTypeDescriptor(typeof(NativeSshShellConnectionTypeDescriptor), true)]
  [ConnectorForConnectionTypeDescriptor(typeof(PuttyConnectionTypeDescriptor), (int)PuttyProtocolType.SSH, true)]
  public class EmbeddedSshTerminalConnector : EmbeddedConnector
  {
    public EmbeddedSshTerminalConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult result)
    {
      try
      {
        // The view is built directly inside the try block, without a separate factory method.
        return new EmbeddedSshTerminalView(result);
      }
      catch (Exception ex)
      {
        LogManager.LogSilentError(ex, true);
        return null;
      }
    }
  }
}
