using System.Net.Http;

namespace Daldevel.Utils
{
    public static class HttpUtils
    {
        /// <summary>A new HTTP client, over the given handler when there is one.</summary>
        public static HttpClient CreateHttpClient(HttpMessageHandler handler = null)
        {
            return handler == null ? new HttpClient() : new HttpClient(handler);
        }
    }
}
