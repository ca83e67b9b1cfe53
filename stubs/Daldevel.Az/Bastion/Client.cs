// Stand-in for Daldevel.Az.Bastion (the maker's Azure Bastion client, not published): looks bastion hosts
// up through Azure Resource Manager and asks a host for its .rdp file, with the bearer token of the
// authenticator it is handed; failed calls become AzHttpException (status, resource, Azure's message).
// The calls run before their task is handed back, so a caller waiting on .Result gets these exceptions
// themselves (the openers catch them by type), not wrapped in an AggregateException.
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Daldevel.Az.Bastion;

public sealed class Client : IDisposable
{
    private const string ApiVersion = "2023-09-01";

    private readonly HttpClient http = new HttpClient();

    public Client(ITokenAuthenticator authenticator, Cloud cloud, string tenantID)
    {
        Authenticator = authenticator;
        Cloud = cloud ?? Cloud.GetDefaultCloud();
        TenantID = tenantID;
    }

    internal ITokenAuthenticator Authenticator { get; }

    internal Cloud Cloud { get; }

    internal string TenantID { get; }

    public void Dispose() => http.Dispose();

    /// <summary>
    /// The bastion host of that name; throws BastionNotProvisionedException when it is not in the Succeeded state.
    /// </summary>
    public Task<BastionHost> GetHost(string subscriptionID, string resourceGroup, string name, CancellationToken cancellationToken)
    {
        var id = $"/subscriptions/{Uri.EscapeDataString(subscriptionID ?? "")}/resourceGroups/{Uri.EscapeDataString(resourceGroup ?? "")}/providers/Microsoft.Network/bastionHosts/{Uri.EscapeDataString(name ?? "")}";
        var uri = new Uri(Cloud.ResourceManagerUrl, id.TrimStart('/') + "?api-version=" + ApiVersion);

        using var json = JsonDocument.Parse(Send(HttpMethod.Get, uri, id, cancellationToken));
        var root = json.RootElement;
        root.TryGetProperty("properties", out var properties);

        var host = new BastionHost
        {
            ID = Text(root, "id") ?? id,
            Name = Text(root, "name") ?? name,
            Sku = root.TryGetProperty("sku", out var sku) ? Text(sku, "name") : null,
            DnsName = Text(properties, "dnsName"),
            ProvisioningState = Text(properties, "provisioningState"),
            EnableTunneling = Flag(properties, "enableTunneling"),
            EnableIpConnect = Flag(properties, "enableIpConnect"),
        };

        if (!string.Equals(host.ProvisioningState, "Succeeded", StringComparison.OrdinalIgnoreCase))
        {
            throw new BastionNotProvisionedException(host.ProvisioningState);
        }

        return Task.FromResult(host);
    }

    /// <summary>
    /// The .rdp file the bastion host writes for a native Remote Desktop client to reach the machine through it.
    /// </summary>
    public Task<string> GetRdpFile(BastionHost host, VirtualMachine vm, CancellationToken cancellationToken)
    {
        CheckNativeClient(host, vm);

        var uri = new Uri($"https://{host.DnsName}/api/rdpfile?resourceId={Uri.EscapeDataString(vm.ResourceID)}&format=rdp");

        return Task.FromResult(Send(HttpMethod.Get, uri, vm.ResourceID, cancellationToken));
    }

    /// <summary>
    /// Native clients need a Standard or Premium host with tunneling on, and IP connect for an IP target.
    /// </summary>
    internal static void CheckNativeClient(BastionHost host, VirtualMachine vm)
    {
        if (!host.SupportsNativeClient)
        {
            throw new BastionNotSupportedException(host.Sku, host.EnableTunneling);
        }

        if (vm.IsIPAddress && !host.EnableIpConnect)
        {
            throw new BastionIPConnectNotSupportedException();
        }
    }

    /// <summary>
    /// A Resource Manager token from the authenticator; no token is a 401 about the resource, before any request.
    /// </summary>
    internal string GetToken(string resourceID)
    {
        var scope = new Uri(Cloud.ResourceManagerUrl, ".default").ToString();
        var token = Authenticator?.GetToken(scope, new TokenAuthenticatorOptions { AuthorityHost = Cloud.AuthorityHost, TenantId = TenantID });

        if (string.IsNullOrEmpty(token))
        {
            throw new AzHttpException(HttpStatusCode.Unauthorized, resourceID, $"No access token for {scope}");
        }

        return token;
    }

    private string Send(HttpMethod method, Uri uri, string resourceID, CancellationToken cancellationToken)
    {
        using var request = new HttpRequestMessage(method, uri);
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", GetToken(resourceID));

        using var response = http.Send(request, cancellationToken);
        using var reader = new System.IO.StreamReader(response.Content.ReadAsStream(cancellationToken));
        var body = reader.ReadToEnd();

        if (!response.IsSuccessStatusCode)
        {
            throw new AzHttpException(response.StatusCode, resourceID, ErrorMessage(body) ?? response.ReasonPhrase);
        }

        return body;
    }

    /// <summary>Azure's error message ({"error": {"message": ...}}), or null when the body has none.</summary>
    internal static string ErrorMessage(string body)
    {
        try
        {
            using var json = JsonDocument.Parse(body);
            return json.RootElement.TryGetProperty("error", out var error) && error.ValueKind == JsonValueKind.Object ? Text(error, "message") : Text(json.RootElement, "message");
        }
        catch (JsonException)
        {
            return string.IsNullOrWhiteSpace(body) ? null : body;
        }
    }

    internal static string Text(JsonElement element, string name) =>
        element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;

    private static bool Flag(JsonElement element, string name) =>
        element.ValueKind == JsonValueKind.Object && element.TryGetProperty(name, out var value) && value.ValueKind == JsonValueKind.True;
}
