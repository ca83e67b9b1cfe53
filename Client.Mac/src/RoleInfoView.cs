/*
 * Registers the native view class for role information, with the handle and nib-unarchiving
 * constructors Cocoa uses.
 */
using AppKit;
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("RoleInfoView")]
	public class RoleInfoView : Client.BaseView
	{
		public RoleInfoView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public RoleInfoView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
