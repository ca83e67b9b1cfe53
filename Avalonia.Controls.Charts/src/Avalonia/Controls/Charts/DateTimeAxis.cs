/*
 * Defines a chart axis for DateTime values whose range, major step, step unit, alignment flags and
 * label format are styled properties; changing any of them both invalidates rendering and raises
 * an axis-changed notification. Labels use DateFormat when it is set, otherwise a pattern chosen
 * by the step unit. AddMajorSteps advances a date by a scaled major step and clamps to the
 * DateTime limits on overflow. AlignToMajorStep rounds a date forward to a step boundary when
 * alignment is enabled, using raw tick arithmetic for fixed-length units and calendar arithmetic
 * for months and years.
 */
using System;
using System.Globalization;
using Avalonia;

namespace Avalonia.Controls.Charts;

/// <summary>
/// An axis displaying DateTime values
/// </summary>
public class DateTimeAxis : ChartAxis
{
    /// <summary>
    /// The property fields are assigned here rather than inline, so every registration must come
    /// before the AffectsRender call that reads them.
    /// </summary>
    static DateTimeAxis()
    {
        MinimumProperty = AvaloniaProperty.Register<DateTimeAxis, DateTime?>(nameof(Minimum), null);
        MaximumProperty = AvaloniaProperty.Register<DateTimeAxis, DateTime?>(nameof(Maximum), null);
        MajorStepProperty = AvaloniaProperty.Register<DateTimeAxis, double>(nameof(MajorStep), 1.0);
        MajorStepUnitProperty = AvaloniaProperty.Register<DateTimeAxis, DateTimeUnit>(nameof(MajorStepUnit), DateTimeUnit.Day);
        AlignMajorTicksToStepProperty = AvaloniaProperty.Register<DateTimeAxis, bool>(nameof(AlignMajorTicksToStep), false);
        ShowRangeEndTickProperty = AvaloniaProperty.Register<DateTimeAxis, bool>(nameof(ShowRangeEndTick), true);
        DateFormatProperty = AvaloniaProperty.Register<DateTimeAxis, string?>(nameof(DateFormat));

        // AffectsRender only invalidates the visual; OnPropertyChanged separately tells listeners
        // that the axis itself changed.
        AffectsRender<DateTimeAxis>(MinimumProperty, MaximumProperty, MajorStepProperty,
            MajorStepUnitProperty, AlignMajorTicksToStepProperty, ShowRangeEndTickProperty, DateFormatProperty);
    }

    public static readonly StyledProperty<DateTime?> MinimumProperty;
    /// <summary>
    /// Gets or sets the minimum value
    /// </summary>
    public DateTime? Minimum
    {
        get => GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }
    
    public static readonly StyledProperty<DateTime?> MaximumProperty;
    /// <summary>
    /// Gets or sets the maximum value
    /// </summary>
    public DateTime? Maximum
    {
        get => GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public static readonly StyledProperty<double> MajorStepProperty;
    /// <summary>
    /// Gets or sets the value of a major step
    /// </summary>
    public double MajorStep
    {
        get => GetValue(MajorStepProperty);
        set => SetValue(MajorStepProperty, value);
    }

    public static readonly StyledProperty<DateTimeUnit> MajorStepUnitProperty;
    /// <summary>
    /// Gets or sets the time unit of the <see cref="MajorStep"/> property
    /// </summary>
    public DateTimeUnit MajorStepUnit
    {
        get => GetValue(MajorStepUnitProperty);
        set => SetValue(MajorStepUnitProperty, value);
    }

    public static readonly StyledProperty<bool> AlignMajorTicksToStepProperty;
    /// <summary>
    /// Gets or sets whether generated major ticks should align to <see cref="MajorStep"/>.
    /// </summary>
    public bool AlignMajorTicksToStep
    {
        get => GetValue(AlignMajorTicksToStepProperty);
        set => SetValue(AlignMajorTicksToStepProperty, value);
    }

    public static readonly StyledProperty<bool> ShowRangeEndTickProperty;
    /// <summary>
    /// Gets or sets whether generated major ticks always include the effective from/to endpoints.
    /// </summary>
    public bool ShowRangeEndTick
    {
        get => GetValue(ShowRangeEndTickProperty);
        set => SetValue(ShowRangeEndTickProperty, value);
    }

    public static readonly StyledProperty<string?> DateFormatProperty;
    /// <summary>
    /// Gets or sets the DateTime format to display in labels
    /// </summary>
    public string? DateFormat
    {
        get => GetValue(DateFormatProperty);
        set => SetValue(DateFormatProperty, value);
    }

    public override string? FormatLabel(object? value) => FormatLabel(value, CultureInfo.CurrentCulture);

    public override string? FormatLabel(object? value, CultureInfo culture)
    {
        if (value is DateTime dateTime)
        {
            // A null or empty DateFormat falls through to the unit-based defaults, and values that
            // are not DateTime are handled by the base class.
            if (!string.IsNullOrEmpty(DateFormat))
            {
                return dateTime.ToString(DateFormat, culture);
            }

            // Default formats based on the major step unit
            return MajorStepUnit switch
            {
                DateTimeUnit.Second => dateTime.ToString("HH:mm:ss", culture),
                DateTimeUnit.Minute => dateTime.ToString("HH:mm", culture),
                DateTimeUnit.Hour => dateTime.ToString("HH:mm", culture),
                DateTimeUnit.Day => dateTime.ToString("MMM dd", culture),
                DateTimeUnit.Week => dateTime.ToString("MMM dd", culture),
                DateTimeUnit.Month => dateTime.ToString("MMM yyyy", culture),
                DateTimeUnit.Year => dateTime.ToString("yyyy", culture),
                _ => dateTime.ToString("g", culture)
            };
        }

        return base.FormatLabel(value, culture);
    }

    /// <summary>
    /// The multiplier scales the step before it is applied. For example, MajorStep 2 with unit Day
    /// and multiplier 3 adds 6 days, while Week multiplies the day count by 7. Month and Year steps
    /// are whole numbers taken from RoundToInt32, so a step of 0.4 months still advances by one
    /// month.
    /// </summary>
    internal DateTime AddMajorSteps(DateTime value, double multiplier = 1.0)
    {
        double stepValue = MajorStep * multiplier;

        try
        {
            return MajorStepUnit switch
            {
                DateTimeUnit.Second => value.AddSeconds(stepValue),
                DateTimeUnit.Minute => value.AddMinutes(stepValue),
                DateTimeUnit.Hour => value.AddHours(stepValue),
                DateTimeUnit.Day => value.AddDays(stepValue),
                DateTimeUnit.Week => value.AddDays(stepValue * 7),
                DateTimeUnit.Month => value.AddMonths(RoundToInt32(stepValue)),
                DateTimeUnit.Year => value.AddYears(RoundToInt32(stepValue)),
                _ => value.AddDays(stepValue)
            };
        }
        catch (ArgumentOutOfRangeException)
        {
            // Clamp values outside supported DateTime range.
            return stepValue < 0 ? DateTime.MinValue : DateTime.MaxValue;
        }
    }

    /// <summary>
    /// The value is returned unchanged when alignment is off or when the scaled step is NaN,
    /// infinite, zero or negative; otherwise the value is moved forward to a boundary and never
    /// backward.
    /// </summary>
    internal DateTime AlignToMajorStep(DateTime value, double multiplier = 1.0)
    {
        if (!AlignMajorTicksToStep)
        {
            return value;
        }

        double stepValue = MajorStep * multiplier;
        if (!double.IsFinite(stepValue) || stepValue <= 0)
        {
            return value;
        }

        try
        {
            return MajorStepUnit switch
            {
                DateTimeUnit.Second => AlignToTicks(value, TimeSpan.FromSeconds(stepValue).Ticks),
                DateTimeUnit.Minute => AlignToTicks(value, TimeSpan.FromMinutes(stepValue).Ticks),
                DateTimeUnit.Hour => AlignToTicks(value, TimeSpan.FromHours(stepValue).Ticks),
                DateTimeUnit.Day => AlignToTicks(value, TimeSpan.FromDays(stepValue).Ticks),
                DateTimeUnit.Week => AlignToTicks(value, TimeSpan.FromDays(stepValue * 7).Ticks),
                DateTimeUnit.Month => AlignToMonthStep(value, RoundToInt32(stepValue)),
                DateTimeUnit.Year => AlignToYearStep(value, RoundToInt32(stepValue)),
                _ => value
            };
        }
        catch (ArgumentOutOfRangeException)
        {
            // An out-of-range error while aligning leaves the input date as it was instead of
            // clamping it.
            return value;
        }
    }

    /// <summary>
    /// Boundaries are multiples of stepTicks counted from tick 0. For example, with a one-hour step
    /// a value at 10:20 has a remainder of 20 minutes, so forwardDelta is 40 minutes and the result
    /// is 11:00 with the same Kind.
    /// </summary>
    private DateTime AlignToTicks(DateTime value, long stepTicks)
    {
        if (stepTicks <= 0)
        {
            return value;
        }

        long remainder = value.Ticks % stepTicks;
        if (remainder == 0)
        {
            return value;
        }

        long forwardDelta = stepTicks - remainder;
        // The check runs before the addition, so the tick sum can never go past DateTime.MaxValue;
        // when it would, the result saturates at that value.
        if (DateTime.MaxValue.Ticks - value.Ticks < forwardDelta)
        {
            return DateTime.MaxValue;
        }

        return new DateTime(value.Ticks + forwardDelta, value.Kind);
    }

    /// <summary>
    /// Months are numbered as year*12 + (month-1). For example, with a step of 3, 15 May 2024 gives
    /// index 24292, remainder 1 and aligned index 24294, which produces 1 July 2024.
    /// </summary>
    private DateTime AlignToMonthStep(DateTime value, int stepMonths)
    {
        // A negative step uses its magnitude, and a zero step becomes 1.
        stepMonths = Math.Max(1, Math.Abs(stepMonths));

        int monthIndex = (value.Year * 12) + (value.Month - 1);
        int remainder = monthIndex % stepMonths;
        // A value is kept only when it is on a boundary month and also at midnight on the first
        // day of that month.
        if (remainder == 0 && value.Day == 1 && value.TimeOfDay == TimeSpan.Zero)
        {
            return value;
        }

        // A boundary month keeps its index. Any other month moves forward by the distance to the
        // next multiple of the step.
        int alignedMonthIndex = remainder == 0 ? monthIndex : monthIndex + (stepMonths - remainder);
        int year = alignedMonthIndex / 12;
        int month = (alignedMonthIndex % 12) + 1;

        // Years past the DateTime range saturate at MaxValue instead of letting the constructor
        // throw.
        if (year > DateTime.MaxValue.Year)
        {
            return DateTime.MaxValue;
        }

        return new DateTime(year, month, 1, 0, 0, 0, value.Kind);
    }

    /// <summary>
    /// Year boundaries are counted from year 1. With a step of 5 they fall on 2021, 2026 and so on,
    /// so 10 March 2023 gives remainder 2 and aligns to 1 January 2026.
    /// </summary>
    private DateTime AlignToYearStep(DateTime value, int stepYears)
    {
        stepYears = Math.Max(1, Math.Abs(stepYears));

        int remainder = (value.Year - 1) % stepYears;
        if (remainder == 0 && value.Month == 1 && value.Day == 1 && value.TimeOfDay == TimeSpan.Zero)
        {
            return value;
        }

        int alignedYear = remainder == 0 ? value.Year : value.Year + (stepYears - remainder);
        if (alignedYear > DateTime.MaxValue.Year)
        {
            return DateTime.MaxValue;
        }

        return new DateTime(alignedYear, 1, 1, 0, 0, 0, value.Kind);
    }

    /// <summary>
    /// Converts a fractional month or year step into a nonzero whole count. NaN and infinity give
    /// 1, and values beyond the Int32 range are clamped to it. Midpoints round away from zero, so
    /// 2.5 becomes 3. Results that would be 0 become 1 or -1 by sign, so 0.4 becomes 1 and -0.3
    /// becomes -1, which means a step never stalls on the same date.
    /// </summary>
    private static int RoundToInt32(double value)
    {
        if (!double.IsFinite(value))
        {
            return 1;
        }

        if (value >= int.MaxValue)
        {
            return int.MaxValue;
        }

        if (value <= int.MinValue)
        {
            return int.MinValue;
        }

        int rounded = (int)Math.Round(value, MidpointRounding.AwayFromZero);
        if (rounded == 0)
        {
            return value < 0 ? -1 : 1;
        }

        return rounded;
    }

    /// <summary>
    /// Called when a property changes
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        // The base class is called first. Only this axis's own properties raise NotifyAxisChanged
        // here.
        if (change.Property == MinimumProperty || change.Property == MaximumProperty 
            || change.Property == MajorStepProperty || change.Property == MajorStepUnitProperty
            || change.Property == AlignMajorTicksToStepProperty || change.Property == ShowRangeEndTickProperty
            || change.Property == DateFormatProperty)
        {
            NotifyAxisChanged();
        }
    }
}
