namespace Daldevel.RemoteDesktopManager
{
    partial class DataSourceSettingsSerialTabView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
