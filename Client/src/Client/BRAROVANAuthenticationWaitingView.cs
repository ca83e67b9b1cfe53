/*
 * Native view type registered with the Objective-C runtime; both constructors pass straight to
 * BaseView, for wrapping an existing handle or decoding from a nib.
 */
using AppKit;
using CoreAnimation;
using CoreGraphics;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("BRAROVANAuthenticationWaitingView")]
    public class BRAROVANAuthenticationWaitingView : BaseView
    {
        public BRAROVANAuthenticationWaitingView(NativeHandle handle) : base(handle)
        {

        }

        [Export("initWithCoder:")]
        public BRAROVANAuthenticationWaitingView(NSCoder coder) : base(coder)
        {

        }
    }
}
