/// <summary>
/// Holds the build timestamp as a compile-time long constant.
/// </summary>
internal static class BuildInfo
{
    public const long BuildTimestamp = 1791417600L;
}
