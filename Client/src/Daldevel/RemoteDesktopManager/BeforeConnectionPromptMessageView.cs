/*
 * A view class registered with Objective-C. It adds nothing to BaseView except the two
 * constructors the runtime uses to create it.
 */
using System;

using AppKit;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BeforeConnectionPromptMessageView")]
    public class BeforeConnectionPromptMessageView : BaseView 
    {
        public BeforeConnectionPromptMessageView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public BeforeConnectionPromptMessageView(NSCoder coder) : base(coder)
        {
        }
    }
}
