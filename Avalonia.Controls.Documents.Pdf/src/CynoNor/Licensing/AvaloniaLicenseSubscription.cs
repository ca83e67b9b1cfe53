namespace CynoNor.Licensing;

/// <summary>
/// Explicit values start at 1, so 0 is not a valid tier.
/// </summary>
internal enum AvaloniaLicenseSubscription
{
    /// <summary>No subscription: the value a license without one reports.</summary>
    None = 0,
    Community = 1,
    Indie = 2,
    Trial = 3,
    Business = 4,
    Enterprise = 5
}
