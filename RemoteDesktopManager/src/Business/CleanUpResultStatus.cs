namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// How one step of a clean-up ended (the clean-up result dialog counts the two apart).
    /// </summary>
    public enum CleanUpResultStatus
    {
        Successful,
        Failed,
    }
}
