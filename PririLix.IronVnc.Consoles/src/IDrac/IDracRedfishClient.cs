using System.Net.Http.Headers;
using System.Text;
using PririLix.IronVnc.Consoles.Http;

namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>What the console client reads from the iDRAC's Redfish manager.</summary>
internal sealed record IDracNetworkProtocols(string FirmwareVersion)
{
	/// <summary>Firmware 7 or later issues KVM sessions over Redfish.</summary>
	public bool IsFirmware7OrLater =>
		int.TryParse(FirmwareVersion.Split('.')[0], out var major) && major >= 7;
}

/// <summary>The Redfish calls of the iDRAC console client.</summary>
internal sealed class IDracRedfishClient : IAsyncDisposable
{
	private const string ManagerPath = "redfish/v1/Managers/iDRAC.Embedded.1";
	private const string KvmSessionPath =
		ManagerPath + "/Oem/Dell/DelliDRACCardService/Actions/DelliDRACCardService.GetKVMSession";

	private readonly HttpClient client;

	public IDracRedfishClient(string host, int port, string username, string password, RedfishAuthentication authentication, ConsoleHttpOptions http)
	{
		client = ConsoleHttpClientFactory.Create(new UriBuilder(Uri.UriSchemeHttps, host, port).Uri, http, applyBaseUri: true);
		if (authentication == RedfishAuthentication.Basic)
		{
			client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(
				"Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(username + ":" + password)));
		}
	}

	/// <summary>Reads the manager resource, whose firmware version picks the console API.</summary>
	public async Task<IDracNetworkProtocols> GetNetworkProtocolsAsync(CancellationToken cancellationToken)
	{
		const string what = "iDRAC Redfish manager";
		using var request = new HttpRequestMessage(HttpMethod.Get, ManagerPath);
		using var response = await IDracHttp.SendAsync(client, request, what, cancellationToken).ConfigureAwait(false);
		using var document = await IDracHttp.ReadJsonAsync(response, what, cancellationToken).ConfigureAwait(false);
		return new IDracNetworkProtocols(IDracHttp.RequireString(document.RootElement, "FirmwareVersion", what));
	}

	/// <summary>Asks the iDRAC for a temporary user that the console page accepts.</summary>
	public async Task<IDracKvmSessionCredentials> GetKvmSessionAsync(CancellationToken cancellationToken)
	{
		const string what = "iDRAC Redfish KVM session";
		using var request = new HttpRequestMessage(HttpMethod.Post, KvmSessionPath)
		{
			Content = new StringContent("{\"SessionTypeName\":\"ssl_cert.txt\"}", Encoding.UTF8, "application/json"),
		};
		using var response = await IDracHttp.SendAsync(client, request, what, cancellationToken).ConfigureAwait(false);
		using var document = await IDracHttp.ReadJsonAsync(response, what, cancellationToken).ConfigureAwait(false);
		return new IDracKvmSessionCredentials(
			IDracHttp.RequireString(document.RootElement, "TempUsername", what),
			IDracHttp.RequireString(document.RootElement, "TempPassword", what));
	}

	public ValueTask DisposeAsync()
	{
		client.Dispose();
		return ValueTask.CompletedTask;
	}
}
