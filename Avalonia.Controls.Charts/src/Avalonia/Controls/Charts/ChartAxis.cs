using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Controls.Charts;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Base class for chart axes.
/// </summary>
public abstract class ChartAxis : TemplatedControl
{
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<ChartAxis, string?>(nameof(Title));

    public static readonly StyledProperty<string?> LabelFormatProperty =
        AvaloniaProperty.Register<ChartAxis, string?>(nameof(LabelFormat));

    public static readonly StyledProperty<bool> ShowGridLinesProperty =
        AvaloniaProperty.Register<ChartAxis, bool>(nameof(ShowGridLines), true);

    public static readonly StyledProperty<IBrush?> GridLineBrushProperty =
        AvaloniaProperty.Register<ChartAxis, IBrush?>(nameof(GridLineBrush));

    public static readonly StyledProperty<double> GridLineStrokeThicknessProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(GridLineStrokeThickness), 1.0);

    public static readonly StyledProperty<DashStyle?> GridLineDashStyleProperty =
        AvaloniaProperty.Register<ChartAxis, DashStyle?>(nameof(GridLineDashStyle));

    public static readonly StyledProperty<PenLineCap> GridLineCapProperty =
        AvaloniaProperty.Register<ChartAxis, PenLineCap>(nameof(GridLineCap), PenLineCap.Flat);

    public static readonly StyledProperty<PenLineJoin> GridLineJoinProperty =
        AvaloniaProperty.Register<ChartAxis, PenLineJoin>(nameof(GridLineJoin), PenLineJoin.Bevel);

    public static readonly StyledProperty<bool> ShowMinorGridLinesProperty =
        AvaloniaProperty.Register<ChartAxis, bool>(nameof(ShowMinorGridLines), false);

    public static readonly StyledProperty<IBrush?> MinorGridLineBrushProperty =
        AvaloniaProperty.Register<ChartAxis, IBrush?>(nameof(MinorGridLineBrush));

    public static readonly StyledProperty<double> MinorGridLineStrokeThicknessProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(MinorGridLineStrokeThickness), 0.5);

    public static readonly StyledProperty<DashStyle?> MinorGridLineDashStyleProperty =
        AvaloniaProperty.Register<ChartAxis, DashStyle?>(nameof(MinorGridLineDashStyle));

    public static readonly StyledProperty<PenLineCap> MinorGridLineCapProperty =
        AvaloniaProperty.Register<ChartAxis, PenLineCap>(nameof(MinorGridLineCap), PenLineCap.Flat);

    public static readonly StyledProperty<PenLineJoin> MinorGridLineJoinProperty =
        AvaloniaProperty.Register<ChartAxis, PenLineJoin>(nameof(MinorGridLineJoin), PenLineJoin.Bevel);

    /// <summary>
    /// The default of 4 minor ticks means that each gap between major ticks is split into 5 equal
    /// parts.
    /// </summary>
    public static readonly StyledProperty<int> MinorTickCountProperty =
        AvaloniaProperty.Register<ChartAxis, int>(nameof(MinorTickCount), 4);

    public static readonly StyledProperty<LabelFitMode> LabelFitModeProperty =
        AvaloniaProperty.Register<ChartAxis, LabelFitMode>(nameof(LabelFitMode), LabelFitMode.None);

    public static readonly StyledProperty<double> LabelRotationProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(LabelRotation), 0.0);

    public static readonly StyledProperty<double> LabelFontSizeProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(LabelFontSize), 12.0);

    public static readonly StyledProperty<IBrush?> LabelForegroundProperty =
        AvaloniaProperty.Register<ChartAxis, IBrush?>(nameof(LabelForeground));

    public static readonly StyledProperty<double> TitleFontSizeProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(TitleFontSize), 14.0);

    public static readonly StyledProperty<IBrush?> TitleForegroundProperty =
        AvaloniaProperty.Register<ChartAxis, IBrush?>(nameof(TitleForeground));

    public static readonly StyledProperty<bool> ShowAxisLineProperty =
        AvaloniaProperty.Register<ChartAxis, bool>(nameof(ShowAxisLine), true);

    public static readonly StyledProperty<IBrush?> AxisLineStrokeProperty =
        AvaloniaProperty.Register<ChartAxis, IBrush?>(nameof(AxisLineStroke));

    public static readonly StyledProperty<double> AxisLineStrokeThicknessProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(AxisLineStrokeThickness), 1.0);

    public static readonly StyledProperty<DashStyle?> AxisLineDashStyleProperty =
        AvaloniaProperty.Register<ChartAxis, DashStyle?>(nameof(AxisLineDashStyle));

    public static readonly StyledProperty<bool> ShowTickLinesProperty =
        AvaloniaProperty.Register<ChartAxis, bool>(nameof(ShowTickLines), false);

    public static readonly StyledProperty<double> TickLineLengthProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(TickLineLength), 5.0);

    public static readonly StyledProperty<IBrush?> TickLineStrokeProperty =
        AvaloniaProperty.Register<ChartAxis, IBrush?>(nameof(TickLineStroke));

    public static readonly StyledProperty<double> TickLineStrokeThicknessProperty =
        AvaloniaProperty.Register<ChartAxis, double>(nameof(TickLineStrokeThickness), 1.0);

    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<ChartAxis, bool>(nameof(ShowLabels), true);

    private readonly AvaloniaList<ChartPlotBand> _plotBands = new();
    /// <summary>
    /// Reference count per band, because the same band instance can appear in PlotBands more than
    /// once. The handler is attached only once per distinct band and detached only when its last
    /// occurrence leaves, so a band listed twice never raises OnPlotBandPropertyChanged twice per
    /// change.
    /// </summary>
    private readonly Dictionary<ChartPlotBand, int> _plotBandSubscriptions = new();

    /// <summary>
    /// These are the properties whose change raises AxisChanged from OnPropertyChanged. It has the
    /// same members as the AffectsRender list in the static constructor, so a new visual property
    /// should be added to both. If it goes only into AffectsRender, the control redraws but
    /// listeners never hear about it.
    /// </summary>
    private static readonly HashSet<AvaloniaProperty> _axisAffectingProperties = new()
    {
        TitleProperty,
        TitleFontSizeProperty,
        TitleForegroundProperty,
        LabelFormatProperty,
        LabelFontSizeProperty,
        LabelForegroundProperty,
        ShowAxisLineProperty,
        AxisLineStrokeProperty,
        AxisLineStrokeThicknessProperty,
        AxisLineDashStyleProperty,
        ShowTickLinesProperty,
        TickLineLengthProperty,
        TickLineStrokeProperty,
        TickLineStrokeThicknessProperty,
        ShowLabelsProperty,
        ShowGridLinesProperty,
        ShowMinorGridLinesProperty,
        GridLineBrushProperty,
        GridLineStrokeThicknessProperty,
        GridLineDashStyleProperty,
        GridLineCapProperty,
        GridLineJoinProperty,
        MinorGridLineBrushProperty,
        MinorGridLineStrokeThicknessProperty,
        MinorGridLineDashStyleProperty,
        MinorGridLineCapProperty,
        MinorGridLineJoinProperty,
        MinorTickCountProperty,
        LabelFitModeProperty,
        LabelRotationProperty,
        IsVisibleProperty
    };

    static ChartAxis()
    {
        // Makes a change to any of these properties invalidate this control's own rendering.
        // Telling listeners is handled separately through _axisAffectingProperties.
        AffectsRender<ChartAxis>(
            TitleProperty,
            TitleFontSizeProperty,
            TitleForegroundProperty,
            LabelFormatProperty,
            LabelFontSizeProperty,
            LabelForegroundProperty,
            ShowAxisLineProperty,
            AxisLineStrokeProperty,
            AxisLineStrokeThicknessProperty,
            AxisLineDashStyleProperty,
            ShowTickLinesProperty,
            TickLineLengthProperty,
            TickLineStrokeProperty,
            TickLineStrokeThicknessProperty,
            IsVisibleProperty,
            ShowLabelsProperty,
            ShowGridLinesProperty,
            ShowMinorGridLinesProperty,
            GridLineBrushProperty,
            GridLineStrokeThicknessProperty,
            GridLineDashStyleProperty,
            GridLineCapProperty,
            GridLineJoinProperty,
            MinorGridLineBrushProperty,
            MinorGridLineStrokeThicknessProperty,
            MinorGridLineDashStyleProperty,
            MinorGridLineCapProperty,
            MinorGridLineJoinProperty,
            MinorTickCountProperty,
            LabelFitModeProperty,
            LabelRotationProperty);
    }

    protected ChartAxis()
    {
        // Subscribed once for the lifetime of the axis. _plotBands is owned privately and is never
        // replaced, so the handler is never detached.
        _plotBands.CollectionChanged += OnPlotBandsCollectionChanged;
    }

    /// <summary>
    /// Gets or sets the axis title.
    /// </summary>
    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>
    /// Gets or sets the label format string.
    /// </summary>
    public string? LabelFormat
    {
        get => GetValue(LabelFormatProperty);
        set => SetValue(LabelFormatProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether grid lines should be shown for this axis.
    /// </summary>
    public bool ShowGridLines
    {
        get => GetValue(ShowGridLinesProperty);
        set => SetValue(ShowGridLinesProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to draw the major grid lines.
    /// </summary>
    public IBrush? GridLineBrush
    {
        get => GetValue(GridLineBrushProperty);
        set => SetValue(GridLineBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness used to draw the major grid lines.
    /// </summary>
    public double GridLineStrokeThickness
    {
        get => GetValue(GridLineStrokeThicknessProperty);
        set => SetValue(GridLineStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the dash style used to draw the major grid lines. Use null to create a solid line.
    /// </summary>
    public DashStyle? GridLineDashStyle
    {
        get => GetValue(GridLineDashStyleProperty);
        set => SetValue(GridLineDashStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the pen line cap used for the major grid lines.
    /// </summary>
    public PenLineCap GridLineCap
    {
        get => GetValue(GridLineCapProperty);
        set => SetValue(GridLineCapProperty, value);
    }

    /// <summary>
    /// Gets or sets the pen line join used for the major grid lines.
    /// </summary>
    public PenLineJoin GridLineJoin
    {
        get => GetValue(GridLineJoinProperty);
        set => SetValue(GridLineJoinProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether minor grid lines should be drawn for this axis.
    /// </summary>
    public bool ShowMinorGridLines
    {
        get => GetValue(ShowMinorGridLinesProperty);
        set => SetValue(ShowMinorGridLinesProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to draw the minor grid lines.
    /// </summary>
    public IBrush? MinorGridLineBrush
    {
        get => GetValue(MinorGridLineBrushProperty);
        set => SetValue(MinorGridLineBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness used to draw the minor grid lines.
    /// </summary>
    public double MinorGridLineStrokeThickness
    {
        get => GetValue(MinorGridLineStrokeThicknessProperty);
        set => SetValue(MinorGridLineStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the dash style used to draw the minor grid lines. Use null to create a solid line.
    /// </summary>
    public DashStyle? MinorGridLineDashStyle
    {
        get => GetValue(MinorGridLineDashStyleProperty);
        set => SetValue(MinorGridLineDashStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets the pen line cap used for the minor grid lines.
    /// </summary>
    public PenLineCap MinorGridLineCap
    {
        get => GetValue(MinorGridLineCapProperty);
        set => SetValue(MinorGridLineCapProperty, value);
    }

    /// <summary>
    /// Gets or sets the pen line join used for the minor grid lines.
    /// </summary>
    public PenLineJoin MinorGridLineJoin
    {
        get => GetValue(MinorGridLineJoinProperty);
        set => SetValue(MinorGridLineJoinProperty, value);
    }

    /// <summary>
    /// Gets or sets the number of minor ticks between major ticks/grid lines.
    /// </summary>
    public int MinorTickCount
    {
        get => GetValue(MinorTickCountProperty);
        set => SetValue(MinorTickCountProperty, value);
    }

    /// <summary>
    /// Gets or sets how axis labels should be fitted within available space.
    /// </summary>
    public LabelFitMode LabelFitMode
    {
        get => GetValue(LabelFitModeProperty);
        set => SetValue(LabelFitModeProperty, value);
    }

    /// <summary>
    /// Gets or sets the rotation used when <see cref="LabelFitMode"/> is set to CustomRotation.
    /// </summary>
    public double LabelRotation
    {
        get => GetValue(LabelRotationProperty);
        set => SetValue(LabelRotationProperty, value);
    }

    /// <summary>
    /// Gets or sets the font size for axis labels.
    /// </summary>
    public double LabelFontSize
    {
        get => GetValue(LabelFontSizeProperty);
        set => SetValue(LabelFontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to render axis labels.
    /// </summary>
    public IBrush? LabelForeground
    {
        get => GetValue(LabelForegroundProperty);
        set => SetValue(LabelForegroundProperty, value);
    }

    /// <summary>
    /// Gets or sets the font size for the axis title.
    /// </summary>
    public double TitleFontSize
    {
        get => GetValue(TitleFontSizeProperty);
        set => SetValue(TitleFontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to render the axis title.
    /// </summary>
    public IBrush? TitleForeground
    {
        get => GetValue(TitleForegroundProperty);
        set => SetValue(TitleForegroundProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether the main axis line should be rendered.
    /// </summary>
    public bool ShowAxisLine
    {
        get => GetValue(ShowAxisLineProperty);
        set => SetValue(ShowAxisLineProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to render the main axis line.
    /// </summary>
    public IBrush? AxisLineStroke
    {
        get => GetValue(AxisLineStrokeProperty);
        set => SetValue(AxisLineStrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the thickness of the main axis line.
    /// </summary>
    public double AxisLineStrokeThickness
    {
        get => GetValue(AxisLineStrokeThicknessProperty);
        set => SetValue(AxisLineStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the dash style used to render the main axis line.
    /// </summary>
    public DashStyle? AxisLineDashStyle
    {
        get => GetValue(AxisLineDashStyleProperty);
        set => SetValue(AxisLineDashStyleProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether tick lines should be rendered.
    /// </summary>
    public bool ShowTickLines
    {
        get => GetValue(ShowTickLinesProperty);
        set => SetValue(ShowTickLinesProperty, value);
    }

    /// <summary>
    /// Gets or sets the tick line length in pixels.
    /// </summary>
    public double TickLineLength
    {
        get => GetValue(TickLineLengthProperty);
        set => SetValue(TickLineLengthProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used to render tick lines.
    /// </summary>
    public IBrush? TickLineStroke
    {
        get => GetValue(TickLineStrokeProperty);
        set => SetValue(TickLineStrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the tick line thickness.
    /// </summary>
    public double TickLineStrokeThickness
    {
        get => GetValue(TickLineStrokeThicknessProperty);
        set => SetValue(TickLineStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether labels should be shown.
    /// </summary>
    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    /// <summary>
    /// The angle is in degrees. LabelRotation is used only in CustomRotation mode. It is returned
    /// unclamped, so values such as -30 or 400 pass through. Every other mode, including None,
    /// gives 0.
    /// </summary>
    internal double GetRotationAngle()
    {
        return LabelFitMode switch
        {
            LabelFitMode.Rotate45 => 45.0,
            LabelFitMode.Rotate90 => 90.0,
            LabelFitMode.CustomRotation => LabelRotation,
            _ => 0d
        };
    }

    /// <summary>
    /// Gets the plot bands that are rendered on top of the plot area for this axis.
    /// </summary>
    public AvaloniaList<ChartPlotBand> PlotBands => _plotBands;

    /// <summary>
    /// Occurs when any axis property that impacts rendering or layout changes.
    /// </summary>
    public event EventHandler? AxisChanged;

    /// <summary>
    /// Derived axes call this for their own changes that affect rendering or layout but are not in
    /// _axisAffectingProperties.
    /// </summary>
    protected void NotifyAxisChanged()
    {
        AxisChanged?.Invoke(this, EventArgs.Empty);
    }

    private void OnPlotBandsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A Reset event carries no OldItems, so the bands that were removed cannot be unsubscribed
        // one by one. The map is rebuilt from what the list holds now instead.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            RebuildPlotBandSubscriptions();
            InvalidateVisual();
            NotifyAxisChanged();
            return;
        }

        // Old items are unsubscribed before new items are subscribed. For a Replace or Move that
        // involves the same band, the count drops and rises again without the handler being
        // removed.
        if (e.OldItems != null)
        {
            foreach (ChartPlotBand band in e.OldItems)
            {
                UnsubscribePlotBand(band);
            }
        }

        if (e.NewItems != null)
        {
            foreach (ChartPlotBand band in e.NewItems)
            {
                SubscribePlotBand(band);
            }
        }

        // Every add, remove, replace or move both redraws this control and tells listeners,
        // because bands are drawn over the plot area as well as by this axis.
        InvalidateVisual();
        NotifyAxisChanged();
    }

    /// <summary>
    /// Detaches from every band still in the map, then re-subscribes from the current list
    /// contents, so afterwards the counts match the list again.
    /// </summary>
    private void RebuildPlotBandSubscriptions()
    {
        // The keys are copied into a new list first so that the loop never enumerates the
        // dictionary while it is being changed.
        foreach (var band in new List<ChartPlotBand>(_plotBandSubscriptions.Keys))
        {
            band.PropertyChanged -= OnPlotBandPropertyChanged;
        }

        _plotBandSubscriptions.Clear();

        foreach (var band in _plotBands)
        {
            SubscribePlotBand(band);
        }
    }

    /// <summary>
    /// The first occurrence of a band stores a count of 1 and attaches the handler. Later
    /// occurrences only bump the count. For example, adding the same band three times gives a count
    /// of 3 and one handler.
    /// </summary>
    private void SubscribePlotBand(ChartPlotBand band)
    {
        if (_plotBandSubscriptions.TryGetValue(band, out var count))
        {
            _plotBandSubscriptions[band] = count + 1;
            return;
        }

        _plotBandSubscriptions[band] = 1;
        band.PropertyChanged += OnPlotBandPropertyChanged;
    }

    private void UnsubscribePlotBand(ChartPlotBand band)
    {
        // A band with no entry was never subscribed, for instance after a Reset has rebuilt the
        // map, so removing it has nothing to undo.
        if (!_plotBandSubscriptions.TryGetValue(band, out var count))
        {
            return;
        }

        // Detach only when the last occurrence goes. With a count of 3, two removals leave a count
        // of 1 and the handler stays attached, and the third removal deletes the entry and
        // detaches it.
        if (count == 1)
        {
            _plotBandSubscriptions.Remove(band);
            band.PropertyChanged -= OnPlotBandPropertyChanged;
            return;
        }

        _plotBandSubscriptions[band] = count - 1;
    }

    /// <summary>
    /// Any property change on a subscribed band counts as an axis change. The event does not say
    /// which property changed, so everything is redrawn.
    /// </summary>
    private void OnPlotBandPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        InvalidateVisual();
        NotifyAxisChanged();
    }

    /// <summary>
    /// The base call comes first so the styled property system has finished applying the change
    /// before listeners are notified. Properties outside the set, including those added by derived
    /// axes, do not raise AxisChanged here.
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (_axisAffectingProperties.Contains(change.Property))
        {
            NotifyAxisChanged();
        }
    }

    /// <summary>
    /// Formats a value for display on the axis using the configured LabelFormat.
    /// </summary>
    /// <param name="value">The value to format.</param>
    /// <returns>The formatted string representation of the value.</returns>
    public virtual string FormatLabel(object? value)
    {
        // Uses the current UI thread culture, so decimal and group separators follow the user's
        // settings unless a culture is passed in.
        return FormatLabel(value, CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// Formats a value for display on the axis using the configured LabelFormat with culture-specific formatting.
    /// </summary>
    /// <param name="value">The value to format.</param>
    /// <param name="culture">The culture to use for formatting.</param>
    /// <returns>The formatted string representation of the value.</returns>
    public virtual string FormatLabel(object? value, CultureInfo culture)
    {
        if (value == null)
        {
            return string.Empty;
        }

        // If no format string is specified, return the value as string
        if (string.IsNullOrEmpty(LabelFormat))
        {
            // ToString may return null for some types. Callers always get a non-null string.
            return value.ToString() ?? string.Empty;
        }

        // If the format contains {0}, use standard composite formatting
        if (LabelFormat.Contains("{0"))
        {
            try
            {
                // A badly formed composite string, such as an unclosed brace, throws
                // FormatException. Catching it keeps one bad pattern from breaking the whole axis
                // render, and the raw value is shown instead.
                return string.Format(culture, LabelFormat, value);
            }
            catch (FormatException)
            {
                // If standard formatting fails, fall back to value.ToString()
                return value.ToString() ?? string.Empty;
            }
        }

        // Otherwise, try to use the format string directly with value's ToString
        if (value is IFormattable formattable)
        {
            return formattable.ToString(LabelFormat, culture);
        }

        // Fall back to standard ToString
        return value.ToString() ?? string.Empty;
    }
}
