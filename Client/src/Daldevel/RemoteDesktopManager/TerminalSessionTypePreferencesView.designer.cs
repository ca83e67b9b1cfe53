namespace Daldevel.RemoteDesktopManager
{
	[Foundation.Register ("TerminalSessionTypePreferencesView")]
	public class TerminalSessionTypePreferencesView : Client.BaseView
	{
		public TerminalSessionTypePreferencesView (System.IntPtr handle) : base (handle) { }

		// Called when created from unmanaged code
		[Foundation.Export ("initWithCoder:")]
		public TerminalSessionTypePreferencesView (Foundation.NSCoder coder) : base (coder) { }

		void ReleaseDesignerOutlets ()
		{
		}
	}
}
