/*
 * Native view for the private key override settings; it supplies only the handle and unarchiving
 * constructors the runtime needs.
 */
using Foundation;
using System;
using System.CodeDom.Compiler;
using AppKit;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("PrivateKeyConnectionOverrideView")]
	public class PrivateKeyConnectionOverrideView : Client.BaseView
	{
		public PrivateKeyConnectionOverrideView (IntPtr handle) : base (handle)
		{
		}

		[Export("initWithCoder:")]
		public PrivateKeyConnectionOverrideView(NSCoder coder) : base (coder)
		{
		}
	}
}
