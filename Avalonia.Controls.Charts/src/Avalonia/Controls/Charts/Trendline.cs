using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents a trendline or cursor to be rendered on a cartesian chart.
    /// </summary>
    public class Trendline : AvaloniaObject
    {
        /// <summary>
        /// Changing any of Type, ForwardForecast, BackwardForecast, PolynomialOrder or Period sets
        /// IsDirty in OnPropertyChanged; the stroke and visibility properties below do not, since
        /// they only affect how cached points are drawn.
        /// </summary>
        public static readonly StyledProperty<TrendlineType> TypeProperty =
            AvaloniaProperty.Register<Trendline, TrendlineType>(nameof(Type), TrendlineType.Linear);

        /// <summary>
        /// Distance in X units added past the largest sample X; zero or negative adds no forecast
        /// in the linear fit.
        /// </summary>
        public static readonly StyledProperty<double> ForwardForecastProperty =
            AvaloniaProperty.Register<Trendline, double>(nameof(ForwardForecast), 0);

        /// <summary>
        /// Distance in X units subtracted before the smallest sample X; for logarithmic and power
        /// fits the start is held above zero.
        /// </summary>
        public static readonly StyledProperty<double> BackwardForecastProperty =
            AvaloniaProperty.Register<Trendline, double>(nameof(BackwardForecast), 0);

        /// <summary>
        /// Clamped at fit time to between 1 and one less than the number of valid points, so two
        /// points always give a straight line whatever is set here.
        /// </summary>
        public static readonly StyledProperty<int> PolynomialOrderProperty =
            AvaloniaProperty.Register<Trendline, int>(nameof(PolynomialOrder), 2);

        /// <summary>
        /// Values below 2 make the moving average produce no points at all.
        /// </summary>
        public static readonly StyledProperty<int> PeriodProperty =
            AvaloniaProperty.Register<Trendline, int>(nameof(Period), 2);

        public static readonly StyledProperty<IBrush> StrokeProperty =
            AvaloniaProperty.Register<Trendline, IBrush>(nameof(Stroke), Brushes.Gray);

        public static readonly StyledProperty<double> StrokeThicknessProperty =
            AvaloniaProperty.Register<Trendline, double>(nameof(StrokeThickness), 2.0);

        /// <summary>
        /// Nullable with no default, so the getter below can return null even though its declared
        /// type is not nullable.
        /// </summary>
        public static readonly StyledProperty<DashStyle?> StrokeDashStyleProperty =
            AvaloniaProperty.Register<Trendline, DashStyle?>(nameof(StrokeDashStyle));

        public static readonly StyledProperty<PenLineCap> StrokeLineCapProperty =
            AvaloniaProperty.Register<Trendline, PenLineCap>(nameof(StrokeLineCap), PenLineCap.Round);

        public static readonly StyledProperty<PenLineJoin> StrokeLineJoinProperty =
            AvaloniaProperty.Register<Trendline, PenLineJoin>(nameof(StrokeLineJoin), PenLineJoin.Round);

        public static readonly StyledProperty<bool> IsVisibleProperty =
            AvaloniaProperty.Register<Trendline, bool>(nameof(IsVisible), true);

        /// <summary>
        /// Gets or sets the type of the trendline.
        /// </summary>
        public TrendlineType Type
        {
            get => GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Gets or sets the forecast in the forward direction.
        /// </summary>
        public double ForwardForecast
        {
            get => GetValue(ForwardForecastProperty);
            set => SetValue(ForwardForecastProperty, value);
        }

        /// <summary>
        /// Gets or sets the backward forecast.
        /// </summary>
        public double BackwardForecast
        {
            get => GetValue(BackwardForecastProperty);
            set => SetValue(BackwardForecastProperty, value);
        }

        /// <summary>
        /// Gets or sets the polynomial order (only applicable for polynomial trendlines).
        /// </summary>
        public int PolynomialOrder
        {
            get => GetValue(PolynomialOrderProperty);
            set => SetValue(PolynomialOrderProperty, value);
        }

        /// <summary>
        /// Gets or sets the period (only applicable for moving average trendlines).
        /// </summary>
        public int Period
        {
            get => GetValue(PeriodProperty);
            set => SetValue(PeriodProperty, value);
        }

        /// <summary>
        /// Gets or sets the stroke brush of the trendline.
        /// </summary>
        public IBrush Stroke
        {
            get => GetValue(StrokeProperty);
            set => SetValue(StrokeProperty, value);
        }

        /// <summary>
        /// Gets or sets the thickness of the trendline's stroke.
        /// </summary>
        public double StrokeThickness
        {
            get => GetValue(StrokeThicknessProperty);
            set => SetValue(StrokeThicknessProperty, value);
        }

        /// <summary>
        /// Gets or sets the dash style of the stroke.
        /// </summary>
        public DashStyle StrokeDashStyle
        {
            get => GetValue(StrokeDashStyleProperty);
            set => SetValue(StrokeDashStyleProperty, value);
        }

        /// <summary>
        /// Gets or sets the line cap style.
        /// </summary>
        public PenLineCap StrokeLineCap
        {
            get => GetValue(StrokeLineCapProperty);
            set => SetValue(StrokeLineCapProperty, value);
        }

        /// <summary>
        /// Gets or sets the line join style.
        /// </summary>
        public PenLineJoin StrokeLineJoin
        {
            get => GetValue(StrokeLineJoinProperty);
            set => SetValue(StrokeLineJoinProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the trendline is visible.
        /// </summary>
        public bool IsVisible
        {
            get => GetValue(IsVisibleProperty);
            set => SetValue(IsVisibleProperty, value);
        }

        /// <summary>
        /// Internal flag indicating if the trendline needs recalculation.
        /// </summary>
        internal bool IsDirty { get; set; } = true;

        /// <summary>
        /// Internal cached points for the trendline rendering.
        /// </summary>
        internal List<Avalonia.Point>? Points { get; set; }

        /// <summary>
        /// Internal cached count of source samples.
        /// </summary>
        internal int SampleCount { get; set; }

        /// <summary>
        /// Marks the cached Points stale only for properties that change the fitted geometry, so
        /// restyling does not force a refit.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            // Base handling runs first so the property system finishes its own work before the
            // flag is set.
            base.OnPropertyChanged(change);
            if (change.Property == TypeProperty ||
                change.Property == ForwardForecastProperty ||
                change.Property == BackwardForecastProperty ||
                change.Property == PolynomialOrderProperty ||
                change.Property == PeriodProperty)
            {
                IsDirty = true;
            }
        }

        /// <summary>
        /// Forces the trendline to be recalculated on next render.
        /// </summary>
        internal void MarkDirty()
        {
            // For callers whose source samples changed, which no property change would catch.
            IsDirty = true;
        }
    }
}
