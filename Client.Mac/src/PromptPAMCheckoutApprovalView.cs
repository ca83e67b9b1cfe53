/*
 * Nib-backed view for the PAM checkout approval prompt; both constructors just pass the native
 * handle or coder through.
 */
using System;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptPAMCheckoutApprovalView")]
	public class PromptPAMCheckoutApprovalView : Client.BaseView
	{
		#region Constructors

		public PromptPAMCheckoutApprovalView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PromptPAMCheckoutApprovalView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
