/*
 * View class for the Duo authentication dialog; it adds no behaviour and only passes the native
 * handle and decoder constructors to BaseView.
 */
using System;

using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class DuoAuthenticationView : BaseView
	{
		public DuoAuthenticationView (IntPtr handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public DuoAuthenticationView (NSCoder coder) : base (coder)
		{
		}
	}
}
