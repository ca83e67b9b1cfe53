namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// What asked ThreadManager.Push to run an action later.
    /// </summary>
    public enum PushThreadOrigin
    {
        ActionButton,
    }
}
