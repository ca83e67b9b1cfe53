namespace Daldevel.Rdp.Native;

/// <summary>
/// The authentication packages the engine may use, and the comma-separated list it keeps them in
/// (its AuthenticationPackageList setting).
/// </summary>
public static class SspiSettings
{
    [Flags]
    public enum AuthPackage
    {
        None = 0,
        NTLM = 1,
        KERBEROS = 2,
        NTLM_KERBEROS = NTLM | KERBEROS
    }

    /// <summary>
    /// Names are matched without regard to case and surrounding spaces; names of no package are
    /// returned in unknownAuthPackageList and left out of the result.
    /// </summary>
    public static AuthPackage FromAuthPackageList(string list, out List<string> unknownAuthPackageList)
    {
        var result = AuthPackage.None;
        unknownAuthPackageList = new List<string>();

        foreach (var name in (list ?? string.Empty).Split(',', StringSplitOptions.TrimEntries | StringSplitOptions.RemoveEmptyEntries))
        {
            if (Enum.TryParse<AuthPackage>(name, true, out var package) && package is AuthPackage.NTLM or AuthPackage.KERBEROS)
            {
                result |= package;
            }
            else
            {
                unknownAuthPackageList.Add(name);
            }
        }

        return result;
    }

    public static string ToAuthPackageList(AuthPackage packages)
    {
        return string.Join(",", new[] { AuthPackage.NTLM, AuthPackage.KERBEROS }
            .Where(p => packages.HasFlag(p))
            .Select(p => p.ToString().ToLowerInvariant()));
    }
}
