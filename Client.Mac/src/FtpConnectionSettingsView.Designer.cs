using Client;

namespace Daldevel.RemoteDesktopManager {
	[global::Foundation.Register("FtpConnectionSettingsView")]
	public partial class FtpConnectionSettingsView : BaseView {
		public FtpConnectionSettingsView (System.IntPtr handle) : base (handle) {}

		[global::Foundation.Export ("initWithCoder:")]
		public FtpConnectionSettingsView (global::Foundation.NSCoder coder) : base (coder) {}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
