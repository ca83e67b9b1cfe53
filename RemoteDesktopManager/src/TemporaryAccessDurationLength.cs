namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The preset lengths of a temporary access, shortest first.
    /// </summary>
    public enum TemporaryAccessDurationLength
    {
        Minute30,
        Hour,
        H3,
        Day,
        Days3,
        Week,
    }
}
