/*
 * Registers an empty view class with the Objective-C runtime for a nib-loaded screen. Its two
 * constructors only forward to BaseView, and it has no outlets to release.
 */
using System;
using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
    [Register("BatchActionConvertToDaldevelTerminalSetupView")]
    public class BatchActionConvertToDaldevelTerminalSetupView : BaseView
    {
        public BatchActionConvertToDaldevelTerminalSetupView(IntPtr handle) : base(handle) { }

        [Export("initWithCoder:")]
        public BatchActionConvertToDaldevelTerminalSetupView(NSCoder coder) : base(coder) { }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
