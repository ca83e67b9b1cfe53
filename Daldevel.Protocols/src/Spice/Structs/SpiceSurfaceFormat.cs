namespace Daldevel.Protocols.Spice.Structs;

/// <summary>
/// Pixel formats of a surface.
/// </summary>
internal static class SpiceSurfaceFormat
{
    public const uint SPICE_SURFACE_FMT_1_A = 1;
    public const uint SPICE_SURFACE_FMT_8_A = 8;
    public const uint SPICE_SURFACE_FMT_16_555 = 16;
    public const uint SPICE_SURFACE_FMT_32_xRGB = 32;
    public const uint SPICE_SURFACE_FMT_16_565 = 80;
    public const uint SPICE_SURFACE_FMT_32_ARGB = 96;
}
