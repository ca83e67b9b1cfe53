/*
 * Obtains the session parameters for an iDRAC RFB console and returns them as an
 * IDracConsoleTicket. AcquireAsync picks the API, probing Redfish when the request asks for Auto.
 * On the Redfish path, temporary KVM credentials are fetched and sent in a console request, and
 * the parameters are read from the query of the URL the response ends on. On the legacy path, the
 * client logs in for a session token, reads the parameters from the console's Location, and then
 * always logs out. Both paths finish in ParseTicket, which checks the parameters and builds the
 * WebSocket endpoint and the key.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;
using PririLix.Core;
using PririLix.IronVnc.Consoles.Http;

namespace PririLix.IronVnc.Consoles.IDrac;

/// <summary>
/// Acquires an RFB console ticket from an iDRAC, over either the Redfish console or the legacy
/// "sysmgmt" one.
/// </summary>
public sealed class IDracConsoleClient
{
	// The iDRAC ≤ 8 'sysmgmt' JSON API.
	private const string LegacySessionPath = "sysmgmt/2015/bmc/session";
	private const string LegacyConsolePath = "sysmgmt/2015/server/vconsole";

	private readonly IDracConsoleRequest request;

	/// <summary>Creates a client for the given request.</summary>
	/// <param name="request">The validated endpoint, credentials and protocol options.</param>
	/// <exception cref="ArgumentNullException"><paramref name="request" /> is null.</exception>
	/// <exception cref="ArgumentException">A credential or the host is missing.</exception>
	public IDracConsoleClient(IDracConsoleRequest request)
	{
		// Host must be non-empty, but the username and password only need to be non-null, so an
		// empty password passes here and is sent as is.
		ArgumentNullException.ThrowIfNull(request);
		ArgumentException.ThrowIfNullOrEmpty(request.Host);
		ArgumentNullException.ThrowIfNull(request.Username);
		ArgumentNullException.ThrowIfNull(request.Password);

		this.request = request;
	}

	/// <summary>Logs in to the iDRAC and reads the RFB console session's connection parameters.</summary>
	/// <remarks>Over the legacy API this creates and then deletes a server session; call once per
	/// console session to open.</remarks>
	/// <exception cref="IDracConsoleException">Login, the request, or the response is problematic.</exception>
	public async Task<IDracConsoleTicket> AcquireAsync(CancellationToken cancellationToken = default)
	{
		var api = request.Api;
		// Auto costs one extra Redfish round trip on every call; any value other than Redfish,
		// including Legacy, ends in the legacy path.
		if (api == IDracConsoleApi.Auto)
		{
			api = await ProbeApiAsync(cancellationToken).ConfigureAwait(false);
		}

		return api == IDracConsoleApi.Redfish
			? await AcquireViaRedfishAsync(cancellationToken).ConfigureAwait(false)
			: await AcquireViaLegacyAsync(cancellationToken).ConfigureAwait(false);
	}

	private async Task<IDracConsoleTicket> AcquireViaRedfishAsync(CancellationToken cancellationToken)
	{
		IDracKvmSessionCredentials temporary;
		// The Redfish client is disposed before the console request, so only the temporary
		// username and password it returned carry over.
		await using (var redfish = CreateRedfishClient())
		{
			temporary = await redfish.GetKvmSessionAsync(cancellationToken).ConfigureAwait(false);
		}

		using var client = CreateHttpClient();
		// Each value is percent-escaped so that characters such as & or = in the temporary
		// password cannot split the query.
		var relative = $"console?username={Uri.EscapeDataString(request.Username)}"
			+ $"&tempUsername={Uri.EscapeDataString(temporary.TemporaryUsername)}"
			+ $"&tempPassword={Uri.EscapeDataString(temporary.TemporaryPassword)}";

		using var consoleRequest = new HttpRequestMessage(HttpMethod.Get, relative);
		using var response = await IDracHttp.SendAsync(client, consoleRequest, "iDRAC console (Redfish)", cancellationToken)
			.ConfigureAwait(false);

		// The response's request message holds the URI the exchange ended on, which after a
		// followed redirect is the target whose query carries VCSID, VCSID2 and ip; without a
		// redirect it is the query built above, and ParseTicket then fails for lack of VCSID.
		var landed = response.RequestMessage?.RequestUri;
		if (landed is null || string.IsNullOrEmpty(landed.Query))
		{
			throw new IDracConsoleException(
				IDracConsoleFailure.InvalidResponse,
				"iDRAC console (Redfish): the console request did not redirect to a URL carrying the session parameters");
		}

		return ParseTicket(QueryString.Parse(landed.Query), "iDRAC console (Redfish)");
	}

	/// <remarks>Reads the Redfish network protocols to choose the console API: firmware 7 or later uses
	/// Redfish, older firmware the legacy API. Connection, certificate, authentication and cancellation
	/// failures propagate; any other <see cref="IDracConsoleException"/> falls back to the legacy API.</remarks>
	private async Task<IDracConsoleApi> ProbeApiAsync(CancellationToken cancellationToken)
	{
		await using var redfish = CreateRedfishClient();
		try
		{
			var protocols = await redfish.GetNetworkProtocolsAsync(cancellationToken).ConfigureAwait(false);
			return protocols.IsFirmware7OrLater ? IDracConsoleApi.Redfish : IDracConsoleApi.Legacy;
		}
		catch (IDracConsoleException ex) when (
			ex.Failure is IDracConsoleFailure.ConnectionFailure
				or IDracConsoleFailure.UntrustedCertificate
				or IDracConsoleFailure.AuthenticationFailed
				or IDracConsoleFailure.Canceled)
		{
			throw;
		}
		catch (IDracConsoleException)
		{
			// Other classified failures, such as a 404 that FromStatus maps to UnsupportedFirmware
			// or a body that is not valid JSON, are taken to mean older firmware.
			return IDracConsoleApi.Legacy;
		}
	}

	private async Task<IDracConsoleTicket> AcquireViaLegacyAsync(CancellationToken cancellationToken)
	{
		using var client = CreateHttpClient();

		string sessionId;
		// The credentials go in plain request headers, and the session token comes back in the
		// XSRF-Token response header; if that header is absent or empty, the call fails with
		// InvalidResponse.
		using (var login = new HttpRequestMessage(HttpMethod.Post, LegacySessionPath))
		{
			login.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			login.Headers.TryAddWithoutValidation("user", request.Username);
			login.Headers.TryAddWithoutValidation("password", request.Password);

			using var loggedIn = await IDracHttp.SendAsync(client, login, "iDRAC console (legacy sysmgmt) login", cancellationToken)
				.ConfigureAwait(false);

			if (!loggedIn.Headers.TryGetValues("XSRF-Token", out var cookieValues) || cookieValues.FirstOrDefault() is not { Length: > 0 } cookie)
			{
				throw new IDracConsoleException(
					IDracConsoleFailure.InvalidResponse,
					"iDRAC console (legacy sysmgmt): the login response has no XSRF-Token header");
			}

			sessionId = cookie;
		}

		// The try starts only after login has succeeded, so a failed login never triggers a logout
		// without a session.
		try
		{
			using var consoleRequest = new HttpRequestMessage(HttpMethod.Get, LegacyConsolePath);
			consoleRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
			consoleRequest.Headers.TryAddWithoutValidation("XSRF-TOKEN", sessionId);

			using var response = await IDracHttp.SendAsync(client, consoleRequest, "iDRAC console (legacy sysmgmt)", cancellationToken)
				.ConfigureAwait(false);

			using var document = await IDracHttp.ReadJsonAsync(response, "iDRAC console (legacy sysmgmt)", cancellationToken)
				.ConfigureAwait(false);

			// Location must be a non-empty JSON string, and its query carries the same parameters
			// as the Redfish redirect, so both paths share ParseTicket.
			var location = IDracHttp.RequireString(document.RootElement, "Location", "iDRAC console (legacy sysmgmt)");
			if (!Uri.TryCreate(location, UriKind.Absolute, out var landed))
			{
				throw new IDracConsoleException(
					IDracConsoleFailure.InvalidResponse,
					"iDRAC console (legacy sysmgmt): the console Location is not an absolute URL");
			}

			return ParseTicket(QueryString.Parse(landed.Query), "iDRAC console (legacy sysmgmt)");
		}
		finally
		{
			// Log out unconditionally; a failed logout is logged rather than masking the result above.
			try
			{
				using var logoutRequest = new HttpRequestMessage(HttpMethod.Delete, LegacySessionPath);
				logoutRequest.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
				logoutRequest.Headers.TryAddWithoutValidation("XSRF-TOKEN", sessionId);

				// CancellationToken.None keeps the logout running even when the caller's token
				// caused the failure, so the server session is still deleted.
				using var response = await IDracHttp
					.SendAsync(client, logoutRequest, "iDRAC console (legacy sysmgmt) logout", CancellationToken.None)
					.ConfigureAwait(false);
			}
			catch (IDracConsoleException ex)
			{
				request.Http?.Log?.Invoke($"iDRAC console (legacy sysmgmt): logout failed: {ex.Message}");
			}
		}
	}

	private IDracRedfishClient CreateRedfishClient() => new(
		request.Host, request.Port, request.Username, request.Password, RedfishAuthentication.Basic, request.Http);

	private HttpClient CreateHttpClient() => ConsoleHttpClientFactory.Create(
		new UriBuilder(Uri.UriSchemeHttps, request.Host, request.Port).Uri, request.Http, applyBaseUri: true);

	private IDracConsoleTicket ParseTicket(IReadOnlyDictionary<string, string> query, string what)
	{
		var sessionId = Require(query, "VCSID", what);
		var raw = Require(query, "VCSID2", what);
		var host = Require(query, "ip", what);

		int port;
		// The request's port is used when ForceWebSocketPort is set or vmport is absent or empty;
		// otherwise vmport must parse into 1–65535, so "5901" gives 5901, while "0" or "abc"
		// throws.
		if (request.ForceWebSocketPort || !query.TryGetValue("vmport", out var vmport) || vmport is not { Length: > 0 })
		{
			port = request.Port;
		}
		else if (!int.TryParse(vmport, out port) || port is <= 0 or > 65535)
		{
			throw new IDracConsoleException(IDracConsoleFailure.InvalidResponse, what + ": 'vmport' is not a valid port");
		}

		// Rejecting characters above 0x7F keeps to one byte per character, so the first 24
		// characters become exactly 24 key bytes; a 32-character VCSID2 keeps only its first 24,
		// and a 20-character one throws.
		if (raw.Length < IDracConsoleTicket.VirtualConsoleKeyLength || raw.Any(static c => c > 0x7F))
		{
			throw new IDracConsoleException(
				IDracConsoleFailure.InvalidResponse,
				$"{what}: 'VCSID2' is shorter than {IDracConsoleTicket.VirtualConsoleKeyLength} bytes or not ASCII");
		}

		var key = Encoding.ASCII.GetBytes(raw, 0, IDracConsoleTicket.VirtualConsoleKeyLength);

		// An IPv6 literal such as 2001:db8::5 becomes [2001:db8::5] so that its colons are not
		// read as the port separator; a host already starting with '[' is left unchanged.
		var brackets = host.Contains(':') && !host.StartsWith('[')
			? "[" + host + "]"
			: host;

		var endpoint = new Uri($"wss://{brackets}:{port}/vnc/vconsole?vck={Uri.EscapeDataString(sessionId)}");

		return new IDracConsoleTicket(endpoint, sessionId, key, host, port);
	}

	private static string Require(IReadOnlyDictionary<string, string> query, string name, string what)
	{
		// A parameter that is present but empty counts as missing.
		if (query.TryGetValue(name, out var value) && value.Length > 0)
		{
			return value;
		}

		throw new IDracConsoleException(
			IDracConsoleFailure.InvalidResponse,
			what + ": the console URL has no '" + name + "' parameter");
	}
}
