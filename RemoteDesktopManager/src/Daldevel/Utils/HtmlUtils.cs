using System.Net;

namespace Daldevel.Utils
{
    /// <summary>
    /// URL encoding of text.
    /// </summary>
    public static class HtmlUtils
    {
        public static string UrlEncode(string value) => WebUtility.UrlEncode(value);

        /// <summary>
        /// The text with HTML's special characters written as entities.
        /// </summary>
        public static string HtmlEncode(this string value) => WebUtility.HtmlEncode(value);

        public static string UrlDecode(string value) => WebUtility.UrlDecode(value);
    }
}
