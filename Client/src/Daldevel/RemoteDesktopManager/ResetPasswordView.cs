/*
 * Password-reset view whose constructors only forward a native handle or unarchiving coder to
 * BaseView; the behaviour lives in its controller.
 */
using AppKit;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class ResetPasswordView : BaseView
	{
		#region Constructors

		public ResetPasswordView(System.IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public ResetPasswordView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
