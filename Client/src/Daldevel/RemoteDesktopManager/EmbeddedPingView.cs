/*
 * A native view registered with the Objective-C runtime under its class name; its constructors
 * only forward to the base view.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedPingView")]
    public class EmbeddedPingView : Client.BaseView
    {
        public EmbeddedPingView (ObjCRuntime.NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public EmbeddedPingView(Foundation.NSCoder coder) : base(coder)
        {
        }
    }
}
