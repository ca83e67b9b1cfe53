using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View class registered for the nib, with no outlets; it provides no behaviour of its own.
	/// </summary>
	[Register ("SonicWallVPNSettingsView")]
	public class SonicWallVPNSettingsView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public SonicWallVPNSettingsView (System.IntPtr handle) : base (handle)
		{
			
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public SonicWallVPNSettingsView(NSCoder coder) : base (coder)
		{
			
		}

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
