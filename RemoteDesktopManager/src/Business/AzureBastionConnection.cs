/*
 * Gets Azure access tokens for a connection entry from the sign-in methods it allows. Create
 * merges the entry's Azure options with the user's account settings into flags and a login hint.
 * GetToken builds a request from the scope and, under one shared lock, tries a cached credential
 * first, then builds a chained one through AzureCredential.TryCreate. AzureCredential keeps the
 * ordered sources and their chain, and its Authenticate runs the browser sign-in when the chain
 * reports that sign-in is needed. TryGetToken wraps GetToken for callers that want false instead
 * of an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Azure.Core;
using Azure.Identity;
using Daldevel.Az;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Microsoft.Identity.Client;
using Newtonsoft.Json;

namespace Daldevel.RemoteDesktopManager.Business
{
    public class AzureAuthenticator : ITokenAuthenticator
    {
        /// <summary>
        /// Instances come only from Create, which is the only place the init-only ConnectionID and
        /// LoginHint are set.
        /// </summary>
        private AzureAuthenticator()
        {
        }

        /// <summary>
        /// Starts at the enum's default value; each option enabled in Create ORs in one flag.
        /// </summary>
        private AzureAuthenticationType AuthenticationTypes { get; set; }

        /// <summary>
        /// Passed with the cache lookup and with the cache store in GetToken.
        /// </summary>
        private string ConnectionID { get; init; }

        /// <summary>
        /// Goes to the cache lookup and to TryCreate, where it becomes the browser credential's
        /// sign-in hint.
        /// </summary>
        private string LoginHint { get; init; }

        public static AzureAuthenticator Create(Connection connection, AzureBastionConnection azureBastionConnection)
        {
            // Stays null unless the entry opts in and policy allows it, which makes every ?? below
            // fall back to the entry's own value.
            DataSourceUserSettings myAccountSettings = null;
            var engine = EngineCurrencyManager.EngineOrDefault(connection);

            if (azureBastionConnection.UseMyAccountSettings && !PolicyManager.Policy.DisableMyAccountSettings)
            {
                myAccountSettings = MyAccountSettingsManager.GetUserSettings(engine.Context.UserSettings.AzureSaveLocation, engine);
            }

            // When account settings are used, each of their non-null values replaces the entry's
            // own, field by field. The PowerShell option is added to AuthenticationTypes like the
            // others.
            var options = (LoginHint: myAccountSettings?.AzureLoginHint ?? azureBastionConnection.LoginHint,
                CliAuth: myAccountSettings?.AzureUseAzCliAuthentication ?? azureBastionConnection.AzCliAuthentication, InteractiveAuth: myAccountSettings?.AzureUseInteractiveAuthentication ?? azureBastionConnection.InteractiveAuthentication, PowerShellAuth: myAccountSettings?.AzureUsePowerShellAuthentication ?? azureBastionConnection.PowerShellAuthentication);

            AzureAuthenticator authenticator = new AzureAuthenticator
            {
                ConnectionID = connection.IDString, LoginHint = options.LoginHint
            };
            
            // For example, with PowerShell and interactive on and CLI off, the flags become
            // AzurePowerShell | InteractiveBrowser, and TryCreate later adds two sources in that
            // order.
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
        /// Static, so token requests from all authenticators are serialized, including an
        /// interactive browser sign-in.
        /// </summary>
        private static readonly object TokenLock = new();

        /// <summary>
        /// Overload that cannot be cancelled.
        /// </summary>
        public string GetToken(string scope, TokenAuthenticatorOptions options = null)
        {
            return GetToken(scope, CancellationToken.None, options);
        }

        public string GetToken(string scope, CancellationToken cancellationToken, TokenAuthenticatorOptions options = null)
        {
            // Asks for a single scope; the tenant comes from options and is null when options is
            // null.
            TokenRequestContext requestContext = new(new[] { scope }, null, null, options?.TenantId);

            lock (TokenLock)
            {
                // A cached credential is tried first; any failure except cancellation is only
                // logged and a new credential is built below.
                if (AzureCredentialCache.TryGetCredential(scope, out AzureCredential cachedCredential, ConnectionID, LoginHint, options))
                {
                    try
                    {
                        AccessToken cachedToken = cachedCredential.GetToken(requestContext, cancellationToken);
                        return cachedToken.Token;
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        LogManager.LogDebug(ex);
                    }
                }

                // TryCreate returns false only when the flags equal None; then nothing is cached
                // and no exception is thrown.
                if (!AzureCredential.TryCreate(AuthenticationTypes, scope, out AzureCredential credential, LoginHint, options))
                {
                    // No authentication type selected returns an empty string instead of throwing.
                    return string.Empty;
                }

                AccessToken token;

                try
                {
                    try
                    {
                        // The browser source has automatic authentication turned off, so a needed
                        // sign-in surfaces as AuthenticationRequiredException instead of opening a
                        // browser by itself.
                        token = credential.GetToken(requestContext, cancellationToken);
                    }
                    catch (AuthenticationRequiredException)
                    {
                        // Runs the browser sign-in once, then asks the whole chain again. If the
                        // flags have no browser source, this throws InvalidOperationException,
                        // which the outer catch passes to the handler and then rethrows.
                        credential.Authenticate(requestContext, cancellationToken);
                        token = credential.GetToken(requestContext, cancellationToken);
                    }
                }
                catch (Exception e)
                {
                    // Turns a user-cancelled browser sign-in into OperationCanceledException;
                    // other failures are rethrown as they are.
                    HandleAuthenticationFailedException(e);
                    // Reached only when the handler did not throw a cancellation; a bare throw
                    // keeps the original stack trace.
                    throw;
                }

                // Only credentials that produced a token reach the cache.
                AzureCredentialCache.CacheCredential(credential, ConnectionID, options);
                return token.Token;
            }
        }

        /// <summary>
        /// Overload that cannot be cancelled; it still returns false on any failure.
        /// </summary>
        public bool TryGetToken(string scope, out string token, TokenAuthenticatorOptions options = null)
        {
            return TryGetToken(scope, out token, CancellationToken.None, options);
        }

        /// <summary>
        /// Catches everything, cancellation included, and returns false with an empty token.
        /// </summary>
        public bool TryGetToken(string scope, out string token, CancellationToken cancellationToken, TokenAuthenticatorOptions options = null)
        {
            try
            {
                // Any exception from GetToken, including OperationCanceledException from a
                // cancelled browser sign-in, ends in the catch below.
                token = GetToken(scope, cancellationToken, options);
                return true;
            }
            catch (Exception e)
            {
                LogManager.LogDebug(e);
            }

            token = string.Empty;
            return false;
        }

        private static void HandleAuthenticationFailedException(Exception e)
        {
            // Other exception types return at once, and the caller then rethrows them unchanged.
            if (e is not AuthenticationFailedException)
            {
                return;
            }

            // Walks the whole InnerException chain, since the cancel error may sit several levels
            // down.
            while (e.InnerException != null)
            {
                // The property pattern matches only an MSAL client error whose ErrorCode is
                // exactly the cancel code.
                if (e.InnerException is MsalClientException { ErrorCode: "authentication_canceled" })
                {
                    throw new OperationCanceledException();
                }

                // Example: Failed -> X -> MsalClientException(cancel). The first pass tests X and
                // moves to X; the second pass finds the MSAL error and throws. If no level
                // matches, the method returns normally.
                e = e.InnerException;
            }
        }
    }

    /// <summary>
    /// Holds one sign-in attempt: the sources picked from the flags, their chain, and the browser
    /// sign-in result.
    /// </summary>
    public class AzureCredential
    {
        /// <summary>
        /// Filled only by TryCreate. The chain gets a copy made by ToArray, so adding to this list
        /// later does not change Credential.
        /// </summary>
        public List<TokenCredential> Sources { get; } = new();
        public string Scope { get; init; }
        /// <summary>
        /// Stays false after TryCreate and becomes true only in Authenticate.
        /// </summary>
        public bool Cacheable { get; private set; }
        public ChainedTokenCredential Credential { get; private set; }
        /// <summary>
        /// Null until Authenticate stores the browser sign-in result.
        /// </summary>
        public AuthenticationRecord Record { get; private set; }

        /// <summary>
        /// Sources are added in the order PowerShell, CLI, browser, and ChainedTokenCredential
        /// tries them in that order, so the browser opens only when the others fail. On false the
        /// out value is still set, with no sources.
        /// </summary>
        public static bool TryCreate(AzureAuthenticationType authenticationTypes, string scope, out AzureCredential credential, string loginHint = null, TokenAuthenticatorOptions options = null)
        {
            credential = new AzureCredential
            {
                Scope = scope
            };

            // Compares exactly with None, so any combination with at least one flag gets past this
            // check.
            if (authenticationTypes == AzureAuthenticationType.None)
            {
                LogManager.LogDebug("No authentication types selected");
                return false;
            }

            if (authenticationTypes.HasFlag(AzureAuthenticationType.AzurePowerShell))
            {
                credential.Sources.Add(new AzurePowerShellCredential(new AzurePowerShellCredentialOptions
                {
                    AuthorityHost = options?.AuthorityHost,
                    TenantId = options?.TenantId
                }));
            }

            if (authenticationTypes.HasFlag(AzureAuthenticationType.AzureCLI))
            {
                credential.Sources.Add(new AzureCliCredential(new AzureCliCredentialOptions
                {
                    AuthorityHost = options?.AuthorityHost,
                    TenantId = options?.TenantId
                }));
            }

            if (authenticationTypes.HasFlag(AzureAuthenticationType.InteractiveBrowser))
            {
                // Opens the system browser rather than an embedded view, and LoginHint pre-selects
                // the account.
                InteractiveBrowserCredentialOptions interactiveBrowserCredentialOptions = new()
                {
                    AuthorityHost = options?.AuthorityHost,
                    DisableAutomaticAuthentication = true,
                    LoginHint = loginHint,
                    TenantId = options?.TenantId,
                    BrowserCustomization = new BrowserCustomizationOptions
                    {
                        UseEmbeddedWebView = false
                    }
                };

                credential.Sources.Add(new InteractiveBrowserCredential(interactiveBrowserCredentialOptions));
            }

            // The array keeps insertion order, which is the order the chain tries the sources.
            credential.Credential = new ChainedTokenCredential(credential.Sources.ToArray());
            return true;
        }

        public AuthenticationRecord Authenticate(TokenRequestContext requestContext, CancellationToken cancellationToken = default)
        {
            // FirstOrDefault returns null when there is no browser source; the negated type
            // pattern catches that case too.
            if (Sources.FirstOrDefault(x => x is InteractiveBrowserCredential) is not InteractiveBrowserCredential credential)
            {
                throw new InvalidOperationException("AzureCredential does not support interactive authentication");
            }

            Record = credential.Authenticate(requestContext, cancellationToken);
            // Cacheable becomes true only after an interactive Authenticate has given a Record.
            Cacheable = true;

            return Record;
        }

        public AccessToken GetToken(TokenRequestContext requestContext, CancellationToken cancellationToken = default)
        {
            // Asks the chain in source order, and the first source that returns a token supplies
            // the result.
            return Credential.GetToken(requestContext, cancellationToken);
        }
    }
}
