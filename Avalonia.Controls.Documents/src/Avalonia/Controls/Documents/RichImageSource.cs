using System;
using System.Threading.Tasks;
using Avalonia.Media;
using Avalonia.Media.Imaging;

using Avalonia.Controls.Documents.Imaging;

namespace Avalonia.Controls.Documents;

/// <summary>
/// Where a <see cref="RichImage"/> takes its picture from: encoded bytes, pixels, or a URI loaded later.
/// </summary>
public abstract class RichImageSource
{
    private Task<IImage?>? _resolved;

    /// <summary>
    /// The encoded image (PNG, JPEG, ...), or empty.
    /// </summary>
    public virtual ReadOnlyMemory<byte> EncodedBytes => default;

    /// <summary>
    /// The URI the image is loaded from, or null for an embedded image.
    /// </summary>
    public virtual string? SourceUri => null;

    public virtual string? MimeType => null;

    public virtual bool TryGetPixels(out PixelHolder pixels)
    {
        pixels = default;
        return false;
    }

    /// <summary>
    /// The image's size in pixels when it is known without decoding.
    /// </summary>
    public virtual bool TryGetIntrinsicPixelSize(out int width, out int height)
    {
        if (TryGetPixels(out var pixels) && !pixels.IsEmpty)
        {
            width = pixels.Size.Width;
            height = pixels.Size.Height;
            return true;
        }

        width = height = 0;
        return false;
    }

    /// <summary>
    /// Gets the image, decoding or loading it once.
    /// </summary>
    public Task<IImage?> ResolveAsync() => _resolved ??= ResolveCoreAsync();

    protected abstract Task<IImage?> ResolveCoreAsync();
}
