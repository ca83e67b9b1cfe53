using System;
using Daldevel.RemoteDesktopManager.Services;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The web browser's basic authentication: the credentials written into the address (scheme://user:password@host/...).
    /// </summary>
    public static class WebBrowserServiceBasicAuthentication
    {
        /// <summary>
        /// The domain, when given, goes before the user name (domain\user); with urlEncode each part is
        /// percent-encoded, so ':', '@' or '\' in it can't break the address.
        /// </summary>
        public static string InsertBasicAuthentication(this IWebBrowserService service, string url, string userName, string domain, string password, bool urlEncode)
        {
            if (string.IsNullOrEmpty(url) || string.IsNullOrEmpty(userName))
            {
                return url;
            }

            var user = string.IsNullOrEmpty(domain) ? userName : domain + "\\" + userName;
            password ??= string.Empty;

            if (urlEncode)
            {
                user = Uri.EscapeDataString(user);
                password = Uri.EscapeDataString(password);
            }

            var schemeEnd = url.IndexOf("://", StringComparison.Ordinal);
            var start = schemeEnd < 0 ? 0 : schemeEnd + 3;

            return url.Substring(0, start) + user + ":" + password + "@" + url.Substring(start);
        }
    }
}
