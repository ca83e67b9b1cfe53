using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class DataSourceSettingsView
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
