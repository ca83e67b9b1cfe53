using AppKit;
using Foundation;

namespace Client
{
	partial class EditRecoveryCodeViewController
	{
		[Outlet]
		HeaderView hvEditRecoveryCodes { get; set; }

		void ReleaseDesignerOutlets ()
		{
			if (hvEditRecoveryCodes != null) {
				hvEditRecoveryCodes.Dispose ();
				hvEditRecoveryCodes = null;
			}
		}
	}
}
