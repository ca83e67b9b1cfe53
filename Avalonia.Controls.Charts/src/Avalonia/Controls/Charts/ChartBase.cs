using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Rendering.Composition;
using Avalonia.Styling;
using Avalonia.Threading;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Abstract base class for all charts: title, legend, palette and theme brushes, the entrance
/// animation, hit regions with hover highlight, clicks and selection, live collection
/// subscriptions, render diagnostics and export.
/// </summary>
public abstract class ChartBase : TemplatedControl
{
    private static readonly IReadOnlyList<IBrush> DefaultPalette = new[]
    {
        "#2196F3", "#F44336", "#4CAF50", "#FFC107", "#9C27B0", "#00BCD4", "#795548", "#607D8B",
        "#FF9800", "#3F51B5"
    }.Select(c => (IBrush)SolidBrushCache.GetSolidBrush(Color.Parse(c))).ToArray();

    private static readonly ChartDrawingScope EmptyScope = new(null);

    /// <summary>
    /// Defines the <see cref="Title"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> TitleProperty =
        AvaloniaProperty.Register<ChartBase, string?>(nameof(Title));

    /// <summary>
    /// Defines the <see cref="ShowLegend"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLegendProperty =
        AvaloniaProperty.Register<ChartBase, bool>(nameof(ShowLegend), true);

    /// <summary>
    /// Defines the <see cref="LegendPosition"/> property.
    /// </summary>
    public static readonly StyledProperty<LegendPosition> LegendPositionProperty =
        AvaloniaProperty.Register<ChartBase, LegendPosition>(nameof(LegendPosition), LegendPosition.Bottom);

    /// <summary>
    /// Defines the <see cref="LegendAlignment"/> property.
    /// </summary>
    public static readonly StyledProperty<LegendAlignment> LegendAlignmentProperty =
        AvaloniaProperty.Register<ChartBase, LegendAlignment>(nameof(LegendAlignment), LegendAlignment.Center);

    /// <summary>
    /// Defines the <see cref="LegendOffset"/> property.
    /// </summary>
    public static readonly StyledProperty<Point> LegendOffsetProperty =
        AvaloniaProperty.Register<ChartBase, Point>(nameof(LegendOffset), new Point(10, 10));

    /// <summary>
    /// Defines the <see cref="ToggleSeriesVisibility"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ToggleSeriesVisibilityProperty =
        AvaloniaProperty.Register<ChartBase, bool>(nameof(ToggleSeriesVisibility), true);

    /// <summary>
    /// Defines the <see cref="Palette"/> property.
    /// </summary>
    public static readonly StyledProperty<IReadOnlyList<IBrush>?> PaletteProperty =
        AvaloniaProperty.Register<ChartBase, IReadOnlyList<IBrush>?>(nameof(Palette));

    /// <summary>
    /// Defines the <see cref="LabelForeground"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> LabelForegroundProperty =
        AvaloniaProperty.Register<ChartBase, IBrush?>(nameof(LabelForeground));

    /// <summary>
    /// Defines the <see cref="IsAnimationEnabled"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsAnimationEnabledProperty =
        AvaloniaProperty.Register<ChartBase, bool>(nameof(IsAnimationEnabled), true);

    /// <summary>
    /// Defines the <see cref="AnimationDuration"/> property.
    /// </summary>
    public static readonly StyledProperty<TimeSpan> AnimationDurationProperty =
        AvaloniaProperty.Register<ChartBase, TimeSpan>(nameof(AnimationDuration), TimeSpan.FromMilliseconds(600));

    /// <summary>
    /// Defines the <see cref="AnimationProgress"/> property.
    /// </summary>
    public static readonly StyledProperty<double> AnimationProgressProperty =
        AvaloniaProperty.Register<ChartBase, double>(nameof(AnimationProgress), 1.0);

    /// <summary>
    /// Defines the <see cref="IsTooltipEnabled"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsTooltipEnabledProperty =
        AvaloniaProperty.Register<ChartBase, bool>(nameof(IsTooltipEnabled), true);

    private readonly List<ChartLegendItem> _defaultLegendItems = new();
    private bool _defaultLegendItemsDirty = true;
    private DispatcherTimer? _animationTimer;
    private long _animationStarted;
    private Typeface? _typeface;
    private Typeface? _boldTypeface;
    private Typeface? _semiBoldTypeface;
    private object? _hoveredSource;
    private int _hoveredIndex = -1;
    private int _renderSourceDataPoints;
    private int _renderedDataPoints;
    private int _decimatedSourceDataPoints;
    private int _renderGeometry;
    private TimeSpan _axisMeasureTime;

    static ChartBase()
    {
        AffectsRender<ChartBase>(TitleProperty, ShowLegendProperty, LegendPositionProperty, LegendAlignmentProperty,
            LegendOffsetProperty, PaletteProperty, LabelForegroundProperty, AnimationProgressProperty);
    }

    protected ChartBase()
    {
        Tooltip = new ChartTooltip(this);
        ActualThemeVariantChanged += (_, _) =>
        {
            InvalidateRenderCache();
            InvalidateVisual();
        };
    }

    /// <summary>Gets or sets the chart title drawn above the plot.</summary>
    public string? Title
    {
        get => GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    /// <summary>Gets or sets whether the legend is shown.</summary>
    public bool ShowLegend
    {
        get => GetValue(ShowLegendProperty);
        set => SetValue(ShowLegendProperty, value);
    }

    /// <summary>Gets or sets the side the legend is placed on.</summary>
    public LegendPosition LegendPosition
    {
        get => GetValue(LegendPositionProperty);
        set => SetValue(LegendPositionProperty, value);
    }

    /// <summary>Gets or sets how legend entries are aligned along their side.</summary>
    public LegendAlignment LegendAlignment
    {
        get => GetValue(LegendAlignmentProperty);
        set => SetValue(LegendAlignmentProperty, value);
    }

    /// <summary>Gets or sets the offset from the plot's top-left corner of a floating legend.</summary>
    public Point LegendOffset
    {
        get => GetValue(LegendOffsetProperty);
        set => SetValue(LegendOffsetProperty, value);
    }

    /// <summary>Gets or sets whether clicking a legend entry toggles what it stands for.</summary>
    public bool ToggleSeriesVisibility
    {
        get => GetValue(ToggleSeriesVisibilityProperty);
        set => SetValue(ToggleSeriesVisibilityProperty, value);
    }

    /// <summary>Gets or sets the brushes given to series and items in turn; null uses the default palette.</summary>
    public IReadOnlyList<IBrush>? Palette
    {
        get => GetValue(PaletteProperty);
        set => SetValue(PaletteProperty, value);
    }

    /// <summary>Gets or sets the brush of labels; null follows Foreground and the theme.</summary>
    public IBrush? LabelForeground
    {
        get => GetValue(LabelForegroundProperty);
        set => SetValue(LabelForegroundProperty, value);
    }

    /// <summary>Gets or sets whether data changes replay the entrance animation.</summary>
    public bool IsAnimationEnabled
    {
        get => GetValue(IsAnimationEnabledProperty);
        set => SetValue(IsAnimationEnabledProperty, value);
    }

    /// <summary>Gets or sets how long the entrance animation runs.</summary>
    public TimeSpan AnimationDuration
    {
        get => GetValue(AnimationDurationProperty);
        set => SetValue(AnimationDurationProperty, value);
    }

    /// <summary>Gets the progress of the entrance animation, from 0 to 1.</summary>
    public double AnimationProgress
    {
        get => GetValue(AnimationProgressProperty);
        protected set => SetValue(AnimationProgressProperty, value);
    }

    /// <summary>Gets the animation progress with a cubic ease-out applied.</summary>
    protected double EasedProgress => 1 - Math.Pow(1 - Math.Clamp(AnimationProgress, 0, 1), 3);

    /// <summary>Gets or sets whether hovering a data point shows its tooltip.</summary>
    public bool IsTooltipEnabled
    {
        get => GetValue(IsTooltipEnabledProperty);
        set => SetValue(IsTooltipEnabledProperty, value);
    }

    /// <summary>Gets or sets whether rendering records its counts and timings.</summary>
    public bool AreRenderDiagnosticsEnabled { get; set; }

    /// <summary>A reusable list of points for the chart's drawing code.</summary>
    protected List<Point> PointBuffer { get; } = new();

    /// <summary>
    /// The hit regions of the last render: data points, then legend entries (category
    /// "LEGEND_ITEM"). Later regions lie on top.
    /// </summary>
    internal List<DataPointHitRegion> HitRegions { get; } = new();

    /// <summary>
    /// The hover and click tooltip of the chart; a chart that shows its own tooltips disposes it.
    /// </summary>
    internal ChartTooltip? Tooltip { get; set; }

    /// <summary>Raised when clicking a data point, before selection is applied.</summary>
    internal event EventHandler<DataPointClickedEventArgs>? InternalClickHandlers;

    /// <summary>Occurs when the pointer moves onto a data point.</summary>
    public event EventHandler<DataPointHoveredEventArgs>? DataPointHovered;

    /// <summary>Occurs when a legend entry is clicked.</summary>
    public event EventHandler<LegendItemClickedEventArgs>? LegendItemClicked;

    /// <summary>Occurs when an export finished successfully.</summary>
    public event EventHandler<ChartExportCompletedEventArgs>? ExportCompleted;

    /// <summary>Occurs when an export failed.</summary>
    public event EventHandler<ChartExportFailedEventArgs>? ExportFailed;

    #region Typefaces and theme brushes

    internal Typeface CachedTypeface => _typeface ??= new Typeface(FontFamily, FontStyle.Normal, FontWeight.Normal);

    protected Typeface CachedBoldTypeface => _boldTypeface ??= new Typeface(FontFamily, FontStyle.Normal, FontWeight.Bold);

    protected Typeface CachedSemiBoldTypeface => _semiBoldTypeface ??= new Typeface(FontFamily, FontStyle.Normal, FontWeight.SemiBold);

    /// <summary>Gets whether the chart currently shows the dark theme.</summary>
    internal bool IsDarkMode() => ActualThemeVariant == ThemeVariant.Dark;

    internal IBrush GetThemeAwareForeground() => IsDarkMode() ? Brushes.White : Brushes.Black;

    /// <summary>The label brush: LabelForeground, then Foreground, then the theme's text colour.</summary>
    internal IBrush GetEffectiveLabelForeground() => LabelForeground ?? Foreground ?? GetThemeAwareForeground();

    protected Color GetThemeAwareTrackColor() => IsDarkMode() ? Color.FromRgb(0x42, 0x42, 0x42) : Color.FromRgb(0xE0, 0xE0, 0xE0);

    /// <summary>Black on light brushes and white on dark ones, by relative luminance.</summary>
    protected static IBrush GetContrastBrush(IBrush? background)
    {
        var color = SolidBrushCache.GetEffectiveColor(background, Colors.White);
        var luminance = (0.299 * color.R + 0.587 * color.G + 0.114 * color.B) / 255;
        return luminance > 0.5 ? Brushes.Black : Brushes.White;
    }

    protected IBrush GetEffectiveAxisBrush() =>
        (this as IAxisBrushChart)?.AxisBrush ?? (IsDarkMode() ? Brushes.LightGray : Brushes.Gray);

    protected IBrush GetEffectiveGridLineBrush() =>
        (this as IGridLineBrushChart)?.GridLineBrush
        ?? SolidBrushCache.GetSolidBrush(IsDarkMode() ? Color.FromRgb(0x50, 0x50, 0x50) : Color.FromRgb(0xE0, 0xE0, 0xE0));

    internal Pen AxisPen => PenCache.GetPen(GetEffectiveAxisBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);

    protected Pen GridPen => PenCache.GetPen(GetEffectiveGridLineBrush(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);

    /// <summary>The palette brush for an index, repeating the palette for larger indexes.</summary>
    protected internal IBrush GetSeriesBrush(int index)
    {
        var palette = Palette is { Count: > 0 } custom ? custom : DefaultPalette;
        return palette[((index % palette.Count) + palette.Count) % palette.Count];
    }

    protected Color GetSeriesColor(int index) => SolidBrushCache.GetEffectiveColor(GetSeriesBrush(index), Colors.Gray);

    #endregion

    #region Layout helpers

    /// <summary>The height the title takes at the top, 0 without a title.</summary>
    protected double MeasureTitleHeight()
    {
        if (string.IsNullOrEmpty(Title))
            return 0;

        return FormattedTextCache.GetFormattedText(Title, 16, GetEffectiveLabelForeground(), CachedBoldTypeface).Height + 10;
    }

    /// <summary>Draws the title centred at the top of the bounds.</summary>
    protected virtual void DrawTitle(DrawingContext context, Rect bounds)
    {
        if (string.IsNullOrEmpty(Title))
            return;

        var text = FormattedTextCache.GetFormattedText(Title, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
        context.DrawText(text, new Point(bounds.X + (bounds.Width - text.Width) / 2, bounds.Y + 5));
    }

    /// <summary>The bounds below the title.</summary>
    protected Rect GetPlotBoundsWithTitle(Rect bounds)
    {
        var titleHeight = MeasureTitleHeight();
        return new Rect(bounds.X, bounds.Y + titleHeight, bounds.Width, Math.Max(0, bounds.Height - titleHeight));
    }

    /// <summary>
    /// The bounds below the title less the legend's side; a floating or hidden legend takes no
    /// room, and a floating one is placed at LegendOffset inside the plot.
    /// </summary>
    protected Rect GetPlotBoundsWithTitleAndLegend(Rect bounds, out Rect legendBounds)
    {
        var plot = GetPlotBoundsWithTitle(bounds);
        legendBounds = default;
        if (!ShowLegend || GetLegendItemsCore().Count == 0)
            return plot;

        var size = MeasureLegendContent(plot.Size);
        if (size.Width <= 0 || size.Height <= 0)
            return plot;

        const double gap = 5;
        switch (LegendPosition)
        {
            case LegendPosition.Top:
                legendBounds = new Rect(plot.X, plot.Y, plot.Width, size.Height);
                return new Rect(plot.X, plot.Y + size.Height + gap, plot.Width, Math.Max(0, plot.Height - size.Height - gap));
            case LegendPosition.Bottom:
                legendBounds = new Rect(plot.X, plot.Bottom - size.Height, plot.Width, size.Height);
                return new Rect(plot.X, plot.Y, plot.Width, Math.Max(0, plot.Height - size.Height - gap));
            case LegendPosition.Left:
                legendBounds = new Rect(plot.X + gap, plot.Y + AlignOffset(plot.Height, size.Height), size.Width, size.Height);
                return new Rect(plot.X + size.Width + 2 * gap, plot.Y, Math.Max(0, plot.Width - size.Width - 2 * gap), plot.Height);
            case LegendPosition.Right:
                legendBounds = new Rect(plot.Right - size.Width - gap, plot.Y + AlignOffset(plot.Height, size.Height), size.Width, size.Height);
                return new Rect(plot.X, plot.Y, Math.Max(0, plot.Width - size.Width - 2 * gap), plot.Height);
            default:
                legendBounds = new Rect(plot.X + LegendOffset.X, plot.Y + LegendOffset.Y, size.Width, size.Height);
                return plot;
        }
    }

    private double AlignOffset(double available, double size) => LegendAlignment switch
    {
        LegendAlignment.Near => 0,
        LegendAlignment.Far => Math.Max(0, available - size),
        _ => Math.Max(0, (available - size) / 2)
    };

    /// <summary>The area the plot content occupies in the given bounds.</summary>
    protected virtual Rect GetPlotAreaContentBounds(Rect bounds) => GetPlotBoundsWithTitle(bounds);

    /// <summary>Fills the plot area with the chart's PlotAreaBackground, when it has one.</summary>
    protected void DrawPlotAreaBackground(DrawingContext context, Rect plotArea)
    {
        if ((this as IPlotAreaBackgroundChart)?.PlotAreaBackground is { } background)
            context.DrawRectangle(background, null, plotArea);
    }

    /// <summary>
    /// Clips to the plot area widened by padding. While the animation runs the clip reveals the
    /// plot from the left; once it has finished the clip is kept only when asked for.
    /// </summary>
    internal static IDisposable PushAnimatedClip(DrawingContext context, Rect plotArea, double progress, bool clipToPlotArea, double padding)
    {
        progress = double.IsFinite(progress) ? Math.Clamp(progress, 0, 1) : 1;
        if (progress >= 1 && !clipToPlotArea)
            return EmptyScope;

        var clip = plotArea.Inflate(Math.Max(0, padding));
        clip = clip.WithWidth(clip.Width * progress);
        return context.PushClip(clip);
    }

    /// <summary>Whether the point lies in the rectangle, allowing half a pixel for rounding.</summary>
    internal static bool ContainsWithTolerance(Rect rect, Point point) => rect.Inflate(0.5).Contains(point);

    /// <summary>
    /// Clips a segment to the rectangle (Liang-Barsky); false when no part of it lies inside.
    /// </summary>
    internal static bool ClipSegmentToRect(Rect rect, Point start, Point end, out Point clippedStart, out Point clippedEnd)
    {
        double t0 = 0, t1 = 1, dx = end.X - start.X, dy = end.Y - start.Y;
        clippedStart = start;
        clippedEnd = end;
        foreach (var (p, q) in new[] { (-dx, start.X - rect.Left), (dx, rect.Right - start.X), (-dy, start.Y - rect.Top), (dy, rect.Bottom - start.Y) })
        {
            if (p == 0)
            {
                if (q < 0)
                    return false;
                continue;
            }

            var t = q / p;
            if (p < 0)
                t0 = Math.Max(t0, t);
            else
                t1 = Math.Min(t1, t);
            if (t0 > t1)
                return false;
        }

        clippedStart = new Point(start.X + t0 * dx, start.Y + t0 * dy);
        clippedEnd = new Point(start.X + t1 * dx, start.Y + t1 * dy);
        return true;
    }

    /// <summary>The brush an item names through the path, or the fallback.</summary>
    internal virtual IBrush ResolvePointBrush(object? item, string? path, IBrush fallback) =>
        item != null && !string.IsNullOrEmpty(path) ? PropertyAccessor.GetPropertyValue<IBrush>(item, path) ?? fallback : fallback;

    /// <summary>
    /// Draws a series' marker at the point, when it shows markers: the series' marker brushes and size unless given, the
    /// item's own brush through PointBrushPath, and the selection outline when it is selected.
    /// </summary>
    internal void DrawSeriesMarker(DrawingContext context, Point point, CartesianSeries series, IBrush fill, IBrush? stroke,
        double? size = null, object? pointData = null, IDashStyle? dashStyle = null, MarkerShape? markerShape = null)
    {
        var markerSize = size ?? series.MarkerSize;
        if (!series.ShowMarkers || !double.IsFinite(markerSize) || markerSize <= 0 || !double.IsFinite(point.X) || !double.IsFinite(point.Y))
            return;

        fill = ResolvePointBrush(pointData, series.PointBrushPath, series.MarkerFill ?? fill);
        var thickness = double.IsNaN(series.MarkerStrokeThickness) ? series.StrokeThickness : series.MarkerStrokeThickness;
        var pen = stroke != null && thickness > 0 ? PenCache.GetPen(series.MarkerStroke ?? stroke, thickness, dashStyle, PenLineCap.Flat, PenLineJoin.Miter) : null;
        var r = markerSize / 2;
        switch (markerShape ?? series.MarkerShape)
        {
            case MarkerShape.Square:
                context.DrawRectangle(fill, pen, new Rect(point.X - r, point.Y - r, markerSize, markerSize));
                break;
            case MarkerShape.Diamond:
            case MarkerShape.Triangle:
                var geometry = new StreamGeometry();
                using (var ctx = geometry.Open())
                {
                    if (markerShape == MarkerShape.Triangle || (markerShape == null && series.MarkerShape == MarkerShape.Triangle))
                    {
                        ctx.BeginFigure(new Point(point.X, point.Y - r), true);
                        ctx.LineTo(new Point(point.X + r, point.Y + r));
                        ctx.LineTo(new Point(point.X - r, point.Y + r));
                    }
                    else
                    {
                        ctx.BeginFigure(new Point(point.X, point.Y - r), true);
                        ctx.LineTo(new Point(point.X + r, point.Y));
                        ctx.LineTo(new Point(point.X, point.Y + r));
                        ctx.LineTo(new Point(point.X - r, point.Y));
                    }

                    ctx.EndFigure(true);
                }

                context.DrawGeometry(fill, pen, geometry);
                break;
            default:
                context.DrawEllipse(fill, pen, point, r, r);
                break;
        }
    }

    /// <summary>
    /// Draws a series' value label centred above the point, formatted by LabelFormat ({0} the
    /// value, {1} the category).
    /// </summary>
    internal void DrawSeriesDataLabel(DrawingContext context, Point point, object? category, double value, CartesianSeries series)
    {
        var text = string.Format(System.Globalization.CultureInfo.CurrentCulture, series.LabelFormat ?? "{0:0.##}", value, category);
        var layout = FormattedTextCache.GetFormattedText(text, series.LabelFontSize, series.LabelForeground ?? GetEffectiveLabelForeground(), CachedTypeface);
        var padding = series.LabelPadding;
        var box = new Rect(point.X - (layout.Width + padding.Left + padding.Right) / 2,
            point.Y - series.LabelOffset - layout.Height - padding.Top - padding.Bottom,
            layout.Width + padding.Left + padding.Right, layout.Height + padding.Top + padding.Bottom);
        if (series.LabelBackground != null)
            context.DrawRectangle(series.LabelBackground, null, new RoundedRect(box, series.LabelCornerRadius));
        context.DrawText(layout, new Point(box.X + padding.Left, box.Y + padding.Top));
    }

    internal static Geometry TranslateGeometry(Geometry geometry, double offsetX, double offsetY)
    {
        var copy = geometry.Clone();
        copy.Transform = new TranslateTransform(offsetX, offsetY);
        return copy;
    }

    /// <summary>The number of items of a collection that can tell it cheaply, otherwise 0.</summary>
    internal static int GetKnownEnumerableCount(IEnumerable? source) => source switch
    {
        ICollection collection => collection.Count,
        IReadOnlyCollection<object> readOnly => readOnly.Count,
        _ => 0
    };

    #endregion

    #region Legend

    /// <summary>The series the chart shows, for the default legend and live subscriptions.</summary>
    protected virtual IEnumerable<ChartSeries> GetSeriesCore() => Array.Empty<ChartSeries>();

    /// <summary>One legend entry per series shown in the legend.</summary>
    protected virtual IReadOnlyList<ChartLegendItem> GetLegendItemsCore()
    {
        if (!_defaultLegendItemsDirty)
            return _defaultLegendItems;

        _defaultLegendItems.Clear();
        var index = 0;
        foreach (var series in GetSeriesCore())
        {
            if (series.ShowInLegend)
                _defaultLegendItems.Add(series.CreateLegendItem(index, GetSeriesBrush(index)));
            index++;
        }

        _defaultLegendItemsDirty = false;
        return _defaultLegendItems;
    }

    /// <summary>Marks the legend entries stale, so the next render rebuilds them.</summary>
    protected virtual void InvalidateLegendItems()
    {
        _defaultLegendItemsDirty = true;
    }

    internal void InvalidateLegendCache() => InvalidateLegendItems();

    /// <summary>
    /// Keeps legend clicks from toggling anything on a chart type whose legend only explains
    /// colours.
    /// </summary>
    protected static void DisableLegendVisibilityToggling<T>() where T : ChartBase =>
        ToggleSeriesVisibilityProperty.OverrideDefaultValue<T>(false);

    /// <summary>Measures a legend of one line per entry, or wrapped rows at the top and bottom.</summary>
    protected virtual Size MeasureLegendContent(Size availableSize)
    {
        var items = GetLegendItemsCore();
        if (items.Count == 0)
            return default;

        var vertical = LegendPosition is LegendPosition.Left or LegendPosition.Right;
        double width = 0, rowWidth = 0, height = 20;
        foreach (var item in items)
        {
            var itemWidth = LegendItemWidth(item);
            if (vertical)
            {
                width = Math.Max(width, itemWidth);
                continue;
            }

            if (rowWidth > 0 && rowWidth + 20 + itemWidth > availableSize.Width)
            {
                width = Math.Max(width, rowWidth);
                rowWidth = 0;
                height += 20;
            }

            rowWidth += (rowWidth > 0 ? 20 : 0) + itemWidth;
        }

        return vertical ? new Size(width, items.Count * 20) : new Size(Math.Max(width, rowWidth), height);
    }

    /// <summary>Draws the legend laid out as MeasureLegendContent measured it.</summary>
    protected virtual void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        var items = GetLegendItemsCore();
        var vertical = LegendPosition is LegendPosition.Left or LegendPosition.Right;
        var foreground = GetEffectiveLabelForeground();
        double x = legendBounds.X, y = legendBounds.Y;
        for (var i = 0; i < items.Count; i++)
        {
            var item = items[i];
            var itemWidth = LegendItemWidth(item);
            if (!vertical && x > legendBounds.X && x + itemWidth > legendBounds.Right)
            {
                x = legendBounds.X;
                y += 20;
            }

            var opacity = item.IsVisible ? 1.0 : 0.5;
            AddLegendHitRegion(new Rect(x, y, itemWidth, 14), item, i);
            LegendMarkerRenderer.DrawMarker(context, new Rect(x, y + 1, 12, 12), item, item.Fill ?? GetSeriesBrush(i), opacity);
            var brush = item.IsVisible ? foreground : SolidBrushCache.GetBrushOrFallback(foreground, 0.5, Colors.Black);
            var text = FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, brush, CachedTypeface);
            context.DrawText(text, new Point(x + 16, y + (14 - text.Height) / 2));

            if (vertical)
                y += 20;
            else
                x += itemWidth + 20;
        }
    }

    private double LegendItemWidth(ChartLegendItem item) =>
        16 + FormattedTextCache.GetFormattedText(item.Text ?? string.Empty, 11, GetEffectiveLabelForeground(), CachedTypeface).Width;

    /// <summary>Records a legend entry's area, so a click on it toggles the entry.</summary>
    protected void AddLegendHitRegion(Rect bounds, ChartLegendItem item, int index)
    {
        HitRegions.Add(new DataPointHitRegion(bounds, item, index, "LEGEND_ITEM", double.NaN, item));
    }

    #endregion

    #region Animation

    /// <summary>
    /// Runs the entrance animation again from the start; without animation the chart is shown at
    /// its final state at once.
    /// </summary>
    public virtual void ReplayAnimation()
    {
        _animationTimer?.Stop();
        if (!IsAnimationEnabled || AnimationDuration <= TimeSpan.Zero)
        {
            AnimationProgress = 1;
            InvalidateVisual();
            return;
        }

        AnimationProgress = 0;
        _animationStarted = Stopwatch.GetTimestamp();
        if (_animationTimer == null)
        {
            _animationTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(16) };
            _animationTimer.Tick += (_, _) =>
            {
                var progress = Stopwatch.GetElapsedTime(_animationStarted) / AnimationDuration;
                AnimationProgress = Math.Min(1, progress);
                if (progress >= 1)
                    _animationTimer.Stop();
            };
        }

        _animationTimer.Start();
    }

    #endregion

    #region Highlight, hit-testing and clicks

    /// <summary>Whether hovering highlights data points; the highlightable bases answer IsHighlightEnabled.</summary>
    internal virtual bool IsSelectionHighlightable() => false;

    /// <summary>Gets whether a data point is hovered on a chart that highlights.</summary>
    internal bool IsHighlightActive => _hoveredSource != null && IsSelectionHighlightable();

    /// <summary>Whether hit regions are worth recording: tooltips, highlight or selection can use them.</summary>
    protected bool IsInteractive() =>
        IsTooltipEnabled || IsSelectionHighlightable() || this is ISelectableChart { IsSelectionEnabled: true };

    /// <summary>Whether a series' points need hit regions.</summary>
    internal bool HasSeriesPointerInteractions(ChartSeries series) =>
        IsInteractive() || series.IsTooltipEnabled || series.IsHighlightEnabled || series.IsSelectionEnabled;

    internal bool HasHoveredPoint(object source) => _hoveredSource != null && ReferenceEquals(_hoveredSource, source);

    internal bool IsDataPointHovered(object source, int index) => HasHoveredPoint(source) && _hoveredIndex == index;

    /// <summary>The hovered point keeps its brush, every other point is dimmed.</summary>
    internal IBrush GetHighlightBrush(IBrush brush, object source, int index) =>
        !IsHighlightActive || IsDataPointHovered(source, index) ? brush : SolidBrushCache.GetBrushWithOpacity(brush, 0.35);

    /// <summary>Dims a series while a point of another source is hovered.</summary>
    internal double GetHighlightDimOpacity(object source) =>
        _hoveredSource == null || HasHoveredPoint(source) ? 1.0 : 0.35;

    /// <summary>Dims a point while another point is hovered.</summary>
    internal double GetHighlightDimOpacity(object source, int index) =>
        _hoveredSource == null || IsDataPointHovered(source, index) ? 1.0 : 0.35;

    /// <summary>How far the hovered point is pulled out, 0 for the others.</summary>
    internal double GetHighlightExplodeOffset(object source, int index, double maxOffset) =>
        IsDataPointHovered(source, index) ? maxOffset : 0;

    /// <summary>The top-most data point region under the position, legend entries aside.</summary>
    public DataPointHitRegion? HitTest(Point position) => FindHitRegion(position, legend: false);

    private DataPointHitRegion? FindHitRegion(Point position, bool legend)
    {
        for (var i = HitRegions.Count - 1; i >= 0; i--)
        {
            var region = HitRegions[i];
            if (region.Category is "LEGEND_ITEM" == legend && region.Contains(position))
                return region;
        }

        return null;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);
        var hit = HitTest(e.GetPosition(this));
        var source = hit?.Source;
        var index = hit?.DataPointIndex ?? -1;
        if (ReferenceEquals(source, _hoveredSource) && index == _hoveredIndex)
            return;

        _hoveredSource = source;
        _hoveredIndex = index;
        if (source != null)
            DataPointHovered?.Invoke(this, new DataPointHoveredEventArgs(source, index));
        InvalidateVisual();
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        if (_hoveredSource == null)
            return;

        _hoveredSource = null;
        _hoveredIndex = -1;
        InvalidateVisual();
    }

    /// <summary>
    /// A click on a legend entry toggles it; a click on a data point is reported and selects the
    /// point when its source has selection enabled.
    /// </summary>
    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        if (e.Handled || !e.GetCurrentPoint(this).Properties.IsLeftButtonPressed)
            return;

        var position = e.GetPosition(this);
        if (FindHitRegion(position, legend: true)?.DataItem is ChartLegendItem item)
        {
            if (ToggleSeriesVisibility && item.ToggleAction != null)
            {
                item.ToggleAction();
                InvalidateLegendItems();
                InvalidateVisual();
            }

            var isNowVisible = item.Source is Visual visual ? visual.IsVisible : item.IsVisible;
            LegendItemClicked?.Invoke(this, new LegendItemClickedEventArgs(item, isNowVisible));
            e.Handled = true;
            return;
        }

        if (HitTest(position) is not { } region)
            return;

        InternalClickHandlers?.Invoke(this, new DataPointClickedEventArgs(region));
        if (region.Selectable is IIndexSelectableChart indexSelectable and ISelectableChart { IsSelectionEnabled: true })
        {
            indexSelectable.TrySelectDataPoint(region.DataPointIndex);
            e.Handled = true;
        }
    }

    /// <summary>
    /// Draws the selection outline of selected points for charts that draw no selection visuals
    /// of their own.
    /// </summary>
    protected void DrawFallbackSelectionOverlays(DrawingContext context)
    {
        foreach (var region in HitRegions)
        {
            if (region.Selectable is not IIndexSelectableChart selectable || !selectable.IsDataPointSelected(region.DataPointIndex))
                continue;

            var stroke = (region.Source as ChartSeries)?.SelectionStroke ?? (this as SelectableChartBase)?.SelectionStroke ?? GetThemeAwareForeground();
            var pen = PenCache.GetPen(stroke, 2, null, PenLineCap.Flat, PenLineJoin.Miter);
            if (region.Geometry != null)
                context.DrawGeometry(null, pen, region.Geometry);
            else
                context.DrawRectangle(null, pen, region.Bounds);
        }
    }

    #endregion

    #region Live collection subscriptions

    /// <summary>Gets whether the chart follows collection changes (it does while in the visual tree).</summary>
    protected bool AreLiveCollectionSubscriptionsAttached { get; private set; }

    internal bool IsLiveSubscriptionActive => AreLiveCollectionSubscriptionsAttached;

    /// <summary>Moves a collection-changed handler from the old source to the new one.</summary>
    protected void UpdateCollectionChangedSubscription(object? oldValue, object? newValue, NotifyCollectionChangedEventHandler handler)
    {
        if (oldValue is INotifyCollectionChanged oldSource)
            oldSource.CollectionChanged -= handler;
        if (newValue is INotifyCollectionChanged newSource && AreLiveCollectionSubscriptionsAttached)
            newSource.CollectionChanged += handler;
    }

    /// <summary>Called when the chart starts following collection changes; subscribes the series.</summary>
    protected virtual void OnLiveCollectionSubscriptionsAttached()
    {
        foreach (var series in GetSeriesCore())
            series.Initialize();
    }

    /// <summary>Called when the chart stops following collection changes; unsubscribes the series.</summary>
    protected virtual void OnLiveCollectionSubscriptionsDetached()
    {
        foreach (var series in GetSeriesCore())
            series.Uninitialize();
    }

    protected override void OnAttachedToVisualTree(VisualTreeAttachmentEventArgs e)
    {
        base.OnAttachedToVisualTree(e);
        AreLiveCollectionSubscriptionsAttached = true;
        OnLiveCollectionSubscriptionsAttached();
        ReplayAnimation();
    }

    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        _animationTimer?.Stop();
        OnLiveCollectionSubscriptionsDetached();
        AreLiveCollectionSubscriptionsAttached = false;
        base.OnDetachedFromVisualTree(e);
    }

    #endregion

    #region Refresh

    /// <summary>Redraws the chart; CartesianChart defers this while updates are suspended.</summary>
    internal virtual void RequestChartUpdate() => InvalidateVisual();

    internal void RequestVisualRefresh() => RequestChartUpdate();

    /// <summary>Drops what was cached for drawing, such as theme-dependent brushes.</summary>
    protected virtual void InvalidateRenderCache()
    {
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);
        if (change.Property == FontFamilyProperty)
        {
            _typeface = _boldTypeface = _semiBoldTypeface = null;
        }
        else if (change.Property == PaletteProperty)
        {
            InvalidateLegendItems();
        }
        else if (change.Property == ForegroundProperty || change.Property == FontSizeProperty)
        {
            InvalidateVisual();
        }
    }

    #endregion

    #region Render diagnostics

    /// <summary>Starts a render pass: clears the counts and, when enabled, times the pass.</summary>
    internal ChartDrawingScope BeginRenderDiagnosticsScope(DrawingContext context)
    {
        if (!AreRenderDiagnosticsEnabled)
            return EmptyScope;

        _renderSourceDataPoints = _renderedDataPoints = _decimatedSourceDataPoints = _renderGeometry = 0;
        var started = Stopwatch.GetTimestamp();
        return new ChartDrawingScope(() => LastRenderTime = Stopwatch.GetElapsedTime(started));
    }

    internal void RecordRenderSourceDataPoints(int count)
    {
        if (AreRenderDiagnosticsEnabled)
            _renderSourceDataPoints += Math.Max(0, count);
    }

    internal void RecordRenderSourceDataPoints(IEnumerable? source) => RecordRenderSourceDataPoints(GetKnownEnumerableCount(source));

    internal void RecordRenderedDataPoints(int count)
    {
        if (AreRenderDiagnosticsEnabled)
            _renderedDataPoints += Math.Max(0, count);
    }

    internal void RecordDecimatedDataPoints(int sourceCount, int renderedCount)
    {
        if (AreRenderDiagnosticsEnabled && renderedCount < sourceCount)
            _decimatedSourceDataPoints += sourceCount - renderedCount;
    }

    internal void RecordRenderGeometry(int count)
    {
        if (AreRenderDiagnosticsEnabled)
            _renderGeometry += Math.Max(0, count);
    }

    internal long BeginAxisMeasureDiagnostics() => AreRenderDiagnosticsEnabled ? Stopwatch.GetTimestamp() : 0;

    internal void RecordAxisMeasureElapsedSince(long started)
    {
        if (AreRenderDiagnosticsEnabled && started != 0)
            _axisMeasureTime = Stopwatch.GetElapsedTime(started);
    }

    /// <summary>Gets the counts of the last render pass, while diagnostics are enabled.</summary>
    internal (int Source, int Rendered, int Decimated, int Geometry, TimeSpan AxisMeasure) LastRenderCounts =>
        (_renderSourceDataPoints, _renderedDataPoints, _decimatedSourceDataPoints, _renderGeometry, _axisMeasureTime);

    internal TimeSpan LastRenderTime { get; private set; }

    #endregion

    #region Export

    /// <summary>
    /// Renders the chart as the window shows it, at its current size scaled to the DPI, to a PNG
    /// file and raises ExportCompleted, or ExportFailed when rendering or writing fails. A
    /// canceled export raises neither.
    /// </summary>
    /// <remarks>
    /// The compositor draws the snapshot with the scale pushed like any transform: a
    /// RenderTargetBitmap at another DPI applies its scale a second time to texts drawn after a
    /// clip, which puts them, and all drawn after them, outside the bitmap. The PNG has no
    /// backdrop for subpixel text, so while the snapshot is taken texts are drawn with grayscale
    /// antialiasing.
    /// </remarks>
    public async Task<ChartExportResult> ExportToPngAsync(string filePath, double dpi = 96, CancellationToken cancellationToken = default)
    {
        ChartExportResult result;
        var textOptions = TextOptions.GetTextOptions(this);
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            var visual = ElementComposition.GetElementVisual(this) ?? throw new InvalidOperationException("The chart is not shown.");
            TextOptions.SetTextRenderingMode(this, TextRenderingMode.Antialias);
            using var bitmap = await visual.Compositor.CreateCompositionVisualSnapshot(visual, dpi / 96);
            await using (var stream = File.Create(filePath))
            {
                bitmap.Save(stream);
                await stream.FlushAsync(cancellationToken);
            }

            result = ChartExportResult.CreateSuccess(filePath);
            ExportCompleted?.Invoke(this, new ChartExportCompletedEventArgs(result));
        }
        catch (OperationCanceledException canceled)
        {
            result = ChartExportResult.CreateCanceled(filePath, canceled);
        }
        catch (Exception ex)
        {
            result = ChartExportResult.CreateFailure(filePath, ex);
            ExportFailed?.Invoke(this, new ChartExportFailedEventArgs(filePath, ex));
        }
        finally
        {
            TextOptions.SetTextOptions(this, textOptions);
        }

        return result;
    }

    #endregion

    /// <summary>Ends a timed render pass, or does nothing, when disposed.</summary>
    internal sealed class ChartDrawingScope(Action? dispose) : IDisposable
    {
        public void Dispose() => dispose?.Invoke();
    }
}
