namespace Daldevel.RemoteDesktopManager {
	partial class CmdHostTabViewController {
		[global::Foundation.Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}
		}
	}
}
