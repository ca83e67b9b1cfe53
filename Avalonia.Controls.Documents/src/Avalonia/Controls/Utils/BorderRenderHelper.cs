using Avalonia.Media;

namespace Avalonia.Controls.Utils;

/// <summary>
/// Local equivalent of Avalonia's internal border painter: fills the background and strokes the
/// border of a box, with rounded corners when a radius is set.
/// </summary>
internal sealed class BorderRenderHelper
{
    public void Render(DrawingContext context, Size finalSize, Thickness borderThickness, CornerRadius cornerRadius,
        BackgroundSizing backgroundSizing, IBrush? background, IBrush? borderBrush, BoxShadows boxShadows)
    {
        var bounds = new Rect(finalSize);
        var radius = cornerRadius.TopLeft;

        if (background is not null)
        {
            var fill = backgroundSizing == BackgroundSizing.InnerBorderEdge ? bounds.Deflate(borderThickness) : bounds;
            context.DrawRectangle(background, null, new RoundedRect(fill, cornerRadius), boxShadows);
        }

        if (borderBrush is null || borderThickness == default)
            return;

        if (borderThickness.IsUniform)
        {
            var half = borderThickness.Left / 2;
            context.DrawRectangle(null, new Pen(borderBrush, borderThickness.Left), bounds.Deflate(half), radius, radius);
            return;
        }

        // Uneven sides: each side is filled as its own strip.
        if (borderThickness.Top > 0)
            context.FillRectangle(borderBrush, new Rect(0, 0, bounds.Width, borderThickness.Top));
        if (borderThickness.Bottom > 0)
            context.FillRectangle(borderBrush, new Rect(0, bounds.Height - borderThickness.Bottom, bounds.Width, borderThickness.Bottom));
        if (borderThickness.Left > 0)
            context.FillRectangle(borderBrush, new Rect(0, 0, borderThickness.Left, bounds.Height));
        if (borderThickness.Right > 0)
            context.FillRectangle(borderBrush, new Rect(bounds.Width - borderThickness.Right, 0, borderThickness.Right, bounds.Height));
    }
}
