/*
 * Builds an Azure.Identity ChainedTokenCredential from a flags value of authentication types and
 * keeps the individual sources so the interactive browser one can be driven directly. Callers
 * create an instance through a TryCreate overload, may call Authenticate to run the browser
 * sign-in and record the signed-in account, and then request tokens through GetToken, which goes
 * through the chain. Cacheable starts false and is set by Authenticate, and
 * AzureCredentialCache.Cache stores only instances with it set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Azure.Core;
using Azure.Core.Pipeline;
using Azure.Identity;
using Daldevel.Az;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Wraps <see cref="ChainedTokenCredential"/> and delegates to any chained
/// <see cref="InteractiveBrowserCredential"/> when authenticating.
/// </summary>
internal sealed class AzureCredential
{
    /// <summary>
    /// Holds the same credential objects that were handed to the chain, in insertion order.
    /// Authenticate searches this list, so the sign-in happens on the instance the chain later asks
    /// for tokens.
    /// </summary>
    private List<TokenCredential> Sources { get; } = new();

    internal string Account { get; private set; } = string.Empty;

    internal bool Cacheable { get; set; }

    /// <summary>
    /// Stays null until a TryCreate overload gets past its None check, and GetToken then yields
    /// null instead of throwing.
    /// </summary>
    internal ChainedTokenCredential? Credential { get; private set; }

    /// <summary>
    /// Create an Azure credential from explicit authentication types.
    /// </summary>
    internal static bool TryCreate(
        AzureAuthenticationType authenticationTypes, out AzureCredential credential, string? loginHint, TokenAuthenticatorOptions? options,
        Action<string> logDebugAction, bool useEmbeddedWebView)
    {
        credential = new AzureCredential();

        // A None value fails early and leaves the out instance with no chain, so callers must
        // check the return value.
        if (authenticationTypes == AzureAuthenticationType.None)
        {
            logDebugAction("No authentication types selected");
            return false;
        }

        // Sources are added in a fixed order: PowerShell, then CLI, then browser. The chain tries
        // them in that order, so the non-interactive sources get the first chance to supply a
        // token.
        if (authenticationTypes.HasFlag(AzureAuthenticationType.AzurePowerShell))
        {
            credential.Sources.Add(new AzurePowerShellCredential(new AzurePowerShellCredentialOptions
            {
                AuthorityHost = options?.AuthorityHost, TenantId = options?.TenantId
            }));
        }

        if (authenticationTypes.HasFlag(AzureAuthenticationType.AzureCLI))
        {
            credential.Sources.Add(new AzureCliCredential(new AzureCliCredentialOptions
            {
                AuthorityHost = options?.AuthorityHost, TenantId = options?.TenantId
            }));
        }

        if (authenticationTypes.HasFlag(AzureAuthenticationType.InteractiveBrowser))
        {
            // DisableAutomaticAuthentication stops GetToken from opening a browser by itself, so a
            // prompt only happens through Authenticate.
            var options2 = new InteractiveBrowserCredentialOptions
            {
                AuthorityHost = options?.AuthorityHost,
                DisableAutomaticAuthentication = true,
                LoginHint = loginHint,
                TenantId = options?.TenantId,
                BrowserCustomization = new BrowserCustomizationOptions { UseEmbeddedWebView = useEmbeddedWebView }
            };

            credential.Sources.Add(new InteractiveBrowserCredential(options2));
        }

        credential.Credential = new ChainedTokenCredential(credential.Sources.ToArray());

        return true;
    }

    /// <summary>
    /// Create an Azure credential from explicit authentication types.
    /// </summary>
    internal static bool TryCreate(
        AzureAuthenticationType authenticationTypes, out AzureCredential credential, string? loginHint, string? tenantId,
        string clientId, string clientSecret, Action<string> logDebugAction, bool useEmbeddedWebView)
    {
        credential = new AzureCredential();

        if (authenticationTypes == AzureAuthenticationType.None)
        {
            logDebugAction("No authentication types selected");
            return false;
        }

        // In this overload the browser source is added before the client secret and is tried
        // first, and AuthorityHost is left at the library default.
        if (authenticationTypes.HasFlag(AzureAuthenticationType.InteractiveBrowser))
        {
            var options = new InteractiveBrowserCredentialOptions
            {
                DisableAutomaticAuthentication = true,
                LoginHint = loginHint,
                TenantId = tenantId,
                BrowserCustomization = new BrowserCustomizationOptions { UseEmbeddedWebView = useEmbeddedWebView }
            };

            credential.Sources.Add(new InteractiveBrowserCredential(options));
        }

        if (authenticationTypes.HasFlag(AzureAuthenticationType.ClientSecret))
        {
            // The tenant, client ID and secret are passed straight through, so a null tenantId
            // reaches the ClientSecretCredential constructor unchanged.
            credential.Sources.Add(new ClientSecretCredential(tenantId, clientId, clientSecret));
        }

        credential.Credential = new ChainedTokenCredential(credential.Sources.ToArray());

        return true;
    }

    /// <summary>
    /// Acquire a token by invoking <see cref="InteractiveBrowserCredential"/>, if any.
    /// </summary>
    internal void Authenticate(TokenRequestContext requestContext,
        CancellationToken cancellationToken = default)
    {
        // Picks the first browser credential in Sources. If none was configured, the
        // null-conditional chain ends in the InvalidOperationException.
        var result = (Sources.FirstOrDefault(c => c is InteractiveBrowserCredential) as InteractiveBrowserCredential)
            ?.Authenticate(requestContext, cancellationToken)
            ?? throw new InvalidOperationException("AzureCredential does not support interactive authentication");

        // The authentication record's Username becomes Account, which the cache logs in masked
        // form.
        SetIdentity(result.Username);

        // Only a successful interactive sign-in marks the credential cacheable, and an exception
        // above leaves the flag unchanged.
        Cacheable = true;
    }

    internal AccessToken? GetToken(
        TokenRequestContext requestContext,
        CancellationToken cancellationToken = default) => Credential?.GetToken(requestContext, cancellationToken);

    internal void SetIdentity(string account)
    {
        // A null account is stored as an empty string, so Account is never null.
        Account = account ?? string.Empty;
    }
}
