/*
 * AppKit view registered with the Objective-C runtime, whose native-handle and nib-decoding
 * constructors only pass through to Client.BaseView.
 */
using System;

using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("LicenseInfoView")]
	public class LicenseInfoView : Client.BaseView
	{
		public LicenseInfoView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public LicenseInfoView (NSCoder coder) : base (coder)
		{
		}
	}
}
