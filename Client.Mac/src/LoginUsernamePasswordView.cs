/*
 * Native-backed view for the username and password login dialog; both constructors only pass the
 * handle or decoder to BaseView and add nothing else.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class LoginUsernamePasswordView : BaseView
	{
		#region Constructor

		public LoginUsernamePasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public LoginUsernamePasswordView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
