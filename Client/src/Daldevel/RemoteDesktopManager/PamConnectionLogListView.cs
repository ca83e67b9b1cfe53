/*
 * Registers the PamConnectionLogListView view class with the Objective-C runtime, through the
 * handle and coder constructors used to create it natively or from a nib.
 */
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PamConnectionLogListView")]
    public class PamConnectionLogListView : Client.BaseView
    {
        public PamConnectionLogListView(NativeHandle handle) : base(handle) { }

        [Export("initWithCoder:")]
        public PamConnectionLogListView(NSCoder coder) : base(coder)
        { }
    }
}
