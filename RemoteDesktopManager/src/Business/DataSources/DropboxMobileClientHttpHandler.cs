/*
 * Intercepts outgoing HttpClient requests and sets an application/octet-stream Content-Type on any
 * request whose path contains "files/download". Every request, changed or not, is then passed on
 * to the base handler.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources
{
    public class DropboxMobileClientHttpHandler : HttpClientHandler
    {
        protected override Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // This is a substring match, so any path that contains this text qualifies.
            if (request.RequestUri.AbsolutePath.Contains("files/download"))
            {
                request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            }
            return base.SendAsync(request, cancellationToken);
        }
    }
}
