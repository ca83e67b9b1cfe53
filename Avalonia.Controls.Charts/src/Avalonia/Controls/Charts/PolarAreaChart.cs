/*
 * Draws a polar area chart, where every item gets an equal angular slice and its radius grows with
 * its value compared with the largest value. ExtractData reads label/value pairs through getters
 * built from ValuePath and LabelPath, and Render stores the result in a cached list. A dirty flag
 * marks that list stale; it is set by the static class handlers, OnPropertyChanged and
 * collection-change events. Render rebuilds the list only when the flag is set, then draws each
 * slice, its label and its hit region. Getters are cached per runtime item type and cleared
 * whenever either path changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Linq.Expressions;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A polar area chart, like a pie chart but with equal angles and varying radii.
    /// </summary>
    public class PolarAreaChart : HighlightableChartBase
    {
        /// <summary>
        /// Starts true so the first Render always extracts data; every source, path or collection
        /// change sets it again.
        /// </summary>
        private bool _isCacheDirty = true;
        /// <summary>
        /// The last extraction result, reused by each Render until the dirty flag is set.
        /// </summary>
        private List<(string Label, double Value)>? _cachedData;
        // Getter cache for data extraction, rebuilt when the item type changes
        private Func<object, string?>? _labelGetter;
        private Func<object, double>? _valueGetter;
        /// <summary>
        /// The item type the cached getters were built for; setting it to null forces a rebuild on
        /// the next extracted item.
        /// </summary>
        private Type? _lastRuntimeType;

        /// <summary>
        /// Defines the <see cref="ItemsSource"/> property.
        /// </summary>
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<PolarAreaChart, IEnumerable?>(nameof(ItemsSource));

        /// <summary>
        /// Defines the <see cref="ValuePath"/> property.
        /// </summary>
        public static readonly StyledProperty<string?> ValuePathProperty =
            AvaloniaProperty.Register<PolarAreaChart, string?>(nameof(ValuePath));

        /// <summary>
        /// Defines the <see cref="LabelPath"/> property.
        /// </summary>
        public static readonly StyledProperty<string?> LabelPathProperty =
            AvaloniaProperty.Register<PolarAreaChart, string?>(nameof(LabelPath));

        /// <summary>
        /// Defines the <see cref="ShowLabels"/> property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowLabelsProperty =
            AvaloniaProperty.Register<PolarAreaChart, bool>(nameof(ShowLabels), true);

        /// <summary>
        /// Defines the <see cref="LabelFontSize"/> property.
        /// </summary>
        public static readonly StyledProperty<double> LabelFontSizeProperty =
            AvaloniaProperty.Register<PolarAreaChart, double>(nameof(LabelFontSize), 11);

        /// <summary>
        /// Defines the <see cref="StartAngle"/> property.
        /// </summary>
        public static readonly StyledProperty<double> StartAngleProperty =
            AvaloniaProperty.Register<PolarAreaChart, double>(nameof(StartAngle), -90);

        /// <summary>
        /// Defines the <see cref="Stroke"/> property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> StrokeProperty =
            AvaloniaProperty.Register<PolarAreaChart, IBrush?>(nameof(Stroke));

        /// <summary>
        /// Defines the <see cref="StrokeThickness"/> property.
        /// </summary>
        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<PolarAreaChart, double>(nameof(StrokeThickness), 1);

        static PolarAreaChart()
        {
            // Changing any of these properties schedules a redraw, so the setters never need to
            // call InvalidateVisual themselves.
            AffectsRender<PolarAreaChart>(
                ItemsSourceProperty,
                ValuePathProperty,
                LabelPathProperty,
                ShowLabelsProperty,
                LabelFontSizeProperty,
                StartAngleProperty,
                StrokeProperty,
                StrokeThicknessProperty);

            // Mark cache dirty when data source or paths change
            ItemsSourceProperty.Changed.AddClassHandler<PolarAreaChart>((x, _) => x._isCacheDirty = true);
            // Values and labels depend on the paths, so a path change must force a new extraction
            // as well.
            ValuePathProperty.Changed.AddClassHandler<PolarAreaChart>((x, _) => x._isCacheDirty = true);
            LabelPathProperty.Changed.AddClassHandler<PolarAreaChart>((x, _) => x._isCacheDirty = true);
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer() => new PolarAreaChartAutomationPeer(this);

        /// <summary>Gets or sets the items source.</summary>
        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>Gets or sets the value binding path.</summary>
        public string? ValuePath
        {
            get => GetValue(ValuePathProperty);
            set => SetValue(ValuePathProperty, value);
        }

        /// <summary>Gets or sets the label binding path.</summary>
        public string? LabelPath
        {
            get => GetValue(LabelPathProperty);
            set => SetValue(LabelPathProperty, value);
        }

        /// <summary>Gets or sets whether to show labels.</summary>
        public bool ShowLabels
        {
            get => GetValue(ShowLabelsProperty);
            set => SetValue(ShowLabelsProperty, value);
        }

        /// <summary>Gets or sets the label font size.</summary>
        public double LabelFontSize
        {
            get => GetValue(LabelFontSizeProperty);
            set => SetValue(LabelFontSizeProperty, value);
        }

        /// <summary>Gets or sets the start angle in degrees.</summary>
        public double StartAngle
        {
            get => GetValue(StartAngleProperty);
            set => SetValue(StartAngleProperty, value);
        }

        /// <summary>Gets or sets the stroke brush.</summary>
        public IBrush? Stroke
        {
            get => GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>Gets or sets the stroke thickness.</summary>
        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == ItemsSourceProperty)
            {
                // Moves the change handler from the old collection to the new one, so the replaced
                // source stops triggering redraws.
                UpdateCollectionChangedSubscription(
                    change.GetOldValue<IEnumerable?>(),
                    change.GetNewValue<IEnumerable?>(),
                    OnCollectionChanged);
                _isCacheDirty = true;
                ReplayAnimation();
                InvalidateVisual();
            }

            // Resetting _lastRuntimeType makes ExtractData rebuild the getters with the new paths,
            // even when the item type is unchanged.
            if (change.Property == ValuePathProperty || change.Property == LabelPathProperty)
            {
                // Clear cached getters when paths change
                _lastRuntimeType = null;
                _labelGetter = null;
                _valueGetter = null;
            }
        }

        /// <inheritdoc />
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // Passing null as the old source only attaches the handler to the current source.
            UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
            // Items may have changed while no handler was attached, so the cached list is treated
            // as stale.
            _isCacheDirty = true;
            // Invalidate to render data that may have been added before subscription
            InvalidateVisual();
        }

        /// <inheritdoc />
        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // Passing null as the new source only detaches the handler, before the base class
            // finishes its own detach.
            UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        /// <summary>
        /// Any add, remove, replace or reset in the source collection leads to a full re-extraction
        /// on the next Render.
        /// </summary>
        private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            _isCacheDirty = true;
            ReplayAnimation();
            InvalidateVisual();
        }

        /// <inheritdoc />
        public override void Render(DrawingContext context)
        {
            using var recordingHandle = BeginRenderDiagnosticsScope(context);
            RecordRenderSourceDataPoints(ItemsSource);

            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            // Nothing is drawn when layout gave the control no area.
            if (bounds.Width <= 0 || bounds.Height <= 0)
            {
                return;
            }

            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // Regions from the previous frame are dropped, so a null source leaves no clickable
            // slices.
            HitRegions.Clear();
            if (ItemsSource == null)
            {
                return;
            }

            // Use cached data if available, otherwise extract and cache
            if (_isCacheDirty || _cachedData == null)
            {
                // ToList runs the lazy iterator once; this also refreshes the getter cache as a
                // side effect.
                _cachedData = ExtractData().ToList();
                _isCacheDirty = false;
            }

            var data = _cachedData;
            // The list can be empty even when the source is not, because ExtractData skips null
            // items.
            if (data.Count == 0)
            {
                return;
            }

            var titleHeight = MeasureTitleHeight();
            var center = new Point(
                bounds.Width / 2,
                (bounds.Height + titleHeight) / 2);
            // The 30 px margin leaves room for labels drawn 15 px beyond the ring. Example:
            // 400x300 bounds with a 20 px title give center (200,160) and radius min(400,280)/2-30
            // = 110.
            var maxRadius = Math.Min(bounds.Width, bounds.Height - titleHeight) / 2 - 30;
            var maxValue = data.Max(x => x.Value);
            // Guards against dividing by zero. When every value is zero or negative, each radius
            // is zero or below, and DrawFilledArc skips that slice.
            if (maxValue <= 0) maxValue = 1;

            // Slices share the circle equally, whatever their values. For example, 4 items give 90
            // degrees each, starting at the default -90 (straight up on screen) and running
            // clockwise.
            var sliceAngle = 360.0 / data.Count;
            var currentAngle = StartAngle;

            // A zero or negative thickness draws slices with no outline; a null Stroke falls back
            // to white.
            var strokePen = StrokeThickness > 0
                ? PenCache.GetPen(Stroke ?? Brushes.White, StrokeThickness, null, PenLineCap.Flat, PenLineJoin.Miter)
                : null;

            var easedProgress = EasedProgress;

            HitRegions.Clear();

            for (int i = 0; i < data.Count; i++)
            {
                var (label, value) = data[i];
                // Radius is linear in value. For example, value 5 with maximum 10 and maxRadius
                // 110 gives 55.
                var normalizedRadius = maxRadius * (value / maxValue);
                // EasedProgress grows the slices outward from the center while the animation runs.
                var currentRadius = IsAnimationEnabled ? normalizedRadius * easedProgress : normalizedRadius;
                var brush = GetSeriesBrush(i);

                if (IsHighlightEnabled && IsHighlightActive)
                {
                    brush = GetHighlightBrush(brush, this, i);
                }

                // Calculate explode offset
                var sliceCenter = center;
                // The explode offset is pushed along the slice's mid-angle; offsets of 0.001 or
                // less are treated as none.
                var explodeOffset = IsHighlightEnabled ? GetHighlightExplodeOffset(this, i, 8) : 0;
                double offsetX = 0, offsetY = 0;
                if (explodeOffset > 0.001)
                {
                    var midAngle = (currentAngle + sliceAngle / 2) * Math.PI / 180;
                    offsetX = explodeOffset * Math.Cos(midAngle);
                    offsetY = explodeOffset * Math.Sin(midAngle);
                    sliceCenter = new Point(center.X + offsetX, center.Y + offsetY);
                }

                DrawFilledArc(context, sliceCenter, currentRadius, currentAngle, sliceAngle, brush, strokePen);

                // Position the hit region at 60% of the current slice radius
                var midAngleRad = (currentAngle + sliceAngle / 2) * Math.PI / 180;
                var labelRadius = currentRadius * 0.6;
                var clickX = center.X + labelRadius * Math.Cos(midAngleRad);
                var clickY = center.Y + labelRadius * Math.Sin(midAngleRad);

                // Hit region centered on scaled radius so it tracks boundary during animation
                var hitSize = Math.Max(20, currentRadius * 0.5);
                var hitRegion = new Rect(clickX - hitSize / 2 + offsetX, clickY - hitSize / 2 + offsetY, hitSize, hitSize);

                // Register hit region
                if (IsInteractive())
                {
                    // Each region keeps the item index i, which counts only the non-null items.
                    HitRegions.Add(new DataPointHitRegion(hitRegion, this, i, label, value));
                }

                // Draw label just outside the maximum radius
                if (ShowLabels && !string.IsNullOrEmpty(label))
                {
                    var labelAngle = (currentAngle + sliceAngle / 2) * Math.PI / 180;
                    // Labels sit on a fixed ring at maxRadius + 15 whatever the value, so they
                    // stay in line even for short slices.
                    var labelDistance = maxRadius + 15;
                    var x = center.X + labelDistance * Math.Cos(labelAngle);
                    var y = center.Y + labelDistance * Math.Sin(labelAngle);

                    var labelText = FormattedTextCache.GetFormattedText(
                        label, LabelFontSize, LabelForeground ?? GetEffectiveLabelForeground(), CachedTypeface);
                    // The text is centered on the computed point by subtracting half its width and
                    // height.
                    context.DrawText(labelText, new Point(x - labelText.Width / 2, y - labelText.Height / 2));
                }

                // The next slice starts where this one ended, so the slices together cover 360
                // degrees.
                currentAngle += sliceAngle;
            }
        }

        /// <inheritdoc />
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // Render calls this only after checking that Title is non-empty, so the null-forgiving
            // operator holds; the title is centered horizontally 5 px below the top.
            var titleText = FormattedTextCache.GetFormattedText(
                Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
        }

        private void DrawFilledArc(DrawingContext context, Point center, double radius,
            double startAngle, double sweepAngle, IBrush fill, IPen? stroke)
        {
            // A zero or negative radius (a zero value, or the first animation frame) draws
            // nothing.
            if (radius <= 0) return;

            // An arc whose end point equals its start point would draw nothing, so a single item's
            // 360-degree sweep is clamped to 359.99 to render as an almost full disk.
            sweepAngle = Math.Min(sweepAngle, 359.99);
            var startAngleRad = startAngle * Math.PI / 180;
            var endAngleRad = (startAngle + sweepAngle) * Math.PI / 180;

            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                // The figure is a wedge: a line from the center to the arc start, a clockwise arc
                // to the end point, then closing back to the center.
                ctx.BeginFigure(center, isFilled: true);
                ctx.LineTo(new Point(center.X + radius * Math.Cos(startAngleRad), center.Y + radius * Math.Sin(startAngleRad)));
                ctx.ArcTo(
                    new Point(center.X + radius * Math.Cos(endAngleRad), center.Y + radius * Math.Sin(endAngleRad)),
                    new Size(radius, radius),
                    0,
                    sweepAngle > 180,
                    SweepDirection.Clockwise);
                ctx.EndFigure(isClosed: true);
            }

            context.DrawGeometry(fill, stroke, geometry);
        }

        /// <summary>
        /// Extracts label/value pairs from the items source, skipping null items.
        /// Getters are resolved once per item type.
        /// </summary>
        private IEnumerable<(string?, double)> ExtractData()
        {
            // The iterator is lazy, so nothing below runs until Render enumerates it.
            if (ItemsSource == null) yield break;

            foreach (var item in ItemsSource)
            {
                // Skipping nulls shifts the positions of later items, so slice indices do not
                // always match source indices.
                if (item == null) continue;

                // Rebuild cached getters when the item type changes
                var itemType = item.GetType();
                // Getters depend on the item type, so a source with mixed types rebuilds them each
                // time the type changes between items.
                if (_lastRuntimeType != itemType)
                {
                    _lastRuntimeType = itemType;
                    // A null path is passed on as an empty string.
                    _valueGetter = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
                    _labelGetter = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
                }

                // When a getter is missing or fails, the value falls back to 0 and the label to
                // null; a null label skips text drawing.
                var value = PropertyAccessor.InvokeOrDefault<double>(_valueGetter, item, "PolarAreaChart.ValuePath", 0);
                var label = PropertyAccessor.InvokeOrDefault<string>(_labelGetter, item, "PolarAreaChart.LabelPath", null);
                yield return (label, value);
            }
        }
    }
}
