using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// URL helpers for the values an entry holds, which may be a list of URLs or a URL without its scheme.
    /// </summary>
    public static class UrlUtils
    {
        /// <summary>
        /// The first URL of a list separated by ';', commas or new lines, trimmed; empty for null.
        /// </summary>
        public static string GetUrlMain(string url)
        {
            if (string.IsNullOrEmpty(url)) return string.Empty;
            return url.Split(new[] { ';', ',', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)[0].Trim();
        }

        /// <summary>
        /// The host part of a URL; text that isn't an absolute URL comes back as it is.
        /// </summary>
        public static string GetHost(string url)
        {
            return Uri.TryCreate(url, UriKind.Absolute, out var uri) ? uri.Host : url;
        }
    }
}
