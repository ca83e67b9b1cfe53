namespace Daldevel.RemoteDesktopManager
{
    partial class ExistingGatewaySettingsViewController
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
