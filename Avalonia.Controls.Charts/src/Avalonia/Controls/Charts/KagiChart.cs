/*
 * Renders a Kagi chart from a sequence of numbers. GetPrices reads one double per item of
 * ItemsSource, either directly or through ValuePath. CalculateKagiSegments turns those numbers
 * into alternating vertical and horizontal KagiSegment records, and Render maps them onto the
 * content area. Verticals stay at the current x, each horizontal advances x by one swing width,
 * and every segment uses either the thicker Yang pen or the thinner Yin pen. Render rebuilds
 * HitRegions on each pass when the chart is interactive, and reveals segments left to right
 * through a clip sized by AnimationProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Automation.Peers;

namespace Avalonia.Controls.Charts;

public partial class KagiChart : ChartBase
{
    public static readonly StyledProperty<IEnumerable> ItemsSourceProperty =
        AvaloniaProperty.Register<KagiChart, IEnumerable>(nameof(ItemsSource), defaultValue: null);

    public static readonly StyledProperty<string> ValuePathProperty =
        AvaloniaProperty.Register<KagiChart, string>(nameof(ValuePath), defaultValue: null);

    public static readonly StyledProperty<double> ReversalAmountProperty =
        AvaloniaProperty.Register<KagiChart, double>(nameof(ReversalAmount), defaultValue: 1.0);

    public static readonly StyledProperty<Avalonia.Media.IBrush> YangBrushProperty =
        AvaloniaProperty.Register<KagiChart, Avalonia.Media.IBrush>(nameof(YangBrush), Avalonia.Media.Brushes.Green);

    public static readonly StyledProperty<Avalonia.Media.IBrush> YinBrushProperty =
        AvaloniaProperty.Register<KagiChart, Avalonia.Media.IBrush>(nameof(YinBrush), Avalonia.Media.Brushes.Red);

    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<KagiChart, double>(nameof(StrokeThickness), defaultValue: 2.0);

    static KagiChart()
    {
        // Registering these with AffectsRender makes any change to them redraw the chart, so a new
        // ItemsSource is repainted even though OnItemsSourceChangedAvalonia itself only replays
        // the animation.
        AffectsRender<KagiChart>(ItemsSourceProperty, ValuePathProperty, ReversalAmountProperty, YangBrushProperty, YinBrushProperty, StrokeThicknessProperty);
        ItemsSourceProperty.Changed.AddClassHandler<KagiChart>(static (x, e) =>
        {
            x.OnItemsSourceChangedAvalonia(e);
        });
    }

    private void OnItemsSourceChangedAvalonia(Avalonia.AvaloniaPropertyChangedEventArgs e)
    {
        // The old and new values are both passed so that the collection-changed handler follows
        // whichever source is current.
        UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnItemsSourceCollectionChanged);
        ReplayAnimation();
    }

    private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs args)
    {
        // Any collection change restarts the reveal animation and schedules a redraw; the segments
        // are recomputed from scratch on that render, not updated incrementally.
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        // The base call comes first here and last in the detach override, so the two run in
        // mirrored order.
        base.OnLiveCollectionSubscriptionsAttached();
        // Passing null as the old source only subscribes to the current ItemsSource, restoring the
        // handler that the detach override removed.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Passing null as the new source only unsubscribes from the current ItemsSource.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    /// <summary>
    /// Gets or sets the items source for the chart.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property name of the value in the data items.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the minimum price change required to reverse the Kagi trend.
    /// </summary>
    public double ReversalAmount
    {
        get => GetValue(ReversalAmountProperty);
        set => SetValue(ReversalAmountProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used for Yang (thick/bullish) lines.
    /// </summary>
    public Avalonia.Media.IBrush YangBrush
    {
        get => GetValue(YangBrushProperty);
        set => SetValue(YangBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used for Yin (thin/bearish) lines.
    /// </summary>
    public Avalonia.Media.IBrush YinBrush
    {
        get => GetValue(YinBrushProperty);
        set => SetValue(YinBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke thickness for Kagi lines.
    /// </summary>
    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    /// <summary>
    /// Supplies the peer that reports this chart to accessibility clients.
    /// </summary>
    protected override Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
        return new KagiChartAutomationPeer(this);
    }

    public override void Render(Avalonia.Media.DrawingContext context)
    {
        base.Render(context);

        // Works in local coordinates, with the origin at the control's top-left and the size taken
        // from Bounds.
        var rect = new Avalonia.Rect(Bounds.Size);
        if (rect.Width <= 0 || rect.Height <= 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, rect);
        }

        // Hit regions are rebuilt from nothing on each pass, so every early return after this
        // point leaves the list empty.
        HitRegions.Clear();

        // Nothing beyond the title is drawn when there is no source or when ReversalAmount is not
        // positive.
        if (ItemsSource == null || ReversalAmount <= 0)
        {
            return;
        }

        var titleHeight = MeasureTitleHeight();
        // Leaves 40 px on the left for value labels and 10 px on the right, and starts 10 px below
        // the title. The height loses the title plus 30 px, so 20 px remain below the bottom axis.
        var contentRect = new Avalonia.Rect(40, titleHeight + 10, rect.Width - 50, rect.Height - titleHeight - 30);
        if (contentRect.Width <= 0 || contentRect.Height <= 0)
        {
            return;
        }

        var prices = GetPrices();
        if (prices.Count == 0)
        {
            return;
        }

        // Fewer than two prices, or no price ever moving ReversalAmount away from the first,
        // yields no segments.
        var segments = CalculateKagiSegments(prices);
        if (segments.Count == 0)
        {
            return;
        }

        // ── Calculate bounds from prices ────────────────────────
        double minVisV = double.MaxValue;
        double maxVisV = double.MinValue;
        foreach (var val in prices)
        {
            if (val < minVisV)
                minVisV = val;
            if (val > maxVisV)
                maxVisV = val;
        }

        double range = maxVisV - minVisV;
        if (range == 0)
            range = ReversalAmount * 2;

        // The vertical scale spans the lowest to the highest price, padded by ReversalAmount on
        // each side, so a flat series still gets a non-zero range. Example: prices 10..14 with
        // ReversalAmount 1 give minVisV 9, maxVisV 15 and range 6.
        minVisV -= ReversalAmount;
        maxVisV += ReversalAmount;
        range = maxVisV - minVisV;

        // Splits the width into segments.Count + 1 slots, although only horizontal segments
        // advance x. With 600 px and 5 segments, each swing is 100 px.
        double swingWidth = contentRect.Width / (segments.Count + 1);
        if (double.IsInfinity(swingWidth) || double.IsNaN(swingWidth))
            swingWidth = 20.0;

        DrawGridLines(context, contentRect, minVisV, maxVisV);

        double lastX = contentRect.Left;

        // The Yang pen is 1.5 times StrokeThickness, so Yang lines read thicker than Yin lines;
        // with the default 2.0 they are 3 px and 2 px.
        var yangPen = global::PenCache.GetPen(this.YangBrush, this.StrokeThickness * 1.5, null, Avalonia.Media.PenLineCap.Flat, Avalonia.Media.PenLineJoin.Miter);
        var yinPen = global::PenCache.GetPen(this.YinBrush, this.StrokeThickness, null, Avalonia.Media.PenLineCap.Flat, Avalonia.Media.PenLineJoin.Miter);
        // The clip reveals segments from the left edge; for example, an AnimationProgress of 0.5
        // shows the left half of the content area.
        var animatedClipWidth = contentRect.Width * AnimationProgress;
        var collectHitRegions = IsInteractive();
        var hitIndex = 0;
        // Records whether the most recent vertical went up, so the next horizontal is labelled a
        // shoulder after a rise or a waist after a fall.
        var lastVerticalRose = false;

        using (context.PushClip(new Avalonia.Rect(contentRect.Left, contentRect.Top, animatedClipWidth, contentRect.Height)))
        {
            foreach (var seg in segments)
            {
                // Higher values sit nearer the top. With Bottom 320, Height 300, minVisV 9 and
                // range 6, a value of 12 lands at 320 - 3/6*300 = 170.
                double startY = contentRect.Bottom - (seg.StartValue - minVisV) / range * contentRect.Height;
                double endY = contentRect.Bottom - (seg.EndValue - minVisV) / range * contentRect.Height;

                var pen = seg.IsYang ? yangPen : yinPen;

                // Horizontals have equal start and end values and are the only segments that move
                // x to the right; verticals are drawn in place at lastX.
                if (seg.IsHorizontal)
                {
                    double newX = lastX + swingWidth;
                    context.DrawLine(pen, new Avalonia.Point(lastX, startY), new Avalonia.Point(newX, startY));
                    if (collectHitRegions)
                    {
                        // The same padded-bounds helper serves horizontals, giving a hit box
                        // around the flat line.
                        var segmentBounds = CreateKagiVerticalSegmentBounds(lastX, startY, newX, startY, pen.Thickness);
                        HitRegions.Add(new DataPointHitRegion(
                            segmentBounds,
                            series: null,
                            hitIndex,
                            tooltip: (seg.IsYang ? "Yang" : "Yin") + (lastVerticalRose ? " shoulder" : " waist"),
                            value: seg.EndValue));
                    }

                    lastX = newX;
                }
                else
                {
                    context.DrawLine(pen, new Avalonia.Point(lastX, startY), new Avalonia.Point(lastX, endY));
                    lastVerticalRose = seg.EndValue > seg.StartValue;
                    if (collectHitRegions)
                    {
                        var segmentBounds = CreateKagiVerticalSegmentBounds(lastX, startY, lastX, endY, pen.Thickness);
                        HitRegions.Add(new DataPointHitRegion(
                            segmentBounds,
                            series: null,
                            hitIndex,
                            tooltip: seg.IsYang ? "Yang" : "Yin",
                            value: seg.EndValue));
                    }
                }

                // hitIndex counts every segment, horizontal or vertical, so it always equals the
                // segment's position in the list, whether or not regions are collected.
                hitIndex++;
            }
        }
    }

    private static int GetSourceCount(IEnumerable? source)
    {
        return source is ICollection c ? c.Count : 0;
    }

    /// <summary>
    /// Pads the line's bounding box on every side by 4 px, or by 1.5 times the pen thickness if
    /// that is larger. Example: a 3 px line from (100, 50) to (100, 150) gets an inset of 4.5 and
    /// the rect (95.5, 45.5, 9, 109). The 1 px floor keeps width and height positive.
    /// </summary>
    private static Avalonia.Rect CreateKagiVerticalSegmentBounds(double x1, double y1, double x2, double y2, double strokeThickness)
    {
        var inset = Math.Max(4, strokeThickness * 1.5);
        var left = Math.Min(x1, x2) - inset;
        var top = Math.Min(y1, y2) - inset;
        var width = Math.Abs(x2 - x1) + inset * 2;
        var height = Math.Abs(y2 - y1) + inset * 2;
        return new Avalonia.Rect(left, top, Math.Max(width, 1), Math.Max(height, 1));
    }

    // ──────────────────────────────────────────────────────────
    // Kagi Segment Computation
    // ──────────────────────────────────────────────────────────

    private List<KagiSegment> CalculateKagiSegments(List<double> prices)
    {
        // Emits segments in drawing order. Each trend leg becomes a vertical from currentY to the
        // leg's extreme, and each reversal adds a horizontal at that extreme. Example with
        // ReversalAmount 1 and prices 10, 10.5, 12, 13, 11, 14: the start is found at 12, and the
        // result is vertical 10→13, horizontal 13, vertical 13→11, horizontal 11, vertical 11→14.
        // All are Yang because no low breaks below the waist.
        var segments = new List<KagiSegment>();
        if (prices.Count < 2)
            return segments;

        // ── Phase 1: Determine initial direction ────────────────
        double initialPrice = prices[0];
        int dir = 0; // 1 = up, -1 = down
        bool isYang = false;

        int startIdx = 1;
        // Skips prices that stay within ReversalAmount of the first one. The first price that
        // moves far enough fixes the initial direction and thickness, with up meaning Yang.
        while (startIdx < prices.Count && System.Math.Abs(prices[startIdx] - initialPrice) < ReversalAmount)
            startIdx++;

        if (startIdx >= prices.Count)
            return segments;

        if (prices[startIdx] > initialPrice)
        {
            dir = 1;
            isYang = true;
        }
        else
        {
            dir = -1;
            isYang = false;
        }

        // currentY is where the next vertical starts, while lastY is the running extreme of the
        // leg in progress.
        double currentY = initialPrice;

        // Track trend extremes to determine shoulders/waists
        double activeTrendMax = initialPrice;
        // activeTrendMax and activeTrendMin hold the last shoulder and waist levels, seeded with
        // the first price, and decide when the line changes thickness. trendMax and trendMin track
        // the extremes of the current leg.
        double activeTrendMin = initialPrice;

        // First vertical segment
        double lastY = prices[startIdx];
        double trendMax = System.Math.Max(currentY, lastY);
        double trendMin = System.Math.Min(currentY, lastY);

        // The loop starts at startIdx, whose price already equals lastY, so the first pass changes
        // nothing.
        for (int i = startIdx; i < prices.Count; i++)
        {
            double p = prices[i];

            if (dir == 1) // Active up trend
            {
                // Moves that continue the trend extend lastY; moves against it that are smaller
                // than ReversalAmount are ignored.
                if (p > lastY)
                {
                    // When a Yin line rises above the last shoulder, the part up to the shoulder
                    // is emitted as a Yin vertical and currentY moves there, so the rest of the
                    // leg is drawn Yang.
                    if (!isYang && p > activeTrendMax)
                    {
                        // Yin breaks above Yang high -> flip to Yang, draw Yin shoulder
                        if (currentY < activeTrendMax)
                        {
                            segments.Add(new KagiSegment { StartValue = currentY, EndValue = activeTrendMax, IsYang = false, IsHorizontal = false });
                            currentY = activeTrendMax;
                        }
                        isYang = true;
                    }
                    lastY = p;
                    trendMax = System.Math.Max(trendMax, lastY);
                }
                else if (p < lastY - ReversalAmount)
                {
                    // A drop of more than ReversalAmount below the high closes the up leg: first
                    // the vertical to lastY, then a horizontal shoulder at that level, from which
                    // the down leg starts.
                    segments.Add(new KagiSegment { StartValue = currentY, EndValue = lastY, IsYang = isYang, IsHorizontal = false });
                    activeTrendMax = trendMax; // Shoulder level
                    segments.Add(new KagiSegment { StartValue = lastY, EndValue = lastY, IsYang = isYang, IsHorizontal = true });
                    currentY = lastY;

                    lastY = p;
                    dir = -1;
                    trendMin = lastY;

                    // The reversal price itself can already break below the last waist. That
                    // splits the new leg into a Yang part down to the waist and a Yin remainder.
                    if (isYang && lastY < activeTrendMin)
                    {
                        // Yang breaks below Yin low -> flip to Yin, draw Yang waist
                        if (currentY > activeTrendMin)
                        {
                            segments.Add(new KagiSegment { StartValue = currentY, EndValue = activeTrendMin, IsYang = true, IsHorizontal = false });
                            currentY = activeTrendMin;
                        }
                        isYang = false;
                    }
                    trendMin = System.Math.Min(trendMin, lastY);
                }
            }
            else // Active down trend
            {
                if (p < lastY)
                {
                    // Example: with currentY 13, last waist 11 and a Yang line falling to 10, a
                    // Yang vertical 13→11 is emitted, and from 11 down the line continues as Yin.
                    if (isYang && p < activeTrendMin)
                    {
                        // Yang breaks below Yin low -> flip to Yin, draw Yang waist
                        if (currentY > activeTrendMin)
                        {
                            segments.Add(new KagiSegment { StartValue = currentY, EndValue = activeTrendMin, IsYang = true, IsHorizontal = false });
                            currentY = activeTrendMin;
                        }
                        isYang = false;
                    }
                    lastY = p;
                    trendMin = System.Math.Min(trendMin, lastY);
                }
                else if (p > lastY + ReversalAmount)
                {
                    // Mirrors the up-trend reversal: a rise of more than ReversalAmount above the
                    // low closes the down leg with a vertical and a horizontal waist at lastY.
                    segments.Add(new KagiSegment { StartValue = currentY, EndValue = lastY, IsYang = isYang, IsHorizontal = false });
                    activeTrendMin = trendMin; // Waist level
                    segments.Add(new KagiSegment { StartValue = lastY, EndValue = lastY, IsYang = isYang, IsHorizontal = true });
                    currentY = lastY;

                    lastY = p;
                    dir = 1;
                    trendMax = lastY;

                    if (!isYang && lastY > activeTrendMax)
                    {
                        // Yin breaks above Yang high -> flip to Yang, draw Yin shoulder
                        if (currentY < activeTrendMax)
                        {
                            segments.Add(new KagiSegment { StartValue = currentY, EndValue = activeTrendMax, IsYang = false, IsHorizontal = false });
                            currentY = activeTrendMax;
                        }
                        isYang = true;
                    }
                    trendMax = System.Math.Max(trendMax, lastY);
                }
            }
        }

        // Add the last segment
        segments.Add(new KagiSegment { StartValue = currentY, EndValue = lastY, IsYang = isYang, IsHorizontal = false });
        // The list always ends with a vertical from currentY to lastY for the unfinished last leg,
        // whatever its length.
        return segments;
    }

    /// <summary>The prices of the items, in source order.</summary>
    private List<double> GetPrices()
    {
        // Items are read in enumeration order. Values that fall back to 0 in GetDoubleValue are
        // kept, not skipped, so they still take part in the Kagi walk.
        var prices = new List<double>();
        if (ItemsSource != null)
        {
            foreach (var item in ItemsSource)
            {
                prices.Add(GetDoubleValue(item, ValuePath));
            }
        }

        return prices;
    }

    private double GetDoubleValue(object? item, string path)
    {
        // Plain double or int items are used as they are, and ValuePath is ignored for them.
        if (item is double d)
            return d;
        if (item is int i)
            return i;

        // Any other item needs a ValuePath; without one it counts as 0.
        if (string.IsNullOrEmpty(path))
            return 0;

        var raw = global::PropertyAccessor.GetPropertyValue<object?>(item, path);
        if (raw == null)
            return 0;

        // Common numeric types are widened to double directly; anything else goes through
        // ConvertSafe.
        return raw switch {
            double rd => rd,
            int ri => ri,
            float rf => rf,
            decimal rdec => (double)rdec,
            long rl => rl,
            short rs => rs,
            byte rb => rb,
            _ => ConvertSafe(raw)
        };
    }

    private static double ConvertSafe(object value)
    {
        // The context message names the runtime type of the value, and 0 is passed as the default.
        return global::PropertyAccessor.ConvertToDoubleOrDefault(
            value,
            "converting Kagi chart value from '" + value.GetType().Name + "'",
            0);
    }

    protected override void DrawTitle(Avalonia.Media.DrawingContext context, Avalonia.Rect bounds)
    {
        // Draws in 14 pt bold, centred horizontally 5 px from the top. Title! relies on Render
        // calling this only when Title is non-empty.
        var typeface = CachedBoldTypeface;
        var formattedText = global::FormattedTextCache.GetFormattedText(Title!, 14, GetTextBrush(), typeface);
        context.DrawText(formattedText, new Avalonia.Point((bounds.Width - formattedText.Width) / 2.0, 5));
    }

    private void DrawGridLines(Avalonia.Media.DrawingContext context, Avalonia.Rect bounds, double minV, double maxV)
    {
        // Draws the left and bottom axis lines along the content edges in the text colour.
        var axisPen = global::PenCache.GetPen(GetTextBrush(), 1.0, null, Avalonia.Media.PenLineCap.Flat, Avalonia.Media.PenLineJoin.Miter);
        context.DrawLine(axisPen, new Avalonia.Point(bounds.Left, bounds.Top), new Avalonia.Point(bounds.Left, bounds.Bottom));
        context.DrawLine(axisPen, new Avalonia.Point(bounds.Left, bounds.Bottom), new Avalonia.Point(bounds.Right, bounds.Bottom));

        var typeface = CachedSemiBoldTypeface;
        var labelBrush = GetTextBrush();
        int gridLines = 5;
        double range = maxV - minV;
        // Six labels, for i from 0 to 5, split minV..maxV into five equal steps. With 9..15 the
        // step is 1.2, and the labels read 9, 10, 11, 13, 14, 15 after F0 rounding.
        double step = range / gridLines;

        for (int i = 0; i <= gridLines; i++)
        {
            double val = minV + i * step;
            double y = bounds.Bottom - (val - minV) / range * bounds.Height;
            var formattedText = global::FormattedTextCache.GetFormattedText($"{val:F0}", 10, labelBrush, typeface);
            // Each label is right-aligned 5 px left of the axis and vertically centred on the y of
            // its value.
            context.DrawText(formattedText, new Avalonia.Point(bounds.Left - formattedText.Width - 5, y - formattedText.Height / 2));
        }
    }

    /// <summary>
    /// Light gray in dark mode and black otherwise; the title, axes and labels all use this brush.
    /// </summary>
    private Avalonia.Media.IBrush GetTextBrush() => IsDarkMode() ? Avalonia.Media.Brushes.LightGray : Avalonia.Media.Brushes.Black;
}
