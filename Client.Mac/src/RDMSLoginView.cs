/*
 * Native-backed view for the server login prompt; both constructors only forward the native handle
 * or coder to the base view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMSLoginView")]
	public partial class RDMSLoginView : BaseView
	{
		public RDMSLoginView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMSLoginView(NSCoder coder) : base(coder)
		{
		}
	}
}
