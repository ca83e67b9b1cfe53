/*
 * Sends iDRAC HTTP requests and reads their JSON, turning every transport, status, TLS,
 * cancellation and parse failure into an IDracConsoleException. Each message is prefixed with the
 * caller's "what" label. SendAsync and ReadJsonAsync both route stray exceptions through Wrap, and
 * the Require helpers check the shape of parsed JSON.
 */
using System.Security.Authentication;
using System.Text;
using System.Text.Json;

namespace PririLix.IronVnc.Consoles.IDrac;

internal static class IDracHttp
{
	/// <summary>
	/// Sends the request. A transport failure is wrapped in an <see cref="IDracConsoleException"/>; an
	/// unsuccessful status disposes the response and throws one classified from the status.
	/// </summary>
	public static async Task<HttpResponseMessage> SendAsync(
		HttpClient client,
		HttpRequestMessage request,
		string what,
		CancellationToken cancellationToken)
	{
		HttpResponseMessage response;
		try
		{
			// Any exception from the send, including a timeout or a TLS failure, is classified by
			// Wrap rather than escaping raw.
			response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false);
		}
		catch (Exception ex)
		{
			throw Wrap(ex, what, cancellationToken);
		}

		// On success, the caller owns the response and must dispose it.
		if (response.IsSuccessStatusCode)
		{
			return response;
		}

		// A 401 maps to AuthenticationFailed, a 403 to AccessDenied, a 404 to UnsupportedFirmware,
		// and any other non-success status such as 500 to ServerError; the code is also kept on
		// the exception.
		var failure = IDracConsoleException.FromStatus(response.StatusCode);
		var message = $"{what}: the iDRAC answered {(int)response.StatusCode} {response.ReasonPhrase}";

		response.Dispose();

		throw new IDracConsoleException(failure, message, statusCode: response.StatusCode);
	}

	public static async Task<JsonDocument> ReadJsonAsync(
		HttpResponseMessage response,
		string what,
		CancellationToken cancellationToken)
	{
		try
		{
			await using var body = await response.Content.ReadAsStreamAsync(cancellationToken).ConfigureAwait(false);
			return await JsonDocument.ParseAsync(body, cancellationToken: cancellationToken).ConfigureAwait(false);
		}
		catch (JsonException ex)
		{
			throw new IDracConsoleException(
				IDracConsoleFailure.InvalidResponse,
				what + ": the response body is not valid JSON",
				ex);
		}
		catch (Exception ex) when (ex is not IDracConsoleException)
		{
			// An IDracConsoleException passes through untouched; other read failures, such as a
			// canceled or broken stream, are classified by Wrap.
			throw Wrap(ex, what, cancellationToken);
		}
	}

	public static string RequireString(JsonElement element, string property, string what)
	{
		// The element must be an object holding the property as a non-empty string; a number, null
		// or "" fails the same way as an absent property.
		if (element.ValueKind == JsonValueKind.Object
			&& element.TryGetProperty(property, out var value)
			&& value.ValueKind == JsonValueKind.String
			&& value.GetString() is { Length: > 0 } text)
		{
			return text;
		}

		throw new IDracConsoleException(
			IDracConsoleFailure.InvalidResponse,
			what + ": the response has no '" + property + "' value");
	}

	public static string RequireODataId(JsonElement element, string property, string what)
	{
		if (element.ValueKind == JsonValueKind.Object
			&& element.TryGetProperty(property, out var link))
		{
			// The property must be a link object, so {"Systems": {"@odata.id": "/x"}} yields "/x",
			// while a missing or empty @odata.id throws.
			return RequireString(link, "@odata.id", what);
		}

		throw new IDracConsoleException(
			IDracConsoleFailure.InvalidResponse,
			what + ": the response has no '" + property + "' link");
	}

	/// <summary>
	/// Order matters: an OperationCanceledException counts as Canceled only when the caller's token
	/// fired, and is otherwise treated as a timeout and ConnectionFailure; SecureConnectionError or
	/// an inner AuthenticationException means UntrustedCertificate, and anything unrecognized
	/// becomes InvalidResponse.
	/// </summary>
	public static IDracConsoleException Wrap(Exception ex, string what, CancellationToken cancellationToken) => ex switch
	{
		IDracConsoleException already => already,
		OperationCanceledException when cancellationToken.IsCancellationRequested => new(
			IDracConsoleFailure.Canceled, what + ": canceled", ex),
		OperationCanceledException => new(IDracConsoleFailure.ConnectionFailure, what + ": the request timed out", ex),
		HttpRequestException http => http.HttpRequestError == HttpRequestError.SecureConnectionError ||
		                             http.InnerException is AuthenticationException
			? new(
				IDracConsoleFailure.UntrustedCertificate,
				what + ": the TLS handshake failed — the certificate was not trusted",
				ex)
			: new(IDracConsoleFailure.ConnectionFailure, what + ": " + ex.Message, ex),
		_ => new(IDracConsoleFailure.InvalidResponse, what + ": " + ex.Message, ex),
	};
}
