using System.Threading;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Media.Imaging;

namespace Avalonia.Controls.Pdf.Core;

/// <summary>
/// Extended PDF adapter interface for bitmap-based backends.
/// </summary>
public interface IPdfAdapterWithBitmapRendering : IPdfAdapter
{
    /// <summary>
    /// Renders a page to an Avalonia bitmap.
    /// </summary>
    /// <param name="page">The page to render.</param>
    /// <param name="scale">The scale factor for rendering.</param>
    /// <param name="dpiScale">The DPI scale factor for high-DPI displays.</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the rendered bitmap.</returns>
    Task<Bitmap> RenderPageAsync(IPdfPage page, double scale, double dpiScale = 1.0, CancellationToken cancellationToken = default);

    /// <summary>
    /// Renders a specific region of a page to an Avalonia bitmap.
    /// </summary>
    /// <param name="page">The page to render.</param>
    /// <param name="scale">The scale factor for rendering.</param>
    /// <param name="region">The region to render (in page coordinates).</param>
    /// <param name="cancellationToken">Token to cancel the operation.</param>
    /// <returns>A task that returns the rendered bitmap.</returns>
    Task<Bitmap> RenderPageRegionAsync(IPdfPage page, double scale, Rect region, CancellationToken cancellationToken = default);
}
