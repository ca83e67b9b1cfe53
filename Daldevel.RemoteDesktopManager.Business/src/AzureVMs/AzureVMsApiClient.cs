/*
 * Reads Azure Resource Manager data over REST: network interfaces, public IP addresses, resource
 * groups and virtual machines. Every call asks the authenticator for a bearer token for the
 * management scope. It then sends a GET to the management base URL with the resource path and an
 * api-version query, and deserializes the JSON body case-insensitively. The single-resource
 * getters let HTTP and JSON errors reach the caller. The list getters log those errors and return
 * an empty list, and rethrow only cancellation. Both virtual machine listings go through
 * FetchVirtualMachinesAsync, which unwraps Azure's list envelope.
 */
using System.Net.Http.Headers;
using System.Text.Json;
using Daldevel.Az;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business.AzureVMs;

public class AzureVMsApiClient
{
    private const string AZURE_MANAGEMENT_BASE_URL = "https://management.azure.com";
    private const string AZURE_NETWORK_INTERFACE_APIVERSION = "2023-05-01";
    private const string AZURE_RESOURCE_API_VERSION = "2021-04-01";
    private const string AZURE_VM_API_VERSION = "2023-03-01";
    private const string MEDIA_TYPE_APPLICATION_JSON = "application/json";
    private const string SCOPE = "https://management.azure.com/.default";
    /// <summary>
    /// Every instance shares this client for the life of the process. Authorization and Accept
    /// headers are set on each HttpRequestMessage rather than on the client, so requests carrying
    /// different tokens do not overwrite each other's headers.
    /// </summary>
    private static readonly HttpClient httpClient = new();
    /// <summary>
    /// Case-insensitive matching lets JSON property names bind to model properties whose names
    /// differ only in letter case.
    /// </summary>
    private static readonly JsonSerializerOptions options = new()
    {
        PropertyNameCaseInsensitive = true
    };
    /// <summary>
    /// Only GetToken receives this token, so token acquisition can be cancelled separately from the
    /// HTTP send and body read, which use cancellationToken.
    /// </summary>
    private readonly CancellationToken authenticationCancellationToken;
    private readonly AzureAuthenticator authenticator;
    private readonly CancellationToken cancellationToken;

    /// <summary>
    /// Both tokens default to CancellationToken.None, which means no cancellation.
    /// </summary>
    public AzureVMsApiClient(AzureAuthenticator authenticator, CancellationToken cancellationToken = default, CancellationToken authenticationCancellationToken = default)
    {
        this.authenticator = authenticator;
        this.cancellationToken = cancellationToken;
        this.authenticationCancellationToken = authenticationCancellationToken;
    }

    public async Task<AzureNetworkInterface> GetNetworkInterfaceAsync(string nicResourceId)
    {
        var token = authenticator.GetToken(SCOPE, authenticationCancellationToken);
        var url = $"{AZURE_MANAGEMENT_BASE_URL}{nicResourceId}?api-version={AZURE_NETWORK_INTERFACE_APIVERSION}";

        var request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

        var response = await httpClient.SendAsync(request, cancellationToken);
        response.EnsureSuccessStatusCode();

        var json = await response.Content.ReadAsStringAsync(cancellationToken);
        return JsonSerializer.Deserialize<AzureNetworkInterface>(json, options);
    }

    /// <summary>
    /// Follows the same request flow as GetNetworkInterfaceAsync, with the same network api-version
    /// constant and the same unhandled exceptions, but binds the body to AzurePublicIpAddress.
    /// </summary>
    public async Task<AzurePublicIpAddress> GetPublicIpAddressAsync(string publicIpResourceId)
    {
        var token = authenticator.GetToken(SCOPE, authenticationCancellationToken);
        var url = $"{AZURE_MANAGEMENT_BASE_URL}{publicIpResourceId}?api-version={AZURE_NETWORK_INTERFACE_APIVERSION}";

        var request = new HttpRequestMessage(HttpMethod.Get, url);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

        var response = await httpClient.SendAsync(request, cancellationToken);
        response.EnsureSuccessStatusCode();

        var json = await response.Content.ReadAsStringAsync(cancellationToken);
        return JsonSerializer.Deserialize<AzurePublicIpAddress>(json, options);
    }

    /// <summary>
    /// Lists the subscription's resource groups. A blank ID throws before any request is made.
    /// After that, HTTP failures and unexpected errors are logged at debug level and yield an empty
    /// list, so callers cannot tell a failure from a subscription with no groups.
    /// </summary>
    public async Task<List<AzureResourceGroup>> GetResourceGroupsAsync(string subscriptionId)
    {
        if (string.IsNullOrWhiteSpace(subscriptionId))
            throw new ArgumentException("Subscription ID cannot be null or empty.", nameof(subscriptionId));

        var result = new List<AzureResourceGroup>();

        try
        {
            var token = authenticator.GetToken(SCOPE, authenticationCancellationToken);
            var path = $"/subscriptions/{subscriptionId}/resourcegroups?api-version={AZURE_RESOURCE_API_VERSION}";
            var url = AZURE_MANAGEMENT_BASE_URL + path;

            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

            var response = await httpClient.SendAsync(request, cancellationToken);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            using var json = JsonDocument.Parse(content);

            // When the response has no "value" property, the method returns the empty list created
            // above.
            if (json.RootElement.TryGetProperty("value", out var valueElement)) result = JsonSerializer.Deserialize<List<AzureResourceGroup>>(valueElement.GetRawText(), options);
        }
        catch (OperationCanceledException)
        {
            // Cancellation is rethrown so callers can stop. This includes HttpClient timeouts,
            // which surface as TaskCanceledException, a subclass of OperationCanceledException.
            throw;
        }
        catch (HttpRequestException httpEx)
        {
            // Catches non-success status codes raised by EnsureSuccessStatusCode as well as
            // network failures.
            BusinessManager.LogService.LogDebug($"AzureVMsApiClient - HttpRequestException (GetResourceGroups): {httpEx.Message}");
        }
        catch (Exception ex)
        {
            // Anything else thrown inside the try, such as a JsonException from malformed content,
            // is logged rather than thrown.
            BusinessManager.LogService.LogDebug($"AzureVMsApiClient - Unexpected error (GetResourceGroups): {ex.Message}");
        }

        return result;
    }

    /// <summary>
    ///     Gets Azure virtual machines for a subscription, filtered to the provided resource group names.
    /// </summary>
    /// <param name="subscriptionId">The ID of the Azure subscription the virtual machines belong to.</param>
    /// <param name="resourceGroups">The resource group names to filter results to.</param>
    /// <returns>A list of Azure virtual machines for the specified subscription and resource groups.</returns>
    public async Task<List<AzureVirtualMachine>> GetVirtualMachinesByResourceGroupsAsync(string subscriptionId, IEnumerable<string> resourceGroups)
    {
        if (string.IsNullOrWhiteSpace(subscriptionId))
            throw new ArgumentException("Subscription ID cannot be null or empty.", nameof(subscriptionId));
        // An empty sequence is accepted and returns an empty list without sending any request.
        if (resourceGroups == null) throw new ArgumentNullException(nameof(resourceGroups));

        var allVms = new List<AzureVirtualMachine>();
        // Groups are queried one after another, each with its own token and request. A failing
        // group contributes nothing, because FetchVirtualMachinesAsync logs the error and returns
        // empty, and the loop goes on. Blank names are skipped, so ["rg1", "", "rg2"] sends two
        // requests. Repeated names are not removed, so their VMs appear twice.
        foreach (var rg in resourceGroups)
        {
            if (string.IsNullOrWhiteSpace(rg))
                continue;

            var path = $"/subscriptions/{subscriptionId}/resourceGroups/{rg}/providers/Microsoft.Compute/virtualMachines?api-version={AZURE_VM_API_VERSION}";
            var vms = await FetchVirtualMachinesAsync(path);
            allVms.AddRange(vms);
        }

        return allVms;
    }

    /// <summary>
    ///     Gets Azure virtual machines for an entire subscription.
    /// </summary>
    /// <param name="subscriptionId">The ID of the subscription to list virtual machines for.</param>
    /// <returns>A list of Azure virtual machines in the subscription.</returns>
    public async Task<List<AzureVirtualMachine>> GetVirtualMachinesBySubscriptionAsync(string subscriptionId)
    {
        if (string.IsNullOrWhiteSpace(subscriptionId))
            throw new ArgumentException("Subscription ID cannot be null or empty.", nameof(subscriptionId));

        // The api-version is written inline here, so changing AZURE_VM_API_VERSION does not affect
        // this call.
        var path = $"/subscriptions/{subscriptionId}/providers/Microsoft.Compute/virtualMachines?api-version=2023-03-01";
        return await FetchVirtualMachinesAsync(path);
    }

    /// <summary>
    /// Shared by both VM listings. The path must begin with '/' and already carry the api-version
    /// query. Errors are handled as in GetResourceGroupsAsync: cancellation is rethrown, and
    /// anything else is logged and gives an empty list.
    /// </summary>
    private async Task<List<AzureVirtualMachine>> FetchVirtualMachinesAsync(string path)
    {
        var result = new List<AzureVirtualMachine>();

        try
        {
            var token = authenticator.GetToken(SCOPE, authenticationCancellationToken);
            var url = AZURE_MANAGEMENT_BASE_URL + path;

            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
            request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue(MEDIA_TYPE_APPLICATION_JSON));

            var response = await httpClient.SendAsync(request, cancellationToken);
            response.EnsureSuccessStatusCode();

            var content = await response.Content.ReadAsStringAsync(cancellationToken);
            using var json = JsonDocument.Parse(content);

            // Azure always wraps lists in a "value" array
            if (json.RootElement.TryGetProperty("value", out var valueElement)) result = JsonSerializer.Deserialize<List<AzureVirtualMachine>>(valueElement.GetRawText(), options);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (HttpRequestException httpEx)
        {
            BusinessManager.LogService.LogDebug($"AzureVMsApiClient - HttpRequestException: {httpEx.Message}");
        }
        catch (Exception ex)
        {
            BusinessManager.LogService.LogDebug($"AzureVMsApiClient - Unexpected error: {ex.Message}");
        }

        return result;
    }
}
