using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class DataSourceSettingsSerialTabViewController
    {
        [Action("butCurrentVersionClick:")]
        partial void butCurrentVersionClick(NSObject sender);

        [Action("butCurrentVersionMaxClick:")]
        partial void butCurrentVersionMaxClick(NSObject sender);

        void ReleaseDesignerOutlets()
        {
        }
    }
}
