using System;

internal sealed partial class DocxWriter
{
    /// <summary>
    /// The drawing extents of an image in EMUs: its set size, or else its pixel size at 96 per
    /// inch. (0, 0) when neither is known.
    /// </summary>
    private static (long Cx, long Cy) MeasureImageExtents(ReadOnlySpan<byte> encoded, double width, double height)
    {
        var hasWidth = double.IsFinite(width) && width > 0;
        var hasHeight = double.IsFinite(height) && height > 0;
        if ((!hasWidth || !hasHeight) && ImageFormatDetector.TryGetDimensions(encoded, out var pixelWidth, out var pixelHeight) &&
            pixelWidth > 0 && pixelHeight > 0)
        {
            // A single given side keeps the image's aspect ratio.
            if (hasWidth)
            {
                height = width * pixelHeight / pixelWidth;
            }
            else if (hasHeight)
            {
                width = height * pixelWidth / pixelHeight;
            }
            else
            {
                width = pixelWidth;
                height = pixelHeight;
            }

            hasWidth = hasHeight = true;
        }

        return hasWidth && hasHeight
            ? (DocxFormatConverter.ToEmu(width), DocxFormatConverter.ToEmu(height))
            : (0L, 0L);
    }
}
