using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Root view for the vault dashboard, registered under this name so the XIB can instantiate it.
	/// </summary>
	[Register ("DashboardPamVaultRootView")]
	public class DashboardPamVaultRootView : Client.Controls.RDMBaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public DashboardPamVaultRootView (NativeHandle handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DashboardPamVaultRootView (NSCoder coder) : base (coder)
		{
		}

		public DashboardPamVaultRootView (CGRect frameRect) : base (frameRect)
		{
		}
		#endregion

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
