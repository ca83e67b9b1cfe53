/*
 * Reads device, virtual-machine, site and region lists from a NetBox REST API, building the query
 * string from optional filters and collecting every result page. The public methods only compose a
 * relative endpoint. GetPaginatedAsync prefixes it with the normalized base URL, sends it with the
 * token header, deserializes each page and follows its Next link until that is empty. One
 * HttpClient is shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace Daldevel.RemoteDesktopManager.Business.NetBox;

public class NetBoxApiClient
{
    /// <summary>
    /// Static, so every client reuses the same connection handler. Headers are set on each
    /// HttpRequestMessage rather than on this shared instance.
    /// </summary>
    internal static readonly HttpClient httpClient = new();
    private readonly string baseUrl;
    private readonly string token;

    public NetBoxApiClient(string baseUrl, string token)
    {
        // Trailing slashes are dropped before adding api/, so "srv" and "srv//" both become
        // "srv/api/".
        this.baseUrl = baseUrl.TrimEnd('/') + "/api/";
        this.token = token;
    }

    public async Task<List<Device>> GetDevicesAsync(
        string? nameFilter = null,
        string? roleFilter = null,
        string? tagFilter = null,
        string? siteFilter = null,
        string? regionFilter = null,
        string? rackFilter = null,
        string? manufacturerFilter = null,
        string? deviceTypeFilter = null)
    {
        // Each non-empty filter appends one escaped parameter after this base query, and null or
        // empty filters add nothing.
        var endpoint = "dcim/devices/?expand=site,device_type,device_role,tenant,rack,location,primary_ip4,primary_ip6,custom_fields";
        if (!string.IsNullOrEmpty(nameFilter))
            endpoint += $"&name__ic={Uri.EscapeDataString(nameFilter)}";
        if (!string.IsNullOrEmpty(roleFilter))
            endpoint += $"&role={Uri.EscapeDataString(roleFilter)}";
        if (!string.IsNullOrEmpty(tagFilter))
            endpoint += $"&tag={Uri.EscapeDataString(tagFilter)}";
        if (!string.IsNullOrEmpty(siteFilter))
            endpoint += $"&site={Uri.EscapeDataString(siteFilter)}";
        if (!string.IsNullOrEmpty(regionFilter))
            endpoint += $"&region={Uri.EscapeDataString(regionFilter)}";
        if (!string.IsNullOrEmpty(rackFilter))
            endpoint += $"&rack={Uri.EscapeDataString(rackFilter)}";
        if (!string.IsNullOrEmpty(manufacturerFilter))
            endpoint += $"&manufacturer={Uri.EscapeDataString(manufacturerFilter)}";
        if (!string.IsNullOrEmpty(deviceTypeFilter))
            endpoint += $"&device_type={Uri.EscapeDataString(deviceTypeFilter)}";

        return await GetPaginatedAsync<Device>(endpoint).ConfigureAwait(true);
    }

    public async Task<List<NestedObject>> GetRegionsAsync()
    {
        return await GetPaginatedAsync<NestedObject>("dcim/regions/").ConfigureAwait(true);
    }

    public async Task<List<Site>> GetSitesAsync()
    {
        return await GetPaginatedAsync<Site>("dcim/sites/?expand=region").ConfigureAwait(true);
    }

    public async Task<List<Device>> GetVirtualMachinesAsync(
        string? nameFilter = null,
        string? roleFilter = null,
        string? tagFilter = null,
        string? siteFilter = null)
    {
        var endpoint = "virtualization/virtual-machines/?expand=site,role,cluster,primary_ip4,primary_ip6,custom_fields";
        if (!string.IsNullOrEmpty(nameFilter))
            endpoint += $"&name__ic={Uri.EscapeDataString(nameFilter)}";
        if (!string.IsNullOrEmpty(roleFilter))
            endpoint += $"&role={Uri.EscapeDataString(roleFilter)}";
        if (!string.IsNullOrEmpty(tagFilter))
            endpoint += $"&tag={Uri.EscapeDataString(tagFilter)}";
        if (!string.IsNullOrEmpty(siteFilter))
            endpoint += $"&site={Uri.EscapeDataString(siteFilter)}";

        return await GetPaginatedAsync<Device>(endpoint).ConfigureAwait(true);
    }

    private const string MEDIA_TYPE_APPLICATION_JSON = "application/json";

    private async Task<List<T>> GetPaginatedAsync<T>(string endpoint)
    {
        var allResults = new List<T>();
        var url = endpoint;

        while (!string.IsNullOrEmpty(url))
        {
            // A value that already starts with http, in any case, is used as is, so an absolute
            // Next link is followed without the base URL being prefixed.
            var fullUrl = url.StartsWith("http", StringComparison.OrdinalIgnoreCase) ? url : baseUrl + url;

            using var request = new HttpRequestMessage(HttpMethod.Get, fullUrl);
            request.Headers.Authorization = new AuthenticationHeaderValue("Token", token);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

            using var response = await httpClient.SendAsync(request);
            // A non-success status throws here, so one failing page abandons the whole listing and
            // discards the pages gathered so far.
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync();
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            var apiResult = JsonSerializer.Deserialize<ApiResult<T>>(content, options);

            // A body that deserializes to null, such as the JSON literal null, ends the loop and
            // returns what was collected.
            if (apiResult == null)
                break;

            allResults.AddRange(apiResult.Results);
            // A null or empty Next ends the loop after this page.
            url = apiResult.Next;
        }

        return allResults;
    }
}
