namespace Daldevel.RemoteDesktopManager
{
    partial class SecretServerCredentialSettingsView
    {
        void ReleaseDesignerOutlets()
        {
        }
    }
}
