using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>Adds the signed-in Hub user's bearer token to each request, read at each send so a refreshed token is used.</summary>
    public class HubClientDelegate : DelegatingHandler
    {
        private readonly HubWebAuthentication webAuthentication;

        public HubClientDelegate(HubWebAuthentication webAuthentication)
        {
            this.webAuthentication = webAuthentication;
            this.InnerHandler = new HttpClientHandler
            {
                AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
            };
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.webAuthentication?.User?.BearerToken);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
