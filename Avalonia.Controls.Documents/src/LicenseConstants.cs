/// <summary>
/// Holds a single long constant giving an expiry point in Unix seconds.
/// </summary>
internal static class LicenseConstants
{
    public const long ExpiryUnixSeconds = 1791417600L;
}
