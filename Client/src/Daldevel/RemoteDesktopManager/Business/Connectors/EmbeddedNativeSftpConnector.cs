/*
 * Creates the embedded SFTP view for this connection type, which is registered twice for the same
 * descriptor, once with each flag value. Only a missing connection entry is screened out, and
 * exceptions from the view's constructor are not caught.
 */
using Client;
using Client.Interfaces;
using Client.Views;
using Client.Views.Embedded;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using IEmbeddedView = Client.Interfaces.IEmbeddedView;

namespace Daldevel.RemoteDesktopManager.Business.Connectors
{
  [ConnectorForConnectionTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor), false)]
  [ConnectorForConnectionTypeDescriptor(typeof(NativeSftpConnectionTypeDescriptor), true)]
  public class EmbeddedNativeSftpConnector : EmbeddedConnector
  {
    public EmbeddedNativeSftpConnector(ConnectionEngine engine)
      : base(engine)
    {

    }

    protected override IEmbeddedView CreateFrame(ConnectionEngine engine, EmbeddedConnectionResult connectionResult)
    {
      // A result without a connection entry gives null instead of a view with nothing to connect
      // to.
      if (connectionResult.Connection == null)
        return null;
      return new EmbeddedNativeSftpView(connectionResult);
    }
  }
}
