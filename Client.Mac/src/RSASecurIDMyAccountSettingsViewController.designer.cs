using CoreGraphics;
using Foundation;
using ObjCRuntime;
using SpinnerImages;

namespace Daldevel.RemoteDesktopManager
{
	partial class RSASecurIDMyAccountSettingsViewController
	{
		[Outlet]
		private Client.HeaderView hvHeader { get; set; }

		[Outlet]
		private Client.Controls.RDMPasswordView pvPin { get; set; }


		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

			if (pvPin != null) {
				pvPin.Dispose ();
				pvPin = null;
			}
		}
	}
}
