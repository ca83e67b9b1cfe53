namespace Daldevel.RemoteDesktopManager
{
    public enum ResetPasswordScheduleMode
    {
        Default,
        Disabled,
        Custom,
    }
}
