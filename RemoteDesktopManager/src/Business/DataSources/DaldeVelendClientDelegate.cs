/*
 * HTTP message handler that adds Hub authentication to outgoing requests. When the active data
 * source is a Hub data source, it finds the authenticated user for the stored username and adds
 * that user's bearer token, a platform header and the user agent before forwarding the request.
 * For other data sources, requests are forwarded unchanged. An inner HttpClientHandler
 * decompresses gzip and deflate responses.
 */
using Daldevel.RemoteDesktopManager.Business.LucidAuthentication;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.DataSources;

public class DaldeVelendClientDelegate : DelegatingHandler
{
    // Fields
    private readonly string username;

    public DaldeVelendClientDelegate(string username)
    {
        this.InnerHandler = (HttpMessageHandler)new HttpClientHandler()
        {
           AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
        };
        this.username = username;
    }

    protected override async Task<HttpResponseMessage> SendAsync(
      HttpRequestMessage request,
      CancellationToken cancellationToken)
    {
        if (ConnectionManager.DataSource is HubConnectionDataSource)
        {
            LucidAuthenticatedUser lucidAuthenticatedUser = (LucidAuthenticatedUser)null;
            // The lookup receives the username and whether the host ends with ".xyz", compared
            // without case; with no RequestUri the user stays null.
            if (request.RequestUri != (Uri)null)
                lucidAuthenticatedUser = LucidAuthentication.LucidAuthentication.GetConnectedUserByUsername(this.username, request.RequestUri.Host.EndsWith(".xyz", StringComparison.OrdinalIgnoreCase));
            // Without a user the request is never sent; a locally built 401 response is returned
            // instead.
            if (lucidAuthenticatedUser == null)
                return new HttpResponseMessage(HttpStatusCode.Unauthorized);
            DaldeVelendClientDelegate.SetCustomHeaders(request, lucidAuthenticatedUser);
        }

        return await base.SendAsync(request, cancellationToken);
    }

    private static void SetCustomHeaders(
      HttpRequestMessage request,
      LucidAuthenticatedUser lucidAuthUser)
    {
        if (lucidAuthUser == null)
            return;
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", lucidAuthUser.BearerToken);
        // Removing first leaves a single hub-platform value even if the header was already
        // present.
        request.Headers.Remove("hub-platform");
        request.Headers.Add("hub-platform", 2.ToString());
        // Any existing user agent is replaced by the RDM product name and application version.
        request.Headers.UserAgent.Clear();
        request.Headers.UserAgent.Add(new ProductInfoHeaderValue(StaticResources.RDM, ApplicationManager.Version));
    }
}
