/*
 * A registered AppKit view that adds nothing to BaseView beyond the native-handle constructor and
 * the initWithCoder: constructor used when a nib is unarchived; it has no outlets.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
    [Register("DropBoxConnectionSettingsView")]
    public class DropBoxConnectionSettingsView : BaseView
    {
        public DropBoxConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public DropBoxConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
