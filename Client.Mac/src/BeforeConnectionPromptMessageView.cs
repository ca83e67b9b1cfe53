/*
 * Registers this view class with the Objective-C runtime and provides the native-handle and coder
 * constructors that Cocoa uses to create it.
 */
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BeforeConnectionPromptMessageView")]
    public class BeforeConnectionPromptMessageView : BaseView
    {
        public BeforeConnectionPromptMessageView(System.IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public BeforeConnectionPromptMessageView(Foundation.NSCoder coder) : base(coder) { }
    }
}
