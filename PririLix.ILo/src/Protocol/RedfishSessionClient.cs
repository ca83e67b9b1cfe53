using System.Net;
using System.Security.Authentication;
using System.Text;
using System.Text.Json;

namespace PririLix.ILo.Protocol;

/// <summary>
/// A Redfish session on the iLO: the login that yields the session key the console channels
/// present, and the logout that frees the console slot.
/// </summary>
internal sealed class RedfishSessionClient : IAsyncDisposable
{
    private const string SessionsPath = "redfish/v1/SessionService/Sessions/";
    private readonly HttpClient http;
    private Uri? sessionUri;

    public RedfishSessionClient(ILoSessionSettings settings)
    {
        var handler = new SocketsHttpHandler();
        if (settings.Proxy is not null)
        {
            handler.Proxy = settings.Proxy;
        }

        handler.SslOptions.RemoteCertificateValidationCallback = settings.CertificateValidationCallback;
        http = new HttpClient(handler) { BaseAddress = new UriBuilder(Uri.UriSchemeHttps, settings.ServerAddress, settings.Port).Uri };
    }

    /// <summary>The X-Auth-Token of the logged-in session.</summary>
    public string? SessionKey { get; private set; }

    /// <summary>Logs in and returns the session key.</summary>
    public async Task<string> LoginAsync(string userName, string password, CancellationToken cancellationToken)
    {
        var body = JsonSerializer.Serialize(new { UserName = userName, Password = password });
        HttpResponseMessage response;
        try
        {
            response = await http.PostAsync(
                    SessionsPath,
                    new StringContent(body, Encoding.UTF8, "application/json"),
                    cancellationToken)
                .ConfigureAwait(false);
        }
        catch (HttpRequestException ex) when (ex.InnerException is AuthenticationException)
        {
            throw new ILoConnectionException(ILoConnectFailure.UntrustedCertificate, ex.Message, ex);
        }
        catch (HttpRequestException ex)
        {
            throw new ILoConnectionException(ILoConnectFailure.ConnectionFailure, ex.Message, ex);
        }

        using (response)
        {
            if (response.StatusCode is HttpStatusCode.Unauthorized or HttpStatusCode.Forbidden)
            {
                throw new ILoConnectionException(ILoConnectFailure.AuthenticationFailed, $"Redfish login refused ({(int)response.StatusCode})");
            }

            if (!response.IsSuccessStatusCode
                || !response.Headers.TryGetValues("X-Auth-Token", out var tokens)
                || response.Headers.Location is null)
            {
                throw new ILoConnectionException(ILoConnectFailure.ServerError, $"Redfish login failed ({(int)response.StatusCode})");
            }

            SessionKey = tokens.First();
            sessionUri = new Uri(http.BaseAddress!, response.Headers.Location);
            return SessionKey;
        }
    }

    /// <summary>Deletes the Redfish session, if one was opened.</summary>
    public async Task LogoutAsync()
    {
        var uri = Interlocked.Exchange(ref sessionUri, null);
        if (uri is null)
        {
            return;
        }

        using var request = new HttpRequestMessage(HttpMethod.Delete, uri);
        request.Headers.Add("X-Auth-Token", SessionKey);
        using var response = await http.SendAsync(request).ConfigureAwait(false);
        response.EnsureSuccessStatusCode();
    }

    public ValueTask DisposeAsync()
    {
        http.Dispose();
        return ValueTask.CompletedTask;
    }
}
