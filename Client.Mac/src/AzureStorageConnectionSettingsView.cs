/*
 * Objective-C-registered view that a nib can create from a native handle or by decoding, adding
 * nothing to its base view.
 */
using System;
using Foundation;
using AppKit;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("AzureStorageConnectionSettingsView")]
	public class AzureStorageConnectionSettingsView : BaseView
	{
		public AzureStorageConnectionSettingsView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public AzureStorageConnectionSettingsView(NSCoder coder) : base(coder)
		{
		}
	}
}
