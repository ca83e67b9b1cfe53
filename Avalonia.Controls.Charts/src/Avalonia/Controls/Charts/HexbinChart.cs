/*
 * Draws a hexagonal-bin density chart. Items from ItemsSource are read as X/Y pairs through XPath
 * and YPath, scaled into a plot rectangle below the title, and grouped into a staggered grid of
 * pointy-top hexagons. Each occupied hexagon is shaded by its count relative to the fullest bin.
 * Replacing the source or the paths clears the cached accessors, which GetDataPoints rebuilds
 * lazily from the item type it meets. Collection-change notifications and live-subscription hooks
 * replay the animation and redraw, and Render records a tooltip hit region per hexagon when the
 * chart is interactive.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Hexbin chart for data density visualization using hexagonal bins
    /// </summary>
    public class HexbinChart : ChartBase
    {
        /// <summary>
        /// The accessor cache is tied to the item type it was built for, and a null type makes the
        /// next item rebuild both getters.
        /// </summary>
        private Type? _cachedItemType;
        private Func<object, double>? _cachedXAccessor;
        private Func<object, double>? _cachedYAccessor;

        public static readonly StyledProperty<IEnumerable> ItemsSourceProperty =
            AvaloniaProperty.Register<HexbinChart, IEnumerable>(nameof(ItemsSource), null);

        public static readonly StyledProperty<string> XPathProperty =
            AvaloniaProperty.Register<HexbinChart, string>(nameof(XPath), null);

        public static readonly StyledProperty<string> YPathProperty =
            AvaloniaProperty.Register<HexbinChart, string>(nameof(YPath), null);

        public static readonly StyledProperty<double> HexRadiusProperty =
            AvaloniaProperty.Register<HexbinChart, double>(nameof(HexRadius), 20);

        public static readonly StyledProperty<HexbinColorScale> ColorScaleProperty =
            AvaloniaProperty.Register<HexbinChart, HexbinColorScale>(nameof(ColorScale), HexbinColorScale.Blues);

        public static readonly StyledProperty<bool> ShowAxesProperty =
            AvaloniaProperty.Register<HexbinChart, bool>(nameof(ShowAxes), true);

        /// <summary>
        /// Data source for hexbin chart
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Path to X coordinate property
        /// </summary>
        public string XPath
        {
            get => GetValue(XPathProperty);
            set => SetValue(XPathProperty, value);
        }

        /// <summary>
        /// Path to Y coordinate property
        /// </summary>
        public string YPath
        {
            get => GetValue(YPathProperty);
            set => SetValue(YPathProperty, value);
        }

        /// <summary>
        /// Radius of each hexagonal bin
        /// </summary>
        public double HexRadius
        {
            get => GetValue(HexRadiusProperty);
            set => SetValue(HexRadiusProperty, value);
        }

        /// <summary>
        /// Color scale for value mapping
        /// </summary>
        public HexbinColorScale ColorScale
        {
            get => GetValue(ColorScaleProperty);
            set => SetValue(ColorScaleProperty, value);
        }

        /// <summary>
        /// Whether to show axes
        /// </summary>
        public bool ShowAxes
        {
            get => GetValue(ShowAxesProperty);
            set => SetValue(ShowAxesProperty, value);
        }

        static HexbinChart()
        {
            // A change to any of these properties invalidates the visual, so setters need no
            // explicit redraw.
            AffectsRender<HexbinChart>(ItemsSourceProperty, XPathProperty, YPathProperty, HexRadiusProperty,
                ColorScaleProperty, ShowAxesProperty);

            ItemsSourceProperty.Changed.AddClassHandler<HexbinChart>((x, e) =>
            {
                x.OnItemsSourceChanged(e);
            });

            // Clearing the accessors when a path changes makes the next data read build getters
            // for the new path even if the item type is unchanged.
            XPathProperty.Changed.AddClassHandler<HexbinChart>((x, _) => x.InvalidateAccessors());
            YPathProperty.Changed.AddClassHandler<HexbinChart>((x, _) => x.InvalidateAccessors());
        }

        private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // The old and new sources go to the base helper together so the collection handler
            // follows whichever source is current, and the cache is cleared so the first item of
            // the new source rebuilds the getters.
            UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
            InvalidateAccessors();
            ReplayAnimation();
        }

        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();

            UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
            ReplayAnimation();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes from the current source before the base detach runs, mirroring the
            // attach order in reverse.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        protected override AutomationPeer OnCreateAutomationPeer() => new HexbinChartAutomationPeer(this);

        public override void Render(DrawingContext context)
        {
            base.Render(context);
            // Clearing here keeps every early return below from leaving hit regions from a
            // previous frame.
            HitRegions.Clear();

            var bounds = new Rect(Bounds.Size);
            var titleHeight = MeasureTitleHeight();

            // Draw title
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // Calculate chart area
            var chartRect = new Rect(50, titleHeight + 20, bounds.Width - 70, bounds.Height - titleHeight - 50);

            // The plot area leaves 50 px on the left, 20 on the right, 20 below the title and 30
            // at the bottom; for a 400x300 control with a 20 px title it is (50, 40, 330, 230).
            if (chartRect.Width <= 0 || chartRect.Height <= 0)
                return;

            // A non-positive radius would make the hexagon width zero and break the division in
            // the binning step.
            if (HexRadius <= 0)
                return;

            // Get data points
            var points = GetDataPoints(out var minX, out var maxX, out var minY, out var maxY);
            // With no valid points the min and max values are still infinities, so nothing below
            // could be scaled.
            if (points.Count == 0)
                return;

            // Calculate bounds with some padding
            var paddedMinX = Math.Floor(minX / 10) * 10;
            // Bounds are rounded outward to multiples of 10, so a data range of 3.2 to 47 becomes
            // 0 to 50 and the axes show round numbers.
            var paddedMaxX = Math.Ceiling(maxX / 10) * 10;
            var paddedMinY = Math.Floor(minY / 10) * 10;
            var paddedMaxY = Math.Ceiling(maxY / 10) * 10;

            var xRange = paddedMaxX - paddedMinX;
            var yRange = paddedMaxY - paddedMinY;

            // If every value lies on the same multiple of 10, the padded range is zero, and
            // forcing it to 1 avoids dividing by zero.
            if (xRange == 0) xRange = 1;
            if (yRange == 0) yRange = 1;

            // Draw axes if enabled
            if (ShowAxes)
            {
                DrawAxes(context, chartRect, paddedMinX, paddedMaxX, paddedMinY, paddedMaxY);
            }

            // Calculate hexagonal bins
            var hexagons = CalculateHexagonalBins(points, chartRect, paddedMinX, paddedMaxX, paddedMinY, paddedMaxY);

            if (hexagons.Count == 0)
                return;

            // Find the maximum count for color scaling
            var maxCount = hexagons.Count > 0 ? hexagons.Values.Max() : 1;

            // Create clipping region for animation
            var clipWidth = chartRect.Width * AnimationProgress;
            // The clip grows with AnimationProgress and reveals hexagons from left to right; at
            // 0.5 on a 330 px plot, only the left 165 px are drawn.
            var clipRect = new Rect(chartRect.Left, chartRect.Top, clipWidth, chartRect.Height);
            
            HitRegions.Clear();
            var tooltipsEnabled = IsInteractive();
            var border = PenCache.GetPen(GetAxisLineBrush(), 0.5, null, PenLineCap.Flat, PenLineJoin.Miter);
            
            using (context.PushClip(clipRect))
            {
                // Draw hexagonal bins
                var hitRegionIndex = 0;
                foreach (var hex in hexagons)
                {
                    // Keys are the hexagon centres in pixel coordinates, as produced by
                    // CalculateHexagonalBins.
                    var hexCenter = hex.Key;
                    var count = hex.Value;
                    
                    // Calculate color based on count
                    var normalizedValue = (double)count / maxCount;
                    // A count of 3 against a maximum of 12 gives 0.25 for the colour scale, and
                    // the hexagon is drawn at 95% of HexRadius so neighbouring cells show a small
                    // gap.
                    var color = GetColorForValue(normalizedValue);
                    
                    // Create hexagon geometry
                    var hexGeometry = CreateHexagonGeometry(hexCenter, HexRadius * 0.95);
                    
                    // Draw the hexagon
                    context.DrawGeometry(color, border, hexGeometry);
                    
                    // Add to HitRegions
                    if (tooltipsEnabled)
                    {
                        // Convert chart coordinates to data coordinates for hit region
                        var dataX = paddedMinX + (hexCenter.X - chartRect.Left) / chartRect.Width * xRange;
                        // This inverts the data-to-pixel mapping for the hexagon centre, and Y is
                        // flipped because pixel rows grow downward; the tooltip shows that
                        // centre's data coordinates to one decimal.
                        var dataY = paddedMinY + (chartRect.Bottom - hexCenter.Y) / chartRect.Height * yRange;
                            
                        var tooltip = $"{dataX:F1}, {dataY:F1}";
                        // The hit region is the hexagon's bounding box, and the index counts only
                        // hexagons that were added.
                        HitRegions.Add(new DataPointHitRegion(hexGeometry.Bounds, null, hitRegionIndex++, tooltip, count));
                    }
                }
            }
        }

        /// <summary>
        /// Each point is mapped to pixels, then to a row from its vertical offset and a column
        /// after removing the half-width shift of odd rows; points that share a (col, row) cell add
        /// to one count, and the result is re-keyed by the cell's pixel centre.
        /// </summary>
        private Dictionary<Point, int> CalculateHexagonalBins(List<Point> points, Rect chartRect,
            double minX, double maxX, double minY, double maxY)
        {
            var hexagons = new Dictionary<(int, int), (Point, int)>();

            var xRange = maxX - minX;
            var yRange = maxY - minY;

            if (xRange == 0) xRange = 1;
            if (yRange == 0) yRange = 1;

            // Calculate hexagon dimensions for pointy-top hexagons
            var sqrt3 = Math.Sqrt(3);
            // For a radius of 20, columns are 34.64 px apart and rows 30 px apart, which is the
            // spacing of pointy-top hexagons in staggered rows.
            var hexWidth = HexRadius * sqrt3;   // Horizontal width of pointy-top hexagon
            var hexHeight = HexRadius * 1.5;    // Vertical height of pointy-top hexagon

            foreach (var point in points)
            {
                // Map point to pixel coordinates
                var xPixel = chartRect.Left + ((point.X - minX) / xRange) * chartRect.Width;
                var yPixel = chartRect.Bottom - ((point.Y - minY) / yRange) * chartRect.Height;

                // Calculate hexagon grid coordinates
                var row = (int)Math.Round((yPixel - chartRect.Top) / hexHeight);
                // Points lie inside the padded range, so the row is never negative and row % 2 is
                // 0 or 1; a point 50 px right and 40 px down from the plot corner gets row 1,
                // which is odd, then col round((50 - 17.32) / 34.64) = 1, so its centre is at
                // (51.96, 30) from the corner.
                var col = (int)Math.Round((xPixel - chartRect.Left - (row % 2 == 1 ? hexWidth / 2 : 0)) / hexWidth);

                // Adjust for offset rows (staggered layout)
                var centerX = chartRect.Left + col * hexWidth + (row % 2 == 1 ? hexWidth / 2 : 0);
                var centerY = chartRect.Top + row * hexHeight;

                var key = (col, row);

                // Get or create hexagon
                if (hexagons.TryGetValue(key, out var hexData))
                {
                    // A repeat hit keeps the centre stored on the first hit and only increments
                    // the count.
                    hexagons[key] = (hexData.Item1, hexData.Item2 + 1);
                }
                else
                {
                    hexagons[key] = (new Point(centerX, centerY), 1);
                }
            }

            // Distinct (col, row) cells always have distinct centres because the radius is
            // positive, so re-keying cannot collide.
            return hexagons.ToDictionary(kvp => kvp.Value.Item1, kvp => kvp.Value.Item2);
        }

        private StreamGeometry CreateHexagonGeometry(Point center, double radius)
        {
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                // Pointy-top hexagon
                // Vertices start at -30°
                ctx.BeginFigure(GetHexagonVertex(center, radius, 0), true);

                // Vertex 0 starts the figure and five LineTo calls add the rest; closing the
                // figure joins vertex 5 back to vertex 0.
                for (int i = 1; i < 6; i++)
                {
                    ctx.LineTo(GetHexagonVertex(center, radius, i));
                }

                ctx.EndFigure(true);
            }
            return geometry;
        }

        private static Point GetHexagonVertex(Point center, double radius, int i)
        {
            // Pointy-top hexagon: vertices start at -30°
            var angle = Math.PI / 3 * i - Math.PI / 6;
            // Angles run from -30° in 60° steps; with Y pointing down, the 90° and 270° vertices
            // are the bottom and top points, which gives the pointy-top shape.
            return new Point(
                center.X + radius * Math.Cos(angle),
                center.Y + radius * Math.Sin(angle)
            );
        }

        private IBrush GetColorForValue(double normalizedValue)
        {
            // Clamping keeps every channel expression inside 0 to 255 before the byte casts; for
            // Blues, 0 gives (240, 240, 255) and 1 gives (60, 120, 255).
            normalizedValue = Math.Clamp(normalizedValue, 0, 1);

            Color color = ColorScale switch
            {
                HexbinColorScale.Blues => Color.FromRgb(
                    (byte)(240 - normalizedValue * 180),
                    (byte)(240 - normalizedValue * 120),
                    255),
                HexbinColorScale.Greens => Color.FromRgb(
                    (byte)(240 - normalizedValue * 180),
                    (byte)(255 - normalizedValue * 50),
                    (byte)(240 - normalizedValue * 180)),
                HexbinColorScale.Oranges => Color.FromRgb(
                    255,
                    (byte)(240 - normalizedValue * 140),
                    (byte)(220 - normalizedValue * 180)),
                HexbinColorScale.Purples => Color.FromRgb(
                    (byte)(240 - normalizedValue * 100),
                    (byte)(220 - normalizedValue * 140),
                    255),
                HexbinColorScale.Heat => Color.FromRgb(
                    255,
                    (byte)(255 - normalizedValue * 200),
                    (byte)(200 - normalizedValue * 200)),
                _ => Color.FromRgb((byte)(240 - normalizedValue * 180),
                                   (byte)(240 - normalizedValue * 120), 255)
            };

            // Brushes come from a shared cache keyed by colour, so the many hexagons with equal
            // counts reuse one brush.
            return SolidBrushCache.GetSolidBrush(color, 1);
        }

        private void DrawAxes(DrawingContext context, Rect chartRect, double minX, double maxX, double minY, double maxY)
        {
            var axisPen = PenCache.GetPen(GetAxisLineBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);
            var labelTypeface = CachedTypeface;
            var labelBrush = GetAxisLineBrush();

            // Y-axis
            context.DrawLine(axisPen,
                new Point(chartRect.Left, chartRect.Top),
                new Point(chartRect.Left, chartRect.Bottom));

            // X-axis
            context.DrawLine(axisPen,
                new Point(chartRect.Left, chartRect.Bottom),
                new Point(chartRect.Right, chartRect.Bottom));

            // Y-axis labels
            var yLabelFormat = maxY >= 10 ? "F0" : "F1";
            // Only the padded end values are labelled, with whole numbers when the maximum is at
            // least 10 and one decimal otherwise.
            var yLabel1 = FormattedTextCache.GetFormattedText(maxY.ToString(yLabelFormat), 10, labelBrush, labelTypeface);
            var yLabel2 = FormattedTextCache.GetFormattedText(minY.ToString(yLabelFormat), 10, labelBrush, labelTypeface);

            // The top Y label is centred on the top edge, and the bottom label is raised 5 px
            // above the axis so it does not overlap the X labels.
            context.DrawText(yLabel1, new Point(chartRect.Left - yLabel1.Width - 5, chartRect.Top - yLabel1.Height / 2));
            context.DrawText(yLabel2, new Point(chartRect.Left - yLabel2.Width - 5, chartRect.Bottom - yLabel2.Height - 5));

            // X-axis labels
            var xLabelFormat = maxX >= 10 ? "F0" : "F1";
            var xLabel1 = FormattedTextCache.GetFormattedText(minX.ToString(xLabelFormat), 10, labelBrush, labelTypeface);
            var xLabel2 = FormattedTextCache.GetFormattedText(maxX.ToString(xLabelFormat), 10, labelBrush, labelTypeface);

            // X labels sit 5 px below the axis, the minimum flush with the left edge and the
            // maximum right-aligned to the right edge.
            context.DrawText(xLabel1, new Point(chartRect.Left, chartRect.Bottom + 5));
            context.DrawText(xLabel2, new Point(chartRect.Right - xLabel2.Width, chartRect.Bottom + 5));
        }

        private List<Point> GetDataPoints(out double minX, out double maxX, out double minY, out double maxY)
        {
            // A collection with a known count presizes the list to avoid regrowth.
            var points = ItemsSource is ICollection collection
                ? new List<Point>(collection.Count)
                : new List<Point>();
            // Starting at the infinities lets the first valid point set all four bounds; they stay
            // infinite when no point is valid.
            minX = double.PositiveInfinity;
            maxX = double.NegativeInfinity;
            minY = double.PositiveInfinity;
            maxY = double.NegativeInfinity;

            if (ItemsSource == null)
                return points;

            foreach (var item in ItemsSource)
            {
                // Getters are rebuilt only when the item type differs from the last one, so a
                // source that alternates between types rebuilds them at each switch.
                RefreshAccessorsForItemType(item);

                var x = ReadDataValue(item, XPath, _cachedXAccessor);
                var y = ReadDataValue(item, YPath, _cachedYAccessor);

                // Skip invalid/missing values
                if (double.IsNaN(x) || double.IsNaN(y))
                {
                    // Items whose X or Y reads as NaN add no point and do not widen the range.
                    continue;
                }

                points.Add(new Point(x, y));

                if (x < minX) minX = x;
                if (x > maxX) maxX = x;
                if (y < minY) minY = y;
                if (y > maxY) maxY = y;
            }

            return points;
        }
        private void InvalidateAccessors()
        {
            // Resetting the type as well as the getters makes RefreshAccessorsForItemType rebuild
            // on the next non-null item.
            _cachedItemType = null;
            _cachedXAccessor = null;
            _cachedYAccessor = null;
        }

        private void RefreshAccessorsForItemType(object? item)
        {
            // A null item leaves the cache as it is, and ReadDataValue then reads it through the
            // path lookup.
            if (item == null)
            {
                return;
            }

            var type = item.GetType();
            if (_cachedItemType == type)
            {
                return;
            }

            _cachedItemType = type;
            // Null paths are passed as empty strings because the getter factory takes a non-null
            // path.
            _cachedXAccessor = PropertyAccessor.CreateGetter<double>(type, XPath ?? string.Empty);
            _cachedYAccessor = PropertyAccessor.CreateGetter<double>(type, YPath ?? string.Empty);
        }

        private static double ReadDataValue(object? item, string? path, Func<object, double>? accessor)
        {
            if (item != null && accessor != null)
            {
                // The cached getter runs with 0 as the fallback value and a context message naming
                // the item's type.
                return PropertyAccessor.InvokeOrDefault<double>(accessor, item, "reading hexbin value from '" + item.GetType().Name + "'", 0d);
            }

            // With no getter or no item, the value is looked up by path name instead.
            return PropertyAccessor.GetPropertyValue<double>(item, path);
        }

        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var typeface = CachedBoldTypeface;
            // The title uses the bold typeface at size 14, centred horizontally 5 px from the top,
            // which MeasureTitleHeight accounts for in the plot offset.
            var formattedText = FormattedTextCache.GetFormattedText(Title, 14, GetAxisLineBrush(), typeface);
            context.DrawText(formattedText, new Point(
                (bounds.Width - formattedText.Width) / 2, 5));
        }

        private IBrush GetAxisLineBrush()
        {
            // One theme-dependent brush serves the title, the axes, the labels and the hexagon
            // borders.
            return IsDarkMode() ? Brushes.LightGray : Brushes.DarkSlateGray;
        }
    }
}
