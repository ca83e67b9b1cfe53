using Avalonia.Automation.Peers;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Threading;
using SkiaSharp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a radial bar chart that displays values as circular bars around a center point.
    /// </summary>
    public class RadialBarChart : HighlightableChartBase
    {


        /// <summary>
        /// Representation data-item for <see cref="RadialBarChart"/>
        /// </summary>
        /// <param name="Category"></param>
        /// <param name="Value"></param>
        internal readonly record struct DataItem2(string Category, double Value);


        /// <summary>
        /// Identifies the ItemsSource property.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<RadialBarChart, IEnumerable?>(nameof(ItemsSource));


        /// <summary>
        /// Identifies the CategoryPath property.
        /// </summary>
        public static readonly StyledProperty<string?> CategoryPathProperty =
            AvaloniaProperty.Register<RadialBarChart, string?>(nameof(CategoryPath));


        /// <summary>
        /// Identifies the ValuePath property.
        /// </summary>
        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<RadialBarChart, string?>(nameof(ValuePath));


        /// <summary>
        /// Identifies the InnerRadiusFactor property.
        /// </summary>
        public static readonly StyledProperty<double> InnerRadiusFactorProperty =
            AvaloniaProperty.Register<RadialBarChart, double>(nameof(InnerRadiusFactor), 0.2);


        /// <summary>
        /// Identifies the StartAngle property.
        /// </summary>
        public static readonly StyledProperty<double> StartAngleProperty =
            AvaloniaProperty.Register<RadialBarChart, double>(nameof(StartAngle), -90);


        /// <summary>
        /// Identifies the GapAngle property.
        /// </summary>
        public static readonly StyledProperty<double> GapAngleProperty =
            AvaloniaProperty.Register<RadialBarChart, double>(nameof(GapAngle), 2.0);


        /// <summary>
        /// Identifies the ShowLabels property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowLabelsProperty =
            AvaloniaProperty.Register<RadialBarChart, bool>(nameof(ShowLabels), true);


        /// <summary>
        /// Identifies the ShowValues property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowValuesProperty =
            AvaloniaProperty.Register<RadialBarChart, bool>(nameof(ShowValues), true);


        /// <summary>
        /// Identifies the LabelFontSize property.
        /// </summary>
        public static readonly StyledProperty<double> LabelFontSizeProperty =
            AvaloniaProperty.Register<RadialBarChart, double>(nameof(LabelFontSize), 10);


        /// <summary>
        /// Cached property accessor for category values.
        /// </summary>
        private Func<object, string>? _categoryAccessor;

        /// <summary>
        /// Cached property accessor for numeric values.
        /// </summary>
        private Func<object, double>? _valueAccessor;

        /// <summary>
        /// The type associated with the current cached accessors.
        /// </summary>
        private Type? _cachedItemType;

        /// <summary>
        /// Reusable buffer for data items collected during rendering.
        /// </summary>
        private readonly List<DataItem2> _dataItemScratchBuffer = new List<DataItem2>();


        /// <summary>
        /// Color palette for radial bar segments.
        /// </summary>
        private static readonly Color[] Colors =
        {
            Color.FromRgb(66, 133, 244),
            Color.FromRgb(234, 67, 53),
            Color.FromRgb(251, 188, 5),
            Color.FromRgb(52, 168, 83),
            Color.FromRgb(155, 89, 182),
            Color.FromRgb(230, 126, 34),
            Color.FromRgb(26, 188, 156),
            Color.FromRgb(241, 196, 15)
        };


        /// <summary>
        /// Registers every property that changes the picture so a new value triggers a redraw
        /// without a manual InvalidateVisual; a property left out of this list would update
        /// silently until something else repaints.
        /// </summary>
        static RadialBarChart()
        {
            AffectsRender<RadialBarChart>(
                ItemsSourceProperty,
                CategoryPathProperty,
                ValuePathProperty,
                InnerRadiusFactorProperty,
                StartAngleProperty,
                GapAngleProperty,
                ShowLabelsProperty,
                ShowValuesProperty,
                LabelFontSizeProperty,
                ChartBase.LabelForegroundProperty);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RadialBarChart"/> class.
        /// </summary>
        public RadialBarChart()
        {
        }


        /// <summary>
        /// Gets or sets the collection of data items to be displayed in the chart.
        /// </summary>
        /// <value>An <see cref="IEnumerable"/> containing the chart data, or null if no data is bound.</value>
        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }


        /// <summary>
        /// Gets or sets the property path used to retrieve category values from data items.
        /// </summary>
        /// <value>The property path for category values.</value>
        public string? CategoryPath
        {
            get => GetValue(CategoryPathProperty);
            set => SetValue(CategoryPathProperty, value);
        }


        /// <summary>
        /// Gets or sets the property path used to retrieve numeric values from data items.
        /// </summary>
        /// <value>The property path for numeric values.</value>
        public string? ValuePath
        {
            get => GetValue(ValuePathProperty);
            set => SetValue(ValuePathProperty, value);
        }


        /// <summary>
        /// Gets or sets the inner hole radius as a ratio of the chart radius.
        /// </summary>
        public double InnerRadiusFactor
        {
            get => GetValue(InnerRadiusFactorProperty);
            set => SetValue(InnerRadiusFactorProperty, value);
        }


        /// <summary>
        /// Gets or sets the angle (degrees) where bars start.
        /// </summary>
        public double StartAngle
        {
            get => GetValue(StartAngleProperty);
            set => SetValue(StartAngleProperty, value);
        }


        /// <summary>
        /// Gets or sets the gap angle (degrees) between bars.
        /// </summary>
        public double GapAngle
        {
            get => GetValue(GapAngleProperty);
            set => SetValue(GapAngleProperty, value);
        }


        /// <summary>
        /// Gets or sets whether outer labels (categories) show.
        /// </summary>
        public bool ShowLabels
        {
            get => GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }


        /// <summary>
        /// Gets or sets whether inner values show.
        /// </summary>
        public bool ShowValues
        {
            get => GetValue(ShowValuesProperty);
            set => SetValue(ShowValuesProperty, value);
        }


        /// <summary>
        /// Gets or sets the label font size used for category and value text.
        /// </summary>
        /// <value>The font size (in device-independent pixels) for chart labels.</value>
        /// <remarks>
        /// This property affects outer and inner radial bar text only.
        /// </remarks>
        public double LabelFontSize
        {
            get => GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }


        /// <inheritdoc/>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadialBarChartAutomationPeer(this);
        }


        /// <summary>
        /// Keeps the collection-change subscription in step with ItemsSource, drops cached
        /// accessors when a path changes, and forces InnerRadiusFactor into 0..1.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == ItemsSourceProperty)
            {
                // Unhooks the old collection and hooks the new one, so edits to a replaced list no
                // longer repaint this chart.
                UpdateCollectionChangedSubscription(
                    change.OldValue,
                    change.NewValue,
                    OnItemsSourceCollectionChanged);

                ReplayAnimation();
                InvalidateVisual();
            }
            else if (change.Property == CategoryPathProperty || change.Property == ValuePathProperty)
            {
                // Accessors are built from the paths, so a path change must drop them; clearing
                // the cached type makes the next render rebuild both getters even for the same
                // item type.
                _categoryAccessor = null;
                _valueAccessor = null;
                _cachedItemType = null;
            }
            // This is a separate if, not part of the chain above, so the range check runs
            // independently of the ItemsSource and path branches.
            if (change.Property == InnerRadiusFactorProperty)
            {
                var newValue = change.GetNewValue<double>();
                if (newValue < 0 || newValue > 1)
                {
                    // Writing the clamped value raises this handler again with an in-range value,
                    // which then passes the check; returning here stops further work on the
                    // out-of-range pass. For example 1.5 becomes 1 and -0.2 becomes 0.
                    SetValue(InnerRadiusFactorProperty, Math.Clamp(newValue, 0, 1));
                    return;
                }
            }
        }


        /// <summary>
        /// When live subscriptions come back, the handler is attached to the current ItemsSource
        /// with no old value to remove, and the chart replays its animation against the data as it
        /// now stands.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();

            UpdateCollectionChangedSubscription(
                oldValue: null,
                newValue: ItemsSource,
                OnItemsSourceCollectionChanged);

            ReplayAnimation();
            InvalidateVisual();
        }


        /// <summary>
        /// Unhooks before the base detach runs, so no collection event reaches this chart once it
        /// has stopped listening.
        /// </summary>
        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            UpdateCollectionChangedSubscription(
                oldValue: ItemsSource,
                newValue: null,
                OnItemsSourceCollectionChanged);

            base.OnLiveCollectionSubscriptionsDetached();
        }


        /// <summary>
        /// Any add, remove, reset or move restarts the grow-in animation and redraws from the full
        /// list.
        /// </summary>
        private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            ReplayAnimation();
            InvalidateVisual();
        }


        /// <inheritdoc/>
        public override void Render(DrawingContext context)
        {
            using var _ = BeginRenderDiagnosticsScope(context);
            RecordRenderSourceDataPoints(ItemsSource);
            base.Render(context);
            var bounds = new Rect(Bounds.Size);
            // Account for title space
            var titleHeight = MeasureTitleHeight();

            // Draw title
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // Center of the chart (offset for title)
            var center = new Point(bounds.Width / 2, (bounds.Height + titleHeight) / 2);
            // The 40-unit margin leaves room for the category labels drawn outside the bars. For
            // example a 300 x 330 area with a 30 title gives min(300, 300) / 2 - 40 = 110.
            var radius = Math.Min(bounds.Width, bounds.Height - titleHeight) / 2 - 40; // Padding for labels
            var innerRadius = radius * InnerRadiusFactor;
            HitRegions.Clear();

            // With InnerRadiusFactor at 1, or when the margin makes the radius zero or negative,
            // no ring has positive width, so nothing is drawn.
            if (radius <= innerRadius) // Avoid drawing if radius becomes zero or negative
            {
                return;
            }


            // --- Align Data Collection with Labels ---
            // Create the data items list directly from ItemsSource
            var dataItems = GetValidDataItems(_dataItemScratchBuffer);

            if (dataItems.Count == 0)
            {
                return; // No data to draw
            }
            // --- End Data Collection ---

            double maxValue = double.MinValue; // Start with smallest possible value
            // Only finite values count toward the maximum. If all are NaN or infinite, or the
            // largest is zero or negative, a maximum of 1 keeps the division below finite.
            bool foundValidValue = false;
            foreach (var item in dataItems)
            {
                // Check if value is valid before considering it for max
                if (!double.IsNaN(item.Value) && !double.IsInfinity(item.Value))
                {
                    foundValidValue = true;
                    if (item.Value > maxValue)
                        maxValue = item.Value;
                }
            }
            // If no valid values were found, or max is non-positive, default max to 1 for drawing bars
            if (!foundValidValue || maxValue <= 0)
                maxValue = 1;


            var itemCount = dataItems.Count;
            if (itemCount == 0)
            {
                return;
            }
            // Every item gets one gap, including after the last, so bars and gaps fill exactly 360
            // degrees. For example 4 items with a 2 degree gap leave 352 degrees, or 88 per bar.
            // When the gaps use up the whole circle, nothing is drawn.
            var totalGap = GapAngle * itemCount;
            var availableAngle = 360 - totalGap;
            if (availableAngle <= 0)
            {
                return;
            }
            var barAngle = availableAngle / itemCount;
            var currentAngle = StartAngle;
            var animationProgress = EasedProgress;

            // Clear hit regions for this render
            HitRegions.Clear();
            // Hit regions were cleared above in every case; they are only rebuilt when the control
            // is interactive.
            var isHitTestReady = IsInteractive();

            // Index i keeps counting skipped items, so colors, highlight and hit-region indexes
            // follow source position, and a skipped item still leaves its angular slot empty
            // because currentAngle is only advanced for drawn items.
            for (int i = 0; i < dataItems.Count; i++)
            {
                var dataItem = dataItems[i];
                // Allow drawing 0 height bars, skip only if value is NaN/Infinity or negative
                if (double.IsNaN(dataItem.Value) || double.IsInfinity(dataItem.Value) || dataItem.Value < 0)
                    continue;

                // Normalize the value to get proportional radius
                var normalizedValue = dataItem.Value / maxValue; // For 0 max or value, this is 0
                // Bars grow outward from the hole edge, not from the center. For example inner 22,
                // outer 110 and half the maximum gives 22 + 88 * 0.5 = 66.
                var targetBarRadius = innerRadius + (radius - innerRadius) * normalizedValue;
                // While animating, bars grow from the hole edge to their target in step with the
                // eased progress.
                var barRadius = IsAnimationEnabled
                    ? innerRadius + (targetBarRadius - innerRadius) * animationProgress
                    : targetBarRadius;

                var brush = GetColorBrush(i, dataItems.Count);
                var geometry = CreateArcGeometry(
                    center,
                    innerRadius,
                    barRadius,
                    currentAngle,
                    barAngle);

                if (IsHighlightEnabled && IsHighlightActive)
                {
                    brush = GetHighlightBrush(brush, this, i);
                }

                // Calculate mid angle in radians for explode offset direction
                var midAngleRad = (currentAngle + barAngle / 2) * Math.PI / 180;

                // Apply explosion offset if this data point is exploded
                IDisposable? offsetTransform = null;
                double explodeOffsetX = 0, explodeOffsetY = 0;
                bool hasExplodeOffset = false;
                // The bar moves outward along its mid-angle by up to 10 units; tiny offsets are
                // ignored so no transform is pushed for them.
                var explodeOffset = IsHighlightEnabled ? GetHighlightExplodeOffset(this, i, 10) : 0;
                if (explodeOffset > 0.001)
                {
                    explodeOffsetX = explodeOffset * Math.Cos(midAngleRad);
                    explodeOffsetY = explodeOffset * Math.Sin(midAngleRad);
                    hasExplodeOffset = true;
                    offsetTransform = context.PushTransform(Matrix.CreateTranslation(explodeOffsetX, explodeOffsetY));
                }

                // The white one-unit outline separates neighboring bars.
                context.DrawGeometry(brush, PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter), geometry);

                // Restore transform if we applied one
                offsetTransform?.Dispose();

                if (ShowLabels && !string.IsNullOrEmpty(dataItem.Category))
                {
                    // Labels sit 10 units past the animated bar end, so they travel with the bar
                    // as it grows.
                    DrawLabel(context, center, barRadius + 10, currentAngle + barAngle / 2, dataItem.Category);
                }

                if (ShowValues)
                {
                    // Values are centered halfway along the bar's visible length.
                    var valueRadius = innerRadius + (barRadius - innerRadius) / 2;
                    DrawValue(context, center, valueRadius, currentAngle + barAngle / 2, dataItem.Value);
                }

                // Hit geometry is shifted by the same offset as the drawn bar, since the pushed
                // transform affects only drawing and not the stored geometry.
                if (isHitTestReady)
                {
                    // Transform geometry for hit testing to match exploded position
                    var hitGeometry = hasExplodeOffset
                        ? TranslateGeometry(geometry, explodeOffsetX, explodeOffsetY)
                        : geometry;
                    HitRegions.Add(new DataPointHitRegion(
                        hitGeometry.Bounds,
                        this,
                        i,
                        dataItem.Category,
                        dataItem.Value,
                        null,
                        hitGeometry));
                }

                // Advanced only for drawn items, so a skipped item gives up its slot and the
                // following bars move back into it.
                currentAngle += barAngle + GapAngle;
            }

            // Draw center circle
            context.DrawEllipse(
                IsDarkMode() ? SolidBrushCache.GetSolidBrush(Color.FromRgb(30, 30, 30), 1) : Brushes.White,
                PenCache.GetPen(GetGridBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter),
                center,
                innerRadius,
                innerRadius);
        }


        /// <summary>
        /// Builds a ring segment: inner arc clockwise, a straight edge out, then the outer arc back
        /// counter-clockwise and closed. Angles are in degrees, with 0 pointing right and positive
        /// turning clockwise in screen space.
        /// </summary>
        private StreamGeometry CreateArcGeometry(Point center, double innerRadius, double outerRadius, double startAngle, double sweepAngle)
        {
            var geometry = new StreamGeometry();
            using (var context = geometry.Open())
            {
                var startRad = startAngle * Math.PI / 180;
                var endRad = (startAngle + sweepAngle) * Math.PI / 180;

                var point1 = new Point(center.X + innerRadius * Math.Cos(startRad),
                                      center.Y + innerRadius * Math.Sin(startRad));
                var point2 = new Point(center.X + innerRadius * Math.Cos(endRad),
                                      center.Y + innerRadius * Math.Sin(endRad));
                var point3 = new Point(center.X + outerRadius * Math.Cos(startRad),
                                      center.Y + outerRadius * Math.Sin(startRad));
                var point4 = new Point(center.X + outerRadius * Math.Cos(endRad),
                                      center.Y + outerRadius * Math.Sin(endRad));

                // An arc over 180 degrees needs the large-arc flag, or the shorter way between the
                // same endpoints would be taken.
                var isLargeArc = sweepAngle > 180;

                context.BeginFigure(point1, true);
                context.ArcTo(point2, new Size(innerRadius, innerRadius), 0, isLargeArc, SweepDirection.Clockwise);
                context.LineTo(point4);
                context.ArcTo(point3, new Size(outerRadius, outerRadius), 0, isLargeArc, SweepDirection.CounterClockwise);
                context.EndFigure(true);
            }
            return geometry;
        }


        /// <summary>
        /// Centers the text box on the point at the given radius and angle.
        /// </summary>
        private void DrawLabel(DrawingContext context, Point center, double radius, double angle, string text)
        {
            var angleRad = angle * Math.PI / 180;
            var x = center.X + radius * Math.Cos(angleRad);
            var y = center.Y + radius * Math.Sin(angleRad);

            var typeface = CachedTypeface;
            var formattedText = FormattedTextCache.GetFormattedText(text, LabelFontSize, LabelForeground ?? GetLabelBrush(), typeface);

            var labelX = x - formattedText.Width / 2;
            var labelY = y - formattedText.Height / 2;
            context.DrawText(formattedText, new Point(labelX, labelY));
        }


        private void DrawValue(DrawingContext context, Point center, double radius, double angle, double value)
        {
            var angleRad = angle * Math.PI / 180;
            var x = center.X + radius * Math.Cos(angleRad);
            var y = center.Y + radius * Math.Sin(angleRad);

            var typeface = CachedSemiBoldTypeface;
            // Values are rounded to whole numbers and drawn one point smaller, in white to read
            // against the bar fill.
            var formattedText = FormattedTextCache.GetFormattedText(value.ToString("F0"), LabelFontSize - 1, Brushes.White, typeface);

            var valueX = x - formattedText.Width / 2;
            var valueY = y - formattedText.Height / 2;
            context.DrawText(formattedText, new Point(valueX, valueY));
        }


        private IBrush GetColorBrush(int index, int total)
        {
            // Colors repeat every eight items.
            var baseColor = Colors[index % Colors.Length];
            return SolidBrushCache.GetSolidBrush(baseColor, 1);
        }


        /// <summary>
        /// Obtiene los elementos válidos del origen de datos en una lista.
        /// </summary>
        internal List<DataItem2> GetItems()
        {
            return GetValidDataItems(new List<DataItem2>());
        }


        /// <summary>
        /// Populates the provided list with valid items from the data source.
        /// </summary>
        /// <param name="list">The list to populate.</param>
        /// <returns>The populated list.</returns>
        private List<DataItem2> GetValidDataItems(List<DataItem2> list)
        {
            // The list is cleared first, so a reused buffer never carries items over from an
            // earlier render.
            list.Clear();

            if (ItemsSource == null)
                return list;

            foreach (var item in ItemsSource)
            {
                // Null items are left out, so the list, colors and hit indexes count only non-null
                // items.
                if (item == null) continue;

                var itemType = item.GetType();
                // Getters are rebuilt only when the item type changes; a list that alternates
                // types rebuilds them on every switch.
                if (_cachedItemType != itemType)
                {
                    _cachedItemType = itemType;
                    _categoryAccessor = PropertyAccessor.CreateGetter<string>(itemType, CategoryPath ?? string.Empty);
                    _valueAccessor = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
                }

                // When a getter is missing or fails, the category falls back to empty and the
                // value to 0.
                var category = PropertyAccessor.InvokeOrDefault<string>(
                    _categoryAccessor, item, $"{nameof(RadialBarChart)}.{nameof(CategoryPath)}", string.Empty);
                var value = PropertyAccessor.InvokeOrDefault<double>(
                    _valueAccessor, item, $"{nameof(RadialBarChart)}.{nameof(ValuePath)}", 0);

                list.Add(new DataItem2(category, value));
            }

            return list;
        }


        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var typeface = CachedBoldTypeface;
            var formattedText = FormattedTextCache.GetFormattedText(Title, 14, GetLabelBrush(), typeface);
            context.DrawText(formattedText, new Point((bounds.Width - formattedText.Width) / 2, 5));
        }


        private IBrush GetLabelBrush()
        {
            return IsDarkMode() ? Brushes.LightGray : Brushes.DarkSlateGray;
        }


        private IBrush GetGridBrush()
        {
            return IsDarkMode() ? Brushes.Gray : Brushes.LightGray;
        }
    }
}
