/*
 * Draws a trackball (crosshair plus value tooltips) over a CartesianChart. Pointer events on the
 * chart record the pointer position only while it lies inside the chart's last plot bounds. The
 * chart then calls Render with a drawing context and the plot area. Vertical mode snaps to the
 * nearest category slot or numeric X value; horizontal mode snaps to the data point closest in Y.
 * Both modes then draw the line, halos and tooltips. EnsureCache builds per-series lookup tables
 * that Render and the internal helpers share, and Dispose detaches the pointer handlers.
 */
using System;
using System.Collections.Generic;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Trackball/crosshair tooltip system for CartesianChart.
    /// Tracks pointer position and renders value indicators at the nearest data points.
    /// </summary>
    public class ChartTrackball : IDisposable
    {
        /// <summary>
        /// These static fills are shared by every instance; GetTooltipBrushes picks one of them
        /// according to chart.IsDarkMode.
        /// </summary>
        private static readonly IBrush DarkTooltipFill = new SolidColorBrush(Color.Parse("#303030"), 1.0);
        private static readonly IBrush LightTooltipFill = new SolidColorBrush(Color.Parse("#F0F0F0"), 1.0);

        /// <summary>
        /// One data point as cached by EnsureCache. Index is the category slot, or -1 when the
        /// category has none. Key is the raw category. Position is the horizontal axis coordinate,
        /// or NaN when none could be derived. Value is the data value.
        /// </summary>
        private readonly struct SeriesSample
        {
            private readonly int index;
            private readonly object? key;
            private readonly double position;
            private readonly double value;

            public SeriesSample(int index, object? key, double position, double value)
            {
                this.index = index;
                this.key = key;
                this.position = position;
                this.value = value;
            }

            public int Index => index;
            public object? Key => key;
            public double Position => position;
            public double Value => value;
        }

        private readonly CartesianChart chart;
        /// <summary>
        /// This is the last pointer location in chart coordinates. It is kept only while the
        /// pointer is inside the last plot bounds; null means Render draws nothing.
        /// </summary>
        private System.Nullable<Point> pointerPosition;
        private bool disposed;
        private Typeface? cachedTypeface;
        private FontFamily? cachedFontFamily;
        /// <summary>
        /// EnsureCache compares this by reference. A new list instance rebuilds the tables. Changes
        /// made in place to the same list cause a rebuild only if they change the sequential-index
        /// check or the axis mode.
        /// </summary>
        private List<object>? cachedCategories;
        /// <summary>
        /// Maps each category to its position. It is null when the categories are exactly the
        /// indices 0..n-1, because the index then stands in for the lookup.
        /// </summary>
        private Dictionary<object, int>? categoryIndexMap;
        private bool categoriesAreIndices;
        private bool cachedUsesNumericAxis;
        /// <summary>
        /// Holds every data point of each visible series, in data order. Numeric snapping, numeric
        /// lookups and horizontal mode read it. seriesCategoryValues keeps only the first value per
        /// category and serves index-mode lookups.
        /// </summary>
        private Dictionary<CartesianSeries, List<SeriesSample>>? seriesSamples;
        private Dictionary<CartesianSeries, Dictionary<object, double>>? seriesCategoryValues;
        /// <summary>
        /// Both GetSeriesPoints methods return this same list, cleared at the start of each call. A
        /// caller must finish with one result before asking for another, and DrawTooltips sorts it
        /// in place.
        /// </summary>
        private List<(CartesianSeries Series, double Value, Point Pos)>? seriesPointBuffer;

        /// <summary>
        /// The constructor subscribes to the chart's pointer events right away, so the handlers
        /// stay attached until Dispose is called.
        /// </summary>
        public ChartTrackball(CartesianChart chart)
        {
            this.chart = chart;
            this.chart.PointerMoved += OnPointerMoved;
            this.chart.PointerExited += OnPointerExited;
        }

        /// <summary>
        /// Every path except TrackballMode.None ends with an update request, so the crosshair
        /// follows the pointer or disappears on the next render.
        /// </summary>
        private void OnPointerMoved(object? sender, PointerEventArgs e)
        {
            if (chart.TrackballMode == TrackballMode.None)
            {
                return;
            }
            // When the pointer is over the range selector, the trackball is hidden rather than
            // drawn over that part of the chart.
            if (chart.IsRangeSelectorPart(e.Source))
            {
                pointerPosition = null;
                chart.RequestUpdate();
                return;
            }
            // The position is taken relative to the chart, which is the same space
            // GetLastPlotBounds is compared in.
            Point localPos = e.GetPosition(chart);
            if (chart.GetLastPlotBounds().Contains(localPos))
            {
                pointerPosition = localPos;
            }
            else
            {
                pointerPosition = null;
            }
            chart.RequestUpdate();
        }

        private void OnPointerExited(object? sender, PointerEventArgs e)
        {
            pointerPosition = null;
            chart.RequestUpdate();
        }

        /// <summary>
        /// Resolves the data window and the visible slice, then branches on TrackballMode. Any
        /// failed snap or lookup ends the call early, possibly after the crosshair line has already
        /// been drawn.
        /// </summary>
        public void Render(DrawingContext context, Rect plotArea)
        {
            // The pointer position is null whenever the pointer is off the plot area or over a
            // child that chart.IsRangeSelectorPart accepts, so nothing is drawn in those cases.
            if (chart.TrackballMode == TrackballMode.None || pointerPosition == null) return;

            Point pointerPos = pointerPosition.Value;
            CartesianChart.ChartRenderState ctx = chart.ResolveCachedSeriesDataWindow();

            List<object> categories = ctx.Categories;

            double range = ctx.Minimum;
            double baseline = ctx.Maximum;
            bool usesNumericAxis = chart.IsHorizontalContinuous();
            // Category mode needs at least one slot up to CachedHorizontalMaximum. Numeric mode
            // needs at least one entry in the categories list.
            int snapshotVisibleCount = CartesianChart.GetPointCount(categories, ctx.CachedHorizontalMaximum);
            if (!usesNumericAxis && snapshotVisibleCount == 0) return;
            if (usesNumericAxis && categories.Count == 0) return;
            // All snapping and lookups below read the cached tables, so they must match the
            // current categories and axis mode before use.
            EnsureCache(categories, usesNumericAxis);

            IBrush lineBrush = chart.TrackballLineStroke ?? Brushes.DimGray;
            Pen crosshairPen = global::PenCache.GetPen(lineBrush, chart.TrackballLineStrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            // A white 2-unit outline drawn around each coloured halo.
            Pen innerDotPen = global::PenCache.GetPen(Brushes.White, 2, null, PenLineCap.Flat, PenLineJoin.Miter);

            (double axisMin, double axisMax, _) = chart.GetVerticalRange(range, baseline);
            // In category mode the viewport values are fixed, and the slice comes from the
            // overrides or from 0..count-1. In numeric mode the slice defaults to the chart's
            // horizontal range.
            double defaultViewportMin, defaultViewportMax, viewportMin, viewportMax;
            if (!usesNumericAxis)
            {
                defaultViewportMax = 1.0;
                defaultViewportMin = 0.0;
                viewportMin = 0.0;
            }
            else
            {
                (viewportMin, viewportMax, _) = chart.GetHorizontalRange(ctx.CachedHorizontalMinimum, ctx.CachedHorizontalMaximum);
                defaultViewportMin = viewportMin;
                defaultViewportMax = viewportMax;
            }

            // Overrides replace the axis bounds for primary-axis series; GetNormalizedY ignores
            // them for secondary-axis series.
            double visibleMin = chart.GetVerticalMinimumOverride() ?? axisMin;
            double visibleMax = chart.GetVerticalMaximumOverride() ?? axisMax;
            // slMin and slMax bound the visible horizontal slice. For example, with six visible
            // categories and no overrides, category mode uses slMin 0 and slMax 5.
            double slMin = chart.HorizontalMinimumOverride ?? (usesNumericAxis ? defaultViewportMin : 0.0);
            double slMax = chart.HorizontalMaximumOverride ?? (usesNumericAxis ? defaultViewportMax : Math.Max(0, snapshotVisibleCount - 1));

            // Vertical mode snaps the pointer's X to a slot or value, draws a full-height line
            // there, and marks every visible series that has a value at that position.
            if (chart.TrackballMode == TrackballMode.Vertical)
            {
                // Find closest category index from mouse X
                if (!TrySnapToCategory(categories, plotArea, slMin, slMax, pointerPos, usesNumericAxis, out object? closestCategory, out double closestAxisValue, out double lineX))
                    return;

                context.DrawLine(
                    crosshairPen,
                    new Point(lineX, plotArea.Top),
                    new Point(lineX, plotArea.Bottom));

                // Find all visible series
                List<(CartesianSeries Series, double Value, Point Pos)> seriesPoints;
                if (usesNumericAxis)
                {
                    seriesPoints = GetSeriesPointsAtAxisValue(closestAxisValue, lineX, plotArea, axisMin, axisMax, visibleMin, visibleMax);
                }
                else
                {
                    // The snapped category is mapped back to an index for the lookup. When the
                    // result is -1, only the line already drawn remains.
                    int closestIndex = FindCategoryIndex(categories, closestCategory!);
                    if (closestIndex < 0)
                    {
                        return;
                    }
                    seriesPoints = GetSeriesPointsAtIndex(closestIndex, categories, lineX, plotArea, axisMin, axisMax, visibleMin, visibleMax);
                }

                // Draw halos and tooltips
                foreach ((CartesianSeries Series, double Value, Point Pos) sp in seriesPoints)
                {
                    // The halo colour prefers the series stroke, then its fill, then gray. The
                    // halo is drawn as a 6-unit-radius circle centred on the value.
                    IBrush haloFill = sp.Series.Stroke ?? sp.Series.Fill ?? Brushes.Gray;
                    context.DrawEllipse(haloFill, innerDotPen, sp.Pos, 6, 6);
                }

                // Tooltips are drawn only when at least one series has a value at the snapped
                // position.
                if (seriesPoints.Count > 0)
                {
                    DrawTooltips(context, seriesPoints, lineX, closestCategory ?? closestAxisValue, pointerPos, plotArea);
                }
            }
            else if (chart.TrackballMode == TrackballMode.Horizontal)
            {
                // Horizontal mode picks the single visible point closest to the pointer in Y. It
                // draws a full-width line through that point, then gathers every series at that
                // point's X as vertical mode does.
                if (!TryFindClosestHorizontalPoint(plotArea, axisMin, axisMax, visibleMin, visibleMax, pointerPos, usesNumericAxis, slMin, slMax, out (CartesianSeries Series, double Value, object? Category, double AxisValue, Point Pos) closest))
                    return;

                double lineY = closest.Pos.Y;

                context.DrawLine(
                    crosshairPen,
                    new Point(plotArea.Left, lineY),
                    new Point(plotArea.Right, lineY));

                List<(CartesianSeries Series, double Value, Point Pos)> seriesPoints;
                if (usesNumericAxis)
                {
                    // The numeric lookup matches samples whose Position equals the chosen point's
                    // axis value under AreClose.
                    seriesPoints = GetSeriesPointsAtAxisValue(closest.AxisValue, closest.Pos.X, plotArea, axisMin, axisMax, visibleMin, visibleMax);
                }
                else
                {
                    int closestIndex = FindCategoryIndex(categories, closest.Category!);
                    if (closestIndex < 0)
                    {
                        return;
                    }
                    seriesPoints = GetSeriesPointsAtIndex(closestIndex, categories, closest.Pos.X, plotArea, axisMin, axisMax, visibleMin, visibleMax);
                }

                foreach ((CartesianSeries Series, double Value, Point Pos) sp in seriesPoints)
                {
                    IBrush haloFill = sp.Series.Stroke ?? sp.Series.Fill ?? Brushes.Gray;
                    context.DrawEllipse(haloFill, innerDotPen, sp.Pos, 6, 6);
                }

                DrawTooltips(context, seriesPoints, closest.Pos.X, closest.Category ?? closest.AxisValue, pointerPos, plotArea);
            }
        }

        /// <summary>
        /// Thin wrapper that keeps the visible-count rule in one place for TrySnapToCategory and
        /// TryFindHorizontalMarker.
        /// </summary>
        private static int GetVisibleCategoryCount(IReadOnlyList<object> categories, double value)
        {
            return CartesianChart.GetPointCount(categories, value);
        }

        /// <summary>
        /// Returns true only when each entry converts to an index equal to its own position, and
        /// also for an empty list. For example, 0,1,2 passes, while 1,2,3 fails at the first entry.
        /// </summary>
        private static bool AreCategoriesSequentialIndices(IReadOnlyList<object> categories)
        {
            for (int i = 0; i < categories.Count; i++)
            {
                if (!CartesianChart.TryConvertToIndex(categories[i], out int rounded) || rounded != i)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// For an empty list, returns the target converted to an index, or -1. Otherwise returns
        /// the first entry equal to the target. Failing that, and only for a sequential list,
        /// returns the target's converted index, which may lie past the end of the list.
        /// </summary>
        private static int FindCategoryIndex(IReadOnlyList<object> categories, object target)
        {
            if (categories.Count == 0)
            {
                return CartesianChart.TryConvertToIndex(target, out int rounded) ? rounded : -1;
            }

            for (int i = 0; i < categories.Count; i++)
            {
                if (Equals(categories[i], target))
                {
                    return i;
                }
            }

            return AreCategoriesSequentialIndices(categories) && CartesianChart.TryConvertToIndex(target, out int targetNumeric)
                ? targetNumeric
                : -1;
        }

        /// <summary>
        /// Rebuilds the lookup tables only when the cached state no longer matches. The
        /// sequential-index check still walks the whole category list on every call.
        /// </summary>
        private void EnsureCache(List<object> categories, bool usesNumericAxis)
        {
            bool numericCategories = AreCategoriesSequentialIndices(categories);
            // The cache is reused only for the same list instance with the same sequential flag
            // and axis mode, when both series tables exist and either the index map exists or the
            // categories are plain indices.
            if (ReferenceEquals(cachedCategories, categories) &&
                (categoryIndexMap != null || categoriesAreIndices) &&
                categoriesAreIndices == numericCategories &&
                cachedUsesNumericAxis == usesNumericAxis &&
                seriesSamples != null && seriesCategoryValues != null)
            {
                return;
            }

            cachedCategories = categories;
            cachedUsesNumericAxis = usesNumericAxis;
            categoriesAreIndices = numericCategories;
            if (numericCategories)
            {
                categoryIndexMap = null;
            }
            else
            {
                // With duplicate categories, later entries overwrite earlier ones, so the map
                // holds the last index. FindCategoryIndex's linear scan returns the first.
                categoryIndexMap = new Dictionary<object, int>(categories.Count);
                for (int i = 0; i < categories.Count; i++)
                {
                    categoryIndexMap[categories[i]] = i;
                }
            }

            seriesSamples = new Dictionary<CartesianSeries, List<SeriesSample>>(chart.Series.Count);
            seriesCategoryValues = new Dictionary<CartesianSeries, Dictionary<object, double>>(chart.Series.Count);
            foreach (CartesianSeries series in chart.Series)
            {
                // A series hidden at build time gets no entries. Render cannot show it until the
                // tables are rebuilt, even if it becomes visible.
                if (!series.IsVisible) continue;

                List<SeriesSample> numericPoints = new List<SeriesSample>();

                Dictionary<object, double> categoryPoints = new Dictionary<object, double>();

                foreach (CartesianDataPoint dataPoint in series.GetDataPoints())
                {
                    (object? category, double value) = dataPoint;
                    object? normalizedCategory = category;
                    int index = -1;
                    double axisValue = double.NaN;

                    // The index stays -1 when the category cannot be resolved to a slot.
                    if (CartesianChart.TryGetCategoryIndex(normalizedCategory, categoryIndexMap, out int numericIndex))
                    {
                        index = numericIndex;
                    }

                    // In numeric mode, Position comes from converting the category as a horizontal
                    // value. In category mode it is the slot index, or NaN when there is no slot.
                    // Every snapping and lookup loop skips NaN positions.
                    if (usesNumericAxis)
                    {
                        chart.TryConvertHorizontalValue(normalizedCategory, out axisValue);
                    }
                    else if (index >= 0)
                    {
                        axisValue = index;
                    }

                    numericPoints.Add(new SeriesSample(index, normalizedCategory, axisValue, value));
                    // Only the first value per category is kept. Null categories are left out of
                    // this table but remain in the sample list.
                    if (normalizedCategory != null && !categoryPoints.ContainsKey(normalizedCategory))
                    {
                        categoryPoints[normalizedCategory] = value;
                    }
                }

                seriesSamples[series] = numericPoints;
                seriesCategoryValues[series] = categoryPoints;
            }
        }

        /// <summary>
        /// Drops all cached tables so that the next EnsureCache call rebuilds them.
        /// </summary>
        internal void ClearCache()
        {
            cachedCategories = null;
            categoryIndexMap = null;
            categoriesAreIndices = false;
            cachedUsesNumericAxis = false;
            seriesSamples = null;
            seriesCategoryValues = null;
        }

        /// <summary>
        /// Rebuilds the cache for the given list using the chart's current axis mode.
        /// </summary>
        internal void RefreshCache(List<object> categories)
        {
            EnsureCache(categories, chart.IsHorizontalContinuous());
        }

        internal bool HasCachedCategories
        {
            get { return cachedCategories != null; }
        }

        internal bool HasSeriesSamples
        {
            get { return seriesSamples != null; }
        }

        /// <summary>
        /// Reads only the cached category table. It returns false with value 0 when the tables are
        /// missing, the series was not cached, or the category is absent.
        /// </summary>
        internal bool TryGetSeriesValue(CartesianSeries series, object category, out double value)
        {
            value = 0.0;
            return seriesCategoryValues != null
                && seriesCategoryValues.TryGetValue(series, out Dictionary<object, double>? categoryPoints)
                && categoryPoints.TryGetValue(category, out value);
        }

        /// <summary>
        /// Exposes TrySnapToCategory with the chart's current axis mode and discards the snapped
        /// axis value.
        /// </summary>
        internal bool TryGetNearestCategory(List<object> categories, Rect plotArea, double slMin, double slMax, Point pointerPos, out object? closestCategory, out double xFromIndex)
        {
            return TrySnapToCategory(categories, plotArea, slMin, slMax, pointerPos, chart.IsHorizontalContinuous(), out closestCategory, out _, out xFromIndex);
        }

        // Index mode: values keyed by category
        private List<(CartesianSeries Series, double Value, Point Pos)> GetSeriesPointsAtIndex(int index, List<object> categories, double x, Rect plotArea, double axisMin, double axisMax, double visibleMin, double visibleMax)
        {
            List<(CartesianSeries, double, Point)> seriesPoints = seriesPointBuffer ??= new List<(CartesianSeries, double, Point)>();
            seriesPoints.Clear();
            // For example, index 7 with five categories gives the key 7 as a boxed int. It matches
            // only series whose categories are equal to that boxed value.
            object? indexCategory = index >= 0 && index < categories.Count ? categories[index] : index;

            if (seriesCategoryValues != null)
            {
                foreach (CartesianSeries series in chart.Series)
                {
                    if (series.IsVisible && seriesCategoryValues.TryGetValue(series, out Dictionary<object, double>? catPts) && catPts.TryGetValue(indexCategory!, out double value))
                    {
                        double normalizedValue = GetNormalizedY(series, value, axisMin, axisMax, visibleMin, visibleMax);
                        // Normalized 0 is the top of the plot. For example, 0.25 on a plot with
                        // top 10 and height 200 gives y = 60.
                        double pointY = plotArea.Top + (normalizedValue * plotArea.Height);
                        seriesPoints.Add((series, value, new Point(x, pointY)));
                    }
                }
                return seriesPoints;
            }

            foreach (CartesianSeries series in chart.Series)
            {
                if (series.IsVisible)
                {
                    foreach (CartesianDataPoint dp in series.GetDataPoints())
                    {
                        if (Equals(dp.Category, indexCategory))
                        {
                            double normalizedValue = GetNormalizedY(series, dp.Value, axisMin, axisMax, visibleMin, visibleMax);
                            double pointY = plotArea.Top + (normalizedValue * plotArea.Height);
                            seriesPoints.Add((series, dp.Value, new Point(x, pointY)));
                            break;
                        }
                    }
                }
            }
            return seriesPoints;
        }

        // Numeric mode: look up by axis value
        private List<(CartesianSeries Series, double Value, Point Pos)> GetSeriesPointsAtAxisValue(double axisValue, double x, Rect plotArea, double axisMin, double axisMax, double visibleMin, double visibleMax)
        {
            List<(CartesianSeries, double, Point)> seriesPoints = seriesPointBuffer ??= new List<(CartesianSeries, double, Point)>();
            seriesPoints.Clear();

            if (seriesSamples == null)
            {
                return seriesPoints;
            }

            foreach (CartesianSeries series in chart.Series)
            {
                if (series.IsVisible && seriesSamples.TryGetValue(series, out List<SeriesSample>? points))
                {
                    foreach (SeriesSample point in points)
                    {
                        // The NaN check keeps points with no derivable position out of the match.
                        if (!double.IsNaN(point.Position) && AreClose(point.Position, axisValue))
                        {
                            double normalizedValue = GetNormalizedY(series, point.Value, axisMin, axisMax, visibleMin, visibleMax);
                            double pointY = plotArea.Top + (normalizedValue * plotArea.Height);
                            seriesPoints.Add((series, point.Value, new Point(x, pointY)));
                            break;
                        }
                    }
                }
            }

            return seriesPoints;
        }

        /// <summary>
        /// Only vertical distance to the pointer counts; the pointer's X plays no part. Because the
        /// comparison is strictly less-than, the first point found wins a tie, in series order and
        /// then data order.
        /// </summary>
        private bool TryFindClosestHorizontalPoint(Rect plotArea, double axisMin, double axisMax, double visibleMin, double visibleMax, Point pointerPos, bool usesNumericAxis, double slMin, double slMax,
            out (CartesianSeries Series, double Value, object? Category, double AxisValue, Point Pos) closest)
        {
            closest = default;

            double closestDist = double.MaxValue;
            bool found = false;

            Dictionary<CartesianSeries, List<SeriesSample>>? numericSnaps = seriesSamples;
            if (numericSnaps == null)
            {
                return false;
            }

            foreach (CartesianSeries series in chart.Series)
            {
                if (!series.IsVisible || !numericSnaps.TryGetValue(series, out List<SeriesSample>? points))
                    continue;

                foreach (SeriesSample point in points)
                {
                    if (double.IsNaN(point.Position)) continue;

                    double xPos;
                    if (usesNumericAxis)
                    {
                        // Points outside the numeric slice are ignored, so the trackball cannot
                        // snap to off-screen data.
                        if (point.Position < slMin || point.Position > slMax)
                            continue;
                        xPos = plotArea.Left + (chart.HorizontalValueToNormalizedPosition(point.Position, slMin, slMax) * plotArea.Width);
                    }
                    else
                    {
                        if (point.Index < 0)
                            continue;
                        // For example, with slMin 2, slMax 5 and width 400, the stride is 4 and
                        // the slot width 100. Index 3 then centres at left + (3 - 2 + 0.5) * 100 =
                        // left + 150. A degenerate slice falls back to the category count, with a
                        // minimum of 1.
                        double stride = slMax > slMin ? Math.Max(1.0, slMax - slMin + 1.0) : Math.Max(1, cachedCategories?.Count ?? 0);
                        double slotWidth = plotArea.Width / stride;
                        xPos = plotArea.Left + ((point.Index - slMin + 0.5) * slotWidth);
                        // Slots whose centre lies outside the plot area belong to categories
                        // outside the current slice and are skipped.
                        if (xPos < plotArea.Left || xPos > plotArea.Right)
                            continue;
                    }

                    // The Y calculation uses the same normalization as the halos, so the line
                    // passes through the chosen halo.
                    double normalizedY = GetNormalizedY(series, point.Value, axisMin, axisMax, visibleMin, visibleMax);
                    double yPos = plotArea.Top + (normalizedY * plotArea.Height);
                    double dist = Math.Abs(yPos - pointerPos.Y);

                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closest = (series, point.Value, point.Key, point.Position, new Point(xPos, yPos));
                        found = true;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Returns a 0..1 fraction measured from the top. Secondary-axis series use the chart's
        /// secondary nice range instead of the bounds passed in. Both branches flip the axis
        /// position, because the axis grows upward while screen Y grows downward.
        /// </summary>
        private double GetNormalizedY(CartesianSeries series, double value, double axisMin, double axisMax, double visibleMin, double visibleMax)
        {
            if (series.YAxisPosition == YAxisPosition.Secondary)
            {
                (double secondaryMin, double secondaryMax, double _) = chart.GetSecondaryNiceRange();
                double normalized = chart.ValueToAxisPosition(chart.SecondaryVerticalAxis, value, secondaryMin, secondaryMax);
                return 1 - normalized;
            }
            else
            {
                return 1 - chart.ValueToNormalizedPosition(value, visibleMin, visibleMax);
            }
        }

        /// <summary>
        /// Counts through the shared point buffer, so the result list it builds is discarded and
        /// later reuse is unaffected.
        /// </summary>
        internal int CountMarkersAtIndex(int index, List<object> categories, double x, Rect plotArea, double axisMin, double axisMax, double visibleMin, double visibleMax)
        {
            return GetSeriesPointsAtIndex(index, categories, x, plotArea, axisMin, axisMax, visibleMin, visibleMax).Count;
        }

        /// <summary>
        /// Resolves the visible slice exactly as Render does, so this answer matches what Render
        /// would snap to for the same pointer position.
        /// </summary>
        internal bool TryFindHorizontalMarker(List<object> categories, Rect plotArea, double axisMin, double axisMax, double visibleMin, double visibleMax, Point pointerPos)
        {
            EnsureCache(categories, chart.IsHorizontalContinuous());
            CartesianChart.ChartRenderState ctx = chart.ResolveCachedSeriesDataWindow();
            bool usesNumericAxis = chart.IsHorizontalContinuous();
            double defaultViewportMin, defaultViewportMax, viewportMin, viewportMax;
            if (!usesNumericAxis)
            {
                defaultViewportMax = 1.0;
                defaultViewportMin = 0.0;
                viewportMin = 0.0;
            }
            else
            {
                (viewportMin, viewportMax, _) = chart.GetHorizontalRange(ctx.CachedHorizontalMinimum, ctx.CachedHorizontalMaximum);
                defaultViewportMin = viewportMin;
                defaultViewportMax = viewportMax;
            }
            double resolvedSlMin = chart.HorizontalMinimumOverride ?? (usesNumericAxis ? defaultViewportMin : 0.0);
            int snapshotVisibleCount = ChartTrackball.GetVisibleCategoryCount(categories, ctx.CachedHorizontalMaximum);
            double resolvedSlMax = chart.HorizontalMaximumOverride ?? (usesNumericAxis ? defaultViewportMax : Math.Max(0, snapshotVisibleCount - 1));
            return TryFindClosestHorizontalPoint(plotArea, axisMin, axisMax, visibleMin, visibleMax, pointerPos, usesNumericAxis, resolvedSlMin, resolvedSlMax,
                out _);
        }

        /// <summary>
        /// Fills its outputs only on success. Category mode snaps to slot centres. Numeric mode
        /// defers to TrySnapToNumericValue, which snaps to actual sample positions.
        /// </summary>
        private bool TrySnapToCategory(List<object> categories, Rect plotArea, double slMin, double slMax, Point pointerPos,
            bool usesNumericAxis, out object? closestCategory, out double closestAxisValue, out double snappedX)
        {
            closestCategory = null;
            closestAxisValue = double.NaN;
            snappedX = 0;

            // Numeric mode: snap directly to the nearest axis value in the snapshot range.
            if (usesNumericAxis)
            {
                return TrySnapToNumericValue(plotArea, slMin, slMax, pointerPos,
                    out closestCategory, out closestAxisValue, out snappedX);
            }

            // Category mode: words/dates are not numeric and have no valid midpoint between neighbors.
            if (categories.Count == 0 && !HasAnyCategoryValues())
            {
                return false;
            }

            int visibleCount = ChartTrackball.GetVisibleCategoryCount(categories, slMax);
            if (visibleCount == 0)
            {
                return false;
            }

            double stride = slMax > slMin ? Math.Max(1.0, slMax - slMin + 1.0) : visibleCount;
            double slotWidth = plotArea.Width / stride;
            // Maps pointer X to a fractional slot. For example, with left 0, width 400, slMin 0
            // and slMax 3, the stride is 4. X 250 gives 2.5 - 0.5 = 2, so index 2 with snappedX
            // 250. X 149 gives 0.99, which rounds to index 1 with snappedX 150.
            double relative = ((pointerPos.X - plotArea.Left) / plotArea.Width * stride) + slMin - 0.5;
            int closestIndex = (int)Math.Round(relative);
            // Clamping keeps a pointer beyond the last slot attached to the last visible category
            // rather than failing.
            closestIndex = Math.Clamp(closestIndex, 0, visibleCount - 1);
            // An index past the end of the list is returned as a boxed int, and FindCategoryIndex
            // and GetSeriesPointsAtIndex accept that form.
            closestCategory = closestIndex < categories.Count ? categories[closestIndex] : closestIndex;
            closestAxisValue = closestIndex;
            snappedX = plotArea.Left + ((closestIndex - slMin + 0.5) * slotWidth);

            return true;
        }

        /// <summary>
        /// Returns true when no tables exist yet or any series recorded at least one non-null
        /// category.
        /// </summary>
        private bool HasAnyCategoryValues()
        {
            if (seriesCategoryValues == null)
            {
                return true;
            }

            foreach (Dictionary<object, double> categoryValues in seriesCategoryValues.Values)
            {
                if (categoryValues.Count > 0)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Picks the sample closest to the pointer in X among all visible series, inside [slMin,
        /// slMax]. When the sample has no category, its Position is reported as the category.
        /// </summary>
        private bool TrySnapToNumericValue(Rect plotArea, double slMin, double slMax, Point pointerPos,
            out object? closestCategory, out double closestAxisValue, out double snappedX)
        {
            closestCategory = null;
            closestAxisValue = double.NaN;
            snappedX = 0;

            Dictionary<CartesianSeries, List<SeriesSample>>? numericSnaps = seriesSamples;
            if (numericSnaps == null)
            {
                return false;
            }

            double closestDist = double.MaxValue;
            bool found = false;
            foreach (CartesianSeries series in chart.Series)
            {
                if (!series.IsVisible || !numericSnaps.TryGetValue(series, out List<SeriesSample>? points))
                    continue;

                foreach (SeriesSample point in points)
                {
                    if (double.IsNaN(point.Position)) continue;
                    if (point.Position < slMin) continue;
                    if (point.Position > slMax) continue;

                    double tx = plotArea.Left + (chart.HorizontalValueToNormalizedPosition(point.Position, slMin, slMax) * plotArea.Width);
                    double dist = Math.Abs(tx - pointerPos.X);
                    if (dist < closestDist)
                    {
                        closestDist = dist;
                        closestCategory = point.Key ?? point.Position;
                        closestAxisValue = point.Position;
                        snappedX = tx;
                        found = true;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// double.Epsilon is the smallest positive subnormal double, so this tolerance accepts
        /// little beyond exact equality outside extremely small magnitudes.
        /// </summary>
        private static bool AreClose(double left, double right)
        {
            return left.Equals(right) ||
                   Math.Abs(left - right) <= double.Epsilon * Math.Max(1.0, Math.Max(Math.Abs(left), Math.Abs(right)));
        }

        // Render tooltips for all series at the current position
        private void DrawTooltips(DrawingContext context, List<(CartesianSeries Series, double Value, Point Pos)> seriesPoints, double lineX, object category, Point pointerPos, Rect plotArea)
        {
            // Sort by Y position (top to bottom)
            if (chart.TrackballDisplayMode == TrackballDisplayMode.AllSeries)
            {
                seriesPoints.Sort((a, b) => a.Pos.Y.CompareTo(b.Pos.Y));

                // Stack tooltips vertically to avoid overlap
                List<Rect> occupiedRects = new List<Rect>();
                foreach ((CartesianSeries Series, double Value, Point Pos) sp in seriesPoints)
                {
                    Rect tooltipRect = DrawSeriesLabel(context, sp.Pos, sp.Series, category, sp.Value, occupiedRects, plotArea);
                    occupiedRects.Add(tooltipRect);
                }
            }
            else
            {
                // Combine into one tooltip
                DrawCombinedTooltip(context, new Point(lineX, pointerPos.Y), category, seriesPoints, plotArea);
            }
        }

        /// <summary>
        /// Picks fill, text and border brushes together so that all three follow the same dark-mode
        /// decision.
        /// </summary>
        private (IBrush fillBrush, IBrush textBrush, IBrush borderBrush) GetTooltipBrushes()
        {
            bool isDark = chart.IsDarkMode();
            IBrush fillBrush = isDark ? DarkTooltipFill : LightTooltipFill;
            IBrush textBrush = isDark ? Brushes.White : Brushes.Black;
            IBrush borderBrush = isDark ? Brushes.Gray : Brushes.DarkGray;
            return (fillBrush, textBrush, borderBrush);
        }

        /// <summary>
        /// The size is text plus 12 by 6 padding, capped to the bounds. The label tries 15 units
        /// right of the point, then 15 units left, vertically centred, avoiding the 10×10 marker
        /// box and earlier labels. Otherwise it takes the side that fits horizontally and is pushed
        /// downward.
        /// </summary>
        internal Rect ComputeLabelRect(Point pointerPos, FormattedText txt, List<Rect> occupied, Rect bounds) {
            List<Rect>? obstacleRects = occupied;

            Size measuredSize = new Size(
                Math.Min(bounds.Width, txt.Width + 12),
                Math.Min(bounds.Height, txt.Height + 6));

            Rect rightTop = new Rect(pointerPos.X + 15, pointerPos.Y - measuredSize.Height / 2, measuredSize.Width, measuredSize.Height);
            Rect leftTop = new Rect(pointerPos.X - 15 - measuredSize.Width, pointerPos.Y - measuredSize.Height / 2, measuredSize.Width, measuredSize.Height);

            Rect markerRect = new Rect(pointerPos.X - 5, pointerPos.Y - 5, 10, 10);

            if (IsPlacementFree(rightTop)) return ClampToBounds(rightTop);
            if (IsPlacementFree(leftTop)) return ClampToBounds(leftTop);

            Rect preferred = (rightTop.Right > bounds.Right) ? leftTop : rightTop;
            preferred = ClampToBounds(preferred);

            // Each pass moves the label just below the lowest conflicting box. For example, an
            // overlap with a label whose bottom is 120 moves it to y 122. At most 15 passes run.
            for (int i = 0; i < 15; i++) {
                bool moved = false;
                double maxConflictBottom = 0.0;
                if (obstacleRects != null) {
                    foreach (Rect occ in obstacleRects) {
                        if (preferred.Intersects(occ)) {
                            maxConflictBottom = Math.Max(maxConflictBottom, occ.Bottom + 2);
                            moved = true;
                        }
                    }
                }
                if (preferred.Intersects(markerRect)) {
                    maxConflictBottom = Math.Max(maxConflictBottom, markerRect.Bottom + 2);
                    moved = true;
                }

                if (!moved) break;

                preferred = preferred.WithY(maxConflictBottom);
                // Once the label runs off the bottom, it is clamped back inside and the loop
                // stops. The clamped label may overlap again.
                if (preferred.Bottom > bounds.Bottom) {
                    preferred = ClampToBounds(preferred);
                    break;
                }
            }

            return preferred;

            // Validate candidate tooltip rect has no collisions
            bool IsPlacementFree(Rect r) {
                // A candidate that crosses either side edge is rejected outright rather than
                // clamped.
                if (r.Right > bounds.Right || r.Left < bounds.Left) return false;
                if (r.Intersects(markerRect)) return false;
                if (obstacleRects != null) {
                    foreach (var obs in obstacleRects) {
                        if (r.Intersects(obs)) return false;
                    }
                }
                return true;
            }

            // Clamp rect inside bounds
            Rect ClampToBounds(Rect r) {
                // The checks run top, bottom, right, left. Because the size is already capped to
                // the bounds, the rectangle ends fully inside.
                if (r.Top < bounds.Top) r = r.WithY(bounds.Top);
                if (r.Bottom > bounds.Bottom) r = r.WithY(Math.Max(bounds.Top, bounds.Bottom - r.Height));
                if (r.Right > bounds.Right) r = r.WithX(bounds.Right - r.Width);
                if (r.Left < bounds.Left) r = r.WithX(bounds.Left);
                return r;
            }
        }
        

        /// <summary>
        /// The typeface is cached and rebuilt only when the chart's FontFamily no longer equals the
        /// one it was built from.
        /// </summary>
        private Typeface GetTypeface()
        {
            if (cachedTypeface == null || !Equals(cachedFontFamily, chart.FontFamily))
            {
                cachedFontFamily = chart.FontFamily;
                cachedTypeface = new Typeface(chart.FontFamily, FontStyle.Normal, FontWeight.Normal, FontStretch.Normal);
            }
            return cachedTypeface.Value;
        }

        /// <summary>
        /// Draws a two-line label: the series title (or "Series"), then the formatted category and
        /// the value with two decimals in the current culture. It returns the drawn rectangle so
        /// later labels can avoid it.
        /// </summary>
        internal Rect DrawSeriesLabel(DrawingContext context, Point pointerPos, CartesianSeries series, object? category, double value, List<Rect> occupied, Rect bounds)
        {
            (IBrush fillBrush, IBrush textBrush, IBrush borderBrush) = GetTooltipBrushes();
            Typeface typeface = GetTypeface();

            // Create formatted text
            string seriesName = $"{series.Title ?? "Series"}\n{chart.GetFormattedCategory(category, double.NaN)}: {value:N2}";
            FormattedText formattedText = global::FormattedTextCache.GetFormattedText(seriesName, 10, textBrush, typeface);

            Rect tooltipRect = ComputeLabelRect(pointerPos, formattedText, occupied, bounds);

            // Draw the tooltip
            context.DrawRectangle(fillBrush, global::PenCache.GetPen(borderBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter), tooltipRect);
            context.DrawText(formattedText, new Point(tooltipRect.Left + 6, tooltipRect.Top + 3));
            return tooltipRect;
        }

        /// <summary>
        /// Shows the formatted category as a header, then one line per series. The box sits 10
        /// units right of the point and is moved left by its width plus 20 when it overflows the
        /// right edge. Only the right edge is checked.
        /// </summary>
        private void DrawCombinedTooltip(DrawingContext context, Point pointerPos, object? category, List<(CartesianSeries Series, double Value, Point Pos)> seriesPoints, Rect bounds)
        {
            (IBrush fillBrush, IBrush textBrush, IBrush borderBrush) = GetTooltipBrushes();
            Typeface typeface = GetTypeface();

            // Build combined text
            List<string> lines = new List<string> { chart.GetFormattedCategory(category, double.NaN) };
            foreach ((CartesianSeries series, double value, _) in seriesPoints)
            {
                lines.Add($"{series.Title ?? "Series"}: {value:N2}");
            }
            string text = string.Join("\n", lines);

            FormattedText formattedText = global::FormattedTextCache.GetFormattedText(text, 10, textBrush, typeface);

            Rect tooltipRect = new Rect(
                pointerPos.X + 10,
                pointerPos.Y - formattedText.Height / 2,
                formattedText.Width + 16,
                formattedText.Height + 8);

            // Keep within bounds
            if (tooltipRect.Right > bounds.Right)
                tooltipRect = tooltipRect.Translate(new Vector(-(tooltipRect.Width + 20), 0));

            context.DrawRectangle(fillBrush, global::PenCache.GetPen(borderBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter), tooltipRect);
            context.DrawText(formattedText, new Point(tooltipRect.Left + 8, tooltipRect.Top + 4));
        }

        /// <summary>
        /// Detaching is idempotent thanks to the flag. The cached tables are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (disposed)
                return;

            disposed = true;
            chart.PointerMoved -= OnPointerMoved;
            chart.PointerExited -= OnPointerExited;
        }
    }
}
