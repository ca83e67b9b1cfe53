/*
 * Registers an empty view class with the Objective-C runtime under PlayListManagerView, creatable
 * from a native handle or a nib.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("PlayListManagerView")]
    public class PlayListManagerView : BaseView
    {
        public PlayListManagerView(IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
        public PlayListManagerView(NSCoder coder) : base (coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
