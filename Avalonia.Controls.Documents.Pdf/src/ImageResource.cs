using System.Buffers;

/// <summary>An embedded image XObject resource.</summary>
internal sealed class ImageResource
{
    /// <summary>Initializes a <see cref="ImageResource"/>.</summary>
    public ImageResource(string name, int width, int height, byte[] data, bool passThrough, byte[]? softMask)
    {
        Name = name;
        Width = width;
        Height = height;
        // The arrays are stored as given, not copied, so later changes to them show up in this
        // resource.
        Data = data;
        PassThrough = passThrough;
        // Null means every pixel is opaque.
        SoftMask = softMask;
    }

    /// <summary>The content-stream resource name, e.g. "Im1".</summary>
    public string Name { get; }

    /// <summary>Image width in pixels.</summary>
    public int Width { get; }

    /// <summary>Image height in pixels.</summary>
    public int Height { get; }

    /// <summary>Raw image data: DCT-encoded bytes when <see cref="PassThrough"/>, else 8-bit RGB bytes row-major
    /// left-to-right top-to-bottom.</summary>
    public byte[] Data { get; }

    /// <summary>Whether <see cref="Data"/> is already an encoded image that a PDF viewer can decode directly (DCTDecode).</summary>
    public bool PassThrough { get; }

    /// <summary>Optional 8-bit alpha plane, row-major; written as an SMask.</summary>
    public byte[]? SoftMask { get; }

}
