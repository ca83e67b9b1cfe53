/*
 * Designer half of the controller: declares the four XIB-connected outlets used in AwakeFromNib,
 * and ReleaseDesignerOutlets disposes each non-null one and clears its reference.
 */
namespace Daldevel.RemoteDesktopManager
{
	using System.CodeDom.Compiler;
	using System.Windows.Forms;
	using Foundation;
	
	[Register ("ResetPasswordViewController", false)]
	partial class ResetPasswordViewController
	{
		[Outlet]
		Client.HeaderView hvHeaderView { get; set; }

		[Outlet]
		Client.Controls.PasswordQualityView pqvPasswordQuality { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPassword { get; set; }

		[Outlet]
		Client.Controls.RDMPasswordView pvPasswordConfirmation { get; set; }

		void ReleaseDesignerOutlets ()
		{
			// Null checks let the method run when an outlet was never connected or was already
			// released.
			if (hvHeaderView != null) {
				hvHeaderView.Dispose ();
				hvHeaderView = null;
			}

			if (pvPassword != null) {
				pvPassword.Dispose ();
				pvPassword = null;
			}

			if (pvPasswordConfirmation != null) {
				pvPasswordConfirmation.Dispose ();
				pvPasswordConfirmation = null;
			}

			if (pqvPasswordQuality != null) {
				pqvPasswordQuality.Dispose ();
				pqvPasswordQuality = null;
			}
		}

	}
}
