/*
 * A view class registered with the Objective-C runtime, adding nothing beyond the two native
 * construction paths of BaseView.
 */
using System;
using AppKit;
using Foundation;
using ObjCRuntime;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("SkipStopReplaceView")]
    public class SkipStopReplaceView : BaseView
    {
        public SkipStopReplaceView(IntPtr handle) : base(handle) { }
        [Export("initWithCoder:")]
        public SkipStopReplaceView(NSCoder coder) : base(coder) { }
    }
}
