/*
 * Cocoa window class registered with the Objective-C runtime as "AboutWindow", constructible from
 * a native handle or nib decoding, with no outlets.
 */
using System;
using Foundation;

using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("AboutWindow")]
    public class AboutWindow : BaseWindow
    {
        public AboutWindow(nint handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public AboutWindow(NSCoder coder) : base(coder)
        {
        }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
