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

        /// <summary>
        /// The host of "host:port" (or "[IPv6]:port"); a name without a port, or a bare IPv6 address, comes back whole.
        /// </summary>
        public static string GetHostFromFullHostname(this string fullHostname)
        {
            var index = GetPortSeparator(fullHostname);
            var host = index < 0 ? fullHostname ?? string.Empty : fullHostname.Substring(0, index);
            return host.StartsWith('[') && host.EndsWith(']') ? host[1..^1] : host;
        }

        /// <summary>
        /// The port of "host:port" (or "[IPv6]:port"), or defaultPort when there is none or it isn't a number.
        /// </summary>
        public static int GetPortFromFullHostname(this string fullHostname, int defaultPort)
        {
            var index = GetPortSeparator(fullHostname);
            return index >= 0 && int.TryParse(fullHostname.AsSpan(index + 1), out var port) ? port : defaultPort;
        }

        private static int GetPortSeparator(string fullHostname)
        {
            if (string.IsNullOrEmpty(fullHostname))
                return -1;

            var index = fullHostname.LastIndexOf(':');
            // More than one ':' without brackets is an IPv6 address with no port.
            return index >= 0 && (fullHostname.IndexOf(':') == index || fullHostname.LastIndexOf(']') == index - 1) ? index : -1;
        }
    }
}
