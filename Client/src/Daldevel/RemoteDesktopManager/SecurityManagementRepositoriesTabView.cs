/*
 * View of the repositories tab in security management, created from a native handle or decoded
 * from a nib through initWithCoder.
 */
using System;
using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SecurityManagementRepositoriesTabView : BaseView
	{
		public SecurityManagementRepositoriesTabView(nint handle) : base(handle) { }

		[Export("initWithCoder:")]
		public SecurityManagementRepositoriesTabView(NSCoder coder) : base(coder) { }
	}
}
