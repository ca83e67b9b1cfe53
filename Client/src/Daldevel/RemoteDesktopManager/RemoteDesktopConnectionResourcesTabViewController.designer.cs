using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class RemoteDesktopConnectionResourcesTabViewController
    {
        [Outlet]
        AppKit.NSArrayController acRedirectedDrives { get; set; }

        [Outlet]
        AppKit.NSButton butKeyboardLayout { get; set; }

        [Action ("butChangeKeyboardLayoutClick:")]
        partial void butChangeKeyboardLayoutClick (Foundation.NSObject sender);

        [Action ("butSetRedirectedDrivesClick:")]
        partial void butSetRedirectedDrivesClick (Foundation.NSObject sender);

        void ReleaseDesignerOutlets ()
        {
            if (acRedirectedDrives != null) {
                acRedirectedDrives.Dispose ();
                acRedirectedDrives = null;
            }

            if (butKeyboardLayout != null) {
                butKeyboardLayout.Dispose ();
                butKeyboardLayout = null;
            }
        }
    }
}
