/*
 * Draws a page's annotations as a non-interactive layer over the page view. Render walks the
 * Annotations list, skips the entry whose AnnotationIndex equals HiddenIndex, and sends each
 * recognised type code to its own Render method. Each of these maps page-space bounds to screen
 * pixels through PageToDevicePoint at the current Zoom and builds pens whose width scales with
 * that zoom. All of them except lines draw inside an optional rotation about the shape's centre.
 * Every setter and hover call invalidates the visual, so the host only assigns state and the next
 * render uses it.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

internal sealed partial class AnnotationOverlay : Control
{
    private IReadOnlyList<AnnotationInfo>? items;
    private PdfiumPage? page;
    private double scale;
    /// <summary>
    /// Screen-space rect from SetHover. It replaces the stored bounds of the free-text item whose
    /// AnnotationIndex equals liveRectIndex; -1 means no item uses it.
    /// </summary>
    private Rect liveRect;
    private int liveRectIndex = -1;
    /// <summary>
    /// Both hidden indices are compared with AnnotationInfo.AnnotationIndex, not with the item's
    /// position in the list.
    /// </summary>
    private int hiddenIndex = -1;
    private int hiddenTextIndex = -1;

    public AnnotationOverlay()
    {
        // Pure decoration — pointer events fall through so the host retains full editing input.
        IsHitTestVisible = false;
    }

    /// <summary>
    /// Each setter invalidates on every assignment, even when the value is unchanged.
    /// </summary>
    internal PdfiumPage? Page
    {
        get => page;
        set { page = value; InvalidateVisual(); }
    }

    internal double Zoom
    {
        get => scale;
        set { scale = value; InvalidateVisual(); }
    }

    internal IReadOnlyList<AnnotationInfo>? Annotations
    {
        get => items;
        set { items = value; InvalidateVisual(); }
    }

    /// <summary>Index of the annotation that is not drawn; -1 for none.</summary>
    internal int HiddenIndex
    {
        get => hiddenIndex;
        set { hiddenIndex = value; InvalidateVisual(); }
    }

    /// <summary>Index of the annotation whose text is not drawn; -1 for none.</summary>
    internal int HiddenTextIndex
    {
        get => hiddenTextIndex;
        set { hiddenTextIndex = value; InvalidateVisual(); }
    }

    /// <summary>
    /// The free-text item with this index is drawn at templateScreenRect instead of its stored
    /// bounds until ClearHover runs.
    /// </summary>
    internal void SetHover(int index, Rect templateScreenRect)
    {
        liveRectIndex = index;
        liveRect = templateScreenRect;
        InvalidateVisual();
    }

    /// <summary>
    /// Only the index is reset; liveRect keeps its old value but is ignored while the index is -1.
    /// </summary>
    internal void ClearHover()
    {
        liveRectIndex = -1;
        InvalidateVisual();
    }

    public override void Render(DrawingContext dc)
    {
        // The Render methods below use page without a null check, so they rely on this guard. A
        // zero or negative zoom would produce empty or inverted rects, so nothing is drawn in that
        // case.
        if (items == null || page == null || scale <= 0)
        {
            return;
        }

        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            if (item.AnnotationIndex == hiddenIndex)
            {
                continue;
            }
            // Type codes not listed here are skipped silently.
            switch (item.AnnotationType)
            {
                case OperationCode.Code4:
                    RenderLine(dc, item);
                    break;
                case OperationCode.Code5:
                    RenderRectangle(dc, item);
                    break;
                case OperationCode.Code6:
                    RenderEllipse(dc, item);
                    break;
                case OperationCode.Code7:
                    RenderPolygon(dc, item);
                    break;
                case OperationCode.Code15:
                    RenderInk(dc, item);
                    break;
                case OperationCode.Code3:
                    RenderFreeText(dc, item);
                    break;
                case OperationCode.Code13:
                    // Code13 items without a StampLabel are not drawn at all, even if they have
                    // Contents.
                    if (item.StampLabel != null)
                    {
                        RenderStamp(dc, item);
                    }
                    break;
            }
        }
    }

    /// <summary>Draws a stamp annotation, coloured by its stroke or fill color (red when neither is set).</summary>
    private void RenderStamp(DrawingContext dc, AnnotationInfo item)
    {
        var (x0, y0) = page.PageToDevicePoint(item.Bounds.Left, item.Bounds.Top, scale);
        var (x1, y1) = page.PageToDevicePoint(item.Bounds.Right, item.Bounds.Bottom, scale);
        // Min and Abs give a valid rect whichever way the mapping orders the two corners.
        var screenRect = new Rect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Abs(x1 - x0), Math.Abs(y1 - y0));
        var stroke = item.Color ?? item.InteriorColor ?? new PdfAnnotationColor(200, 30, 30, 255);
        using (ApplyRotation(dc, screenRect.Center, item.Rotation))
        {
            // Contents takes priority over StampLabel as the stamp's text.
            StampRenderer.DrawStamp(dc, screenRect, item.StampStyle, stroke, item.Contents ?? item.StampLabel ?? string.Empty, item.StampDetail);
        }
    }

    private void RenderRectangle(DrawingContext dc, AnnotationInfo item)
    {
        Pen? pen = CreatePen(item.Color, item.BorderWidth ?? 2f, PenLineCap.Flat, PenLineJoin.Miter);
        IBrush? brush = CreateBrush(item.InteriorColor);
        // A null colour yields no pen or no brush; the shape is skipped only when it has neither
        // stroke nor fill.
        if (pen == null && brush == null)
        {
            return;
        }
        // Shift the visible stroke inward by half its width so it matches the committed appearance stream's stroke band.
        var strokeWidth = item.BorderWidth ?? 2f;
        // The inset is in page units, while the pen is BorderWidth × scale on screen. For example,
        // BorderWidth 4 moves bounds 100..200 to 102..198 before mapping.
        var insetPt = strokeWidth / 2f;
        var innerLeft = (float)item.Bounds.Left + insetPt;
        var innerBottom = (float)item.Bounds.Bottom + insetPt;
        var innerRight = (float)item.Bounds.Right - insetPt;
        var innerTop = (float)item.Bounds.Top - insetPt;
        var (ix0, iy0) = page.PageToDevicePoint(innerLeft, innerTop, scale);
        var (ix1, iy1) = page.PageToDevicePoint(innerRight, innerBottom, scale);
        var innerRect = new Rect(Math.Min(ix0, ix1), Math.Min(iy0, iy1), Math.Abs(ix1 - ix0), Math.Abs(iy1 - iy0));
        using (ApplyRotation(dc, innerRect.Center, item.Rotation))
        {
            if (item.CornerRadius > 0)
            {
                // CornerRadius acts as a fraction of half the shorter side. For example, 0.5 on an
                // 80×40 rect gives r = 0.5 × 40 / 2 = 10, and 1 fully rounds the short ends.
                var r = item.CornerRadius * Math.Min(innerRect.Width, innerRect.Height) / 2.0;
                dc.DrawRectangle(brush, pen, innerRect, r, r);
            }
            else
            {
                dc.DrawRectangle(brush, pen, innerRect);
            }

            // The text is drawn inside the rotation scope, so it turns with the shape.
            RenderTextContents(dc, item, innerRect);
        }
    }

    private void RenderLine(DrawingContext dc, AnnotationInfo item)
    {
        Pen? pen = CreatePen(item.Color, item.BorderWidth ?? 2f, PenLineCap.Flat, PenLineJoin.Miter);
        if (pen == null)
        {
            return;
        }
        Point start;
        Point end;
        // LineStart and LineEnd carry points in Width and Height as X and Y. Without both of them,
        // the line runs along the bounds' diagonal from the Left/Top corner to the Right/Bottom
        // corner.
        if (item.LineStart is { } s && item.LineEnd is { } e)
        {
            var (sx, sy) = page.PageToDevicePoint(s.Width, s.Height, scale);
            var (ex, ey) = page.PageToDevicePoint(e.Width, e.Height, scale);
            start = new Point(sx, sy);
            end = new Point(ex, ey);
        }
        else
        {
            var (x0, y0) = page.PageToDevicePoint(item.Bounds.Left, item.Bounds.Top, scale);
            var (x1, y1) = page.PageToDevicePoint(item.Bounds.Right, item.Bounds.Bottom, scale);
            start = new Point(x0, y0);
            end = new Point(x1, y1);
        }
        dc.DrawLine(pen, start, end);
        if (item.HasArrowHead)
        {
            // Only the end point gets a head, and no anchor is passed, so the head follows the
            // start→end direction.
            DrawArrowhead(dc, pen, start, end);
        }
    }

    /// <summary>Draws a filled triangle arrowhead at <paramref name="end"/> pointing along the <paramref name="start"/>→<paramref name="end"/> direction.
    /// Arrow length is ~5× the stroke thickness and width is ~3× thickness which produces a small barbed head that scales
    /// with the line's thickness.</summary>
    private static void DrawArrowhead(DrawingContext dc, Pen pen, Point start, Point end, Point? anchor = null)
    {
        var firstPt = anchor ?? start;
        var dx = end.X - firstPt.X;
        var dy = end.Y - firstPt.Y;
        var length = Math.Sqrt(dx * dx + dy * dy);
        // Lines shorter than one pixel get no head; this also keeps the division by length below
        // away from zero.
        if (length < 1.0)
        {
            return;
        }
        var arrowLength = pen.Thickness * 5.0;
        var arrowWidth = pen.Thickness * 3.0;
        // Worked example with start (0,0), end (100,0) and thickness 2: the unit direction is
        // (1,0) and the normal is (0,1). The base is (90,0) and the corners are (90,6) and
        // (90,-6), so the head is 10 long and 12 wide.
        var ux = dx / length;
        var uy = dy / length;
        var nx = -uy;
        var ny = ux;

        // Base anchored arrowLength behind the tip along the line direction.
        var baseX = end.X - ux * arrowLength;
        var baseY = end.Y - uy * arrowLength;
        var left = new Point(baseX + nx * arrowWidth, baseY + ny * arrowWidth);
        var right = new Point(baseX - nx * arrowWidth, baseY - ny * arrowWidth);
        var geometry = new StreamGeometry();
        using (var ctx = geometry.Open())
        {
            ctx.BeginFigure(end, isFilled: true);
            ctx.LineTo(left, isStroked: true);
            ctx.LineTo(right, isStroked: true);
            ctx.EndFigure(isClosed: true);
        }
        // The head is filled with the pen's brush and has no outline.
        dc.DrawGeometry(pen.Brush, null, geometry);
    }

    private void RenderEllipse(DrawingContext dc, AnnotationInfo item)
    {
        Pen? pen = CreatePen(item.Color, item.BorderWidth ?? 2f, PenLineCap.Flat, PenLineJoin.Miter);
        IBrush? brush = CreateBrush(item.InteriorColor);
        if (pen == null && brush == null)
        {
            return;
        }
        // Same half-stroke inset as rectangles, so the ellipse outline stays inside the stored
        // bounds.
        var inset = (item.BorderWidth ?? 2f) / 2f;
        var left = (float)item.Bounds.Left + inset;
        var bottom = (float)item.Bounds.Bottom + inset;
        var right = (float)item.Bounds.Right - inset;
        var top = (float)item.Bounds.Top - inset;
        var (x0, y0) = page.PageToDevicePoint(left, top, scale);
        var (x1, y1) = page.PageToDevicePoint(right, bottom, scale);
        var screenRect = new Rect(Math.Min(x0, x1), Math.Min(y0, y1), Math.Abs(x1 - x0), Math.Abs(y1 - y0));
        var ellipse = new EllipseGeometry(screenRect);
        using (ApplyRotation(dc, screenRect.Center, item.Rotation))
        {
            dc.DrawGeometry(brush, pen, ellipse);

            // Text is inset slightly from the ellipse so it reads inside the visible area.
            var textRect = screenRect.Deflate(new Thickness(screenRect.Width * 0.15, screenRect.Height * 0.15));
            RenderTextContents(dc, item, textRect);
        }
    }

    // Explicit vertices are drawn as a closed path; otherwise a star or regular shape
    // is inscribed in the annotation bounds.
    private void RenderPolygon(DrawingContext dc, AnnotationInfo item)
    {
        Pen? pen = CreatePen(item.Color, item.BorderWidth ?? 2f, PenLineCap.Flat, PenLineJoin.Miter);
        IBrush? brush = CreateBrush(item.InteriorColor);
        if (pen == null && brush == null)
        {
            return;
        }
        var inset = (item.BorderWidth ?? 2f) / 2f;
        var left = (float)item.Bounds.Left + inset;
        var bottom = (float)item.Bounds.Bottom + inset;
        var right = (float)item.Bounds.Right - inset;
        var top = (float)item.Bounds.Top - inset;
        var (ox0, oy0) = page.PageToDevicePoint(left, top, scale);
        var (ox1, oy1) = page.PageToDevicePoint(right, bottom, scale);
        var screenRect = new Rect(Math.Min(ox0, ox1), Math.Min(oy0, oy1), Math.Abs(ox1 - ox0), Math.Abs(oy1 - oy0));

        var vertices = item.Vertices;
        StreamGeometry geometry;
        // At least three explicit vertices are needed to form an area; with fewer, the shape is
        // generated from the bounds instead.
        if (vertices != null && vertices.Count >= 3)
        {
            geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                var (x0, y0) = page.PageToDevicePoint(vertices[0].Width, vertices[0].Height, scale);
                // The figure is filled only when a brush exists, so stroke-only polygons stay
                // hollow.
                ctx.BeginFigure(new Point(x0, y0), isFilled: brush != null);
                for (int i = 1; i < vertices.Count; i++)
                {
                    var (x, y) = page.PageToDevicePoint(vertices[i].Width, vertices[i].Height, scale);
                    ctx.LineTo(new Point(x, y), isStroked: true);
                }
                ctx.EndFigure(isClosed: true);
            }
        }
        else if (item.IsStar)
        {
            // Sides defaults to 5 for stars and to 3 otherwise.
            geometry = ShapeGeometry.CreateRoundedStar(screenRect, item.Sides ?? 5, item.InnerRatio, item.CornerRadius, 0d);
        }
        else
        {
            geometry = ShapeGeometry.CreateStar(screenRect, item.Sides ?? 3, item.CornerRadius, 0d);
        }
        // The rotation pivots on the inset bounds' centre, even when explicit vertices define the
        // shape.
        using (ApplyRotation(dc, screenRect.Center, item.Rotation))
        {
            dc.DrawGeometry(brush, pen, geometry);
            var textRect = screenRect.Deflate(new Thickness(screenRect.Width * 0.15, screenRect.Height * 0.15));
            RenderTextContents(dc, item, textRect);
        }
    }

    /// <summary>
    /// Returns null for rotations under 0.001; a using over null is allowed and disposes nothing.
    /// The matrix moves origin to (0,0), rotates by rotation radians, then moves back, so the shape
    /// turns about its own centre.
    /// </summary>
    private static IDisposable? ApplyRotation(DrawingContext dc, Point origin, double rotation)
    {
        if (Math.Abs(rotation) < 0.001)
        {
            return null;
        }
        return dc.PushTransform(Matrix.CreateTranslation(-origin.X, -origin.Y) * Matrix.CreateRotation(rotation) * Matrix.CreateTranslation(origin.X, origin.Y));
    }

    private void RenderFreeText(DrawingContext dc, AnnotationInfo item)
    {
        Rect screenRect;
        // While the item is hovered, the box and text follow the host-supplied rect rather than
        // the stored bounds.
        if (liveRectIndex == item.AnnotationIndex)
        {
            screenRect = liveRect;
        }
        else
        {
            var (sx0, sy0) = page.PageToDevicePoint(item.Bounds.Left, item.Bounds.Top, scale);
            var (sx1, sy1) = page.PageToDevicePoint(item.Bounds.Right, item.Bounds.Bottom, scale);
            screenRect = new Rect(Math.Min(sx0, sx1), Math.Min(sy0, sy1), Math.Abs(sx1 - sx0), Math.Abs(sy1 - sy0));
        }
        using (ApplyRotation(dc, screenRect.Center, item.Rotation))
        {
            // Border width counts only when a stroke colour exists. Unlike the shapes, a missing
            // BorderWidth means 0 here.
            var borderWidthScreen = item.Color.HasValue ? (item.BorderWidth ?? 0f) * scale : 0d;
            var halfBorder = borderWidthScreen / 2.0;
            var borderPen = CreatePen(item.Color, item.BorderWidth ?? 0f, PenLineCap.Flat, PenLineJoin.Miter);
            var fill = CreateBrush(item.InteriorColor);
            if (borderPen != null || fill != null)
            {
                // Deflating by half the border keeps the stroke band inside screenRect.
                var drawRect = halfBorder > 0 ? screenRect.Deflate(new Thickness(halfBorder)) : screenRect;
                dc.DrawRectangle(fill, borderPen, drawRect);
            }
            // HiddenTextIndex suppresses only the text; the box and fill above are still drawn.
            if (item.AnnotationIndex == hiddenTextIndex)
            {
                return;
            }
            if (string.IsNullOrEmpty(item.Contents) || item.FontSize <= 0)
            {
                return;
            }
            // Padding is 5 page units plus the full border. For example, at scale 2 with border 1,
            // the border is 2 px and the padding is 12 px.
            var padding = 5.0 * scale + borderWidthScreen;
            var inner = screenRect.Deflate(new Thickness(padding));
            if (inner.Width <= 0 || inner.Height <= 0)
            {
                return;
            }
            var fontWeight = item.FontStyle.HasFlag(FontAttributes.Bold)
                ? FontWeight.Bold : FontWeight.Normal;
            var fontStyle = item.FontStyle.HasFlag(FontAttributes.Italic)
                ? FontStyle.Italic : FontStyle.Normal;
            var typeface = new Typeface(item.FontName ?? "Helvetica", fontStyle, fontWeight);
            var textColor = item.TextColor ?? new PdfAnnotationColor(0, 0, 0, 255);
            var textBrush = new SolidColorBrush(Color.FromArgb(textColor.A, textColor.R, textColor.G, textColor.B));
            var fontSizeScreen = item.FontSize * scale;
            var alignment = item.TextAlignment switch
            {
                TextAnnotationAlignment.Center    => TextAlignment.Center,
                TextAnnotationAlignment.Right     => TextAlignment.Right,
                TextAnnotationAlignment.Justified => TextAlignment.Justify,
                _                                 => TextAlignment.Left,
            };
            var formatted = new FormattedText(item.Contents, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSizeScreen, textBrush)
            {
                MaxTextWidth = inner.Width,
                TextAlignment = alignment,
                // Wrap to the rect's wrap-width (= annotation width) instead of clipping at char level
                Trimming = TextTrimming.None,
            };
            // Unlike RenderTextContents, free text is clipped to its box, so overflowing lines are
            // cut off.
            using (var clip = dc.PushClip(screenRect))
            {
                var origin = new Point(inner.X, inner.Y);
                dc.DrawText(formatted, origin);
                if (item.FontStyle.HasFlag(FontAttributes.Underline))
                {
                    // Underlines are drawn by a separate pass that lays the text out again.
                    DrawUnderline(dc, item.Contents!, typeface, fontSizeScreen, textBrush, inner, origin.Y, alignment);
                }
            }
        }
    }

    /// <summary>Draws an underline below each wrapped line of the text.</summary>
    private static void DrawUnderline(DrawingContext dc, string text, Typeface typeface, double fontSize, IBrush brush, Rect inner, double originY, TextAlignment alignment)
    {
        if (string.IsNullOrEmpty(text) || inner.Width <= 0)
        {
            return;
        }
        // Thickness grows with the font but never drops below 1 px; for example, a 28 px font
        // gives 2 px.
        var pen = new Pen(brush, Math.Max(1.0, fontSize / 14.0));
        // The layout repeats the wrapping at the same width and alignment as the drawn text, so
        // each underline matches a drawn line.
        var wrap = new TextLayout(text, typeface, fontSize, brush, alignment, TextWrapping.Wrap, textTrimming: null, textDecorations: null, flowDirection: FlowDirection.LeftToRight, maxWidth: inner.Width);
        double runningY = originY;
        foreach (TextLine line in wrap.TextLines)
        {
            var drawnWidth = Math.Min(line.Width, inner.Width);
            // line.Start carries the alignment offset within the line, so centred and
            // right-aligned lines are underlined where they appear.
            var lineLeft = inner.X + line.Start;
            var lineRight = alignment == TextAlignment.Justify
                ? inner.X + inner.Width
                : lineLeft + drawnWidth;
            // Each underline sits 1 px above the bottom of its line; runningY accumulates the line
            // heights.
            var uy = runningY + line.Height - 1.0;
            if (drawnWidth > 0)
            {
                dc.DrawLine(pen, new Point(lineLeft, uy), new Point(lineRight, uy));
            }
            runningY += line.Height;
        }
    }

    /// <summary>Renders the annotation's text vertically centred inside <paramref name="screenRect"/>,
    /// honouring its font size, family, bold / italic / underline, alignment and color.
    /// Skipped for annotations without text or whose text is hidden.</summary>
    private void RenderTextContents(DrawingContext dc, AnnotationInfo item, Rect screenRect)
    {
        if (string.IsNullOrEmpty(item.Contents) || item.FontSize <= 0)
        {
            return;
        }
        if (item.AnnotationIndex == hiddenTextIndex)
        {
            return;
        }
        // Padding is ClampMinFontSize of the border width (2 when unset), scaled to screen pixels.
        var padding = PdfAnnotationHelper.ClampMinFontSize(item.BorderWidth ?? 2f) * scale;
        var inner = screenRect.Deflate(new Thickness(padding));
        if (inner.Width <= 0 || inner.Height <= 0)
        {
            return;
        }
        var fontWeight = item.FontStyle.HasFlag(FontAttributes.Bold)
            ? FontWeight.Bold : FontWeight.Normal;
        var fontStyle = item.FontStyle.HasFlag(FontAttributes.Italic)
            ? FontStyle.Italic : FontStyle.Normal;
        var typeface = new Typeface(
            item.FontName ?? "Helvetica",
            fontStyle,
            fontWeight);
        var textColor = item.TextColor ?? new PdfAnnotationColor(0, 0, 0, 255);
        var textBrush = new SolidColorBrush(Color.FromArgb(textColor.A, textColor.R, textColor.G, textColor.B));
        var fontSizeScreen = item.FontSize * scale;
        var alignment = item.TextAlignment switch
        {
            TextAnnotationAlignment.Center => TextAlignment.Center,
            TextAnnotationAlignment.Right => TextAlignment.Right,
            TextAnnotationAlignment.Justified => TextAlignment.Justify,
            _ => TextAlignment.Left,
        };
        var formatted = new FormattedText(item.Contents, System.Globalization.CultureInfo.CurrentCulture, FlowDirection.LeftToRight, typeface, fontSizeScreen, textBrush)
        {
            MaxTextWidth = inner.Width,
            MaxTextHeight = inner.Height,
            TextAlignment = alignment,
            Trimming = TextTrimming.None,
        };
        var formattedHeight = formatted.Height;
        // Worked example: an inner height of 100 and text height of 40 give an offset of 30. Text
        // taller than the area gets 0 and starts at the top.
        var topOfLine = Math.Max(0d, (inner.Height - formattedHeight) / 2.0);
        var origin = new Point(inner.X, inner.Y + topOfLine);
        // No clip: the text may overflow the annotation bounds.
        dc.DrawText(formatted, origin);
        if (item.FontStyle.HasFlag(FontAttributes.Underline))
        {
            DrawUnderline(dc, item.Contents!, typeface, fontSizeScreen, textBrush, inner, origin.Y, alignment);
        }
    }

    /// <summary>
    /// Stroke width is given in page units and multiplied by the current zoom.
    /// </summary>
    private Pen? CreatePen(PdfAnnotationColor? color, float width, PenLineCap cap, PenLineJoin join)
    {
        if (color == null)
        {
            return null;
        }
        var c = color.Value;
        return new Pen(new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B)), width * scale, null, cap, join);
    }

    private static IBrush? CreateBrush(PdfAnnotationColor? color)
    {
        if (color == null)
        {
            return null;
        }
        var c = color.Value;
        return new SolidColorBrush(Color.FromArgb(c.A, c.R, c.G, c.B));
    }
}
