// Stand-in for Daldevel.Az (the maker's Azure library, not published): where a token is asked for.
using System;

namespace Daldevel.Az;

/// <summary>
/// Where a token is asked for: the authority host and the tenant; null for the defaults.
/// </summary>
public sealed class TokenAuthenticatorOptions
{
    public Uri AuthorityHost { get; set; }

    public string TenantId { get; set; }
}
