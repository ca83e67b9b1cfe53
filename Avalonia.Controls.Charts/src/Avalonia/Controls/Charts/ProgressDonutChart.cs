using System;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Charts;
using Avalonia.Data;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A progress donut chart that displays a percentage completion indicator.
    /// Renders a track ring with a filled arc representing the current value
    /// relative to a maximum, with an optional center label showing the percentage.
    /// </summary>
    /// <remarks>
    /// Set <see cref="Value"/> and <see cref="MaxValue"/> to control the fill level.
    /// Use <see cref="ShowPercentage"/> for auto-formatted percentage text, or set
    /// <see cref="CenterLabel"/> to a custom label. Enable <see cref="IsValueAnimationEnabled"/>
    /// for a smooth animated fill transition.
    /// </remarks>
    /// <example>
    /// <code>
    /// var progress = new ProgressDonutChart { Value = 75, MaxValue = 100, IsValueAnimationEnabled = true };
    /// </code>
    /// </example>
    public class ProgressDonutChart : ChartBase
    {
        /// <summary>
        /// Fallback fill colour used when ValueBrush is null, and the base colour for the glow when
        /// the value brush colour cannot be resolved.
        /// </summary>
        private static readonly Color DEFAULT_VALUE_COLOR = Color.FromRgb(0x19, 0x76, 0xD2);

        /// <summary>
        /// Every listed property triggers a redraw; a new property that changes the drawing must be
        /// added here or the ring will not update.
        /// </summary>
        static ProgressDonutChart()
        {
            // Affect rendering when properties change
            AffectsRender<ProgressDonutChart>(
                ValueProperty,
                MaxValueProperty,
                RingThicknessProperty,
                TrackBrushProperty,
                ValueBrushProperty,
                ShowPercentageProperty,
                CenterLabelProperty,
                StartAngleProperty,
                IsValueAnimationEnabledProperty,
                ShowGlowProperty);
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ProgressDonutChartAutomationPeer(this);
        }

        /// <summary>
        /// Gets or sets the current progress value.
        /// Should be between 0 and <see cref="MaxValue"/>.
        /// </summary>
        public double Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum value representing 100% progress.
        /// </summary>
        public double MaxValue
        {
            get => GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the thickness of the donut ring in pixels.
        /// </summary>
        public double RingThickness
        {
            get => GetValue(RingThicknessProperty);
            set => SetValue(RingThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used to draw the track (background ring).
        /// </summary>
        public IBrush? TrackBrush
        {
            get => GetValue(TrackBrushProperty);
            set => SetValue(TrackBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush used to draw the filled progress arc.
        /// </summary>
        public IBrush? ValueBrush
        {
            get => GetValue(ValueBrushProperty);
            set => SetValue(ValueBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the center displays an auto-formatted percentage
        /// (e.g., "75%") when <see cref="CenterLabel"/> is null.
        /// </summary>
        public bool ShowPercentage
        {
            get => GetValue(ShowPercentageProperty);
            set => SetValue(ShowPercentageProperty, value);
        }

        /// <summary>
        /// Gets or sets a custom label displayed in the center of the ring.
        /// Takes precedence over <see cref="ShowPercentage"/>.
        /// </summary>
        public string? CenterLabel
        {
            get => GetValue(CenterLabelProperty);
            set => SetValue(CenterLabelProperty, value);
        }

        /// <summary>
        /// Gets or sets the starting angle of the progress arc in degrees.
        /// -90 (default) puts the origin at the 12 o'clock position.
        /// </summary>
        public double StartAngle
        {
            get => GetValue(StartAngleProperty);
            set => SetValue(StartAngleProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the arc animates from 0 to the current Value on initial render.
        /// Defaults to <c>false</c>.
        /// </summary>
        public bool IsValueAnimationEnabled
        {
            get => GetValue(IsValueAnimationEnabledProperty);
            set => SetValue(IsValueAnimationEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the progress arc displays a trailing glow effect.
        /// Defaults to <c>false</c>.
        /// </summary>
        public bool ShowGlow
        {
            get => GetValue(ShowGlowProperty);
            set => SetValue(ShowGlowProperty, value);
        }

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.Value"/>.
        /// </summary>
        public static readonly StyledProperty<double> ValueProperty =
            AvaloniaProperty.Register<ProgressDonutChart, double>(
                nameof(Value), defaultValue: 0.0);

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.MaxValue"/>.
        /// </summary>
        public static readonly StyledProperty<double> MaxValueProperty =
            AvaloniaProperty.Register<ProgressDonutChart, double>(
                nameof(MaxValue), defaultValue: 100.0);

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.RingThickness"/>.
        /// </summary>
        public static readonly StyledProperty<double> RingThicknessProperty =
            AvaloniaProperty.Register<ProgressDonutChart, double>(
                nameof(RingThickness), defaultValue: 20.0);

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.TrackBrush"/>.
        /// </summary>
        public static readonly StyledProperty<IBrush?> TrackBrushProperty =
            AvaloniaProperty.Register<ProgressDonutChart, IBrush?>(nameof(TrackBrush));

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.ValueBrush"/>.
        /// </summary>
        public static readonly StyledProperty<IBrush?> ValueBrushProperty =
            AvaloniaProperty.Register<ProgressDonutChart, IBrush?>(nameof(ValueBrush));

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.ShowPercentage"/>.
        /// </summary>
        public static readonly StyledProperty<bool> ShowPercentageProperty =
            AvaloniaProperty.Register<ProgressDonutChart, bool>(
                nameof(ShowPercentage), defaultValue: true);

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.CenterLabel"/>.
        /// </summary>
        public static readonly StyledProperty<string?> CenterLabelProperty =
            AvaloniaProperty.Register<ProgressDonutChart, string?>(nameof(CenterLabel));

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.StartAngle"/>.
        /// </summary>
        public static readonly StyledProperty<double> StartAngleProperty =
            AvaloniaProperty.Register<ProgressDonutChart, double>(
                nameof(StartAngle), defaultValue: -90.0);

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.IsValueAnimationEnabled"/>.
        /// </summary>
        public static readonly StyledProperty<bool> IsValueAnimationEnabledProperty =
            AvaloniaProperty.Register<ProgressDonutChart, bool>(
                nameof(IsValueAnimationEnabled), defaultValue: false);

        /// <summary>
        /// Defines the backing AvaloniaProperty for
        /// <see cref="ProgressDonutChart.ShowGlow"/>.
        /// </summary>
        public static readonly StyledProperty<bool> ShowGlowProperty =
            AvaloniaProperty.Register<ProgressDonutChart, bool>(
                nameof(ShowGlow), defaultValue: false);

        /// <summary>
        /// Value actually drawn while animating, interpolated each frame from _oldValueForAnimation
        /// toward Value.
        /// </summary>
        private double _animatedValue;
        /// <summary>
        /// Starting point of the current animation; Render interpolates from here to Value using
        /// the eased progress.
        /// </summary>
        private double _oldValueForAnimation;

        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            if (change.Property == ValueProperty)
            {
                // The previous value becomes the animation start, so a change from 40 to 80
                // animates 40→80 rather than 0→80.
                var oldValue = change.GetOldValue<double>();

                if (IsValueAnimationEnabled)
                {
                    _oldValueForAnimation = oldValue;
                    ReplayAnimation();
                }
                else
                {
                    // Without animation the drawn value follows Value at once, so a later enabling
                    // does not start from a stale number.
                    _animatedValue = Value;
                }
                // Returns early because a Value change never needs the IsValueAnimationEnabled
                // handling below.
                return;
            }

            if (change.Property == IsValueAnimationEnabledProperty)
            {
                if (IsValueAnimationEnabled)
                {
                    // Reset so the arc animates from 0 to the current value
                    _oldValueForAnimation = 0.0;
                    _animatedValue = 0.0;
                    ReplayAnimation();
                }
                else
                {
                    _animatedValue = Value;
                }
                InvalidateVisual();
            }
        }

        /// <inheritdoc />
        public override void ReplayAnimation()
        {
            // Guards against base replay running when animation is off, since Render would then
            // interpolate from a stale start.
            if (!IsValueAnimationEnabled) return;
            base.ReplayAnimation();
        }

        public override void Render(DrawingContext context)
        {
            using var _ = BeginRenderDiagnosticsScope(context);
            // The interpolation is recomputed on every render, so _animatedValue assigned
            // elsewhere is overwritten here each frame.
            var easedProgress = EasedProgress;
            _animatedValue = _oldValueForAnimation + (Value - _oldValueForAnimation) * easedProgress;

            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0) return;

            // The title height is reserved even when no title is drawn, so the ring is positioned
            // the same either way.
            var titleHeight = MeasureTitleHeight();
            if (!string.IsNullOrEmpty(Title))
                DrawTitle(context, bounds);

            var chartBounds = new Rect(0, titleHeight, bounds.Width, bounds.Height - titleHeight);
            var centerX = chartBounds.Left + chartBounds.Width / 2;
            var centerY = chartBounds.Top + chartBounds.Height / 2;
            // The radius keeps half the stroke plus a 10-pixel margin inside the smaller side. For
            // a 200×200 area with thickness 20: 100 - 10 - 10 = 80.
            var radius = Math.Min(chartBounds.Width, chartBounds.Height) / 2 - RingThickness / 2 - 10;
            // Returns on tiny sizes where the margin and stroke would leave a zero or negative
            // radius.
            if (radius <= 0) return;

            // NaN, infinite values or a non-positive maximum would give a meaningless fraction or
            // a division by zero, so only the title is drawn.
            if (!double.IsFinite(Value) || !double.IsFinite(MaxValue) || MaxValue <= 0)
            {
                if (AreRenderDiagnosticsEnabled)
                {
                    // Diagnostics still report zero points and only the title geometry, keeping
                    // the counts consistent with what was drawn.
                    RecordRenderedDataPoints(0);
                    RecordRenderGeometry(!string.IsNullOrEmpty(Title) ? 1 : 0);
                }

                return;
            }

            // Resolve brushes
            var trackBrush = TrackBrush ?? GetDefaultTrackBrush();
            var valueBrush = ValueBrush ?? SolidBrushCache.GetSolidBrush(DEFAULT_VALUE_COLOR, 1.0);

            // Draw track ring
            var trackPen = PenCache.GetPen(trackBrush, RingThickness, null, PenLineCap.Flat, PenLineJoin.Miter);
            context.DrawEllipse(null, trackPen, new Point(centerX, centerY), radius, radius);

            // Calculate progress fraction
            var fraction = Math.Clamp(
                (IsValueAnimationEnabled ? _animatedValue : Value) / MaxValue,
                0.0, 1.0);

            // A zero fraction skips the arc entirely; a zero-length round-capped arc would still
            // paint a dot.
            if (fraction > 0)
            {
                var startAngleRad = StartAngle * Math.PI / 180.0;
                var sweepRad = fraction * 2 * Math.PI;

                // Draw value arc
                if (ShowGlow && IsValueAnimationEnabled)
                {
                    // The glow is drawn first so the value arc paints on top of it, with a stroke
                    // 10 pixels wider to show as a halo.
                    var glowArcGeometry = CreateArcGeometry(
                        centerX, centerY, radius,
                        startAngleRad, sweepRad);

                    var glowPen = PenCache.GetPen(
                        GetGlowBrush(valueBrush),
                        RingThickness + 10,
                        null,
                        PenLineCap.Round,
                        PenLineJoin.Miter);

                    context.DrawGeometry(null, glowPen, glowArcGeometry);
                }

                var arcGeometry = CreateArcGeometry(
                    centerX, centerY, radius,
                    startAngleRad, sweepRad);

                var valuePen = PenCache.GetPen(valueBrush, RingThickness,
                    null, PenLineCap.Round, PenLineJoin.Miter);

                context.DrawGeometry(null, valuePen, arcGeometry);

                // The white dot marks the moving end of the arc, sized at one third of the ring
                // thickness.
                if (ShowGlow && IsValueAnimationEnabled)
                {
                    // Calculate the end angle of the arc
                    var endAngle = startAngleRad + sweepRad;
                    var glowPoint = new Point(
                        centerX + radius * Math.Cos(endAngle),
                        centerY + radius * Math.Sin(endAngle));

                    context.DrawEllipse(
                        Brushes.White,
                        null,
                        glowPoint,
                        RingThickness / 3,
                        RingThickness / 3);
                }
            }

            // Draw center label
            var labelText = CenterLabel
                ?? (ShowPercentage ? $"{fraction * 100:F0}%" : null);

            if (!string.IsNullOrEmpty(labelText))
            {
                var typeface = CachedBoldTypeface;
                // Font size scales with the radius but never drops below 14, so for a radius of 80
                // it is 32.
                var formattedLabel = FormattedTextCache.GetFormattedText(
                    labelText,
                    Math.Max(14, radius * 0.4),
                    GetEffectiveLabelForeground(),
                    typeface);

                var labelX = centerX - formattedLabel.Width / 2;
                var labelY = centerY - formattedLabel.Height / 2;
                context.DrawText(formattedLabel, new Point(labelX, labelY));
            }

            if (AreRenderDiagnosticsEnabled)
            {
                // These counts must match the draw calls above; change them together.
                var renderGeometry = 1; // track ring
                if (fraction > 0)
                {
                    renderGeometry++; // value arc
                    if (ShowGlow && IsValueAnimationEnabled)
                        renderGeometry += 2; // glow arc + endpoint glow
                }

                if (!string.IsNullOrEmpty(labelText))
                    renderGeometry++;
                if (!string.IsNullOrEmpty(Title))
                    renderGeometry++;

                // The single value is reported as one data point.
                RecordRenderedDataPoints(1);
                RecordRenderGeometry(renderGeometry);
            }
        }

        /// <summary>
        /// Creates a StreamGeometry representing an arc path.
        /// </summary>
        private StreamGeometry CreateArcGeometry(
            double centerX, double centerY, double radius,
            double startAngle, double sweepAngle)
        {
            var geometry = new StreamGeometry();
            using (var sg = geometry.Open())
            {
                // A full 2π sweep would put the end point on the start point and the arc segment
                // would draw nothing, so it is capped just under a full turn.
                if (sweepAngle >= 2 * Math.PI - 0.01)
                    sweepAngle = 2 * Math.PI - 0.01;

                var endAngle = startAngle + sweepAngle;
                var startPoint = new Point(
                    centerX + radius * Math.Cos(startAngle),
                    centerY + radius * Math.Sin(startAngle));
                var endPoint = new Point(
                    centerX + radius * Math.Cos(endAngle),
                    centerY + radius * Math.Sin(endAngle));
                // The large-arc flag is required so that sweeps past half a circle take the long
                // way round between the two points.
                var isLargeArc = sweepAngle > Math.PI;

                // The figure is left open and unfilled so only the stroke is drawn, with the round
                // caps at both ends.
                sg.BeginFigure(startPoint, false);
                sg.ArcTo(endPoint, new Avalonia.Size(radius, radius), 0,
                         isLargeArc, SweepDirection.Clockwise);
                sg.EndFigure(false);
            }
            return geometry;
        }

        /// <summary>
        /// Draws the chart title.
        /// </summary>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            var typeface = CachedBoldTypeface;
            var formattedTitle = FormattedTextCache.GetFormattedText(
                Title!,
                14,
                GetEffectiveLabelForeground(),
                typeface);
            // Centred across the full width rather than within the chart area, which starts below
            // the title.
            var titleX = (bounds.Width - formattedTitle.Width) / 2;
            const double titleY = 3.0; // Small margin at top
            context.DrawText(formattedTitle, new Point(titleX, titleY));
        }

        private IBrush GetGlowBrush(IBrush valueBrush)
        {
            // Only solid brushes can be tinted; gradients and other brushes fall back to a fixed
            // translucent colour.
            if (valueBrush is ISolidColorBrush)
            {
                var baseColor = SolidBrushCache.GetEffectiveColor(valueBrush, DEFAULT_VALUE_COLOR);
                // Alpha is scaled to 60/255 of the base alpha, so an opaque colour gives alpha 60
                // and a half-transparent one (128) gives 30.
                return SolidBrushCache.GetSolidBrush(Color.FromArgb(
                    (byte)Math.Round(60 * baseColor.A / 255.0),
                    baseColor.R, baseColor.G, baseColor.B), 1.0);
            }

            return SolidBrushCache.GetSolidBrush(Color.FromArgb(60, 66, 133, 244), 1.0);
        }

        /// <summary>
        /// Gets the default track brush based on current theme.
        /// </summary>
        private IBrush GetDefaultTrackBrush()
        {
            // The track colour follows the theme so the unfilled ring stays subtle against both
            // light and dark backgrounds.
            if (IsDarkMode())
                return SolidBrushCache.GetSolidBrush(Color.FromRgb(0x32, 0x32, 0x32), 1.0);
            return SolidBrushCache.GetSolidBrush(Color.FromRgb(0xE6, 0xE6, 0xE6), 1.0);
        }
    }
}

/// <summary>
/// AutomationPeer for ProgressDonutChart providing accessibility support.
/// </summary>
internal class ProgressDonutChartAutomationPeer(ProgressDonutChart owner) : ChartAutomationPeer(owner)
{
    protected override AutomationControlType GetAutomationControlTypeCore()
    {
        return AutomationControlType.Custom;
    }

    protected override string? GetClassNameCore()
    {
        return "ProgressDonutChart";
    }

    protected override string? GetNameCore()
    {
        // Owner is typed as the base control, so the cast relies on this peer only ever being
        // created for a ProgressDonutChart.
        var chart = (ProgressDonutChart)Owner;
        if (!string.IsNullOrEmpty(chart.Title))
            return chart.Title;
        return base.GetNameCore();
    }

    protected override string? GetHelpTextCore()
    {
        var chart = (ProgressDonutChart)Owner;
        // Unlike the drawing, this percentage is not clamped and ignores the animation, so 150 of
        // 100 is announced as 150% and a non-positive maximum as 0%.
        var percentage = chart.MaxValue > 0 ? chart.Value / chart.MaxValue * 100 : 0;
        return $"Progress indicator showing {percentage:F0}%";
    }
}
