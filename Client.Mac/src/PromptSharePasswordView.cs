/*
 * Registers a native view class for the share-password prompt, with the handle and nib-unarchiving
 * constructors Cocoa uses to create it.
 */
using AppKit;
using Foundation;
using System;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PromptSharePasswordView")]
	public class PromptSharePasswordView : Client.BaseView
	{
		public PromptSharePasswordView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public PromptSharePasswordView(NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
