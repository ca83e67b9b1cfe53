using Foundation;

namespace Client
{
    [Register ("SelectPAMEntryViewController")]
    partial class SelectPAMEntryViewController
    {
        [Outlet]
        AppKit.NSOutlineView entryOutlineView { get; set; }

        [Outlet]
        AppKit.NSTreeController entryTreeController { get; set; }

        [Outlet]
        HeaderView headerView { get; set; }

        void ReleaseDesignerOutlets ()
        {
            if (headerView != null) {
                headerView.Dispose ();
                headerView = null;
            }

            if (entryOutlineView != null) {
                entryOutlineView.Dispose ();
                entryOutlineView = null;
            }

            if (entryTreeController != null) {
                entryTreeController.Dispose ();
                entryTreeController = null;
            }
        }
    }
}
