/*
 * Acts as the HTTP message handler for the legacy hub client, adding a Bearer Authorization header
 * to each outgoing request before passing it on to a plain HttpClientHandler.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class HubPersonalLegacyClientDelegate : DelegatingHandler
{
    private readonly HubPersonalLegacyWebAuthentication webAuthentication;

    public HubPersonalLegacyClientDelegate(HubPersonalLegacyWebAuthentication webAuthentication)
    {
        this.webAuthentication = webAuthentication;
        // A DelegatingHandler needs an inner handler to pass requests on to.
        this.InnerHandler = new HttpClientHandler();
    }

    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        this.SetAuthenticationHeaderValue(request);
        return base.SendAsync(request, cancellationToken);
    }

    private void SetAuthenticationHeaderValue(HttpRequestMessage request)
    {
        // The token is read again for each request, so a token that has been replaced is used from
        // the next request on.
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", this.webAuthentication.BearerToken);
    }
}
