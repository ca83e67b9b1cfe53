/*
 * Draws a live preview of a PDF annotation (line, arrow, rectangle, ellipse, polygon, star, text
 * box or stamp) between two points. The caller sets a start point and style through the setter
 * methods, then calls SetEndPoint. Render draws nothing until SetEndPoint has been called at least
 * once. Most setters call InvalidateVisual so the preview redraws right away, but SetStartPoint
 * and SetStrokeAndFill do not, so their changes appear on the next redraw. A stamp, once set,
 * takes precedence over the shape type.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Media;

/// <summary>
/// Hit testing is turned off in the constructor, so pointer input passes through this overlay to
/// whatever lies beneath it.
/// </summary>
internal sealed class ShapeAnnotation : Control
{
    private readonly ShapeType _shape;
    private int _polygonSides = 3;
    private int _starPoints = 5;
    private double _innerRadiusRatio = 0.5;
    /// <summary>
    /// Shared shape parameter: the rectangle uses it as a corner-radius fraction, and the polygon
    /// and star builders receive it as well.
    /// </summary>
    private double _weight;
    private double _textHeight;
    private double _angle;
    private Point _start;
    /// <summary>
    /// Despite its name, this holds the second point passed to SetEndPoint, not a midpoint; every
    /// shape treats it as the opposite corner or the endpoint.
    /// </summary>
    private Point _center;
    private bool _hasEnd;
    private IBrush? _backgroundBrush;
    private IPen? _borderPen;
    private string? _stampText;
    private string? _stampSubText;
    private PdfStampStyle _stampStyle;
    private PdfAnnotationColor _stampColor;
    private string? _text;
    private string? _fontName;
    private IBrush? _textBrush;
    private double _textSize;
    private FontWeight _textWeight = FontWeight.Normal;
    private FontStyle _textStyle;
    private TextAlignment _textJustification;
    private double _textPadding;

    public ShapeAnnotation(ShapeType shape)
    {
        _shape = shape;
        IsHitTestVisible = false;
    }

    /// <summary>
    /// A null color leaves the previous pen or brush in place rather than clearing it.
    /// </summary>
    public void SetStrokeAndFill(
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        double strokeWidth)
    {
        if (strokeColor is { } stroke)
        {
            _borderPen = new Pen(
                new SolidColorBrush(Color.FromArgb(stroke.A, stroke.R, stroke.G, stroke.B)),
                strokeWidth);
        }

        if (fillColor is { } fill)
        {
            _backgroundBrush = new SolidColorBrush(Color.FromArgb(fill.A, fill.R, fill.G, fill.B));
        }
    }

    public void SetStartPoint(Point start)
    {
        _start = start;
    }

    public void SetRotation(double angle)
    {
        _angle = angle;
        InvalidateVisual();
    }

    public void SetEndPoint(Point end)
    {
        _center = end;
        _hasEnd = true;
        InvalidateVisual();
    }

    public void SetPolygonSides(int weight)
    {
        _polygonSides = weight;
        InvalidateVisual();
    }

    public void SetStarPoints(int weight)
    {
        _starPoints = weight;
        InvalidateVisual();
    }

    public void SetStarInnerRatio(double ratio)
    {
        _innerRadiusRatio = ratio;
        InvalidateVisual();
    }

    public void SetCornerRadius(double radius)
    {
        _weight = radius;
        InvalidateVisual();
    }

    public void SetTextHeight(double height)
    {
        _textHeight = height;
        InvalidateVisual();
    }

    public void SetTextStyle(
        string text,
        string fontName,
        double textSize,
        FontWeight textWeight,
        FontStyle textStyle,
        TextAlignment textJustification,
        IBrush textBrush,
        double textPadding)
    {
        _text = text;
        _fontName = fontName;
        _textSize = textSize;
        _textWeight = textWeight;
        _textStyle = textStyle;
        _textJustification = textJustification;
        _textBrush = textBrush;
        _textPadding = textPadding;
        InvalidateVisual();
    }

    public void SetStamp(PdfStampStyle style, PdfAnnotationColor color, string text, string subText)
    {
        _stampStyle = style;
        _stampColor = color;
        _stampText = text;
        _stampSubText = subText;
        InvalidateVisual();
    }

    public override void Render(DrawingContext context)
    {
        // Until an end point exists, _center is still its default, so drawing would span from the
        // start to the origin.
        if (!_hasEnd)
        {
            return;
        }

        // A non-null stamp text switches the control to stamp mode whatever _shape is.
        if (_stampText is { } stampText)
        {
            // Normalizing with Min and Abs gives a positive-size box whichever way the user
            // dragged.
            var stampBounds = new Rect(
                Math.Min(_start.X, _center.X),
                Math.Min(_start.Y, _center.Y),
                Math.Abs(_center.X - _start.X),
                Math.Abs(_center.Y - _start.Y));

            using (PushRotation(context, stampBounds.Center))
            {
                StampRenderer.DrawStamp(context, stampBounds, _stampStyle, _stampColor, stampText, _stampSubText);
            }

            return;
        }

        // Shapes other than text have nothing to paint without a pen or brush. Text still draws
        // its dashed guide and its content.
        if (_shape != ShapeType.Text && _borderPen is null && _backgroundBrush is null)
        {
            return;
        }

        // No default branch exists, so an unlisted shape type renders nothing.
        switch (_shape)
        {
            case ShapeType.Line:
                DrawLine(context);
                break;
            case ShapeType.Arrow:
                DrawArrow(context);
                break;
            case ShapeType.Rectangle:
                DrawRectangle(context);
                break;
            case ShapeType.Circle:
                DrawEllipse(context);
                break;
            case ShapeType.Polygon:
                DrawPolygon(context);
                break;
            case ShapeType.Star:
                DrawStar(context);
                break;
            case ShapeType.Text:
                DrawText(context);
                break;
        }
    }

    private void DrawText(DrawingContext context)
    {
        var width = Math.Abs(_center.X - _start.X);
        // A positive _textHeight fixes the box height and anchors its top at the start point, so
        // vertical dragging then only changes the width.
        var height = _textHeight > 0 ? _textHeight : Math.Abs(_center.Y - _start.Y);
        var left = Math.Min(_start.X, _center.X);
        var top = _textHeight > 0 ? _start.Y : Math.Min(_start.Y, _center.Y);
        var bounds = new Rect(left, top, width, height);

        using var _ = PushRotation(context, bounds.Center);

        if (_borderPen is not null || _backgroundBrush is not null)
        {
            // Deflating by half the stroke keeps the border inside the box. For example, a 2-unit
            // pen insets the rectangle by 1 on every side.
            var inset = _borderPen?.Thickness / 2 ?? 0;
            var rect = inset > 0 ? bounds.Deflate(new Thickness(inset)) : bounds;
            context.DrawRectangle(_backgroundBrush, _borderPen, rect);
        }
        else
        {
            // No style yet: preview the text box with a neutral guide so the drawn area is visible.
            var guidePen = new Pen(
                new SolidColorBrush(Color.FromArgb(160, 80, 80, 80)), 1.0, new DashStyle([4, 3], 0));
            context.DrawRectangle(null, guidePen, bounds);
        }

        if (string.IsNullOrEmpty(_text) || _textBrush is null || _textSize <= 0)
        {
            return;
        }

        // Padding applies on both sides. For example, a width of 100 with padding 4 leaves 92 for
        // wrapping, and a width at or below 8 skips the text.
        var maxTextWidth = bounds.Width - 2 * _textPadding;
        if (maxTextWidth <= 0)
        {
            return;
        }

        // When no font name is set, Helvetica is used.
        var typeface = new Typeface(_fontName ?? "Helvetica", _textStyle, _textWeight);
        var formatted = new FormattedText(
            _text,
            System.Globalization.CultureInfo.CurrentCulture,
            FlowDirection.LeftToRight,
            typeface,
            _textSize,
            _textBrush)
        {
            MaxTextWidth = maxTextWidth,
            TextAlignment = _textJustification
        };

        // Clipping to the box cuts off wrapped lines that overflow its height.
        using (context.PushClip(bounds))
        {
            context.DrawText(formatted, new Point(bounds.X + _textPadding, bounds.Y + _textPadding));
        }
    }

    /// <summary>
    /// Lines and arrows ignore _angle, because their two endpoints already fix their direction.
    /// </summary>
    private void DrawLine(DrawingContext context)
    {
        if (_borderPen is null)
        {
            return;
        }

        context.DrawLine(_borderPen, _start, _center);
    }

    private void DrawArrow(DrawingContext context)
    {
        if (_borderPen is null)
        {
            return;
        }

        var deltaX = _center.X - _start.X;
        var deltaY = _center.Y - _start.Y;
        var length = Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        // A drag shorter than one unit is skipped, which also avoids dividing by a near-zero
        // length when forming the unit vector.
        if (length < 1)
        {
            return;
        }

        // The head scales with the stroke. For example, a 2-unit pen gives a head 10 long and 12
        // wide at its base.
        var headLength = _borderPen.Thickness * 5;
        var headHalfWidth = _borderPen.Thickness * 3;
        var ux = deltaX / length;
        var uy = deltaY / length;
        // Rotating the unit direction by 90 degrees gives the axis along which the head's base
        // corners are spread.
        var perpX = -uy;
        var perpY = ux;
        var headBaseX = _center.X - ux * headLength;
        var headBaseY = _center.Y - uy * headLength;

        // The shaft stops one unit past the head base, inside the triangle, so the thick line ends
        // under the filled head instead of poking out at the tip.
        context.DrawLine(
            _borderPen,
            _start,
            new Point(headBaseX + ux, headBaseY + uy));

        var left = new Point(
            headBaseX + perpX * headHalfWidth,
            headBaseY + perpY * headHalfWidth);
        var right = new Point(
            headBaseX - perpX * headHalfWidth,
            headBaseY - perpY * headHalfWidth);

        var headGeometry = new StreamGeometry();
        using (var streamContext = headGeometry.Open())
        {
            streamContext.BeginFigure(_center, true);
            streamContext.LineTo(left, true);
            streamContext.LineTo(right, true);
            streamContext.EndFigure(true);
        }

        // The head is filled with the stroke's brush and drawn without an outline, so it matches
        // the shaft color.
        var fill = _borderPen.Brush;
        context.DrawGeometry(fill, null, headGeometry);
    }

    private void DrawRectangle(DrawingContext context)
    {
        var bounds = new Rect(
            Math.Min(_start.X, _center.X),
            Math.Min(_start.Y, _center.Y),
            Math.Abs(_center.X - _start.X),
            Math.Abs(_center.Y - _start.Y));

        using var _ = PushRotation(context, bounds.Center);

        if (_weight > 0)
        {
            // The radius is a fraction of half the shorter side. For example, a weight of 0.5 on a
            // 100 by 40 box gives 0.5 × 40 / 2 = 10.
            var radius = _weight * Math.Min(bounds.Width, bounds.Height) / 2;
            context.DrawRectangle(
                _backgroundBrush,
                _borderPen,
                bounds,
                radius,
                radius);
            return;
        }

        context.DrawRectangle(_backgroundBrush, _borderPen, bounds);
    }

    private void DrawEllipse(DrawingContext context)
    {
        var bounds = new Rect(
            Math.Min(_start.X, _center.X),
            Math.Min(_start.Y, _center.Y),
            Math.Abs(_center.X - _start.X),
            Math.Abs(_center.Y - _start.Y));

        var geometry = new EllipseGeometry(bounds);

        using var _ = PushRotation(context, bounds.Center);
        context.DrawGeometry(_backgroundBrush, _borderPen, geometry);
    }

    private void DrawPolygon(DrawingContext context)
    {
        // The polygon is built through the star helper with the side count. The rotation is passed
        // into the geometry instead of being pushed as a transform.
        var geometry = ShapeGeometry.CreateStar(
            new Rect(
                Math.Min(_start.X, _center.X),
                Math.Min(_start.Y, _center.Y),
                Math.Abs(_center.X - _start.X),
                Math.Abs(_center.Y - _start.Y)),
            _polygonSides,
            _weight,
            _angle);

        context.DrawGeometry(_backgroundBrush, _borderPen, geometry);
    }

    private void DrawStar(DrawingContext context)
    {
        // The star's point count, inner ratio, _weight and angle all go to the geometry builder,
        // so no PushRotation is applied here.
        var geometry = ShapeGeometry.CreateRoundedStar(
            new Rect(
                Math.Min(_start.X, _center.X),
                Math.Min(_start.Y, _center.Y),
                Math.Abs(_center.X - _start.X),
                Math.Abs(_center.Y - _start.Y)),
            _starPoints,
            _innerRadiusRatio,
            _weight,
            _angle);

        context.DrawGeometry(_backgroundBrush, _borderPen, geometry);
    }

    /// <summary>
    /// Returns null for angles below 0.001, and a using statement on null does nothing, so callers
    /// can always wrap drawing in it.
    /// </summary>
    private IDisposable? PushRotation(DrawingContext context, Point center)
    {
        if (Math.Abs(_angle) < 0.001)
        {
            return null;
        }

        // Translating the center to the origin, rotating, then translating back turns the drawing
        // about the given center. Matrix.CreateRotation takes radians.
        return context.PushTransform(
            Matrix.CreateTranslation(-center.X, -center.Y)
            * Matrix.CreateRotation(_angle)
            * Matrix.CreateTranslation(center.X, center.Y));
    }
}
