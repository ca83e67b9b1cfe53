/*
 * Native-backed view for the online account sign-in prompt; both constructors only forward the
 * native handle or coder to the base view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("RDMOLoginView")]
	public partial class RDMOLoginView : BaseView
	{
		public RDMOLoginView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMOLoginView(NSCoder coder) : base(coder)
		{
		}
	}
}
