/*
 * String helpers for path handling, host resolution and UTF-8 conversion. The path helpers take
 * isRemote: remote paths split on '/', and local ones on the platform's directory separator.
 * IndexOfLastSeparator is the shared step behind LastPathComponent, RemoveLastPathComponent and
 * SplitLastComponent. The two resolution helpers query DNS and choose addresses by family.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Daldevel.Protocols.Core
{
    static class StringExtensions
    {
        /// <summary>
        /// Ensures one trailing separator: "a" becomes "a/" (remote), a path that already ends in
        /// the separator is returned as is, and an empty path becomes the separator alone.
        /// </summary>
        public static string DuplicateDirectoryPath(this string path, bool isRemote)
        {
            char separator = isRemote ? '/' : System.IO.Path.DirectorySeparatorChar;
            var length = path.Length;
            if (length == 0) return separator.ToString();
            if (path[length - 1] == separator) return path;
            return path + separator;
        }

        /// <summary>
        /// Replaces every control character except tab, CR and LF with a space, so the length stays
        /// the same.
        /// </summary>
        public static string FilterControlChars(this string text)
        {
            var filteredText = new StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                var c = text[i];
                if (char.IsControl(c) && c != '\t' && c != '\r' && c != '\n')
                {
                    c = ' ';
                }
                filteredText.Append(c);
            }

            return filteredText.ToString();
        }

        /// <summary>
        /// Returns the text up to the first CR or LF, or the whole text when it has neither.
        /// </summary>
        public static string GetFirstLine(this string text)
        {
            int crLfIndex = text.IndexOfAny(new[] { '\r', '\n' });
            if (crLfIndex < 0) return text;
            return text.Substring(0, crLfIndex);
        }

        /// <summary>
        /// Returns the last address of an allowed family seen before the loop stops at the first
        /// address of the wanted family. With PREFER_IPV4 and addresses [v6a, v4b, v6c], it returns
        /// v4b. With only [v6a, v6c], it returns v6c. IPV_ANY returns the first IPv4 or IPv6
        /// address, and the FORCE hints return the first address of their family or null. Lookup
        /// exceptions are not caught here.
        /// </summary>
        public static async Task<IPAddress> GetIPAddressAsync(this string text, NetworkFamilyHint hint)
        {
            var allIPs = await Dns.GetHostAddressesAsync(text);
            IPAddress optIP = null;
            int resultFound = 0;
            int preferredFound = 0;
            foreach (var ip in allIPs)
            {
                switch (hint)
                {
                    case NetworkFamilyHint.IPV_ANY:
                        if (ip.AddressFamily == AddressFamily.InterNetwork || ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            resultFound = 1;
                            preferredFound = 1;
                        }
                        break;
                    case NetworkFamilyHint.PREFER_IPV4:
                        if (ip.AddressFamily == AddressFamily.InterNetwork || ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            preferredFound = 1;
                        }
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            resultFound = 1;
                        }

                        break;
                    case NetworkFamilyHint.PREFER_IPV6:
                        if (ip.AddressFamily == AddressFamily.InterNetwork || ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            preferredFound = 1;
                        }
                        if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            resultFound = 1;
                        }

                        break;
                    case NetworkFamilyHint.FORCE_IPV4:
                        if (ip.AddressFamily == AddressFamily.InterNetwork)
                        {
                            resultFound = 1;
                            preferredFound = 1;
                        }
                        break;
                    case NetworkFamilyHint.FORCE_IPV6:
                        if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                        {
                            resultFound = 1;
                            preferredFound = 1;
                        }
                        break;
                    default:
                        // This is reached only when the lookup returned at least one address, so
                        // an unsupported hint with no addresses returns null instead.
                        throw new NotSupportedException($"Unsupported {hint}");
                }
                // preferredFound is reset for each address, so it marks only the address just
                // checked.
                if (preferredFound > 0)
                {
                    optIP = ip;
                    preferredFound = 0;
                }
                if (resultFound > 0) break;
            }
            return optIP;
        }

        /// <summary>
        /// Keeps the last IPv4 and the last IPv6 address found. A SocketException from the lookup
        /// is swallowed, and both stay null.
        /// </summary>
        public static async Task<(IPAddress, IPAddress)> GetIPAddressPairAsync(this string text)
        {
            IPAddress ipv4 = null;
            IPAddress ipv6 = null;
            try
            {
                var allIPs = await Dns.GetHostAddressesAsync(text);
                foreach (var ip in allIPs)
                {
                    if (ip.AddressFamily == AddressFamily.InterNetwork)
                    {
                        ipv4 = ip;
                    }
                    else if (ip.AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        ipv6 = ip;
                    }
                }
            }
            catch (SocketException)
            {
            }
            return (ipv4, ipv6);
        }

        public static byte[] GetUtf8(this string text)
        {
            return Encoding.UTF8.GetBytes(text);
        }

        public static int IndexOfLastSeparator(this string text, bool isRemote)
        {
            char separator = isRemote ? '/' : System.IO.Path.DirectorySeparatorChar;
            // -1 when there is none, so the whole text is the last component.
            return text.LastIndexOf(separator);
        }

        /// <summary>
        /// Text after the last separator: "a/b" gives "b", "a/b/" gives "", and text with no
        /// separator is returned whole.
        /// </summary>
        public static string LastPathComponent(this string text, bool isRemote)
        {
            var lastSeparator = IndexOfLastSeparator(text, isRemote);
            if (lastSeparator + 1 >= text.Length)
            {
                return string.Empty;
            }
            return text.Substring(lastSeparator + 1);
        }

        /// <summary>
        /// Text before the last separator: "a/b" gives "a". A separator only at index 0 or none at
        /// all gives "", so "/etc" also gives "".
        /// </summary>
        public static string RemoveLastPathComponent(this string text, bool isRemote)
        {
            var lastSeparator = IndexOfLastSeparator(text, isRemote);
            if (lastSeparator <= 0)
            {
                return string.Empty;
            }
            return text.Substring(0, lastSeparator);
        }

        /// <summary>
        /// Removes only one trailing separator, so "a//" gives "a/" with isDirectory true. Empty
        /// text is returned unchanged with isDirectory false.
        /// </summary>
        public static string RemoveSlashTerminator(this string text, bool isRemote, out bool isDirectory)
        {
            isDirectory = false;
            if (text.Length < 1) return text;
            char separator = isRemote ? '/' : System.IO.Path.DirectorySeparatorChar;
            if (text[text.Length - 1] == separator)
            {
                isDirectory = true;
                return text.Substring(0, text.Length - 1);
            }
            return text;
        }

        public static (string path, string last) SplitLastComponent(this string text, bool isRemote)
        {
            var lastSeparator = IndexOfLastSeparator(text, isRemote);
            // With no separator the result is ("", text).
            return (text.Substring(0, Math.Max(0, lastSeparator)), text.Substring(lastSeparator + 1));
        }

        /// <summary>
        /// Escapes each segment but keeps the slashes, so "a b/c" becomes "a%20b/c".
        /// </summary>
        public static string ToHttpPath(this string text)
        {
            return string.Join("/", text.Split('/').Select(Uri.EscapeDataString));
        }

        /// <summary>
        /// Counts UTF-8 bytes without encoding, so for non-ASCII text the result can exceed the
        /// character count.
        /// </summary>
        public static int Utf8Size(this string text)
        {
            return Encoding.UTF8.GetByteCount(text);
        }
    }
}
