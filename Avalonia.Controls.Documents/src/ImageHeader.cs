/*
 * Describes an identified image without decoding it: its pixel size, its container format mapped
 * to an ImageEncodeMode, and whether its pixel type carries alpha. Equality and hashing cover all
 * three values.
 */
using System;
using Avalonia;

internal readonly struct ImageHeader : IEquatable<ImageHeader>
{
    public ImageHeader(PixelSize size, ImageEncodeMode? format, bool hasAlpha)
    {
        Size = size;
        Format = format;
        HasAlpha = hasAlpha;
    }

    public PixelSize Size { get; }

    /// <summary>
    /// Null when the codec did not recognise the container format.
    /// </summary>
    public ImageEncodeMode? Format { get; }

    public bool HasAlpha { get; }

    public bool Equals(ImageHeader other)
    {
        return Size == other.Size && Format == other.Format && HasAlpha == other.HasAlpha;
    }

    public override bool Equals(object? obj)
    {
        return obj is ImageHeader header && Equals(header);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(Size, Format, HasAlpha);
    }

    public static bool operator ==(ImageHeader left, ImageHeader right) => left.Equals(right);

    public static bool operator !=(ImageHeader left, ImageHeader right) => !left.Equals(right);
}
