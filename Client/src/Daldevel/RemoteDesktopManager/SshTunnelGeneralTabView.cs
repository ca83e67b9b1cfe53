using System;
using Foundation;
using Client;

namespace Daldevel.RemoteDesktopManager
{
	public partial class SshTunnelGeneralTabView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SshTunnelGeneralTabView(IntPtr handle) : base(handle)
		{
		}

		// Called when created directly from a XIB file
		[Export("initWithCoder:")]
		public SshTunnelGeneralTabView(NSCoder coder) : base(coder)
		{
		}

		#endregion
	}
}
