/*
 * Registered Cocoa view for the embedded SSH tunnel screen; both constructors only forward the
 * native handle or archive coder to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedSshTerminalTunnelView")]
    public class EmbeddedSshTerminalTunnelView : BaseView
	{
		public EmbeddedSshTerminalTunnelView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
        public EmbeddedSshTerminalTunnelView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
    }
}
