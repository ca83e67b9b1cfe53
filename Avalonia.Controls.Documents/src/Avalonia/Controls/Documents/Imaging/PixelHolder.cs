/*
 * Holds a decoded image as a raw byte array with its size, row stride, pixel format, alpha format
 * and DPI, so pixels can move between the codec and the bitmap code. Lock pins the array and wraps
 * it as a framebuffer whose disposal unpins it. Equality compares the array by reference plus
 * every metadata value, so two holders with equal bytes in different arrays are unequal.
 */
using System;
using System.Runtime.InteropServices;
using Avalonia.Platform;

namespace Avalonia.Controls.Documents.Imaging;

public readonly struct PixelHolder(
    byte[] pixels,
    PixelSize size,
    int stride,
    PixelFormat format,
    AlphaFormat alphaFormat,
    Vector dpi) : IEquatable<PixelHolder>
{
    private readonly byte[] _data = pixels ?? throw new ArgumentNullException(nameof(pixels));

    public ReadOnlyMemory<byte> Pixels => _data;

    public PixelSize Size { get; } = size;

    public int Stride { get; } = stride;

    public PixelFormat Format { get; } = format;

    public AlphaFormat AlphaFormat { get; } = alphaFormat;

    public Vector Dpi { get; } = dpi;

    /// <summary>
    /// A default holder skips the primary constructor and so has a null array; that counts as
    /// empty, as does any zero or negative dimension.
    /// </summary>
    public bool IsEmpty => _data is null || _data.Length == 0 || Size.Width <= 0 || Size.Height <= 0;

    public ILockedFramebuffer Lock()
    {
        if (_data is null)
        {
            throw new InvalidOperationException("An empty PixelHolder cannot be locked.");
        }

        // Pinning stops the GC from moving the array while its address is in use. handle.Free is
        // passed as the framebuffer's dispose action, so callers must dispose the result to
        // release the pin.
        var handle = GCHandle.Alloc(_data, GCHandleType.Pinned);

        return new LockedFramebuffer(handle.AddrOfPinnedObject(), Size, Stride, Dpi, Format, AlphaFormat, handle.Free);
    }

    public bool Equals(PixelHolder other)
    {
        return _data == other._data && Size == other.Size && Stride == other.Stride && Format == other.Format &&
            AlphaFormat == other.AlphaFormat && Dpi == other.Dpi;
    }

    public override bool Equals(object? obj)
    {
        return obj is PixelHolder pixelHolder && Equals(pixelHolder);
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(_data, Size, Stride, Format, AlphaFormat, Dpi);
    }

    public static bool operator ==(PixelHolder left, PixelHolder right) => left.Equals(right);

    public static bool operator !=(PixelHolder left, PixelHolder right) => !left.Equals(right);
}
