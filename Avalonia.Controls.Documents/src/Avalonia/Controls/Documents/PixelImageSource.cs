using System.Threading.Tasks;
using Avalonia.Media;

using Avalonia.Controls.Documents.Imaging;

namespace Avalonia.Controls.Documents;

/// <summary>
/// An image held as decoded pixels.
/// </summary>
public sealed class PixelImageSource(PixelHolder pixels) : RichImageSource
{
    public override bool TryGetPixels(out PixelHolder result)
    {
        result = pixels;
        return !pixels.IsEmpty;
    }

    protected override Task<IImage?> ResolveCoreAsync() =>
        Task.FromResult<IImage?>(pixels.IsEmpty ? null : BitmapFactory.ToBitmap(pixels));
}
