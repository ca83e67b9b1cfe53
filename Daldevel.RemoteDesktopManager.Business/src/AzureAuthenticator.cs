/*
 * Obtains Azure access tokens for a connection by reusing a credential when it can and creating
 * one from the configured sign-in methods otherwise. Create builds the method flags from the
 * user's sign-in options. CreateAzureVMsAuthenticator takes its settings from the connection's
 * sync fields and turns the shared cache off. Each GetToken call holds one process-wide lock and
 * records its request key. It then tries the cached or own credential, builds a fresh one if
 * needed, signs in when the library demands it, and stores the working credential.
 * InvalidateCachedCredentials drops only the entry of the most recent request.
 */
using Azure.Core;
using Azure.Identity;
using Daldevel.Az;

namespace Daldevel.RemoteDesktopManager.Business;

public sealed class AzureAuthenticator : ITokenAuthenticator
{
    /// <summary>
    /// Static, so token requests from all authenticator instances run one at a time.
    /// </summary>
    private static readonly Lock TokenLock = new();
    /// <summary>
    /// First eight hex digits of a new GUID, so debug lines from separate instances can be told
    /// apart.
    /// </summary>
    private readonly string logTag = Guid.NewGuid().ToString("N")[..8];
    private readonly IAzureAuthenticatorExecutionContext context;
    /// <summary>
    /// Credential kept by this instance when the shared cache is disabled; it is reused on the next
    /// GetToken.
    /// </summary>
    private AzureCredential ownCredential;

    private AzureAuthenticator(IAzureAuthenticatorExecutionContext context) => this.context = context;

    private bool CacheEnabled { get; init; } = true;
    private AzureAuthenticationType AuthenticationTypes { get; set; }
    private Action<string> CacheLog => message => context.LogDebug($"[azure {logTag}] {message}");
    private string ClientID { get; init; }
    private string ClientSecret { get; init; }
    private Connection Connection { get; init; }
    private AzureCredentialKey? LastRequest { get; set; }
    private string LoginHint { get; init; }
    private string TenantID { get; init; }

    public static AzureAuthenticator Create(IAzureAuthenticatorExecutionContext context, Connection connection)
    {
        var options = context.GetAzureAuthenticationOptions();

        var authenticator = new AzureAuthenticator(context)
        {
            Connection = connection,
            LoginHint = options.LoginHint,
        };

        // Each enabled option adds one flag. With none enabled, the flags stay at the enum's zero
        // value, and credential creation receives that value.
        if (options.PowerShellAuth)
        {
            authenticator.AuthenticationTypes |= AzureAuthenticationType.AzurePowerShell;
        }

        if (options.CliAuth)
        {
            authenticator.AuthenticationTypes |= AzureAuthenticationType.AzureCLI;
        }

        if (options.InteractiveAuth)
        {
            authenticator.AuthenticationTypes |= AzureAuthenticationType.InteractiveBrowser;
        }

        return authenticator;
    }

    /// <summary>
    /// An Azure Bastion entry's authenticator: the entry's sign-in options, or the user's My Account ones when the
    /// entry uses them.
    /// </summary>
    public static AzureAuthenticator Create(Connection connection, AzureBastionConnection azureBastionConnection) =>
        Create(new AzureBastionAuthenticatorContext(connection, azureBastionConnection), connection);

    public static AzureAuthenticator CreateAzureVMsAuthenticator(IAzureAuthenticatorExecutionContext context, Connection connection)
    {
        // Entra ID sync signs in with OAuth; any other setting uses the stored client ID, secret
        // and tenant.
        return new AzureAuthenticator(context)
        {
            Connection = connection,
            CacheEnabled = false,
            LoginHint = connection.Sync.AzureVMsLoginHint,
            AuthenticationTypes = connection.Sync.AzureVMsAuthType == AzureSyncVMsAuthType.EntraID ? AzureAuthenticationType.OAuth : AzureAuthenticationType.Client,
            ClientID = connection.Sync.AzureVMsClientID,
            ClientSecret = connection.Sync.AzureVMsClientSecret,
            TenantID = connection.Sync.AzureVMsTenantID
        };
    }

    public string GetToken(string scope, TokenAuthenticatorOptions options = null) => GetToken(scope, CancellationToken.None, options);

    public string GetToken(string scope, CancellationToken cancellationToken, TokenAuthenticatorOptions options = null)
    {
        using var _ = TokenLock.EnterScope();

        // A tenant in the options overrides the credential's default tenant for this request only.
        var request = new TokenRequestContext(new[] { scope }, null, null, options?.TenantId);
        var key = AzureCredentialKey.ForRequest(scope, LoginHint, options, AuthenticationTypes);
        // Remembered so that InvalidateCachedCredentials can remove the cache entry this request
        // used.
        LastRequest = key;
        AzureCredentialCache.Track(Connection?.IDString, key);
        var credential = ownCredential;

        if (CacheEnabled)
        {
            // A cache hit replaces ownCredential as the candidate credential.
            AzureCredentialCache.TryGet(key, out credential, CacheLog);
        }

        if (credential != null)
        {
            try
            {
                return credential.GetToken(request, cancellationToken)?.Token ?? string.Empty;
            }
            catch (OperationCanceledException)
            {
                throw; // Re-throw cancellation to let caller handle cancellation properly
            }
            catch (Exception ex)
            {
                // A failing reused credential is only logged, so control falls through and a new
                // credential is built.
                context.LogDebug(ex);
            }
        }

        if (Connection?.ConnectionType == ConnectionType.Azure && Connection.Sync.SyncType == SyncConnectionType.AzureVMs)
        {
            var azureVMsAuthType = Connection.Sync.AzureVMsAuthType;
            // For Entra ID, the tenant, client ID and secret are passed as null so that the OAuth
            // sign-in does not use them.
            var authSucceeded = AzureCredential.TryCreate(
                AuthenticationTypes,
                out credential,
                LoginHint,
                azureVMsAuthType == AzureSyncVMsAuthType.EntraID ? null : TenantID,
                azureVMsAuthType == AzureSyncVMsAuthType.EntraID ? null : ClientID,
                azureVMsAuthType == AzureSyncVMsAuthType.EntraID ? null : ClientSecret,
                context.LogDebug,
                context.UseMsalEmbeddedWebView);

            if (!authSucceeded)
            {
                return string.Empty;
            }
        }
        else
        {
            if (!AzureCredential.TryCreate(AuthenticationTypes, out credential, LoginHint, options, context.LogDebug, context.UseMsalEmbeddedWebView))
            {
                return string.Empty;
            }
        }

        AccessToken? accessToken;

        try
        {
            try
            {
                accessToken = credential.GetToken(request, cancellationToken);
            }
            catch (AuthenticationRequiredException)
            {
                // The credential needs an explicit sign-in first; after Authenticate, the token
                // request is repeated once.
                credential.Authenticate(request, cancellationToken);
                accessToken = credential.GetToken(request, cancellationToken);
            }
        }
        catch (Exception ex)
        {
            // Turns a user-cancelled browser sign-in into OperationCanceledException; any other
            // error is rethrown unchanged.
            HandleAuthenticationFailedException(ex);
            throw;
        }

        // The credential is stored only after a token was obtained, so a credential that fails
        // here never enters the cache or ownCredential.
        if (CacheEnabled)
        {
            AzureCredentialCache.Cache(credential, key, CacheLog);
        }
        else
        {
            ownCredential = credential;
        }

        return accessToken?.Token ?? string.Empty;
    }

    /// <inheritdoc />
    public void InvalidateCachedCredentials()
    {
        // Nothing is invalidated before the first GetToken call.
        if (LastRequest is not { } key)
        {
            return;
        }

        AzureCredentialCache.Invalidate(key, CacheLog);
    }

    public bool TryGetToken(string scope, out string token, TokenAuthenticatorOptions options = null) => TryGetToken(scope, out token, CancellationToken.None, options);

    public bool TryGetToken(string scope, out string token, CancellationToken cancellationToken, TokenAuthenticatorOptions options = null)
    {
        try
        {
            token = GetToken(scope, cancellationToken, options);
            return true;
        }
        catch (Exception ex)
        {
            context.LogDebug(ex);
            token = string.Empty;
            return false;
        }
    }

    private static void HandleAuthenticationFailedException(Exception e)
    {
        if (e is AuthenticationFailedException)
        {
            // Walks the inner-exception chain looking for MSAL's authentication_canceled client
            // error. If none is found, the method returns and the caller rethrows the original
            // exception.
            while (e.InnerException != null)
            {
                if (e.InnerException is Microsoft.Identity.Client.MsalClientException { ErrorCode: "authentication_canceled" })
                {
                    throw new OperationCanceledException();
                }

                e = e.InnerException;
            }
        }
    }
}
