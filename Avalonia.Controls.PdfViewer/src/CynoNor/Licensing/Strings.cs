namespace CynoNor.Licensing;

/// <summary>
/// Messages of the licence check. The texts are not in this part: each message is its own name.
/// </summary>
internal static class Strings
{
    /// <summary>A ticket file in an unknown format.</summary>
    internal static string t => nameof(t);

    internal static string CommercialControlNoLicense => nameof(CommercialControlNoLicense);

    internal static string LicenseKeyInvalid => nameof(LicenseKeyInvalid);

    internal static string LicenseKeyExpired => nameof(LicenseKeyExpired);

    internal static string ProductBuildExpired => nameof(ProductBuildExpired);

    internal static string ProductLimits(string product) => nameof(ProductLimits) + ": " + product;
}
