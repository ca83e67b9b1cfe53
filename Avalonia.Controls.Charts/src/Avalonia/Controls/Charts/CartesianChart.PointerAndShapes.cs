/*
 * Turns pointer input on the plot area into view changes, and provides the drawing and axis
 * helpers that Cartesian series renderers call back into. A drag either pans, writing new values
 * into MinXOverride/MaxXOverride and MinYOverride/MaxYOverride as the pointer moves, or draws a
 * rubber-band SelectionRect that becomes a zoomed range on release. Two tracked pointers in
 * activePointers drive a pinch zoom, measured against the distance stored when the pinch began.
 * Gestures that change the ranges push zoom history, sync the range selectors, request a redraw
 * and raise the zoom-changed event with the state captured before the change. The remaining
 * members build a SeriesRenderContext per series, fill reusable point buffers, draw split or
 * curved shapes, and decide, with a cached answer, whether the horizontal axis places series by
 * value or by category.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A Cartesian coordinate plot area that uses configurable X and Y axes.
/// Supports multiple series of different types (line, bar, scatter, etc.).
/// </summary>
public partial class CartesianChart : AxisGridPlotAreaChartBase
{
    /// <summary>
    /// Performs area pointer dragging when the view is panned or zoomed.
    /// </summary>
    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);

        // Moves over the range selector's own parts only hide the crosshair and return, so
        // dragging a selector never pans, zooms or draws a selection on the plot.
        if (IsRangeSelectorPart(e.Source))
        {
            // A redraw is requested only when a visible crosshair actually has to be removed, so
            // moving over the selector doesn't render on every move.
            if (CrosshairMode != CrosshairMode.None && CrosshairPosition2 != null)
            {
                CrosshairPosition2 = null;
                RequestUpdate();
            }
            return;
        }

        // The plot-area bounds are read on every move because panning, selection clamping and the
        // crosshair hit test all work in pixels relative to them.
        var position = e.GetPosition(this);
        var bounds = GetPlotArea();

        // Only pointers already present in activePointers get their position refreshed; a move
        // never adds an entry, so a move alone can't start a pinch.
        if (activePointers.ContainsKey(e.Pointer.Id))
        {
            activePointers[e.Pointer.Id] = position;
        }

        // Handle pinch-to-zoom with two pointers
        if (IsSelectingRange && activePointers.Count == 2)
        {
            // While a two-pointer pinch is active, EndPinchZoom recomputes the zoom from the
            // current pointer distance on every move, and the return skips panning, selection and
            // crosshair work for that move.
            EndPinchZoom();
            e.Handled = true;
            return;
        }

        // Handle drag panning
        if (isPanning)
        {
            // Deltas are measured from panStartPoint, so they hold the total drag since the pan
            // began rather than the step since the last move.
            var deltaX = position.X - panStartPoint.X;
            var deltaY = position.Y - panStartPoint.Y;

            // The state is captured before any override changes, so RaiseZoomChanged can report
            // how the view looked before this move.
            var originalState = CaptureZoomState();

            // isPanning marks a drag that is armed, while IsPanning turns true only once the
            // pointer has moved more than half a pixel on either axis; that second flag gives the
            // zoom history one entry per drag instead of one per move, and a press without real
            // movement adds none.
            if (!IsPanning && (Math.Abs(deltaX) > 0.5 || Math.Abs(deltaY) > 0.5))
            {
                PushZoomHistory();
                IsPanning = true;
            }

            var dataBounds = ComputeDataBounds();
            var (axisMin, axisMax, _) = GetVerticalRange(dataBounds.Minimum, dataBounds.Maximum);
            var (fullMinX, fullMaxX, _) = GetDataRange(dataBounds);

            if (CanZoomX)
            {
                // The horizontal drag is negated, while the vertical one below is passed as is.
                // Both go through ComputePannedRange with a forward and an inverse mapping between
                // values and normalized positions; horizontally, the numeric mapping is used when
                // IsHorizontalNumeric holds and the generic axis mapping otherwise.
                var (newStartX, newEndX) = ComputePannedRange(
                    PanOffsetX,
                    PanOffsetY,
                    -deltaX,
                    bounds.Width,
                    value => IsHorizontalNumeric()
                        ? HorizontalValueToNormalizedPosition(value, fullMinX, fullMaxX)
                        : ValueToAxisPosition(null, value, fullMinX, fullMaxX),
                    ratio => IsHorizontalNumeric()
                        ? HorizontalNormalizedPositionToValue(ratio, fullMinX, fullMaxX)
                        : AxisPositionToValue(null, ratio, fullMinX, fullMaxX));

                MinXOverride = newStartX;
                MaxXOverride = newEndX;
            }

            if (CanZoomY)
            {
                // The vertical pan passes ZoomAnchorX and ZoomAnchorY with the vertical delta and
                // the plot height, and maps through VerticalAxis so that axis's own scale is used.
                var (newMinY, newMaxY) = ComputePannedRange(
                    ZoomAnchorX,
                    ZoomAnchorY,
                    deltaY,
                    bounds.Height,
                    value => ValueToAxisPosition(VerticalAxis, value, axisMin, axisMax),
                    ratio => AxisPositionToValue(VerticalAxis, ratio, axisMin, axisMax));

                MinYOverride = newMinY;
                MaxYOverride = newMaxY;
            }

            // The range selectors are synced to the new overrides before the redraw is requested
            // and before the change event is raised with the state captured above.
            SyncRangeSelectors();
            RequestUpdate();
            RaiseZoomChanged(originalState, GetZoomAxis());

            e.Handled = true;
        }
        // Handle rubber-band selection
        else if (IsRangeSelecting)
        {
            // Clamp to axis bounds so selection doesn't exceed axis range
            var currentX = Math.Clamp(position.X, bounds.Left, bounds.Right);
            // Both coordinates are clamped to the plot area, and Min/Max with the start point give
            // a rectangle of positive size whichever way the drag runs: start (200, 50) and
            // current (120, 90) give the rectangle from (120, 50) to (200, 90).
            var currentY = Math.Clamp(position.Y, bounds.Top, bounds.Bottom);

            SelectionRect = new Rect(new Point(Math.Min(SelectionStartPoint.X, currentX), Math.Min(SelectionStartPoint.Y, currentY)), new Point(Math.Max(SelectionStartPoint.X, currentX), Math.Max(SelectionStartPoint.Y, currentY)));
            RequestUpdate();
            e.Handled = true;
        }

        // Update last pointer position for crosshair if mode is active
        if (CrosshairMode != CrosshairMode.None)
        {
            // The crosshair follows the pointer only inside the plot area and is cleared outside
            // it; while a crosshair mode is set, a redraw is requested on every move.
            if (bounds.Contains(position))
            {
                CrosshairPosition2 = position;
            }
            else
            {
                CrosshairPosition2 = null;
            }
            RequestUpdate();
        }
    }

    /// <summary>
    /// Clears the crosshair when pointer exits the area.
    /// </summary>
    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        // Leaving the control abandons an unfinished rubber-band selection, while a pan is not
        // ended here.
        CancelRangeSelect();

        if (CrosshairMode != CrosshairMode.None && CrosshairPosition2 != null)
        {
            CrosshairPosition2 = null;
            RequestUpdate();
        }
    }

    /// <summary>
    /// Performs area pointer dragging when the view is panned or zoomed.
    /// </summary>
    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);

        // Remove pointer from active pointers for pinch tracking
        activePointers.Remove(e.Pointer.Id);

        // Releases over range selector parts fall through only when a pinch, pan or rubber-band
        // gesture is active, so such a gesture still ends when the pointer lifts over a selector.
        if (IsRangeSelectorPart(e.Source))
        {
            if (!IsSelectingRange && !isPanning && !IsRangeSelecting)
            {
                return;
            }
        }

        // A pinch ends as soon as either pointer lifts. Any pointers still tracked are dropped and
        // pan and selection state is cleared too, so the finger still down does not continue a
        // gesture by itself.
        if (IsSelectingRange)
        {
            IsSelectingRange = false;
            if (activePointers.Count > 0)
            {
                activePointers.Clear();
            }
            EndPan();
            CancelRangeSelect();
            e.Handled = true;
        }
        else if (isPanning)
        {
            EndPan();
            e.Handled = true;
        }
        else if (IsRangeSelecting)
        {
            // The secondary pointer's capture is released before the selection is converted, so
            // later input is no longer routed only to this control.
            IsRangeSelecting = false;
            SecondaryPointer?.Capture(null);
            SecondaryPointer = null;

            var localBounds = GetPlotArea();
            // A selection of 10 pixels or less in every zoomable direction counts as a click and
            // only clears the rectangle; once one enabled direction exceeds that, every enabled
            // axis is zoomed to the rectangle.
            if ((CanZoomX && SelectionRect.Width > 10) ||
                (CanZoomY && SelectionRect.Height > 10))
            {
                // Both calls run before any override is written, so they see the ranges as they
                // stood before this zoom.
                var originalState = CaptureZoomState();
                PushZoomHistory();

                var dataBounds = ComputeDataBounds();
                var (axisMin, axisMax, _) = GetVerticalRange(dataBounds.Minimum, dataBounds.Maximum);
                var (fullMinX, fullMaxX, _) = GetDataRange(dataBounds);
                // Axes with no override yet fall back to the full data range as their current
                // visible range.
                var currentMinX = MinXOverride ?? fullMinX;
                var currentMaxX = MaxXOverride ?? fullMaxX;
                var currentMinY = MinYOverride ?? axisMin;
                var currentMaxY = MaxYOverride ?? axisMax;

                // Pixel edges become fractions of the plot area, with Y flipped because screen Y
                // grows downward, so the rectangle's bottom is the low end. For Top 0 and Height
                // 200, a rectangle spanning Y 50 to 150 gives normalizedStartY 0.25 and
                // normalizedEndY 0.75.
                var normalizedStartX = (SelectionRect.Left - localBounds.Left) / localBounds.Width;
                var normalizedEndX = (SelectionRect.Right - localBounds.Left) / localBounds.Width;
                var normalizedStartY = 1.0 - (SelectionRect.Bottom - localBounds.Top) / localBounds.Height;
                var normalizedEndY = 1.0 - (SelectionRect.Top - localBounds.Top) / localBounds.Height;

                if (CanZoomX)
                {
                    // Numeric horizontal axes slice the current range through the
                    // value-to-position mapping over the full data range, so the result follows
                    // the axis's own scale instead of a straight linear split.
                    if (IsHorizontalNumeric())
                    {
                        var (selectedMinX, selectedMaxX) = ComputeSlicedRange(
                            currentMinX,
                            currentMaxX,
                            normalizedStartX,
                            normalizedEndX,
                            value => HorizontalValueToNormalizedPosition(value, fullMinX, fullMaxX),
                            ratio => HorizontalNormalizedPositionToValue(ratio, fullMinX, fullMaxX));
                        MinXOverride = selectedMinX;
                        MaxXOverride = selectedMaxX;
                    }
                    else
                    {
                        // Category axes split the current span linearly: a visible range of 0 to
                        // 10 with fractions 0.2 and 0.5 becomes 2 to 5.
                        var spanX = currentMaxX - currentMinX;
                        MinXOverride = currentMinX + normalizedStartX * spanX;
                        MaxXOverride = currentMinX + normalizedEndX * spanX;
                    }
                }

                if (CanZoomY)
                {
                    // The vertical slice always goes through VerticalAxis's mapping, like the
                    // numeric horizontal case.
                    var (selectedMinY, selectedMaxY) = ComputeSlicedRange(
                        currentMinY,
                        currentMaxY,
                        normalizedStartY,
                        normalizedEndY,
                        value => ValueToAxisPosition(VerticalAxis, value, axisMin, axisMax),
                        ratio => AxisPositionToValue(VerticalAxis, ratio, axisMin, axisMax));
                    MinYOverride = selectedMinY;
                    MaxYOverride = selectedMaxY;
                }

                // The rectangle is reset after zooming so it is no longer drawn over the new view.
                SelectionRect = default;
                SyncRangeSelectors();
                RequestUpdate();
                RaiseZoomChanged(originalState, GetZoomAxis());
            }
            else
            {
                SelectionRect = default;
                RequestUpdate();
            }

            e.Handled = true;
        }
    }

    /// <summary>
    /// Ends a drag pan. The guard makes repeated calls harmless, and releasing the primary
    /// pointer's capture routes input normally again.
    /// </summary>
    private void EndPan()
    {
        if (!isPanning)
        {
            return;
        }

        isPanning = false;
        IsPanning = false;

        PrimaryPointer?.Capture(null);
        PrimaryPointer = null;
    }

    /// <summary>
    /// Abandons a rubber-band selection without zooming: the flag, the secondary pointer's capture
    /// and SelectionRect are cleared and a redraw removes the rectangle. Returns at once when no
    /// selection is running.
    /// </summary>
    private void CancelRangeSelect()
    {
        if (!IsRangeSelecting)
        {
            return;
        }

        IsRangeSelecting = false;
        SecondaryPointer?.Capture(null);
        SecondaryPointer = null;
        SelectionRect = default;
        RequestUpdate();
    }

    /// <summary>
    /// Starts a pinch only when exactly two pointers are tracked, recording their distance, their
    /// midpoint and the visible ranges as the starting state for later moves.
    /// </summary>
    private void BeginPinchZoom()
    {
        if (activePointers.Count != 2)
        {
            return;
        }

        IsSelectingRange = true;
        // The order of the two dictionary values doesn't matter, since both the distance and the
        // midpoint are symmetric in the two points.
        var pointers = activePointers.Values.ToList();
        var p1 = pointers[0];
        var p2 = pointers[1];

        // Calculate distance between the two pointers
        var dx = p2.X - p1.X;
        // The pointer distance is kept in SelectionAnchorX as the reference for the zoom factor;
        // for example, pointers at (100, 100) and (400, 500) give 500.
        var dy = p2.Y - p1.Y;
        SelectionAnchorX = Math.Sqrt(dx * dx + dy * dy);

        // Calculate center point between pointers
        LastPointerPosition = new Point((p1.X + p2.X) / 2, (p1.Y + p2.Y) / 2);

        // Store current pan state at the start of pinch
        var dataBounds = ComputeDataBounds();
        // The X range goes into ZoomAccumulatorX and ZoomAccumulatorY and the Y range into
        // LastZoomLevelX and LastZoomLevelY, each falling back to the full range where no override
        // is set. History is pushed once per pinch here, not on each move.
        var (axisMin, axisMax, _) = GetVerticalRange(dataBounds.Minimum, dataBounds.Maximum);
        var (fullMinX, fullMaxX, _) = GetDataRange(dataBounds);
        ZoomAccumulatorX = MinXOverride ?? fullMinX;
        ZoomAccumulatorY = MaxXOverride ?? fullMaxX;
        LastZoomLevelX = MinYOverride ?? axisMin;
        LastZoomLevelY = MaxYOverride ?? axisMax;
        PushZoomHistory();
    }

    /// <summary>
    /// Applies a pinch. It needs exactly two pointers, a positive starting distance and a pinch
    /// center inside the plot area, and otherwise changes nothing.
    /// </summary>
    private void EndPinchZoom()
    {
        if (activePointers.Count != 2 || SelectionAnchorX <= 0)
        {
            return;
        }

        var bounds = GetPlotArea();
        // The center is LastPointerPosition, which BeginPinchZoom sets to the midpoint of the two
        // pointers.
        if (!bounds.Contains(LastPointerPosition))
        {
            return;
        }

        // Calculate current distance
        var pointers = activePointers.Values.ToList();
        var p1 = pointers[0];
        var p2 = pointers[1];
        var dx = p2.X - p1.X;
        var dy = p2.Y - p1.Y;
        var currentDistance = Math.Sqrt(dx * dx + dy * dy);

        // A current distance of zero, when both pointers share one spot, would divide by zero, so
        // the zoom is skipped.
        if (currentDistance <= 0)
        {
            return;
        }

        // Calculate zoom factor
        var zoomFactor = SelectionAnchorX / currentDistance;

        // The factor is starting distance over current distance: pointers that started 200 pixels
        // apart and are now 400 apart give 0.5, and pulling them closer than they started gives a
        // factor above 1.
        var dataBounds = ComputeDataBounds();
        var (axisMin, axisMax, _) = GetVerticalRange(dataBounds.Minimum, dataBounds.Maximum);
        var (fullMinX, fullMaxX, _) = GetDataRange(dataBounds);

        // Normalized position of pinch center
        var centerNormX = (LastPointerPosition.X - bounds.Left) / bounds.Width;
        // The center is normalized like the selection, with Y flipped so 0 is the bottom of the
        // plot area.
        var centerNormY = 1.0 - (LastPointerPosition.Y - bounds.Top) / bounds.Height;

        var originalState = CaptureZoomState();

        if (CanZoomX)
        {
            // The zoom is computed from the ranges stored when the pinch began rather than from
            // the current overrides, so each move recalculates from that start instead of building
            // on the previous move.
            var (zoomedMinX, zoomedMaxX) = ComputeHorizontalZoomRange(
                fullMinX,
                fullMaxX,
                ZoomAccumulatorX,
                ZoomAccumulatorY,
                centerNormX,
                zoomFactor);
            MinXOverride = zoomedMinX;
            MaxXOverride = zoomedMaxX;
        }

        if (CanZoomY)
        {
            var (zoomedMinY, zoomedMaxY) = ComputeVerticalZoomRange(
                axisMin,
                axisMax,
                LastZoomLevelX,
                LastZoomLevelY,
                centerNormY,
                zoomFactor);
            MinYOverride = zoomedMinY;
            MaxYOverride = zoomedMaxY;
        }

        SyncRangeSelectors();
        RequestUpdate();
        RaiseZoomChanged(originalState, GetZoomAxis());
    }

    /// <summary>
    /// Gets the category-to-index mapping from the cached data bounds, or an empty
    /// reusable dictionary when nothing is cached.
    /// </summary>
    internal Dictionary<object, int> GetCategoryIndices()
    {
        // With cached bounds, the map is built from their items. Otherwise the shared
        // EmptyCategoryMap is cleared and returned, so each empty call hands out the same instance
        // and wipes anything a caller put in it.
        if (CachedBounds is { } cached)
            return GetCategoryMap(cached.Items);
        EmptyCategoryMap.Clear();
        return EmptyCategoryMap;
    }

    /// <summary>
    /// Counts the pixel points a series produces. CategoryIndexMap is reused only when its entry
    /// count equals the label count; that size match is the only check, and otherwise a fresh map
    /// is built from orderedXLabels.
    /// </summary>
    internal int CountSeriesPoints(Rect plotBounds, CartesianSeries series, List<object> orderedXLabels, double minX, double maxX, double crosshairX = 0, double crosshairY = 0)
    {
        Dictionary<object, int> categoryToIndex;
        if (CategoryIndexMap is { Count: int count } &&
            count == orderedXLabels.Count)
        {
            categoryToIndex = CategoryIndexMap;
        }
        else
        {
            categoryToIndex = GetCategoryMap(orderedXLabels);
        }

        return GetSeriesPixelPoints(plotBounds, series, orderedXLabels, minX, maxX, categoryToIndex, crosshairX, crosshairY).Count;
    }

    /// <summary>
    /// Each render entry point clears HitRegions, raises a negative SeriesIndex to 0 for the
    /// palette lookup, falls back from Fill to the palette brush and from Stroke to that fill, then
    /// hands everything to the series in one SeriesRenderContext.
    /// </summary>
    internal void RenderLineSeries(DrawingContext context, Rect plotBounds, LineSeries series, List<object> orderedXLabels, Dictionary<object, int> categoryToIndex, double minX, double maxX, double crosshairX = 0, double crosshairY = 0)
    {
        HitRegions.Clear();
        var seriesIndex = ((ChartSeries)(object)series).SeriesIndex < 0 ? 0 : ((ChartSeries)(object)series).SeriesIndex;
        var fallbackBrush = series.Fill ?? GetSeriesBrush(seriesIndex);
        var strokeBrush = series.Stroke ?? fallbackBrush;
        var renderContext = new SeriesRenderContext(context, plotBounds, orderedXLabels, categoryToIndex, minX, maxX, fallbackBrush, strokeBrush, crosshairX, crosshairY, seriesIndex, this);
        series.RenderSeries(in renderContext);
    }

    /// <summary>
    /// Same steps as RenderLineSeries for an area series, including clearing HitRegions before the
    /// series renders.
    /// </summary>
    internal void RenderAreaSeries(DrawingContext context, Rect plotBounds, AreaSeries series, List<object> orderedXLabels, Dictionary<object, int> categoryToIndex, double minX, double maxX, double crosshairX = 0, double crosshairY = 0)
    {
        HitRegions.Clear();
        var seriesIndex = ((ChartSeries)(object)series).SeriesIndex < 0 ? 0 : ((ChartSeries)(object)series).SeriesIndex;
        var fallbackBrush = series.Fill ?? GetSeriesBrush(seriesIndex);
        var strokeBrush = series.Stroke ?? fallbackBrush;
        var renderContext = new SeriesRenderContext(context, plotBounds, orderedXLabels, categoryToIndex, minX, maxX, fallbackBrush, strokeBrush, crosshairX, crosshairY, seriesIndex, this);
        series.RenderSeries(in renderContext);
    }

    /// <summary>
    /// Same steps for a bar series; for example, SeriesIndex -1 with no Fill or Stroke uses
    /// GetSeriesBrush(0) for both.
    /// </summary>
    internal void RenderBarSeries(DrawingContext context, Rect plotBounds, BarSeries series, List<object> orderedXLabels, Dictionary<object, int> categoryToIndex, double minX, double maxX, double crosshairX = 0, double crosshairY = 0)
    {
        HitRegions.Clear();
        var seriesIndex = ((ChartSeries)(object)series).SeriesIndex < 0 ? 0 : ((ChartSeries)(object)series).SeriesIndex;
        var fallbackBrush = series.Fill ?? GetSeriesBrush(seriesIndex);
        var strokeBrush = series.Stroke ?? fallbackBrush;
        var renderContext = new SeriesRenderContext(context, plotBounds, orderedXLabels, categoryToIndex, minX, maxX, fallbackBrush, strokeBrush, crosshairX, crosshairY, seriesIndex, this);
        series.RenderSeries(in renderContext);
    }

    /// <summary>
    /// Collects a series' data points into the reusable <see cref="dataPointBuffer"/>.
    /// The caller must consume the result before the next call to this method.
    /// </summary>
    internal List<CartesianDataPoint> CollectDataPoints(CartesianSeries s)
    {
        // The returned list is the shared buffer itself, so a second call, even for another
        // series, overwrites what an earlier caller got back.
        dataPointBuffer.Clear();
        foreach (var point in s.GetDataPoints())
            dataPointBuffer.Add(point);
        return dataPointBuffer;
    }

    /// <summary>
    /// Collects a series' point/item pairs into the reusable
    /// <see cref="dataPointWithItemBuffer"/>. The caller must consume the result before the
    /// next call to this method.
    /// </summary>
    internal List<CartesianDataPointWithItem> CollectDataPointsWithItems(CartesianSeries s)
    {
        // The pair buffer follows the same rule: it is emptied and refilled on each call.
        dataPointWithItemBuffer.Clear();
        foreach (var item in s.GetDataPointsWithItems())
            dataPointWithItemBuffer.Add(item);
        return dataPointWithItemBuffer;
    }

    /// <summary>
    /// Applies the empty-point mode to <paramref name="y"/>. Callers should
    /// <c>continue</c> (skip) when this returns <c>false</c>.
    /// </summary>
    internal static bool TryNormalizeEmptyValue(double y, EmptyPointMode emptyPointMode, out double clampedY)
    {
        // Infinite values are always skipped. NaN becomes 0 only under EmptyPointMode.Zero and is
        // skipped in every other mode, and finite values pass unchanged. For example, NaN with
        // Zero yields true and 0, while positive infinity with Zero still yields false.
        clampedY = y;
        if (double.IsInfinity(y))
        {
            return false;
        }

        if (double.IsNaN(y))
        {
            if (emptyPointMode == EmptyPointMode.Zero)
            {
                clampedY = 0;
                return true;
            }

            return false;
        }

        return true;
    }

    /// <summary>
    /// While diagnostics are enabled, this stores the point count in LastSeriesIndex for the next
    /// ReportRenderDiagnostics call, raising negative counts to 0.
    /// </summary>
    private void SetDecimatedPointCount(int pointCount)
    {
        if (AreRenderDiagnosticsEnabled)
        {
            LastSeriesIndex = Math.Max(0, pointCount);
        }
    }

    /// <summary>
    /// Records rendered points, the decimation pair of stored count and segment count, and the
    /// geometry built. It then resets the stored count to 0 so the count can't carry into the next
    /// report. Does nothing when diagnostics are off.
    /// </summary>
    internal void ReportRenderDiagnostics(int segmentCount, int pathSegmentsBuilt)
    {
        if (!AreRenderDiagnosticsEnabled)
        {
            return;
        }

        RecordRenderedDataPoints(segmentCount);
        RecordDecimatedDataPoints(LastSeriesIndex, segmentCount);
        RecordRenderGeometry(pathSegmentsBuilt);
        LastSeriesIndex = 0;
    }

    /// <summary>
    /// Drops a stored count without recording it, again only while diagnostics are enabled.
    /// </summary>
    internal void ResetRenderDiagnostics()
    {
        if (AreRenderDiagnosticsEnabled)
        {
            LastSeriesIndex = 0;
        }
    }

    /// <summary>
    /// Returns the brush for an individual data point read from <paramref name="path"/>, or
    /// <paramref name="fallback" /> when the path is empty or the item has no value.
    /// Accessors are cached against the (item type, path) pair so the
    /// per-render cost is one type comparison plus the actual value read.
    /// </summary>
    internal IBrush? GetPointBrush(object? item, string? path, IBrush? fallback)
    {
        // A null item or an empty path means no per-point brush, so the fallback is returned
        // without touching the cache.
        if (item is null || string.IsNullOrEmpty(path))
            return fallback;

        var type = item.GetType();
        // One accessor is cached, keyed on item type and path in DataItemType and LabelFormat. A
        // new pair rebuilds it, so alternating types or paths rebuild on every call, and a failed
        // build leaves SeriesBrushSelector null so the next call tries again.
        if (SeriesBrushSelector is null || DataItemType != type || LabelFormat != path)
        {
            DataItemType = type;
            LabelFormat = path;
            SeriesBrushSelector = PropertyAccessor.CreateGetter<IBrush>(type, path);
        }

        if (SeriesBrushSelector is null)
            return fallback;

        // A null read also falls back, so fallback is returned whenever no brush is found.
        return PropertyAccessor.InvokeOrDefault<IBrush>(SeriesBrushSelector, item, "reading point brush", fallback) ?? fallback;
    }

    /// <summary>
    /// Fills a closed quadrilateral, splitting it at the midpoints of its top and bottom
    /// edges: the start half is filled with <paramref name="startBrush"/> and the end half
    /// with <paramref name="endBrush"/>. When both brushes are equal, the full quad is
    /// filled in one call.
    /// </summary>
    internal static void DrawSplitQuadrilateral(DrawingContext context, Point topLeft, Point topRight, Point bottomRight, Point bottomLeft, IBrush startBrush, IBrush endBrush)
    {
        // Equal brushes need one fill; otherwise the shape is cut along the line joining the top
        // and bottom midpoints. For a top edge (0, 0)-(10, 0) and a bottom edge (0, 20)-(10, 20),
        // the start half spans X 0 to 5 and the end half X 5 to 10.
        if (AreBrushesEqual(startBrush, endBrush))
        {
            DrawQuadrilateral(context, topLeft, topRight, bottomRight, bottomLeft, startBrush);
            return;
        }

        var topMid = GetMidpoint(topLeft, topRight);
        var bottomMid = GetMidpoint(bottomLeft, bottomRight);
        DrawQuadrilateral(context, topLeft, topMid, bottomMid, bottomLeft, startBrush);
        DrawQuadrilateral(context, topMid, topRight, bottomRight, bottomMid, endBrush);
    }

    /// <summary>
    /// Fills one closed quadrilateral with a single brush.
    /// </summary>
    internal static void DrawQuadrilateral(DrawingContext context, Point topLeft, Point topRight, Point bottomRight, Point bottomLeft, IBrush brush)
    {
        // The figure is written inside the using block, so the geometry context is closed before
        // the geometry is drawn.
        var geometry = new StreamGeometry();
        using (var sgc = geometry.Open())
        {
            AppendQuadFigure(sgc, topLeft, topRight, bottomRight, bottomLeft);
        }

        // Only a brush is passed; the null pen means no outline is stroked.
        context.DrawGeometry(brush, null, geometry);
    }

    /// <summary>
    /// Starts at bottom-left, runs up the left edge, across the top and down the right edge.
    /// Closing the figure adds the bottom edge back to the start, and the true flag marks the
    /// figure as filled.
    /// </summary>
    internal static void AppendQuadFigure(StreamGeometryContext sgc, Point topLeft, Point topRight, Point bottomRight, Point bottomLeft)
    {
        sgc.BeginFigure(bottomLeft, true);
        sgc.LineTo(topLeft, true);
        sgc.LineTo(topRight, true);
        sgc.LineTo(bottomRight, true);
        sgc.EndFigure(true);
    }

    /// <summary>
    /// Fills a closed shape whose top edge is a cubic Bezier curve and whose bottom edge
    /// runs between two baseline points.
    /// </summary>
    internal static void DrawCurvedQuadrilateral(DrawingContext context, Point curveStart, Point control1, Point control2, Point curveEnd, Point baseStart, Point baseEnd, IBrush brush)
    {
        // Same pattern as DrawQuadrilateral: the context is closed before the filled geometry is
        // drawn without a pen.
        var geometry = new StreamGeometry();
        using (var sgc = geometry.Open())
        {
            AppendCurvedQuadFigure(sgc, curveStart, control1, control2, curveEnd, baseStart, baseEnd);
        }

        context.DrawGeometry(brush, null, geometry);
    }

    /// <summary>
    /// Goes from baseStart to curveStart, along the cubic curve to curveEnd, then to baseEnd;
    /// closing the figure draws the baseline back to baseStart.
    /// </summary>
    internal static void AppendCurvedQuadFigure(StreamGeometryContext sgc, Point curveStart, Point control1, Point control2, Point curveEnd, Point baseStart, Point baseEnd)
    {
        sgc.BeginFigure(baseStart, true);
        sgc.LineTo(curveStart, true);
        sgc.CubicBezierTo(control1, control2, curveEnd, true);
        sgc.LineTo(baseEnd, true);
        sgc.EndFigure(true);
    }

    /// <summary>
    /// Linear midpoint between two points.
    /// </summary>
    internal static Point GetMidpoint(Point a, Point b) => new((a.X + b.X) / 2, (a.Y + b.Y) / 2);

    /// <summary>
    /// Reference-or-equals check. The <c>Equals</c> fallback covers brushes that render
    /// identically but don't share a reference.
    /// </summary>
    internal static bool AreBrushesEqual(IBrush? a, IBrush? b) =>
        ReferenceEquals(a, b) || Equals(a, b);

    /// <summary>
    /// When the brushes differ, the line is split at its midpoint. Both pens come from PenCache
    /// with the same thickness, dash, cap and join, so only the brush differs between the halves.
    /// </summary>
    internal static void DrawSplitLine(DrawingContext context, Point start, Point end, IBrush startBrush, IBrush endBrush, double thickness, IDashStyle? dashStyle, PenLineCap lineCap, PenLineJoin lineJoin)
    {
        if (AreBrushesEqual(startBrush, endBrush))
        {
            var pen = PenCache.GetPen(startBrush, thickness, dashStyle, lineCap, lineJoin);
            context.DrawLine(pen, start, end);
            return;
        }

        var mid = GetMidpoint(start, end);
        var startPen = PenCache.GetPen(startBrush, thickness, dashStyle, lineCap, lineJoin);
        var endPen = PenCache.GetPen(endBrush, thickness, dashStyle, lineCap, lineJoin);
        context.DrawLine(startPen, start, mid);
        context.DrawLine(endPen, mid, end);
    }

    /// <summary>
    /// Appends one open, unfilled straight segment to an existing geometry context instead of
    /// drawing it at once.
    /// </summary>
    internal static void AppendLineFigure(StreamGeometryContext sgc, Point start, Point end)
    {
        sgc.BeginFigure(start, false);
        sgc.LineTo(end, true);
        sgc.EndFigure(false);
    }

    /// <summary>
    /// Splits a cubic Bezier at t = 0.5 by repeated midpoints (de Casteljau). For p0 (0, 0), p1 (0,
    /// 4), p2 (4, 4) and p3 (4, 0), this gives p01 (0, 2), p12 (2, 4), p23 (4, 2), p012 (1, 3),
    /// p123 (3, 3) and split (2, 3), which lies on the curve.
    /// </summary>
    internal static (BezierSegment LeftSegment, BezierSegment RightSegment, Point SplitPoint) SplitBezierSegment(Point p0, Point p1, Point p2, Point p3)
    {
        var p01 = GetMidpoint(p0, p1);
        var p12 = GetMidpoint(p1, p2);
        var p23 = GetMidpoint(p2, p3);
        var p012 = GetMidpoint(p01, p12);
        var p123 = GetMidpoint(p12, p23);
        var split = GetMidpoint(p012, p123);
        return (
            new BezierSegment(p0, p01, p012, split),
            new BezierSegment(split, p123, p23, p3),
            split);
    }

    /// <summary>
    /// Strokes a single cubic Bezier segment with one pen.
    /// </summary>
    internal static void DrawBezierSegment(DrawingContext context, BezierSegment segment, IBrush brush, double thickness, IDashStyle? dashStyle, PenLineCap lineCap, PenLineJoin lineJoin)
    {
        // The geometry is drawn with a pen but no fill brush, so only the curve itself is stroked.
        var pen = PenCache.GetPen(brush, thickness, dashStyle, lineCap, lineJoin);
        var geometry = new StreamGeometry();
        using (var sgc = geometry.Open())
        {
            AppendBezierFigure(sgc, segment);
        }

        context.DrawGeometry(null, pen, geometry);
    }

    /// <summary>
    /// An open, unfilled figure with one cubic segment, the stroke-only counterpart of
    /// AppendCurvedQuadFigure.
    /// </summary>
    internal static void AppendBezierFigure(StreamGeometryContext sgc, BezierSegment segment)
    {
        sgc.BeginFigure(segment.Start, false);
        sgc.CubicBezierTo(segment.Control1, segment.Control2, segment.End, true);
        sgc.EndFigure(false);
    }

    /// <summary>
    /// Largest position covered by the labels and <paramref name="maximumNormalizedPosition"/>;
    /// non-finite positions fall back to the last label index.
    /// </summary>
    internal static double GetClampedMaxValue(IReadOnlyList<object> orderedXLabels, double maximumNormalizedPosition)
    {
        // Empty labels use negative infinity so that Math.Max ignores them. With five labels the
        // last index is 4: a maximum of 7.3 gives 7.3, 2 gives 4, and NaN gives 4. With no labels,
        // a NaN maximum is returned as is.
        var lastIndex = orderedXLabels.Count > 0 ? orderedXLabels.Count - 1 : double.NegativeInfinity;
        if (double.IsFinite(maximumNormalizedPosition))
        {
            return Math.Max(lastIndex, maximumNormalizedPosition);
        }

        if (lastIndex != double.NegativeInfinity)
        {
            return lastIndex;
        }

        return maximumNormalizedPosition;
    }

    /// <summary>
    /// Turns the largest covered position into a count of index slots: 7.3 gives 8 and 4 gives 5.
    /// Non-finite or negative results give 0, and the count is capped at int.MaxValue.
    /// </summary>
    internal static int GetPointCount(IReadOnlyList<object> orderedXLabels, double maximumNormalizedPosition)
    {
        var maximumCategoryPosition = GetClampedMaxValue(orderedXLabels, maximumNormalizedPosition);
        if (!double.IsFinite(maximumCategoryPosition) || maximumCategoryPosition < 0d)
        {
            return 0;
        }

        return (int)Math.Min(int.MaxValue, Math.Floor(maximumCategoryPosition) + 1d);
    }

    /// <summary>
    /// Whether the value-like horizontal axis (numerical, logarithmic or datetime) plots
    /// the visible series on a continuous scale. The result is cached.
    /// </summary>
    internal bool IsHorizontalContinuous()
    {
        // The answer cached in CachedAutoRange is returned until that field is reset, so series or
        // axis changes have no effect on it until then.
        if (CachedAutoRange.HasValue)
            return CachedAutoRange.Value;

        var result = ComputeHorizontalContinuous();
        CachedAutoRange = result;
        return result;
    }

    private bool ComputeHorizontalContinuous()
    {
        // Only numerical, logarithmic and datetime axes can be continuous; any other horizontal
        // axis means category placement.
        if (HorizontalAxis is not NumericalAxis &&
            HorizontalAxis is not LogarithmicAxis &&
            HorizontalAxis is not DateTimeAxis)
            return false;

        var seenDataSeries = false;
        // Hidden series and series classified Primary are ignored, and one Tertiary series forces
        // category placement for the whole axis. Any other classification marks a data series as
        // seen, and the result is true only when one was seen.
        foreach (var series in Series2)
        {
            if (!series.IsVisible)
                continue;

            switch (ClassifySeriesKind(series))
            {
                case AxisKind.Primary:
                    continue;
                case AxisKind.Tertiary:
                    return false;
                default:
                    seenDataSeries = true;
                    break;
            }
        }

        return seenDataSeries;
    }

    /// <summary>
    /// A series plots by value only when the whole axis is continuous and the series itself
    /// classifies as Secondary.
    /// </summary>
    internal bool CanPlotContinuous(CartesianSeries series)
        => IsHorizontalContinuous() && IsContinuousSeries(series);

    /// <summary>
    /// Gives the same answer as IsHorizontalContinuous.
    /// </summary>
    internal bool IsHorizontalNumeric()
        => IsHorizontalContinuous();

    internal bool TryGetHorizontalPosition(object? x, out double horizontal)
        => TryConvertHorizontalValue(x, out horizontal);

    private bool IsContinuousSeries(CartesianSeries series)
        => ClassifySeriesKind(series) == AxisKind.Secondary;

    /// <summary>
    /// The checks run in order and the first that applies decides: Primary when no usable point
    /// exists, Tertiary when points exist but can't be placed by value, and Secondary when
    /// placement by value works.
    /// </summary>
    private AxisKind ClassifySeriesKind(CartesianSeries series)
    {
        // A series that can't use a continuous axis blocks it only when it actually has points.
        if (!series.SupportsContinuousHorizontalAxis)
            return HasAnyDataPoints(series)
                ? AxisKind.Tertiary
                : AxisKind.Primary;

        if (HorizontalAxis is not NumericalAxis &&
            HorizontalAxis is not LogarithmicAxis &&
            HorizontalAxis is not DateTimeAxis)
            return AxisKind.Tertiary;

        // A trendline with a source takes its source's classification, recursing through chained
        // trendlines.
        if (series is ChartTrendlineSeries trendline && trendline.SourceSeries is { } source)
            return ClassifySeriesKind(source);

        // A bare list of numbers with no CategoryPath is treated like an unsupported series unless
        // the series is scatter-like; scatter-like series go on to the per-point scan.
        if (HasNumericItemsSource(series) && !IsScatterLikeSeries(series))
        {
            return HasAnyDataPoints(series)
                ? AxisKind.Tertiary
                : AxisKind.Primary;
        }

        var hasValueItem = false;
        // Invalid points are skipped, and the first point whose X can't be converted makes the
        // series Tertiary. At least one convertible point makes it Secondary, and a series of only
        // invalid points stays Primary.
        foreach (var dataPoint in series.GetDataPoints())
        {
            var (x, y) = dataPoint;
            if (IsInvalidPoint(x, y))
                continue;

            if (!TryConvertHorizontalValue(x, out _))
                return AxisKind.Tertiary;

            hasValueItem = true;
        }

        return hasValueItem
            ? AxisKind.Secondary
            : AxisKind.Primary;
    }

    /// <summary>
    /// A point is unusable when Y is not finite, X is null, or X is a non-finite double or float;
    /// for example, (3, NaN) and (double.PositiveInfinity, 1) are both invalid.
    /// </summary>
    private static bool IsInvalidPoint(object? x, double y)
        => !double.IsFinite(y) || x is null || IsNonFiniteNumber(x);

    /// <summary>
    /// Only double and float are tested for non-finite values; every other type counts as finite.
    /// </summary>
    private static bool IsNonFiniteNumber(object x) => x switch
    {
        double d => !double.IsFinite(d),
        float f => !float.IsFinite(f),
        _ => false
    };

    /// <summary>
    /// Returns at the first element, so at most one point is enumerated.
    /// </summary>
    private static bool HasAnyDataPoints(CartesianSeries series)
    {
        foreach (var _ in series.GetDataPoints())
            return true;
        return false;
    }

    /// <summary>
    /// A non-empty CategoryPath rules this out before ItemsSource is checked, and only double, int,
    /// float and decimal lists count.
    /// </summary>
    private static bool HasNumericItemsSource(CartesianSeries series)
    {
        if (!string.IsNullOrEmpty(series.CategoryPath))
            return false;

        return series.ItemsSource is IList<double> or IList<int> or IList<float> or IList<decimal>;
    }

    private static bool IsLineLikeSeries(CartesianSeries series) =>
        series is LineSeries or AreaSeries or ScatterLineSeries or ScatterSeries or BubbleSeries or
        BarSeries or SplineSeries or SplineAreaSeries or StepLineSeries or StreamGraphSeries or
        DotPlotSeries or LollipopSeries or PictorialBarSeries or VarianceSeries;

    /// <summary>
    /// Used by ClassifySeriesKind to exempt these three series types from the numeric-list rule.
    /// </summary>
    private static bool IsScatterLikeSeries(CartesianSeries series) =>
        series is ScatterSeries or BubbleSeries or ScatterLineSeries;

    /// <summary>
    /// Reads a data point's horizontal <see cref="double"/> value for numerical,
    /// logarithmic, and datetime axes.
    /// </summary>
    internal bool TryConvertHorizontalValue(object? x, out double horizontal)
    {
        // The output starts as NaN and stays NaN on every false return.
        horizontal = double.NaN;
        if (x is null)
            return false;

        // Datetime axes accept only DateTime and DateTimeOffset, both as tick counts. An offset
        // value is converted to UTC first, so one instant written with different offsets lands at
        // one position.
        if (HorizontalAxis is DateTimeAxis)
        {
            if (x is DateTime dt)
            {
                horizontal = dt.Ticks;
                return true;
            }
            if (x is DateTimeOffset dto)
            {
                horizontal = dto.UtcDateTime.Ticks;
                return true;
            }
            return false;
        }

        if (HorizontalAxis is not NumericalAxis && HorizontalAxis is not LogarithmicAxis)
            return false;

        // Common numeric types convert directly; a decimal is cast, which always yields a finite
        // double.
        double xValue;
        switch (x)
        {
            case double d:
                xValue = d;
                break;
            case float f:
                xValue = f;
                break;
            case int i:
                xValue = i;
                break;
            case long l:
                xValue = l;
                break;
            case short s:
                xValue = s;
                break;
            case byte b:
                xValue = b;
                break;
            case decimal m:
                xValue = (double)m;
                break;
            case uint ui:
                xValue = ui;
                break;
            case ulong ul:
                xValue = ul;
                break;
            // Other IConvertible types, such as sbyte or ushort, convert through the invariant
            // culture. bool and string are excluded, so true or "12" never become positions, and a
            // type whose conversion throws, such as char, is reported as a warning and rejected.
            case IConvertible convertible when x is not bool && x is not string:
                try
                {
                    xValue = convertible.ToDouble(CultureInfo.InvariantCulture);
                }
                catch (Exception ex)
                {
                    PropertyAccessor.ReportWarning("converting horizontal axis value from '" + x.GetType().Name + "'", ex);
                    return false;
                }
                break;
            default:
                return false;
        }

        // NaN or infinite results, such as double.NaN passed as X, are rejected before the
        // axis-specific check.
        if (!double.IsFinite(xValue))
            return false;

        // Logarithmic axis only produces finite values for x > 0; zero and negatives
        // would TransformValue to -inf / NaN downstream, so classify them as unusable
        // instead of leaking a non-finite position into the renderers. Numerical axes
        // linearly extend any finite value, so they don't need the lower-bound check.
        if (HorizontalAxis is LogarithmicAxis && xValue <= 0)
            return false;

        horizontal = xValue;
        return true;
    }
}
