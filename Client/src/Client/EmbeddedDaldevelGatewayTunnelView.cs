/*
 * Declares a view type that the runtime looks up by name and that serves as the root view of the
 * gateway tunnel controller below, adding nothing beyond BaseView.
 */
using AppKit;
using CoreAnimation;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("EmbeddedDaldevelGatewayTunnelView")]
    public class EmbeddedDaldevelGatewayTunnelView : BaseView
    {
        public EmbeddedDaldevelGatewayTunnelView(NativeHandle handle) : base(handle)
        {
        }

        /// <summary>
        /// The runtime calls this when it decodes the view from a nib or storyboard.
        /// </summary>
        [Export("initWithCoder:")]
        public EmbeddedDaldevelGatewayTunnelView(NSCoder coder) : base(coder)
        {
        }
    }
}
