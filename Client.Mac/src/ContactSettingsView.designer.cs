namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register("ContactSettingsView")]
	public partial class ContactSettingsView : Client.BaseView
	{
		public ContactSettingsView (System.IntPtr handle) : base (handle)
		{
		}

		[Foundation.Export("initWithCoder:")]
		public ContactSettingsView (Foundation.NSCoder coder) : base (coder)
		{
		}

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
