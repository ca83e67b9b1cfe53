namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// One step of a clean-up: how it ended and its message (shown when it failed).
    /// </summary>
    public class CleanUpResult
    {
        public CleanUpResultStatus Status { get; set; }

        public string Message { get; set; }
    }
}
