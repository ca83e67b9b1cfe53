namespace PririLix.IronVnc.Core;

/// <summary>
/// Preferred RFB framebuffer encoding.
/// </summary>
public enum VncEncoding
{
    /// <summary>
    /// Auto is 0 and the default; other entries take implicit values in declaration order.
    /// </summary>
    Auto,
    ArdMvs,
    ArdMvsThousands,
    ArdMvs16Gray,
    ArdMvsHalftone,
    Zlib,
    Hextile,
    ArdAvc,
    Tight,
    TightPng,
    Zrle,
    Rre,
    CoRre,
}
