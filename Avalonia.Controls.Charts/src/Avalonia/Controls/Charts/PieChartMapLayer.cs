/*
 * Draws a small pie chart at the map position of each item in a bound collection, and reports the
 * item under the pointer for hover and tooltips. For each item, latitude and longitude are read
 * through string paths, projected to the screen, and the item's collection of values is split into
 * wedges sized by each positive value's share of the total. Getter delegates are cached in shared
 * fields, keyed by the item type and by the segment type. Render, GetPointData, GetLayerBounds and
 * the tooltip helpers all rebuild these delegates when the type changes and reuse them otherwise.
 * Any change to the source, a path or the collection clears the cache and invalidates visuals,
 * bounds, data and hit testing.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class PieChartMapLayer : MapLayer
{
    /// <summary>
    /// Colour used when Palette is set to an empty list, so a pie is still drawn with one colour
    /// instead of failing on a modulo by zero.
    /// </summary>
    private static readonly Color s_defaultSegmentColor = Color.FromRgb(33, 150, 243);
    /// <summary>
    /// Item type the latitude, longitude and values getters were built for. Whenever an enumerated
    /// item has a different type, all three getters are rebuilt, so a collection that alternates
    /// types rebuilds them on every switch.
    /// </summary>
    private Type? _boundType;
    private Func<object, double>? _boundLatitudeAccessor;
    private Func<object, double>? _boundLongitudeAccessor;
    private Func<object, System.Collections.IEnumerable?>? _boundValuesAccessor;
    /// <summary>
    /// Segment type shared by the value getter and the label getter. Both getters are always
    /// rebuilt together, so they stay paired for the same type.
    /// </summary>
    private Type? _boundValueType;
    private Func<object, double>? _boundValueAccessor;
    private Func<object, string?>? _boundLabelAccessor;
    /// <summary>
    /// Item or tooltip text currently under the pointer, or null when nothing is hovered.
    /// </summary>
    private object? _hoveredPoint;

    public System.Collections.IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public string? LatitudePath
    {
        get => GetValue(LatitudePathProperty);
        set => SetValue(LatitudePathProperty, value);
    }

    public string? LongitudePath
    {
        get => GetValue(LongitudePathProperty);
        set => SetValue(LongitudePathProperty, value);
    }

    /// <summary>
    /// Path on each item to the collection whose elements become the pie's slices.
    /// </summary>
    public string? ValuesPath
    {
        get => GetValue(ValuesPathProperty);
        set => SetValue(ValuesPathProperty, value);
    }

    /// <summary>
    /// Optional path on each slice element to its numeric value. When it is empty, each element is
    /// converted to a number directly.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Optional path on each slice element to its label, used only in the tooltip text.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    public double PieSize
    {
        get => GetValue(PieSizeProperty);
        set => SetValue(PieSizeProperty, value);
    }

    public IReadOnlyList<Color> Palette
    {
        get => GetValue(PaletteProperty);
        set => SetValue(PaletteProperty, value);
    }

    public static readonly StyledProperty<System.Collections.IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<PieChartMapLayer, System.Collections.IEnumerable?>(nameof(ItemsSource));

    public static readonly StyledProperty<string?> LatitudePathProperty =
        AvaloniaProperty.Register<PieChartMapLayer, string?>(nameof(LatitudePath));

    public static readonly StyledProperty<string?> LongitudePathProperty =
        AvaloniaProperty.Register<PieChartMapLayer, string?>(nameof(LongitudePath));

    public static readonly StyledProperty<string?> ValuesPathProperty =
        AvaloniaProperty.Register<PieChartMapLayer, string?>(nameof(ValuesPath));

    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<PieChartMapLayer, string?>(nameof(ValuePath));

    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<PieChartMapLayer, string?>(nameof(LabelPath));

    /// <summary>
    /// Pie diameter in screen units. The radius used for drawing and hit testing is half of this,
    /// 15 by default.
    /// </summary>
    public static readonly StyledProperty<double> PieSizeProperty =
        AvaloniaProperty.Register<PieChartMapLayer, double>(nameof(PieSize), 30.0);

    /// <summary>
    /// Colours assigned to slices in order, restarting from the first after the last.
    /// </summary>
    private static readonly IReadOnlyList<Color> DefaultPalette =
    [
        Color.Parse("#2196F3"),
        Color.Parse("#F44336"),
        Color.Parse("#4CAF50"),
        Color.Parse("#FFC107"),
        Color.Parse("#9C27B0"),
        Color.Parse("#00BCD4"),
        Color.Parse("#795548"),
        Color.Parse("#607D8B")
    ];

    public static readonly StyledProperty<IReadOnlyList<Color>> PaletteProperty =
        AvaloniaProperty.Register<PieChartMapLayer, IReadOnlyList<Color>>(nameof(Palette), DefaultPalette);

    /// <summary>
    /// Source and path changes clear the getter cache, because the cached delegates were built from
    /// the old paths. PieSize affects only drawn size and hit area, not bounds, since
    /// GetLayerBounds uses coordinates alone.
    /// </summary>
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if(change.Property == ItemsSourceProperty ||
           change.Property == LatitudePathProperty ||
           change.Property == LongitudePathProperty ||
           change.Property == ValuesPathProperty ||
           change.Property == ValuePathProperty ||
           change.Property == LabelPathProperty)
        {
            ClearBindingCache();
            // Only the source property swaps the collection-changed subscription, moving it from
            // the old collection to the new one.
            if(change.Property == ItemsSourceProperty)
                UpdateCollectionChangedSubscription(change.OldValue, change.NewValue, OnItemsSourceCollectionChanged);
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }
        else if(change.Property == PieSizeProperty)
        {
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.HitTest);
        }
        else if(change.Property == PaletteProperty)
        {
            Invalidate();
        }
    }

    protected override void OnAttachedToMap()
    {
        base.OnAttachedToMap();
        // The subscription is set up again on attach, because detach removes it. Null is passed as
        // the old value, since nothing is subscribed at this point.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
        ClearBindingCache();
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
    }

    protected override void OnDetachedFromMap()
    {
        // Unsubscribing before the base detach leaves no handler on the collection once the layer
        // is off the map.
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);
        base.OnDetachedFromMap();
    }

    private void OnItemsSourceCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        // Added or replaced items may have new types or positions, so the cache is dropped and
        // everything is recomputed.
        ClearBindingCache();
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
    }

    private void ClearBindingCache()
    {
        _boundType = null;
        _boundValueType = null;
        _boundLatitudeAccessor = null;
        _boundLongitudeAccessor = null;
        _boundValuesAccessor = null;
        _boundValueAccessor = null;
        _boundLabelAccessor = null;
    }

    /// <summary>
    /// Uses the cached getter when one was built, with NaN as its default. Otherwise it reads
    /// LatitudePath directly and returns NaN on failure. Callers then skip the item through
    /// IsValidCoordinate.
    /// </summary>
    private double GetLatitude(object item, Type t)
    {
        if(_boundLatitudeAccessor is not null)
            return PropertyAccessor.InvokeOrDefault(_boundLatitudeAccessor, item, "reading pie map latitude from '" + t.Name + "'", double.NaN);

        if(!PropertyAccessor.TryGetPropertyValue<double>(item, LatitudePath, out double latitude)) return double.NaN;
        return latitude;
    }

    private double GetLongitude(object item, Type t)
    {
        if(_boundLongitudeAccessor is not null)
            return PropertyAccessor.InvokeOrDefault(_boundLongitudeAccessor, item, "reading pie map longitude from '" + t.Name + "'", double.NaN);

        if(!PropertyAccessor.TryGetPropertyValue<double>(item, LongitudePath, out double longitude)) return double.NaN;
        return longitude;
    }

    /// <summary>
    /// Repaints only when the hovered target changes. The return value tells the caller whether
    /// anything is under the pointer.
    /// </summary>
    public override bool OnPointerMoved(Point point, Rect chartArea)
    {
        object? potentialPoint = GetPointData(point, chartArea);
        if(potentialPoint != _hoveredPoint)
        {
            _hoveredPoint = potentialPoint;
            Invalidate();
        }
        return _hoveredPoint != null;
    }

    public override void OnPointerExited()
    {
        if(_hoveredPoint != null)
        {
            _hoveredPoint = null;
            Invalidate();
        }
    }

    /// <summary>
    /// Items are checked in enumeration order, and the first pie whose circle contains the point
    /// wins. The test compares squared distances: with PieSize 30 the radius is 15, and a pointer
    /// offset of (10, 10) gives 100 + 100 = 200 ≤ 225, which is a hit.
    /// </summary>
    public override object? GetPointData(Point point, Rect chartArea)
    {
        System.Collections.IEnumerable? items = ItemsSource;
        if(items == null) return null;

        double radius = PieSize / 2.0;

        foreach(object? item in items)
        {
            if(item == null) continue;
            Type t = item.GetType();
            if(_boundType != t)
            {
                _boundType = t;
                _boundLatitudeAccessor = PropertyAccessor.CreateGetter<double>(t, LatitudePath ?? string.Empty);
                _boundLongitudeAccessor = PropertyAccessor.CreateGetter<double>(t, LongitudePath ?? string.Empty);
                _boundValuesAccessor = PropertyAccessor.CreateGetter<System.Collections.IEnumerable?>(t, ValuesPath ?? string.Empty);
            }

            double lat = GetLatitude(item, t);
            double lon = GetLongitude(item, t);
            if(!IsValidCoordinate(lat, lon)) continue;
            Point center = MapProjection.LatLonToScreen(lat, lon, chartArea, CachedBounds);
            if(System.Math.Pow(point.X - center.X, 2) + System.Math.Pow(point.Y - center.Y, 2) <= System.Math.Pow(radius, 2))
            {
                // With a tooltip template set, the raw item is returned for the template to bind
                // to. Otherwise a text summary is built.
                return TooltipTemplate is null ? CreatePieSliceInfo(item) : item;
            }
        }
        return null;
    }

    /// <summary>
    /// Bounds are measured in a fixed equirectangular space of 200 units per 360 degrees,
    /// independent of the chart area. Longitude −180..180 maps to x 0..200 and latitude 90..−90
    /// maps to y 0..100. The result is null when no item has finite coordinates.
    /// </summary>
    public override Rect? GetLayerBounds()
    {
        System.Collections.IEnumerable? items = ItemsSource;
        if(items == null) return null;

        double minX = double.MaxValue, minY = double.MaxValue;
        double maxX = double.MinValue, maxY = double.MinValue;
        bool found = false;

        foreach(object? item in items)
        {
            if(item == null) continue;
            Type t = item.GetType();
            if(_boundType != t)
            {
                _boundType = t;
                _boundLatitudeAccessor = PropertyAccessor.CreateGetter<double>(t, LatitudePath ?? string.Empty);
                _boundLongitudeAccessor = PropertyAccessor.CreateGetter<double>(t, LongitudePath ?? string.Empty);
                _boundValuesAccessor = PropertyAccessor.CreateGetter<System.Collections.IEnumerable?>(t, ValuesPath ?? string.Empty);
            }

            double lat = GetLatitude(item, t);
            double lon = GetLongitude(item, t);
            if(!IsValidCoordinate(lat, lon)) continue;

            double equirectX = (lon + 180.0) * (200.0 / 360.0);
            double equirectY = (90.0 - lat) * (200.0 / 360.0);

            if(equirectX < minX) minX = equirectX;
            if(equirectY < minY) minY = equirectY;
            if(equirectX > maxX) maxX = equirectX;
            if(equirectY > maxY) maxY = equirectY;
            found = true;
        }

        // A single valid point gives a zero-size rectangle at that point.
        return found ? new Rect(minX, minY, System.Math.Max(0, maxX - minX), System.Math.Max(0, maxY - minY)) : null;
    }

    public override void Render(DrawingContext context, Rect chartArea, double animationProgress)
    {
        if(!IsVisible) return;

        System.Collections.IEnumerable? items = ItemsSource;
        if(items == null) return;

        // Layer opacity is pushed once around all pies and popped when the scope ends.
        using var root = context.PushOpacity(Opacity);

        foreach(object? item in items)
        {
            if(item == null) continue;
            Type t = item.GetType();
            if(_boundType != t)
            {
                _boundType = t;
                _boundLatitudeAccessor = PropertyAccessor.CreateGetter<double>(t, LatitudePath ?? string.Empty);
                _boundLongitudeAccessor = PropertyAccessor.CreateGetter<double>(t, LongitudePath ?? string.Empty);
                _boundValuesAccessor = PropertyAccessor.CreateGetter<System.Collections.IEnumerable?>(t, ValuesPath ?? string.Empty);
            }

            double lat = GetLatitude(item, t);
            double lon = GetLongitude(item, t);
            if(!IsValidCoordinate(lat, lon)) continue;
            Point center = MapProjection.LatLonToScreen(lat, lon, chartArea, CachedBounds);
            // Skips pies whose centre lies outside the chart area expanded by PieSize on each
            // side. The margin is the full diameter, twice the radius, so partly visible pies are
            // still drawn.
            if(!(chartArea.Contains(center) ||
                 (center.X >= chartArea.Left - PieSize && center.X <= chartArea.Right + PieSize &&
                  center.Y >= chartArea.Top - PieSize && center.Y <= chartArea.Bottom + PieSize)))
                continue;

            System.Collections.IEnumerable? values = null;
            if(_boundValuesAccessor is not null)
                values = PropertyAccessor.InvokeOrDefault(_boundValuesAccessor, item, "reading pie map values from '" + t.Name + "'", null);
            else
                values = PropertyAccessor.GetPropertyValue<System.Collections.IEnumerable>(item, ValuesPath);
            if(values is null) continue;

            var slices = new List<(double value, object item)>();
            double total = 0;

            foreach(object? v in values)
            {
                if(v is null) continue;
                double val = 0;
                // Without ValuePath, each element is itself the number. With it, each element is
                // an object whose value is read through the cached segment getter.
                if(string.IsNullOrEmpty(ValuePath))
                {
                    if(!TryGetNumber(v, out val)) continue;
                }
                else
                {
                    Type vType = v.GetType();
                    if(_boundValueType != vType)
                    {
                        _boundValueType = vType;
                        _boundValueAccessor = PropertyAccessor.CreateGetter<double>(vType, ValuePath ?? string.Empty);
                        _boundLabelAccessor = PropertyAccessor.CreateGetter<string?>(vType, LabelPath ?? string.Empty);
                    }

                    if(_boundValueAccessor is not null)
                        val = PropertyAccessor.InvokeOrDefault(_boundValueAccessor, v, "reading pie map segment value from '" + vType.Name + "'", 0);
                    else
                        val = PropertyAccessor.GetPropertyValue<double>(v, ValuePath);
                }
                // Zero, negative and NaN values are dropped (NaN > 0 is false), so they take no
                // angle and get no colour.
                if(val > 0)
                {
                    slices.Add((val, v));
                    total += val;
                }
            }

            // An item with no positive values draws no pie at all.
            if(total <= 0) continue;

            // −90 degrees points straight up in screen coordinates, where y grows downward, so the
            // first slice starts at twelve o'clock and slices follow clockwise.
            double startAngle = -90;
            double r = PieSize / 2.0;
            int colorIndex = 0;

            foreach((double value, object item) slice in slices)
            {
                // Example: values 1 and 3 give a total of 4, so the sweeps are 90 and 270 degrees.
                double sweep = (slice.value / total) * 360;
                // The radius scales with animationProgress, so pies grow from their centre while
                // animating.
                double currentR = r * animationProgress;
                // The colour index counts only kept slices. With the eight default colours, the
                // ninth slice reuses the first colour.
                Color color = Palette.Count > 0 ? Palette[colorIndex % Palette.Count] : s_defaultSegmentColor;

                DrawWedge(context, center, 0, currentR, startAngle, sweep, SolidBrushCache.GetSolidBrush(color, 1.0));

                startAngle += sweep;
                colorIndex++;
            }
        }
    }

    /// <summary>
    /// Rejects NaN and infinities only. Out-of-range latitudes or longitudes still pass.
    /// </summary>
    private static bool IsValidCoordinate(double latitude, double longitude)
    {
        return double.IsFinite(latitude) && double.IsFinite(longitude);
    }

    private void DrawWedge(DrawingContext context, Point center, double innerR, double outerR,
                           double startAngle, double sweepAngle, IBrush brush)
    {
        // A full turn is drawn as an ellipse, because an arc whose start and end points coincide
        // would be degenerate. This case occurs when an item has exactly one positive value.
        if(sweepAngle >= 360)
        {
            context.DrawEllipse(brush, null, center, outerR, outerR);
            return;
        }

        var geometry = new StreamGeometry();
        using(StreamGeometryContext ctx = geometry.Open())
        {
            double startRad = startAngle * Math.PI / 180.0;
            double endRad = (startAngle + sweepAngle) * Math.PI / 180.0;

            var p2 = new Point(center.X + outerR * Math.Cos(startRad), center.Y + outerR * Math.Sin(startRad));
            var p3 = new Point(center.X + outerR * Math.Cos(endRad), center.Y + outerR * Math.Sin(endRad));

            // The arc flag selects the longer of the two possible arcs between the endpoints.
            // Without it, slices over 180 degrees would be drawn as their complement.
            bool isLargeArc = sweepAngle > 180;

            // The figure runs centre → arc start → arc end → centre, closed and filled.
            ctx.BeginFigure(center, true);
            ctx.LineTo(p2, true);
            ctx.ArcTo(p3, new Size(outerR, outerR), 0, isLargeArc, SweepDirection.Clockwise, true);
            ctx.LineTo(center, true);
            ctx.EndFigure(true);
        }

        context.DrawGeometry(brush, null, geometry);
    }

    /// <summary>
    /// Puts location and values on two lines when both exist, falls back to whichever exists, and
    /// returns the item itself when neither does.
    /// </summary>
    private object CreatePieSliceInfo(object item)
    {
        string? locationText = CreatePieSliceLocation(item);
        string? valuesText = CreatePieSliceValues(item);
        if(!string.IsNullOrWhiteSpace(locationText) && !string.IsNullOrWhiteSpace(valuesText))
            return locationText + "\n" + valuesText;
        if(!string.IsNullOrWhiteSpace(locationText))
            return locationText;
        if(!string.IsNullOrWhiteSpace(valuesText))
            return valuesText;
        return item;
    }

    /// <summary>
    /// Lists at most the first four positive segments as "label: value". The value is formatted
    /// with N0, so 1200.4 shows as "1,200" in an English culture. An unlabelled segment gets "S"
    /// plus its position among the listed segments.
    /// </summary>
    private string? CreatePieSliceValues(object item)
    {
        System.Collections.IEnumerable? values = null;
        if(_boundValuesAccessor is not null)
            values = PropertyAccessor.InvokeOrDefault(_boundValuesAccessor, item, "reading pie map values from '" + item.GetType().Name + "'", null);
        else
            values = PropertyAccessor.GetPropertyValue<System.Collections.IEnumerable>(item, ValuesPath);
        if(values is null) return null;

        var segments = new List<string>();
        int index = 0;
        foreach(object? value in values)
        {
            if(value is null || !TryGetSegmentValue(value, out double numericValue) || numericValue <= 0) continue;
            string? segmentLabel = GetSegmentLabel(value);
            if(string.IsNullOrWhiteSpace(segmentLabel)) segmentLabel = $"S{index + 1}";
            segments.Add($"{segmentLabel}: {numericValue:N0}");
            index++;
            // index counts only segments that were listed, so skipped non-positive values do not
            // use up one of the four places.
            if(index >= 4) break;
        }

        return segments.Count > 0 ? string.Join(", ", segments) : null;
    }

    /// <summary>
    /// Reads a segment value the same way Render does and succeeds only for positive values.
    /// Without ValuePath, any convertible number succeeds here, and the caller drops non-positive
    /// ones.
    /// </summary>
    private bool TryGetSegmentValue(object value, out double numericValue)
    {
        if(string.IsNullOrEmpty(ValuePath)) return TryGetNumber(value, out numericValue);
        Type t = value.GetType();
        if(_boundValueType != t)
        {
            _boundValueType = t;
            _boundValueAccessor = PropertyAccessor.CreateGetter<double>(t, ValuePath ?? string.Empty);
            _boundLabelAccessor = PropertyAccessor.CreateGetter<string?>(t, LabelPath ?? string.Empty);
        }

        if(_boundValueAccessor is not null)
        {
            numericValue = PropertyAccessor.InvokeOrDefault(_boundValueAccessor, value, "reading pie map segment value from '" + value.GetType().Name + "'", 0);
            return numericValue > 0;
        }

        numericValue = PropertyAccessor.GetPropertyValue<double>(value, ValuePath);
        return numericValue > 0;
    }

    /// <summary>
    /// Returns null when no LabelPath is set. On a type change it rebuilds the value getter as
    /// well, keeping the shared cache consistent with TryGetSegmentValue.
    /// </summary>
    private string? GetSegmentLabel(object value)
    {
        if(string.IsNullOrEmpty(LabelPath)) return null;
        Type t = value.GetType();
        if(_boundValueType != t)
        {
            _boundValueType = t;
            _boundValueAccessor = PropertyAccessor.CreateGetter<double>(t, ValuePath ?? string.Empty);
            _boundLabelAccessor = PropertyAccessor.CreateGetter<string?>(t, LabelPath ?? string.Empty);
        }

        if(_boundLabelAccessor is not null) return PropertyAccessor.InvokeOrDefault(_boundLabelAccessor, value, "reading pie map segment label from '" + value.GetType().Name + "'", null);
        return PropertyAccessor.GetPropertyValue<string>(value, LabelPath);
    }

    /// <summary>
    /// Takes the first non-blank value among the common property names, in the listed order.
    /// Otherwise it uses ToString, unless that returns only the type's full name, which describes
    /// nothing about the item.
    /// </summary>
    private static string? CreatePieSliceLocation(object item)
    {
        string[] candidates = ["Name", "Label", "City", "Region", "Country", "Code"];
        foreach(string candidate in candidates)
        {
            string? candidateText = PropertyAccessor.GetPropertyValue<object>(item, candidate)?.ToString();
            if(!string.IsNullOrWhiteSpace(candidateText)) return candidateText;
        }

        string? fallbackText = item.ToString();
        if(!string.IsNullOrWhiteSpace(fallbackText) && fallbackText != item.GetType().FullName) return fallbackText;
        return null;
    }

    /// <summary>
    /// NaN is passed as the conversion default, so a NaN result is treated as a failed conversion.
    /// </summary>
    private static bool TryGetNumber(object value, out double number)
    {
        number = PropertyAccessor.ConvertToDoubleOrDefault(value, "converting pie map value from '" + value.GetType().Name + "'", double.NaN);
        return !double.IsNaN(number);
    }
}
