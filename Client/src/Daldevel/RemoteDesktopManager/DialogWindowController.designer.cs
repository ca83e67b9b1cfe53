using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    [Register ("DialogWindowController")]
    partial class DialogWindowController
    {
        [Outlet]
        AppKit.NSBox boxControlPanel { get; set; }

        [Outlet]
        AppKit.NSButton butDefaultCancel { get; set; }

        [Outlet]
        AppKit.NSButton butDefaultOK { get; set; }

        [Outlet]
        AppKit.NSButton butDefaultOther { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint otherButtonPositionConstraint { get; set; }

        [Outlet]
        AppKit.NSLayoutConstraint otherButtonWidthConstraint { get; set; }

        [Outlet]
        AppKit.NSView vwContent { get; set; }

        [Action ("butDefaultCancel_Click:")]
        partial void butDefaultCancel_Click (Foundation.NSObject sender);

        [Action ("butDefaultOK_Click:")]
        partial void butDefaultOK_Click (Foundation.NSObject sender);

        [Action ("butDefaultOther_Click:")]
        partial void butDefaultOther_Click (Foundation.NSObject sender);

        void ReleaseDesignerOutlets ()
        {
            if (boxControlPanel != null) {
                boxControlPanel.Dispose ();
                boxControlPanel = null;
            }

            if (butDefaultOK != null) {
                butDefaultOK.Dispose ();
                butDefaultOK = null;
            }

            if (butDefaultCancel != null) {
                butDefaultCancel.Dispose ();
                butDefaultCancel = null;
            }

            if (vwContent != null) {
                vwContent.Dispose ();
                vwContent = null;
            }

            if (butDefaultOther != null) {
                butDefaultOther.Dispose ();
                butDefaultOther = null;
            }

            if (otherButtonPositionConstraint != null) {
                otherButtonPositionConstraint.Dispose ();
                otherButtonPositionConstraint = null;
            }

            if (otherButtonWidthConstraint != null) {
                otherButtonWidthConstraint.Dispose ();
                otherButtonWidthConstraint = null;
            }
        }
    }
}
