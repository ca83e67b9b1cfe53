namespace PririLix.IronVnc.Consoles.Http;

/// <summary>Creates the <see cref="HttpClient"/> of a console client.</summary>
internal static class ConsoleHttpClientFactory
{
	/// <summary>
	/// Redirects are followed, since the console ticket is read from the URL the request lands on.
	/// With <paramref name="applyBaseUri"/>, relative request paths resolve against
	/// <paramref name="baseUri"/>.
	/// </summary>
	public static HttpClient Create(Uri baseUri, ConsoleHttpOptions options, bool applyBaseUri)
	{
		var handler = new SocketsHttpHandler { AllowAutoRedirect = true };
		if (options?.CertificateValidationCallback is { } validate)
		{
			handler.SslOptions.RemoteCertificateValidationCallback = validate;
		}

		var client = new HttpClient(handler);
		if (applyBaseUri)
		{
			client.BaseAddress = baseUri;
		}

		return client;
	}
}
