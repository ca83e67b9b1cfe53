using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SecurityManagementUserLockedTabView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SecurityManagementUserLockedTabView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SecurityManagementUserLockedTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
