/// <summary>
/// The page-band settings a document uses when it sets none.
/// </summary>
internal static class PageBandPolicy
{
    /// <summary>
    /// The distance from the page edge to a header or footer: half an inch, in device-independent
    /// pixels.
    /// </summary>
    public const double DefaultDistance = 48;
}
