/*
 * Shows a ControlR connection in the embedded web browser pager, using the URL that
 * ControlRConnectionTypeDescriptor.BuildUrl builds from the result's connection and the given
 * mode.
 */
using Daldevel.RemoteDesktopManager;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client.Views.Embedded;

public class EmbeddedControlRWebViewController : EmbeddedWebBrowserPagerViewController
{
    public EmbeddedControlRWebViewController(ConnectionEngine engine, EmbeddedConnectionResult embeddedConnectionResult, ControlRConnectionMode mode)
        : base(engine, embeddedConnectionResult, embeddedConnectionResult.Connection)
    {
        var connection = embeddedConnectionResult.Connection;
        this.Url = ControlRConnectionTypeDescriptor.BuildUrl(connection, mode);
    }
}
