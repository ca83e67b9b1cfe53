namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What a synchronizer does with its source file once done.
    /// </summary>
    public enum AfterSynchronizationAction
    {
        None,
        Move,
        Delete,
    }
}
