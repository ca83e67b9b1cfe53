namespace Daldevel.RemoteDesktopManager {
	using System;

	using Foundation;
	using AppKit;
	using ObjCRuntime;
	using Client;
	using Client.Controls;

	[Register ("AzureKeyVaultMyAccountSettingsViewController")]
	public partial class AzureKeyVaultMyAccountSettingsViewController : BaseViewController {
		#region Octo Generated Base Class

		public AzureKeyVaultMyAccountSettingsViewController (nint handle) : base (handle)
		{
		}

		[Export ("initWithCoder:")]
		public AzureKeyVaultMyAccountSettingsViewController (NSCoder coder) : base (coder)
		{
		}

		#pragma warning disable 1591

		public AzureKeyVaultMyAccountSettingsViewController () : base (Resources.AzureKeyVaultMyAccountSettingsView.ID, NSBundle.MainBundle)
		{
		}
		#pragma warning restore 1591

		public new AzureKeyVaultMyAccountSettingsView View {
			get {
				return (AzureKeyVaultMyAccountSettingsView)base.View;
			}
		}
		#endregion

		[Outlet]
		HeaderView hvHeaderView { get; set; }

		[Outlet]
		RDMPasswordView pvClientSecret { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (pvClientSecret != null) {
				pvClientSecret.Dispose ();
				pvClientSecret = null;
			}
		}
	}
}
