/*
 * LineAdornerControl draws an editable overlay for a line annotation that is either a straight
 * segment or a quadratic curve with one control point. The overlay has a dashed guide stroke, an
 * optional filled arrowhead, round handles at both ends and on the control point, and a short
 * perpendicular guide whose tip rotates the line. The control takes no pointer input itself: the
 * host passes positions to GetHitTest-based calls (BeginDrag, UpdateDrag, GetCursor), and
 * UpdateDrag moves the hit part from a snapshot taken when the drag begins. PreviewMove and MoveBy
 * shift the whole line within ClipBounds, and CommitChanges or CancelDrag report the resulting
 * points through LineEndpointsChanged2. LinkHoverAdorner separately outlines a hovered link
 * rectangle with a dashed, theme-coloured pen.
 */
using System;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;

// --- Support: Line Endpoint Adorner ---

internal sealed partial class LineAdornerControl : Control
{
    /// <summary>
    /// DrawHandle passes these values as both ellipse radii, so an endpoint handle is 10 pixels
    /// across and the control point handle 8.
    /// </summary>
    private const double HandleRadius = 5.0;
    private const double ControlHandleRadius = 4.0;
    /// <summary>
    /// Used only for the line or curve body; handles use the wider 11-pixel box in GetHitTest, so a
    /// handle wins wherever both could match.
    /// </summary>
    private const double BodyHitTolerance = 8.0; // In canvas pixels

    /// <summary>
    /// Distance the line is kept away from each edge of <see cref="ClipBounds"/> while moving.
    /// </summary>
    public const double EndpointInset = 20.0;

    // Handles are painted with a white fill and an accent outline.
    private Avalonia.Media.IBrush? _accentBrush;
    /// <summary>
    /// These defaults last until RefreshPenBrushes resolves a brush that differs from _accentBrush;
    /// because _accentBrush starts null, the first Render replaces all of them.
    /// </summary>
    private Avalonia.Media.IBrush _handleFill = Avalonia.Media.Brushes.White;
    private Avalonia.Media.Pen _dragPen = new Avalonia.Media.Pen(Avalonia.Media.Brushes.CornflowerBlue, 1.5);
    private Avalonia.Media.Pen _guidePen = new Avalonia.Media.Pen(Avalonia.Media.Brushes.CornflowerBlue, 1.0,
        Avalonia.Media.DashStyle.Dash);
    private Avalonia.Media.Pen _crosshairPen = new Avalonia.Media.Pen(Avalonia.Media.Brushes.CornflowerBlue, 1.0);
    /// <summary>
    /// Thin dotted pen for the two control polygon lines from each endpoint to the control point.
    /// </summary>
    private Avalonia.Media.Pen _scanvasPen = new Avalonia.Media.Pen(Avalonia.Media.Brushes.CornflowerBlue, 0.5,
        Avalonia.Media.DashStyle.Dot);

    /// <summary>
    /// _controlPoint null means the line is drawn and hit-tested as a straight segment; otherwise
    /// it is a quadratic Bezier from _startPoint through _controlPoint to _endPoint.
    /// </summary>
    private Avalonia.Point _startPoint;
    private Avalonia.Point _endPoint;
    private Avalonia.Point? _controlPoint;
    private bool _showArrows;
    /// <summary>
    /// Pen set by SetLinePen; when it is non-null, Render first draws the annotation itself with
    /// this pen beneath the guide overlay.
    /// </summary>
    private Avalonia.Media.Pen? _originalControlPointPen;

    /// <summary>
    /// HitTarget.None (the default) means no drag; BeginDrag sets it and CancelDrag clears it.
    /// </summary>
    private HitTarget _dragMode;
    private Avalonia.Point _dragStart;
    /// <summary>
    /// Geometry snapshots. Body and rotate drags are computed from these plus the total pointer
    /// offset from _dragStart, so repeated UpdateDrag calls never accumulate rounding. PreviewMove
    /// also overwrites them, which is why it refuses to run during a drag.
    /// </summary>
    private Avalonia.Point _dragStartStart;
    private Avalonia.Point _dragStartEnd;
    private Avalonia.Point? _dragStartControl;
    /// <summary>
    /// Set by PreviewMove and consumed by CommitChanges, so one commit raises one event however
    /// many previews preceded it.
    /// </summary>
    private bool _dragPending;

    /// <summary>
    /// When null, or when _clampToBounds is false, ClampToPageBounds returns the move vector
    /// unchanged.
    /// </summary>
    private Avalonia.Rect? _clipBounds;
    private bool _clampToBounds = true;

    /// <summary>
    /// Re-resolves the pen brushes from the current host's theme resources. Called on every
    /// Render. This applies the theme overrides (PdfAdornerAccent, PdfAdornerHandleBackground),
    /// falling back to CornflowerBlue and White if unset.
    /// </summary>
    private void RefreshPenBrushes()
    {
        Avalonia.Media.IBrush accent = ThemeBrushes.FindBrushResource(this, "PdfAdornerAccent",
            Avalonia.Media.Brushes.CornflowerBlue);
        // Pens are rebuilt only when the resolved accent brush is a different instance; the handle
        // fill is re-read only in that case too, so a change to the handle background alone stays
        // unseen until the accent changes.
        if (ReferenceEquals(accent, _accentBrush))
            return;

        _accentBrush = accent;
        _handleFill = ThemeBrushes.FindBrushResource(this, "PdfAdornerHandleBackground",
            Avalonia.Media.Brushes.White);
        _dragPen = new Avalonia.Media.Pen(accent, 1.5);
        _guidePen = new Avalonia.Media.Pen(accent, 1.0, Avalonia.Media.DashStyle.Dash);
        _crosshairPen = new Avalonia.Media.Pen(accent, 1.0);
        _scanvasPen = new Avalonia.Media.Pen(accent, 0.5, Avalonia.Media.DashStyle.Dot);
    }

    /// <summary>
    /// Raised by CommitChanges and CancelDrag with the current start, end and control points.
    /// </summary>
    public event System.EventHandler<LineEndpointsEventArgs>? LineEndpointsChanged2;

    public LineAdornerControl()
    {
        // Pointer events pass through this control; the host forwards positions to BeginDrag,
        // UpdateDrag and GetCursor.
        IsHitTestVisible = false;
    }

    /// <summary>
    /// True from a successful BeginDrag until CancelDrag clears the mode.
    /// </summary>
    public bool IsDragging => _dragMode != HitTarget.None;

    public Avalonia.Rect? ClipBounds
    {
        get => _clipBounds;
        set => _clipBounds = value;
    }

    /// <summary>
    /// Clamp an anchor-relative drag vector to the clip bounds. Clamping the Vector
    /// (rather than each endpoint separately) keeps the line's length and orientation
    /// intact near the edge; the line slides flat along the edge instead of shrinking.
    /// </summary>
    private Avalonia.Vector ClampToPageBounds(Avalonia.Vector delta)
    {
        if (!_clampToBounds || ClipBounds is not { } page)
            return delta;

        // Bounding box of every point captured at drag start, including the control point, so a
        // curve bulging toward an edge is also kept in.
        PointBounds anchor;
        anchor.minX = anchor.maxX = _dragStartStart.X;
        anchor.minY = anchor.maxY = _dragStartStart.Y;
        Grow(_dragStartEnd, ref anchor);
        if (_dragStartControl is { } c)
            Grow(c, ref anchor);

        // Each axis keeps the box's far side at least EndpointInset inside the near edge. Example:
        // page X 0..200, box X 50..150: delta X is clamped to −130..130; at −130 the box spans
        // −80..20, so its rightmost point sits 20 inside the left edge. Y works the same way.
        double minX = Math.Min(Math.Max(delta.X, page.Left + EndpointInset - anchor.maxX),
            page.Right - EndpointInset - anchor.minX);
        double minY = Math.Min(Math.Max(delta.Y, page.Top + EndpointInset - anchor.maxY),
            page.Bottom - EndpointInset - anchor.minY);
        return new Avalonia.Vector(minX, minY);
    }

    /// <summary>
    /// The point setters invalidate the visual so Render redraws; ClipBounds and ClampToBounds only
    /// affect later moves and do not redraw.
    /// </summary>
    public Avalonia.Point StartPoint
    {
        get => _startPoint;
        set
        {
            _startPoint = value;
            InvalidateVisual();
        }
    }

    public Avalonia.Point EndPoint
    {
        get => _endPoint;
        set
        {
            _endPoint = value;
            InvalidateVisual();
        }
    }

    public Avalonia.Point? ControlPoint
    {
        get => _controlPoint;
        set
        {
            _controlPoint = value;
            InvalidateVisual();
        }
    }

    public bool ClampToBounds
    {
        get => _clampToBounds;
        set => _clampToBounds = value;
    }

    public bool ShowArrows
    {
        get => _showArrows;
        set
        {
            _showArrows = value;
            InvalidateVisual();
        }
    }

    /// <summary>
    /// The pen becomes the style for RenderOriginalAnnotation, including the arrowhead size and
    /// brush derived from its thickness.
    /// </summary>
    public void SetLinePen(Avalonia.Media.Pen style)
    {
        _originalControlPointPen = style;
        InvalidateVisual();
    }

    public override void Render(Avalonia.Media.DrawingContext context)
    {
        RefreshPenBrushes();

        // A line shorter than 1 pixel draws nothing at all, not even its handles or guide.
        double dx = EndPoint.X - StartPoint.X;
        double dy = EndPoint.Y - StartPoint.Y;
        if (Math.Sqrt(dx * dx + dy * dy) < 1.0)
            return;

        // Render original annotation as subtle guide
        if (_originalControlPointPen != null)
        {
            RenderOriginalAnnotation(context);
        }

        // The dashed guide follows the curve when a control point exists, otherwise the straight
        // segment.
        if (ControlPoint is { } controlPoint)
        {
            RenderQuadraticCurve(context, _guidePen, StartPoint, controlPoint, EndPoint);
        }
        else
        {
            context.DrawLine(_guidePen, StartPoint, EndPoint);
        }

        // The guide arrowhead is sized from the guide pen's 1-pixel thickness, so it is 5 long and
        // 6 wide regardless of the annotation pen.
        if (_showArrows)
            RenderArrowheadSheet(context, StartPoint, EndPoint, ControlPoint, _guidePen.Thickness, _guidePen.Brush);

        // Draw endpoint handles as circles
        DrawHandle(context, StartPoint);
        DrawHandle(context, EndPoint);

        // Draw control point handle (different color) - only if selected
        if (ShowControlPoint)
        {
            DrawControlPointHandle(context, ControlPoint ?? GetMidPoint());
        }

        // quadratic control polygon
        if (ControlPoint is { } cp)
        {
            context.DrawLine(_scanvasPen, StartPoint, cp);
            context.DrawLine(_scanvasPen, cp, EndPoint);
        }

        // The rotation guide starts at the curve's midpoint and points along the chord's normal;
        // it is skipped when the chord is 0.5 pixels or shorter.
        var guideInfo = GetNormalGuideInfo();
        double guideLineLength = Math.Sqrt(guideInfo.dx * guideInfo.dx + guideInfo.dy * guideInfo.dy);
        if (guideLineLength > 0.5)
        {
            Avalonia.Point guideEndpoint =
                GetGuideEndpoint(guideInfo.midpoint, guideInfo.dx, guideInfo.dy, guideLineLength);
            context.DrawLine(_crosshairPen, guideInfo.midpoint, guideEndpoint);
            DrawHandle(context, guideEndpoint, DefaultCrosshairFill, HandleRadius);
        }
    }

    /// <summary>
    /// Render the line with the annotation's own pen set by SetLinePen. With arrows shown,
    /// the stroke stops short of the tip so the arrowhead stays sharp.
    /// </summary>
    private void RenderOriginalAnnotation(Avalonia.Media.DrawingContext context)
    {
        if (_originalControlPointPen == null)
            return;

        // With arrows, the stroke is shortened so the pen's line cap does not poke past the
        // arrowhead tip.
        if (_showArrows)
        {
            if (ControlPoint is { } curveControl)
            {
                double ex = EndPoint.X - curveControl.X;
                double ey = EndPoint.Y - curveControl.Y;
                // A quadratic's end tangent has length 2·|End − Control|, so arrowLength divided
                // by it approximates the parameter span covered by the arrowhead. Example:
                // thickness 2 gives arrowLength 10; |End − Control| = 50 gives approxLength 100
                // and t = 0.9. The clamp keeps t between 0.1 and 1.
                double approxLength = 2.0 * Math.Sqrt(ex * ex + ey * ey);
                double arrowLength = _originalControlPointPen.Thickness * 5.0;
                double t = Math.Clamp(1.0 - arrowLength / Math.Max(approxLength, 1.0), 0.1, 1.0);
                double u = 1.0 - t;

                // First part of the curve split at t
                var subControl = new Avalonia.Point(u * StartPoint.X + t * curveControl.X,
                    u * StartPoint.Y + t * curveControl.Y);
                var subEnd = new Avalonia.Point(
                    u * u * StartPoint.X + 2.0 * u * t * curveControl.X + t * t * EndPoint.X,
                    u * u * StartPoint.Y + 2.0 * u * t * curveControl.Y + t * t * EndPoint.Y);
                RenderQuadraticCurve(context, _originalControlPointPen, StartPoint, subControl, subEnd);
            }
            else
            {
                // For thickness 2 the stroke stops 9 pixels before the tip while the arrowhead
                // base lies 10 back, leaving one pixel of overlap so no gap shows. Segments of 1
                // pixel or less draw no stroke.
                double dx = EndPoint.X - StartPoint.X;
                double dy = EndPoint.Y - StartPoint.Y;
                double length = Math.Sqrt(dx * dx + dy * dy);
                if (length > 1.0)
                {
                    double arrowLength = _originalControlPointPen.Thickness * 5.0;
                    double unitX = dx / length;
                    double unitY = dy / length;
                    var lineEnd = new Avalonia.Point(EndPoint.X - unitX * (arrowLength - 1.0),
                        EndPoint.Y - unitY * (arrowLength - 1.0));
                    context.DrawLine(_originalControlPointPen, StartPoint, lineEnd);
                }
            }
        }
        else if (ControlPoint is { } controlPoint)
        {
            RenderQuadraticCurve(context, _originalControlPointPen, StartPoint, controlPoint, EndPoint);
        }
        else
        {
            context.DrawLine(_originalControlPointPen, StartPoint, EndPoint);
        }

        // The arrowhead is drawn after the stroke so its fill covers the stroke end.
        if (_showArrows)
        {
            RenderArrowheadSheet(context, StartPoint, EndPoint, ControlPoint, _originalControlPointPen.Thickness,
                _originalControlPointPen.Brush);
        }
    }

    private static void RenderQuadraticCurve(Avalonia.Media.DrawingContext context, Avalonia.Media.Pen pen,
        Avalonia.Point a, Avalonia.Point b, Avalonia.Point c)
    {
        // An open, unfilled figure: DrawGeometry gets a null brush, so only the pen outlines the
        // curve.
        var geometry = new Avalonia.Media.StreamGeometry();
        using (var geometryContext = geometry.Open())
        {
            geometryContext.BeginFigure(a, false);
            geometryContext.QuadraticBezierTo(b, c);
            geometryContext.EndFigure(false);
        }

        context.DrawGeometry(null, pen, geometry);
    }

    /// <summary>
    /// Render a filled arrowhead at the end of the line, pointing away from the control point
    /// (or the start point for a straight line).
    /// </summary>
    private static void RenderArrowheadSheet(Avalonia.Media.DrawingContext context, Avalonia.Point start,
        Avalonia.Point end, Avalonia.Point? ctrlPoint, double strokeWidth, Avalonia.Media.IBrush? brush)
    {
        // For a curve the end tangent runs from the control point to the end, so aiming from the
        // control point makes the arrow follow the curve's final direction.
        Avalonia.Point arrowLineOrigin = ctrlPoint ?? start;

        double dirx = end.X - arrowLineOrigin.X;
        double diry = end.Y - arrowLineOrigin.Y;
        double distance = Math.Sqrt(dirx * dirx + diry * diry);
        if (distance < 1.0)
            return; // Too short for arrowhead

        // Example: stroke 1.5 gives a 7.5-pixel length and 4.5 pixels either side of the axis, a
        // base 9 pixels wide.
        double arrowLength = strokeWidth * 5.0;
        double arrowWidth = strokeWidth * 3.0;
        double dirNormalX = dirx / distance;
        double dirNormalY = diry / distance;
        double perpX = -dirNormalY;
        double perpY = dirNormalX;

        // Arrow points back from the tip
        var base_x = end.X - dirNormalX * arrowLength;
        var base_y = end.Y - dirNormalY * arrowLength;

        // Both base corners lie on the perpendicular through the base point, one each side of the
        // axis.
        var left = new Avalonia.Point(base_x + perpX * arrowWidth, base_y + perpY * arrowWidth);
        var right = new Avalonia.Point(base_x - perpX * arrowWidth, base_y - perpY * arrowWidth);

        // Draw filled arrowhead
        var arrowGeometry = new Avalonia.Media.StreamGeometry();
        using (var geomContext = arrowGeometry.Open())
        {
            // A closed triangle tip–left–right filled with the brush and drawn with no outline
            // pen.
            geomContext.BeginFigure(end, true);
            geomContext.LineTo(left, true);
            geomContext.LineTo(right, true);
            geomContext.EndFigure(true);
        }

        context.DrawGeometry(brush, null, arrowGeometry);
    }

    /// <summary>
    /// Draw a circular handle
    /// </summary>
    private void DrawHandle(Avalonia.Media.DrawingContext context, Avalonia.Point point,
        Avalonia.Media.IBrush? circleFill = null, double diameter = HandleRadius)
    {
        // The size argument is used as both radii, so the circle is twice that value across.
        context.DrawEllipse(circleFill ?? _handleFill, _dragPen, point, diameter, diameter);
    }

    // Fixed fills for the guide handle and the control point handle.
    private static readonly Avalonia.Media.IBrush DefaultCrosshairFill = new Avalonia.Media.SolidColorBrush(
        Avalonia.Media.Color.FromArgb(180, 100, 149, 237));

    private static readonly Avalonia.Media.IBrush DefaultControlPointFill = new Avalonia.Media.SolidColorBrush(
        Avalonia.Media.Color.FromArgb(200, 255, 165, 0));

    /// <summary>
    /// Midpoint of the chord, used when no control point exists and by the control handle
    /// placement.
    /// </summary>
    private Avalonia.Point GetMidPoint()
    {
        return new Avalonia.Point((StartPoint.X + EndPoint.X) / 2.0, (StartPoint.Y + EndPoint.Y) / 2.0);
    }

    /// <summary>
    /// Orange circle to move the control point
    /// </summary>
    private void DrawControlPointHandle(Avalonia.Media.DrawingContext context, Avalonia.Point point)
    {
        DrawHandle(context, point, DefaultControlPointFill, ControlHandleRadius);
    }

    /// <summary>
    /// Constrain a dragged control point.
    ///
    /// The point is shifted along the line so that its projection stays within the middle
    /// part of the line, and its distance from the line is limited to twice the line's length.
    /// Returns null when the point lies so close to the line that no useful curve results.
    /// </summary>
    private Avalonia.Point? MapToLineNormal(Avalonia.Point p)
    {
        // Example: line (0,0)–(100,0), pointer (90,50): projection 0.9 is clamped to 0.7, giving
        // (70,50); the normal distance 50 is within ±200 and above 5.2, so (70,50) is returned.
        double dx = EndPoint.X - StartPoint.X;
        double dy = EndPoint.Y - StartPoint.Y;
        double lineMagnitude = dx * dx + dy * dy;

        // For a line under 1 pixel the pointer position is used unchanged.
        if (lineMagnitude < 1.0)
            return p; // Too short, don't adjust

        double lineMagnitudeSqrt = Math.Sqrt(lineMagnitude);

        // Relative position of the point's projection along the line
        double projection = ((p.X - StartPoint.X) * dx + (p.Y - StartPoint.Y) * dy) / lineMagnitude;

        // Keep within the middle portion of the line
        var clampedProjection = Math.Clamp(projection, 0.3, 0.7);

        // Moving along the line direction by the projection difference changes only the along-line
        // position and leaves the normal distance as it was.
        var mappedPoint = new Avalonia.Point(p.X + (clampedProjection - projection) * dx,
            p.Y + (clampedProjection - projection) * dy);

        // clamp normal offset
        var normalMag = lineMagnitudeSqrt * 2.0;
        // Unit normal (−dy, dx)/L; its sign decides which side of the line a positive distance
        // means.
        var normalUnitX = -dy / lineMagnitudeSqrt;
        var normalUnitY = dx / lineMagnitudeSqrt;
        var normalDist = (mappedPoint.X - StartPoint.X) * normalUnitX +
                         (mappedPoint.Y - StartPoint.Y) * normalUnitY;

        if (Math.Abs(normalDist) > normalMag)
        {
            // Clamp to maximum distance
            var clampedNormalDist = Math.Clamp(normalDist, -normalMag, normalMag);
            mappedPoint = new Avalonia.Point(mappedPoint.X + (clampedNormalDist - normalDist) * normalUnitX,
                mappedPoint.Y + (clampedNormalDist - normalDist) * normalUnitY);
        }

        // Within 5.2% of the line length from the line, the result is null, which removes the
        // control point and makes the line straight. Example: a 100-pixel line and a pointer 3
        // pixels off it gives null.
        if (Math.Abs(normalDist) < lineMagnitudeSqrt * 0.052)
            return null; // just ignore, won't create good curve anyway

        return mappedPoint;
    }

    private (Avalonia.Point midpoint, double dx, double dy) GetNormalGuideInfo()
    {
        Avalonia.Point midpoint;
        if (ControlPoint is { } p)
        {
            // The quadratic Bezier evaluated at t = 0.5, i.e. the point on the curve halfway
            // through its parameter.
            midpoint = new Avalonia.Point(0.25 * StartPoint.X + 0.50 * p.X + 0.25 * EndPoint.X,
                0.25 * StartPoint.Y + 0.50 * p.Y + 0.25 * EndPoint.Y);
        }
        else
        {
            midpoint = GetMidPoint();
        }

        // The guide direction always comes from the chord, not the curve's tangent, so a curved
        // line's guide stays perpendicular to the straight start-to-end line.
        double dx = EndPoint.X - StartPoint.X;
        double dy = EndPoint.Y - StartPoint.Y;
        return (midpoint, dx, dy);
    }

    /// <summary>
    /// Calculate guide point for normal direction
    /// </summary>
    private static Avalonia.Point GetGuideEndpoint(Avalonia.Point midpoint, double dx, double dy, double length)
    {
        double lineUnitX = dx / length;
        double lineUnitY = dy / length;
        double normalUnitX = -lineUnitY;
        double normalUnitY = lineUnitX;

        // The guide is a fixed 30 pixels long whatever the zoom; for a line (0,0)–(100,0) with
        // midpoint (50,0) the tip is (50,30).
        double guideLength = 30.0;
        return new Avalonia.Point(midpoint.X + normalUnitX * guideLength, midpoint.Y + normalUnitY * guideLength);
    }

    public bool BeginDrag(Avalonia.Point position)
    {
        // A miss leaves every field unchanged and returns false, so the caller can let the pointer
        // act on other content.
        var mode = GetHitTest(position);
        if (mode == HitTarget.None)
            return false;

        // Snapshots for UpdateDrag; the control point may be null and stays null through body and
        // rotate drags.
        _dragMode = mode;
        _dragStart = position;
        _dragStartStart = StartPoint;
        _dragStartEnd = EndPoint;
        _dragStartControl = ControlPoint;
        return true;
    }

    public void UpdateDrag(Avalonia.Point position, Avalonia.Input.KeyModifiers modifiers = default)
    {
        if (_dragMode == HitTarget.None)
            return;

        bool shiftPressed = modifiers.HasFlag(KeyModifiers.Shift);

        switch (_dragMode)
        {
            case HitTarget.StartHandle:
                // Shift snaps the dragged end to the nearest 45-degree direction from the fixed
                // opposite end, keeping the pointer's distance.
                StartPoint = shiftPressed ? SnapToAngle(EndPoint, position) : position;
                break;

            case HitTarget.EndHandle:
                EndPoint = shiftPressed ? SnapToAngle(StartPoint, position) : position;
                break;

            case HitTarget.ControlHandle:
                // A null result from MapToLineNormal clears the control point, straightening the
                // line while the pointer stays near it.
                ControlPoint = MapToLineNormal(position);
                break;

            case HitTarget.Body:
            {
                // The offset is measured from the drag's start position and applied to the
                // snapshot, then clamped so the line keeps its shape against the edge.
                var delta = ClampToPageBounds(position - _dragStart);

                StartPoint = _dragStartStart + delta;
                EndPoint = _dragStartEnd + delta;
                if (_dragStartControl is { } p)
                    ControlPoint = p + delta;
                break;
            }

            case HitTarget.RotateHandle:
            {
                // Rotate the line rigidly about its midpoint at the start of the drag, by the
                // angle swept by the pointer around that midpoint.
                double px = (_dragStartStart.X + _dragStartEnd.X) / 2.0;
                double py = (_dragStartStart.Y + _dragStartEnd.Y) / 2.0;
                double a0 = Math.Atan2(_dragStart.Y - py, _dragStart.X - px);
                double a1 = Math.Atan2(position.Y - py, position.X - px);
                double theta = a1 - a0;

                // If the Shift is pressed, snap the rotation increment to 45 degrees.
                if (shiftPressed)
                    theta = Math.Round(theta / (45.0 * Math.PI / 180.0)) * (45.0 * Math.PI / 180.0);

                StartPoint = Rotates(_dragStartStart, new Avalonia.Point(px, py), theta);
                EndPoint = Rotates(_dragStartEnd, new Avalonia.Point(px, py), theta);
                if (_dragStartControl is { } p)
                    ControlPoint = Rotates(p, new Avalonia.Point(px, py), theta);
                break;
            }
        }
    }

    /// <summary>
    /// Example: anchor (0,0), pointer (100,40): angle about 21.8 degrees rounds to 0, so the result
    /// is (107.7, 0), same distance along the horizontal. Under 1 pixel the pointer is returned
    /// unsnapped.
    /// </summary>
    private static Avalonia.Point SnapToAngle(Avalonia.Point anchor, Avalonia.Point mouse)
    {
        double dx = mouse.X - anchor.X;
        double dy = mouse.Y - anchor.Y;
        double length = Math.Sqrt(dx * dx + dy * dy);
        if (length < 1.0)
            return mouse;

        double theta = Math.Round(Math.Atan2(dy, dx) / (45.0 * Math.PI / 180.0)) * (45.0 * Math.PI / 180.0);
        return new Avalonia.Point(anchor.X + length * Math.Cos(theta), anchor.Y + length * Math.Sin(theta));
    }

    public void MoveBy(Avalonia.Vector delta)
    {
        // A one-step move: preview with clamping, then raise LineEndpointsChanged2 at once.
        PreviewMove(delta);
        CommitChanges();
    }

    public void PreviewMove(Avalonia.Vector delta)
    {
        // Ignored during a drag so the drag snapshots are not overwritten.
        if (_dragMode != HitTarget.None)
            return;

        // The current points are snapshotted first because ClampToPageBounds reads the box from
        // these fields.
        _dragStartStart = StartPoint;
        _dragStartEnd = EndPoint;
        _dragStartControl = ControlPoint;
        delta = ClampToPageBounds(delta);

        StartPoint = _dragStartStart + delta;
        EndPoint = _dragStartEnd + delta;
        if (_dragStartControl is { } p)
            ControlPoint = p + delta;
        _dragPending = true;
    }

    public bool CommitChanges()
    {
        // Returns false and raises nothing when no preview is pending since the last commit or
        // cancel.
        if (!_dragPending)
            return false;

        _dragPending = false;
        LineEndpointsChanged2?.Invoke(this, new LineEndpointsEventArgs(StartPoint, EndPoint, ControlPoint));
        return true;
    }

    public void CancelDrag()
    {
        // Does nothing if no drag is active.
        if (_dragMode == HitTarget.None)
            return;

        _dragPending = false;
        _dragMode = HitTarget.None;
        // The event carries the current, already moved points; the snapshot is not restored here.
        LineEndpointsChanged2?.Invoke(this, new LineEndpointsEventArgs(StartPoint, EndPoint, ControlPoint));
    }

    /// <summary>
    /// Get the mouse cursor for hover over the specific handles
    /// </summary>
    public Avalonia.Input.StandardCursorType? GetCursor(Avalonia.Point position)
    {
        // Every hit part currently shows the hand cursor; null leaves the cursor to the caller.
        var hit = GetHitTest(position);
        switch (hit)
        {
            case HitTarget.StartHandle:
            case HitTarget.EndHandle:
                return Avalonia.Input.StandardCursorType.Hand;
            case HitTarget.ControlHandle:
                return Avalonia.Input.StandardCursorType.Hand;
            case HitTarget.Body:
                return Avalonia.Input.StandardCursorType.Hand;
            case HitTarget.RotateHandle:
                return Avalonia.Input.StandardCursorType.Hand;
            default:
                return null;
        }
    }

    private HitTarget GetHitTest(Avalonia.Point position)
    {
        // Handles use an 11-pixel square box around their centre, slightly larger than their drawn
        // radius.
        double tolerance = 11.0;

        // Checks run in priority order: start, end, control handle, rotate guide tip, then body.
        // If both ends are within 11 pixels of the pointer, the start handle wins.
        if (IsCloseTorPoint(position, StartPoint, tolerance))
            return HitTarget.StartHandle;
        if (IsCloseTorPoint(position, EndPoint, tolerance))
            return HitTarget.EndHandle;

        // Check control point handle only if selected
        if (ShowControlPoint)
        {
            if (IsCloseTorPoint(position, ControlPoint ?? GetMidPoint(), tolerance))
                return HitTarget.ControlHandle;
        }

        // Check perpendicular guide handle
        var guideInfo = GetNormalGuideInfo();
        double guideLineLength = Math.Sqrt(guideInfo.dx * guideInfo.dx + guideInfo.dy * guideInfo.dy);
        if (guideLineLength > 0.5)
        {
            Avalonia.Point guideEndpoint =
                GetGuideEndpoint(guideInfo.midpoint, guideInfo.dx, guideInfo.dy, guideLineLength);
            if (IsCloseTorPoint(position, guideEndpoint, tolerance))
                return HitTarget.RotateHandle;
        }

        // The body is hit within BodyHitTolerance of the curve or segment, tested against the same
        // shape Render draws.
        if (ControlPoint is { } cp)
        {
            if (DistanceToQuadraticCurve(position, StartPoint, cp, EndPoint) <= BodyHitTolerance)
            {
                return HitTarget.Body;
            }
        }
        else if (DistanceToSegment(position, StartPoint, EndPoint) <= BodyHitTolerance)
        {
            return HitTarget.Body;
        }

        return HitTarget.None;
    }

    private static bool IsCloseTorPoint(Avalonia.Point a, Avalonia.Point b, double radius)
    {
        // A square test on each axis, not a circle: an offset of (10,10) is a hit at radius 11
        // though its true distance is about 14.1.
        return Math.Abs(a.X - b.X) <= radius && Math.Abs(a.Y - b.Y) <= radius;
    }

    /// <summary>
    /// Distance from point to line segment
    /// </summary>
    private static double DistanceToSegment(Avalonia.Point p, Avalonia.Point a, Avalonia.Point b)
    {
        double dx = b.X - a.X;
        double dy = b.Y - a.Y;
        double lengthSq = dx * dx + dy * dy;

        // A segment whose squared length is below 0.001 is treated as a single point to avoid
        // dividing by nearly zero.
        if (lengthSq < 0.001)
            return Math.Sqrt((p.X - a.X) * (p.X - a.X) + (p.Y - a.Y) * (p.Y - a.Y));

        // t is the projection of p onto the segment as a fraction of its length, clamped to 0–1 so
        // points beyond either end measure to the nearer endpoint.
        double t = Math.Clamp(((p.X - a.X) * dx + (p.Y - a.Y) * dy) / lengthSq, 0, 1);
        double closestX = a.X + t * dx;
        double closestY = a.Y + t * dy;

        return Math.Sqrt((p.X - closestX) * (p.X - closestX) + (p.Y - closestY) * (p.Y - closestY));
    }

    /// <summary>
    /// Distance from point to a quadratic Bezier curve, approximated by ten straight segments.
    /// </summary>
    private static double DistanceToQuadraticCurve(Avalonia.Point p, Avalonia.Point a, Avalonia.Point b,
        Avalonia.Point c)
    {
        // The curve is sampled at t = 0.1, 0.2 … 1.0, starting from a, and the least segment
        // distance is kept; sharp bends can read slightly farther than they are.
        double min = double.MaxValue;
        Avalonia.Point prev = a;
        for (int i = 1; i <= 10; i++)
        {
            double t = i / 10.0;
            double u = 1.0 - t;
            var cur = new Avalonia.Point(u * u * a.X + 2.0 * u * t * b.X + t * t * c.X,
                u * u * a.Y + 2.0 * u * t * b.Y + t * t * c.Y);
            double d = DistanceToSegment(p, prev, cur);
            if (d < min)
                min = d;
            prev = cur;
        }

        return min;
    }

    /// <summary>
    /// Rotate a point around a pivot point by the specified angle (in radians)
    /// </summary>
    private static Avalonia.Point Rotates(Avalonia.Point point, Avalonia.Point pivot, double angle)
    {
        // Standard rotation about the pivot. With Y pointing down, a positive angle turns
        // clockwise on screen: (10,0) about (0,0) by π/2 becomes (0,10).
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        double dx = point.X - pivot.X;
        double dy = point.Y - pivot.Y;
        return new Avalonia.Point(pivot.X + dx * cos - dy * sin, pivot.Y + dx * sin + dy * cos);
    }

    /// <summary>
    /// Widens the box in place to include p; the caller must seed it with a real point first.
    /// </summary>
    private static void Grow(Avalonia.Point p, ref PointBounds b)
    {
        b.minX = Math.Min(b.minX, p.X);
        b.maxX = Math.Max(b.maxX, p.X);
        b.minY = Math.Min(b.minY, p.Y);
        b.maxY = Math.Max(b.maxY, p.Y);
    }

    /// <summary>
    /// Axis-aligned box of the drag-start points used by ClampToPageBounds.
    /// </summary>
    private struct PointBounds
    {
        public double minX;
        public double maxX;
        public double minY;
        public double maxY;
    }

    private enum HitTarget
    {
        /// <summary>
        /// None is 0, so an unset _dragMode reads as no drag.
        /// </summary>
        None = 0,
        StartHandle = 1,
        EndHandle = 2,
        ControlHandle = 3,
        Body = 4,
        RotateHandle = 5 // rotate around the mid point only
    }
}

internal sealed class LineEndpointsEventArgs : System.EventArgs
{
    /// <summary>
    /// Start, End and Control are in the adorner's coordinates; a null Control means the line is
    /// straight.
    /// </summary>
    public Avalonia.Point Start { get; }
    public Avalonia.Point End { get; }
    public Avalonia.Point? Control { get; }

    public LineEndpointsEventArgs(Avalonia.Point start, Avalonia.Point end,
        Avalonia.Point? control = null)
    {
        Start = start;
        End = end;
        Control = control;
    }
}

/// <summary>
/// Draws a dashed outline around HoverBounds with a pen whose colour comes from the
/// PdfLinkHoverColor theme resource; it takes no pointer input.
/// </summary>
internal sealed class LinkHoverAdorner : Control
{
    private Avalonia.Media.IBrush? _borderBrush;
    private Avalonia.Rect _linkRect;
    /// <summary>
    /// This pen is replaced on the first Render whenever the resolved theme brush is not the
    /// fallback instance.
    /// </summary>
    private Avalonia.Media.IPen _pen = new Avalonia.Media.Pen(LinkHoverBrush, 1.5,
        new Avalonia.Media.DashStyle(new[] { 4.0, 3.0 }, 0));

    public LinkHoverAdorner()
    {
        IsHitTestVisible = false;
    }

    public Avalonia.Rect HoverBounds
    {
        get => _linkRect;
        set
        {
            _linkRect = value;
            InvalidateVisual();
        }
    }

    public override void Render(Avalonia.Media.DrawingContext context)
    {
        // A rectangle under 1 pixel in width or height draws nothing.
        if (_linkRect.Width < 1.0 || _linkRect.Height < 1.0)
            return;

        Avalonia.Media.IBrush accent =
            ThemeBrushes.FindBrushResource(this, "PdfLinkHoverColor", LinkHoverBrush);
        // The pen is rebuilt only when the resolved brush instance changes, so most renders reuse
        // it.
        if (!ReferenceEquals(accent, _borderBrush))
        {
            _borderBrush = accent;
            _pen = new Avalonia.Media.Pen(_borderBrush, 1.5, new Avalonia.Media.DashStyle(new[] { 4.0, 3.0 }, 0));
        }

        context.DrawRectangle(null, _pen, _linkRect);
    }

    // Fallback for the link-target stroke. The PdfLinkHoverColor theme resource overrides it
    // on the next Render.
    private static readonly Avalonia.Media.IBrush LinkHoverBrush = new Avalonia.Media.SolidColorBrush(
        Avalonia.Media.Color.FromArgb(220, 160, 160, 160));
}
