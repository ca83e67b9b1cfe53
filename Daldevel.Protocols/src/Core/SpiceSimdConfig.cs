/*
 * Static settable options: SIMD defaults to whether Vector128 is hardware-accelerated, and the
 * pixel threshold defaults to 16.
 */
namespace Daldevel.Protocols.Core;

internal static class SpiceSimdConfig
{
    public static bool UseSimd { get; set; } = System.Runtime.Intrinsics.Vector128.IsHardwareAccelerated;

    public static int SeuilMinimumPixels { get; set; } = 16;
}
