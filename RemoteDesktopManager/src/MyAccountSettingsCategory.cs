namespace Daldevel.RemoteDesktopManager
{
    public enum MyAccountSettingsCategory
    {
        None,
        Cloud,
        CloudStorage,
        Documentation,
        PAM,
        Service,
    }
}
