using System;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Where a token is asked for: the authority host and the tenant; null for the defaults.
/// </summary>
public sealed class TokenAuthenticatorOptions
{
    public Uri AuthorityHost { get; set; }

    public string TenantId { get; set; }
}
