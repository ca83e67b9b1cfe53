using System;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// The browser extensions (Safari, Chrome, Firefox, Opera) as the extension manager page shows them. The first
    /// commit holds their help pages (UrlConsts.KB_*_BROWSER_EXTENSION) but not their store addresses, install
    /// paths, versions or the way to detect them: no extension is found installed, no store address or latest
    /// version is known, and the install buttons open the knowledge base instead of a store.
    /// </summary>
    public static class BrowserExtensionManager
    {
        public const string SafariExtensionName = "Safari";
        public const string ChromeExtensionName = "Chrome";
        public const string FirefoxExtensionName = "Firefox";
        public const string OperaExtensionName = "Opera";

        public static string ChromeHelpUrl => UrlConsts.KB_CHROME_BROWSER_EXTENSION;

        public static string FirefoxHelpUrl => UrlConsts.KB_FIREFOX_BROWSER_EXTENSION;

        public static string OperaHelpUrl => UrlConsts.KB_OPERA_BROWSER_EXTENSION;

        /// <summary>
        /// The page listing the extensions, opened when no store address is known: the knowledge base, which holds
        /// the extensions' install pages (no other page of them is in the first commit).
        /// </summary>
        public static string BrowserExtensionWebMenu => UrlConsts.DALDEVEL_KNOWLEDGE_BASE;

        /// <summary>
        /// Where the Safari extension would be: in Safari's extensions folder (the folder the page watches). The
        /// other browsers' extension folders are not known to this build (null).
        /// </summary>
        public static string SafariExtensionFullPath => System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Library/Safari/Extensions", SafariExtensionName);

        public static string ChromeExtensionFullPath => null;

        public static string FirefoxExtensionDefaultPath => null;

        public static string OperaExtensionFullPath => null;

        /// <summary>
        /// The store address of the named extension: none is known to this build.
        /// </summary>
        public static string GetExternalAddOnUrl(string extensionName) => null;

        /// <summary>
        /// The latest published version of the extension (by its number): none is known to this build.
        /// </summary>
        public static Version GetLastExtensionVersion(string extensionId) => null;

        /// <summary>
        /// Whether the browser has one of the extensions above.
        /// </summary>
        public static bool IsSupported(WebBrowserApplication browser) => browser is WebBrowserApplication.Safari or WebBrowserApplication.Chrome or WebBrowserApplication.Firefox or WebBrowserApplication.Opera;

        public static ExtensionStatus SafariPluginState() => ExtensionStatus.NotInstalled;

        public static ExtensionStatus ChromePluginState() => ExtensionStatus.NotInstalled;

        public static ExtensionStatus FirefoxPluginState() => ExtensionStatus.NotInstalled;

        public static ExtensionStatus OperaPluginState() => ExtensionStatus.NotInstalled;

        public static Version GetSafariExtensionVersionInstalled() => null;

        public static Version GetChromeExtensionVersionInstalled() => null;

        public static Version GetFirefoxExtensionVersionInstalled() => null;

        public static Version GetOperaExtensionVersionInstalled() => null;
    }
}
