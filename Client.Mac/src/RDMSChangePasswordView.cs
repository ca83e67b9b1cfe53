/*
 * Declares a view that only passes its native-handle and NSCoder constructors through to the base
 * view.
 */
using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class RDMSChangePasswordView : BaseView
	{
		public RDMSChangePasswordView(IntPtr handle) : base(handle)
		{
		}

		[Export("initWithCoder:")]
		public RDMSChangePasswordView(NSCoder coder) : base(coder)
		{
		}
	}
}
