using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class DataSourceSettingsMessageTabViewController
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
