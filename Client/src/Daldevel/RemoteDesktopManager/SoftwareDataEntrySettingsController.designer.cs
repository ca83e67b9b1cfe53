using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class SoftwareDataEntrySettingsController
    {
        [Outlet]
        AppKit.NSComboBox cbLanguage { get; set; }

        [Outlet]
        AppKit.NSComboBox cbSoftware { get; set; }

        partial void butBrowse_Click(Foundation.NSObject sender);

        partial void butLicensedToCopy_Click(Foundation.NSObject sender);

        partial void butLicensesCopy_Click(Foundation.NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (cbLanguage != null)
            {
                cbLanguage.Dispose();
                cbLanguage = null;
            }

            if (cbSoftware != null)
            {
                cbSoftware.Dispose();
                cbSoftware = null;
            }
        }
    }
}
