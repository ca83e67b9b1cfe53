namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Whether an action may run on an entry (role rights, temporary access). None, Ok and Success
    /// are the names callers use for the allowed outcome.
    /// </summary>
    public enum CanExecuteResult
    {
        Ok,
        NotAllowed,
        RequestPending,
        None = Ok,
        Success = Ok,
    }
}
