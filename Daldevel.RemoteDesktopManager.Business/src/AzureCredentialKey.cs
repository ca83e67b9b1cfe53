/*
 * Builds the credential cache key from a scope, authority, tenant, login hint and method flags. As
 * a record struct, two keys are equal when all five fields are equal. Text fields are trimmed and
 * lowercased first, so differences in spacing or case do not split cache entries.
 */
namespace Daldevel.RemoteDesktopManager.Business;

using System;
using Daldevel.Az;

/// <summary>
/// Composite key for the Azure credential cache.
/// Identifies a credential instance by the attributes that make it distinct
/// (scope, authority, tenant, login hint, authentication methods).
/// </summary>
internal readonly record struct AzureCredentialKey(
    string Scope,
    string Authority,
    string TenantId,
    string LoginHint,
    AzureAuthenticationType Methods)
{
    private static string Describe(string value) => value.Length == 0 ? "(none)" : value;

    private static string Normalize(string value)
    {
        return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim().ToLowerInvariant();
    }

    public static AzureCredentialKey Create(string scope, string authority, string tenantId, string loginHint, AzureAuthenticationType methods)
    {
        return new AzureCredentialKey(
            Scope: Normalize(scope),
            Authority: Normalize(authority),
            TenantId: Normalize(tenantId),
            LoginHint: Normalize(loginHint),
            methods);
    }

    public static AzureCredentialKey ForRequest(string scope, string loginHint, TokenAuthenticatorOptions? options, AzureAuthenticationType methods)
    {
        // Only the host name of the authority URI goes into the key. Null options give null
        // strings, which Normalize turns into empty ones.
        return Create(scope, options?.AuthorityHost?.Host, options?.TenantId, loginHint, methods);
    }

    public override string ToString()
    {
        return $"scope={Scope} authority={Authority} tenant={Describe(TenantId)} " +
               $"hint={MaskAccount(LoginHint)} methods={Methods}";
    }

    internal static string MaskAccount(string account)
    {
        if (string.IsNullOrEmpty(account))
        {
            return "(none)";
        }

        var at = account.IndexOf('@');
        // Keeps the first character and everything from the '@' on, so "ab@x" becomes "a***@x". No
        // '@', or one at the start, gives "***".
        return at > 0 ? $"{account[0]}***{account[at..]}" : "***";
    }
}
