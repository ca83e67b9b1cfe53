namespace Daldevel.RemoteDesktopManager
{
	[Foundation.RegisterAttribute ("DuoSettingsView")]
	public class DuoSettingsView : global::Client.BaseView
	{
		public DuoSettingsView (System.IntPtr handle) : base (handle) {}

		[Foundation.Export ("initWithCoder:")]
		public DuoSettingsView (Foundation.NSCoder coder) : base (coder) {}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
