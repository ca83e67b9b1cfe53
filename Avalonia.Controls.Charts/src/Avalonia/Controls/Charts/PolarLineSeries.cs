/*
 * Plots items from ItemsSource as polar points, reading each item's angle and radius through the
 * AnglePath and RadiusPath strings. Values come from one of two routes: per-item path readers that
 * work over any enumerable, or a generic list reader built by reflection. The reflection route is
 * used only when the source is an array or a generic list, dynamic code is supported and both
 * paths are non-empty. That reader is built lazily on the first TryGetPointReader call and cached,
 * and changing either path or the source discards it. GetMaxRadius prefers the list reader, while
 * GetDataPoints and GetDataPointsWithItems always enumerate through the path readers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Runtime.CompilerServices;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A polar line series that plots data points in polar coordinates (angle, radius).
/// </summary>
public class PolarLineSeries : ChartSeries
{
    /// <summary>
    /// Open generic reader type, closed over the source's item type in CreateFastDataSource.
    /// </summary>
    private static readonly Type fastDataSourceType = typeof(PolarPointReader<>);
    /// <summary>
    /// Enumerable-route reader for AnglePath, cleared whenever AnglePath changes so it cannot keep
    /// serving the old path.
    /// </summary>
    private readonly CachedPathReader anglePropertyAccessor = new();
    private readonly CachedPathReader radiusPropertyAccessor = new();
    /// <summary>
    /// Separates "not yet resolved" from "resolved to null", so a source that cannot use the list
    /// reader is inspected by reflection once, not on every call.
    /// </summary>
    private bool fastDataSourceResolved;
    private PolarPointReaderBase? fastDataSource;

    /// <summary>
    /// Defines the <see cref="AnglePath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> AnglePathProperty =
        AvaloniaProperty.Register<PolarLineSeries, string?>(nameof(AnglePath));

    /// <summary>
    /// Defines the <see cref="RadiusPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> RadiusPathProperty =
        AvaloniaProperty.Register<PolarLineSeries, string?>(nameof(RadiusPath));

    /// <summary>
    /// Defines the <see cref="ShowMarkers"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowMarkersProperty =
        CartesianSeries.ShowMarkersProperty.AddOwner<PolarLineSeries>();

    /// <summary>
    /// Defines the <see cref="MarkerSize"/> property.
    /// </summary>
    public static readonly StyledProperty<double> MarkerSizeProperty =
        CartesianSeries.MarkerSizeProperty.AddOwner<PolarLineSeries>();

    /// <summary>
    /// Defines the <see cref="IsClosed"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsClosedProperty =
        AvaloniaProperty.Register<PolarLineSeries, bool>(nameof(IsClosed), defaultValue: false);

    static PolarLineSeries()
    {
        // A change to any of these properties schedules a redraw.
        AffectsRender<PolarLineSeries>(AnglePathProperty, RadiusPathProperty, ShowMarkersProperty, MarkerSizeProperty, IsClosedProperty);
    }

    /// <summary>
    /// Gets or sets the path to the angle value in the data source.
    /// </summary>
    public string? AnglePath
    {
        get => GetValue(AnglePathProperty);
        set => SetValue(AnglePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the path to the radius value in the data source.
    /// </summary>
    public string? RadiusPath
    {
        get => GetValue(RadiusPathProperty);
        set => SetValue(RadiusPathProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show markers at data points.
    /// </summary>
    public bool ShowMarkers
    {
        get => GetValue(ShowMarkersProperty);
        set => SetValue(ShowMarkersProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of markers.
    /// </summary>
    public double MarkerSize
    {
        get => GetValue(MarkerSizeProperty);
        set => SetValue(MarkerSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to close the polygon (connect last point to first).
    /// </summary>
    public bool IsClosed
    {
        get => GetValue(IsClosedProperty);
        set => SetValue(IsClosedProperty, value);
    }

    /// <inheritdoc />
    public override LegendMarkerShape GetMarkerShape()
    {
        return LegendMarkerShape.Line;
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        // Either path change also drops the list reader, because its getters were compiled for the
        // old path strings.
        if (change.Property == AnglePathProperty)
        {
            anglePropertyAccessor.ClearCache();
            InvalidateValueDataSource();
        }
        else if (change.Property == RadiusPathProperty)
        {
            radiusPropertyAccessor.ClearCache();
            InvalidateValueDataSource();
        }
        base.OnPropertyChanged(change);
    }

    /// <inheritdoc />
    protected override void OnItemsSourceChanged(IEnumerable? oldValue, IEnumerable? newValue)
    {
        // The cached reader holds the old source and may be closed over a different item type, so
        // it must be rebuilt.
        InvalidateValueDataSource();
        base.OnItemsSourceChanged(oldValue, newValue);
    }

    /// <summary>
    /// Returns true exactly when a valid list reader exists, and dataSource is non-null exactly in
    /// that case. The first call after an invalidation resolves the reader and caches the result,
    /// even when that result is null.
    /// </summary>
    internal bool TryGetPointReader(out PolarPointReaderBase? dataSource)
    {
        if (fastDataSourceResolved)
        {
            dataSource  = fastDataSource;
            return dataSource != null;
        }

        fastDataSource = CreateFastDataSource();
        fastDataSourceResolved = true;
        dataSource = fastDataSource;
        return dataSource != null;
    }

    private PolarPointReaderBase? CreateFastDataSource()
    {
        // Any one of these conditions rules out the list reader. Callers then fall back to
        // enumerating ItemsSource; for example, a List<T> with an empty RadiusPath yields null
        // here.
        if (ItemsSource is null
            || !RuntimeFeature.IsDynamicCodeSupported
            || string.IsNullOrEmpty(AnglePath)
            || string.IsNullOrEmpty(RadiusPath)
            || !TryGetItemType(ItemsSource, out var itemType))
        {
            return null;
        }

        // Item type example: a source of Foo[] gives itemType Foo, so the reader built is
        // PolarPointReader<Foo>.
        return CreateFastDataSource(this, itemType);
    }

    [UnconditionalSuppressMessage("Trimming", "IL2055", Justification = "Uses a closed generic reader only when runtime dynamic code is supported; unsupported cases use the existing enumerable path.")]
    [UnconditionalSuppressMessage("Trimming", "IL2075", Justification = "Uses reflection on runtime data source interfaces for an optional fast path; unsupported trimmed sources use the existing enumerable path.")]
    [UnconditionalSuppressMessage("Trimming", "IL2077", Justification = "Uses a closed generic reader only when runtime dynamic code is supported; unsupported cases use the existing enumerable path.")]
    [UnconditionalSuppressMessage("AOT", "IL3050", Justification = "Guarded by RuntimeFeature.IsDynamicCodeSupported; AOT uses the existing enumerable path.")]
    private static PolarPointReaderBase? CreateFastDataSource(PolarLineSeries series, Type itemType)
    {
        // The reader is constructed with (series, ItemsSource), and the binding flags also allow
        // non-public constructors.
        var dataSourceType = fastDataSourceType.MakeGenericType(itemType);
        var dataSource = Activator.CreateInstance(
                dataSourceType,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                binder: null,
                args: [series, series.ItemsSource!],
                culture: null) as PolarPointReaderBase;
        // A reader that does not accept the source as a list of T, or that could not compile both
        // getters, is discarded; null then gets cached.
        return dataSource?.IsValid == true ? dataSource : null;
    }

    [UnconditionalSuppressMessage("Trimming", "IL2075", Justification = "Inspects runtime data source interfaces for an optional fast path; unsupported trimmed sources use the existing enumerable path.")]
    private static bool TryGetItemType(IEnumerable items, out Type itemType)
    {
        var sourceType = items.GetType();
        // Arrays report their element type directly, falling back to object if none is returned.
        if (sourceType.IsArray)
        {
            itemType = sourceType.GetElementType() ?? typeof(object);
            return true;
        }

        // Accepts the first generic IReadOnlyList<> or IList<> among the implemented interfaces; a
        // non-generic IList or plain IEnumerable matches nothing.
        foreach (var sourceInterface in sourceType.GetInterfaces())
        {
            if (!sourceInterface.IsGenericType)
            {
                continue;
            }

            var genericDefinition = sourceInterface.GetGenericTypeDefinition();
            if (genericDefinition == typeof(IReadOnlyList<>) || genericDefinition == typeof(IList<>))
            {
                itemType = sourceInterface.GetGenericArguments()[0];
                return true;
            }
        }

        // False here means the caller uses the enumerable path instead.
        itemType = typeof(object);
        return false;
    }

    private void InvalidateValueDataSource()
    {
        // Both fields are reset together so the next TryGetPointReader call rebuilds rather than
        // returning the stale reader.
        fastDataSourceResolved = false;
        fastDataSource = null;
    }

    /// <summary>
    /// Gets the data points as Avalonia.Point collection (Angle, Radius).
    /// </summary>
    public IEnumerable<Point> GetDataPoints()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            // 0 is passed as the fallback value, so every item still yields a point even when its
            // value cannot be read.
            var angle = anglePropertyAccessor.ReadDouble(item, AnglePath, 0);
            var radius = radiusPropertyAccessor.ReadDouble(item, RadiusPath, 0);
            yield return new Point(angle, radius);
        }
    }

    /// <summary>
    /// Gets the data points with original items (Angle, Radius) tuples.
    /// </summary>
    public IEnumerable<PolarDataPointWithItem> GetDataPointsWithItems()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            var angle = anglePropertyAccessor.ReadDouble(item, AnglePath, 0);
            var radius = radiusPropertyAccessor.ReadDouble(item, RadiusPath, 0);
            yield return new PolarDataPointWithItem(new Point(angle, radius), item);
        }
    }

    /// <summary>
    /// Gets the maximum radius value in the series.
    /// </summary>
    public double GetMaxRadius()
    {
        // A null source gives 0. Since both loops below also start from 0, an empty source or one
        // with only negative radii gives 0 as well.
        if (ItemsSource == null)
            return 0;

        if (TryGetPointReader(out var dataSource))
        {
            var maxRadius = 0d;
            // Count is re-read on each iteration rather than captured once.
            for (var index = 0; index < dataSource!.Count; index++)
            {
                // A single failed read makes the whole result 0 rather than the maximum of the
                // points read so far.
                if (!dataSource.TryGetPoint(index, out var point))
                {
                    return 0;
                }

                if (point.Y > maxRadius)
                {
                    maxRadius = point.Y;
                }
            }

            return maxRadius;
        }

        // Enumerable route: a NaN radius never passes the greater-than test, so it never becomes
        // the maximum.
        var max = 0d;
        foreach (var item in ItemsSource)
        {
            var radius = radiusPropertyAccessor.ReadDouble(item, RadiusPath, 0);
            if (radius > max)
                max = radius;
        }
        return max;
    }
}
