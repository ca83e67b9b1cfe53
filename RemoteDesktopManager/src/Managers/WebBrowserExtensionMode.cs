namespace Daldevel.RemoteDesktopManager.Managers
{
    public enum WebBrowserExtensionMode
    {
        None,
        Default,
        Autofill,
        Disabled,
        Enabled,
        Normal,
        Override,
        SessionOnly,
        UrlAndId,
    }
}
