/*
 * Draws a Renko chart. Closes are read from ItemsSource, turned into fixed-size bricks that record
 * only moves of at least BrickSize, and placed left to right in equal-width columns against a
 * price axis. Render runs the whole path on every frame, calling ExtractValues, GenerateBricks and
 * DrawGrid in that order, and keeps no computed state between frames. Replacing ItemsSource, or
 * changing an observed collection while live subscriptions are attached, replays the entry
 * animation, which reveals the bricks from the left.
 */
using System.Collections.Specialized;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public partial class RenkoChart : ChartBase
{
    /// <summary>
    /// Items may be doubles, ints, or objects whose value is read through ValuePath.
    /// </summary>
    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<RenkoChart, System.Collections.IEnumerable?>(
            nameof(ItemsSource));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<RenkoChart, string?>(
            nameof(ValuePath));

    /// <summary>
    /// Price height of one brick. Render draws no bricks when it is zero or negative.
    /// </summary>
    public static readonly StyledProperty<double> BrickSizeProperty =
        AvaloniaProperty.Register<RenkoChart, double>(
            nameof(BrickSize), 10.0);

    /// <summary>
    /// Fill used for rising bricks. Every brick also gets a separate theme-coloured outline.
    /// </summary>
    public static readonly StyledProperty<IBrush?> UpBrushProperty =
        AvaloniaProperty.Register<RenkoChart, IBrush?>(
            nameof(UpBrush), Brushes.Green);

    /// <summary>
    /// Fill used for falling bricks.
    /// </summary>
    public static readonly StyledProperty<IBrush?> DownBrushProperty =
        AvaloniaProperty.Register<RenkoChart, IBrush?>(
            nameof(DownBrush), Brushes.Red);

    static RenkoChart()
    {
        AffectsRender<RenkoChart>(ItemsSourceProperty, ValuePathProperty, BrickSizeProperty, UpBrushProperty,
            DownBrushProperty);
        // Moves the CollectionChanged handler from the old source to the new one and restarts the
        // animation. The redraw itself comes from the AffectsRender registration.
        ItemsSourceProperty.Changed.AddClassHandler<RenkoChart>((x, e) =>
        {
            x.UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, x.OnCollectionChanged);
            x.ReplayAnimation();
        });
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // An edit to the collection restarts the reveal from the first brick as well as redrawing.
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Hands the current source in as the new value with no old value, then replays the
        // animation, because edits made while detached raised nothing.
        UpdateCollectionChangedSubscription(oldValue: null, ItemsSource, OnCollectionChanged);
        ReplayAnimation();
        InvalidateVisual();
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // The reverse of the attach call: the current source is passed as the old value and null
        // as the new value.
        UpdateCollectionChangedSubscription(ItemsSource, newValue: null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    public System.Collections.IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    public double BrickSize
    {
        get => GetValue(BrickSizeProperty);
        set => SetValue(BrickSizeProperty, value);
    }

    public IBrush? UpBrush
    {
        get => GetValue(UpBrushProperty);
        set => SetValue(UpBrushProperty, value);
    }

    public IBrush? DownBrush
    {
        get => GetValue(DownBrushProperty);
        set => SetValue(DownBrushProperty, value);
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new RenkoChartAutomationPeer(this);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = new Rect(Bounds.Size);

        if (bounds.Width <= 0 || bounds.Height <= 0)
        {
            return;
        }

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }

        HitRegions.Clear();
        if (ItemsSource == null || BrickSize <= 0)
        {
            return;
        }

        var titleHeight = MeasureTitleHeight();
        // Uses fixed margins: 40 on the left for the price labels, 10 below the title, 10 on the
        // right and 20 at the bottom.
        var plotBounds = new Rect(40, titleHeight + 10, bounds.Width - 50, bounds.Height - titleHeight - 30);

        var closes = ExtractValues();
        if (closes.Count == 0)
        {
            return;
        }

        var bricks = GenerateBricks(closes);
        if (bricks.Count == 0)
        {
            return;
        }

        // Takes the lower and upper end of every brick, so the range does not depend on which end
        // a falling brick reports as High.
        var minPrice = double.MaxValue;
        var maxPrice = double.MinValue;
        foreach (var brick in bricks)
        {
            minPrice = Math.Min(minPrice, Math.Min(brick.High, brick.Low));
            maxPrice = Math.Max(maxPrice, Math.Max(brick.High, brick.Low));
        }

        var priceRange = maxPrice - minPrice;

        if (priceRange == 0)
        {
            priceRange = BrickSize * 2;
        }

        // One brick of padding above and below keeps the extreme bricks off the plot edges. Bricks
        // spanning 100 to 120 with size 10 give an axis from 90 to 130.
        minPrice = minPrice - BrickSize;
        maxPrice = maxPrice + BrickSize;
        priceRange = maxPrice - minPrice;

        // Every brick gets an equal share of the plot width, so horizontal position depends on the
        // number of bricks, not on the number of closes.
        var brickWidth = plotBounds.Width / bricks.Count;

        if (double.IsInfinity(brickWidth) || double.IsNaN(brickWidth))
        {
            brickWidth = 30;
        }
        
        DrawGrid(context, plotBounds, minPrice, maxPrice);

        var easedProgress = EasedProgress;
        // With animation on, floor(count × progress) bricks are shown. For example, 10 bricks at
        // progress 0.55 show the first 5.
        var visibleCount = IsAnimationEnabled ? (int)(bricks.Count * easedProgress) : bricks.Count;

        HitRegions.Clear();

        for (var i = 0; i < visibleCount; i++)
        {
            var brick = bricks[i];
            var xPos = plotBounds.Left + (i * brickWidth);
            // Prices map linearly to y, with the axis minimum at the plot bottom. On a 90 to 130
            // axis with a plot height of 200, a brick with High 110 and Low 100 has its top 100
            // above the bottom and a height of 50.
            var yPos = plotBounds.Bottom - ((brick.High - minPrice) / priceRange * plotBounds.Height);
            var height = Math.Abs(plotBounds.Bottom - ((brick.Low - minPrice) / priceRange * plotBounds.Height) - yPos);

            // A brick is never drawn shorter than one unit.
            if (height < 1)
            {
                height = 1;
            }

            var brickRect = new Rect(xPos, yPos, brickWidth, height);
            var brushToUse = brick.IsUp ? UpBrush : DownBrush;
            context.DrawRectangle(brushToUse, null, brickRect);
            // The outline is white in dark mode and black otherwise, so neighbouring bricks of the
            // same colour stay distinct.
            context.DrawRectangle(null,
                PenCache.GetPen(IsDarkMode() ? Brushes.White : Brushes.Black, 1, null, PenLineCap.Flat,
                    PenLineJoin.Miter), brickRect);

            var dir = brick.IsUp ? "Up" : "Down";
            if (IsInteractive())
            {
                // Each hit region carries the brick's index, both prices to two decimals, and High
                // minus Low as its value.
                HitRegions.Add(new DataPointHitRegion(brickRect, null, i, $"{dir}: {brick.Low:N2} → {brick.High:N2}",
                    brick.High - brick.Low));
            }
        }
    }
    
    /// <summary>
    /// Only ICollection sources report a count; any other sequence gives 0.
    /// </summary>
    private static int GetCollectionCount(System.Collections.IEnumerable collection)
    {
        return (collection as System.Collections.ICollection)?.Count ?? 0;
    }
    
    /// <summary>
    /// Turns closes into fixed-size bricks. Continuing a trend needs a move of one brick; reversing
    /// needs two. Leftover moves smaller than a brick carry to the next close. Empty input gives no
    /// bricks.
    /// </summary>
    /// <summary>
    /// The closes of the items in source order: double and int items as they are, other items
    /// through ValuePath; items without a finite value are skipped.
    /// </summary>
    private List<double> ExtractValues()
    {
        var closes = new List<double>();
        if (ItemsSource == null)
        {
            return closes;
        }

        foreach (var item in ItemsSource)
        {
            var value = item switch
            {
                double d => d,
                int i => i,
                _ => string.IsNullOrEmpty(ValuePath) ? double.NaN : PropertyAccessor.GetDoubleValue(item, ValuePath)
            };
            if (double.IsFinite(value))
            {
                closes.Add(value);
            }
        }

        return closes;
    }

    /// <summary>
    /// The starting level is the first close rounded down to a multiple of BrickSize, and
    /// currentPrice stays on that grid. A reversal first steps one brick back from the last level
    /// without adding a brick. With size 10 and closes 103, 115, 121, 104, 98: the start is 100,
    /// 115 adds an up brick 100–110, and 121 adds 110–120. 104 is only 16 below, so nothing
    /// happens. 98 is 22 below, so the level drops to 110, one down brick 110–100 is added, and 2
    /// is carried.
    /// </summary>
    private List<Brick> GenerateBricks(List<double> closes)
    {
        var bricks = new List<Brick>();
        if (closes.Count == 0)
        {
            return bricks;
        }

        var currentPrice = closes[0];
        // For example, 103 with size 10 becomes 100, and -3 becomes -10.
        currentPrice = Math.Floor(currentPrice / BrickSize) * BrickSize;

        var currentDirection = 0;

        foreach (var close in closes)
        {
            var change = close - currentPrice;

            // Until the first brick forms, a move of one brick in either direction sets the trend.
            if (currentDirection == 0)
            {
                while (Math.Abs(change) >= BrickSize)
                {
                    if (change > 0)
                    {
                        bricks.Add(new Brick(currentPrice, currentPrice + BrickSize, true));
                        currentPrice += BrickSize;
                        change -= BrickSize;
                        currentDirection = 1;
                    }
                    else
                    {
                        bricks.Add(new Brick(currentPrice, currentPrice - BrickSize, false));
                        currentPrice -= BrickSize;
                        change += BrickSize;
                        currentDirection = -1;
                    }
                }
            }
            else if (currentDirection == 1)
            {
                if (change >= BrickSize)
                {
                    while (change >= BrickSize)
                    {
                        bricks.Add(new Brick(currentPrice, currentPrice + BrickSize, true));
                        currentPrice += BrickSize;
                        change -= BrickSize;
                    }
                }
                else if (change <= -2 * BrickSize)
                {
                    currentPrice -= BrickSize;
                    change += BrickSize;
                    currentDirection = -1;
                    while (change <= -BrickSize)
                    {
                        bricks.Add(new Brick(currentPrice, currentPrice - BrickSize, false));
                        currentPrice -= BrickSize;
                        change += BrickSize;
                    }
                }
            }
            else if (currentDirection == -1)
            {
                if (change <= -BrickSize)
                {
                    while (change <= -BrickSize)
                    {
                        bricks.Add(new Brick(currentPrice, currentPrice - BrickSize, false));
                        currentPrice -= BrickSize;
                        change += BrickSize;
                    }
                }
                else if (change >= 2 * BrickSize)
                {
                    currentPrice += BrickSize;
                    change -= BrickSize;
                    currentDirection = 1;
                    while (change >= BrickSize)
                    {
                        bricks.Add(new Brick(currentPrice, currentPrice + BrickSize, true));
                        currentPrice += BrickSize;
                        change -= BrickSize;
                    }
                }
            }
        }

        return bricks;
    }

    /// <summary>
    /// Draws only the left and bottom axes and six price labels running evenly from minPrice to
    /// maxPrice. Each label is right-aligned 5 units left of the axis and centred on its height.
    /// Labels have no decimals, so a 90 to 130 axis reads 90, 98, 106, 114, 122, 130.
    /// </summary>
    private void DrawGrid(DrawingContext context, Rect bounds, double minPrice, double maxPrice)
    {
        var axisPen = PenCache.GetPen(GetAxisBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        context.DrawLine(axisPen, new Point(bounds.Left, bounds.Top), new Point(bounds.Left, bounds.Bottom));
        context.DrawLine(axisPen, new Point(bounds.Left, bounds.Bottom), new Point(bounds.Right, bounds.Bottom));

        var semiBoldTypeface = CachedSemiBoldTypeface;

        var brush = GetAxisBrush();
        const int steps = 5;
        var valueRange = maxPrice - minPrice;
        var valueStep = valueRange / steps;

        for (var i = 0; i <= steps; i++)
        {
            var value = minPrice + (i * valueStep);
            var y = bounds.Bottom - ((value - minPrice) / valueRange * bounds.Height);

            var text = FormattedTextCache.GetFormattedText($"{value:F0}", 10, brush, semiBoldTypeface);
            context.DrawText(text, new Point(bounds.Left - text.Width - 5, y - (text.Height / 2)));
        }
    }

    /// <summary>
    /// Centres the title horizontally, 5 units below the top, in 14-point bold. Render calls it
    /// only for a non-empty Title.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var brush = GetAxisBrush();

        var text = FormattedTextCache.GetFormattedText(Title, 14, brush, typeface);

        context.DrawText(text, new Point((bounds.Width - text.Width) / 2.0, 5));
    }

    private double GetDoubleValue(object? item, string? path)
    {
        if (item is double d)
        {
            return d;
        }

        if (item is int i)
        {
            return i;
        }

        if (string.IsNullOrEmpty(path))
        {
            return 0;
        }

        var value = PropertyAccessor.GetPropertyValue<object?>(item!, path!);

        return value switch
        {
            null => 0,
            double d2 => d2,
            int i2 => i2,
            float f => f,
            decimal dec => (double)dec,
            long l => l,
            short s => s,
            byte b => b,
            _ => ToDouble(value)
        };
    }
    
    /// <summary>
    /// The message names the value's runtime type, and 0 is passed as the default result.
    /// </summary>
    private static double ToDouble(object value) =>
	    PropertyAccessor.ConvertToDoubleOrDefault(value,
		    "converting Renko chart value from '" + value.GetType().Name + "'", 0);

    /// <summary>
    /// Axis colour used for the axes, the labels and the title: light grey in dark mode, black
    /// otherwise.
    /// </summary>
    private IBrush GetAxisBrush()
    {
        return IsDarkMode() ? Brushes.LightGray : Brushes.Black;
    }
}
