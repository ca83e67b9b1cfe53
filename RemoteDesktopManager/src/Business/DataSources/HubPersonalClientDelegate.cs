using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    /// <summary>Adds the personal Hub session's bearer token to each request, read at each send.</summary>
    public class HubPersonalClientDelegate : DelegatingHandler
    {
        private readonly HubPersonalWebAuthentication webAuthentication;

        public HubPersonalClientDelegate(HubPersonalWebAuthentication webAuthentication)
        {
            this.webAuthentication = webAuthentication;
            this.InnerHandler = new HttpClientHandler();
        }

        protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.webAuthentication.BearerToken);
            return base.SendAsync(request, cancellationToken);
        }
    }
}
