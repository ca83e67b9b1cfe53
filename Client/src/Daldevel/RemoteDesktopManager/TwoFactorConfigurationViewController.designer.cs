namespace Daldevel.RemoteDesktopManager
{
	using Foundation;

	partial class TwoFactorConfigurationViewController
	{
		[Outlet]
		global::Client.HeaderView headerView { get; set; }

		[Action ("butCancelChangeClick:")]
		partial void butCancelChangeClick (NSObject sender);

		[Action ("butChangeClick:")]
		partial void butChangeClick (NSObject sender);

		[Action ("butDuoGeneralSettingsClick:")]
		partial void butDuoGeneralSettingsClick (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (headerView != null) {
				headerView.Dispose ();
				headerView = null;
			}
		}
	}
}
