/*
 * Registers a native view class for the embedded SSH tunnel terminal that adds nothing to
 * Client.BaseView beyond its handle and coder constructors.
 */
using System;
using Foundation;
using System.CodeDom.Compiler;

namespace Daldevel.RemoteDesktopManager
{
	[Register ("EmbeddedSshTerminalTunnelView")]
	public class EmbeddedSshTerminalTunnelView : Client.BaseView
	{
		public EmbeddedSshTerminalTunnelView (IntPtr handle) : base(handle)
		{
		}

		[Export ("initWithCoder:")]
		public EmbeddedSshTerminalTunnelView (NSCoder coder) : base(coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
