/*
 * Registered Cocoa view for the embedded port-forward screen; both constructors just hand the
 * native handle or archive coder to BaseView.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register("EmbeddedPortForwardView")]
    public class EmbeddedPortForwardView : BaseView
	{
		public EmbeddedPortForwardView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
        public EmbeddedPortForwardView(NSCoder coder) : base(coder)
		{
		}

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
