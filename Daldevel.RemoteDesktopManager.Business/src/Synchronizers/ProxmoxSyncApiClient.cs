using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.Synchronizers;

/// <summary>
/// The Proxmox VE REST API calls the synchronizer makes: sign-in (a ticket from user name and password, or an
/// API token) and the cluster resource list.
/// </summary>
internal sealed class ProxmoxSyncApiClient : IDisposable
{
    private const int DefaultPort = 8006;

    private readonly HttpClient httpClient;

    private ProxmoxSyncApiClient(HttpClient httpClient) => this.httpClient = httpClient;

    /// <summary>Signs in; null when the server can't be reached or refuses the credentials.</summary>
    public static async Task<ProxmoxSyncApiClient> LoginAsync(string host, string userName, string password, string realm,
        ProxmoxAuthenticationMode authenticationMode, string tokenId, string token, bool ignoreCertificateErrors)
    {
        var handler = new HttpClientHandler();
        if (ignoreCertificateErrors)
        {
            handler.ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator;
        }

        var httpClient = new HttpClient(handler) { BaseAddress = GetBaseAddress(host) };
        var user = userName?.Contains('@') == true ? userName : $"{userName}@{realm}";
        try
        {
            if (authenticationMode == ProxmoxAuthenticationMode.ApiToken)
            {
                var fullTokenId = tokenId?.Contains('!') == true ? tokenId : $"{user}!{tokenId}";
                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("PVEAPIToken", $"{fullTokenId}={token}");
                using var check = await httpClient.GetAsync("version").ConfigureAwait(false);
                check.EnsureSuccessStatusCode();
            }
            else
            {
                var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["username"] = user, ["password"] = password ?? string.Empty });
                using var response = await httpClient.PostAsync("access/ticket", form).ConfigureAwait(false);
                response.EnsureSuccessStatusCode();
                using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
                var ticket = json.RootElement.GetProperty("data").GetProperty("ticket").GetString();
                httpClient.DefaultRequestHeaders.Add("Cookie", "PVEAuthCookie=" + Uri.EscapeDataString(ticket ?? string.Empty));
            }

            return new ProxmoxSyncApiClient(httpClient);
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException or KeyNotFoundException or InvalidOperationException or TaskCanceledException)
        {
            httpClient.Dispose();
            return null;
        }
    }

    /// <summary>The cluster's VMs, containers, nodes and storages; null when the call fails.</summary>
    public async Task<List<ProxmoxSyncClusterResource>> GetClusterResourcesAsync()
    {
        try
        {
            using var response = await httpClient.GetAsync("cluster/resources").ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync().ConfigureAwait(false));
            return json.RootElement.GetProperty("data").Deserialize<List<ProxmoxSyncClusterResource>>();
        }
        catch (Exception ex) when (ex is HttpRequestException or JsonException or KeyNotFoundException or TaskCanceledException)
        {
            return null;
        }
    }

    public void Dispose() => httpClient.Dispose();

    /// <summary>"pve.local" gives https://pve.local:8006/api2/json/; a given scheme or port is kept.</summary>
    private static Uri GetBaseAddress(string host)
    {
        var text = (host ?? string.Empty).Trim();
        var hasScheme = text.Contains("://", StringComparison.Ordinal);
        var builder = new UriBuilder(hasScheme ? text : "https://" + text);
        if (!hasScheme && !text.Contains(':'))
        {
            builder.Port = DefaultPort;
        }

        builder.Path = "/api2/json/";
        return builder.Uri;
    }
}
