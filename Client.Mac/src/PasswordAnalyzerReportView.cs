using Client;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	/// <summary>
	/// View class registered for the nib; it has no outlets of its own, so ReleaseDesignerOutlets
	/// has nothing to release.
	/// </summary>
	[Register ("PasswordAnalyzerReportView")]
	public class PasswordAnalyzerReportView : BaseView
	{
		#region Constructors

		// Called when created from unmanaged code
		public PasswordAnalyzerReportView (System.IntPtr handle) : base (handle)
		{
			
		}

		// Called when created directly from a XIB file
		[Export ("initWithCoder:")]
		public PasswordAnalyzerReportView(NSCoder coder) : base (coder)
		{
			
		}

		#endregion

		private void ReleaseDesignerOutlets()
		{
		}
	}
}
