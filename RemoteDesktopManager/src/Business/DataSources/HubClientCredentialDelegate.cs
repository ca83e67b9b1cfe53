/*
 * Attaches a bearer token to every outgoing HTTP request. The handler sits in an HttpClient
 * pipeline: each SendAsync sets the Authorization header from the shared
 * HubCredentialWebAuthentication, then forwards to an inner HttpClientHandler that decompresses
 * GZip and Deflate responses.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

using Daldevel.RemoteDesktopManager.Business.DataSources;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class HubClientCredentialDelegate : DelegatingHandler
    {
        private readonly HubCredentialWebAuthentication webAuthentication;

        public HubClientCredentialDelegate(HubCredentialWebAuthentication webAuthentication)
        {
            this.webAuthentication = webAuthentication;
            this.InnerHandler = new HttpClientHandler
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
            };
        }


        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            this.SetAuthenticationHeaderValue(request);
            return base.SendAsync(request, cancellationToken);
        }

        private void SetAuthenticationHeaderValue(HttpRequestMessage request)
        {
            // The token is read from the authentication object on every send, so a later login or
            // token change takes effect on the next request.
            request.Headers.Authorization = new AuthenticationHeaderValue(scheme: "Bearer", webAuthentication.BearerToken);
        }
    }
}
