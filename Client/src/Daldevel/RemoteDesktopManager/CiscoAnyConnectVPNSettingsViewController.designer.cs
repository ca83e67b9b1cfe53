namespace Daldevel.RemoteDesktopManager
{
	[Client.EditorForAddOn (typeof (global::RemoteDesktopManager.AddOn.CiscoAnyConnectVPNAddOn))]
	[Foundation.Register ("CiscoAnyConnectVPNSettingsViewController")]
	public partial class CiscoAnyConnectVPNSettingsViewController : global::Daldevel.RemoteDesktopManager.VPNSettingsViewController
	{
		[Foundation.Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Foundation.Outlet]
		AppKit.NSTabView tvVPN { get; set; }

		//strongly typed view accessor
		public new CiscoAnyConnectVPNSettingsView View {
			get {
				return (CiscoAnyConnectVPNSettingsView)base.View;
			}
		}

		void ReleaseDesignerOutlets ()
		{
			if (this.pvPassword != null) {
				this.pvPassword.Dispose ();
				this.pvPassword = null;
			}
			if (this.tvVPN != null) {
				this.tvVPN.Dispose ();
				this.tvVPN = null;
			}
		}
	}
}
