namespace Daldevel.RemoteDesktopManager
{
    public enum MyAccountSettingsSaveLocation
    {
        None,
        Default,
        Database,
        DataSource,
        Empty,
        Local,
        LocalFile,
        LocalMachine,
        PreferenceFile,
        SaveLocation_DataSource,
        SaveLocation_Local,
        UseGlobal,
    }
}
