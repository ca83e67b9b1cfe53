using System;
using System.Collections;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Base class for the series that a <see cref="CartesianChart"/> plots on its category and value
/// axes. Items are read through CategoryPath and ValuePath; without CategoryPath an item's
/// category is its position in ItemsSource.
/// </summary>
public abstract class CartesianSeries : ChartSeries
{
    public static readonly StyledProperty<string?> CategoryPathProperty =
        AvaloniaProperty.Register<CartesianSeries, string?>(nameof(CategoryPath));

    public static readonly StyledProperty<bool> ShowMarkersProperty =
        AvaloniaProperty.Register<CartesianSeries, bool>(nameof(ShowMarkers));

    public static readonly StyledProperty<double> MarkerSizeProperty =
        AvaloniaProperty.Register<CartesianSeries, double>(nameof(MarkerSize), 8.0);

    public static readonly StyledProperty<MarkerShape> MarkerShapeProperty =
        AvaloniaProperty.Register<CartesianSeries, MarkerShape>(nameof(MarkerShape));

    public static readonly StyledProperty<IBrush?> MarkerFillProperty =
        AvaloniaProperty.Register<CartesianSeries, IBrush?>(nameof(MarkerFill));

    public static readonly StyledProperty<IBrush?> MarkerStrokeProperty =
        AvaloniaProperty.Register<CartesianSeries, IBrush?>(nameof(MarkerStroke));

    /// <summary>NaN uses the series' StrokeThickness.</summary>
    public static readonly StyledProperty<double> MarkerStrokeThicknessProperty =
        AvaloniaProperty.Register<CartesianSeries, double>(nameof(MarkerStrokeThickness), double.NaN);

    public static readonly StyledProperty<DashStyle?> StrokeDashStyleProperty =
        AvaloniaProperty.Register<CartesianSeries, DashStyle?>(nameof(StrokeDashStyle));

    public static readonly StyledProperty<PenLineCap> StrokeLineCapProperty =
        AvaloniaProperty.Register<CartesianSeries, PenLineCap>(nameof(StrokeLineCap), PenLineCap.Round);

    public static readonly StyledProperty<PenLineJoin> StrokeLineJoinProperty =
        AvaloniaProperty.Register<CartesianSeries, PenLineJoin>(nameof(StrokeLineJoin), PenLineJoin.Round);

    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<CartesianSeries, bool>(nameof(ShowLabels));

    public static readonly StyledProperty<string?> LabelFormatProperty =
        AvaloniaProperty.Register<CartesianSeries, string?>(nameof(LabelFormat));

    public static readonly StyledProperty<double> LabelFontSizeProperty =
        AvaloniaProperty.Register<CartesianSeries, double>(nameof(LabelFontSize), 11.0);

    public static readonly StyledProperty<IBrush?> LabelForegroundProperty =
        AvaloniaProperty.Register<CartesianSeries, IBrush?>(nameof(LabelForeground));

    public static readonly StyledProperty<IBrush?> LabelBackgroundProperty =
        AvaloniaProperty.Register<CartesianSeries, IBrush?>(nameof(LabelBackground));

    public static readonly StyledProperty<double> LabelOffsetProperty =
        AvaloniaProperty.Register<CartesianSeries, double>(nameof(LabelOffset), 4.0);

    public static readonly StyledProperty<Thickness> LabelPaddingProperty =
        AvaloniaProperty.Register<CartesianSeries, Thickness>(nameof(LabelPadding), new Thickness(2));

    public static readonly StyledProperty<double> LabelCornerRadiusProperty =
        AvaloniaProperty.Register<CartesianSeries, double>(nameof(LabelCornerRadius), 2.0);

    public static readonly StyledProperty<YAxisPosition> YAxisPositionProperty =
        AvaloniaProperty.Register<CartesianSeries, YAxisPosition>(nameof(YAxisPosition));

    public static readonly StyledProperty<EmptyPointMode> EmptyPointModeProperty =
        AvaloniaProperty.Register<CartesianSeries, EmptyPointMode>(nameof(EmptyPointMode));

    private readonly AvaloniaList<Trendline> _trendlines = new();
    private Dictionary<object, int>? _positions;

    static CartesianSeries()
    {
        AffectsRender<CartesianSeries>(CategoryPathProperty, ShowMarkersProperty, MarkerSizeProperty, MarkerShapeProperty,
            MarkerFillProperty, MarkerStrokeProperty, MarkerStrokeThicknessProperty, StrokeDashStyleProperty,
            StrokeLineCapProperty, StrokeLineJoinProperty, ShowLabelsProperty, LabelFormatProperty, LabelFontSizeProperty,
            LabelForegroundProperty, LabelBackgroundProperty, LabelOffsetProperty, YAxisPositionProperty, EmptyPointModeProperty);
    }

    protected CartesianSeries()
    {
        _trendlines.CollectionChanged += (_, _) => OwnerChart?.RequestVisualRefresh();
    }

    public string? CategoryPath { get => GetValue(CategoryPathProperty); set => SetValue(CategoryPathProperty, value); }
    public bool ShowMarkers { get => GetValue(ShowMarkersProperty); set => SetValue(ShowMarkersProperty, value); }
    public double MarkerSize { get => GetValue(MarkerSizeProperty); set => SetValue(MarkerSizeProperty, value); }
    public MarkerShape MarkerShape { get => GetValue(MarkerShapeProperty); set => SetValue(MarkerShapeProperty, value); }
    public IBrush? MarkerFill { get => GetValue(MarkerFillProperty); set => SetValue(MarkerFillProperty, value); }
    public IBrush? MarkerStroke { get => GetValue(MarkerStrokeProperty); set => SetValue(MarkerStrokeProperty, value); }
    public double MarkerStrokeThickness { get => GetValue(MarkerStrokeThicknessProperty); set => SetValue(MarkerStrokeThicknessProperty, value); }
    public DashStyle? StrokeDashStyle { get => GetValue(StrokeDashStyleProperty); set => SetValue(StrokeDashStyleProperty, value); }
    public PenLineCap StrokeLineCap { get => GetValue(StrokeLineCapProperty); set => SetValue(StrokeLineCapProperty, value); }
    public PenLineJoin StrokeLineJoin { get => GetValue(StrokeLineJoinProperty); set => SetValue(StrokeLineJoinProperty, value); }
    public bool ShowLabels { get => GetValue(ShowLabelsProperty); set => SetValue(ShowLabelsProperty, value); }
    public string? LabelFormat { get => GetValue(LabelFormatProperty); set => SetValue(LabelFormatProperty, value); }
    public double LabelFontSize { get => GetValue(LabelFontSizeProperty); set => SetValue(LabelFontSizeProperty, value); }
    public IBrush? LabelForeground { get => GetValue(LabelForegroundProperty); set => SetValue(LabelForegroundProperty, value); }
    public IBrush? LabelBackground { get => GetValue(LabelBackgroundProperty); set => SetValue(LabelBackgroundProperty, value); }
    public double LabelOffset { get => GetValue(LabelOffsetProperty); set => SetValue(LabelOffsetProperty, value); }
    public Thickness LabelPadding { get => GetValue(LabelPaddingProperty); set => SetValue(LabelPaddingProperty, value); }
    public double LabelCornerRadius { get => GetValue(LabelCornerRadiusProperty); set => SetValue(LabelCornerRadiusProperty, value); }
    public YAxisPosition YAxisPosition { get => GetValue(YAxisPositionProperty); set => SetValue(YAxisPositionProperty, value); }
    public EmptyPointMode EmptyPointMode { get => GetValue(EmptyPointModeProperty); set => SetValue(EmptyPointModeProperty, value); }

    /// <summary>Gets the trendlines fitted to this series.</summary>
    public AvaloniaList<Trendline> Trendlines => _trendlines;

    /// <summary>Gets or sets the drawing order given by the chart.</summary>
    internal int ZOrder { get; set; }

    /// <summary>
    /// The values drawn before the last data change, by category; while they are held the chart
    /// animates each point from its old value.
    /// </summary>
    internal Dictionary<object, double> CachedValues { get; } = new();

    internal bool HasCachedPoints => CachedValues.Count > 0;

    /// <summary>Whether the series can be drawn against a numeric or date horizontal axis.</summary>
    protected internal virtual bool SupportsContinuousHorizontalAxis => false;

    /// <summary>The category of an item: its CategoryPath value, or its position without one.</summary>
    protected internal object? GetCategory(object? item)
    {
        if (!string.IsNullOrEmpty(CategoryPath))
            return item == null ? null : PropertyAccessor.GetPropertyValue<object>(item, CategoryPath);

        return item != null && GetPositions().TryGetValue(item, out var index) ? index : null;
    }

    /// <summary>
    /// The category index of an item whose category is its position (no CategoryPath) or a whole
    /// number read through CategoryPath.
    /// </summary>
    internal bool TryGetCategoryIndex(object? item, out int index)
    {
        index = -1;
        if (item == null)
            return false;
        if (string.IsNullOrEmpty(CategoryPath))
            return GetPositions().TryGetValue(item, out index);

        var category = GetCategory(item);
        return category is int or long or short or byte or double or float or decimal
            && CartesianChart.TryConvertToIndex(category, out index);
    }

    private Dictionary<object, int> GetPositions()
    {
        if (_positions != null)
            return _positions;

        _positions = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        var i = 0;
        if (ItemsSource != null)
        {
            foreach (var item in ItemsSource)
            {
                if (item != null && !item.GetType().IsValueType)
                    _positions.TryAdd(item, i);
                i++;
            }
        }

        return _positions;
    }

    /// <summary>The category and value of every item.</summary>
    public virtual IEnumerable<CartesianDataPoint> GetDataPoints()
    {
        foreach (var point in GetDataPointsWithItems())
            yield return new CartesianDataPoint(point.Category, point.Value);
    }

    /// <summary>The category, value and source item of every item.</summary>
    public virtual IEnumerable<CartesianDataPointWithItem> GetDataPointsWithItems()
    {
        if (ItemsSource == null)
            yield break;

        var index = 0;
        var hasCategoryPath = !string.IsNullOrEmpty(CategoryPath);
        foreach (var item in ItemsSource)
        {
            object? category = hasCategoryPath ? GetCategory(item) : index;
            yield return new CartesianDataPointWithItem(category, ExtractValue(item), item);
            index++;
        }
    }

    protected override void OnItemsSourceChanged(IEnumerable? oldValue, IEnumerable? newValue)
    {
        _positions = null;
        base.OnItemsSourceChanged(oldValue, newValue);
    }

    /// <summary>
    /// Draws the series. The base draws through the shared renderer's dense-data paths where they
    /// apply, and otherwise draws the resolved points as markers.
    /// </summary>
    public virtual void RenderSeries(in SeriesRenderContext context)
    {
        if (SeriesRenderer.DrawSeries(in context, this))
            return;

        SeriesRenderer.DrawPointMarkers(in context, this);
    }
}
