using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Avalonia.Automation.Peers;
using System.Linq.Expressions;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Metadata;
using Avalonia.Threading;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Carpet plot chart implementation that renders items with A, B and Y values
    /// as carpet lines. Each carpet line connects the points that share the same A or B value,
    /// with the B value shifting points horizontally by the carpet offset.
    /// </summary>
    public class CarpetPlot : PlotAreaBackgroundChartBase
    {
        /// <summary>
        /// Styled property for ItemsSource.
        /// </summary>
        public static readonly StyledProperty<IEnumerable> ItemsSourceProperty =
            AvaloniaProperty.Register<CarpetPlot, IEnumerable>(nameof(ItemsSource));

        /// <summary>
        /// Styled property for AAxisPath.
        /// </summary>
        public static readonly StyledProperty<string> AAxisPathProperty =
            AvaloniaProperty.Register<CarpetPlot, string>(nameof(AAxisPath));

        /// <summary>
        /// Styled property for BAxisPath.
        /// </summary>
        public static readonly StyledProperty<string> BAxisPathProperty =
            AvaloniaProperty.Register<CarpetPlot, string>(nameof(BAxisPath));

        /// <summary>
        /// Styled property for YAxisPath.
        /// </summary>
        public static readonly StyledProperty<string> YAxisPathProperty =
            AvaloniaProperty.Register<CarpetPlot, string>(nameof(YAxisPath));

        /// <summary>
        /// Styled property for carpet offset/depth.
        /// </summary>
        public static readonly StyledProperty<double> CarpetOffsetProperty =
            AvaloniaProperty.Register<CarpetPlot, double>(nameof(CarpetOffset), 0.5);

        static CarpetPlot()
        {
            AffectsRender<CarpetPlot>(
                ItemsSourceProperty,
                AAxisPathProperty,
                BAxisPathProperty,
                YAxisPathProperty,
                CarpetOffsetProperty);

            ItemsSourceProperty.Changed.AddClassHandler<CarpetPlot>((x, e) => x.OnItemsSourceChanged(e));
            // Path changes alter what values are read, so they rebuild the data; the offset only
            // affects placement.
            AAxisPathProperty.Changed.AddClassHandler<CarpetPlot>((x, _) => x.InvalidateGeometryState());
            BAxisPathProperty.Changed.AddClassHandler<CarpetPlot>((x, _) => x.InvalidateGeometryState());
            YAxisPathProperty.Changed.AddClassHandler<CarpetPlot>((x, _) => x.InvalidateGeometryState());
            CarpetOffsetProperty.Changed.AddClassHandler<CarpetPlot>((x, _) => x.InvalidateRenderOnly());
        }

        /// <summary>
        /// Gets or sets the collection of data points to display.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Gets or sets the property path for A axis (horizontal carpet axis).
        /// </summary>
        public string AAxisPath
        {
            get => GetValue(AAxisPathProperty);
            set => SetValue(AAxisPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the property path for B axis (depth carpet axis).
        /// </summary>
        public string BAxisPath
        {
            get => GetValue(BAxisPathProperty);
            set => SetValue(BAxisPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the property path for Y value (carpet line height).
        /// </summary>
        public string YAxisPath
        {
            get => GetValue(YAxisPathProperty);
            set => SetValue(YAxisPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the carpet offset/depth multiplier for B axis effect.
        /// </summary>
        public double CarpetOffset
        {
            get => GetValue(CarpetOffsetProperty);
            set => SetValue(CarpetOffsetProperty, value);
        }

        private bool _geometryInvalidated = true;
        private bool _renderInvalidated = true;

        // Cached property getters for the current item type
        private Type _cachedType;
        private Func<object, double> _cachedAGetter;
        private Func<object, double> _cachedBGetter;
        private Func<object, double> _cachedYGetter;
        
        // Cached data points for rendering
        private List<(double A, double B, double Y)> _dataPoints = new List<(double, double, double)>();
        private List<List<(double A, double B, double Y)>> _carpetLinesA = new List<List<(double, double, double)>>();
        private List<List<(double A, double B, double Y)>> _carpetLinesB = new List<List<(double, double, double)>>();
        
        // Cached polygon points for each carpet line
        private List<List<Point>> _polygonPointsA = new List<List<Point>>();
        private List<List<Point>> _polygonPointsB = new List<List<Point>>();
        private List<Point> _polygonPointsY = new List<Point>();
        
        // Cached plot bounds to detect changes
        private Rect _cachedPlotRect;

        // Data ranges of each axis
        private double _aMinimum;
        private double _aMaximum;
        private double _bMinimum;
        private double _bMaximum;
        private double _yMinimum;
        private double _yMaximum;
        
        // Scale factors for normalizing axes to [0, 1]
        // These scaled values are used for both vertical positions (Y) and horizontal offsets (X)
        // X offset = A_scaled + Offset * B_scaled
        // Y position = Y_scaled
        private double _aScale = 1.0;
        private double _bScale = 1.0;
        private double _yScale = 1.0;

        public override void Render(DrawingContext context)
        {
            base.Render(context);

            // Get bounds and draw title
            var bounds = Bounds;
            var size = bounds.Size;
            var fullBounds = new Rect(size);
            DrawTitle(context, fullBounds);

            if (ItemsSource == null)
                return;

            // Get plot bounds
            var plotRect = GetPlotBoundsWithTitle(fullBounds);
            // 40 pixels are reserved on every side for the range labels, so a plot area narrower
            // or shorter than 80 pixels gets a negative size and draws nothing.
            var axisPadding = 40.0;
            var xAxisSpace = axisPadding;
            var yAxisSpace = axisPadding;
            var plotWidth = plotRect.Width - (yAxisSpace * 2);
            var plotHeight = plotRect.Height - (xAxisSpace * 2);
            var plotOffset = new Rect(
                plotRect.Left + yAxisSpace,
                plotRect.Top + xAxisSpace,
                plotWidth,
                plotHeight);

            // Update geometry cache if needed
            UpdateGeometryCache(plotOffset);

            // Checked after the cache update because the update fills _dataPoints.
            if (_dataPoints.Count == 0)
                return;

            // Draw plot area background using cached gradient brush
            DrawPlotAreaBackground(context, plotOffset);

            // Get animation progress
            var animationProgress = AnimationProgress;
            
            // Create animated brushes
            var carpetBrushA = PenCache.GetPen(SolidBrushCache.GetBrushWithOpacity(Brushes.Blue, animationProgress), 1d, null, PenLineCap.Flat, PenLineJoin.Miter);
            var carpetBrushB = PenCache.GetPen(SolidBrushCache.GetBrushWithOpacity(Brushes.Red, animationProgress), 1d, null, PenLineCap.Flat, PenLineJoin.Miter);
            var labelForeground = GetEffectiveLabelForeground();
            var pointBrush = SolidBrushCache.GetBrushWithOpacity(labelForeground, animationProgress);
            
            // Render carpet lines with animation scale factor
            var animationScale = animationProgress; // 0 to 1
            
            // Render carpet lines for A axis (polygonal carpet effect)
            foreach (var polygonPoints in _polygonPointsA)
            {
                // A line needs at least two points; a group with a single item draws no line but
                // still shows as a point.
                if (polygonPoints.Count > 1)
                {
                    var geometry = new StreamGeometry();
                    using (var geometryContext = geometry.Open())
                    {
                        geometryContext.BeginFigure(polygonPoints[0], false);
                        for (int i = 1; i < polygonPoints.Count; i++)
                        {
                            geometryContext.LineTo(polygonPoints[i], isStroked: true);
                        }
                        geometryContext.EndFigure(false);
                    }
                    context.DrawGeometry(null, carpetBrushA, geometry);
                }
            }
            
            // Render carpet lines for B axis with offset
            foreach (var polygonPoints in _polygonPointsB)
            {
                if (polygonPoints.Count > 1)
                {
                    var geometry = new StreamGeometry();
                    using (var geometryContext = geometry.Open())
                    {
                        geometryContext.BeginFigure(polygonPoints[0], false);
                        for (int i = 1; i < polygonPoints.Count; i++)
                        {
                            geometryContext.LineTo(polygonPoints[i], isStroked: true);
                        }
                        geometryContext.EndFigure(false);
                    }
                    context.DrawGeometry(null, carpetBrushB, geometry);
                }
            }
            
            // Render data points
            var pointSize = 2.0 * animationScale;
            foreach (var point in _polygonPointsY)
            {
                context.DrawEllipse(pointBrush, null, point, pointSize, pointSize);
            }
            
            // Draw axis units with scale values

            var typeface = CachedTypeface;

            var aText = FormattedTextCache.GetFormattedText(_aMinimum.ToString("F2") + " (A)", 10, labelForeground, typeface);
            context.DrawText(aText, new Point(plotOffset.Left, plotOffset.Bottom + 5));
            
            var aMaxText = FormattedTextCache.GetFormattedText(_aMaximum.ToString("F2") + " (A)", 10, labelForeground, typeface);
            // The maximum label is placed 50 pixels left of the right edge so longer text stays
            // inside the plot area.
            context.DrawText(aMaxText, new Point(plotOffset.Right - 50, plotOffset.Bottom + 5));
            
            var yText = FormattedTextCache.GetFormattedText(_yMaximum.ToString("F2") + " (Y)", 10, labelForeground, typeface);
            context.DrawText(yText, new Point(plotOffset.Left - 30, plotOffset.Top));
            
            var yMinText = FormattedTextCache.GetFormattedText(_yMinimum.ToString("F2") + " (Y)", 10, labelForeground, typeface);
            context.DrawText(yMinText, new Point(plotOffset.Left - 30, plotOffset.Bottom - 10));
        }

        private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
        {
            // Update collection change subscription
            UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
            InvalidateGeometryState();
        }

        /// <summary>
        /// Resubscribing to the current collection on attach and invalidating picks up changes made
        /// while detached.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
            InvalidateGeometryState();
            InvalidateVisual();
        }

        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Unsubscribes from the current collection so a detached control is not kept alive or
            // updated by the collection's events.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // When collection changes (items added/removed), invalidate cache and trigger animation
            InvalidateGeometryState();
        }

        /// <summary>
        /// Data or path changes need a full rebuild of the grouped lines and replay the appearance
        /// animation.
        /// </summary>
        private void InvalidateGeometryState()
        {
            _geometryInvalidated = true;
            _renderInvalidated = true;
            ReplayAnimation();
            InvalidateVisual();
        }
        
        /// <summary>
        /// An offset change only moves points horizontally, so the grouped data is kept and no
        /// animation replays.
        /// </summary>
        private void InvalidateRenderOnly()
        {
            _renderInvalidated = true;
            InvalidateVisual();
        }

        private void UpdateDataCache()
        {
            if (!_geometryInvalidated)
                return;
            
            // A new list is built rather than cleared, and the getters are dropped so a changed
            // path is picked up for the first item of each type.
            _dataPoints = new List<(double, double, double)>();
            _cachedType = null;
            _cachedAGetter = null;
            _cachedBGetter = null;
            _cachedYGetter = null;

            if (ItemsSource != null)
            {
                foreach (var item in ItemsSource)
                {
                    // Null items are skipped and add no point.
                    if (item == null)
                        continue;

                    var type = item.GetType();
                    // Getters are rebuilt only when the item type changes, so a mixed collection
                    // that alternates types rebuilds them on every switch.
                    if (_cachedType != type)
                    {
                        _cachedType = type;
                        _cachedAGetter = PropertyAccessor.CreateGetter<double>(type, AAxisPath ?? string.Empty);
                        _cachedBGetter = PropertyAccessor.CreateGetter<double>(type, BAxisPath ?? string.Empty);
                        _cachedYGetter = PropertyAccessor.CreateGetter<double>(type, YAxisPath ?? string.Empty);
                    }

                    double a = ReadCarpetValue(_cachedAGetter, AAxisPath, item);
                    double b = ReadCarpetValue(_cachedBGetter, BAxisPath, item);
                    double y = ReadCarpetValue(_cachedYGetter, YAxisPath, item);
                    // Items with a value that cannot be read are skipped and add no point.
                    if (double.IsNaN(a) || double.IsNaN(b) || double.IsNaN(y))
                        continue;
                    _dataPoints.Add((a, b, y));
                }
            }

            // Calculate min/max values for scaling
            if (_dataPoints.Count > 0)
            {
                _aMinimum = _dataPoints.Min(d => d.A);
                _aMaximum = _dataPoints.Max(d => d.A);
                _aScale = _aMaximum - _aMinimum;
                // A single distinct value would make the range zero and the division produce NaN;
                // with a scale of 1 every point normalizes to 0 instead.
                if (_aScale == 0)
                    _aScale = 1.0;
                
                _bMinimum = _dataPoints.Min(d => d.B);
                _bMaximum = _dataPoints.Max(d => d.B);
                _bScale = _bMaximum - _bMinimum;
                if (_bScale == 0)
                    _bScale = 1.0;
                
                _yMinimum = _dataPoints.Min(d => d.Y);
                _yMaximum = _dataPoints.Max(d => d.Y);
                _yScale = _yMaximum - _yMinimum;
                if (_yScale == 0)
                    _yScale = 1.0;
                
                // Group data by B axis to form carpet lines along A
                _carpetLinesA = _dataPoints
                    .GroupBy(d => d.B)
                    .OrderBy(g => g.Key)
                    .Select(g => g.OrderBy(d => d.A).ToList())
                    .ToList();
                
                // Group data by A axis to form carpet lines along B
                _carpetLinesB = _dataPoints
                    .GroupBy(d => d.A)
                    .OrderBy(g => g.Key)
                    .Select(g => g.OrderBy(d => d.B).ToList())
                    .ToList();
            }
            else
            {
                _carpetLinesA = new List<List<(double, double, double)>>();
                _carpetLinesB = new List<List<(double, double, double)>>();
                _aScale = _bScale = _yScale = 1.0;
            }

            // Reset invalidated flag
            _geometryInvalidated = false;
            _renderInvalidated = true;
        }
        
        private void UpdateGeometryCache(Rect plotRect)
        {
            // Must run first: it sets _renderInvalidated when the data changed, which the check
            // below depends on.
            UpdateDataCache();

            // Invalidate cache if plot bounds changed
            if (!_renderInvalidated && _cachedPlotRect == plotRect)
            {
                return;
            }

            _cachedPlotRect = plotRect;
            _polygonPointsA = new List<List<Point>>();
            _polygonPointsB = new List<List<Point>>();
            _polygonPointsY = new List<Point>();

            // An empty data set or a plot area with no width or height clears the cached points
            // and stops; the flag is still reset so the same state is not rebuilt every frame.
            if (_dataPoints.Count == 0 || plotRect.Width <= 0 || plotRect.Height <= 0)
            {
                _renderInvalidated = false;
                return;
            }

            // Calculate carpet offset for B axis effect
            var offset = CarpetOffset;
            // A zero or negative offset of -1 makes this divisor zero, and any negative offset
            // makes B shift points left instead of right.
            var xDomainMax = 1.0 + offset;

            // Precompute polygon points for A axis carpet lines with B offset
            foreach (var carpetLine in _carpetLinesA)
            {
                var polygonPoints = carpetLine.Select(point =>
                {
                    double aNormalized = ((point.A - _aMinimum) / _aScale);
                    double bNormalized = ((point.B - _bMinimum) / _bScale);
                    double yNormalized = ((point.Y - _yMinimum) / _yScale);

                    // X is the A position plus CarpetOffset times the B position, divided by 1 +
                    // offset so the widest point lands on the right edge; with offset 0.5, A at 1
                    // and B at 1 give x = Left + Width, and A at 0.5, B at 0 give one third of the
                    // width.
                    var x = plotRect.Left + (aNormalized + offset * bNormalized) / xDomainMax * plotRect.Width;
                    var y = plotRect.Bottom - yNormalized * plotRect.Height;
                    return new Point(x, y);
                }).ToList();
                
                _polygonPointsA.Add(polygonPoints);
            }
            
            // Precompute polygon points for B axis carpet lines with B offset
            foreach (var carpetLine in _carpetLinesB)
            {
                var polygonPoints = carpetLine.Select(point =>
                {
                    double aNormalized = ((point.A - _aMinimum) / _aScale);
                    double bNormalized = ((point.B - _bMinimum) / _bScale);
                    double yNormalized = ((point.Y - _yMinimum) / _yScale);

                    var x = plotRect.Left + (aNormalized + offset * bNormalized) / xDomainMax * plotRect.Width;
                    var y = plotRect.Bottom - yNormalized * plotRect.Height;
                    return new Point(x, y);
                }).ToList();
                
                _polygonPointsB.Add(polygonPoints);
            }
            
            // Precompute point positions
            _polygonPointsY = _dataPoints.Select(point =>
            {
                double aNormalized = ((point.A - _aMinimum) / _aScale);
                double bNormalized = ((point.B - _bMinimum) / _bScale);
                double yNormalized = ((point.Y - _yMinimum) / _yScale);

                var x = plotRect.Left + (aNormalized + offset * bNormalized) / xDomainMax * plotRect.Width;
                var y = plotRect.Bottom - yNormalized * plotRect.Height;
                return new Point(x, y);
            }).ToList();
            
            _renderInvalidated = false;
        }

        private static double ReadCarpetValue(Func<object, double> getter, string path, object item)
        {
            // With a getter, a failed read yields NaN; without one, the value is read through the
            // path on each item.
            if (getter != null)
                return PropertyAccessor.InvokeOrDefault<double>(
                    getter,
                    item,
                    $"reading carpet plot value from '{item.GetType().Name}'",
                    double.NaN);

            return PropertyAccessor.GetPropertyValue<double>(item, path);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new CarpetPlotAutomationPeer(this);
        }
    }
}
