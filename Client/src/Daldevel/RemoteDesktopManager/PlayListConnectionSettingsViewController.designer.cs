using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class PlayListConnectionSettingsViewController
    {
        [Outlet]
        Client.Controls.RDMTextView tvDescription { get; set; }

        [Action("butExportClick:")]
        partial void butExportClick(NSObject sender);

        [Action("butImportClick:")]
        partial void butImportClick(NSObject sender);

        [Action("butPlayListClick:")]
        partial void butPlayListClick(NSObject sender);

        void ReleaseDesignerOutlets()
        {
            if (tvDescription != null)
            {
                tvDescription.Dispose();
                tvDescription = null;
            }
        }
    }
}
