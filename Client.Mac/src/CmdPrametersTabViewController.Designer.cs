namespace Daldevel.RemoteDesktopManager {
	partial class CmdPrametersTabViewController {
		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvParameter1Value { get; set; }

		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvParameter2Value { get; set; }

		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvParameter3Value { get; set; }

		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvParameter4Value { get; set; }

		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvParameter5Value { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (pvParameter1Value != null) {
				pvParameter1Value.Dispose ();
				pvParameter1Value = null;
			}

			if (pvParameter2Value != null) {
				pvParameter2Value.Dispose ();
				pvParameter2Value = null;
			}

			if (pvParameter3Value != null) {
				pvParameter3Value.Dispose ();
				pvParameter3Value = null;
			}

			if (pvParameter4Value != null) {
				pvParameter4Value.Dispose ();
				pvParameter4Value = null;
			}

			if (pvParameter5Value != null) {
				pvParameter5Value.Dispose ();
				pvParameter5Value = null;
			}
		}
	}
}
