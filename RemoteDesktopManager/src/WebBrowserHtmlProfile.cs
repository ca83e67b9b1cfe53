namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Which page of a web entry's site the auto-fill control IDs are read from.
    /// </summary>
    public enum WebBrowserHtmlProfile
    {
        Desktop,
        Mobile,
    }
}
