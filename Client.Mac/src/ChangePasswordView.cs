using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	[Register("ChangePasswordView")]
	public partial class ChangePasswordView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public ChangePasswordView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public ChangePasswordView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
