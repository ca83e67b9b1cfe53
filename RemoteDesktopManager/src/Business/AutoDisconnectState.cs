namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What the lock service is given when it disconnects a data source on its own (auto-disconnect).
    /// </summary>
    public class AutoDisconnectState
    {
    }
}
