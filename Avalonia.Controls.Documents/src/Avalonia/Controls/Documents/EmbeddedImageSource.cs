using System;
using System.Threading.Tasks;
using Avalonia.Media;

using Avalonia.Controls.Documents.Imaging;

namespace Avalonia.Controls.Documents;

/// <summary>
/// An image held as its encoded bytes.
/// </summary>
public sealed class EmbeddedImageSource(ReadOnlyMemory<byte> data, string? mimeType) : RichImageSource
{
    public override ReadOnlyMemory<byte> EncodedBytes => data;

    public override string? MimeType => mimeType;

    public override bool TryGetPixels(out PixelHolder pixels) => ImageCodecProvider.Codec.TryDecode(data, out pixels);

    public override bool TryGetIntrinsicPixelSize(out int width, out int height)
    {
        if (ImageFormatDetector.TryGetDimensions(data.Span, out width, out height))
            return true;
        return base.TryGetIntrinsicPixelSize(out width, out height);
    }

    protected override Task<IImage?> ResolveCoreAsync() =>
        Task.FromResult<IImage?>(TryGetPixels(out var pixels) ? BitmapFactory.ToBitmap(pixels) : null);
}
