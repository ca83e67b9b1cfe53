/*
 * Registers a native view class for the server-mismatch dialog that only forwards its constructors
 * to Client.BaseView.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("ServerMismatchView")]
	public class ServerMismatchView : Client.BaseView
	{
		public ServerMismatchView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public ServerMismatchView (NSCoder coder) : base (coder)
		{
		}
	}
}
