/*
 * Channels the program's web work through WebBrowserService: the shared HttpClient, the default
 * browser, opening a URL, extracting an address from typed text, conditional downloads, proxy
 * injection and auto-fill settings for an entry, and the one-time-password lookup in the private
 * vault. Every member forwards its arguments unchanged, so results, nulls and errors come from the
 * service.
 */
using System;
using System.Net.Http;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;
using static Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    internal static partial class WebBrowserManager
    {
        internal static HttpClient HttpClient { get { return WebBrowserService.HttpClient; } }

        internal static Connection FindOTPPrivateVaultSearch(IWebConnection webConnection)
        {
            return WebBrowserService.FindOTPPrivateVaultSearch(webConnection);
        }

        internal static WebBrowserApplication GetDefaultWebBrowserApplication()
        {
            return WebBrowserService.GetDefaultWebBrowserApplication();
        }

        internal static void InjectProxy(Connection connection, string vpnExistingSessionID)
        {
            WebBrowserService.InjectProxy(connection, vpnExistingSessionID);
        }

        internal static ConnectionResult OpenBrowser(string url)
        {
            return WebBrowserService.OpenBrowser(url);
        }

        /// <summary>
        /// The address a typed url stands for, as the web browser service reads it.
        /// </summary>
        internal static string ExtractUrl(string url)
        {
            return WebBrowserService.ExtractUrl(url);
        }

        /// <summary>
        /// The date is passed on as given, with no conversion to UTC here, so callers must supply a
        /// UTC time.
        /// </summary>
        internal static ModifiedSinceResponse ReadBytesFromWebIfModifiedSince(string url, DateTime lastModifiedUtc)
        {
            return WebBrowserService.ReadBytesFromWebIfModifiedSince(url, lastModifiedUtc);
        }

        internal static void ResolveCustomAutoFillSettings(Connection connection)
        {
            WebBrowserService.ResolveCustomAutoFillSettings(connection);
        }
    }
}
