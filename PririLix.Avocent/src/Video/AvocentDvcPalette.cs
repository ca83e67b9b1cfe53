/*
 * Builds, once at type initialization, the 128-entry 32-bit palette used for color one-byte direct
 * pixels. Hardware positions 0-124 hold every combination of five intensity levels across three
 * bytes, and positions 125-127 hold three grays. dvc7ColorOrder then maps each palette index to a
 * hardware position.
 */
namespace PririLix.Avocent.Video;

internal static class AvocentDvcPalette
{
    internal const int ColorCount = 128;

    private static readonly byte[] dvc7ColorOrder =
    [
        0, 25, 50, 75, 5, 30, 55, 80, 10, 35, 60, 85, 15, 40, 65, 90,
        1, 26, 51, 76, 6, 31, 56, 81, 11, 36, 61, 86, 16, 41, 66, 91,
        2, 27, 52, 77, 7, 32, 57, 82, 12, 37, 62, 87, 17, 42, 67, 92,
        3, 28, 53, 78, 8, 33, 58, 83, 13, 38, 63, 88, 18, 43, 68, 93,
        100, 101, 102, 103, 105, 106, 107, 108, 110, 111, 112, 113, 115, 116, 117, 118,
        20, 45, 70, 95, 21, 46, 71, 96, 22, 47, 72, 97, 23, 48, 73, 98,
        4, 29, 54, 79, 9, 34, 59, 84, 14, 39, 64, 89, 19, 44, 69, 94,
        120, 121, 122, 123, 104, 109, 114, 119, 24, 49, 74, 99, 124, 125, 126, 127
    ];

    private static readonly uint[] hardwareColors = BuildHardwareColors();

    internal static ReadOnlyMemory<uint> HardwareColors => hardwareColors;

    /// <summary>
    /// Valid only for indexes 0-127; the decoder passes 7-bit values.
    /// </summary>
    internal static uint Lookup(byte index) => hardwareColors[index];

    private static uint[] BuildHardwareColors()
    {
        var byHardwarePosition = new uint[ColorCount];
        byte[] chromaSteps = [0, 70, 127, 191, 255];
        // Position = chroma + lightness + hue, with chroma stepping by 25 and lightness by 5.
        // Position 31 is therefore level 1 in each byte: 0xFF464646.
        for (var chroma = 0; chroma < 125; chroma += 25)
        {
            for (var lightness = 0; lightness < 25; lightness += 5)
            {
                for (var hue = 0; hue < 5; hue++)
                {
                    byHardwarePosition[chroma + lightness + hue] =
                        0xFF000000 | chromaSteps[chroma / 25] | ((uint)chromaSteps[lightness / 5] << 8) | ((uint)chromaSteps[hue] << 16);
                }
            }
        }

        byHardwarePosition[125] = 0xFF5F5F5F;
        byHardwarePosition[126] = 0xFF9F9F9F;
        byHardwarePosition[127] = 0xFFDFDFDF;

        var displayColors = new uint[ColorCount];
        for (var paletteIndex = 0; paletteIndex < ColorCount; paletteIndex++)
        {
            displayColors[paletteIndex] = byHardwarePosition[dvc7ColorOrder[paletteIndex]];
        }

        return displayColors;
    }
}
