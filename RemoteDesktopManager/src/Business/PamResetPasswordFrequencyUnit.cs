namespace Daldevel.RemoteDesktopManager
{
    public enum PamResetPasswordFrequencyUnit
    {
        Days,
        Hours,
        Minutes,
        Months,
        Weeks,
    }
}
