using Avalonia;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Draws a text decoration (underline, strikethrough, overline, baseline) under a glyph run, in
/// place of the drawing Avalonia keeps internal. The context's origin is at the run's baseline.
/// </summary>
internal static class TextDecorationRenderer
{
    public static void Draw(TextDecoration decoration, DrawingContext context, GlyphRun glyphRun, TextMetrics textMetrics, IBrush defaultBrush)
    {
        var thickness = decoration.StrokeThickness > 0 && decoration.StrokeThicknessUnit == TextDecorationUnit.Pixel
            ? decoration.StrokeThickness
            : textMetrics.UnderlineThickness * (decoration.StrokeThickness > 0 ? decoration.StrokeThickness : 1);

        var y = decoration.Location switch
        {
            TextDecorationLocation.Underline => textMetrics.UnderlinePosition,
            TextDecorationLocation.Strikethrough => textMetrics.StrikethroughPosition,
            TextDecorationLocation.Overline => textMetrics.Ascent,
            _ => 0,
        };
        y -= decoration.StrokeOffset;

        var pen = new Pen(decoration.Stroke ?? defaultBrush, thickness, lineCap: decoration.StrokeLineCap);
        if (decoration.StrokeDashArray is { Count: > 0 } dashes)
            pen.DashStyle = new DashStyle(dashes, decoration.StrokeDashOffset);

        var width = glyphRun.Bounds.Width;
        context.DrawLine(pen, new Point(0, y), new Point(width, y));
    }
}
