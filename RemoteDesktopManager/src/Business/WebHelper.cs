using System.Collections.Specialized;
using System.Web;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Helpers for web addresses.
    /// </summary>
    public static class WebHelper
    {
        /// <summary>
        /// The decoded name/value pairs of a URL's query (with or without its leading '?').
        /// </summary>
        public static NameValueCollection ParseQueryString(string query) => HttpUtility.ParseQueryString(query ?? string.Empty);
    }
}
