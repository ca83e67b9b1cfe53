namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Fixed strings of the embedded Safari page: its nib, its observed key and the user agent it
    /// browses with (the values its other version writes inline).
    /// </summary>
    public static class StaticString
    {
        public const string SafariWebBrowserPageViewController_Safari = "EmbeddedSafariWebBrowserPageViewController";

        public const string UrlString = "urlString";

        public const string Embedded = "Mozilla/5.0 (Macintosh; U; PPC Mac OS X 10_5_7; de-de) AppleWebKit/530.19.2 (KHTML, like Gecko) Version/4.0.2 Safari/530.19.1";
    }
}
