namespace Daldevel.RemoteDesktopManager.Business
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
