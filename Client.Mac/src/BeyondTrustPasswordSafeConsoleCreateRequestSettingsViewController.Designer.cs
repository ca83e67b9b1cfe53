using AppKit;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Managers;
using Foundation;

namespace Daldevel.RemoteDesktopManager
{
	partial class BeyondTrustPasswordSafeConsoleCreateRequestSettingsViewController
	{
		[Outlet]
		AppKit.NSPopUpButton cbConnectionType { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint consTopTxtfieldReason { get; set; }

		[Outlet]
		AppKit.NSLayoutConstraint consTopTxtReason { get; set; }

		[Outlet]
		Client.HeaderView hvHeader { get; set; }

		[Outlet]
		AppKit.NSStepper stepperDuration { get; set; }

		[Outlet]
		AppKit.NSTextField txtDuration { get; set; }

		[Outlet]
		AppKit.NSTextField txtFieldReason { get; set; }

		[Outlet]
		AppKit.NSTextView txtReason { get; set; }

        [Action ("stepperDuration_Click:")]
        partial void StepperDuration_Click (Foundation.NSObject sender);
		
		void ReleaseDesignerOutlets ()
		{
			if (hvHeader != null) {
				hvHeader.Dispose ();
				hvHeader = null;
			}

            if (cbConnectionType != null)
            {
                cbConnectionType.Dispose();
                cbConnectionType = null;
            }

            if (txtDuration != null)
            {
                txtDuration.Dispose();
                txtDuration = null;
            }

            if (txtReason != null)
            {
                txtReason.Dispose();
                txtReason = null;
            }

            if (stepperDuration != null)
            {
                stepperDuration.Dispose();
                stepperDuration = null;
            }

            if (consTopTxtReason != null)
            {
                consTopTxtReason.Dispose();
                consTopTxtReason = null;
            }

            if (consTopTxtfieldReason != null)
            {
                consTopTxtfieldReason.Dispose();
                consTopTxtfieldReason = null;
            }

            if (txtFieldReason != null)
            {
                txtFieldReason.Dispose();
                txtFieldReason = null;
            }
        }
	}
}
