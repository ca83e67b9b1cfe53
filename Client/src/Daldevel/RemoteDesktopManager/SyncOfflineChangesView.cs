/*
 * Registers a view class with the Objective-C runtime, providing the native-handle and
 * archive-loading constructors AppKit needs to create it.
 */
using System;
using AppKit;
using CoreImage;
using Foundation;

using Daldevel.Utils;
using Core;

namespace Daldevel.RemoteDesktopManager
{
	[Register("SyncOfflineChangesView")]
	public class SyncOfflineChangesView : Client.BaseView
	{
		public SyncOfflineChangesView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public SyncOfflineChangesView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets()
		{
		}
	}
}
