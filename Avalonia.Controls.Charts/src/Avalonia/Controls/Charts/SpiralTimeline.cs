/*
 * Reads items from ItemsSource through the configured date, value and label paths, sorts them by
 * date when a date path is set, and plots each one as a marker on a spiral whose radius grows
 * linearly from InnerRadius to a limit set by the control's bounds. Two dirty flags split the
 * work: series data is re-read only after a source or path change, and marker layout is rebuilt
 * after a data, shape or size change. Render runs UpdateLayout, which first calls
 * EnsureSeriesData, then draws the spiral and markers. Both the spiral and the markers are cut
 * short by AnimationProgress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Chart that displays time series data along a spiral path,
/// combining periodic patterns with temporal progression.
/// </summary>
public class SpiralTimeline : ChartBase
{
  /// <summary>
  /// Stroke colours for the spiral line, picked by CreateSpiralPathBrush from the current theme.
  /// </summary>
  private static readonly Color _darkSpiralColor = Color.FromRgb(80, 80, 80);
  private static readonly Color _lightSpiralColor = Color.FromRgb(200, 200, 200);

  /// <summary>
  /// Bounds and title height from the last layout pass; UpdateLayout skips recomputing while these
  /// match and nothing is dirty.
  /// </summary>
  private Rect _lastBounds;
  private double _lastTitleHeight;
  private Point _spiralCenter;
  private double _maxRadius;
  /// <summary>
  /// Holds only the fully drawn spiral; partial spirals drawn during animation are rebuilt each
  /// frame. Any layout or data invalidation nulls it.
  /// </summary>
  private StreamGeometry? _cachedSpiralGeometry;
  /// <summary>
  /// Getters are built for one runtime item type and rebuilt whenever consecutive items differ in
  /// type, so mixed-type sources rebuild them repeatedly.
  /// </summary>
  private Type? _cachedItemType;
  private Func<object, DateTime>? _getDate;
  private Func<object, string>? _getLabel;
  private Func<object, double>? _getValue;
  /// <summary>
  /// Setting _seriesDataDirty always implies a relayout; _layoutDirty alone keeps the already read
  /// items.
  /// </summary>
  private bool _seriesDataDirty = true;
  private bool _layoutDirty = true;
  private readonly List<TimelineEntry> _seriesItems = new();
  private readonly List<SpiralMarker> _layoutItems = new();

  public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
    AvaloniaProperty.Register<SpiralTimeline, IEnumerable?>(nameof(ItemsSource));

  public static readonly StyledProperty<string?> DatePathProperty =
    AvaloniaProperty.Register<SpiralTimeline, string?>(nameof(DatePath));

  public static readonly StyledProperty<string?> ValuePathProperty =
    AvaloniaProperty.Register<SpiralTimeline, string?>(nameof(ValuePath));

  public static readonly StyledProperty<string?> LabelPathProperty =
    AvaloniaProperty.Register<SpiralTimeline, string?>(nameof(LabelPath));

  public static readonly StyledProperty<double> TurnsProperty =
    AvaloniaProperty.Register<SpiralTimeline, double>(nameof(Turns), 3);

  public static readonly StyledProperty<double> InnerRadiusProperty =
    AvaloniaProperty.Register<SpiralTimeline, double>(nameof(InnerRadius), 30);

  public static readonly StyledProperty<double> MarkerSizeProperty =
    AvaloniaProperty.Register<SpiralTimeline, double>(nameof(MarkerSize), 8);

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

  public string? LabelPath
  {
    get => GetValue(LabelPathProperty);
    set => SetValue(LabelPathProperty, value);
  }

  public double Turns
  {
    get => GetValue(TurnsProperty);
    set => SetValue(TurnsProperty, value);
  }

  public double InnerRadius
  {
    get => GetValue(InnerRadiusProperty);
    set => SetValue(InnerRadiusProperty, value);
  }

  public double MarkerSize
  {
    get => GetValue(MarkerSizeProperty);
    set => SetValue(MarkerSizeProperty, value);
  }

  /// <summary>
  /// Path changes force the items to be re-read, while Turns, InnerRadius and MarkerSize only force
  /// marker positions and the cached spiral to be recomputed.
  /// </summary>
  static SpiralTimeline()
  {
    AffectsRender<SpiralTimeline>(ItemsSourceProperty, DatePathProperty, ValuePathProperty,
        LabelPathProperty, TurnsProperty, InnerRadiusProperty, MarkerSizeProperty);

    ItemsSourceProperty.Changed.AddClassHandler<SpiralTimeline>((x, e) => x.OnItemsSourceChanged(e));
    DatePathProperty.Changed.AddClassHandler<SpiralTimeline>((x, _) => x.InvalidateSeriesData());
    ValuePathProperty.Changed.AddClassHandler<SpiralTimeline>((x, _) => x.InvalidateSeriesData());
    LabelPathProperty.Changed.AddClassHandler<SpiralTimeline>((x, _) => x.InvalidateSeriesData());
    TurnsProperty.Changed.AddClassHandler<SpiralTimeline>((x, _) => x.InvalidateSpiralGeometry());
    InnerRadiusProperty.Changed.AddClassHandler<SpiralTimeline>((x, _) => x.InvalidateSpiralGeometry());
    MarkerSizeProperty.Changed.AddClassHandler<SpiralTimeline>((x, _) => x.InvalidateSpiralGeometry());
  }

  protected override AutomationPeer OnCreateAutomationPeer() => new SpiralTimelineAutomationPeer(this);

  public override void Render(DrawingContext context)
  {
    base.Render(context);

    var bounds = new Rect(Bounds.Size);
    var titleHeight = MeasureTitleHeight();

    if (!string.IsNullOrEmpty(Title))
    {
      DrawTitle(context, bounds);
    }

    // Calculate spiral parameters
    UpdateLayout(bounds, titleHeight);

    if (_maxRadius <= InnerRadius)
    {
      return;
    }

    // Cleared before drawing so hit regions describe only the markers drawn in this pass.
    HitRegions.Clear();

    DrawSpiralPath(context, _spiralCenter, _maxRadius, AnimationProgress);

    if (_layoutItems.Count == 0)
    {
      return;
    }

    DrawMarkersAndLabels(context, AnimationProgress);
  }

  private void DrawSpiralPath(DrawingContext context, Point center, double maxRadius, double progress)
  {
    var pathBrush = CreateSpiralPathBrush();
    var pathPen = PenCache.GetPen(pathBrush, 2, null, PenLineCap.Flat, PenLineJoin.Miter);

    // Near the end of the animation the cached full spiral is reused, so steady-state frames do
    // not rebuild the geometry.
    if (progress >= 0.999)
    {
      _cachedSpiralGeometry ??= CreateSpiralGeometry(center, maxRadius, 1.0);
      context.DrawGeometry(null, pathPen, _cachedSpiralGeometry);
      return;
    }

    var spiralGeometry = CreateSpiralGeometry(center, maxRadius, progress);
    context.DrawGeometry(null, pathPen, spiralGeometry);
  }

  private StreamGeometry CreateSpiralGeometry(Point center, double maxRadius, double progress)
  {
    // t is divided by the fixed segment count, not by maxSegments, so a partial spiral is an exact
    // prefix of the full one. For example, with progress 0.5, Turns 3, InnerRadius 30 and
    // maxRadius 150, drawing stops at i=100, where t=0.5, angle=3π−π/2 and radius=90.
    const int segments = 200;
    var geometry = new StreamGeometry();
    using (var geometryContext = geometry.Open())
    {
      var maxSegments = (int)(segments * progress);
      var totalAngle = Turns * 2 * Math.PI;

      for (var i = 0; i <= maxSegments; i++)
      {
        var t = (double)i / segments;
        // In screen coordinates y grows downward, so −π/2 puts the first point straight above the
        // centre.
        var angle = t * totalAngle - Math.PI / 2; // Start from top
        var radius = InnerRadius + (maxRadius - InnerRadius) * t;
        var point = new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle));

        if (i == 0)
        {
          geometryContext.BeginFigure(point, false);
        }
        else
        {
          geometryContext.LineTo(point);
        }
      }

      // The figure is left open and unfilled, because the spiral is drawn as a stroke only.
      geometryContext.EndFigure(false);
    }
    return geometry;
  }

  private void DrawMarkersAndLabels(DrawingContext context, double itemProgress)
  {
    if (_layoutItems.Count == 0)
    {
      return;
    }

    var typeface = CachedTypeface;
    var strokePen = PenCache.GetPen(Brushes.White, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
    var hitRegions = IsInteractive();
    var textBrush = CreateForegroundBrush();
    // Caps drawn labels near twelve. For example, 30 items gives labelSkip 2 (every second label)
    // and 100 items gives 8, while 12 or fewer label every item.
    var labelSkip = _layoutItems.Count > 12 ? Math.Max(1, _layoutItems.Count / 12) : 1;
    // Markers appear in spiral order as the animation advances; 10 items at progress 0.35 show the
    // first 3.
    var visibleCount = Math.Clamp((int)(_layoutItems.Count * itemProgress), 0, _layoutItems.Count);

    for (var i = 0; i < visibleCount; i++)
    {
      var item = _layoutItems[i];
      var point = item.Point;
      var displaySize = item.Size;
      var displayRadius = displaySize + 3;

      // Glow
      context.DrawEllipse(item.GlowBrush, null, point, displayRadius, displayRadius);
      // Marker
      context.DrawEllipse(item.Brush, strokePen, point, displaySize, displaySize);

      if (hitRegions)
      {
        // The hit square matches the glow circle's bounding box, which is 3 pixels larger than the
        // marker radius.
        var bounds = new Rect(point.X - displaySize - 3, point.Y - displaySize - 3, (displaySize + 3) * 2, (displaySize + 3) * 2);
        // The index is the position in the date-sorted layout list, not in ItemsSource.
        HitRegions.Add(new DataPointHitRegion(bounds, null, i, item.Label, item.Value));
      }

      // Show labels for some points
      if (i % labelSkip == 0 && !string.IsNullOrEmpty(item.Label))
      {
        var text = FormattedTextCache.GetFormattedText(item.Label, 9, textBrush, typeface);
        // Labels sit on the marker's own ray, 8 pixels past its edge, and are centred on that
        // point by subtracting half the text size.
        var labelRadius = item.Radius + displaySize + 8;
        var labelPoint = new Point(
          _spiralCenter.X + labelRadius * Math.Cos(item.Angle) - text.Width / 2,
          _spiralCenter.Y + labelRadius * Math.Sin(item.Angle) - text.Height / 2);
        context.DrawText(text, labelPoint);
      }
    }
  }

  private void OnItemsSourceChanged(AvaloniaPropertyChangedEventArgs e)
  {
    // Moves the collection-changed handler from the old source to the new one, so only the current
    // source triggers refreshes.
    UpdateCollectionChangedSubscription(e.OldValue, e.NewValue, OnCollectionChanged);
    InvalidateSeriesData();
  }

  protected override void OnLiveCollectionSubscriptionsAttached()
  {
    base.OnLiveCollectionSubscriptionsAttached();
    // Resubscribes to the current source and rereads it, since changes made while detached were
    // not observed.
    UpdateCollectionChangedSubscription(null, ItemsSource, OnCollectionChanged);
    InvalidateSeriesData();
    InvalidateVisual();
  }

  protected override void OnLiveCollectionSubscriptionsDetached()
  {
    UpdateCollectionChangedSubscription(ItemsSource, null, OnCollectionChanged);
    base.OnLiveCollectionSubscriptionsDetached();
  }

  private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    InvalidateSeriesData();
  }

  /// <summary>
  /// Getters are dropped because the paths or item types may have changed; the animation is
  /// replayed so the new data animates in.
  /// </summary>
  private void InvalidateSeriesData()
  {
    _seriesDataDirty = true;
    _layoutDirty = true;
    _cachedItemType = null;
    _getDate = null;
    _getLabel = null;
    _getValue = null;
    _cachedSpiralGeometry = null;
    ReplayAnimation();
    InvalidateVisual();
  }

  /// <summary>
  /// Keeps the already read items and only forces marker positions and the spiral to be recomputed.
  /// </summary>
  private void InvalidateSpiralGeometry()
  {
    _layoutDirty = true;
    _cachedSpiralGeometry = null;
    InvalidateVisual();
  }

  private void EnsureSeriesData()
  {
    if (!_seriesDataDirty)
    {
      return;
    }

    _seriesItems.Clear();
    _seriesItems.AddRange(EnumerateSeriesItems());

    // Sorting happens only when DatePath is set and at least one item has a date. Dated items go
    // first in ascending order and undated items after them. List.Sort is not stable, so items
    // with equal keys may be reordered.
    if (!string.IsNullOrEmpty(DatePath) && _seriesItems.Any(item => item.Date.HasValue))
    {
      _seriesItems.Sort((left, right) =>
      {
        if (left.Date.HasValue && right.Date.HasValue)
        {
          return left.Date.Value.CompareTo(right.Date.Value);
        }
        if (left.Date.HasValue) return -1;
        if (right.Date.HasValue) return 1;
        return 0;
      });
    }

    _seriesDataDirty = false;
    _layoutDirty = true;
  }

  private void UpdateLayout(Rect bounds, double titleHeight)
  {
    EnsureSeriesData();

    if (!_layoutDirty && _lastBounds == bounds && _lastTitleHeight == titleHeight)
    {
      return;
    }

    _lastBounds = bounds;
    _lastTitleHeight = titleHeight;
    // The centre is shifted down by half the title height. For example, bounds of 400×300 with a
    // 20-pixel title give centre (200,160) and maxRadius min(400,280)/2−30 = 110.
    _spiralCenter = new Point(bounds.Width / 2, (bounds.Height + titleHeight) / 2);
    _maxRadius = Math.Min(bounds.Width, bounds.Height - titleHeight) / 2 - 30;
    _cachedSpiralGeometry = null;
    _layoutItems.Clear();

    if (_maxRadius <= InnerRadius || _seriesItems.Count == 0)
    {
      _layoutDirty = false;
      return;
    }

    // Calculate value range for marker sizing
    var minValue = _seriesItems.Min(i => i.Value);
    var maxValue = _seriesItems.Max(i => i.Value);
    var valueRange = maxValue - minValue;
    // When every value is equal, the range becomes 1, so each normalised value is 0 and each
    // marker is drawn at half of MarkerSize.
    if (valueRange <= 0) valueRange = 1;

    var totalAngle = Turns * 2 * Math.PI;

    for (var i = 0; i < _seriesItems.Count; i++)
    {
      var item = _seriesItems[i];
      // Items are spread evenly from t=0 to t=1. With 5 items, i=2 gives t=0.5. A single item sits
      // at t=0, on the inner radius at the top.
      var t = (double)i / Math.Max(_seriesItems.Count - 1, 1);
      var angle = t * totalAngle - Math.PI / 2;
      var radius = InnerRadius + (_maxRadius - InnerRadius) * t;
      var position = new Point(_spiralCenter.X + radius * Math.Cos(angle), _spiralCenter.Y + radius * Math.Sin(angle));

      // Marker size based on value
      var normalizedValue = valueRange > 0 ? (item.Value - minValue) / valueRange : 0.5;
      // Sizes run from 0.5 to 1.5 times MarkerSize; with the default of 8 that is 4 to 12 pixels,
      // the smallest value getting the smallest marker.
      var markerSize = MarkerSize * (0.5 + normalizedValue);

      // Color based on position in spiral
      var color = HslToRgb(t);
      var brush = SolidBrushCache.GetSolidBrush(color, 1);
      // The glow uses the marker colour at alpha 60 and is drawn 3 pixels wider behind the marker.
      var glowBrush = SolidBrushCache.GetSolidBrush(Color.FromArgb(60, color.R, color.G, color.B), 1);

      _layoutItems.Add(new SpiralMarker(position, radius, angle, markerSize, item.Label, item.Value, brush, glowBrush));
    }
    _layoutDirty = false;
  }

  private static Color HslToRgb(double t)
  {
    // Hue runs from 0 to 300 along the spiral instead of 360, so the last item's colour does not
    // return to the first's. Here c=0.63 and m=0.27, so each channel stays between 68 and 229. t=0
    // gives (229,68,68), and t=1 reaches the final branch and gives (229,68,229).
    var h = t * 300; // 0-300 hue range for variety
    const double s = 0.7;
    const double l = 0.9;

    var c = l * s;
    var x = c * (1 - Math.Abs((h / 60) % 2 - 1));
    var m = l - c;

    double r, g, b;
    if (h < 60) { r = c; g = x; b = 0; }
    else if (h < 120) { r = x; g = c; b = 0; }
    else if (h < 180) { r = 0; g = c; b = x; }
    else if (h < 240) { r = 0; g = x; b = c; }
    else if (h < 300) { r = x; g = 0; b = c; }
    else { r = c; g = 0; b = x; }

    return Color.FromRgb((byte)((r + m) * 255), (byte)((g + m) * 255), (byte)((b + m) * 255));
  }

  private IEnumerable<TimelineEntry> EnumerateSeriesItems()
  {
    // Items are produced lazily inside AddRange, and the getter fields are refreshed as each
    // item's type is seen.
    if (ItemsSource is null) yield break;

    foreach (var item in ItemsSource)
    {
      // Null entries are skipped, so they take no position on the spiral and shift later items'
      // indices.
      if (item is null) continue;

      var itemType = item.GetType();
      if (_cachedItemType != itemType)
      {
        _cachedItemType = itemType;
        _getDate = PropertyAccessor.CreateGetter<DateTime>(itemType, DatePath ?? string.Empty);
        _getLabel = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
        _getValue = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
      }

      DateTime? date = null;
      if (!string.IsNullOrEmpty(DatePath))
      {
        // With no compiled getter, a failed reflective read leaves the date null, so the item
        // sorts after dated ones. With a getter, the call passes default(DateTime) as the fallback
        // along with a context message.
        date = _getDate is null
          ? PropertyAccessor.TryGetPropertyValue<DateTime>(item, DatePath, out var dt) ? dt : (DateTime?)null
          : PropertyAccessor.InvokeOrDefault(_getDate, item, $"reading spiral timeline date from '{itemType.Name}'", default(DateTime));
      }

      var label = _getLabel is null ? PropertyAccessor.GetPropertyValue<string>(item, LabelPath) : _getLabel(item);
      var value = _getValue is null ? PropertyAccessor.GetPropertyValue<double>(item, ValuePath) : _getValue(item);

      yield return new TimelineEntry
      {
        Date = date,
        Value = value,
        Label = label ?? string.Empty
      };
    }
  }

  protected override void DrawTitle(DrawingContext context, Rect bounds)
  {
    var typeface = CachedBoldTypeface;
    var text = FormattedTextCache.GetFormattedText(Title!, 14, CreateForegroundBrush(), typeface);
    // The title is drawn in 14-point bold, centred horizontally 5 pixels below the top edge, above
    // the offset spiral centre.
    context.DrawText(text, new Point((bounds.Width - text.Width) / 2, 5));
  }

  private IBrush CreateSpiralPathBrush()
  {
    return IsDarkMode()
      ? SolidBrushCache.GetSolidBrush(_darkSpiralColor, 1)
      : SolidBrushCache.GetSolidBrush(_lightSpiralColor, 1);
  }

  private IBrush CreateForegroundBrush()
  {
    return IsDarkMode() ? Brushes.LightGray : Brushes.DarkSlateGray;
  }

  private class TimelineEntry
  {
    /// <summary>
    /// Null when DatePath is unset or a reflective read failed.
    /// </summary>
    public DateTime? Date { get; set; }
    public double Value { get; set; }
    public string Label { get; set; } = "";
  }

  /// <summary>
  /// Radius and Angle are kept so labels can be placed outward along the same ray as their marker.
  /// </summary>
  private sealed record SpiralMarker(Point Point, double Radius, double Angle, double Size, string Label, double Value, IBrush Brush, IBrush GlowBrush);
}
