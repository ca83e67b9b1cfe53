/*
 * Registered AppKit view whose only members are pass-through constructors for a native handle and
 * for nib decoding.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PamConnectionPendingCheckoutsView")]
    public class PamConnectionPendingCheckoutsView : BaseView
    {
        public PamConnectionPendingCheckoutsView (ObjCRuntime.NativeHandle handle) : base (handle)
        {
        }

        [Export("initWithCoder:")]
        public PamConnectionPendingCheckoutsView(NSCoder coder) : base(coder)
        {
        }
    }
}
