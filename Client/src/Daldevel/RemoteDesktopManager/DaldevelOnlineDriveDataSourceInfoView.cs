/*
 * A Cocoa view that adds nothing to Client.BaseView; both of its constructors only forward to the
 * base.
 */
using System;

using Foundation;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("DaldevelOnlineDriveDataSourceInfoView")]
	public class DaldevelOnlineDriveDataSourceInfoView : Client.BaseView
	{
		public DaldevelOnlineDriveDataSourceInfoView (IntPtr handle) : base (handle)
		{
		}

		/// <summary>
		/// Called when the view is unarchived from an Interface Builder file.
		/// </summary>
		[Export ("initWithCoder:")]
		public DaldevelOnlineDriveDataSourceInfoView (NSCoder coder) : base (coder)
		{
		}
	}
}
