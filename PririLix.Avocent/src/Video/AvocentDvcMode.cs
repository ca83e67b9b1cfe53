/*
 * Validated DVC color depth plus a color flag, which decide how many bytes a direct pixel takes:
 * depth 7 uses 1, depths 9, 12 and 15 use 2, and depths 18, 21 and 23 use 3.
 */
using PririLix.Avocent.Protocol;

namespace PririLix.Avocent.Video;

internal readonly record struct AvocentDvcMode
{
    internal const byte Dvc7 = 7;
    internal const byte Dvc9 = 9;
    internal const byte Dvc12 = 12;
    internal const byte Dvc15 = 15;
    internal const byte Dvc18 = 18;
    internal const byte Dvc21 = 21;
    internal const byte Dvc23 = 23;

    internal AvocentDvcMode(byte depth, bool isColor)
    {
        if (!IsSupportedDepth(depth))
        {
            throw new AvocentProtocolException(AvocentProtocolError.UnsupportedVideoColorDepth, $"unsupported DVC color depth {depth}");
        }

        Depth = depth;
        IsColor = isColor;
    }

    internal byte Depth { get; }

    internal bool IsColor { get; }

    /// <summary>
    /// A default instance skips the constructor and has depth 0, so this property throws for it.
    /// </summary>
    internal int DirectPixelByteCount => Depth switch
    {
        Dvc7 => 1,
        Dvc9 or Dvc12 or Dvc15 => 2,
        Dvc18 or Dvc21 or Dvc23 => 3,
        _ => throw new AvocentProtocolException(AvocentProtocolError.UnsupportedVideoColorDepth, $"unsupported DVC color depth {Depth}")
    };

    private static bool IsSupportedDepth(byte depth) => depth is Dvc7 or Dvc9 or Dvc12 or Dvc15 or Dvc18 or Dvc21 or Dvc23;
}
