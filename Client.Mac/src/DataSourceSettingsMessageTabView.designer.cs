using Foundation;

namespace Daldevel.RemoteDesktopManager
{
    partial class DataSourceSettingsMessageTabView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
