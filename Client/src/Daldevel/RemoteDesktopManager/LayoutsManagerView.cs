/*
 * Registered AppKit view for the layouts manager, created from a native handle or decoded from a
 * nib.
 */
using AppKit;

using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("LayoutsManagerView")]
    public class LayoutsManagerView : Client.BaseView
    {
        public LayoutsManagerView(ObjCRuntime.NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public LayoutsManagerView(NSCoder coder) : base(coder)
        {
        }
    }
}
