using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;
using SkiaSharp;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// Represents an error bars chart for data point error visualization
    /// </summary>
    public class ErrorBarSeries : CartesianSeries
    {
        /// <summary>
        /// One cached reader per path property, so each can be invalidated on its own.
        /// </summary>
        private readonly CachedPathReader errorReader = new CachedPathReader();
        private readonly CachedPathReader lowErrorReader = new CachedPathReader();
        private readonly CachedPathReader highErrorReader = new CachedPathReader();

        /// <summary>
        /// Defines the ErrorPath property.
        /// </summary>
        public static readonly StyledProperty<string?> ErrorPathProperty =
            AvaloniaProperty.Register<ErrorBarSeries, string?>(nameof(ErrorPath));

        /// <summary>
        /// Defines the LowErrorPath property.
        /// </summary>
        public static readonly StyledProperty<string?> LowErrorPathProperty =
            AvaloniaProperty.Register<ErrorBarSeries, string?>(nameof(LowErrorPath));

        /// <summary>
        /// Defines the HighErrorPath property.
        /// </summary>
        public static readonly StyledProperty<string?> HighErrorPathProperty =
            AvaloniaProperty.Register<ErrorBarSeries, string?>(nameof(HighErrorPath));

        /// <summary>
        /// Defines the ErrorMode property.
        /// </summary>
        public static readonly StyledProperty<ErrorBarMode> ErrorModeProperty =
            AvaloniaProperty.Register<ErrorBarSeries, ErrorBarMode>(nameof(ErrorMode), ErrorBarMode.Both);

        /// <summary>
        /// Defines the CapWidth property.
        /// </summary>
        public static readonly StyledProperty<double> CapWidthProperty =
            AvaloniaProperty.Register<ErrorBarSeries, double>(nameof(CapWidth), 8.0);

        static ErrorBarSeries()
        {
            // Error bars are most useful with markers
            ShowMarkersProperty.OverrideDefaultValue<ErrorBarSeries>(true);

            // Register for property changes to trigger re-render
            AffectsRender<ErrorBarSeries>(
                ErrorPathProperty,
                ErrorModeProperty,
                CapWidthProperty);
        }

        /// <summary>
        /// Gets or sets the default error path for symmetric error bars
        /// </summary>
        public string? ErrorPath
        {
            get => GetValue(ErrorPathProperty);
            set => SetValue(ErrorPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the path for low error values (for asymmetric bars)
        /// </summary>
        public string? LowErrorPath
        {
            get => GetValue(LowErrorPathProperty);
            set => SetValue(LowErrorPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the path for high error values (for asymmetric bars)
        /// </summary>
        public string? HighErrorPath
        {
            get => GetValue(HighErrorPathProperty);
            set => SetValue(HighErrorPathProperty, value);
        }

        /// <summary>
        /// Gets or sets the error bar mode
        /// </summary>
        public ErrorBarMode ErrorMode
        {
            get => GetValue(ErrorModeProperty);
            set => SetValue(ErrorModeProperty, value);
        }

        /// <summary>
        /// Gets or sets the cap width in pixels
        /// </summary>
        public double CapWidth
        {
            get => GetValue(CapWidthProperty);
            set => SetValue(CapWidthProperty, value);
        }

        /// <summary>
        /// Each reader caches its resolved path, so a path change must clear that reader's cache or
        /// later reads would still use the old path.
        /// </summary>
        protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
        {
            base.OnPropertyChanged(change);

            // Invalidate error accessors when error paths change
            if (change.Property == ErrorPathProperty)
                errorReader.ClearCache();
            else if (change.Property == LowErrorPathProperty)
                lowErrorReader.ClearCache();
            else if (change.Property == HighErrorPathProperty)
                highErrorReader.ClearCache();
        }

        // Override base class properties for ErrorBar-specific behavior
        protected internal override bool SupportsContinuousHorizontalAxis => true;

        /// <summary>
        /// Gets the data points with error values
        /// </summary>
        public IEnumerable<ErrorBarDataPoint> GetErrorBarDataPoints()
        {
            // With no items source the sequence is simply empty.
            if (ItemsSource == null) yield break;

            // Items are read lazily as the caller enumerates, so changes to ItemsSource during
            // enumeration show up in the results.
            foreach (var item in ItemsSource)
            {
                double value;
                double lowError, highError;
                GetErrorValues(item, out value, out lowError, out highError);

                // Example: with only ErrorPath set and an item whose error reads 2.5, both
                // LowError and HighError are 2.5.
                yield return new ErrorBarDataPoint
                {
                    Category = GetCategory(item),
                    Value = value,
                    LowError = lowError,
                    HighError = highError,
                    DataItem = item
                };
            }
        }

        internal void GetErrorValues(object item, out double value, out double lowError, out double highError)
        {
            value = ExtractValue(item);

            double val = errorReader.ReadDouble(item, ErrorPath, 0.0);
            // LowErrorPath takes precedence over the symmetric error only when it is non-empty;
            // otherwise the low side reuses the ErrorPath value, so ErrorPath alone gives equal
            // bars on both sides. A path that reads nothing yields 0.0.
            lowError = !string.IsNullOrEmpty(LowErrorPath) ? lowErrorReader.ReadDouble(item, LowErrorPath, 0.0) : val;
            highError = !string.IsNullOrEmpty(HighErrorPath) ? highErrorReader.ReadDouble(item, HighErrorPath, 0.0) : val;
        }

        /// <summary>
        /// Same fallback rules as the path-based overload, but the caller supplies readers obtained
        /// once from GetErrorAccessors, so a loop over many items avoids resolving paths per item.
        /// The readers must come from the current path settings, since the fallback check here
        /// still tests LowErrorPath and HighErrorPath directly.
        /// </summary>
        internal void GetErrorValues(
            object item,
            in ValueReader errorAccessor, in ValueReader lowAccessor, in ValueReader highAccessor, out double value, out double lowError, out double highError)
        {
            value = ExtractValue(item);

            // The symmetric value is always read, even when both low and high paths are set and it
            // goes unused.
            double val = errorAccessor.Read(item);
            lowError = !string.IsNullOrEmpty(LowErrorPath) ? lowAccessor.Read(item) : val;
            highError = !string.IsNullOrEmpty(HighErrorPath) ? highAccessor.Read(item) : val;
        }

        /// <summary>
        /// Resolves one reader per path for the item's shape. Low and high readers are fetched even
        /// when their path is empty; GetErrorValues then ignores them and uses the symmetric value.
        /// </summary>
        internal void GetErrorAccessors(object item, out ValueReader errorAccessor, out ValueReader lowAccessor, out ValueReader highAccessor)
        {
            errorAccessor = errorReader.GetReader(item, ErrorPath, 0.0);
            lowAccessor = lowErrorReader.GetReader(item, LowErrorPath, 0.0);
            highAccessor = highErrorReader.GetReader(item, HighErrorPath, 0.0);
        }
    }

    /// <summary>
    /// Represents a data point with error values
    /// </summary>
    public struct ErrorBarDataPoint
    {
        /// <summary>
        /// Category is whatever GetCategory returns for the item.
        /// </summary>
        public object Category { get; set; }
        public double Value { get; set; }
        public double LowError { get; set; }
        public double HighError { get; set; }
        /// <summary>
        /// The source item itself, kept so a point can be traced back to its data.
        /// </summary>
        public object DataItem { get; set; }
    }
}
