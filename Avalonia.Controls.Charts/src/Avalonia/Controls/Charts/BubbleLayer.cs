/*
 * Draws a map layer of circles at latitude/longitude positions read from each item of a bound
 * collection, scaling each circle's radius linearly between MinBubbleSize and MaxBubbleSize by the
 * item's size value relative to the smallest and largest sizes in the data. Property changes and
 * collection-change notifications only mark the point lists stale and request invalidation.
 * UpdateBubbles then rebuilds them lazily on the next Render, GetPointData or GetLayerBounds call,
 * reading values through getters cached for the most recent item type. Both lists hold the same
 * points. _points is sorted ascending by size for hit testing, and _renderPoints descending for
 * drawing, so large bubbles are painted first and smaller ones land on top.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Geographic bubble layer for proportional symbol maps.
    /// </summary>
    public class BubbleLayer : MapLayer
    {
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<BubbleLayer, IEnumerable?>(nameof(ItemsSource));

        /// <summary>
        /// Path to a value read as a double; an item whose latitude or longitude cannot be read
        /// gets NaN there and is skipped.
        /// </summary>
        public static readonly StyledProperty<string?> LatitudePathProperty =
            AvaloniaProperty.Register<BubbleLayer, string?>(nameof(LatitudePath));

        public static readonly StyledProperty<string?> LongitudePathProperty =
            AvaloniaProperty.Register<BubbleLayer, string?>(nameof(LongitudePath));

        /// <summary>
        /// Path to the value that sets bubble radius; a missing, non-finite, zero or negative value
        /// is treated as 1.0.
        /// </summary>
        public static readonly StyledProperty<string?> SizePathProperty =
            AvaloniaProperty.Register<BubbleLayer, string?>(nameof(SizePath));

        public static readonly StyledProperty<string?> LabelPathProperty =
            AvaloniaProperty.Register<BubbleLayer, string?>(nameof(LabelPath));

        /// <summary>
        /// Path to a string parsed as a color per item; an empty or unparsable value makes that
        /// bubble use Fill instead.
        /// </summary>
        public static readonly StyledProperty<string?> PointBrushPathProperty =
            AvaloniaProperty.Register<BubbleLayer, string?>(nameof(PointBrushPath));

        /// <summary>
        /// Radius in pixels given to the smallest size value in the data; MaxBubbleSize is the
        /// radius for the largest.
        /// </summary>
        public static readonly StyledProperty<double> MinBubbleSizeProperty =
            AvaloniaProperty.Register<BubbleLayer, double>(nameof(MinBubbleSize), 8.0);

        public static readonly StyledProperty<double> MaxBubbleSizeProperty =
            AvaloniaProperty.Register<BubbleLayer, double>(nameof(MaxBubbleSize), 40.0);

        public static readonly StyledProperty<IBrush?> FillProperty =
            AvaloniaProperty.Register<BubbleLayer, IBrush?>(nameof(Fill));

        public static readonly StyledProperty<IBrush?> StrokeProperty =
            AvaloniaProperty.Register<BubbleLayer, IBrush?>(nameof(Stroke));

        public static readonly StyledProperty<bool> ShowLabelsProperty =
            AvaloniaProperty.Register<BubbleLayer, bool>(nameof(ShowLabels), true);

        /// <summary>
        /// One ingested item; Fill2 is the per-item brush parsed from PointBrushPath, or null to
        /// use the layer fill.
        /// </summary>
        private readonly record struct BubblePoint(double Latitude, double Longitude, double Size, string? Label, IBrush? Fill2, object OriginalItem);

        /// <summary>
        /// The cache is cleared only when its count exceeds this before an insert, so it can hold
        /// up to 201 entries.
        /// </summary>
        private const int MaxFillCacheSize = 200;

        /// <summary>
        /// Maps brush strings to parsed colors so repeated strings skip Color.Parse.
        /// </summary>
        private Dictionary<string, Color> _fillCache = new();
        /// <summary>
        /// Starts true so the first call to UpdateBubbles builds the lists.
        /// </summary>
        private bool _pointsInvalidated = true;
        private double _minSize;
        /// <summary>
        /// With no points, min 0 and max 1 keep the size range in GetBubbleSize positive.
        /// </summary>
        private double _maxSize = 1.0;
        private readonly List<BubblePoint> _points = new();
        private readonly List<BubblePoint> _renderPoints = new();

        /// <summary>
        /// Last result of GetPointData, compared by reference to decide whether a hover change
        /// needs a redraw.
        /// </summary>
        private object? _hoveredPoint;

        /// <summary>
        /// Type the cached getters were built for; the getters are rebuilt when an item of a
        /// different type is read.
        /// </summary>
        private Type? CachedType;
        private Func<object, double>? CachedLatFn;
        private Func<object, double>? CachedLonFn;
        private Func<object, double>? CachedSizeFn;
        private Func<object, string>? CachedLabelFn;
        private Func<object, string>? CachedBrushFn;

        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public string? LatitudePath
        {
            get => GetValue(LatitudePathProperty);
            set => SetValue(LatitudePathProperty, value);
        }

        public string? LongitudePath
        {
            get => GetValue(LongitudePathProperty);
            set => SetValue(LongitudePathProperty, value);
        }

        public string? SizePath
        {
            get => GetValue(SizePathProperty);
            set => SetValue(SizePathProperty, value);
        }

        public string? LabelPath
        {
            get => GetValue(LabelPathProperty);
            set => SetValue(LabelPathProperty, value);
        }

        public string? PointBrushPath
        {
            get => GetValue(PointBrushPathProperty);
            set => SetValue(PointBrushPathProperty, value);
        }

        public double MinBubbleSize
        {
            get => GetValue(MinBubbleSizeProperty);
            set => SetValue(MinBubbleSizeProperty, value);
        }

        public double MaxBubbleSize
        {
            get => GetValue(MaxBubbleSizeProperty);
            set => SetValue(MaxBubbleSizeProperty, value);
        }

        public IBrush? Fill
        {
            get => GetValue(FillProperty);
            set => SetValue(FillProperty, value);
        }

        public IBrush? Stroke
        {
            get => GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        public bool ShowLabels
        {
            get => GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        public BubbleLayer()
        {
        }

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Data and path changes force full re-ingestion and new bounds, because coordinates
            // and the cached getters may both be stale.
            if (change.Property == ItemsSourceProperty ||
                change.Property == LatitudePathProperty ||
                change.Property == LongitudePathProperty ||
                change.Property == SizePathProperty ||
                change.Property == LabelPathProperty ||
                change.Property == PointBrushPathProperty)
            {
                if (change.Property == ItemsSourceProperty)
                {
                    UpdateCollectionChangedSubscription(change.OldValue, change.NewValue, OnItemsSourceCollectionChanged);
                }

                InvalidatePoints(ingestPoints: true);
                Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
            }
            else if (change.Property == MinBubbleSizeProperty ||
                     change.Property == MaxBubbleSizeProperty)
            {
                // Bubble size limits change only pixel radii, not coordinates, so bounds and data
                // stay valid.
                Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.HitTest);
            }
            else if (change.Property == FillProperty ||
                     change.Property == StrokeProperty ||
                     change.Property == ShowLabelsProperty)
            {
                Invalidate();
            }
        }

        protected override void OnAttachedToMap()
        {
            base.OnAttachedToMap();
            // Subscribes with no old value, since any earlier subscription was removed on detach.
            UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
            InvalidatePoints(ingestPoints: true);
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }

        protected override void OnDetachedFromMap()
        {
            // Unsubscribes before base detach so a detached layer stops reacting to collection
            // edits.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
            base.OnDetachedFromMap();
        }

        private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            InvalidatePoints(ingestPoints: true);
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }

        /// <summary>
        /// Clears the built points and resets the size range; with ingestPoints true it also drops
        /// the cached getters so the next build reads paths afresh.
        /// </summary>
        private void InvalidatePoints(bool ingestPoints)
        {
            _pointsInvalidated = true;
            _points.Clear();
            _renderPoints.Clear();
            _minSize = 0;
            _maxSize = 1.0;

            if (!ingestPoints)
                return;

            CachedType = null;
            CachedLatFn = null;
            CachedLonFn = null;
            CachedSizeFn = null;
            CachedLabelFn = null;
            CachedBrushFn = null;
        }

        /// <summary>
        /// Rebuilds both point lists only when marked stale, recording the smallest and largest
        /// accepted size for GetBubbleSize.
        /// </summary>
        private void UpdateBubbles()
        {
            if (!_pointsInvalidated)
                return;

            _points.Clear();
            _renderPoints.Clear();

            IEnumerable? source = ItemsSource;
            if (source == null)
            {
                _minSize = 0;
                _maxSize = 1.0;
                _pointsInvalidated = false;
                return;
            }

            // Sentinels copied to the fields only when at least one point was accepted.
            double localMin = double.MaxValue;
            double localMax = double.MinValue;

            foreach (var item in source)
            {
                if (item == null)
                    continue;

                var type = item.GetType();
                // Only the last type is cached, so a collection alternating between types rebuilds
                // getters at each switch.
                EnsureCachedAccessors(type);

                double lat = ReadNumeric(item, CachedLatFn, LatitudePath, double.NaN);
                double lon = ReadNumeric(item, CachedLonFn, LongitudePath, double.NaN);
                double size = ReadNumeric(item, CachedSizeFn, SizePath, 1.0);
                if (!HasValidCoordinates(lat, lon))
                    continue;

                // For example sizes 0, -3 or NaN all become 1.0, so every accepted point still
                // takes part in min and max.
                if (!double.IsFinite(size) || size <= 0)
                {
                    size = 1.0;
                }

                var label = ReadText(item, CachedLabelFn, LabelPath);
                var pointBrushStr = ReadText(item, CachedBrushFn, PointBrushPath);
                var brush = ParseBrush(pointBrushStr);

                if (size < localMin) localMin = size;
                if (size > localMax) localMax = size;

                _points.Add(new BubblePoint(lat, lon, size, label, brush, item));
            }

            // List.Sort is unstable, so points of equal size may change relative order between
            // builds.
            _points.Sort((left, right) => left.Size.CompareTo(right.Size));
            _renderPoints.AddRange(_points);
            // Largest first, so drawing paints small bubbles over large ones.
            _renderPoints.Sort((left, right) => right.Size.CompareTo(left.Size));

            if (_points.Count == 0)
            {
                _minSize = 0;
                _maxSize = 1.0;
            }
            else
            {
                _minSize = localMin;
                _maxSize = localMax;
            }

            _pointsInvalidated = false;
        }

        /// <summary>
        /// Builds getters for the current paths, passing an empty string for a null path; the brush
        /// getter is built only for a non-empty brush path.
        /// </summary>
        private void EnsureCachedAccessors(Type type)
        {
            if (CachedType == type) return;
            CachedType = type;
            CachedLatFn = PropertyAccessor.CreateGetter<double>(type, LatitudePath ?? "");
            CachedLonFn = PropertyAccessor.CreateGetter<double>(type, LongitudePath ?? "");
            CachedSizeFn = PropertyAccessor.CreateGetter<double>(type, SizePath ?? "");
            CachedLabelFn = PropertyAccessor.CreateGetter<string>(type, LabelPath ?? "");
            CachedBrushFn = string.IsNullOrEmpty(PointBrushPath) ? null : PropertyAccessor.CreateGetter<string>(type, PointBrushPath);
        }

        /// <summary>
        /// Prefers the cached getter with the fallback on failure; with no getter, tries a property
        /// lookup by path, and returns the fallback if both are unavailable.
        /// </summary>
        private static double ReadNumeric(object item, Func<object, double>? accessor, string? path, double fallback)
        {
            if (accessor != null)
            {
                return PropertyAccessor.InvokeOrDefault(accessor, item, $"reading bubble layer numeric value from '{item.GetType().Name}'", fallback);
            }

            if (!string.IsNullOrEmpty(path) && PropertyAccessor.TryGetPropertyValue<double>(item, path!, out double val))
            {
                return val;
            }

            return fallback;
        }

        /// <summary>
        /// Same order as ReadNumeric, but with null as the fallback for text.
        /// </summary>
        private static string? ReadText(object item, Func<object, string>? accessor, string? path)
        {
            if (accessor != null)
            {
                return PropertyAccessor.InvokeOrDefault<string>(accessor, item, $"reading bubble layer text from '{item.GetType().Name}'", null);
            }

            if (!string.IsNullOrEmpty(path))
            {
                return PropertyAccessor.GetPropertyValue<string>(item, path!);
            }

            return null;
        }

        /// <summary>
        /// Caches the parsed Color rather than a brush, then asks SolidBrushCache for a fully
        /// opaque solid brush.
        /// </summary>
        private IBrush? ParseBrush(string? brushString)
        {
            if (string.IsNullOrWhiteSpace(brushString))
            {
                return null;
            }

            try
            {
                if (!_fillCache.TryGetValue(brushString, out var parsedColor))
                {
                    // Clearing the whole cache keeps memory bounded without per-entry eviction.
                    if (_fillCache.Count > MaxFillCacheSize)
                        _fillCache.Clear();

                    _fillCache[brushString] = parsedColor = Color.Parse(brushString);
                }

                return SolidBrushCache.GetSolidBrush(parsedColor, 1.0);
            }
            catch (Exception ex)
            {
                // A string that Color.Parse rejects is reported as a warning and yields null, so
                // the bubble falls back to Fill.
                PropertyAccessor.ReportWarning($"parsing bubble layer brush '{brushString}'", ex);
                return null;
            }
        }

        /// <summary>
        /// Linear map from data size to radius; with sizes 10 to 50, MinBubbleSize 8 and
        /// MaxBubbleSize 40, a value of 30 gives ratio 0.5 and radius 24. When all sizes are equal
        /// the range is forced to 1, ratio is 0, and every bubble gets MinBubbleSize.
        /// </summary>
        private double GetBubbleSize(double value)
        {
            double range = _maxSize - _minSize;
            if (range <= 0)
                range = 1.0;

            double ratio = (value - _minSize) / range;
            return MinBubbleSize + ratio * (MaxBubbleSize - MinBubbleSize);
        }

        /// <summary>
        /// Redraws only when the hovered result changes, and returns whether any bubble is under
        /// the pointer.
        /// </summary>
        public override bool OnPointerMoved(Point point, Rect chartArea)
        {
            var hoveredItem = GetPointData(point, chartArea);
            if (hoveredItem != _hoveredPoint)
            {
                _hoveredPoint = hoveredItem;
                Invalidate();
            }

            return _hoveredPoint != null;
        }

        public override void OnPointerExited()
        {
            if (_hoveredPoint != null)
            {
                _hoveredPoint = null;
                Invalidate();
            }
        }

        /// <summary>
        /// Returns the first bubble containing the point: the original item when a TooltipTemplate
        /// is set, otherwise "label: size" or the size alone.
        /// </summary>
        public override object? GetPointData(Point point, Rect chartArea)
        {
            UpdateBubbles();
            if (_points.Count == 0) return null;

            // Hit test from smallest to largest so smaller points are not occluded
            foreach (var p in _points)
            {
                if (!HasValidCoordinates(p.Latitude, p.Longitude))
                    continue;

                // Projection uses the layer's cached bounds, so hit positions match what Render
                // draws.
                var screenPoint = MapProjection.LatLonToScreen(p.Latitude, p.Longitude, chartArea, CachedBounds);
                // Uses the full radius, not the animated one, so hits work during the grow-in
                // animation.
                double radius = GetBubbleSize(p.Size);

                double dx = point.X - screenPoint.X;
                double dy = point.Y - screenPoint.Y;
                double dist2 = dx * dx + dy * dy;

                // Squared distances avoid a square root; a point exactly on the rim counts as a
                // hit.
                if (dist2 <= radius * radius)
                {
                    if (TooltipTemplate == null)
                    {
                        if (!string.IsNullOrEmpty(p.Label))
                            return $"{p.Label}: {p.Size}";
                        return p.Size;
                    }
                    else
                    {
                        return p.OriginalItem;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the box enclosing all valid coordinates in the same fixed projection space, or
        /// null when there are none.
        /// </summary>
        public override Rect? GetLayerBounds()
        {
            UpdateBubbles();
            if (_points.Count == 0) return null;

            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            bool hasValidPoint = false;

            foreach (var p in _points)
            {
                if (!HasValidCoordinates(p.Latitude, p.Longitude))
                    continue;

                // Longitude -180 to 180 maps to x 0 to 200 and latitude 90 to -90 maps to y 0 to
                // 100; for example lat 0, lon 0 gives (100, 50).
                double x = (p.Longitude + 180.0) * (200.0 / 360.0);
                double y = (90.0 - p.Latitude) * (200.0 / 360.0);
                if (x < minX) minX = x;
                if (y < minY) minY = y;
                if (x > maxX) maxX = x;
                if (y > maxY) maxY = y;
                hasValidPoint = true;
            }

            if (!hasValidPoint)
                return null;

            // A single point gives a zero-sized rectangle; Math.Max guards against negative
            // widths.
            return new Rect(
                minX,
                minY,
                Math.Max(0, maxX - minX),
                Math.Max(0, maxY - minY));
        }

        private static bool HasValidCoordinates(double latitude, double longitude)
        {
            return double.IsFinite(latitude) && double.IsFinite(longitude);
        }

        /// <summary>
        /// Draws each bubble in descending size order, grown by the animation easing and with an
        /// optional centered label.
        /// </summary>
        public override void Render(DrawingContext context, Rect chartArea, double animationProgress)
        {
            if (!IsVisible) return;
            UpdateBubbles();
            if (_renderPoints.Count == 0) return;

            // Default styling
            var fillBrush = Fill ?? SolidBrushCache.GetSolidBrush(Color.FromArgb(200, 33, 150, 243), 1.0);
            // Stroke defaults to white with a fixed 2-pixel pen.
            var strokeBrush = Stroke ?? Brushes.White;
            var pen = PenCache.GetPen(strokeBrush, 2.0, null, PenLineCap.Flat, PenLineJoin.Miter);

            // Cubic ease-out: progress 0.5 gives 1 - 0.125 = 0.875 of full radius, and progress 1
            // gives full size.
            double ease = 1 - Math.Pow(1 - animationProgress, 3);
            var typeface = Typeface.Default;
            using (context.PushOpacity(Opacity))
            {
                foreach (var p in _renderPoints)
                {
                    if (!HasValidCoordinates(p.Latitude, p.Longitude))
                        continue;

                    var screenPoint = MapProjection.LatLonToScreen(p.Latitude, p.Longitude, chartArea, CachedBounds);
                    double radius = GetBubbleSize(p.Size) * ease;

                    var actualFill = p.Fill2 ?? fillBrush;
                    context.DrawEllipse(actualFill, pen, screenPoint, radius, radius);

                    // Labels appear only past the animation's halfway point, when bubbles are
                    // already near full size.
                    if (ShowLabels && !string.IsNullOrEmpty(p.Label) && animationProgress > 0.5)
                    {
                        var ft = FormattedTextCache.GetFormattedText(p.Label!, 10.0, Brushes.White, typeface);
                        // Offsets by half the text size so the label is centered on the bubble.
                        context.DrawText(ft, new Point(screenPoint.X - ft.Width / 2, screenPoint.Y - ft.Height / 2));
                    }
                }
            }
        }
    }
}
