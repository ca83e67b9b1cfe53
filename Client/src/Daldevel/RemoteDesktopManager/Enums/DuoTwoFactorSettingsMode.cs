namespace Daldevel.RemoteDesktopManager.Enums
{
    /// <summary>
    /// Where the Duo settings of a second factor come from: the system settings of the data source, or the keys
    /// typed for this factor.
    /// </summary>
    public enum DuoTwoFactorSettingsMode
    {
        Default,
        Custom
    }
}
