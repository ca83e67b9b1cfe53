/*
 * Registers S3BucketSettingsView as a BaseView subclass that AppKit can create from a native
 * handle or unarchive from a nib through initWithCoder:, with no behaviour of its own.
 */
using System;

using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("S3BucketSettingsView")]
	public class S3BucketSettingsView : BaseView
	{
		public S3BucketSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public S3BucketSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
