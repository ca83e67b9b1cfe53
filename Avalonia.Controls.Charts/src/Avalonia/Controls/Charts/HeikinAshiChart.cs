/*
 * Turns an items source of open, high, low and close records into smoothed Heikin-Ashi candles and
 * draws them with wicks, price labels and optional hit regions. Render calls CalculateHeikinAshi,
 * which takes one of three routes: reading a FinancialPoint list directly, reading each item
 * through the configured property paths, or, when DatePath is set, first building and date-sorting
 * raw records through ConvertToFinancialPoints. Every route feeds AddHeikinAshiCandle, which
 * carries the previous candle's open and close forward through ref locals, so record order decides
 * the result. Collection-changed handlers follow ItemsSource changes and the base class's attach
 * and detach of live subscriptions, replaying the animation when data changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a financial chart that renders Heikin-Ashi candles.
/// </summary>
public class HeikinAshiChart : ChartBase
{
    /// <summary>
    /// Default candle colours, used in Render through SolidBrushCache only when BullishBrush or
    /// BearishBrush is null.
    /// </summary>
    private static readonly Color ForestGreen = Color.FromRgb(76, 175, 80);
    private static readonly Color TomatoRed = Color.FromRgb(244, 67, 54);

    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<HeikinAshiChart, System.Collections.IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> OpenPathProperty =
        AvaloniaProperty.Register<HeikinAshiChart, string?>(nameof(OpenPath));

    public static readonly StyledProperty<string?> HighPathProperty =
        AvaloniaProperty.Register<HeikinAshiChart, string?>(nameof(HighPath));

    public static readonly StyledProperty<string?> LowPathProperty =
        AvaloniaProperty.Register<HeikinAshiChart, string?>(nameof(LowPath));

    public static readonly StyledProperty<string?> ClosePathProperty =
        AvaloniaProperty.Register<HeikinAshiChart, string?>(nameof(ClosePath));

    public static readonly StyledProperty<string?> DatePathProperty =
        AvaloniaProperty.Register<HeikinAshiChart, string?>(nameof(DatePath));

    public static readonly StyledProperty<IBrush?> BullishBrushProperty =
        AvaloniaProperty.Register<HeikinAshiChart, IBrush?>(nameof(BullishBrush));

    public static readonly StyledProperty<IBrush?> BearishBrushProperty =
        AvaloniaProperty.Register<HeikinAshiChart, IBrush?>(nameof(BearishBrush));

    /// <summary>
    /// Fraction of each slot taken by a candle body, 0.7 by default; a 20 px slot gives a 14 px
    /// body with 3 px of space on each side.
    /// </summary>
    public static readonly StyledProperty<double> CandleWidthProperty =
        AvaloniaProperty.Register<HeikinAshiChart, double>(nameof(CandleWidth), 0.7);

    static HeikinAshiChart()
    {
        // Nothing computed is kept between passes, so any change here makes the next Render
        // rebuild every candle from ItemsSource.
        AffectsRender<HeikinAshiChart>(
            ItemsSourceProperty,
            OpenPathProperty,
            HighPathProperty,
            LowPathProperty,
            ClosePathProperty,
            DatePathProperty,
            BullishBrushProperty,
            BearishBrushProperty,
            CandleWidthProperty);

        // A class handler so each chart instance moves its collection subscription from the old
        // source to the new one.
        ItemsSourceProperty.Changed.AddClassHandler<HeikinAshiChart>((chart, e) =>
        {
            chart.OnItemsSourceChanged(e);
        });
    }

    protected override AutomationPeer OnCreateAutomationPeer()
        => new HeikinAshiChartAutomationPeer(this);

    /// <summary>
    /// Passing both values detaches the handler from the old collection and attaches it to the new
    /// one; the redraw itself comes from AffectsRender.
    /// </summary>
    private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
    {
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
        ReplayAnimation();
    }

    /// <summary>
    /// Edits inside the collection do not change ItemsSource, so AffectsRender does not fire and
    /// the visual must be invalidated here.
    /// </summary>
    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Old value is null because nothing is subscribed while detached; the collection may have
    /// changed meanwhile, so the animation restarts and the chart redraws.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Unsubscribes from the current source before the base class finishes its own detach.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    public System.Collections.IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? OpenPath
    {
        get => GetValue(OpenPathProperty);
        set => SetValue(OpenPathProperty, value);
    }

    public string? HighPath
    {
        get => GetValue(HighPathProperty);
        set => SetValue(HighPathProperty, value);
    }

    public string? LowPath
    {
        get => GetValue(LowPathProperty);
        set => SetValue(LowPathProperty, value);
    }

    public string? ClosePath
    {
        get => GetValue(ClosePathProperty);
        set => SetValue(ClosePathProperty, value);
    }

    public string? DatePath
    {
        get => GetValue(DatePathProperty);
        set => SetValue(DatePathProperty, value);
    }

    public IBrush? BullishBrush
    {
        get => GetValue(BullishBrushProperty);
        set => SetValue(BullishBrushProperty, value);
    }

    public IBrush? BearishBrush
    {
        get => GetValue(BearishBrushProperty);
        set => SetValue(BearishBrushProperty, value);
    }

    public double CandleWidth
    {
        get => GetValue(CandleWidthProperty);
        set => SetValue(CandleWidthProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        // Works in local coordinates with the origin at the control's top-left corner.
        var availableRect = new Rect(Bounds.Size);
        if (availableRect.Width <= 0 || availableRect.Height <= 0)
        {
            return;
        }

        // The title is drawn before the data checks, so it still shows when there is nothing to
        // plot.
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, availableRect);
        }

        if (ItemsSource == null)
        {
            // Cleared on every early exit so hit testing never finds regions from an earlier pass.
            HitRegions.Clear();
            return;
        }

        var haData = CalculateHeikinAshi();
        if (haData.Count == 0)
        {
            HitRegions.Clear();
            return;
        }

        var titleHeight = MeasureTitleHeight();
        // Leaves 60 px on the left for price labels, 20 px on the right and 50 px below; a 400x300
        // control with a 20 px title gives a plot at (60, 30) sized 320x230.
        var plotArea = new Rect(60, titleHeight + 10, availableRect.Width - 80, availableRect.Height - titleHeight - 50);

        // Heikin-Ashi high and low already include each candle's open and close, so every body and
        // wick fits inside this range.
        var minPrice = haData.Min(d => d.Low);
        var maxPrice = haData.Max(d => d.High);
        var priceRange = maxPrice - minPrice;
        // Flat data would divide by zero; with a range of 1 every value equals minPrice and maps
        // to plotArea.Bottom.
        if (priceRange == 0) priceRange = 1;

        var slotWidth = plotArea.Width / haData.Count;
        var candleActualWidth = slotWidth * CandleWidth;

        var bullishBrush = BullishBrush ?? SolidBrushCache.GetSolidBrush(ForestGreen, 1);
        var bearishBrush = BearishBrush ?? SolidBrushCache.GetSolidBrush(TomatoRed, 1);
        var wickPen = PenCache.GetPen(Foreground ?? Brushes.Gray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        var animProgress = EasedProgress;
        // Candles appear left to right as the eased progress rises; 50 candles at 0.5 draw 25, and
        // the truncating cast draws the last one only at full progress.
        var animatedCandleCount = IsAnimationEnabled ? (int)(haData.Count * animProgress) : haData.Count;
        HitRegions.Clear();
        var includeHitRegions = IsInteractive();

        for (int i = 0; i < animatedCandleCount; i++)
        {
            var data = haData[i];
            // x is the left edge of the centred body, while centerX places the wick in the middle
            // of the slot.
            var x = plotArea.Left + i * slotWidth + (slotWidth - candleActualWidth) / 2;
            var centerX = plotArea.Left + i * slotWidth + slotWidth / 2;

            // Maps minPrice to the bottom and the top of the range to the top; with min 100, range
            // 20, height 200 and bottom 240, a value of 110 lands at y 140.
            var highY = plotArea.Bottom - ((data.High - minPrice) / priceRange) * plotArea.Height;
            var lowY = plotArea.Bottom - ((data.Low - minPrice) / priceRange) * plotArea.Height;
            var openY = plotArea.Bottom - ((data.Open - minPrice) / priceRange) * plotArea.Height;
            var closeY = plotArea.Bottom - ((data.Close - minPrice) / priceRange) * plotArea.Height;

            // A candle whose close equals its open counts as bullish.
            var isBullish = data.Close >= data.Open;
            var brush = isBullish ? bullishBrush : bearishBrush;

            context.DrawLine(wickPen, new Point(centerX, highY), new Point(centerX, lowY));

            // Screen y grows downward, so the smaller y of open and close is the visual top of the
            // body.
            var bodyTop = Math.Min(openY, closeY);
            var bodyHeight = Math.Abs(closeY - openY);
            // Keeps a body with equal open and close visible as a 1 px line.
            if (bodyHeight < 1) bodyHeight = 1;

            var bodyRect = new Rect(x, bodyTop, candleActualWidth, bodyHeight);
            context.DrawRectangle(brush, null, bodyRect);

            if (includeHitRegions)
            {
                // The hit area spans the whole wick from high to low, at body width.
                var hitRect = new Rect(x, highY, candleActualWidth, lowY - highY);
                // Only the date-sorting route carries dates; the other routes pass null, so their
                // candles are labelled with a direction and the four values.
                object hitLabel = data.Date.HasValue
                    ? data.Date.Value
                    : (object)$"{(isBullish ? "Bullish" : "Bearish")} O:{data.Open:N2} H:{data.High:N2} L:{data.Low:N2} C:{data.Close:N2}";
                // The index is the candle's position in haData, which after date sorting may
                // differ from its position in ItemsSource.
                HitRegions.Add(new DataPointHitRegion(
                    hitRect,
                    null,
                    i,
                    hitLabel,
                    data.Close,
                    null,
                    null));
            }
        }

        DrawAxisLabels(context, plotArea, minPrice, maxPrice);
    }

    /// <summary>
    /// Returns candles in the order that AddHeikinAshiCandle chains them, which is source order
    /// unless DatePath asks for sorting.
    /// </summary>
    private System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)> CalculateHeikinAshi()
    {
        if (ItemsSource == null)
        {
            return new System.Collections.Generic.List<(DateTime?, double, double, double, double)>();
        }

        // Heikin-Ashi open depends on the previous candle, so with a DatePath the records are
        // sorted by date before any candle is built.
        if (!string.IsNullOrEmpty(DatePath))
        {
            return CalculateHeikinAshi(ConvertToFinancialPoints());
        }

        // Capacity comes from ICollection.Count when available; the three locals carry the chain
        // state from one candle to the next.
        var fastHaData = new System.Collections.Generic.List<(DateTime?, double, double, double, double)>(GetSourceCount(ItemsSource));
        var hasPrevious = false;
        var prevHaOpen = 0.0;
        var prevHaClose = 0.0;

        if (HasDefaultOhlPropertyNames())
        {
            // With default paths and a FinancialPoint list, values are read directly instead of
            // through PropertyAccessor, and candles get no date.
            if (ItemsSource is System.Collections.Generic.IList<FinancialPoint> points)
            {
                for (int i = 0; i < points.Count; i++)
                {
                    var point = points[i];
                    AddHeikinAshiCandle(fastHaData, ref hasPrevious, ref prevHaOpen, ref prevHaClose, null, point.Open, point.High, point.Low, point.Close);
                }

                return fastHaData;
            }
        }

        // Null items are skipped without resetting the chain, so the next candle's open uses the
        // last non-null item's values.
        foreach (var item in ItemsSource)
        {
            if (item == null)
            {
                continue;
            }

            var open = PropertyAccessor.GetPropertyValue<double>(item, OpenPath);
            var high = PropertyAccessor.GetPropertyValue<double>(item, HighPath);
            var low = PropertyAccessor.GetPropertyValue<double>(item, LowPath);
            var close = PropertyAccessor.GetPropertyValue<double>(item, ClosePath);
            AddHeikinAshiCandle(fastHaData, ref hasPrevious, ref prevHaOpen, ref prevHaClose, null, open, high, low, close);
        }

        return fastHaData;
    }

    /// <summary>
    /// Builds candles over records that already have dates and sorted order, keeping each record's
    /// date for hit labels.
    /// </summary>
    private System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)> CalculateHeikinAshi(System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)> ohlcData)
    {
        var haData = new System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)>(ohlcData.Count);
        var hasPrevious = false;
        double prevHaOpen = 0, prevHaClose = 0;

        for (int i = 0; i < ohlcData.Count; i++)
        {
            var data = ohlcData[i];
            AddHeikinAshiCandle(haData, ref hasPrevious, ref prevHaOpen, ref prevHaClose, data.Date, data.Open, data.High, data.Low, data.Close);
        }

        return haData;
    }

    /// <summary>
    /// Appends one candle and updates the chain state; raw O 10, H 14, L 8, C 12 as the first
    /// candle gives close 11, open 11, high 14, low 8, and a next raw O 12, H 15, L 11, C 14 gives
    /// close 13, open 11, high 15, low 11.
    /// </summary>
    private static void AddHeikinAshiCandle(
        System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)> haData,
        ref bool hasPrevious,
        ref double prevHaOpen,
        ref double prevHaClose,
        DateTime? date,
        double open,
        double high,
        double low,
        double close)
    {
        var haClose = (open + high + low + close) / 4;
        // The first candle has no previous one, so its open falls back to the raw open and close
        // midpoint.
        var haOpen = hasPrevious ? (prevHaOpen + prevHaClose) / 2 : (open + close) / 2;
        // High and low are widened to cover the smoothed body, which can lie outside the raw
        // range.
        var haHigh = Math.Max(high, Math.Max(haOpen, haClose));
        var haLow = Math.Min(low, Math.Min(haOpen, haClose));

        haData.Add((date, haOpen, haHigh, haLow, haClose));
        prevHaOpen = haOpen;
        prevHaClose = haClose;
        hasPrevious = true;
    }

    /// <summary>
    /// Centres the title horizontally 5 px from the top, at 16 pt in the cached bold typeface.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var text = FormattedTextCache.GetFormattedText(
            Title!,
            16,
            GetEffectiveLabelForeground(),
            typeface);

        context.DrawText(text, new Point((bounds.Width - text.Width) / 2, 5));
    }

    /// <summary>
    /// Draws five labels at quarter steps from bottom to top; min 100 and max 120 give 100, 105,
    /// 110, 115 and 120.
    /// </summary>
    private void DrawAxisLabels(DrawingContext context, Rect plotArea, double minPrice, double maxPrice)
    {
        var typeface = CachedTypeface;
        var textColor = GetEffectiveLabelForeground();
        var priceStep = (maxPrice - minPrice) / 4;

        for (int i = 0; i <= 4; i++)
        {
            var price = minPrice + priceStep * i;
            var y = plotArea.Bottom - (i / 4.0) * plotArea.Height;

            var text = FormattedTextCache.GetFormattedText(
                price.ToString("N2"),
                10,
                textColor,
                typeface);
            context.DrawText(text, new Point(5, y - text.Height / 2));
        }
    }

    /// <summary>
    /// Builds raw records with dates, sorted by date when DatePath is set; it is only reached from
    /// CalculateHeikinAshi when DatePath is not empty.
    /// </summary>
    private System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)> ConvertToFinancialPoints()
    {
        if (ItemsSource == null)
        {
            return new System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)>();
        }

        // Same direct-read shortcut as in CalculateHeikinAshi, but this one keeps the Date member.
        if (HasDefaultOhlPropertyNames())
        {
            if (ItemsSource is System.Collections.Generic.IList<FinancialPoint> points)
            {
                return ConvertNativeListToFinancialPoints(points);
            }
        }

        var result = new System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)>(GetSourceCount(ItemsSource));

        foreach (var item in ItemsSource)
        {
            if (item != null)
            {
                var open = PropertyAccessor.GetPropertyValue<double>(item, OpenPath);
                var high = PropertyAccessor.GetPropertyValue<double>(item, HighPath);
                var low = PropertyAccessor.GetPropertyValue<double>(item, LowPath);
                var close = PropertyAccessor.GetPropertyValue<double>(item, ClosePath);
                var date = GetDate(item);

                result.Add((date, open, high, low, close));
            }
        }

        // Sort by date if DatePath is specified
        if (!string.IsNullOrEmpty(DatePath))
        {
            // Sorting runs only if at least one record has a date; dated records come first, and
            // because List.Sort is not stable, undated records may change their relative order.
            if (result.Any(item => item.Date.HasValue))
            {
                result.Sort((left, right) =>
                {
                    if (left.Date.HasValue && right.Date.HasValue)
                    {
                        return left.Date.Value.CompareTo(right.Date.Value);
                    }

                    if (left.Date.HasValue)
                    {
                        return -1;
                    }

                    if (right.Date.HasValue)
                    {
                        return 1;
                    }

                    return 0;
                });
            }
        }

        return result;
    }

    /// <summary>
    /// True only when all four value paths exactly match the FinancialPoint member names and
    /// DatePath is empty or "Date"; a null path fails, which sends the data down the reflection
    /// route.
    /// </summary>
    private bool HasDefaultOhlPropertyNames()
        => OpenPath == nameof(FinancialPoint.Open) &&
           HighPath == nameof(FinancialPoint.High) &&
           LowPath == nameof(FinancialPoint.Low) &&
           ClosePath == nameof(FinancialPoint.Close) &&
           (string.IsNullOrEmpty(DatePath) || DatePath == nameof(FinancialPoint.Date));

    /// <summary>
    /// Reads a FinancialPoint list without reflection, keeping dates only when DatePath is exactly
    /// "Date", then sorts by the same dated-first rule.
    /// </summary>
    private System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)> ConvertNativeListToFinancialPoints(System.Collections.Generic.IList<FinancialPoint> points)
    {
        var useDate = DatePath == nameof(FinancialPoint.Date);
        var result = new System.Collections.Generic.List<(DateTime? Date, double Open, double High, double Low, double Close)>(points.Count);

        for (int i = 0; i < points.Count; i++)
        {
            var point = points[i];
            var date = useDate ? point.Date : (DateTime?)null;
            result.Add((date, point.Open, point.High, point.Low, point.Close));
        }

        if (useDate)
        {
            if (result.Any(item => item.Date.HasValue))
            {
                result.Sort((left, right) =>
                {
                    if (left.Date.HasValue && right.Date.HasValue)
                    {
                        return left.Date.Value.CompareTo(right.Date.Value);
                    }

                    if (left.Date.HasValue)
                    {
                        return -1;
                    }

                    if (right.Date.HasValue)
                    {
                        return 1;
                    }

                    return 0;
                });
            }
        }

        return result;
    }

    /// <summary>
    /// Sources that are not an ICollection report 0, so the result list starts empty and grows as
    /// items are added.
    /// </summary>
    private static int GetSourceCount(System.Collections.IEnumerable source)
        => source is System.Collections.ICollection collection ? collection.Count : 0;

    /// <summary>
    /// Returns null when there is no DatePath or the value cannot be read as a DateTime, and such
    /// records sort after the dated ones.
    /// </summary>
    private DateTime? GetDate(object? item)
    {
        if (string.IsNullOrEmpty(DatePath))
            return null;

        return PropertyAccessor.TryGetPropertyValue<DateTime>(item, DatePath, out var date)
            ? date
            : null;
    }
}
