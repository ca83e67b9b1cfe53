using System.Net;

namespace Daldevel.Utils
{
    /// <summary>
    /// URL encoding of text.
    /// </summary>
    public static class HtmlUtils
    {
        public static string UrlEncode(string value) => WebUtility.UrlEncode(value);

        public static string UrlDecode(string value) => WebUtility.UrlDecode(value);
    }
}
