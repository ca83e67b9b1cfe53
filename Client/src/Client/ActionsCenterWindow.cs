/*
 * Registers a native window class with the Objective-C runtime; its constructors and nib-awake
 * step only forward to the base window and add no behavior of their own.
 */
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Client
{
    [Register("ActionsCenterWindow")]
    public class ActionsCenterWindow : BaseWindow
    {
        public ActionsCenterWindow(NativeHandle handle) : base(handle)
        {
            // Do nothing.
        }

        [Export("initWithCoder:")]
        public ActionsCenterWindow(NSCoder coder) : base(coder)
        {
            // Do nothing.
        }

        public override void AwakeFromNib()
        {
            base.AwakeFromNib();
        }
    }
}
