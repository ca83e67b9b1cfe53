using System.CodeDom.Compiler;
using AppKit;
using Foundation;
using ObjCRuntime;

namespace Daldevel.RemoteDesktopManager {
    partial class PagedPreferencesViewController {
        [Outlet]
        AppKit.NSOutlineView ovPreferencesTabs { get; set; }

        [Outlet]
        AppKit.NSTreeController tcPreferencesTabs { get; set; }

        [Outlet]
        AppKit.NSTabView tvPreferencesTabs { get; set; }

        void ReleaseDesignerOutlets () {
            if (ovPreferencesTabs != null) {
                ovPreferencesTabs.Dispose ();
                ovPreferencesTabs = null;
            }

            if (tcPreferencesTabs != null) {
                tcPreferencesTabs.Dispose ();
                tcPreferencesTabs = null;
            }

            if (tvPreferencesTabs != null) {
                tvPreferencesTabs.Dispose ();
                tvPreferencesTabs = null;
            }
        }
    }
}
