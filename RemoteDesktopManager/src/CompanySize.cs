namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Enumeration that contains the different company size possible
    /// </summary>
    public enum CompanySize
    {
        /// <summary>
        /// Stored ordinal values; add new sizes only at the end.
        /// </summary>
        UnKnown,
        OneUser,
        FiveUsers,
        TenUsers,
        FifteenUsers,
        FiftyUsers,
        MoreThanFiftyUsers,
        Unset,
    }
}
