using Foundation;
using AppKit;
using CoreGraphics;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// Dashboard view registered for XIB instantiation and created from code through the frame
	/// constructor.
	/// </summary>
	[Register ("DashboardPamVaultView")]
	public class DashboardPamVaultView : Client.Controls.RDMBaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public DashboardPamVaultView (NativeHandle handle) : base (handle)
		{
		}
		
		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public DashboardPamVaultView (NSCoder coder) : base (coder)
		{
		}

		public DashboardPamVaultView (CGRect frameRect) : base (frameRect)
		{
		}
		#endregion

		private void ReleaseDesignerOutlets ()
		{
		}
	}
}
