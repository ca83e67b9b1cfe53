using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class RSASecurIDCredentialPromptViewController
	{
		[Outlet]
		private Client.HeaderView hvHeader { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvCode { get; set; }


		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (pvCode != null) {
				pvCode.Dispose ();
				pvCode = null;
			}
		}
	}
}
