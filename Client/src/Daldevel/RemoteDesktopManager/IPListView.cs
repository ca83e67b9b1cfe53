/*
 * Native view class registered with the Objective-C runtime as IPListView. It has no behavior of
 * its own beyond the two constructors used when it is created natively or from a nib.
 */
using AppKit;
using Client;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
    [Register("IPListView")]
    public class IPListView : BaseView
    {
        public IPListView(NativeHandle handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public IPListView(NSCoder coder) : base(coder)
        {
        }
    }
}
