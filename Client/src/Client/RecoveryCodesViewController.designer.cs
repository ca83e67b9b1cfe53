using AppKit;
using Foundation;

namespace Client
{
	partial class RecoveryCodesViewController
	{
		[Outlet]
		NSArrayController acRecoveryCodes { get; set; }

		[Outlet]
		Client.Controls.ActionBar actionBar { get; set; }

		[Action ("tvRecoveryCodesDoubleClick:")]
		partial void tvRecoveryCodesDoubleClick (NSObject sender);

		void ReleaseDesignerOutlets ()
		{
			if (acRecoveryCodes != null) {
				acRecoveryCodes.Dispose ();
				acRecoveryCodes = null;
			}

			if (actionBar != null) {
				actionBar.Dispose ();
				actionBar = null;
			}
		}
	}
}
