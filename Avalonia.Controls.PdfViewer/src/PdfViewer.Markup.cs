/*
 * Draws an interactive editing frame over a shape and turns pointer and keyboard input into
 * changes of its bounds, rotation and shape parameters, plus a small control that previews a
 * stamp. The host sets the shape state through properties, then calls TryBeginDrag, UpdateDrag and
 * EndDrag with pointer positions, or MoveBy and CommitMove for nudges. Each drag works on the
 * unrotated bounds: pointer positions are rotated back into that frame before hit testing. A
 * finished geometry change raises Resized, and a finished parameter drag raises ParametersChanged,
 * so listeners see one event per gesture rather than one per pointer move.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.Media;

/// <summary>
/// Keeps its bounds unrotated and applies the rotation only while drawing, so every handle position
/// can be computed on a plain axis-aligned rectangle.
/// </summary>
internal sealed class ShapeAdorner : Control
{
    /// <summary>
    /// Drawn size of a square handle, and also the half-width of each handle's hit box, so the
    /// clickable area is 16 by 16 around an 8 by 8 square.
    /// </summary>
    private const double HandleSize = 8d;
    /// <summary>
    /// Distance of the rotation knob above the top edge, used by hit testing and cursor lookup.
    /// </summary>
    private const double StemLength = 25d;
    /// <summary>
    /// Distance the rounding and point-count hint handles are pushed inward from the frame, so they
    /// do not sit on top of the resize handles.
    /// </summary>
    private const double HandleInset = 14d;
    private static readonly IBrush RotationStemBrush = new SolidColorBrush(Color.FromArgb(180, 100, 149, 237), 1d);
    private static readonly IBrush AspectHintBrush = new SolidColorBrush(Color.FromArgb(200, 255, 165, 0), 1d);
    private static readonly IBrush RadiusHintBrush = new SolidColorBrush(Color.FromArgb(200, 147, 112, 219), 1d);
    private static readonly IBrush FeatherHintBrush = new SolidColorBrush(Color.FromArgb(200, 60, 179, 113), 1d);

    /// <summary>
    /// Amount of a moved shape that must stay inside ConstraintBounds on each side.
    /// </summary>
    public const double ClampMargin = 20d;

    private IBrush? accentBrush;
    private IBrush handleBrush = Brushes.White;
    private Pen outlinePen = new(Brushes.CornflowerBlue, 1.5d);
    private Pen dashedPen = new(Brushes.CornflowerBlue, 1d, DashStyle.Dash);
    private Pen stemPen = new(Brushes.CornflowerBlue, 1d);
    /// <summary>
    /// Shape rectangle before rotation, in the same coordinates as the positions passed to the drag
    /// methods.
    /// </summary>
    private Rect shapeBounds;
    /// <summary>
    /// Rotation in radians about the center of shapeBounds, as passed to Matrix.CreateRotation.
    /// </summary>
    private double rotation;
    private ShapeType shape;
    private int pointCount = 3;
    /// <summary>
    /// Inner radius of a star as a fraction of half the width; a drag keeps it between 0.1 and 0.9.
    /// </summary>
    private double innerRatio = 0.5;
    /// <summary>
    /// Corner rounding as a fraction of half the smaller side; a drag keeps it between 0 and 0.5.
    /// </summary>
    private double cornerRadiusRatio;
    /// <summary>
    /// When set, only the left and right middle handles are drawn and hit-tested, and the
    /// shape-specific hint handles are disabled.
    /// </summary>
    private bool sideHandlesOnly;
    private bool hideRotateHandle;

    private enum HandlePosition
    {
        None,
        TopLeft,
        TopCenter,
        TopRight,
        RightCenter,
        BottomRight,
        BottomCenter,
        BottomLeft,
        LeftCenter,
    }

    private enum DragKind
    {
        None,
        Resize,
        Move,
        Rotate,
        Rounding,
        PointCount,
        InnerRatio,
    }

    private bool isLocked;
    private DragKind dragKind;
    /// <summary>
    /// Pointer position, bounds and rotation captured when a drag starts; every UpdateDrag works
    /// from these snapshots, not from the previous update, so small errors do not pile up.
    /// </summary>
    private Point dragStartPoint;
    private Rect dragStartBounds;
    private double dragStartRotation;
    private HandlePosition activeHandle;
    /// <summary>
    /// Shift-rotation snaps to multiples of 45 degrees.
    /// </summary>
    private const double AngleSnapStep = Math.PI / 4d;

    public ShapeAdorner()
    {
        // The adorner does not take pointer hits itself; the host forwards positions to the drag
        // and cursor methods.
        IsHitTestVisible = false;
    }

    public bool IsDragging => dragKind != DragKind.None;

    private Rect? constraintBounds;

    public Rect? ConstraintBounds
    {
        get => constraintBounds;
        set => constraintBounds = value;
    }

    /// <summary>
    /// Keeps at least ClampMargin of the shape inside the constraint on each axis. Example with a
    /// constraint of 0,0,500,400 and width 100: X = -150 becomes max(-150, 20 - 100) = -80, so 20
    /// units stay visible on the left, and X = 490 becomes min(490, 480) = 480. Size is never
    /// changed, and a null constraint returns the bounds unchanged.
    /// </summary>
    private Rect ClampToConstraint(Rect bounds)
    {
        if (this.ConstraintBounds is not Rect rect)
        {
            return bounds;
        }

        var x = Math.Min(Math.Max(bounds.X, rect.Left + ClampMargin - bounds.Width), rect.Right - ClampMargin);
        var y = Math.Min(Math.Max(bounds.Y, rect.Top + ClampMargin - bounds.Height), rect.Bottom - ClampMargin);
        return new Rect(x, y, bounds.Width, bounds.Height);
    }

    /// <summary>
    /// Setting this from outside repaints but raises no event; only gestures raise Resized.
    /// </summary>
    public Rect ShapeBounds
    {
        get => shapeBounds;
        set
        {
            shapeBounds = value;
            InvalidateVisual();
        }
    }

    public double Rotation
    {
        get => rotation;
        set
        {
            rotation = value;
            InvalidateVisual();
        }
    }

    public ShapeType Shape
    {
        get => shape;
        set
        {
            shape = value;
            InvalidateVisual();
        }
    }

    public int PointCount
    {
        get => pointCount;
        set
        {
            pointCount = value;
            InvalidateVisual();
        }
    }

    public double InnerRatio
    {
        get => innerRatio;
        set
        {
            innerRatio = value;
            InvalidateVisual();
        }
    }

    public double CornerRadiusRatio
    {
        get => cornerRadiusRatio;
        set
        {
            cornerRadiusRatio = value;
            InvalidateVisual();
        }
    }

    public bool SideHandlesOnly
    {
        get => sideHandlesOnly;
        set
        {
            sideHandlesOnly = value;
            InvalidateVisual();
        }
    }

    private bool snapToAspectRatio;

    /// <summary>
    /// Only read during a resize drag, so changing it needs no repaint.
    /// </summary>
    public bool SnapToAspectRatio
    {
        get => snapToAspectRatio;
        set => snapToAspectRatio = value;
    }

    public bool HideRotateHandle
    {
        get => hideRotateHandle;
        set
        {
            hideRotateHandle = value;
            InvalidateVisual();
        }
    }

    public bool IsLocked
    {
        get => isLocked;
        set
        {
            isLocked = value;
            InvalidateVisual();
        }
    }

    /// <summary>
    /// Looks up the theme accent and rebuilds the pens only when the brush instance changes, so a
    /// normal repaint does not allocate new pens. The handle fill is looked up again only on that
    /// same change.
    /// </summary>
    private void RefreshThemeBrushes()
    {
        var accent = ThemeBrushes.FindBrushResource(this, "PdfAdornerAccent", Brushes.CornflowerBlue);

        if (!ReferenceEquals(accent, accentBrush))
        {
            accentBrush = accent;
            handleBrush = ThemeBrushes.FindBrushResource(this, "PdfAdornerHandleBackground", Brushes.White);
            outlinePen = new Pen(accent, 1.5d);
            dashedPen = new Pen(accent, 1d, DashStyle.Dash);
            stemPen = new Pen(accent, 1d);
        }
    }

    /// <summary>
    /// Draws the dashed frame, the handles and the rotation knob inside a transform that rotates
    /// about the shape center. The hint handles are drawn only when the full handle set is shown
    /// and the shape is unlocked, and which ones appear depends on the shape type.
    /// </summary>
    public override void Render(DrawingContext context)
    {
        this.RefreshThemeBrushes();

        // Skips drawing only when both sides are under one unit, so a thin shape that is wide in
        // one direction still gets its frame.
        if (shapeBounds.Width < 1d && shapeBounds.Height < 1d)
        {
            return;
        }

        var center = shapeBounds.Center;
        // Translate the center to the origin, rotate, then translate back, so the rotation pivots
        // on the shape center and not on the control's origin.
        using var transform = context.PushTransform(
            Matrix.CreateTranslation(-center.X, -center.Y)
                * Matrix.CreateRotation(rotation)
                * Matrix.CreateTranslation(center.X, center.Y));

        context.DrawRectangle(null, dashedPen, shapeBounds);

        // Side-only mode draws two handles and the rotation knob, then returns before the eight
        // handles and the hint handles.
        if (sideHandlesOnly)
        {
            this.DrawHandle(context, shapeBounds.Left, shapeBounds.Top + shapeBounds.Height / 2d);
            this.DrawHandle(context, shapeBounds.Right, shapeBounds.Top + shapeBounds.Height / 2d);

            if (!hideRotateHandle)
            {
                var stemStart = new Point(shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Top);
                var stemEnd = new Point(stemStart.X, stemStart.Y - 25d);
                context.DrawLine(stemPen, stemStart, stemEnd);
                context.DrawEllipse(RotationStemBrush, outlinePen, stemEnd, 4d, 4d);
            }

            return;
        }

        this.DrawHandle(context, shapeBounds.Left, shapeBounds.Top);
        this.DrawHandle(context, shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Top);
        this.DrawHandle(context, shapeBounds.Right, shapeBounds.Top);
        this.DrawHandle(context, shapeBounds.Right, shapeBounds.Top + shapeBounds.Height / 2d);
        this.DrawHandle(context, shapeBounds.Right, shapeBounds.Bottom);
        this.DrawHandle(context, shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Bottom);
        this.DrawHandle(context, shapeBounds.Left, shapeBounds.Bottom);
        this.DrawHandle(context, shapeBounds.Left, shapeBounds.Top + shapeBounds.Height / 2d);

        if (!hideRotateHandle)
        {
            var stemStart = new Point(shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Top);
            var stemEnd = new Point(stemStart.X, stemStart.Y - 25d);
            context.DrawLine(stemPen, stemStart, stemEnd);
            context.DrawEllipse(RotationStemBrush, outlinePen, stemEnd, 4d, 4d);
        }

        // Draw shape-specific hint handles.
        if (!isLocked)
        {
            // A rounding hint for rectangles, polygons and stars; a point-count diamond for
            // polygons and stars; an inner-radius dot for stars only. TryBeginParameterDrag and
            // GetCursor test the same set per shape.
            if (shape == ShapeType.Rectangle || shape == ShapeType.Polygon || shape == ShapeType.Star)
            {
                var cornerHandle = this.GetRoundingHandlePoint();
                context.DrawEllipse(AspectHintBrush, outlinePen, cornerHandle, 4d, 4d);
            }

            if (shape == ShapeType.Polygon || shape == ShapeType.Star)
            {
                var sideHandle = this.GetPointCountHandlePoint();
                this.DrawDiamondHandle(context, sideHandle, RadiusHintBrush);
            }

            if (shape == ShapeType.Star)
            {
                var innerRadiusHandle = this.GetInnerRatioHandlePoint();
                context.DrawEllipse(FeatherHintBrush, outlinePen, innerRadiusHandle, 3d, 3d);
            }
        }
    }

    /// <summary>
    /// Centers an 8 by 8 square on the given point.
    /// </summary>
    private void DrawHandle(DrawingContext context, double x, double y)
    {
        var handleRect = new Rect(x - HandleSize / 2d, y - HandleSize / 2d, HandleSize, HandleSize);
        context.DrawRectangle(handleBrush, outlinePen, handleRect);
    }

    /// <summary>
    /// Builds a closed diamond with a 4-unit radius around the point, so it has the same reach as
    /// the round hint handles.
    /// </summary>
    private void DrawDiamondHandle(DrawingContext context, Point center, IBrush brush)
    {
        var geometry = new StreamGeometry();
        using (var ctx = geometry.Open())
        {
            ctx.BeginFigure(new Point(center.X, center.Y - 4d), true);
            ctx.LineTo(new Point(center.X + 4d, center.Y), true);
            ctx.LineTo(new Point(center.X, center.Y + 4d), true);
            ctx.LineTo(new Point(center.X - 4d, center.Y), true);
            ctx.EndFigure(true);
        }

        context.DrawGeometry(brush, outlinePen, geometry);
    }

    /// <summary>
    /// Places the rounding handle on the top-left diagonal at the inset plus the current corner
    /// radius. Example for 200 by 100 bounds and ratio 0.2: half the smaller side is 50, radius 10,
    /// padding 24, so the handle is at Left+24, Top+24. The Rounding drag inverts this formula.
    /// </summary>
    private Point GetRoundingHandlePoint()
    {
        var minDim = Math.Min(shapeBounds.Width, shapeBounds.Height) / 2d;
        var radius = cornerRadiusRatio * minDim;
        var padding = HandleInset + radius;
        return new Point(shapeBounds.Left + padding, shapeBounds.Top + padding);
    }

    /// <summary>
    /// Angle of the first vertex after the top one for a shape with count vertices starting at
    /// straight up. Count 3 gives 30 degrees, 4 gives 0, and 5 gives -18.
    /// </summary>
    private static double GetPointCountAngle(int count)
    {
        return -Math.PI / 2d + 2d * Math.PI / count;
    }

    /// <summary>
    /// Puts the point-count handle on an ellipse inset by HandleInset from the frame, at the angle
    /// of the second vertex, so the handle moves as the count changes.
    /// </summary>
    private Point GetPointCountHandlePoint()
    {
        var angleStep = GetPointCountAngle(pointCount);
        var centerX = shapeBounds.Center.X;
        var centerY = shapeBounds.Center.Y;
        var rx = shapeBounds.Width / 2d - HandleInset;
        var ry = shapeBounds.Height / 2d - HandleInset;
        return new Point(centerX + rx * Math.Cos(angleStep), centerY + ry * Math.Sin(angleStep));
    }

    /// <summary>
    /// The inner-ratio handle lies on the horizontal center line, innerRatio of the half-width to
    /// the right of center.
    /// </summary>
    private Point GetInnerRatioHandlePoint()
    {
        var centerX = shapeBounds.Center.X;
        var rx = shapeBounds.Width / 2d;
        return new Point(centerX + rx * innerRatio, shapeBounds.Center.Y);
    }

    /// <summary>
    /// Picks a drag mode by hit-testing in priority order: rotation knob, then parameter hint
    /// handles, then resize handles, then the body for a move. The hint handles sit inside the
    /// body, so testing them before the body is what lets them be grabbed. Returns false when the
    /// point misses everything, leaving dragKind unchanged.
    /// </summary>
    public bool TryBeginDrag(Point position)
    {
        // Undo the rotation so the point can be compared with the unrotated handle positions.
        var point = this.ToLocal(position);

        if (!hideRotateHandle)
        {
            var rotationHandlePoint = new Point(shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Top - StemLength);
            if (IsNear(point, rotationHandlePoint.X, rotationHandlePoint.Y, HandleSize))
            {
                dragKind = DragKind.Rotate;
                // The raw position is stored, not the local one; rotate, resize and move deltas
                // are measured in the caller's coordinates.
                dragStartPoint = position;
                dragStartBounds = shapeBounds;
                dragStartRotation = rotation;
                return true;
            }
        }

        if (!sideHandlesOnly && !isLocked)
        {
            // Skipped in side-only mode or when locked, matching what Render draws.
            if (this.TryBeginParameterDrag(point, position))
            {
                return true;
            }
        }

        var handle = this.HitTestHandle(point);
        if (handle != HandlePosition.None)
        {
            dragKind = DragKind.Resize;
            dragStartPoint = position;
            dragStartBounds = shapeBounds;
            activeHandle = handle;
            return true;
        }

        if (shapeBounds.Contains(point))
        {
            dragKind = DragKind.Move;
            dragStartPoint = position;
            dragStartBounds = shapeBounds;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tests the hint handles in the same order and for the same shape types as Render draws them.
    /// Only the start point is recorded, because these drags compute their value from the current
    /// pointer position rather than from a delta.
    /// </summary>
    private bool TryBeginParameterDrag(Point localPoint, Point position)
    {
        const double handlePadding = HandleSize;

        if (shape == ShapeType.Rectangle || shape == ShapeType.Polygon || shape == ShapeType.Star)
        {
            var cornerHandle = this.GetRoundingHandlePoint();

            if (IsNear(localPoint, cornerHandle.X, cornerHandle.Y, handlePadding))
            {
                dragKind = DragKind.Rounding;
                dragStartPoint = position;
                return true;
            }
        }

        if (shape == ShapeType.Polygon || shape == ShapeType.Star)
        {
            var sideHandle = this.GetPointCountHandlePoint();

            if (IsNear(localPoint, sideHandle.X, sideHandle.Y, handlePadding))
            {
                dragKind = DragKind.PointCount;
                dragStartPoint = position;
                return true;
            }
        }

        if (shape == ShapeType.Star)
        {
            var innerRadiusHandle = this.GetInnerRatioHandlePoint();

            if (IsNear(localPoint, innerRadiusHandle.X, innerRadiusHandle.Y, handlePadding))
            {
                dragKind = DragKind.InnerRatio;
                dragStartPoint = position;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Applies the current pointer position to the active drag mode, with Shift read from
    /// modifiers. Does nothing when no drag is active. Geometry modes write through ShapeBounds or
    /// rotation; parameter modes write the fields directly and repaint. Any event is raised later,
    /// in EndDrag.
    /// </summary>
    public void UpdateDrag(Point position, KeyModifiers modifiers = KeyModifiers.None)
    {
        if (dragKind == DragKind.None)
        {
            return;
        }

        var isShiftDown = modifiers.HasFlag(KeyModifiers.Shift);

        switch (dragKind)
        {
            case DragKind.Rotate:
            {
                // The angle between the start point and the current point, seen from the start
                // center, is added to the start rotation. Because the rotation pivots on the
                // center, the center does not move and the raw positions can be used.
                var startCenter = dragStartBounds.Center;
                var startAngle = Math.Atan2(dragStartPoint.Y - startCenter.Y, dragStartPoint.X - startCenter.X);
                var currentAngle = Math.Atan2(position.Y - startCenter.Y, position.X - startCenter.X);
                var delta = currentAngle - startAngle;
                var newAngle = dragStartRotation + delta;

                if (isShiftDown)
                {
                    // Example: 0.9 rad divided by 0.785 is 1.15, which rounds to 1, so the
                    // rotation snaps to 0.785 rad (45 degrees).
                    newAngle = Math.Round(newAngle / AngleSnapStep) * AngleSnapStep;
                }

                rotation = newAngle;
                InvalidateVisual();
                break;
            }

            case DragKind.Resize:
            {
                var dx = position.X - dragStartPoint.X;
                var dy = position.Y - dragStartPoint.Y;
                var newRect = ResizeRect(dragStartBounds, activeHandle, dx, dy);

                // A fixed aspect ratio overrides Shift-squaring; the height check avoids dividing
                // by zero when the start ratio is computed.
                if (SnapToAspectRatio && dragStartBounds.Height > 0)
                {
                    newRect = ApplyAspectRatioLock(newRect, activeHandle, dragStartBounds.Width / dragStartBounds.Height);
                }
                else if (isShiftDown)
                {
                    newRect = ApplySquareConstraint(newRect, activeHandle);
                }

                ShapeBounds = newRect;
                break;
            }

            case DragKind.Move:
            {
                var dx = position.X - dragStartPoint.X;
                var dy = position.Y - dragStartPoint.Y;
                // Only moves are clamped to ConstraintBounds; the size is unchanged, so only the
                // position can be affected.
                ShapeBounds = this.ClampToConstraint(dragStartBounds.Translate(new Vector(dx, dy)));
                break;
            }

            case DragKind.Rounding:
            {
                // Averages the pointer offsets from the top-left corner to project onto the
                // diagonal, then inverts GetRoundingHandlePoint. Example with a half smaller side
                // of 50: offsets 34 and 24 average to 29, and (29 - 14) / 50 gives a ratio of 0.3.
                var localPoint = this.ToLocal(position);
                var offsetX = localPoint.X - shapeBounds.Left;
                var offsetY = localPoint.Y - shapeBounds.Top;
                var offset = (offsetX + offsetY) / 2d;
                var minDim = Math.Min(shapeBounds.Width, shapeBounds.Height) / 2d;

                cornerRadiusRatio = Math.Clamp((offset - HandleInset) / minDim, 0d, 0.5d);
                InvalidateVisual();
                break;
            }

            case DragKind.InnerRatio:
            {
                var localPoint = this.ToLocal(position);
                var centerX = shapeBounds.Center.X;
                var rx = shapeBounds.Width / 2d;

                // The guard skips updates on bounds less than about 2 wide, where the division
                // would swing wildly. Example: half-width 100 and the pointer 40 right of center
                // gives 0.4; pointer positions left of center clamp to 0.1.
                if (rx > 1d)
                {
                    innerRatio = Math.Clamp((localPoint.X - centerX) / rx, 0.1d, 0.9d);
                    InvalidateVisual();
                }

                break;
            }

            case DragKind.PointCount:
            {
                // Snaps the vertex count to whichever count, from 3 up to 14 for stars or 15 for
                // polygons, places its handle angle closest to the pointer's angle around the
                // center. Example: a pointer straight right of center (angle 0) selects 4, whose
                // angle is exactly 0. The angle ignores the ellipse's aspect ratio.
                var localPoint = this.ToLocal(position);
                var centerX = shapeBounds.Center.X;
                var centerY = shapeBounds.Center.Y;
                var angle = Math.Atan2(localPoint.Y - centerY, localPoint.X - centerX);

                var maxSides = shape == ShapeType.Star ? 14 : 15;
                var bestSides = pointCount;
                var bestDist = double.MaxValue;

                for (var n = 3; n <= maxSides; n++)
                {
                    var a2 = GetPointCountAngle(n);
                    // NormalizeAngle wraps the difference into -pi to pi so angles on either side
                    // of the wrap compare correctly.
                    var d = Math.Abs(NormalizeAngle(angle, a2));
                    if (d < bestDist)
                    {
                        bestDist = d;
                        bestSides = n;
                    }
                }

                // Repaints only when the count actually changes, since most pointer moves keep it
                // the same.
                if (bestSides != pointCount)
                {
                    pointCount = bestSides;
                    InvalidateVisual();
                }

                break;
            }
        }
    }

    /// <summary>
    /// Nudges the shape and raises Resized at once; does nothing if a pointer drag is active,
    /// because MoveBy then leaves no pending move.
    /// </summary>
    public void MoveAndCommit(Vector delta)
    {
        this.MoveBy(delta);
        this.CommitMove();
    }

    /// <summary>
    /// Used for nudges outside a pointer drag: moves the clamped bounds and marks the move as
    /// pending without raising an event, so several nudges can be reported together by one
    /// CommitMove.
    /// </summary>
    public void MoveBy(Vector delta)
    {
        if (dragKind != DragKind.None)
        {
            return;
        }

        ShapeBounds = this.ClampToConstraint(shapeBounds.Translate(delta));
        hasPendingMove = true;
    }

    private bool hasPendingMove;

    /// <summary>
    /// Raises Resized once for all nudges since the last commit and returns whether anything was
    /// reported; a second call without a new MoveBy returns false.
    /// </summary>
    public bool CommitMove()
    {
        if (!hasPendingMove)
        {
            return false;
        }

        hasPendingMove = false;
        Resized?.Invoke(this, new ShapeResizedEventArgs(shapeBounds, rotation));
        return true;
    }

    /// <summary>
    /// Ends the active drag and reports it: parameter drags raise only ParametersChanged with all
    /// three parameters, and rotate, resize and move raise Resized with the final bounds and
    /// rotation. Any pending nudge is dropped, because the Resized raised here already carries the
    /// current bounds. Calling it with no active drag does nothing and raises no event.
    /// </summary>
    public void EndDrag()
    {
        if (dragKind == DragKind.None)
        {
            return;
        }

        hasPendingMove = false;
        var mode = dragKind;
        // The mode is copied first and the state is reset before the events are raised, so a
        // handler sees IsDragging as false.
        dragKind = DragKind.None;
        activeHandle = HandlePosition.None;

        if (mode == DragKind.Rounding || mode == DragKind.PointCount || mode == DragKind.InnerRatio)
        {
            ParametersChanged?.Invoke(this, new ShapeParametersChangedEventArgs(pointCount, innerRatio, cornerRadiusRatio));
            return;
        }

        Resized?.Invoke(this, new ShapeResizedEventArgs(shapeBounds, rotation));
    }

    /// <summary>
    /// Mirrors the hit-test order of TryBeginDrag so the cursor matches what a press at that point
    /// would start. Returns null outside the shape and all handles, leaving the cursor choice to
    /// the caller.
    /// </summary>
    public StandardCursorType? GetCursor(Point position)
    {
        var point = this.ToLocal(position);

        const double handlePadding = HandleSize;

        if (!hideRotateHandle)
        {
            var rotationHandlePoint = new Point(shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Top - StemLength);
            if (IsNear(point, rotationHandlePoint.X, rotationHandlePoint.Y, handlePadding))
            {
                return StandardCursorType.Hand;
            }
        }

        if (!sideHandlesOnly && !isLocked)
        {
            if (shape == ShapeType.Rectangle || shape == ShapeType.Polygon || shape == ShapeType.Star)
            {
                var cornerHandle = this.GetRoundingHandlePoint();
                if (IsNear(point, cornerHandle.X, cornerHandle.Y, handlePadding))
                {
                    return StandardCursorType.Hand;
                }
            }

            if (shape == ShapeType.Polygon || shape == ShapeType.Star)
            {
                var sideHandle = this.GetPointCountHandlePoint();
                if (IsNear(point, sideHandle.X, sideHandle.Y, handlePadding))
                {
                    return StandardCursorType.Hand;
                }
            }

            if (shape == ShapeType.Star)
            {
                var innerRadiusHandle = this.GetInnerRatioHandlePoint();
                if (IsNear(point, innerRadiusHandle.X, innerRadiusHandle.Y, handlePadding))
                {
                    return StandardCursorType.Hand;
                }
            }
        }

        var handle = this.HitTestHandle(point);
        if (handle != HandlePosition.None)
        {
            return GetCursorForHandle(handle);
        }

        if (shapeBounds.Contains(point))
        {
            return StandardCursorType.Hand;
        }

        return null;
    }

    /// <summary>
    /// Returns the first handle whose 16 by 16 hit box contains the point. On shapes narrower than
    /// 16, boxes overlap, and the fixed order decides, for example TopLeft before TopCenter.
    /// </summary>
    private HandlePosition HitTestHandle(Point point)
    {
        var handlePadding = HandleSize;

        if (sideHandlesOnly)
        {
            if (IsNear(point, shapeBounds.Left, shapeBounds.Top + shapeBounds.Height / 2d, handlePadding))
            {
                return HandlePosition.LeftCenter;
            }

            if (IsNear(point, shapeBounds.Right, shapeBounds.Top + shapeBounds.Height / 2d, handlePadding))
            {
                return HandlePosition.RightCenter;
            }

            return HandlePosition.None;
        }

        if (IsNear(point, shapeBounds.Left, shapeBounds.Top, handlePadding))
        {
            return HandlePosition.TopLeft;
        }

        if (IsNear(point, shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Top, handlePadding))
        {
            return HandlePosition.TopCenter;
        }

        if (IsNear(point, shapeBounds.Right, shapeBounds.Top, handlePadding))
        {
            return HandlePosition.TopRight;
        }

        if (IsNear(point, shapeBounds.Right, shapeBounds.Top + shapeBounds.Height / 2d, handlePadding))
        {
            return HandlePosition.RightCenter;
        }

        if (IsNear(point, shapeBounds.Right, shapeBounds.Bottom, handlePadding))
        {
            return HandlePosition.BottomRight;
        }

        if (IsNear(point, shapeBounds.Left + shapeBounds.Width / 2d, shapeBounds.Bottom, handlePadding))
        {
            return HandlePosition.BottomCenter;
        }

        if (IsNear(point, shapeBounds.Left, shapeBounds.Bottom, handlePadding))
        {
            return HandlePosition.BottomLeft;
        }

        if (IsNear(point, shapeBounds.Left, shapeBounds.Top + shapeBounds.Height / 2d, handlePadding))
        {
            return HandlePosition.LeftCenter;
        }

        return HandlePosition.None;
    }

    /// <summary>
    /// Compares each axis separately, giving a square hit area rather than a circle.
    /// </summary>
    private static bool IsNear(Point point, double x, double y, double tolerance)
    {
        return Math.Abs(point.X - x) <= tolerance && Math.Abs(point.Y - y) <= tolerance;
    }

    /// <summary>
    /// Subtracts the reference and adds or removes full turns until the difference lies within pi
    /// of zero; for example a difference of 3.5 pi becomes -0.5 pi.
    /// </summary>
    private static double NormalizeAngle(double angle, double reference)
    {
        var diff = angle - reference;
        for (; diff > Math.PI; diff -= 2 * Math.PI) { }
        for (; diff < -Math.PI; diff += 2 * Math.PI) { }
        return diff;
    }

    /// <summary>
    /// Rotates the point by the negative rotation about the shape center, undoing Render's
    /// transform so the point can be tested against unrotated geometry. Rotations under 0.001 rad
    /// return the point unchanged.
    /// </summary>
    private Point ToLocal(Point point)
    {
        if (Math.Abs(rotation) < 0.001)
        {
            return point;
        }

        var center = shapeBounds.Center;
        var cos = Math.Cos(-rotation);
        var sin = Math.Sin(-rotation);
        var dx = point.X - center.X;
        var dy = point.Y - center.Y;
        return new Point(center.X + dx * cos - dy * sin, center.Y + dx * sin + dy * cos);
    }

    /// <summary>
    /// Moves only the edges the handle controls by the pointer delta, then enforces a minimum size
    /// of 2. Because right or bottom is pushed past the fixed edge rather than swapped, the
    /// rectangle never flips: dragging RightCenter by -150 on a shape 100 wide at X = 0 leaves a
    /// width of 2, not a flipped one.
    /// </summary>
    private static Rect ResizeRect(Rect source, HandlePosition handle, double dx, double dy)
    {
        var left = source.Left;
        var top = source.Top;
        var right = source.Right;
        var bottom = source.Bottom;

        switch (handle)
        {
            case HandlePosition.TopLeft:
                left += dx;
                top += dy;
                break;
            case HandlePosition.TopCenter:
                top += dy;
                break;
            case HandlePosition.TopRight:
                right += dx;
                top += dy;
                break;
            case HandlePosition.RightCenter:
                right += dx;
                break;
            case HandlePosition.BottomRight:
                right += dx;
                bottom += dy;
                break;
            case HandlePosition.BottomCenter:
                bottom += dy;
                break;
            case HandlePosition.BottomLeft:
                left += dx;
                bottom += dy;
                break;
            case HandlePosition.LeftCenter:
                left += dx;
                break;
        }

        if (right - left < 2d)
        {
            right = left + 2d;
        }

        if (bottom - top < 2d)
        {
            bottom = top + 2d;
        }

        return new Rect(Math.Min(left, right), Math.Min(top, bottom), Math.Abs(right - left), Math.Abs(bottom - top));
    }

    /// <summary>
    /// Corner handles grow to the larger side while the opposite corner stays fixed; example:
    /// TopLeft on 30,0,70,50 gives 30,-20,70,70. Top and bottom handles use the height as the side
    /// and keep the horizontal center; left and right handles use the width and keep the vertical
    /// center.
    /// </summary>
    private static Rect ApplySquareConstraint(Rect rect, HandlePosition handle)
    {
        var side = Math.Max(rect.Width, rect.Height);

        switch (handle)
        {
            case HandlePosition.TopLeft:
                return new Rect(rect.Right - side, rect.Bottom - side, side, side);
            case HandlePosition.TopRight:
                return new Rect(rect.Left, rect.Bottom - side, side, side);
            case HandlePosition.BottomLeft:
                return new Rect(rect.Right - side, rect.Top, side, side);
            case HandlePosition.BottomRight:
                return new Rect(rect.Left, rect.Top, side, side);
            case HandlePosition.TopCenter:
            case HandlePosition.BottomCenter:
                return new Rect(rect.Center.X - rect.Height / 2d, rect.Top, rect.Height, rect.Height);
            case HandlePosition.LeftCenter:
            case HandlePosition.RightCenter:
                return new Rect(rect.Left, rect.Center.Y - rect.Width / 2d, rect.Width, rect.Width);
        }

        return rect;
    }

    /// <summary>
    /// Edge handles keep the dragged dimension and derive the other from the ratio; corner handles
    /// take whichever side needs more room. Example with ratio 2 and a corner drag to 150 by 100:
    /// width max(150, 200) = 200, height 100. The second switch anchors the side or corner opposite
    /// the handle, centering the free axis for edge handles.
    /// </summary>
    private static Rect ApplyAspectRatioLock(Rect rect, HandlePosition handle, double aspectRatio)
    {
        // A ratio of zero or below, or no handle, returns the rectangle as it is.
        if (aspectRatio <= 0d)
        {
            return rect;
        }

        double newWidth;
        double newHeight;

        switch (handle)
        {
            case HandlePosition.TopCenter:
            case HandlePosition.BottomCenter:
                newHeight = rect.Height;
                newWidth = newHeight * aspectRatio;
                break;
            case HandlePosition.LeftCenter:
            case HandlePosition.RightCenter:
                newWidth = rect.Width;
                newHeight = newWidth / aspectRatio;
                break;
            default:
                newWidth = Math.Max(rect.Width, rect.Height * aspectRatio);
                newHeight = newWidth / aspectRatio;
                break;
        }

        switch (handle)
        {
            case HandlePosition.TopLeft:
                return new Rect(rect.Right - newWidth, rect.Bottom - newHeight, newWidth, newHeight);
            case HandlePosition.TopRight:
                return new Rect(rect.Left, rect.Bottom - newHeight, newWidth, newHeight);
            case HandlePosition.BottomLeft:
                return new Rect(rect.Right - newWidth, rect.Top, newWidth, newHeight);
            case HandlePosition.BottomRight:
                return new Rect(rect.Left, rect.Top, newWidth, newHeight);
            case HandlePosition.TopCenter:
                return new Rect(rect.Center.X - newWidth / 2d, rect.Bottom - newHeight, newWidth, newHeight);
            case HandlePosition.BottomCenter:
                return new Rect(rect.Center.X - newWidth / 2d, rect.Top, newWidth, newHeight);
            case HandlePosition.LeftCenter:
                return new Rect(rect.Right - newWidth, rect.Center.Y - newHeight / 2d, newWidth, newHeight);
            case HandlePosition.RightCenter:
                return new Rect(rect.Left, rect.Center.Y - newHeight / 2d, newWidth, newHeight);
        }

        return rect;
    }

    /// <summary>
    /// Corner handles use the hand cursor, like the body and hint handles.
    /// </summary>
    private static StandardCursorType GetCursorForHandle(HandlePosition handle)
    {
        return handle switch
        {
            HandlePosition.TopCenter or HandlePosition.BottomCenter => StandardCursorType.SizeNorthSouth,
            HandlePosition.LeftCenter or HandlePosition.RightCenter => StandardCursorType.SizeWestEast,
            _ => StandardCursorType.Hand,
        };
    }

    /// <summary>
    /// Raised once per finished move, resize or rotate gesture and per committed nudge, with the
    /// final bounds and rotation.
    /// </summary>
    public event EventHandler<ShapeResizedEventArgs>? Resized;

    /// <summary>
    /// Raised once per finished parameter drag with all three current values, even if the value did
    /// not change.
    /// </summary>
    public event EventHandler<ShapeParametersChangedEventArgs>? ParametersChanged;
}

/// <summary>
/// Carries the final unrotated bounds and the rotation in radians of a finished geometry change.
/// </summary>
internal sealed class ShapeResizedEventArgs(Rect bounds, double rotation = 0d) : EventArgs
{
    public Rect Bounds { get; } = bounds;

    public double Rotation { get; } = rotation;
}

internal sealed class ShapeParametersChangedEventArgs(int pointCount, double innerRatio, double cornerRadiusRatio) : EventArgs
{
    public int PointCount { get; } = pointCount;

    public double InnerRatio { get; } = innerRatio;

    public double CornerRadiusRatio { get; } = cornerRadiusRatio;
}

/// <summary>
/// Sizes itself to a stamp's measured size times a scale, and draws the stamp to fill its arranged
/// bounds.
/// </summary>
internal sealed class PdfStampPreview : Control
{
    private PdfStampStyle style;
    private PdfAnnotationColor color;
    private string primaryText = string.Empty;
    private string? secondaryText;
    private double scale = 1d;

    /// <summary>
    /// Stores the stamp settings and asks for a new layout and repaint, since both the size and the
    /// look may change. The scale passed in is divided by 18, so a value of 18 draws at the stamp's
    /// measured size.
    /// </summary>
    public void Configure(PdfStampStyle style, PdfAnnotationColor color, string primaryText, string secondaryText, double scale)
    {
        this.style = style;
        this.color = color;
        this.primaryText = primaryText;
        this.secondaryText = secondaryText;
        this.scale = scale / 18d;
        InvalidateMeasure();
        InvalidateVisual();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        // The available size is not used; the result depends only on the stamp contents and the
        // scale.
        var stampSize = StampRenderer.MeasureStamp(style, primaryText, secondaryText!);
        return new Size(stampSize.Width * scale, stampSize.Height * scale);
    }

    public override void Render(DrawingContext context)
    {
        // Draws into a rectangle at the control's origin covering its arranged size, so the stamp
        // follows the size that layout gave the control.
        StampRenderer.DrawStamp(context, new Rect(Bounds.Size), style, color, primaryText, secondaryText!);
    }
}
