/*
 * Native-backed view for the authentication question prompt; both constructors only forward the
 * native handle or coder to the base view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	[Register("PromptAuthenticationView")]
	public partial class PromptAuthenticationView : BaseView
	{
		public PromptAuthenticationView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public PromptAuthenticationView(NSCoder coder) : base(coder)
		{
		}
	}
}
