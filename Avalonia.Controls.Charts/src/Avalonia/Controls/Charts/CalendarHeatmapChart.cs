/*
 * Draws a calendar heatmap: one rounded square per day, laid out in week columns and weekday rows,
 * and colored by that day's summed value relative to the largest daily sum. Items from ItemsSource
 * are read through DatePath and ValuePath getters, which are cached per item type, in
 * GetDateValuePairs. BuildDataDictionary groups them by day into _cache, and Render rebuilds that
 * cache lazily whenever _areDataPointsDirty is set. Property and collection changes go through
 * InvalidateData. Render then lays out the grid ending at CurrentDate, draws the labels and cells,
 * records hit regions and finally draws a five-swatch legend.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Automation.Peers;
using AutomationPeer = Avalonia.Automation.Peers.AutomationPeer;
using Avalonia;

namespace Avalonia.Controls.Charts;
public class CalendarHeatmapChart : HighlightableChartBase
{
    /// <summary>
    /// Color for empty cells when the theme variant is Dark and EmptyCellBrush has not been set.
    /// </summary>
    private static readonly Color DarkCellColor = Color.FromRgb(45, 45, 45);
    /// <summary>
    /// Indexed by grid row, and row 0 is Sunday because the grid always starts on a Sunday; empty
    /// entries are skipped, so only the Mon, Wed and Fri rows get labels.
    /// </summary>
    private static readonly string[] DayLabels = { "", "Mon", "", "Wed", "", "Fri", "" };
    /// <summary>
    /// Any enumerable of items; null items are skipped while the data is gathered.
    /// </summary>
    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, System.Collections.IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Path read as a DateTime from each item; a null path is passed to the getter factory as an
    /// empty string.
    /// </summary>
    public static readonly StyledProperty<string?> DatePathProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, string?>(nameof(DatePath));

    /// <summary>
    /// Path read as a double from each item; values for the same calendar day are summed.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, string?>(nameof(ValuePath));

    /// <summary>
    /// Side length of a cell, excluding the gap; the day labels also use it to center text
    /// vertically on each row.
    /// </summary>
    public static readonly StyledProperty<double> CellSizeProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, double>(nameof(CellSize), 12);

    /// <summary>
    /// Spacing between cells; one gap is subtracted from the grid totals because no gap follows the
    /// last column or row.
    /// </summary>
    public static readonly StyledProperty<double> CellGapProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, double>(nameof(CellGap), 2);

    /// <summary>
    /// Default five-step palette, ordered from empty through low, medium and high to max.
    /// </summary>
    private static readonly Color DefaultEmptyColor = Color.Parse("#EBEDF0");
    private static readonly Color DefaultLowColor = Color.Parse("#9BE9A8");
    private static readonly Color DefaultMediumColor = Color.Parse("#40C463");
    private static readonly Color DefaultHighColor = Color.Parse("#30A14E");
    private static readonly Color DefaultMaxColor = Color.Parse("#216E39");

    /// <summary>
    /// When set, this brush overrides the theme-dependent empty color.
    /// </summary>
    public static readonly StyledProperty<IBrush?> EmptyCellBrushProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, IBrush?>(nameof(EmptyCellBrush));

    /// <summary>
    /// Cells are painted with a cached solid brush built from the color taken from this brush, or
    /// from DefaultLowColor.
    /// </summary>
    public static readonly StyledProperty<IBrush?> LowBrushProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, IBrush?>(nameof(LowBrush));

    public static readonly StyledProperty<IBrush?> MediumBrushProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, IBrush?>(nameof(MediumBrush));

    public static readonly StyledProperty<IBrush?> HighBrushProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, IBrush?>(nameof(HighBrush));

    public static readonly StyledProperty<IBrush?> MaxBrushProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, IBrush?>(nameof(MaxBrush));

    public static readonly StyledProperty<bool> ShowMonthLabelsProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, bool>(nameof(ShowMonthLabels), true);

    public static readonly StyledProperty<bool> ShowDayLabelsProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, bool>(nameof(ShowDayLabels), true);

    /// <summary>
    /// Number of weeks back from CurrentDate; because the start date is pushed back to Sunday, the
    /// grid has WeeksToShow + 1 columns, for example 53 at the default of 52.
    /// </summary>
    public static readonly StyledProperty<int> WeeksToShowProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, int>(nameof(WeeksToShow), 52);

    /// <summary>
    /// Month labels use this size, and day labels use one point less.
    /// </summary>
    public static readonly StyledProperty<double> LabelFontSizeProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, double>(nameof(LabelFontSize), 10);

    /// <summary>
    /// Last day shown in the grid; when null, CurrentDate falls back to today.
    /// </summary>
    public static readonly StyledProperty<DateTime?> ReferenceDateProperty =
        AvaloniaProperty.Register<CalendarHeatmapChart, DateTime?>(nameof(ReferenceDate));

    /// <summary>
    /// Starts true so the first Render builds the cache.
    /// </summary>
    private bool _areDataPointsDirty = true;
    /// <summary>
    /// Maps each day at midnight to the sum of its values; Render looks up cells with midnight
    /// dates built from ticks so that the keys match.
    /// </summary>
    private System.Collections.Generic.Dictionary<DateTime, double>? _cache;
    /// <summary>
    /// Largest daily sum, and never zero, so that dividing by it in Render is always defined.
    /// </summary>
    private double _maxValue = 1;
    /// <summary>
    /// Getters cached together with _cachedItemsSourceType; they are rebuilt when the item type
    /// changes and cleared by InvalidateData.
    /// </summary>
    private Func<object, DateTime>? _datePathExtractor;
    private Func<object, double>? _valuePathExtractor;
    private Type? _cachedItemsSourceType;

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? DatePath
    {
        get => GetValue(DatePathProperty);
        set => SetValue(DatePathProperty, value);
    }

    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public double CellSize
    {
        get => GetValue(CellSizeProperty);
        set => SetValue(CellSizeProperty, value);
    }

    public double CellGap
    {
        get => GetValue(CellGapProperty);
        set => SetValue(CellGapProperty, value);
    }

    public IBrush? EmptyCellBrush
    {
        get => GetValue(EmptyCellBrushProperty);
        set => SetValue(EmptyCellBrushProperty, value);
    }

    public IBrush? LowBrush
    {
        get => GetValue(LowBrushProperty);
        set => SetValue(LowBrushProperty, value);
    }

    public IBrush? MediumBrush
    {
        get => GetValue(MediumBrushProperty);
        set => SetValue(MediumBrushProperty, value);
    }

    public IBrush? HighBrush
    {
        get => GetValue(HighBrushProperty);
        set => SetValue(HighBrushProperty, value);
    }

    public IBrush? MaxBrush
    {
        get => GetValue(MaxBrushProperty);
        set => SetValue(MaxBrushProperty, value);
    }

    public bool ShowMonthLabels
    {
        get => GetValue(ShowMonthLabelsProperty);
        set => SetValue(ShowMonthLabelsProperty, value);
    }

    public bool ShowDayLabels
    {
        get => GetValue(ShowDayLabelsProperty);
        set => SetValue(ShowDayLabelsProperty, value);
    }

    public int WeeksToShow
    {
        get => GetValue(WeeksToShowProperty);
        set => SetValue(WeeksToShowProperty, value);
    }

    public double LabelFontSize
    {
        get => GetValue(LabelFontSizeProperty);
        set => SetValue(LabelFontSizeProperty, value);
    }

    public DateTime? ReferenceDate
    {
        get => GetValue(ReferenceDateProperty);
        set => SetValue(ReferenceDateProperty, value);
    }

    /// <summary>
    /// Virtual so that derived types can pin the end of the grid; otherwise it is ReferenceDate, or
    /// DateTime.Today when that is null.
    /// </summary>
    protected virtual DateTime CurrentDate => ReferenceDate ?? DateTime.Today;

    /// <summary>
    /// Makes every public property trigger a re-render, and wires up data invalidation for the
    /// source and the paths.
    /// </summary>
    static CalendarHeatmapChart()
    {
        DisableLegendVisibilityToggling<CalendarHeatmapChart>();
        AffectsRender<CalendarHeatmapChart>(
            ItemsSourceProperty,
            DatePathProperty,
            ValuePathProperty,
            CellSizeProperty,
            CellGapProperty,
            EmptyCellBrushProperty,
            LowBrushProperty,
            MediumBrushProperty,
            HighBrushProperty,
            MaxBrushProperty,
            ShowMonthLabelsProperty,
            ShowDayLabelsProperty,
            WeeksToShowProperty,
            LabelFontSizeProperty,
            ReferenceDateProperty);

        ItemsSourceProperty.Changed.AddClassHandler<CalendarHeatmapChart>((x, e) =>
        {
            x.OnItemsSourceChanged(e);
        });

        // A path change only needs the cache marked dirty, because AffectsRender already schedules
        // the redraw.
        DatePathProperty.Changed.AddClassHandler<CalendarHeatmapChart>((x, _) => x.InvalidateData());
        ValuePathProperty.Changed.AddClassHandler<CalendarHeatmapChart>((x, _) => x.InvalidateData());
    }

    /// <summary>
    /// Moves the collection-changed handler from the old source to the new one, marks the data
    /// dirty and restarts the entry animation.
    /// </summary>
    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
        InvalidateData();
        ReplayAnimation();
    }

    /// <summary>
    /// Mutating the collection leaves the ItemsSource property unchanged, so AffectsRender does not
    /// fire and InvalidateVisual must be called here.
    /// </summary>
    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateData();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Re-subscribes to the current source with no old value, then invalidates, because the items
    /// may have changed while the subscription was detached.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        InvalidateData();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Unsubscribes before the base detaches, mirroring the order used in the attach override.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new CalendarHeatmapChartAutomationPeer(this);
    }

    /// <summary>
    /// Order: title, plot area, lazy data rebuild, grid layout, month and day labels, cells with
    /// hit regions, then legend.
    /// </summary>
    public override void Render(DrawingContext context)
    {
        using var renderSession = BeginRenderDiagnosticsScope(context);
        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);
        Rect bounds = new Rect(Bounds.Size);
        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }
        // Fixed space reserved above the grid for month labels and to its left for day labels; it
        // is zero when those labels are hidden.
        int monthLabelHeight = ShowMonthLabels ? 20 : 0;
        int dayLabelWidth = ShowDayLabels ? 30 : 0;

        // Draw title separately
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        Rect plotBounds = GetPlotBoundsWithTitleAndLegend(bounds, out var legendBounds);
        if (plotBounds.Width <= 0 || plotBounds.Height <= 0)
        {
            return;
        }

        // Hit regions are rebuilt on every render, one per cell, but only when the chart is
        // interactive.
        HitRegions.Clear();

        // Build data dictionary if needed
        if (_areDataPointsDirty || _cache == null)
        {
            // The flag is cleared only after a successful rebuild, so the next Render reuses
            // _cache until InvalidateData runs.
            BuildDataDictionary();
            _areDataPointsDirty = false;
        }


        var data = _cache!;
        double maxVal = _maxValue;
        DateTime endDate = CurrentDate;
        // Example: with WeeksToShow 1 and a Wednesday end date, the start date is the previous
        // Wednesday, and the loop below moves it back three days to a Sunday.
        DateTime startDate = endDate.AddDays(-7 * WeeksToShow);
        // Adjust to start from Sunday
        while (startDate.DayOfWeek != DayOfWeek.Sunday)
        {
            startDate = startDate.AddDays(-1);
        }
        Typeface typeface = CachedTypeface;
        IBrush labelBrush = LabelForeground ?? GetEffectiveLabelForeground();
        double baseEffectiveCellSize = CellSize + CellGap;
        bool hasHitRegions = IsInteractive();

        // Apply highlight to empty cell and all data point brushes
        bool applyHighlight = IsHighlightEnabled && IsHighlightActive;
        // The five cell brushes are resolved once per render rather than once per cell.
        SolidColorBrush emptyCellBrush = SolidBrushCache.GetSolidBrush(GetEmptyColor(), 1);
        SolidColorBrush lowCellBrush = SolidBrushCache.GetSolidBrush(GetColorOrDefault(LowBrush, DefaultLowColor), 1);
        SolidColorBrush mediumCellBrush = SolidBrushCache.GetSolidBrush(GetColorOrDefault(MediumBrush, DefaultMediumColor), 1);
        SolidColorBrush highCellBrush = SolidBrushCache.GetSolidBrush(GetColorOrDefault(HighBrush, DefaultHighColor), 1);
        SolidColorBrush maxCellBrush = SolidBrushCache.GetSolidBrush(GetColorOrDefault(MaxBrush, DefaultMaxColor), 1);

        // Calculate total grid dimensions
        double totalWeeks = (int)Math.Floor((endDate - startDate).TotalDays / 7) + 1;
        // Example: 53 columns with CellSize 12 and CellGap 2 give 53 × 14 − 2 = 740 wide and 7 ×
        // 14 − 2 = 96 tall.
        double totalWidth = totalWeeks * baseEffectiveCellSize - CellGap;
        double totalHeight = 7 * baseEffectiveCellSize - CellGap;

        // Calculate content dimensions including labels
        double contentWidth = dayLabelWidth + totalWidth;
        double contentHeight = monthLabelHeight + totalHeight;

        // Center the entire content (calendar + labels) in the plot area
        double startX = plotBounds.X + Math.Max(0, (plotBounds.Width - contentWidth) / 2);
        double startY = plotBounds.Y + Math.Max(0, (plotBounds.Height - contentHeight) / 2);

        // Adjust effective cell size if content is too large
        double effectiveCellSize = baseEffectiveCellSize;
        // Only the width is fitted, and height overflow is not scaled. The scale applies to the
        // cell-plus-gap pitch. Example: 400 of plot width minus 30 for labels gives 370 / 740 =
        // 0.5, so the pitch becomes 7 and the drawn cell 7 − 2 = 5.
        if (contentWidth > plotBounds.Width)
        {
            // Need to scale down to fit
            double availableWidth = plotBounds.Width - dayLabelWidth;
            double scale = Math.Max(0, availableWidth / totalWidth);
            effectiveCellSize = baseEffectiveCellSize * scale;
            startX = plotBounds.X; // Align to left edge
        }

        // Calculate grid position (where calendar cells start)
        double gridX = startX + dayLabelWidth;
        double gridY = startY + monthLabelHeight;

        // Draw month labels at top (positioned above the grid, accounting for title)
        if (ShowMonthLabels)
        {
            // Walks one week at a time from the Sunday start, and labels each column whose Sunday
            // falls in a new month; the first column is always labeled.
            DateTime current = startDate;
            int lastMonth = -1;
            int weekIndex = 0;
            while (current <= endDate)
            {
                if (current.Month != lastMonth)
                {
                    lastMonth = current.Month;
                    // Uses the current culture's abbreviated month name.
                    string monthName = current.ToString("MMM");
                    var monthText = FormattedTextCache.GetFormattedText(
                        monthName,
                        LabelFontSize,
                        labelBrush,
                        typeface);
                    double xPos = gridX + weekIndex * effectiveCellSize;
                    // Only draw if it fits within bounds
                    if (xPos + monthText.Width <= plotBounds.Right)
                    {
                        context.DrawText(monthText, new Point(xPos, startY));
                    }
                }
                current = current.AddDays(7);
                weekIndex++;
            }
        }

        // Draw day labels on left (only Mon, Wed, Fri for space)
        if (ShowDayLabels)
        {
            for (int day = 0; day < 7; day++)
            {
                if (!string.IsNullOrEmpty(DayLabels[day]))
                {
                    var dayText = FormattedTextCache.GetFormattedText(
                        DayLabels[day],
                        LabelFontSize - 1,
                        labelBrush,
                        typeface);
                    // Centers the text on the row using the unscaled CellSize, so labels may drift
                    // off the rows when the width scaling shrinks the cells.
                    double yPos = gridY + day * effectiveCellSize + (CellSize - dayText.Height) / 2;
                    context.DrawText(dayText, new Point(startX, yPos));
                }
            }
        }

        // Draw heatmap cells
        double actualCellSize = effectiveCellSize - CellGap;

        // Calculate end date considering partial weeks
        int totalDays = (int)(endDate.Date - startDate.Date).TotalDays;
        long startTicks = startDate.Date.Ticks;

        for (int dayOffset = 0; dayOffset <= totalDays; dayOffset++)
        {
            // Builds each date from the start date's midnight ticks, which matches the midnight
            // keys created by BuildDataDictionary.
            DateTime date = new DateTime(startTicks + dayOffset * TimeSpan.TicksPerDay);
            int dow = dayOffset % 7;
            int week = dayOffset / 7;

            double x = gridX + week * effectiveCellSize;
            double y = gridY + dow * effectiveCellSize;
            bool hasValue = data.TryGetValue(date, out double value);
            // Only positive sums get a color, and a day with no entry or a sum of zero or less is
            // drawn as empty. Example: with a maximum of 8, a value of 3 normalizes to 0.375,
            // which selects the medium brush.
            IBrush cellBrush = hasValue && value > 0
                ? GetCellBrushForValue(value / maxVal, emptyCellBrush, lowCellBrush, mediumCellBrush, highCellBrush, maxCellBrush)
                : emptyCellBrush;

            // Apply cell size animation by scaling the drawn rect around the cell's
            // center; the nominal cell footprint stays fixed so neighbours don't jitter.
            double drawnSize = actualCellSize * AnimationProgress;
            double inset = (actualCellSize - drawnSize) / 2.0;
            // Shrinks the square about its center as AnimationProgress goes from 0 to 1.
            Rect cellRect = new Rect(x + inset, y + inset, drawnSize, drawnSize);

            if (applyHighlight)
            {
                // Uses dayOffset as the data point index, the same index given to the cell's hit
                // region.
                cellBrush = GetHighlightBrush(cellBrush, this, dayOffset);
            }
            // The corner radius grows with the animation, reaching 2 at full progress.
            context.DrawRectangle(cellBrush, null, cellRect, 2 * AnimationProgress, 2 * AnimationProgress);
            if (hasHitRegions)
            {
                // The label is the date in the current culture's short date pattern, and days with
                // no data report a value of 0.
                HitRegions.Add(new DataPointHitRegion(cellRect, this, dayOffset, date.ToString("d"),
                    hasValue ? value : 0, null, null));
            }
        }

        // Draw legend
        if (legendBounds.Width > 0 && legendBounds.Height > 0)
        {
            DrawLegendContent(context, legendBounds);
        }
    }

    /// <summary>
    /// Returns the same color steps as GetCellBrushForValue, using identical thresholds.
    /// </summary>
    private Color GetCellColorForValue(double normalizedValue)
    {
        if (normalizedValue <= 0)
        {
            return GetEmptyColor();
        }

        if (normalizedValue < 0.25)
        {
            return GetColorOrDefault(LowBrush, DefaultLowColor);
        }

        if (normalizedValue < 0.5)
        {
            return GetColorOrDefault(MediumBrush, DefaultMediumColor);
        }

        if (normalizedValue < 0.75)
        {
            return GetColorOrDefault(HighBrush, DefaultHighColor);
        }

        return GetColorOrDefault(MaxBrush, DefaultMaxColor);
    }

    /// <summary>
    /// Thresholds: zero or less gives empty, below 0.25 low, below 0.5 medium, below 0.75 high, and
    /// anything else max. The busiest day normalizes to 1.0 and so always gets the max brush.
    /// </summary>
    private static IBrush GetCellBrushForValue(
        double normalizedValue,
        IBrush emptyBrush,
        IBrush lowBrush,
        IBrush mediumBrush,
        IBrush highBrush,
        IBrush maxBrush)
    {
        if (normalizedValue <= 0)
        {
            return emptyBrush;
        }

        if (normalizedValue < 0.25)
        {
            return lowBrush;
        }

        if (normalizedValue < 0.5)
        {
            return mediumBrush;
        }

        if (normalizedValue < 0.75)
        {
            return highBrush;
        }

        return maxBrush;
    }

    private static Color GetColorOrDefault(IBrush? brush, Color fallback)
    {
        // Resolves the brush to a color, using fallback when no color is obtained from the brush.
        return SolidBrushCache.GetEffectiveColor(brush, fallback);
    }

    /// <summary>
    /// An explicitly set EmptyCellBrush takes priority; otherwise the theme variant chooses between
    /// the dark and light empty colors.
    /// </summary>
    private Color GetEmptyColor()
    {
        if (IsSet(EmptyCellBrushProperty))
        {
            return GetColorOrDefault(EmptyCellBrush, DefaultEmptyColor);
        }

        bool isDark = ActualThemeVariant == Avalonia.Styling.ThemeVariant.Dark;
        return isDark ? DarkCellColor : DefaultEmptyColor;
    }

    /// <summary>
    /// Five 12-pixel swatches on a 15-pixel step span 60 + 12 = 72 pixels, with 5 pixels between
    /// them and each label; the result is clamped to the available size.
    /// </summary>
    protected override Avalonia.Size MeasureLegendContent(Avalonia.Size availableSize)
    {
        Typeface typeface = CachedTypeface;
        IBrush labelBrush = GetEffectiveLabelForeground();

        var lessText = FormattedTextCache.GetFormattedText("Less", LabelFontSize, labelBrush, typeface);
        var moreText = FormattedTextCache.GetFormattedText("More", LabelFontSize, labelBrush, typeface);

        // Gradient: "Less" label + small gap + gradient + small gap + "More" label
        double width;
        double height;
        if (LegendPosition is LegendPosition.Left or LegendPosition.Right)
        {
            // For left/right legend, stack vertically
            double maxWidth = Math.Max(lessText.Width, moreText.Width);
            // The vertical layout must be at least as wide as one swatch.
            maxWidth = Math.Max(maxWidth, 12);
            double totalHeight = lessText.Height + 5 + 60 + 12 + 5 + moreText.Height;
            return new Avalonia.Size(Math.Min(availableSize.Width, maxWidth), Math.Min(availableSize.Height, totalHeight));
        }
        else
        {
            // For bottom legend, horizontal layout
            width = lessText.Width + 5 + 60 + 12 + 5 + moreText.Width;
            height = Math.Max(Math.Max(lessText.Height, moreText.Height), 12);
            return new Avalonia.Size(Math.Min(availableSize.Width, width), Math.Min(availableSize.Height, height));
        }
    }

    /// <summary>
    /// Swatches run from the empty color to the max color, matching the cell thresholds; label
    /// placement mirrors the spacing in MeasureLegendContent.
    /// </summary>
    protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        if (legendBounds.Width <= 0 || legendBounds.Height <= 0)
        {
            return;
        }
        Typeface typeface = CachedTypeface;
        IBrush labelBrush = GetEffectiveLabelForeground();
        Color[] colors = new[] {
            GetEmptyColor(),
            GetColorOrDefault(LowBrush, DefaultLowColor),
            GetColorOrDefault(MediumBrush, DefaultMediumColor),
            GetColorOrDefault(HighBrush, DefaultHighColor),
            GetColorOrDefault(MaxBrush, DefaultMaxColor)
        };
        var lessText = FormattedTextCache.GetFormattedText("Less", LabelFontSize, labelBrush, typeface);
        var moreText = FormattedTextCache.GetFormattedText("More", LabelFontSize, labelBrush, typeface);

        if (LegendPosition is LegendPosition.Left or LegendPosition.Right)
        {
            // Vertical layout
            double x = legendBounds.X + (legendBounds.Width - 12) / 2;
            double currentY = legendBounds.Y;

            // "Less" label at top
            double lessX = legendBounds.X + (legendBounds.Width - lessText.Width) / 2;
            context.DrawText(lessText, new Point(lessX, currentY));
            currentY += lessText.Height + 5;

            // Gradient squares
            foreach (var color in colors)
            {
                context.DrawRectangle(SolidBrushCache.GetSolidBrush(color, 1), null, new Rect(x, currentY, 12, 12), 2, 2);
                // The 15-pixel step leaves 3 pixels between swatches, so after the loop currentY
                // sits 3 pixels below the last swatch.
                currentY += 15;
            }

            // "More" label at bottom
            double moreX = legendBounds.X + (legendBounds.Width - moreText.Width) / 2;
            // Adding 5 and subtracting 3 places the label 5 pixels below the last swatch, matching
            // the measured height.
            context.DrawText(moreText, new Point(moreX, currentY + 5 - 3));
        }
        else
        {
            // Horizontal layout
            double currentX = legendBounds.X;
            double centerY = legendBounds.Y + (legendBounds.Height - Math.Max(Math.Max(lessText.Height, moreText.Height), 12)) / 2;

            // "Less" label
            context.DrawText(lessText, new Point(currentX, centerY));
            currentX += lessText.Width + 5;

            // Gradient squares
            foreach (var color in colors)
            {
                Rect rect = new Rect(currentX, legendBounds.Y + (legendBounds.Height - 12) / 2, 12, 12);
                context.DrawRectangle(SolidBrushCache.GetSolidBrush(color, 1), null, rect, 2, 2);
                currentX += 15;
            }

            // "More" label
            context.DrawText(moreText, new Point(currentX + 2, centerY));
        }
    }

    /// <summary>
    /// Draws the title in a bold 16-point face, centered horizontally on the control and 5 pixels
    /// from the top.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        Typeface typeface = CachedBoldTypeface;
        var formattedText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), typeface);
        context.DrawText(formattedText, new Point((bounds.Width - formattedText.Width) / 2, 5));
    }

    /// <summary>
    /// Clearing the getters as well as setting the flag ensures new paths take effect; otherwise an
    /// unchanged item type would keep the old getters.
    /// </summary>
    private void InvalidateData()
    {
        _areDataPointsDirty = true;

        // Invalidate cached type info
        _cachedItemsSourceType = null;
        _datePathExtractor = null;
        _valuePathExtractor = null;
    }

    private void BuildDataDictionary()
    {
        // Grouping on Date.Date drops the time of day and sums entries from the same day; for
        // example, 3 and 5 on one day become 8.
        var dict = GetDateValuePairs()
            .GroupBy(d => d.Date.Date)
            .ToDictionary(g => g.Key, g => g.Sum(d => d.Value));

        _cache = dict;

        // An empty source, or a largest sum of 0, gives a maximum of 1, so every normalized value
        // stays finite.
        double maxVal = dict.Count > 0 ? dict.Values.Max() : 1;
        _maxValue = maxVal == 0 ? 1 : maxVal;
    }

    /// <summary>
    /// Enumerated lazily and only from BuildDataDictionary; each rebuild reads ItemsSource again
    /// from the start.
    /// </summary>
    private System.Collections.Generic.IEnumerable<(DateTime Date, double Value)> GetDateValuePairs()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            if (item == null)
                continue;

            var itemType = item.GetType();
            // Getters are rebuilt whenever an item's type differs from the previous item's type,
            // so a source that alternates between types rebuilds them on each change.
            if (_cachedItemsSourceType != itemType)
            {
                _cachedItemsSourceType = itemType;
                _datePathExtractor = PropertyAccessor.CreateGetter<DateTime>(itemType, DatePath ?? string.Empty);
                _valuePathExtractor = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
            }

            // When no getter could be created, the value is read per item by path; a failing
            // getter yields default, with the text describing the read.
            DateTime date = _datePathExtractor != null
                ? PropertyAccessor.InvokeOrDefault<DateTime>(_datePathExtractor, item, $"reading calendar heatmap date from '{itemType.Name}'", default)
                : PropertyAccessor.GetPropertyValue<DateTime>(item, DatePath);
            double value = 0.0;
            if (_valuePathExtractor != null)
            {
                value = PropertyAccessor.InvokeOrDefault<double>(_valuePathExtractor, item, $"reading calendar heatmap value from '{itemType.Name}'", 0.0);
            }
            else
            {
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            }

            // Items whose date reads as default(DateTime) are dropped, so unreadable dates never
            // become cells at year 1.
            if (date != default)
            {
                yield return (date, value);
            }
        }
    }
}
