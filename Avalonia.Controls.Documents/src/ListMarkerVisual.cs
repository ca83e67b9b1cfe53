/*
 * A non-interactive control that draws one list marker from either a text layout or a
 * ListMarkerShape, and never from both. SetTextLayout and SetShape each replace the other kind of
 * content, dispose of any previous layout and invalidate measure. MarkerWidth and Baseline let the
 * item node align the marker with the item's text.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// Draws a list marker, either as text or as a shape.
/// </summary>
internal class ListMarkerVisual : Control
{
    private TextLayout? _textLayout;
    private ListMarkerShape? _shape;

    public ListMarkerVisual()
    {
        // Layout rounding is off so that fractional shape sizes, such as a 4.8 diameter, are kept
        // exactly.
        IsHitTestVisible = false;
        UseLayoutRounding = false;
    }

    internal bool HasContent => _textLayout != null || _shape.HasValue;

    internal double MarkerWidth
    {
        get
        {
            if (_shape is { } shape)
            {
                return shape.Diameter;
            }

            if (_textLayout != null)
            {
                // Trailing overhang is subtracted so that right-aligned text markers end at their
                // ink, not at their advance width.
                return _textLayout.Width - _textLayout.OverhangTrailing;
            }

            return 0;
        }
    }

    internal double LeadingOverhang
    {
        get
        {
            if (!_shape.HasValue)
            {
                return _textLayout?.OverhangLeading ?? 0;
            }

            return 0;
        }
    }

    internal double Baseline
    {
        get
        {
            if (_shape is { } shape)
            {
                return shape.BaselineOffset;
            }

            var textLines = _textLayout?.TextLines;

            if (textLines == null || textLines.Count <= 0)
            {
                return 0;
            }

            return textLines[0].Baseline;
        }
    }

    internal TextLayout? TextLayout => _textLayout;

    internal ListMarkerShape? Shape => _shape;

    internal void SetTextLayout(TextLayout? textLayout)
    {
        // Setting the same layout again is a no-op only while no shape is present. Passing null
        // when a shape is set still clears the shape.
        if (ReferenceEquals(_textLayout, textLayout) && !_shape.HasValue)
        {
            return;
        }

        // The visual owns its text layout and disposes of the old one when replacing it.
        _textLayout?.Dispose();
        _textLayout = textLayout;
        _shape = null;
        InvalidateMeasure();
    }

    internal void SetShape(ListMarkerShape shape)
    {
        // Record struct equality compares every field, so any change in size, stroke, brush or
        // baseline causes a redraw.
        if (_shape == shape && _textLayout == null)
        {
            return;
        }

        _textLayout?.Dispose();
        _textLayout = null;
        _shape = shape;
        InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        if (_shape is { } shape)
        {
            return new Size(shape.Diameter, shape.Diameter);
        }

        if (_textLayout == null)
        {
            return default;
        }

        return new Size(_textLayout.Width, _textLayout.Height);
    }

    public override void Render(DrawingContext context)
    {
        if (_shape is { } shape)
        {
            DrawShape(context, shape);
            return;
        }

        _textLayout?.Draw(context, default);
    }

    private static void DrawShape(DrawingContext context, ListMarkerShape shape)
    {
        var diameter = shape.Diameter;
        var center = new Point(diameter * 0.5, diameter * 0.5);

        switch (shape.Kind)
        {
            case ListMarkerShapeKind.Disc:
                context.DrawEllipse(shape.Brush, null, center, diameter * 0.5, diameter * 0.5);
                return;
            case ListMarkerShapeKind.Circle:
            {
                var pen = new Pen(shape.Brush, shape.StrokeThickness);
                // The radius is reduced by half the stroke so that the stroke stays inside the
                // diameter box, for example (4.8 − 0.75) / 2 = 2.025.
                var radius = System.Math.Max(0, (diameter - shape.StrokeThickness) * 0.5);
                context.DrawEllipse(null, pen, center, radius, radius);
                return;
            }
            case ListMarkerShapeKind.Square:
                context.DrawRectangle(shape.Brush, null, new Rect(0, 0, diameter, diameter));
                return;
            case ListMarkerShapeKind.Box:
            {
                var pen = new Pen(shape.Brush, shape.StrokeThickness);
                // The box outline is inset by half the stroke for the same reason, keeping it
                // within 0..diameter.
                var inset = shape.StrokeThickness * 0.5;
                var side = System.Math.Max(0, diameter - shape.StrokeThickness);
                context.DrawRectangle(null, pen, new Rect(inset, inset, side, side));
                return;
            }
            default:
                return;
        }
    }
}
