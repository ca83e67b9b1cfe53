using Daldevel.IronVnc;
using PririLix.Core;

namespace PririLix.IronVnc.Core;

/// <summary>
/// Chooses the security type among those the server offers, as the settings allow, and supplies the
/// credentials the chosen type asks for.
/// </summary>
internal sealed class VncAuthentication
{
    private readonly VncSessionSettings _settings;

    internal VncAuthentication(VncSessionSettings settings)
    {
        _settings = settings;
    }

    /// <summary>
    /// Set when the server's security types don't satisfy the settings; the handshake then fails
    /// with this error rather than the one the library raised.
    /// </summary>
    internal SessionError? SelectionError { get; private set; }

    internal SecurityPicker CreatePicker() => SecurityPicker.New(Pick);

    /// <summary>
    /// A forced type must be on offer. Otherwise VNC authentication comes first when a password
    /// can be had, and no authentication first when it can't.
    /// </summary>
    private byte? Pick(byte[] offered)
    {
        if (_settings.ForcedSecurityType is { } forced)
        {
            return Array.IndexOf(offered, (byte)forced) >= 0
                ? (byte)forced
                : Refuse($"The server does not offer the required security type {forced}", offered);
        }

        var hasPassword = _settings.Password is not null || _settings.CredentialsCallback is not null;
        VncSecurityType[] preferred = hasPassword
            ? [VncSecurityType.VncAuthentication, VncSecurityType.None]
            : [VncSecurityType.None, VncSecurityType.VncAuthentication];
        foreach (var type in preferred)
        {
            if (Array.IndexOf(offered, (byte)type) >= 0)
            {
                return (byte)type;
            }
        }

        return Refuse("The server offers no supported security type", offered);
    }

    private byte? Refuse(string reason, byte[] offered)
    {
        SelectionError = new SessionError(
            SessionErrorKind.SecurityNegotiation,
            $"{reason} (offered: {string.Join(", ", offered.Select(type => (VncSecurityType)type))}).",
            isFatal: true);
        return null;
    }

    /// <summary>
    /// An RFB 3.3 server chooses the security type itself; a forced type it didn't choose ends the
    /// handshake.
    /// </summary>
    internal void ValidateInitialSelection(ClientConnector connector)
    {
        if (_settings.ForcedSecurityType is { } forced
            && connector.SecurityType is { } chosen
            && chosen.Value != (byte)forced)
        {
            SelectionError = new SessionError(
                SessionErrorKind.SecurityNegotiation,
                $"The server chose security type {(VncSecurityType)chosen.Value} instead of the required {forced}.",
                isFatal: true);
            throw new SessionException(SelectionError);
        }
    }

    /// <summary>
    /// The configured password goes first; without one the credentials callback is asked.
    /// </summary>
    internal async Task ProvideCredentialsAsync(ClientConnector connector, CancellationToken cancellationToken)
    {
        var username = _settings.Username;
        var password = _settings.Password;
        if (password is null && _settings.CredentialsCallback is { } callback)
        {
            var requirement = new VncCredentialsRequirement((VncSecurityType)(connector.SecurityType?.Value ?? 0));
            var credentials = await AwaitCallbackAsync(callback(requirement, cancellationToken), cancellationToken)
                .ConfigureAwait(false);
            username = credentials?.Username ?? username;
            password = credentials?.Password;
        }

        if (password is null)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.CredentialsRequired,
                "The server requires a password and none was supplied.",
                isFatal: true));
        }

        connector.ProvideCredentials(username, password);
    }

    /// <summary>
    /// Awaits an application callback, giving up when the attempt is cancelled even if the
    /// callback ignores its token.
    /// </summary>
    internal static Task<T> AwaitCallbackAsync<T>(Task<T> callback, CancellationToken cancellationToken)
        => callback.WaitAsync(cancellationToken);
}
