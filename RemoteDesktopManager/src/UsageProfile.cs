namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The kind of user the interface is shaped for (stored as a number in the user's profile);
    /// Undefined falls back to the option. The Hub's own values map onto these by name.
    /// </summary>
    public enum UsageProfile
    {
        Undefined,
        Standard,
        Small,
        Large,
        Beginner,
        Advanced,
        Default,
        Full,
        BusinessUser,
        ITProfessional,
    }
}
