namespace Daldevel.RemoteDesktopManager
{
    partial class ExistingGatewaySettingsView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
