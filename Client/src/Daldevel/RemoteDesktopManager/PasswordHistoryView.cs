/*
 * A registered AppKit view that adds no behavior of its own: it supplies the native-handle and
 * coder constructors needed to create it from Objective-C or a nib.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Resources.Macos;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PasswordHistoryView")]
	public class PasswordHistoryView : BaseView
	{
		public PasswordHistoryView (IntPtr handle) : base (handle)
		{
		}
		
		[Export ("initWithCoder:")]
		public PasswordHistoryView (NSCoder coder) : base (coder)
		{
		}
		
		void ReleaseDesignerOutlets ()
		{
		}
	}
}
