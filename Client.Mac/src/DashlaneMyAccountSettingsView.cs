/*
 * Registers a native view for the Dashlane account settings screen, which can be built from a
 * native handle or decoded from a nib archive.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DashlaneMyAccountSettingsView")]
    public class DashlaneMyAccountSettingsView : BaseView
    {
        public DashlaneMyAccountSettingsView (IntPtr handle) : base (handle)
        {
        }

		[Export("initWithCoder:")]
        public DashlaneMyAccountSettingsView (NSCoder coder) : base (coder)
        {
        }
    }
}
