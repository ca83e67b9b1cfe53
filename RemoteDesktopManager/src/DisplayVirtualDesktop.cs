namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// On which virtual desktop a session opens.
    /// </summary>
    public enum DisplayVirtualDesktop
    {
        Current,
        FromConnection,
        Choose,
        Prompt,
    }
}
