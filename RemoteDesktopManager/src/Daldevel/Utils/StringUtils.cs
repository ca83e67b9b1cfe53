using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Daldevel.Utils
{
    /// <summary>
    /// String helpers. Null input gives null or empty output rather than an exception, unless a
    /// method says otherwise. Entry group paths and DOMAIN\user names use the backslash, so the
    /// slash helpers add a backslash and accept either slash as already there.
    /// </summary>
    public static partial class StringUtils
    {
        /// <summary>
        /// The value with its URL escapes (%XX and +) decoded.
        /// </summary>
        public static string UrlDecode(this string value) => System.Net.WebUtility.UrlDecode(value);

        public static SecureString EmptySecureString => ToSecureString(string.Empty);

        public static string NullToEmpty(this string value)
        {
            return value ?? string.Empty;
        }

        public static bool IsNullOrEmptyTrim(this string value) => string.IsNullOrWhiteSpace(value);

        /// <summary>True for a web address (http or https), which is opened as such rather than as a file.</summary>
        public static bool IsHttp(this string value)
            => value != null && (value.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || value.StartsWith("https://", StringComparison.OrdinalIgnoreCase));

        /// <summary>The label without its trailing dots or ellipsis ("Open..." gives "Open"), as buttons show it.</summary>
        public static string TrimDots(this string value) => value?.TrimEnd('.', '\u2026');

        /// <summary>The text with each line break (CRLF, CR or LF) as an HTML break, for a web or mail body.</summary>
        public static string ReplaceEnterForWeb(string value) => value?.Replace("\r\n", "\n").Replace('\r', '\n').Replace("\n", "<br>");

        /// <summary>The text as a number, or defaultValue when it isn't one.</summary>
        public static int ToInt(this string value, int defaultValue) => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;

        /// <summary>True when the text names an existing file (false for empty or malformed paths).</summary>
        public static bool FileIsValid(this string fileName) => !string.IsNullOrWhiteSpace(fileName) && fileName.IndexOfAny(System.IO.Path.GetInvalidPathChars()) < 0 && System.IO.File.Exists(fileName);

        public static bool AreCaseInsensitiveEquals(this string value1, string value2)
        {
            return string.Equals(value1, value2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Joins the values with the separator; null values count as empty.
        /// </summary>
        public static string Concat(IEnumerable<string> values, string separator)
        {
            return values == null ? string.Empty : string.Join(separator, values);
        }

        public static string ToString(IEnumerable<string> values, string separator)
        {
            return Concat(values, separator);
        }

        public static string EncodeBase64(this byte[] bytes)
        {
            return bytes == null ? null : Convert.ToBase64String(bytes);
        }

        public static byte[] DecodeBase64(string value)
        {
            return string.IsNullOrEmpty(value) ? [] : Convert.FromBase64String(value);
        }

        public static byte[] ToBytes(string value)
        {
            return value == null ? null : Encoding.UTF8.GetBytes(value);
        }

        public static string FromBytes(byte[] bytes)
        {
            return bytes == null ? null : RemoveBOM(Encoding.UTF8.GetString(bytes));
        }

        public static string RemoveBOM(string value)
        {
            return value?.TrimStart('\uFEFF');
        }

        public static string EnsureLeadingString(string value, string leading)
        {
            value ??= string.Empty;
            return value.StartsWith(leading, StringComparison.Ordinal) ? value : leading + value;
        }

        public static string EnsureTraillingString(this string value, string trailing)
        {
            value ??= string.Empty;
            return value.EndsWith(trailing, StringComparison.Ordinal) ? value : value + trailing;
        }

        /// <summary>
        /// Adds a backslash unless the value already ends with a slash of either kind; an empty
        /// value stays empty, so a root group gives just the name.
        /// </summary>
        public static string EnsureTraillingSlash(this string value)
        {
            if (string.IsNullOrEmpty(value)) return string.Empty;
            return value.EndsWith('\\') || value.EndsWith('/') ? value : value + "\\";
        }

        public static string EnsureLeadingSlash(this string value)
        {
            value ??= string.Empty;
            return value.StartsWith('\\') || value.StartsWith('/') ? value : "\\" + value;
        }

        public static string RemoveTraillingSlash(this string value)
        {
            return value?.TrimEnd('\\', '/');
        }

        /// <summary>
        /// Wraps the value in double quotes unless it is already quoted. With always false, only
        /// a value holding a space is quoted.
        /// </summary>
        public static string EnsureQuote(this string value, bool always = true)
        {
            if (string.IsNullOrEmpty(value) || (value.Length > 1 && value[0] == '"' && value[^1] == '"')) return value;
            return always || value.Contains(' ') ? $"\"{value}\"" : value;
        }

        /// <summary>
        /// Every index where the text is found, overlaps included ("a::b" has ':' at 1 and 2).
        /// </summary>
        public static int[] IndexOfAll(this string value, string text)
        {
            var result = new List<int>();
            for (int index = value.IndexOf(text, StringComparison.Ordinal); index >= 0; index = value.IndexOf(text, index + 1, StringComparison.Ordinal))
                result.Add(index);
            return result.ToArray();
        }

        /// <summary>
        /// Removes one pair of surrounding double quotes, if both are there.
        /// </summary>
        public static string RemoveQuotes(this string value)
        {
            return value != null && value.Length > 1 && value[0] == '"' && value[^1] == '"' ? value[1..^1] : value;
        }

        public static string[] SplitLines(string value)
        {
            return string.IsNullOrEmpty(value) ? [] : value.Split(["\r\n", "\n", "\r"], StringSplitOptions.None);
        }

        public static string FirstLine(string value)
        {
            return string.IsNullOrEmpty(value) ? value : SplitLines(value)[0];
        }

        /// <summary>
        /// XML reading turns line breaks into "\n": this puts back "\r\n".
        /// </summary>
        public static string ReplaceXmlLine(string value)
        {
            return value == null ? null : Regex.Replace(value, "\r?\n", "\r\n");
        }

        public static string ReduceWhitespace(string value)
        {
            return value == null ? null : Regex.Replace(value, @"\s+", " ");
        }

        public static string RemoveDiacritics(string value)
        {
            if (string.IsNullOrEmpty(value)) return value;
            var chars = value.Normalize(NormalizationForm.FormD).Where(c => CharUnicodeInfo.GetUnicodeCategory(c) != UnicodeCategory.NonSpacingMark);
            return new string(chars.ToArray()).Normalize(NormalizationForm.FormC);
        }

        public static string ReplaceFirst(this string value, string search, string replacement)
        {
            var index = value?.IndexOf(search, StringComparison.Ordinal) ?? -1;
            return index < 0 ? value : value.Substring(0, index) + replacement + value.Substring(index + search.Length);
        }

        public static string Reverse(string value)
        {
            return value == null ? null : new string(value.Reverse().ToArray());
        }

        /// <summary>
        /// Like Substring, but a start or length past the end is cut to what the value holds.
        /// </summary>
        public static string SubString(string value, int start, int length)
        {
            if (value == null || start >= value.Length) return string.Empty;
            return value.Substring(start, Math.Min(length, value.Length - start));
        }

        /// <summary>
        /// Cuts the value to at most length characters; with ellipsis, a cut value ends with "...".
        /// </summary>
        public static string Trunc(string value, int length, bool ellipsis = false)
        {
            if (value == null || value.Length <= length) return value;
            return ellipsis && length > 3 ? value.Substring(0, length - 3) + "..." : value.Substring(0, length);
        }

        public static string TrimStart(this string value, string prefix)
        {
            return value != null && !string.IsNullOrEmpty(prefix) && value.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) ? value.Substring(prefix.Length) : value;
        }

        public static string TrimEnd(this string value, string suffix)
        {
            return value != null && !string.IsNullOrEmpty(suffix) && value.EndsWith(suffix, StringComparison.OrdinalIgnoreCase) ? value.Substring(0, value.Length - suffix.Length) : value;
        }

        public static string ToPascalCase(string value)
        {
            return string.IsNullOrEmpty(value) ? value : char.ToUpperInvariant(value[0]) + value.Substring(1);
        }

        /// <summary>
        /// Lower-cases a label for use inside a sentence.
        /// </summary>
        public static string ToInlineLower(this string value)
        {
            return value?.ToLower(CultureInfo.CurrentCulture);
        }

        public static int ToInt(string value)
        {
            return int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;
        }

        public static bool IsRtf(string value)
        {
            return value != null && value.TrimStart().StartsWith(@"{\rtf", StringComparison.Ordinal);
        }

        /// <summary>
        /// Inserts the port after the host of the URL (before its path); a port of zero or less
        /// leaves the URL as it is.
        /// </summary>
        public static string AddPortToURL(string url, int port)
        {
            if (string.IsNullOrEmpty(url) || port <= 0) return url;
            var hostStart = url.IndexOf("://", StringComparison.Ordinal);
            hostStart = hostStart < 0 ? 0 : hostStart + 3;
            var pathStart = url.IndexOf('/', hostStart);
            var host = pathStart < 0 ? url : url.Substring(0, pathStart);
            if (host.IndexOf(':', hostStart) >= 0) return url;
            return host + ":" + port + (pathStart < 0 ? string.Empty : url.Substring(pathStart));
        }

        /// <summary>
        /// Sizes given in kilobytes, shown in the largest unit that keeps the value at least 1.
        /// </summary>
        public static string FormatKiloByteToString(long kiloBytes)
        {
            string[] units = ["KB", "MB", "GB", "TB"];
            double value = kiloBytes;
            var unit = 0;
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }

            return value.ToString("0.##", CultureInfo.CurrentCulture) + " " + units[unit];
        }

        /// <summary>
        /// A 32-bit hash of the text that stays the same across runs and platforms (FNV-1a over
        /// its UTF-8 bytes), unlike string.GetHashCode.
        /// </summary>
        public static int GetHashCode32(this string value)
        {
            unchecked
            {
                var hash = (int)2166136261;
                foreach (var b in Encoding.UTF8.GetBytes(value ?? string.Empty))
                    hash = (hash ^ b) * 16777619;
                return hash;
            }
        }

        public static string ToHexString(Guid value)
        {
            return value.ToString("N");
        }

        public static Guid FromHexString(string value)
        {
            return Guid.TryParseExact(value, "N", out var result) ? result : Guid.Empty;
        }

        public static byte[] HexStringToByteArray(this string value)
        {
            return string.IsNullOrEmpty(value) ? [] : Convert.FromHexString(value);
        }

        /// <summary>
        /// Upper-case hexadecimal, two digits a byte; the reverse of HexStringToByteArray.
        /// </summary>
        public static string ByteArrayToHexString(this byte[] value)
        {
            return value == null ? string.Empty : Convert.ToHexString(value);
        }

        /// <summary>
        /// The value between double quotes, as a command line takes a path with spaces.
        /// </summary>
        public static string QuoteString(this string value)
        {
            return value == null ? null : "\"" + value + "\"";
        }

        /// <summary>
        /// The value ready to go between double quotes in a script or command line: backslashes are doubled, then
        /// quotes escaped (a"b becomes a\"b). Null becomes an empty string.
        /// </summary>
        public static string Escape(this string value)
        {
            return value == null ? string.Empty : value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        /// <summary>
        /// The text with its HTML special characters encoded, for a message shown as HTML.
        /// </summary>
        public static string StringToHtml(this string value)
        {
            return System.Net.WebUtility.HtmlEncode(value);
        }

        public static SecureString ToSecureString(this string value)
        {
            var result = new SecureString();
            foreach (var c in value ?? string.Empty)
                result.AppendChar(c);
            result.MakeReadOnly();
            return result;
        }

        public static string FromSecureString(this SecureString value)
        {
            if (value == null || value.Length == 0) return string.Empty;
            var pointer = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(pointer, value.Length);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(pointer);
            }
        }

        public static string SecureStringToString(SecureString value)
        {
            return FromSecureString(value);
        }

        public static string UnSecureStringToString(SecureString value)
        {
            return FromSecureString(value);
        }

        public static bool IsNullOrEmpty(this SecureString value)
        {
            return value == null || value.Length == 0;
        }

        /// <summary>The value itself, or <paramref name="defaultValue"/> when it is null or empty.</summary>
        public static string ToNotNullOrEmpty(this string value, string defaultValue)
        {
            return string.IsNullOrEmpty(value) ? defaultValue : value;
        }
    }
}
