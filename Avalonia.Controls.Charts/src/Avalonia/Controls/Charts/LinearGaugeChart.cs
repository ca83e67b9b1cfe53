/*
 * Draws one value as a bar along a horizontal or vertical track. Optional colored ranges, scale
 * labels and tick marks can be added. When Value changes while the control is attached, the old
 * value is stored, and Render moves from it to the new value using the eased progress of the
 * replayed animation. Range collections are wrapped in a notifying list when set. Each range item
 * is reference-counted, so its PropertyChanged handler is attached once even if the item appears
 * several times, and item handlers are added only while live collection subscriptions are
 * attached. Render sanitizes min, max and value, places the gauge below the title, then draws the
 * track or ranges, the fill, the needle, the scale and the ticks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a linear gauge chart with a horizontal or vertical gauge
    /// </summary>
    public class LinearGaugeChart : AxisChartBase
    {
        /// <summary>
        /// Fallback color for the needle, and for the value bar only when Ranges is null.
        /// </summary>
        private static readonly Color DefaultFillColor = Color.Parse("#1976D2");
        /// <summary>
        /// Reference count per range instance. A range listed twice counts 2 but has a single
        /// handler, which is removed only when the count drops back to zero.
        /// </summary>
        private readonly Dictionary<LinearGaugeRange, int> subscribedRanges = new();
        /// <summary>
        /// Value drawn in the current frame. Render recomputes it during animation, and it is reset
        /// to Value on attach, on detach and when animation is off.
        /// </summary>
        private double animatedGaugeValue;
        /// <summary>
        /// Start point of the current animation, set by AnimateFrom and clamped into min..max by
        /// Render.
        /// </summary>
        private double previousGaugeValue;

        /// <summary>
        /// Defines the <see cref="Value"/> property
        /// </summary>
        public static readonly StyledProperty<double> ValueProperty =
            AvaloniaProperty.Register<LinearGaugeChart, double>(nameof(Value), 50);

        /// <summary>
        /// Gets or sets the gauge value
        /// </summary>
        public double Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="MinValue"/> property
        /// </summary>
        public static readonly StyledProperty<double> MinValueProperty =
            AvaloniaProperty.Register<LinearGaugeChart, double>(nameof(MinValue), 0);

        /// <summary>
        /// Gets or sets the minimum gauge value
        /// </summary>
        public double MinValue
        {
            get => GetValue(MinValueProperty);
            set => SetValue(MinValueProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="MaxValue"/> property
        /// </summary>
        public static readonly StyledProperty<double> MaxValueProperty =
            AvaloniaProperty.Register<LinearGaugeChart, double>(nameof(MaxValue), 100);

        /// <summary>
        /// Gets or sets the maximum gauge value
        /// </summary>
        public double MaxValue
        {
            get => GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="Orientation"/> property
        /// </summary>
        public static readonly StyledProperty<Orientation> OrientationProperty =
            AvaloniaProperty.Register<LinearGaugeChart, Orientation>(nameof(Orientation), Orientation.Horizontal);

        /// <summary>
        /// Gets or sets the gauge orientation
        /// </summary>
        public Orientation Orientation
        {
            get => GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="ShowScale"/> property
        /// </summary>
        public static readonly StyledProperty<bool> ShowScaleProperty =
            AvaloniaProperty.Register<LinearGaugeChart, bool>(nameof(ShowScale), true);

        /// <summary>
        /// Gets or sets whether to show the scale
        /// </summary>
        public bool ShowScale
        {
            get => GetValue(ShowScaleProperty);
            set => SetValue(ShowScaleProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="TrackBrush"/> property
        /// </summary>
        public static readonly StyledProperty<IBrush?> TrackBrushProperty =
            AvaloniaProperty.Register<LinearGaugeChart, IBrush?>(nameof(TrackBrush));

        /// <summary>
        /// Gets or sets the track brush
        /// </summary>
        public IBrush? TrackBrush
        {
            get => GetValue(TrackBrushProperty);
            set => SetValue(TrackBrushProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="NeedleBrush"/> property
        /// </summary>
        public static readonly StyledProperty<IBrush?> NeedleBrushProperty =
            AvaloniaProperty.Register<LinearGaugeChart, IBrush?>(nameof(NeedleBrush));

        /// <summary>
        /// Gets or sets the needle brush
        /// </summary>
        public IBrush? NeedleBrush
        {
            get => GetValue(NeedleBrushProperty);
            set => SetValue(NeedleBrushProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="ValueBrush"/> property
        /// </summary>
        public static readonly StyledProperty<IBrush?> ValueBrushProperty =
            AvaloniaProperty.Register<LinearGaugeChart, IBrush?>(nameof(ValueBrush));

        /// <summary>
        /// Gets or sets the fill brush used for gauge values
        /// </summary>
        public IBrush? ValueBrush
        {
            get => GetValue(ValueBrushProperty);
            set => SetValue(ValueBrushProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="TrackThickness"/> property
        /// </summary>
        public static readonly StyledProperty<double> TrackThicknessProperty =
            AvaloniaProperty.Register<LinearGaugeChart, double>(nameof(TrackThickness), 20);

        /// <summary>
        /// Gets or sets the track thickness
        /// </summary>
        public double TrackThickness
        {
            get => GetValue(TrackThicknessProperty);
            set => SetValue(TrackThicknessProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="Ranges"/> property
        /// </summary>
        public static readonly StyledProperty<IEnumerable<LinearGaugeRange>?> RangesProperty =
            AvaloniaProperty.Register<LinearGaugeChart, IEnumerable<LinearGaugeRange>?>(nameof(Ranges));

        /// <summary>
        /// Gets or sets colored gauge ranges
        /// </summary>
        public IEnumerable<LinearGaugeRange>? Ranges
        {
            get => GetValue(RangesProperty);
            // Only this CLR setter normalizes the value. A value set through SetValue or a binding
            // on RangesProperty is stored as given.
            set => SetValue(RangesProperty, NormalizeCollection(value));
        }

        /// <summary>
        /// Defines the <see cref="ShowMajorTicks"/> property
        /// </summary>
        public static readonly StyledProperty<bool> ShowMajorTicksProperty =
            AvaloniaProperty.Register<LinearGaugeChart, bool>(nameof(ShowMajorTicks));

        /// <summary>
        /// Gets or sets whether to show major tick marks
        /// </summary>
        public bool ShowMajorTicks
        {
            get => GetValue(ShowMajorTicksProperty);
            set => SetValue(ShowMajorTicksProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="ShowMinorTicks"/> property
        /// </summary>
        public static readonly StyledProperty<bool> ShowMinorTicksProperty =
            AvaloniaProperty.Register<LinearGaugeChart, bool>(nameof(ShowMinorTicks));

        /// <summary>
        /// Gets or sets whether to show minor tick marks
        /// </summary>
        public bool ShowMinorTicks
        {
            get => GetValue(ShowMinorTicksProperty);
            set => SetValue(ShowMinorTicksProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="MajorTickInterval"/> property
        /// </summary>
        public static readonly StyledProperty<double> MajorTickIntervalProperty =
            AvaloniaProperty.Register<LinearGaugeChart, double>(nameof(MajorTickInterval), 20);

        /// <summary>
        /// Gets or sets the major tick interval value
        /// </summary>
        public double MajorTickInterval
        {
            get => GetValue(MajorTickIntervalProperty);
            set => SetValue(MajorTickIntervalProperty, value);
        }

        /// <summary>
        /// Defines the <see cref="MinorTickCount"/> property
        /// </summary>
        public static readonly StyledProperty<int> MinorTickCountProperty =
            AvaloniaProperty.Register<LinearGaugeChart, int>(nameof(MinorTickCount), 4);

        /// <summary>
        /// Gets or sets the number of minor ticks between major ticks
        /// </summary>
        public int MinorTickCount
        {
            get => GetValue(MinorTickCountProperty);
            set => SetValue(MinorTickCountProperty, value);
        }

        /// <summary>
        /// Initializes static members of the <see cref="LinearGaugeChart"/> class
        /// </summary>
        static LinearGaugeChart()
        {
            // Each listed property invalidates the visual on change. Edits inside a range
            // collection are handled separately by the collection and item handlers below.
            AffectsRender<LinearGaugeChart>(
                ValueProperty,
                MinValueProperty,
                MaxValueProperty,
                OrientationProperty,
                ShowScaleProperty,
                TrackBrushProperty,
                NeedleBrushProperty,
                ValueBrushProperty,
                TrackThicknessProperty,
                RangesProperty,
                ShowMajorTicksProperty,
                ShowMinorTicksProperty,
                MajorTickIntervalProperty,
                MinorTickCountProperty
            );
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new LinearGaugeChartPeer(this);
        }

        /// <summary>
        /// Called when the control is attached to the visual tree
        /// </summary>
        protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnAttachedToVisualTree(e);
            // Start from the current value, or 0 if it is not finite, so a frame without animation
            // shows the final value.
            animatedGaugeValue = ToFiniteValue(Value, 0);
            if (IsAnimationEnabled)
            {
                // With animation, the first display sweeps up from MinValue rather than from an
                // earlier value.
                AnimateFrom(ToFiniteValue(MinValue, 0));
            }
        }

        /// <inheritdoc />
        protected override void OnLiveCollectionSubscriptionsAttached()
        {
            base.OnLiveCollectionSubscriptionsAttached();
            // A null old value means only the current Ranges collection and its items gain
            // handlers.
            SubscribeCollection(null, Ranges);
        }

        /// <inheritdoc />
        protected override void OnLiveCollectionSubscriptionsDetached()
        {
            // A null new value removes the handlers from the collection and from every item it
            // still holds.
            SubscribeCollection(Ranges, null);
            base.OnLiveCollectionSubscriptionsDetached();
        }

        /// <summary>
        /// Called when the control is detached from the visual tree
        /// </summary>
        protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
        {
            base.OnDetachedFromVisualTree(e);
            // Snaps the drawn value to Value, so a later attach starts from the settled value.
            animatedGaugeValue = ToFiniteValue(Value, 0);
        }

        /// <summary>
        /// Called when a property changes
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Value changes are animated only while attached to a visual root. When detached,
            // OnAttachedToVisualTree picks the value up later.
            if (change.Property == ValueProperty && VisualRoot != null)
            {
                // The old property value becomes the animation start, e.g. changing from 30 to 70
                // animates upward from 30.
                var previousValue = change.GetOldValue<double>();
                if (IsAnimationEnabled)
                {
                    AnimateFrom(previousValue);
                }
                else
                {
                    animatedGaugeValue = Value;
                }
            }
            else if (change.Property == RangesProperty)
            {
                // The as-casts give null for a missing collection, and the item loops in
                // SubscribeCollection skip null.
                SubscribeCollection(change.OldValue as IEnumerable<LinearGaugeRange>, change.NewValue as IEnumerable<LinearGaugeRange>);
                InvalidateVisual();
            }
        }

        private void AnimateFrom(double previousValue)
        {
            previousGaugeValue = previousValue;
            // Render reads previousGaugeValue on each frame, so it must be set before the replay
            // starts.
            ReplayAnimation();
        }

        /// <summary>
        /// Replays the configured linear gauge animation when animations are enabled
        /// </summary>
        public override void ReplayAnimation()
        {
            // When animation is disabled, replays are ignored and Render draws the final value
            // directly.
            if (IsAnimationEnabled)
            {
                base.ReplayAnimation();
            }
        }

        private void SubscribeCollection(
            IEnumerable<LinearGaugeRange>? oldValue,
            IEnumerable<LinearGaugeRange>? newValue)
        {
            UpdateCollectionChangedSubscription(
                oldValue!,
                newValue!,
                OnRangesCollectionChanged);

            // Each old item gives back the one count it received when subscribed. Items that were
            // never counted are ignored by UnsubscribeRange.
            if (oldValue is not null)
            {
                foreach (var item in oldValue)
                {
                    UnsubscribeRange(item);
                }
            }

            // A Ranges change while subscriptions are detached adds no item handlers.
            // OnLiveCollectionSubscriptionsAttached adds them later.
            if (newValue is not null && AreLiveCollectionSubscriptionsAttached)
            {
                foreach (var item in newValue)
                {
                    SubscribeRange(item);
                }
            }
        }

        private void OnRangesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            // Reset carries no old items, so every item handler is dropped and rebuilt from the
            // current contents of Ranges.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                DetachAllChildCollectionChangedHandlers();
                if (Ranges != null)
                {
                    foreach (var item in Ranges)
                    {
                        SubscribeRange(item);
                    }
                }
            }
            else
            {
                if (e.OldItems != null)
                {
                    // Each item is cast to LinearGaugeRange. A null item passes the cast and is
                    // skipped by UnsubscribeRange and SubscribeRange.
                    foreach (LinearGaugeRange item in e.OldItems)
                    {
                        UnsubscribeRange(item);
                    }
                }

                if (e.NewItems != null)
                {
                    foreach (LinearGaugeRange item in e.NewItems)
                    {
                        SubscribeRange(item);
                    }
                }
            }

            // Any add, remove, move, replace or reset redraws the gauge.
            InvalidateVisual();
        }

        /// <summary>
        /// Example: the same range added twice gets count 2 and one handler. Removing one copy
        /// leaves count 1, so the handler stays attached.
        /// </summary>
        private void SubscribeRange(LinearGaugeRange range)
        {
            if (range is null)
            {
                return;
            }

            if (subscribedRanges.TryGetValue(range, out var count))
            {
                subscribedRanges[range] = count + 1;
                return;
            }

            subscribedRanges[range] = 1;
            range.PropertyChanged += OnRangePropertyChanged;
        }

        /// <summary>
        /// A null or untracked range is ignored, so extra unsubscribes have no effect. The handler
        /// goes only when the last count is released.
        /// </summary>
        private void UnsubscribeRange(LinearGaugeRange range)
        {
            if (range is null || !subscribedRanges.TryGetValue(range, out var count))
            {
                return;
            }

            if (count == 1)
            {
                subscribedRanges.Remove(range);
                range.PropertyChanged -= OnRangePropertyChanged;
                return;
            }

            subscribedRanges[range] = count - 1;
        }

        /// <summary>
        /// Drops every tracked item at once, whatever its count, before Reset re-subscribes the
        /// current items.
        /// </summary>
        private void DetachAllChildCollectionChangedHandlers()
        {
            foreach (var item in subscribedRanges.Keys)
            {
                item.PropertyChanged -= OnRangePropertyChanged;
            }

            subscribedRanges.Clear();
        }

        private void OnRangePropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            InvalidateVisual();
        }

        /// <summary>
        /// Null or already-notifying collections are returned as they are, with any null items
        /// kept. Any other sequence is copied once into an AvaloniaList with null items dropped, so
        /// later changes to the source sequence are not seen.
        /// </summary>
        private static IEnumerable<LinearGaugeRange>? NormalizeCollection(IEnumerable<LinearGaugeRange>? value)
        {
            if (value is null or INotifyCollectionChanged)
            {
                return value;
            }

            var collection = new AvaloniaList<LinearGaugeRange>();
            foreach (var item in value)
            {
                if (item is not null)
                {
                    collection.Add(item);
                }
            }

            return collection;
        }

        /// <summary>
        /// Renders the chart
        /// </summary>
        public override void Render(DrawingContext context)
        {
            // The diagnostics scope is disposed when Render exits, including on the early returns
            // below.
            using var __lvcProfile = BeginRenderDiagnosticsScope(context);
            base.Render(context);

            var bounds = new Rect(Bounds.Size);

            // A zero or negative size draws nothing, not even the title.
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            // The measured title height pushes the gauge area down whether or not a title is
            // drawn.
            var titleHeight = MeasureTitleHeight();

            // Draw title
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // A non-finite Value leaves only the title drawn.
            if (!double.IsFinite(Value))
            {
                return;
            }

            // A non-finite min becomes 0. A non-finite max, or one not above min, becomes min +
            // 100. For example, Min 50 with Max 50 gives 50..150, so range below is always
            // positive for the divisions that follow.
            var min = ToFiniteValue(MinValue, 0);
            var max = ToFiniteValue(MaxValue, min + 100);
            if (max <= min)
            {
                max = min + 100;
            }

            // Example: Value 120 in 0..100 draws a full bar, and a non-finite Value falls back to
            // min.
            var finalValue = Math.Clamp(ToFiniteValue(Value, min), min, max);
            // A non-positive or non-finite thickness falls back to 20.
            var trackThickness = double.IsFinite(TrackThickness) && TrackThickness > 0
                ? TrackThickness
                : 20;
            var isHorizontal = Orientation == Orientation.Horizontal;

            // Calculate gauge area
            var scaleThickness = ShowScale ? 20 : 0;
            // The gauge has 20 px side margins and starts 10 px below the title. A 20 px strip is
            // reserved below it (horizontal) or to its right (vertical) when the scale is shown.
            // Example: a 300×100 control with title height 20 and scale on gives the horizontal
            // rect (20, 30, 260, 40).
            var gaugeRect = isHorizontal
                ? new Rect(20, titleHeight + 10, bounds.Width - 40, bounds.Height - titleHeight - scaleThickness - 20)
                : new Rect(20, titleHeight + 10, bounds.Width - 40 - scaleThickness, bounds.Height - titleHeight - 20);

            var range = max - min;

            // Colors
            var trackBrush = TrackBrush ?? SolidBrushCache.GetSolidBrush(GetThemeAwareTrackColor(), 1);
            // With Ranges set and no ValueBrush, no fill bar is drawn, so the range colors stay
            // visible and the needle alone marks the value.
            var valueBrush = ValueBrush ?? (Ranges == null ? SolidBrushCache.GetSolidBrush(DefaultFillColor, 1) : null);
            // The needle uses NeedleBrush, else the value brush, else the default color.
            var needleBrush = NeedleBrush ?? valueBrush ?? SolidBrushCache.GetSolidBrush(DefaultFillColor, 1);

            double animatedValue;
            if (IsAnimationEnabled)
            {
                var progress = EasedProgress;
                // The start value is clamped into the current min..max. Example: previous 30,
                // final 70 and progress 0.5 give 30 + 40 × 0.5 = 50.
                var previous = Math.Clamp(ToFiniteValue(previousGaugeValue, min), min, max);
                animatedGaugeValue = previous + ((finalValue - previous) * progress);
            }

            var renderedValue = IsAnimationEnabled ? animatedGaugeValue : finalValue;
            animatedValue = ToFiniteValue(renderedValue, min);
            animatedValue = Math.Clamp(animatedValue, min, max);
            // Fraction of the track to fill, e.g. 50 in 0..100 gives 0.5.
            var valueRatio = Math.Clamp((animatedValue - min) / range, 0, 1);

            if (isHorizontal)
            {
                // Centers the track vertically inside the gauge area.
                var trackY = gaugeRect.Top + (gaugeRect.Height - trackThickness) / 2;

                // Draw track
                var rangeRendered = false;
                if (Ranges != null)
                {
                    foreach (var rng in Ranges)
                    {
                        // Ranges are turned into 0..1 ratios of the track. Example: Start 80 and
                        // End 120 in 0..100 become 0.8..1.0.
                        if (!TryGetRenderableRange(rng, min, range, out var rStart, out var rEnd))
                        {
                            continue;
                        }

                        var xS = gaugeRect.Left + rStart * gaugeRect.Width;
                        var width = (rEnd - rStart) * gaugeRect.Width;

                        // A range without its own brush is painted with the track brush.
                        context.DrawRectangle(rng.Brush ?? trackBrush, null,
                            new Rect(xS, trackY, width, trackThickness), 2, 2);
                        rangeRendered = true;
                    }
                }

                // The plain track is drawn only when no range is visible. Once ranges exist, track
                // sections they do not cover stay unpainted.
                if (!rangeRendered)
                {
                    context.DrawRectangle(trackBrush, null,
                        new Rect(gaugeRect.Left, trackY, gaugeRect.Width, trackThickness), 4, 4);
                }

                // Draw value
                var valueWidth = valueRatio * gaugeRect.Width;
                if (valueBrush != null)
                {
                    context.DrawRectangle(valueBrush, null,
                        new Rect(gaugeRect.Left, trackY, valueWidth, trackThickness), 4, 4);
                }

                // Draw needle/indicator
                var needleX = gaugeRect.Left + valueWidth;
                // The needle is 6 px wide, centered on the end of the fill, and extends 5 px above
                // and below the track.
                var needleHeight = trackThickness + 10;
                var needleY = trackY - 5;
                context.DrawRectangle(needleBrush, null,
                    new Rect(needleX - 3, needleY, 6, needleHeight), 3, 3);

                // Draw scale labels
                if (ShowScale)
                {
                    // Scale labels sit 5 px below the track.
                    DrawScale(context, gaugeRect, trackY + trackThickness + 5, min, max);
                }

                if (ShowMajorTicks || ShowMinorTicks)
                {
                    // Ticks rise from 2 px above the track. DrawMajorTicks draws the minor ticks
                    // too, so it runs when either flag is set.
                    DrawMajorTicks(context, gaugeRect, trackY - 2, min, max, range);
                }
            }
            else
            {
                // In vertical orientation the track is centered horizontally and the fill grows up
                // from the bottom. No ranges, needle, scale or ticks are drawn in this
                // orientation.
                var trackX = gaugeRect.Left + (gaugeRect.Width - trackThickness) / 2;

                // Draw track
                context.DrawRectangle(trackBrush, null,
                    new Rect(trackX, gaugeRect.Top, trackThickness, gaugeRect.Height), 4, 4);

                if (valueBrush != null)
                {
                    // Draw value
                    var valueHeight = valueRatio * gaugeRect.Height;
                    context.DrawRectangle(valueBrush, null,
                        new Rect(trackX, gaugeRect.Bottom - valueHeight, trackThickness, valueHeight), 4, 4);
                }
            }

            if (AreRenderDiagnosticsEnabled)
            {
                // These are estimates. Segments default to 1 for the plain track, 2 covers the
                // fill and needle, and 6 is the label count. The tick count covers major intervals
                // only, treating an interval below 1 as 1, e.g. range 100 with interval 20 gives
                // 5.
                var rangeSegmentCount = GetVisibleRangeSegmentCount(min, range);
                var scaleLabelCount = ShowScale ? 6 : 0;
                var tickCount = ShowMajorTicks || ShowMinorTicks
                    ? Math.Max(1, (int)Math.Ceiling(range / Math.Max(MajorTickInterval, 1)))
                    : 0;
                RecordRenderedDataPoints(1);
                RecordRenderGeometry(
                    rangeSegmentCount +
                    2 +
                    scaleLabelCount +
                    tickCount +
                    (!string.IsNullOrEmpty(Title) ? 1 : 0));
            }
        }

        /// <inheritdoc />
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var titleText = FormattedTextCache.GetFormattedText(
                Title,
                14,
                GetEffectiveLabelForeground(),
                CachedBoldTypeface);
            // Title is drawn in 14-point bold at a fixed offset from the top-left corner.
            context.DrawText(titleText, new Point(10, 3));
        }

        private void DrawScale(DrawingContext context, Rect rect, double y, double min, double max)
        {
            var typeface = CachedTypeface;

            // Six labels at fifths of the range, each centered on its position. Example: 0..100
            // gives 0, 20, 40, 60, 80, 100. "N0" rounds to whole numbers, so 0..1 shows 0, 0, 0,
            // 1, 1, 1.
            var steps = 5;
            var stepValue = (max - min) / steps;

            for (int i = 0; i <= steps; i++)
            {
                var value = min + (i * stepValue);
                var x = rect.Left + ((double)i / steps) * rect.Width;

                var text = FormattedTextCache.GetFormattedText(
                    value.ToString("N0"),
                    10,
                    GetEffectiveLabelForeground(),
                    typeface);
                context.DrawText(text, new Point(x - text.Width / 2, y));
            }
        }

        private void DrawMajorTicks(DrawingContext context, Rect rect, double trackY, double min, double max, double range)
        {
            // A zero or negative interval draws no ticks and stops the loop below from never
            // ending.
            if (MajorTickInterval <= 0)
            {
                return;
            }

            var tickPen = AxisPen;
            var majorTickHeight = 10.0;
            var minorTickHeight = 5.0;

            // Major ticks step from min while they stay at or below max. Example: 0..100 with
            // interval 30 gives ticks at 0, 30, 60 and 90, with no tick at max.
            for (double tickVal = min; tickVal <= max; tickVal += MajorTickInterval)
            {
                var ratio = (tickVal - min) / range;
                var x = rect.Left + ratio * rect.Width;

                if (ShowMajorTicks)
                {
                    context.DrawLine(tickPen, new Point(x, trackY), new Point(x, trackY - majorTickHeight));
                }

                // Minor ticks are drawn only in intervals that end at or before max, so none
                // follow the last major tick.
                if (ShowMinorTicks && tickVal + MajorTickInterval <= max)
                {
                    // The Math.Max guard keeps a count of -1 from dividing by zero, and a negative
                    // count gives no iterations. Example: interval 20 with count 4 puts minor
                    // ticks at +4, +8, +12 and +16.
                    var minorInterval = MajorTickInterval / Math.Max(1, MinorTickCount + 1);
                    for (int m = 1; m <= MinorTickCount; m++)
                    {
                        var minorVal = tickVal + m * minorInterval;
                        var minorRatio = (minorVal - min) / range;
                        var minorX = rect.Left + minorRatio * rect.Width;
                        context.DrawLine(tickPen, new Point(minorX, trackY), new Point(minorX, trackY - minorTickHeight));
                    }

                }
            }
        }

        private static double ToFiniteValue(double value, double fallback)
        {
            return double.IsFinite(value) ? value : fallback;
        }

        /// <summary>
        /// Returns the range's start and end as ratios clamped to 0..1 and ordered, or false when
        /// there is nothing to draw.
        /// </summary>
        private static bool TryGetRenderableRange(
            LinearGaugeRange? range,
            double min,
            double span,
            out double start,
            out double end)
        {
            start = 0;
            end = 0;

            if (range is null || !double.IsFinite(range.Start) || !double.IsFinite(range.End))
            {
                return false;
            }

            // A range lying wholly outside min..max collapses to 0..0 or 1..1, and the zero-width
            // check below rejects it.
            var rawStart = Math.Clamp((range.Start - min) / span, 0, 1);
            var rawEnd = Math.Clamp((range.End - min) / span, 0, 1);
            // A reversed range such as Start 90, End 70 is swapped, so it still draws from 0.7 to
            // 0.9 in 0..100.
            if (rawEnd < rawStart)
            {
                (rawStart, rawEnd) = (rawEnd, rawStart);
            }

            if (rawEnd <= rawStart)
            {
                return false;
            }

            start = rawStart;
            end = rawEnd;
            return true;
        }

        /// <summary>
        /// Counts the same ranges that Render's horizontal range loop draws. It reports at least 1,
        /// which stands for the plain track when none are visible.
        /// </summary>
        private int GetVisibleRangeSegmentCount(double min, double range)
        {
            if (Ranges == null)
            {
                return 1;
            }

            var count = 0;

            foreach (var rng in Ranges)
            {
                if (TryGetRenderableRange(rng, min, range, out _, out _))
                {
                    count++;
                }
            }

            return Math.Max(1, count);
        }
    }
}
