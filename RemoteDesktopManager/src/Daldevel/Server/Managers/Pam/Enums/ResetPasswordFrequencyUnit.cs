namespace Daldevel.Server.Managers.Pam.Enums
{
    public enum ResetPasswordFrequencyUnit
    {
        Minutes,
        Hours,
        Days,
        Weeks,
        Months,
    }
}
