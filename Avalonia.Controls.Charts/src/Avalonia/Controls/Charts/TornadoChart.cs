/*
 * Draws a tornado chart in which each non-null item of ItemsSource becomes one row, with one bar
 * extending left from a central axis and another extending right. Both bars are scaled against the
 * largest absolute value found on either side across all rows. Values and labels are read through
 * property paths, using getters that PropertyAccessor builds for the current item type. The
 * computed rows and their maximum are cached until the ItemsSource changes, a collection-changed
 * notification arrives or a path changes. Render splits the plot into equal horizontal bands,
 * applies animation progress and highlighting, and records hit regions for interaction.
 */
using Avalonia;
using Avalonia.Collections;
using Avalonia.Media;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Tornado chart for sensitivity analysis showing the impact of different variables
/// </summary>
public class TornadoChart : HighlightableChartBase
{
    /// <summary>
    /// These colors are used only when LeftBrush or RightBrush is null; they are wrapped through
    /// SolidBrushCache at full opacity.
    /// </summary>
    private static readonly Color DefaultLeftBrush = Color.Parse("#E91E63");
    private static readonly Color DefaultRightBrush = Color.Parse("#2196F3");
    /// <summary>
    /// These getters belong to _cachedItemType and are rebuilt whenever an item's runtime type
    /// differs from the previous item's type, so a source that alternates between types rebuilds
    /// them at each switch.
    /// </summary>
    private Func<object, double>? _leftGetter;
    private Func<object, double>? _rightGetter;
    private Func<object, string>? _labelGetter;
    private Type? _cachedItemType;
    /// <summary>
    /// Holds the materialized rows from the last computation; it is null until the first render
    /// that finds an ItemsSource.
    /// </summary>
    private List<(string Label, double Left, double Right)>? _cachedTornadoData = null;
    /// <summary>
    /// Paired with _cachedTornadoData; once computed it is never 0, because an all-zero data set is
    /// stored as 1.
    /// </summary>
    private double _cachedMaxValue = 0;
    /// <summary>
    /// Starts true, but Render still computes on the first pass because it also requires
    /// _cachedTornadoData to be non-null.
    /// </summary>
    private bool _isCacheValid = true;

    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<TornadoChart, IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string> LeftValuePathProperty =
        AvaloniaProperty.Register<TornadoChart, string>(nameof(LeftValuePath));

    public static readonly StyledProperty<string> RightValuePathProperty =
        AvaloniaProperty.Register<TornadoChart, string>(nameof(RightValuePath));

    public static readonly StyledProperty<string> LabelPathProperty =
        AvaloniaProperty.Register<TornadoChart, string>(nameof(LabelPath));

    public static readonly StyledProperty<IBrush?> LeftBrushProperty =
        AvaloniaProperty.Register<TornadoChart, IBrush?>(nameof(LeftBrush));

    public static readonly StyledProperty<IBrush?> RightBrushProperty =
        AvaloniaProperty.Register<TornadoChart, IBrush?>(nameof(RightBrush));

    /// <summary>
    /// This is a fraction of each row's band, not pixels: a 50-pixel band gives a 35-pixel bar with
    /// 7.5 pixels free above and below.
    /// </summary>
    public static readonly StyledProperty<double> BarHeightProperty =
        AvaloniaProperty.Register<TornadoChart, double>(nameof(BarHeight), 0.7);

    /// <summary>
    /// Measured in pixels on each side of the axis, so the two bars of a row sit 2 × CenterGap
    /// apart.
    /// </summary>
    public static readonly StyledProperty<double> CenterGapProperty =
        AvaloniaProperty.Register<TornadoChart, double>(nameof(CenterGap), 4);

    /// <summary>
    /// Clears the item type and getters as well as the validity flag; otherwise GetTornadoData
    /// would see a matching type and keep getters built from the old paths.
    /// </summary>
    private void InvalidateTornadoCache()
    {
        _isCacheValid = false;
        _cachedItemType = null;
        _leftGetter = null;
        _rightGetter = null;
        _labelGetter = null;
    }

    /// <summary>
    /// Brush, bar height and gap changes only redraw, because the cached rows do not depend on
    /// them. A path change also drops the cache. An ItemsSource change additionally moves the
    /// collection subscription.
    /// </summary>
    static TornadoChart()
    {
        AffectsRender<TornadoChart>(ItemsSourceProperty, LeftValuePathProperty, 
            RightValuePathProperty, LabelPathProperty,
            LeftBrushProperty, RightBrushProperty, BarHeightProperty, CenterGapProperty);
        ItemsSourceProperty.Changed.AddClassHandler<TornadoChart>((x, e) =>
        {
            x.OnDataChanged(e);
        });
        
        LeftValuePathProperty.Changed.AddClassHandler<TornadoChart>((x, e) =>
        {
            x.InvalidateTornadoCache();
        });
        
        RightValuePathProperty.Changed.AddClassHandler<TornadoChart>((x, e) =>
        {
            x.InvalidateTornadoCache();
        });
        
        LabelPathProperty.Changed.AddClassHandler<TornadoChart>((x, e) =>
        {
            x.InvalidateTornadoCache();
        });
    }

    /// <summary>
    /// Moves the collection-changed handler from the old source to the new one, drops the cache and
    /// restarts the entry animation so the new data animates in.
    /// </summary>
    private void OnDataChanged(AvaloniaPropertyChangedEventArgs args)
    {
        UpdateCollectionChangedSubscription(args.OldValue, args.NewValue, OnCollectionChanged);
        InvalidateTornadoCache();
        ReplayAnimation();
    }

    /// <summary>
    /// An in-place collection mutation changes no property, so AffectsRender does not fire;
    /// InvalidateVisual is needed here to schedule the redraw.
    /// </summary>
    private void OnCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        InvalidateTornadoCache();
        ReplayAnimation();
        InvalidateVisual();
    }

    /// <summary>
    /// Resubscribes to the current source, passing null as the old value, and drops the cache
    /// because the collection may have changed while no handler was attached.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
        InvalidateTornadoCache();
        InvalidateVisual();
    }

    /// <summary>
    /// The chart's own handler is removed before the base detaches its subscriptions, which is the
    /// reverse of the attach order.
    /// </summary>
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override Avalonia.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
        return new TornadoChartAutomationPeer(this);
    }

    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string LeftValuePath
    {
        get => GetValue(LeftValuePathProperty);
        set => SetValue(LeftValuePathProperty, value);
    }

    public string RightValuePath
    {
        get => GetValue(RightValuePathProperty);
        set => SetValue(RightValuePathProperty, value);
    }

    public string LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    public IBrush? LeftBrush
    {
        get => GetValue(LeftBrushProperty);
        set => SetValue(LeftBrushProperty, value);
    }

    public IBrush? RightBrush
    {
        get => GetValue(RightBrushProperty);
        set => SetValue(RightBrushProperty, value);
    }

    public double BarHeight
    {
        get => GetValue(BarHeightProperty);
        set => SetValue(BarHeightProperty, value);
    }

    public double CenterGap
    {
        get => GetValue(CenterGapProperty);
        set => SetValue(CenterGapProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        // The diagnostics scope is disposed when Render returns, including on every early return
        // below.
        using var profiler = BeginRenderDiagnosticsScope(context);
        
        // Record source data points for auto-highlighting
        RecordRenderSourceDataPoints(ItemsSource);
        
        // Source data points are recorded before the base render and before any early exit, so
        // auto-highlighting sees the current source even when nothing is plotted.
        base.Render(context);

        // Define bounds early for scaling checks
        var bounds = new Rect(Bounds.Size);

        // Safety check: don't render in unmeasured contexts
        if (bounds.Width <= 0 || bounds.Height <= 0) return;

        // Draw title using ChartBase method (only if title is set)
        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, bounds);
        }
        
        // Hit regions are cleared before the null-source exit, so regions from an earlier render
        // cannot linger after ItemsSource is set to null.
        HitRegions.Clear();
        // Nothing to plot without a data source
        if (ItemsSource == null)
            return;

        // Use cached tornado data if available and valid
        List<(string Label, double Left, double Right)> tornadoData;
        double maxValue;
        
        // Both conditions are required: a valid flag with no stored rows still forces a
        // recomputation.
        if (_isCacheValid && _cachedTornadoData != null)
        {
            // Use cached data for performance
            tornadoData = _cachedTornadoData;
            maxValue = _cachedMaxValue;
        }
        else
        {
            // Calculate new data
            tornadoData = GetTornadoData().ToList();
            maxValue = 0;
            foreach (var d in tornadoData)
            {
                var absLeft = Math.Abs(d.Left);
                var absRight = Math.Abs(d.Right);
                if (absLeft > maxValue) maxValue = absLeft;
                if (absRight > maxValue) maxValue = absRight;
            }
            
            // Ensure minimum scale for visibility
            if (maxValue == 0) maxValue = 1.0;
            
            // Cache the calculated data
            _cachedTornadoData = tornadoData;
            _cachedMaxValue = maxValue;
            _isCacheValid = true;
        }

        // When no rows exist, only the title and nothing else is drawn.
        if (tornadoData.Count == 0 || tornadoData == null) return;
        // The plot leaves an 80-pixel label column on the left and 20 pixels on the right, and
        // starts 10 pixels below the title; on a 500 × 300 control with a 20-pixel title, the plot
        // is 400 × 260 at (80, 30).
        var titleHeight = MeasureTitleHeight();
        var labelAreaWidth = 80;
        var plotArea = new Rect(
            labelAreaWidth,
            titleHeight + 10,
            bounds.Width - labelAreaWidth - 20,
            bounds.Height - titleHeight - 20);
        // The band height is the plot height divided by the row count, so 260 pixels over 4 rows
        // gives 65-pixel bands and, at the default BarHeight, 45.5-pixel bars.
        var barAreaHeight = plotArea.Height / tornadoData.Count;
        var barHeight = barAreaHeight * BarHeight;
        // The axis is centered in the plot area, not in the control, because the label column
        // shifts the plot to the right.
        var centerX = plotArea.Left + plotArea.Width / 2;
        
        var leftBrush = LeftBrush ?? SolidBrushCache.GetSolidBrush(DefaultLeftBrush, 1);
        var rightBrush = RightBrush ?? SolidBrushCache.GetSolidBrush(DefaultRightBrush, 1);
        var axisPen = PenCache.GetPen(Foreground ?? Brushes.Gray, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        
        // Draw center axis
        context.DrawLine(axisPen,
            new Point(centerX, plotArea.Top),
            new Point(centerX, plotArea.Bottom));
        
        // Animation progress for this render pass
        double progress = EasedProgress;

        // Clear previous hit regions for new render pass
        HitRegions.Clear();

        // Draw bars
        for (int i = 0; i < tornadoData.Count; i++)
        {
            var item = tornadoData[i];
            // The bar is centered in its band; with 65-pixel bands and 45.5-pixel bars, row 1
            // starts at plotArea.Top + 65 + 9.75.
            var barY = plotArea.Top + (i * barAreaHeight) + (barAreaHeight - barHeight) / 2;

            // Apply highlight to left brush
            var highlightedLeftBrush = leftBrush;
            var highlightedRightBrush = rightBrush;
            // Highlight brushes are requested only when highlighting is both enabled and currently
            // active, and the row index selects which row is emphasized.
            if (IsHighlightEnabled && IsHighlightActive)
            {
                highlightedLeftBrush = GetHighlightBrush(leftBrush, this, i);
                highlightedRightBrush = GetHighlightBrush(rightBrush, this, i);
            }

            // Left bar (negative direction from center)
            var leftWidth = (Math.Abs(item.Left / maxValue)) * ((plotArea.Width / 2) - CenterGap);
            var animatedLeftWidth = IsAnimationEnabled ? leftWidth * progress : leftWidth;
            // The rectangle's right edge stays fixed at centerX − CenterGap, so during animation
            // the left bar grows outward toward the label column.
            var leftRect = new Rect(
                centerX - CenterGap - animatedLeftWidth,
                barY,
                animatedLeftWidth,
                barHeight);
            context.DrawRectangle(highlightedLeftBrush, null, leftRect, 2, 2);

            // Hit regions are added only for interactive charts, with the label tagged " (Left)"
            // so the two bars of a row can be told apart.
            if (IsInteractive())
            {
                HitRegions.Add(new DataPointHitRegion(leftRect, this, i, item.Label + " (Left)", item.Left));
            }

            // Right bar (positive direction from center)
            var rightWidth = (Math.Abs(item.Right / maxValue)) * ((plotArea.Width / 2) - CenterGap);
            var animatedRightWidth = IsAnimationEnabled ? rightWidth * progress : rightWidth;
            var rightRect = new Rect(
                centerX + CenterGap,
                barY,
                animatedRightWidth,
                barHeight);
            context.DrawRectangle(highlightedRightBrush, null, rightRect, 2, 2);

            if (IsInteractive())
            {
                HitRegions.Add(new DataPointHitRegion(rightRect, this, i, item.Label + " (Right)", item.Right));
            }

            // Label
            if (!string.IsNullOrEmpty(item.Label))
            {
                var typeface = CachedTypeface;
                var labelText = FormattedTextCache.GetFormattedText(
                    item.Label,
                    10,
                    GetEffectiveLabelForeground(),
                    typeface);
                
                context.DrawText(labelText, new Point(5, barY + (barHeight - labelText.Height) / 2));
            }
        }
    }

    /// <summary>
    /// Overrides the base title with a 16-point bold title centered horizontally, 5 pixels from the
    /// top.
    /// </summary>
    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var boldTypeface = CachedBoldTypeface;
        var titleText = FormattedTextCache.GetFormattedText(
            Title,
            16,
            GetEffectiveLabelForeground(),
            boldTypeface);
        
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    /// <summary>
    /// A lazy iterator that yields one tuple per non-null item and skips null items without
    /// producing a row. Because it writes the getter fields, it must only be enumerated from
    /// Render, where the results are materialized.
    /// </summary>
    private IEnumerable<(string Label, double Left, double Right)> GetTornadoData()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            if (item == null) continue;

            var itemType = item.GetType();
            // Getters are rebuilt only when the runtime type changes; a null path is passed to
            // CreateGetter as an empty string.
            if (_cachedItemType != itemType)
            {
                _cachedItemType = itemType;
                _leftGetter = PropertyAccessor.CreateGetter<double>(itemType, LeftValuePath ?? string.Empty);
                _rightGetter = PropertyAccessor.CreateGetter<double>(itemType, RightValuePath ?? string.Empty);
                _labelGetter = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
            }
            // When CreateGetter yields no getter, each item falls back to a per-call
            // GetPropertyValue lookup using the raw path; otherwise the getter is invoked with NaN
            // as the default.
            var left = _leftGetter is not null
                ? PropertyAccessor.InvokeOrDefault(_leftGetter, item, $"reading tornado value from '{itemType.Name}'", double.NaN)
                : PropertyAccessor.GetPropertyValue<double>(item, LeftValuePath);
            var right = _rightGetter is not null
                ? PropertyAccessor.InvokeOrDefault(_rightGetter, item, $"reading tornado value from '{itemType.Name}'", double.NaN)
                : PropertyAccessor.GetPropertyValue<double>(item, RightValuePath);
            // Unlike the two values, the label getter is called directly rather than through
            // InvokeOrDefault.
            var label = _labelGetter is not null
                ? _labelGetter(item)
                : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);
            yield return (label, left, right);
        }
    }
}
