/*
 * Registers a view class with the Objective-C runtime; its two constructors, one from a native
 * handle and one from a decoding coder, only forward to the base view.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("CitrixWebConnectionSettingsView")]
    public class CitrixWebConnectionSettingsView : Client.BaseView
    {
        public CitrixWebConnectionSettingsView(IntPtr handle) : base(handle) { }

        [Export ("initWithCoder:")]
        public CitrixWebConnectionSettingsView(NSCoder coder) : base(coder) { }

        private void ReleaseDesignerOutlets()
        {
        }
    }
}
