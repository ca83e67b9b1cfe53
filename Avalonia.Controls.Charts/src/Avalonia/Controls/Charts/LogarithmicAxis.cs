using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// An axis displaying values on a logarithmic scale
/// </summary>
public class LogarithmicAxis : ChartAxis
{
    // Constants
    const double EPSILON = 1e-10;  // Small value to prevent true zero in logarithmic scale
    
    static LogarithmicAxis()
    {
        MinimumProperty = AvaloniaProperty.Register<LogarithmicAxis, double?>(nameof(Minimum), null);
        MaximumProperty = AvaloniaProperty.Register<LogarithmicAxis, double?>(nameof(Maximum), null);
        LogBaseProperty = AvaloniaProperty.Register<LogarithmicAxis, double>(nameof(LogBase), 10.0);
        MajorStepProperty = AvaloniaProperty.Register<LogarithmicAxis, double?>(nameof(MajorStep), null);

        AffectsRender<LogarithmicAxis>(MinimumProperty, MaximumProperty, LogBaseProperty, MajorStepProperty);
    }

    public static readonly StyledProperty<double?> MinimumProperty;
    /// <summary>
    /// Gets or sets the minimum value (must be positive)
    /// </summary>
    public double? Minimum
    {
        get => GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }
    
    public static readonly StyledProperty<double?> MaximumProperty;
    /// <summary>
    /// Gets or sets the maximum value (must be positive)
    /// </summary>
    public double? Maximum
    {
        get => GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public static readonly StyledProperty<double> LogBaseProperty;
    /// <summary>
    /// Gets or sets the logarithmic base (e.g., 10 for log10, 2 for log2)
    /// </summary>
    public double LogBase
    {
        get => GetValue(LogBaseProperty);
        set => SetValue(LogBaseProperty, value);
    }

    public static readonly StyledProperty<double?> MajorStepProperty;
    /// <summary>
    /// Gets or sets the major step for tick marks (if null, uses power of LogBase)
    /// </summary>
    public double? MajorStep
    {
        get => GetValue(MajorStepProperty);
        set => SetValue(MajorStepProperty, value);
    }

    /// <summary>
    /// Converts a value on the logarithmic scale to a position between 0 and 1
    /// </summary>
    public double ValueToLogPosition(double value, double minValue, double maxValue)
    {
        // Ensure positive values to prevent Math.Log(0) = -Infinity
        value = Math.Max(value, EPSILON);
        minValue = Math.Max(minValue, EPSILON);
        maxValue = Math.Max(maxValue, EPSILON);
        
        // Calculate logarithmic position
        double logValue = Math.Log(value, LogBase);
        double logMin = Math.Log(minValue, LogBase);
        double logMax = Math.Log(maxValue, LogBase);

        // A zero-width range would divide by zero; the value is centred instead.
        if (Math.Abs(logMax - logMin) < double.Epsilon)
            return 0.5;

        // For example with base 10, value 100 in 1..10000 gives (2-0)/(4-0) = 0.5.
        return (logValue - logMin) / (logMax - logMin);
    }

    /// <summary>
    /// Converts a position (0 to 1) to a value on the logarithmic scale
    /// </summary>
    public double LogPositionToValue(double position, double minValue, double maxValue)
    {
        // Ensure positive values to prevent Math.Log(0) = -Infinity
        minValue = Math.Max(minValue, EPSILON);
        maxValue = Math.Max(maxValue, EPSILON);
        
        double logMin = Math.Log(minValue, LogBase);
        double logMax = Math.Log(maxValue, LogBase);
        // The position is interpolated in log space and raised back by the base, so 0.5 in
        // 1..10000 gives 100.
        double position2 = logMin + position * (logMax - logMin);

        return Math.Pow(LogBase, position2);
    }

    /// <summary>
    /// Generates tick values for the logarithmic scale
    /// </summary>
    public double[] GenerateTickValues(double minValue, double maxValue)
    {
        // Ensure positive values to prevent Math.Log(0) = -Infinity
        minValue = Math.Max(minValue, EPSILON);
        maxValue = Math.Max(maxValue, EPSILON);
        
        // Determine the step size
        double step = MajorStep ?? LogBase;
        // A step of 1 or less would never grow currentValue and the loop would not end, so 10 is
        // used instead.
        if (step <= 1)
            step = 10;
        
        var ticks = new List<double>();
        
        // Find the first power of the base greater than or equal to minValue
        double logMin = Math.Floor(Math.Log(minValue, LogBase));
        double currentValue = Math.Pow(LogBase, logMin);
        
        // Add ticks at each power of the base up to maxValue
        while (currentValue <= maxValue * 1.01) // Add small buffer for rounding errors
        {
            if (currentValue >= minValue * 0.99) // Also account for small errors on min
                ticks.Add(currentValue);
            // Ticks grow by multiplying, so a step of 2 from 1 gives 1, 2, 4, 8 regardless of the
            // base.
            currentValue *= step;
        }

        return ticks.ToArray();
    }

    internal (double from, double to, double step) GetLogRange(double dataMin, double dataMax)
    {
        dataMin = Math.Max(dataMin, EPSILON);
        dataMax = Math.Max(dataMax, EPSILON);

        double from = Minimum ?? dataMin;
        double to = Maximum ?? dataMax;
        from = Math.Max(from, EPSILON);
        to = Math.Max(to, EPSILON);

        double logBase = LogBase;
        double fromLog = Math.Log(from, logBase);
        double toLog = Math.Log(to, logBase);
        double range = toLog - fromLog;
        // Equal or reversed limits would give no padding; a one-decade range is assumed instead.
        if (range <= double.Epsilon)
        {
            range = 1.0;
        }

        // Five percent of the log span is added only to ends not fixed by the user, for example
        // 10..1000 in base 10 becomes about 7.94..1259.
        double padding = range * 0.05;
        double paddedMinimum = from;
        double paddedMaximum = to;

        if (!Minimum.HasValue)
        {
            paddedMinimum = Math.Pow(logBase, fromLog - padding);
        }

        if (!Maximum.HasValue)
        {
            paddedMaximum = Math.Pow(logBase, toLog + padding);
        }

        // Unlike tick generation, a step of 1 or less is returned unchanged here.
        double majorStep = MajorStep ?? logBase;
        return (paddedMinimum, paddedMaximum, majorStep);
    }

    /// <summary>
    /// Formats a value with logarithmic scale appropriate formatting
    /// </summary>
    public override string? FormatLabel(object? value) => FormatLabel(value, CultureInfo.CurrentCulture);

    public override string? FormatLabel(object? value, CultureInfo culture)
    {
        if (value is double doubleValue)
        {
            // Use scientific notation for very large or very small values
            if (doubleValue >= 1e6 || (doubleValue > 0 && doubleValue < 1e-3))
            {
                if (string.IsNullOrEmpty(LabelFormat))
                    return doubleValue.ToString("0.##E+0", culture);
                else
                    return doubleValue.ToString(LabelFormat, culture);
            }
            else
            {
                if (string.IsNullOrEmpty(LabelFormat))
                    return doubleValue.ToString("G4", culture);
                else
                    return doubleValue.ToString(LabelFormat, culture);
            }
        }

        return base.FormatLabel(value, culture);
    }

    /// <summary>
    /// Called when a property changes
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == LogBaseProperty)
        {
            var newBase = change.GetNewValue<double>();
            // A base of 1 or less, NaN or infinity breaks Math.Log; setting the property again
            // raises this handler once more with the valid value.
            if (newBase <= 1 || double.IsNaN(newBase) || double.IsInfinity(newBase))
            {
                SetValue(LogBaseProperty, 10.0); // Reset to default if invalid
            }
        }

        if (change.Property == MinimumProperty || change.Property == MaximumProperty 
            || change.Property == LogBaseProperty || change.Property == MajorStepProperty)
        {
            NotifyAxisChanged();
        }
    }
}
