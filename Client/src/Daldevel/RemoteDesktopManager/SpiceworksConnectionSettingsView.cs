/*
 * A registered AppKit view whose only code is the native-handle and initWithCoder: constructors
 * passed to BaseView; it declares no outlets.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Client;


namespace Daldevel.RemoteDesktopManager
{
    [Register("SpiceworksConnectionSettingsView")]
    public class SpiceworksConnectionSettingsView : BaseView
    {
        public SpiceworksConnectionSettingsView(IntPtr handle) : base(handle)
        {
        }

        [Export("initWithCoder:")]
        public SpiceworksConnectionSettingsView(NSCoder coder) : base(coder)
        {
        }

        void ReleaseDesignerOutlets()
        {
        }
    }
}
