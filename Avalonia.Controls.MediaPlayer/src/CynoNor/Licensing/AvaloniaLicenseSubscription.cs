/*
 * Enumerates the license subscription tiers as int values 1 to 5; no member is zero, so
 * default(AvaloniaLicenseSubscription) matches none of them.
 */
using System.Buffers;

namespace CynoNor.Licensing;


internal enum AvaloniaLicenseSubscription : int
{
    Community = 1,
    Indie = 2,
    Trial = 3,
    Business = 4,
    Enterprise = 5,
}
