/*
 * Native-backed view registered with the Objective-C runtime, so a nib can create it through
 * either the handle constructor or the coder constructor.
 */
using Foundation;
using System;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SpiceworksSelectDeviceView")]
	public class SpiceworksSelectDeviceView : Client.BaseView
	{
		public SpiceworksSelectDeviceView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public SpiceworksSelectDeviceView(NSCoder coder) : base(coder)
		{
		}

        void CleanupUnmanagedResources()
        {
            
        }
    }
}
