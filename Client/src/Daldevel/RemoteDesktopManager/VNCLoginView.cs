/*
 * Registered view for the VNC login form; it only forwards both constructors to BaseView.
 */
using System;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("VNCLoginView")]
	public class VNCLoginView : BaseView
	{
		public VNCLoginView(IntPtr handle) : base(handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public VNCLoginView(Foundation.NSCoder coder) : base(coder)
		{
		}

		private void UnglueOutlet()
		{
		}
	}
}
