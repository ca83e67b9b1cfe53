using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Avalonia;
using Avalonia.Data;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A map layer that renders geographic shapes from GeoJSON data (countries, states, regions).
/// </summary>
public class ShapeLayer : MapLayer, IItemSelectableChart, ISelectableChart
{
    #region Fields

    private static readonly HttpClient shapeHttpClient = new();
    private static readonly Color DefaultLowColor = Color.Parse("#E3F2FD");
    private static readonly Color DefaultHighColor = Color.Parse("#1565C0");
    private CancellationTokenSource? sourceCts;
    private bool reloadSourceOnReattach;
    private List<GeoJsonFeature>? features;
    private string? lastLoadedGeoJson;
    private Dictionary<string, double>? dataLookup;
    private Dictionary<string, object>? itemLookup;
    private Dictionary<string, string>? labelLookup;

    // Cached bounds and render state
    private Rect? cachedBounds;
    private GeoJsonFeature? hoveredFeature;
    private Rect? cachedChartArea;
    private Rect? cachedMapBounds;
    private Matrix? cachedMapProjectionMatrix;
    private Rect? lastRenderedChartArea;
    private bool isSelectionSynchronizationActive;
    private readonly List<LabelHit> lastLabelRegions = new();

    // Pre-cached accessor delegates for the current item type (avoids reflection per frame)
    private Func<object, string>? cachedRegionAccessor;
    private Func<object, double>? cachedDoubleAccessor;
    private Func<object, object?>? cachedValueAccessor;
    private Func<object, string?>? cachedLabelAccessor;
    private Type? cachedAccessorSourceType;

    #endregion

    #region Dependency Properties

    /// <summary>
    /// Defines the <see cref="GeoJsonProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> GeoJsonProperty =
        AvaloniaProperty.Register<ShapeLayer, string?>(nameof(GeoJson));

    /// <summary>
    /// Defines the <see cref="SourceProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<Uri?> SourceProperty =
        AvaloniaProperty.Register<ShapeLayer, Uri?>(nameof(Source));

    /// <summary>
    /// Defines the <see cref="GeoJsonIdPathProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> GeoJsonIdPathProperty =
        AvaloniaProperty.Register<ShapeLayer, string?>(nameof(GeoJsonIdPath));

    /// <summary>
    /// Defines the <see cref="ItemsSourceProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ShapeLayer, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="RegionPathProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> RegionPathProperty =
        AvaloniaProperty.Register<ShapeLayer, string?>(nameof(RegionPath));

    /// <summary>
    /// Defines the <see cref="ValuePathProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<ShapeLayer, string?>(nameof(ValuePath));

    /// <summary>
    /// Defines the <see cref="MinValueProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<double> MinValueProperty =
        AvaloniaProperty.Register<ShapeLayer, double>(nameof(MinValue), 0);

    /// <summary>
    /// Defines the <see cref="MaxValueProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<double> MaxValueProperty =
        AvaloniaProperty.Register<ShapeLayer, double>(nameof(MaxValue), 100);

    /// <summary>
    /// Defines the <see cref="LowBrushProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> LowBrushProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(LowBrush), SolidBrushCache.GetSolidBrush(DefaultLowColor, 1));

    /// <summary>
    /// Defines the <see cref="HighBrushProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> HighBrushProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(HighBrush), SolidBrushCache.GetSolidBrush(DefaultHighColor, 1));

    /// <summary>
    /// Defines the <see cref="StrokeProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(Stroke));

    /// <summary>
    /// Defines the <see cref="StrokeThicknessProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<ShapeLayer, double>(nameof(StrokeThickness), 0.5);

    /// <summary>
    /// Defines the <see cref="ShowLabelsProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<ShapeLayer, bool>(nameof(ShowLabels), false);

    /// <summary>
    /// Defines the <see cref="LabelPathProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<ShapeLayer, string?>(nameof(LabelPath));

    /// <summary>
    /// Defines the <see cref="LabelForegroundProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> LabelForegroundProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(LabelForeground));

    /// <summary>
    /// Defines the <see cref="IsSelectionEnabledProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsSelectionEnabledProperty =
        AvaloniaProperty.Register<ShapeLayer, bool>(nameof(IsSelectionEnabled), true);

    /// <summary>
    /// Defines the <see cref="SelectedItemProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<object?> SelectedItemProperty =
        AvaloniaProperty.Register<ShapeLayer, object?>(
            nameof(SelectedItem),
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Defines the <see cref="SelectedItemsProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IList?> SelectedItemsProperty =
        AvaloniaProperty.Register<ShapeLayer, IList?>(
            nameof(SelectedItems),
            defaultBindingMode: BindingMode.TwoWay);

    /// <summary>
    /// Defines the <see cref="SelectionModeProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<ChartSelectionMode> SelectionModeProperty =
        AvaloniaProperty.Register<ShapeLayer, ChartSelectionMode>(nameof(SelectionMode), ChartSelectionMode.None);

    /// <summary>
    /// Defines the <see cref="SelectionBrushProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> SelectionBrushProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(SelectionBrush), SolidBrushCache.GetSolidBrush(Color.Parse("#FFC107"), 1));

    /// <summary>
    /// Defines the <see cref="SelectionStrokeProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> SelectionStrokeProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(SelectionStroke));

    /// <summary>
    /// Defines the <see cref="SelectionStrokeThicknessProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<double> SelectionStrokeThicknessProperty =
        AvaloniaProperty.Register<ShapeLayer, double>(nameof(SelectionStrokeThickness), 2);

    /// <summary>
    /// Defines the <see cref="HoverBrushProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> HoverBrushProperty =
        AvaloniaProperty.Register<ShapeLayer, IBrush?>(nameof(HoverBrush), SolidBrushCache.GetSolidBrush(Colors.White, 0.3));

    /// <summary>
    /// Defines the <see cref="ColorMappingsProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<IList<ColorMapping>?> ColorMappingsProperty =
        AvaloniaProperty.Register<ShapeLayer, IList<ColorMapping>?>(nameof(ColorMappings));

    /// <summary>
    /// Defines the <see cref="LegendProperty"/> property.
    /// </summary>
    public static readonly StyledProperty<MapLegend?> LegendProperty =
        AvaloniaProperty.Register<ShapeLayer, MapLegend?>(nameof(Legend));

    #endregion

    #region ColorMappings Properties

    /// <summary>
    /// Gets or sets the collection of color mappings that define how specific values
    /// are mapped to colors instead of using the continuous gradient (LowBrush/HighBrush).
    /// When set, takes precedence over the Low/High gradient.
    /// </summary>
    public IList<ColorMapping>? ColorMappings
    {
        get => GetValue(ColorMappingsProperty);
        set => SetValue(ColorMappingsProperty, value);
    }

    public MapLegend? Legend
    {
        get => GetValue(LegendProperty);
        set => SetValue(LegendProperty, value);
    }

    /// <summary>
    /// Gets or sets the GeoJSON string containing the map geometry.
    /// </summary>
    public string? GeoJson
    {
        get => GetValue(GeoJsonProperty);
        set => SetValue(GeoJsonProperty, value);
    }

    /// <summary>
    /// Gets or sets the URI of the GeoJSON data source.
    /// Supports http/https, file:// and resm: (embedded resource) schemes; all are loaded asynchronously.
    /// </summary>
    public Uri? Source
    {
        get => GetValue(SourceProperty);
        set => SetValue(SourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the JSON path to the feature ID in GeoJSON features (e.g., "iso_a2", "properties.id").
    /// </summary>
    public string? GeoJsonIdPath
    {
        get => GetValue(GeoJsonIdPathProperty);
        set => SetValue(GeoJsonIdPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the source of data for the shapes.
    /// Each item should have a property matching RegionPath and ValuePath.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the JSON path to the region identifier in the data items.
    /// This should match the GeoJsonIdPath values in the GeoJSON features.
    /// </summary>
    public string? RegionPath
    {
        get => GetValue(RegionPathProperty);
        set => SetValue(RegionPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the JSON path to the value in the data items.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the minimum value for color mapping.
    /// Values at or below this will use LowBrush.
    /// </summary>
    public double MinValue
    {
        get => GetValue(MinValueProperty);
        set => SetValue(MinValueProperty, value);
    }

    /// <summary>
    /// Gets or sets the maximum value for color mapping.
    /// Values at or above this will use HighBrush.
    /// </summary>
    public double MaxValue
    {
        get => GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    /// <summary>
    /// Gets or sets the fill brush for shapes with low values (at MinValue).
    /// </summary>
    public IBrush? LowBrush
    {
        get => GetValue(LowBrushProperty);
        set => SetValue(LowBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the fill brush for shapes with high values (at MaxValue).
    /// </summary>
    public IBrush? HighBrush
    {
        get => GetValue(HighBrushProperty);
        set => SetValue(HighBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke (outline) brush for shapes.
    /// </summary>
    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke thickness for shapes.
    /// </summary>
    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether to show feature labels.
    /// </summary>
    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    /// <summary>
    /// Gets or sets the JSON path used to read each item's label when <see cref="ShowLabels"/> is enabled.
    /// This is independent from <see cref="ValuePath"/> so items can display names while shapes
    /// continue to be coloured by their data value.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the text color for labels.
    /// </summary>
    public IBrush? LabelForeground
    {
        get => GetValue(LabelForegroundProperty);
        set => SetValue(LabelForegroundProperty, value);
    }

    /// <summary>
    /// Gets or sets whether feature selection is enabled.
    /// </summary>
    public bool IsSelectionEnabled
    {
        get => GetValue(IsSelectionEnabledProperty);
        set => SetValue(IsSelectionEnabledProperty, value);
    }

    /// <summary>
    /// Gets or sets the currently selected item.
    /// In Single mode, this reflects the selected item or null.
    /// In Multiple mode, this reflects the first selected item.
    /// Set to null to clear selection.
    /// </summary>
    public object? SelectedItem
    {
        get => GetValue(SelectedItemProperty);
        set => SetValue(SelectedItemProperty, value);
    }

    /// <summary>
    /// Gets or sets the list of selected items.
    /// In Multiple mode, contains all selected items.
    /// </summary>
    public IList? SelectedItems
    {
        get => GetValue(SelectedItemsProperty);
        set => SetValue(SelectedItemsProperty, value);
    }

    /// <summary>
    /// Gets or sets the selection mode.
    /// </summary>
    public ChartSelectionMode SelectionMode
    {
        get => GetValue(SelectionModeProperty);
        set => SetValue(SelectionModeProperty, value);
    }

    /// <summary>
    /// Gets or sets the fill brush for selected shapes.
    /// </summary>
    public IBrush? SelectionBrush
    {
        get => GetValue(SelectionBrushProperty);
        set => SetValue(SelectionBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke brush for selected shapes.
    /// </summary>
    public IBrush? SelectionStroke
    {
        get => GetValue(SelectionStrokeProperty);
        set => SetValue(SelectionStrokeProperty, value);
    }

    /// <summary>
    /// Gets or sets the stroke thickness for selected shapes.
    /// </summary>
    public double SelectionStrokeThickness
    {
        get => GetValue(SelectionStrokeThicknessProperty);
        set => SetValue(SelectionStrokeThicknessProperty, value);
    }

    /// <summary>
    /// Gets or sets the fill brush applied to the hovered shape.
    /// </summary>
    public IBrush? HoverBrush
    {
        get => GetValue(HoverBrushProperty);
        set => SetValue(HoverBrushProperty, value);
    }

    /// <summary>Gets the set of currently selected feature IDs.</summary>
    private HashSet<string> selectedFeatureIds = new(StringComparer.OrdinalIgnoreCase);

    #endregion

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="ShapeLayer"/> class.
    /// </summary>
    public ShapeLayer()
    {
        // A styled property default is shared by every instance, so each layer gets its own
        // mapping list here.
        if (ColorMappings is null)
        {
            ColorMappings = new Avalonia.Collections.AvaloniaList<ColorMapping>();
        }
        else
        {
            SetupColorMappingSubscription();
        }
    }

    #endregion

    #region Property Changed Handling

    protected override void OnAttachedToMap()
    {
        base.OnAttachedToMap();
        SetupColorMappingSubscription();
        InvalidateDataLookup();
        InvalidateAccessorCache();

        if (reloadSourceOnReattach)
        {
            reloadSourceOnReattach = false;
            if (Source is not null)
            {
                LoadFromSourceAsync(Source);
            }
        }

        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
    }

    protected override void OnDetachedFromMap()
    {
        // If a load was still in flight when the layer was detached, it is reloaded on the next
        // attach. The OR keeps a reload that was already pending from an earlier detach.
        reloadSourceOnReattach = CancelSourceLoad() || reloadSourceOnReattach;
        ClearMapSubscriptions();
        base.OnDetachedFromMap();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == GeoJsonProperty)
        {
            // The new text is recorded as the last loaded value, so EnsureFeaturesLoaded re-parses
            // because features is null. This also covers a value set back to the same string.
            lastLoadedGeoJson = change.NewValue as string;
            features = null;
            cachedBounds = null;
            lastLabelRegions.Clear();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == GeoJsonIdPathProperty)
        {
            // The id path is used when features are parsed, so features has to be built again.
            features = null;
            cachedBounds = null;
            lastLabelRegions.Clear();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend | MapLayerInvalidationKind.Bounds | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == SourceProperty)
        {
            // Setting a new Source replaces any pending reload. A null Source cancels the current
            // load and leaves GeoJson unchanged.
            reloadSourceOnReattach = false;
            LoadFromSourceAsync(change.NewValue as Uri);
        }
        else if (change.Property == ColorMappingsProperty)
        {
            SetupColorMappingSubscription();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend);
        }
        else if (change.Property == ItemsSourceProperty)
        {
            SetupColorMappingSubscription();
            InvalidateDataLookup();
            InvalidateAccessorCache();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == RegionPathProperty || change.Property == ValuePathProperty)
        {
            InvalidateDataLookup();
            InvalidateAccessorCache();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == LabelPathProperty)
        {
            labelLookup = null;
            lastLabelRegions.Clear();
            InvalidateAccessorCache();
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
        }
        else if (change.Property == IsSelectionEnabledProperty)
        {
            if (change.NewValue is false)
            {
                ClearSelection();
            }
            else
            {
                Invalidate();
            }
        }
        else if (change.Property == SelectionModeProperty)
        {
            if (SelectionMode == ChartSelectionMode.None)
            {
                ClearSelection();
            }
            else if (!isSelectionSynchronizationActive)
            {
                ApplyRequestedSelectionFromInputs();
            }

            Invalidate();
        }
        else if (change.Property == SelectedItemProperty || change.Property == SelectedItemsProperty)
        {
            // Changes coming from the user or a binding are turned into a feature selection. The
            // early return skips any further handling. Writes made by
            // SynchronizeSelectionProperties fall through, and nothing more happens for them.
            if (!isSelectionSynchronizationActive)
            {
                ApplyRequestedSelectionFromInputs();
                return;
            }
        }
        else if (change.Property == ShowLabelsProperty)
        {
            if (change.NewValue is false)
            {
                lastLabelRegions.Clear();
            }

            Invalidate();
        }
        else if (change.Property == MinValueProperty ||
                 change.Property == MaxValueProperty ||
                 change.Property == LowBrushProperty ||
                 change.Property == HighBrushProperty)
        {
            Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend);
        }
        else if (change.Property == StrokeProperty ||
                 change.Property == StrokeThicknessProperty ||
                 change.Property == LabelForegroundProperty ||
                 change.Property == SelectionBrushProperty ||
                 change.Property == SelectionStrokeProperty ||
                 change.Property == SelectionStrokeThicknessProperty ||
                 change.Property == HoverBrushProperty)
        {
            Invalidate();
        }
    }

    private void SetupColorMappingSubscription()
    {
        ClearMapSubscriptions();

        if (!ShouldObserveSubscriptions)
        {
            return;
        }

        // Subscribe to ItemsSource collection changes
        ObserveCollectionChanged(ItemsSource as INotifyCollectionChanged, OnMappingCollectionChanged);

        // Monitor changes to the collection itself (add/remove mappings)
        if (ColorMappings is INotifyCollectionChanged collectionChanged)
        {
            ObserveCollectionChanged(collectionChanged, OnColorMappingCollectionChanged);
        }

        // Monitor changes to individual mapping properties
        if (ColorMappings is not null)
        {
            foreach (var mapping in ColorMappings)
            {
                ObservePropertyChanged(mapping, OnColorMappingPropertyChanged);
            }
        }
    }

    private void OnColorMappingCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Re-setup subscriptions when the collection changes
        SetupColorMappingSubscription();
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend);
    }

    private void OnColorMappingPropertyChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend);
    }

    private void OnMappingCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        InvalidateDataLookup();
        Invalidate(MapLayerInvalidationKind.Visual | MapLayerInvalidationKind.Legend | MapLayerInvalidationKind.Data | MapLayerInvalidationKind.HitTest);
    }

    private void InvalidateDataLookup()
    {
        dataLookup = null;
        itemLookup = null;
        labelLookup = null;
        lastLabelRegions.Clear();
    }

    /// <summary>
    /// This is async void, so every exception has to be caught here; one that escaped would not
    /// reach any awaiting caller. Failures are reported as warnings and do not change GeoJson.
    /// </summary>
    private async void LoadFromSourceAsync(Uri? source)
    {
        // Cancel any in-flight load so a new source always produces a fresh request.
        CancelSourceLoad();

        if (source is null)
        {
            return;
        }

        var cts = new CancellationTokenSource();
        sourceCts = cts;
        var token = cts.Token;

        try
        {
            string? text;
            if (source.Scheme == "http" || source.Scheme == "https")
            {
                // Remote download - cancellable
                text = await shapeHttpClient.GetStringAsync(source, token);
            }
            else if (source.Scheme == "file")
            {
                // Local file
                var path = source.LocalPath;
                text = File.Exists(path) ? await File.ReadAllTextAsync(path, token) : null;
            }
            else if (source.Scheme == "resm")
            {
                // Embedded resource of this assembly
                var path = source.PathAndQuery;
                // Resource paths may begin with a leading ':'. It is removed before the name is
                // looked up in this assembly's manifest resources.
                if (path.StartsWith(":"))
                {
                    path = path.Substring(1);
                }
                var assembly = typeof(ShapeLayer).Assembly;
                using var stream = assembly.GetManifestResourceStream(path);
                if (stream != null)
                {
                    using var reader = new StreamReader(stream);
                    text = await reader.ReadToEndAsync(token);
                }
                else
                {
                    text = null;
                }
            }
            else
            {
                text = null;
            }

            // A load cancelled after its read finished must not apply its text.
            token.ThrowIfCancellationRequested();

            // Apply the loaded GeoJSON only if this load hasn't been superseded or cancelled
            if (!string.IsNullOrEmpty(text) && ReferenceEquals(sourceCts, cts))
            {
                GeoJson = text;
            }
        }
        catch (OperationCanceledException)
        {
            // Expected when the layer is detached or a new source is set
        }
        catch (Exception ex)
        {
            PropertyAccessor.ReportWarning(
                $"loading GeoJSON from '{source}'",
                ex);
        }
        finally
        {
            // Only the load that still owns sourceCts clears it, so a newer load's token source is
            // never cleared by an older one. Every load disposes its own token source.
            if (ReferenceEquals(sourceCts, cts))
            {
                sourceCts = null;
            }
            cts.Dispose();
        }
    }

    private bool CancelSourceLoad()
    {
        var cts = sourceCts;
        if (cts is null)
        {
            return false;
        }

        // The field is cleared before Cancel, so the cancelled load sees that it has been
        // superseded. The return value tells OnDetachedFromMap whether a load was still pending.
        sourceCts = null;
        cts.Cancel();
        return true;
    }

    private void EnsureFeaturesLoaded()
    {
        // Re-parse only when the GeoJson property value actually changed since the last parse
        if (lastLoadedGeoJson != GeoJson || features == null)
        {
            lastLoadedGeoJson = GeoJson;

            if (string.IsNullOrEmpty(GeoJson))
            {
                features = new List<GeoJsonFeature>();
                cachedBounds = null;
                return;
            }

            // When GeoJsonIdPath is null, "iso_a2" is used as the default id path.
            var idPath = GeoJsonIdPath ?? "iso_a2";
            features = GeoJsonParser.ParseFeatures(GeoJson, idPath);

            // Compute bounds from all features
            if (features.Count > 0)
            {
                double minX = double.MaxValue, minY = double.MaxValue;
                double maxX = double.MinValue, maxY = double.MinValue;
                bool hasBounds = false;

                foreach (var feature in features)
                {
                    var bounds = feature.Bounds;
                    // Features with zero width and zero height, such as bare points or empty
                    // geometry, are left out of the layer bounds. If every feature is like that,
                    // the bounds are null.
                    if (bounds.Width > 0 || bounds.Height > 0)
                    {
                        minX = Math.Min(minX, bounds.X);
                        minY = Math.Min(minY, bounds.Y);
                        maxX = Math.Max(maxX, bounds.Right);
                        maxY = Math.Max(maxY, bounds.Bottom);
                        hasBounds = true;
                    }
                }

                if (hasBounds)
                {
                    // The bounds are the union of all feature rectangles. For example, (0,0,10,5)
                    // and (20,-3,5,5) give (0,-3,25,8).
                    cachedBounds = new Rect(minX, minY, maxX - minX, maxY - minY);
                }
                else
                {
                    // Set empty bounds if no valid features
                    cachedBounds = null;
                }
            }
            else
            {
                cachedBounds = null;
            }
        }
    }

    #endregion

    #region MapLayer Implementation

    public override Rect? GetLayerBounds()
    {
        EnsureFeaturesLoaded();
        return cachedBounds;
    }

    public override void Render(DrawingContext context, Rect chartArea, double animationProgress)
    {
        // Label hit regions and the chart area they belong to are reset on every render. An early
        // return therefore leaves label hit-testing turned off.
        lastLabelRegions.Clear();
        lastRenderedChartArea = null;

        if (!IsVisible || string.IsNullOrEmpty(GeoJson))
        {
            return;
        }

        EnsureFeaturesLoaded();

        if (features == null)
        {
            return;
        }

        // Build data and accessor lookups lazily when first rendered
        if (dataLookup == null)
        {
            dataLookup = BuildDataLookup();
            itemLookup = BuildItemLookup();
        }

        if (labelLookup == null && ShowLabels)
        {
            labelLookup = BuildLabelLookup();
        }

        // This is a cubic ease-out. For example, progress 0.5 gives 1 - 0.5³ = 0.875.
        var easedProgress = 1 - Math.Pow(1 - animationProgress, 3);

        // Create typeface for labels
        var typeface = Typeface.Default;
        var worldMapBounds = MapProjection.CalculateWorldMapBounds(CachedBounds);
        var scaleX = chartArea.Width / worldMapBounds.Width;
        var scaleY = chartArea.Height / worldMapBounds.Height;
        // Using the smaller of the two scales keeps the map's aspect ratio, and the offsets centre
        // it. For example, a 400x200 area showing a 360x180 map gives scale 1.11, with 0 spare
        // height and 0 spare width.
        var scale = Math.Min(scaleX, scaleY);
        var offsetX = chartArea.Left + (chartArea.Width - worldMapBounds.Width * scale) / 2 - worldMapBounds.X * scale;
        var offsetY = chartArea.Top + (chartArea.Height - worldMapBounds.Height * scale) / 2 - worldMapBounds.Y * scale;

        var mapTransform = Matrix.CreateScale(scale, scale) * Matrix.CreateTranslation(offsetX, offsetY);
        // Shapes are drawn inside the scaled transform, so dividing the thickness by scale keeps
        // the outline at StrokeThickness screen pixels.
        var strokePen = PenCache.GetPen(
            Stroke ?? Brushes.White,
            StrokeThickness / scale,
            null,
            PenLineCap.Flat,
            PenLineJoin.Miter);
        var renderedLabelBounds = new List<Rect>();
        using var opacityScope = context.PushOpacity(Opacity);

        using (var transformScope = context.PushTransform(mapTransform))
        {
            foreach (var feature in features)
            {
                // Determine color based on value
                IBrush? fillBrush = null;
                bool usedColorMapping = false;

                // Check ColorMappings first (takes precedence over Low/High gradient)
                if (ColorMappings != null && ColorMappings.Count > 0 &&
                    itemLookup != null && itemLookup.TryGetValue(feature.Id, out var item) && item != null)
                {
                    // Ensure accessors are cached for this item's type
                    EnsureAccessorCache(item);

                    // Extract value lazily using cached accessor
                    object? colorValue = cachedValueAccessor != null
                        ? cachedValueAccessor(item)
                        : PropertyAccessor.GetPropertyValue<object>(item, ValuePath);
                    if (colorValue != null)
                    {
                        // Find matching color mapping
                        foreach (var colorMapping in ColorMappings)
                        {
                            if (colorMapping.Matches(colorValue))
                            {
                                if (colorMapping.Brush != null)
                                {
                                    fillBrush = colorMapping.Brush;
                                    usedColorMapping = true;
                                }
                                break;
                            }
                        }
                    }
                }

                // Fall back to gradient mapping if no color mapping matched
                if (!usedColorMapping)
                {
                    // Get value and calculate brush from gradient
                    var value = dataLookup.TryGetValue(feature.Id, out var v) ? v : 0;
                    var range = MaxValue - MinValue;
                    // When MaxValue is at or below MinValue, every shape gets the low colour. For
                    // example, Min 0 and Max 100 with value 25 gives 0.25.
                    var normalizedValue = range > 0 ? Math.Clamp((value - MinValue) / range, 0, 1) : 0;

                    // Apply animation
                    normalizedValue *= easedProgress;

                    // Interpolate between LowBrush and HighBrush based on normalized value
                    if (LowBrush is ISolidColorBrush && HighBrush is ISolidColorBrush)
                    {
                        var interpolatedColor = PropertyAccessor.BlendColors(
                            SolidBrushCache.GetEffectiveColor(LowBrush, DefaultLowColor),
                            SolidBrushCache.GetEffectiveColor(HighBrush, DefaultHighColor),
                            normalizedValue);
                        fillBrush = SolidBrushCache.GetSolidBrush(interpolatedColor, 1);
                    }
                    else
                    {
                        // Fall back to step selection for non-solid brushes
                        fillBrush = normalizedValue < 0.5 ? LowBrush : HighBrush;
                    }
                }

                // Draw the shape
                if (fillBrush != null)
                {
                    context.DrawGeometry(fillBrush, strokePen, feature.Geometry);
                }

                // Draw selection highlight
                if (selectedFeatureIds.Contains(feature.Id) && SelectionBrush != null)
                {
                    // Like the base stroke, this pen width is divided by scale, so the outline
                    // stays at SelectionStrokeThickness screen pixels.
                    Pen? selectionPen = SelectionStroke != null
                        ? PenCache.GetPen(SelectionStroke, SelectionStrokeThickness / scale, null, PenLineCap.Flat, PenLineJoin.Miter)
                        : null;
                    context.DrawGeometry(SelectionBrush, selectionPen, feature.Geometry);
                }
                // Draw hover highlight (only if not selected)
                else if (hoveredFeature == feature && HoverBrush != null)
                {
                    context.DrawGeometry(HoverBrush, null, feature.Geometry);
                }
            }
        }

        // Draw labels in a separate pass in screen coordinates so they always render on top of all shapes
        if (ShowLabels && animationProgress > 0.5)
        {
            lastRenderedChartArea = chartArea;
            // The largest shapes get their labels first and win any overlap with smaller
            // neighbours.
            var labelFeatures = features.OrderByDescending(f => f.Bounds.Width * f.Bounds.Height).ToList();

            // Draw labels from the largest feature down, skipping labels that would overlap an earlier one
            foreach (var feature in labelFeatures)
            {
                // First check explicit LabelPath lookup, then fall back to feature ID
                string? label = null;
                // If a LabelPath lookup exists, features with no label there are skipped. Without
                // LabelPath, the feature id is used as the label.
                if (labelLookup != null)
                {
                    if (labelLookup.TryGetValue(feature.Id, out var rawLabel))
                    {
                        label = rawLabel;
                    }
                }
                else
                {
                    label = feature.Id;
                }

                if (string.IsNullOrEmpty(label)) continue;

                var mapPoint = feature.InteriorPoint;
                var screenPoint = mapTransform.Transform(mapPoint);

                // Adaptive label brush: use LabelForeground if set, otherwise a colour contrasting with the shape fill
                IBrush labelBrush;
                if (LabelForeground != null)
                {
                    labelBrush = LabelForeground;
                }
                else
                {
                    // This recomputes the gradient colour, ignoring ColorMappings, so it may not
                    // match a mapped fill. Non-solid brushes fall back to gray when choosing
                    // contrast.
                    var value = dataLookup.TryGetValue(feature.Id, out var v) ? v : 0;
                    var range = MaxValue - MinValue;
                    var normalizedValue = range > 0 ? Math.Clamp((value - MinValue) / range, 0, 1) : 0;
                    normalizedValue *= easedProgress;

                    var interpolatedColor = Colors.Gray;
                    if (LowBrush is ISolidColorBrush && HighBrush is ISolidColorBrush)
                    {
                        interpolatedColor = PropertyAccessor.BlendColors(
                            SolidBrushCache.GetEffectiveColor(LowBrush, DefaultLowColor),
                            SolidBrushCache.GetEffectiveColor(HighBrush, DefaultHighColor),
                            normalizedValue);
                    }
                    labelBrush = SolidBrushCache.GetSolidBrush(GetBestContrastForeground(interpolatedColor), 1);
                }

                var formattedText = FormattedTextCache.GetFormattedText(
                    label,
                    10,
                    labelBrush,
                    typeface);

                var textPosition = new Point(
                    screenPoint.X - formattedText.Width / 2,
                    screenPoint.Y - formattedText.Height / 2);

                var textBounds = new Rect(textPosition, new Size(formattedText.Width, formattedText.Height));

                // Check for overlap with labels already drawn
                bool hasExactOverlap = false;
                foreach (var existingBounds in renderedLabelBounds)
                {
                    if (textBounds.Intersects(existingBounds))
                    {
                        hasExactOverlap = true;
                        break;
                    }
                }

                // Only draw if there's no overlap; drawn labels also become hit-test regions
                if (!hasExactOverlap)
                {
                    context.DrawText(formattedText, textPosition);
                    renderedLabelBounds.Add(textBounds);
                    // Only labels that were actually drawn become click targets, in the order they
                    // were painted.
                    lastLabelRegions.Add(new LabelHit(feature, textBounds));
                }
            }
        }
    }

    private static Color GetBestContrastForeground(Color background)
    {
        // This is a Rec. 601 luma weighting. For example, pure blue (0,0,255) gives 0.114, so its
        // text is white.
        var luminance = (0.299 * background.R + 0.587 * background.G + 0.114 * background.B) / 255.0;
        return luminance > 0.5 ? Colors.Black : Colors.White;
    }

    #endregion

    #region Accessor Caching

    private void InvalidateAccessorCache()
    {
        cachedAccessorSourceType = null;
        cachedRegionAccessor = null;
        cachedDoubleAccessor = null;
        cachedValueAccessor = null;
        cachedLabelAccessor = null;
    }

    /// <summary>
    /// Ensures accessor delegates are cached for the current item's runtime type.
    /// Avoids per-item reflection by creating the accessors once per type.
    /// </summary>
    private void EnsureAccessorCache(object item)
    {
        var itemType = item.GetType();
        // The cache holds one item type. Mixed item types in ItemsSource cause the getters to be
        // rebuilt each time the type changes.
        if (cachedAccessorSourceType == itemType)
            return;

        cachedAccessorSourceType = itemType;
        // Getters are built even when a path is null, using an empty path; the callers fall back
        // to GetPropertyValue when a getter is null.
        cachedRegionAccessor = PropertyAccessor.CreateGetter<string>(itemType, RegionPath ?? string.Empty);
        cachedDoubleAccessor = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
        cachedValueAccessor = PropertyAccessor.CreateGetter<object>(itemType, ValuePath ?? string.Empty);
        cachedLabelAccessor = PropertyAccessor.CreateGetter<string>(itemType, LabelPath ?? string.Empty);
    }

    private Dictionary<string, double> BuildDataLookup()
    {
        var result = new Dictionary<string, double>(StringComparer.OrdinalIgnoreCase);

        if (ItemsSource == null) return result;

        foreach (var item in ItemsSource)
        {
            if (item == null) continue;

            EnsureAccessorCache(item);
            var featureId = cachedRegionAccessor != null
                ? cachedRegionAccessor(item)
                : PropertyAccessor.GetPropertyValue<string>(item, RegionPath);
            double value = double.NaN;
            if (cachedDoubleAccessor != null)
            {
                // A getter that throws is reported and yields NaN instead of stopping the lookup
                // build.
                value = PropertyAccessor.InvokeOrDefault(
                    cachedDoubleAccessor,
                    item,
                    $"reading shape layer value from '{item.GetType().Name}'",
                    double.NaN);
            }
            else
            {
                value = PropertyAccessor.GetPropertyValue<double>(item, ValuePath);
            }

            if (!string.IsNullOrEmpty(featureId))
            {
                // When several items share a region id, the last one wins here. BuildItemLookup
                // keeps the first, so the colour value and the selected item can come from
                // different items.
                result[featureId] = value;
            }
        }

        return result;
    }

    private Dictionary<string, string>? BuildLabelLookup()
    {
        // Returning null here makes the render pass label shapes by feature id.
        if (ItemsSource == null || string.IsNullOrEmpty(LabelPath)) return null;

        var result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        foreach (var item in ItemsSource)
        {
            if (item == null) continue;

            EnsureAccessorCache(item);
            var featureId = cachedRegionAccessor != null
                ? cachedRegionAccessor(item)
                : PropertyAccessor.GetPropertyValue<string>(item, RegionPath);

            var label = cachedLabelAccessor != null
                ? cachedLabelAccessor(item)
                : PropertyAccessor.GetPropertyValue<string>(item, LabelPath);

            if (!string.IsNullOrEmpty(featureId) && !string.IsNullOrEmpty(label))
            {
                result[featureId] = label;
            }
        }

        return result;
    }

    #endregion

    #region Input Event Handling

    public override bool OnPointerPressed(Point point, Rect chartArea)
    {
        if (!IsSelectionEnabled || SelectionMode == ChartSelectionMode.None)
            return false;

        // Find the first feature at this point
        var feature = GetFeaturesAt(point, chartArea).FirstOrDefault();
        if (feature != null)
        {
            return ToggleFeatureSelection(feature.Id);
        }
        else if (SelectionMode != ChartSelectionMode.Multiple)
        {
            // Clicked empty area - clear selection
            return ClearFeatureSelection();
        }

        return false;
    }

    #endregion

    #region Selection API

    /// <summary>
    /// Selects the specified item when it can be resolved against the current render state and source data.
    /// </summary>
    /// <param name="item">Data item to select.</param>
    /// <returns><c>true</c> when the item was matched and applied to the current selection mode; otherwise <c>false</c>.</returns>
    public bool TrySelectItem(object item)
    {
        if (!IsSelectionEnabled || SelectionMode == ChartSelectionMode.None || item == null)
        {
            return false;
        }

        var featureId = GetItemSelectionId(item);
        return !string.IsNullOrEmpty(featureId) && ToggleFeatureSelection(featureId);
    }

    /// <summary>
    /// Returns whether the supplied item currently maps to a selected shape feature.
    /// </summary>
    /// <param name="item">Data item to evaluate.</param>
    /// <returns><c>true</c> when the item's feature id is currently selected; otherwise <c>false</c>.</returns>
    public bool IsItemSelected(object? item)
    {
        if (item is null)
        {
            return false;
        }

        var featureId = GetItemSelectionId(item);
        return !string.IsNullOrEmpty(featureId) && selectedFeatureIds.Contains(featureId);
    }

    /// <summary>
    /// Clears any shape selection tracked by the layer.
    /// </summary>
    public void ClearSelection()
    {
        ClearFeatureSelection();
    }

    /// <summary>
    /// Gets the source item associated with the specified feature identifier.
    /// </summary>
    /// <param name="featureId">Feature identifier from GeoJSON.</param>
    /// <returns>The matched data item when available; otherwise <c>null</c>.</returns>
    private object? GetItemByFeatureId(string featureId)
    {
        // Without RegionPath no item can be matched to a feature, so selection resolves to ids
        // alone.
        if (ItemsSource == null || string.IsNullOrEmpty(RegionPath))
            return null;

        itemLookup ??= BuildItemLookup();
        return itemLookup.TryGetValue(featureId, out var item) ? item : null;
    }

    /// <summary>
    /// Raised when selection changes.
    /// </summary>
    public event EventHandler<ChartSelectionChangingEventArgs>? SelectionChanging;

    /// <summary>
    /// Raised after selection is updated.
    /// </summary>
    public event EventHandler<ChartSelectionChangedEventArgs>? SelectionChanged;

    /// <summary>
    /// Toggles selection state for a feature based on current selection mode.
    /// </summary>
    /// <param name="featureId">Feature identifier.</param>
    /// <returns><c>true</c> when selection changed.</returns>
    private bool ToggleFeatureSelection(string featureId)
    {
        var nextSelectionRequest = GetNextSelectionRequest(featureId);
        return nextSelectionRequest is not null
            && ApplyRequestedSelectedFeatures(nextSelectionRequest);
    }

    private List<string>? GetNextSelectionRequest(string featureId)
    {
        switch (SelectionMode)
        {
            // Single mode always returns a one-id request. Clicking the same shape again leaves it
            // selected; it does not toggle.
            case ChartSelectionMode.Single:
                return
                [
                    featureId
                ];

            case ChartSelectionMode.SingleDeselect:
                // Toggle: deselect if already selected, otherwise select
                return selectedFeatureIds.Contains(featureId)
                    ? []
                    : [featureId];

            case ChartSelectionMode.Multiple:
                // Toggle individual feature
                var newSelection = selectedFeatureIds.ToList();
                if (selectedFeatureIds.Contains(featureId))
                {
                    // The removal ignores case, matching the comparer of selectedFeatureIds, so
                    // the id is removed whatever its casing.
                    newSelection.RemoveAll(id => string.Equals(id, featureId, StringComparison.OrdinalIgnoreCase));
                }
                else
                {
                    newSelection.Add(featureId);
                }
                return newSelection;

            default:
                return null;
        }
    }

    private bool ClearFeatureSelection()
    {
        // When nothing is selected and both selection properties are already empty, this returns
        // false without raising events. Otherwise it applies an empty request so the properties
        // are cleared too.
        return selectedFeatureIds.Count <= 0
            && SelectedItem == null
            && SelectedItems is not { Count: > 0 }
                ? false
                : ApplyRequestedSelectedFeatures([]);
    }

    private bool ApplyRequestedSelectedFeatures(IEnumerable<string> requestedFeatureIds)
    {
        // The old items and ids are captured before anything changes, because the change check and
        // the rollback both compare against this snapshot.
        var oldSelection = GetSelectedItemsForSelectedFeatures();
        var oldFeatureIds = selectedFeatureIds.ToList();
        // Blank ids are dropped and duplicates are collapsed ignoring case. For example, ["FR",
        // "fr", " "] becomes ["FR"].
        var normalizedFeatureIds = requestedFeatureIds
            .Where(static id => !string.IsNullOrWhiteSpace(id))
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        var requestedItems = GetSelectedItemsForFeatureIds(normalizedFeatureIds);
        var requestedSelectionWasItemBacked = requestedItems.Count > 0;
        // An unchanged request returns false without raising SelectionChanging or
        // SelectionChanged. Ids are compared ignoring case, so "US" and "us" count as the same
        // selection.
        if (selectedFeatureIds.SetEquals(normalizedFeatureIds)
            && SelectionUtils.SelectionsEqual(oldSelection, requestedItems))
        {
            return false;
        }

        // Selection goes through SelectionUtils so that SelectionChanging can veto it; the apply
        // callback stores the feature ids and writes SelectedItem/SelectedItems, and the rollback
        // callback writes the old selection back to those properties.
        return SelectionUtils.TrySetSelection(
            requestedItems,
            oldSelection,
            e => SelectionChanging?.Invoke(this, e),
            requestedSelection =>
            {
                var selectedItems = requestedSelection
                    .Cast<object>()
                    .Where(item => item != null)
                    .ToList();
                // When no requested id maps to a data item, the raw feature ids are kept, so a
                // shape can stay selected with no ItemsSource behind it. Otherwise the ids are
                // derived again from the items that were actually applied, which drops ids for
                // items the handler removed.
                var appliedFeatureIds = !requestedSelectionWasItemBacked && requestedSelection.Count == 0
                    ? normalizedFeatureIds
                    : selectedItems
                        .Select(GetItemSelectionId)
                        .Where(id => !string.IsNullOrWhiteSpace(id))
                        .Distinct(StringComparer.OrdinalIgnoreCase)
                        .Cast<string>()
                        .ToList();
                selectedFeatureIds = new HashSet<string>(appliedFeatureIds, StringComparer.OrdinalIgnoreCase);
                SynchronizeSelectionProperties(selectedItems);
                return selectedItems;
            },
            e =>
            {
                Invalidate();
                SelectionChanged?.Invoke(this, e);
            },
            appliedSelection => !selectedFeatureIds.SetEquals(oldFeatureIds)
                || !SelectionUtils.SelectionsEqual(oldSelection, appliedSelection),
            () => SynchronizeSelectionProperties(oldSelection));
    }

    /// <summary>
    /// Applies selection from public selection inputs.
    /// </summary>
    private void ApplyRequestedSelectionFromInputs()
    {
        if (IsSelectionEnabled == false || SelectionMode == ChartSelectionMode.None)
        {
            ClearFeatureSelection();
            return;
        }

        List<string> requestedFeatureIds;
        // Multiple mode prefers SelectedItems whenever that list is non-null, even if it is empty,
        // and falls back to SelectedItem only when the list itself is null. Items whose region id
        // is blank are skipped.
        if (SelectionMode == ChartSelectionMode.Multiple)
        {
            requestedFeatureIds = new List<string>();
            if (SelectedItems is not null)
            {
                // Build the selection from explicit item objects first.
                foreach (var item in SelectedItems)
                {
                    var id = GetItemSelectionId(item);
                    if (!string.IsNullOrWhiteSpace(id))
                    {
                        requestedFeatureIds.Add(id);
                    }
                }
            }
            else if (SelectedItem is not null)
            {
                var id = GetItemSelectionId(SelectedItem);
                if (!string.IsNullOrWhiteSpace(id))
                {
                    requestedFeatureIds.Add(id);
                }
            }
        }
        else
        {
            // Use SelectedItem only.
            var id = GetItemSelectionId(SelectedItem);
            requestedFeatureIds = [];

            if (!string.IsNullOrWhiteSpace(id))
            {
                requestedFeatureIds.Add(id);
            }
        }

        ApplyRequestedSelectedFeatures(requestedFeatureIds);
    }

    /// <summary>
    /// Writes the selection to SelectedItem and SelectedItems while suppressing the resulting change handling.
    /// </summary>
    private void SynchronizeSelectionProperties(IList selection)
    {
        // This flag stops OnPropertyChanged from feeding these writes back into
        // ApplyRequestedSelectionFromInputs, which would otherwise start selection again from
        // inside itself.
        isSelectionSynchronizationActive = true;
        try
        {
            // In every mode SelectedItem receives the first applied item, or null when the
            // selection is empty.
            SelectedItem = selection.Count > 0 ? selection[0] : null;
            var selectedItemsList = SelectedItems;
            // A fixed-size list, such as an array, is left untouched, and only SelectedItem is
            // updated. A list that can grow has its contents replaced rather than the property
            // being reassigned.
            if (selectedItemsList is { IsFixedSize: false })
            {
                selectedItemsList.Clear();
                foreach (var item in selection)
                {
                    selectedItemsList.Add(item);
                }
            }
        }
        finally
        {
            isSelectionSynchronizationActive = false;
        }
    }

    private string? GetItemSelectionId(object? item)
    {
        if (item is null || string.IsNullOrEmpty(RegionPath))
        {
            return null;
        }

        EnsureAccessorCache(item);
        return cachedRegionAccessor != null
            ? cachedRegionAccessor(item)
            : PropertyAccessor.GetPropertyValue<string>(item, RegionPath);
    }

    private List<object?> GetSelectedItemsForSelectedFeatures()
    {
        return GetSelectedItemsForFeatureIds(selectedFeatureIds);
    }

    private List<object?> GetSelectedItemsForFeatureIds(IEnumerable<string> featureIds)
    {
        var selectedItems = new List<object?>();
        foreach (var featureId in featureIds)
        {
            var item = GetItemByFeatureId(featureId);
            if (item is not null)
            {
                selectedItems.Add(item);
            }
        }

        return selectedItems;
    }

    #endregion

    #region MapLayer Input Handling

    public override bool OnPointerMoved(Point point, Rect chartArea)
    {
        var feature = GetFeaturesAt(point, chartArea).FirstOrDefault();
        // Invalidation happens only when the hovered feature actually changes, which avoids a
        // redraw on every pointer move.
        if (feature != hoveredFeature)
        {
            hoveredFeature = feature;
            Invalidate();
        }
        return hoveredFeature != null;
    }

    public override void OnPointerExited()
    {
        if (hoveredFeature != null)
        {
            hoveredFeature = null;
            Invalidate();
        }
    }

    public override object? GetPointData(Point point, Rect chartArea)
    {
        var feature = GetFeaturesAt(point, chartArea).FirstOrDefault();

        if (feature == null)
            return null;

        return GetFeatureData(feature);
    }

    /// <summary>
    /// Gets features whose drawn geometry (or visible label) is at the given screen point.
    /// A hit on a visible label takes precedence; otherwise the features containing the
    /// point are returned in paint order.
    /// </summary>
    /// <param name="point">The screen point.</param>
    /// <param name="chartArea">The chart area.</param>
    /// <returns>The features at the given point.</returns>
    public IEnumerable<GeoJsonFeature> GetFeaturesAt(Point point, Rect chartArea)
    {
        if (features == null)
        {
            return Enumerable.Empty<GeoJsonFeature>();
        }

        // Check visible label regions first (labels are rendered last)
        if (TryGetLabelHit(point, chartArea, out var labelHit))
        {
            return new[] { labelHit! };
        }

        // Then check shapes against the point in map coordinates.
        if (!TryGetMapSpacePoint(point, chartArea, out var mapPoint))
        {
            return Enumerable.Empty<GeoJsonFeature>();
        }

        return GetFeaturesContaining(mapPoint);
    }

    /// <summary>
    /// Label hit-testing uses screen rectangles from the last render, so the result is valid only
    /// for that same chart area.
    /// </summary>
    private bool TryGetLabelHit(Point point, Rect chartArea, out GeoJsonFeature? feature)
    {
        // Label regions are only valid for the chart area they were rendered in.
        if (!lastLabelRegions.Any() ||
            lastRenderedChartArea is not Rect cachedChart ||
            cachedChart != chartArea)
        {
            feature = null;
            return false;
        }

        // Iterate in reverse paint order (last painted = topmost)
        for (int i = lastLabelRegions.Count - 1; i >= 0; i--)
        {
            var labelRegion = lastLabelRegions[i];
            if (labelRegion.Bounds.Contains(point))
            {
                feature = labelRegion.Feature;
                return true;
            }
        }

        feature = null;
        return false;
    }

    private IEnumerable<GeoJsonFeature> GetFeaturesContaining(Point mapPoint)
    {
        if (features is null)
        {
            yield break;
        }

        foreach (var feature in features)
        {
            // Fast reject using cached bounds before the expensive exact geometry test.
            if (feature.Bounds.Contains(mapPoint) && feature.Contains(mapPoint))
            {
                yield return feature;
            }
        }
    }

    private bool TryGetMapSpacePoint(Point point, Rect chartArea, out Point mapPoint)
    {
        var mapBounds = MapProjection.CalculateWorldMapBounds(CachedBounds);
        // The inverse projection is reused while the chart area and map bounds stay the same,
        // which avoids inverting a matrix on every pointer move.
        if (cachedChartArea is Rect cachedChart
            && cachedMapBounds is Rect cachedMap
            && cachedMapProjectionMatrix is Matrix cachedMatrix
            && cachedChart == chartArea
            && cachedMap == mapBounds)
        {
            mapPoint = cachedMatrix.Transform(point);
            return true;
        }

        var scaleX = chartArea.Width / mapBounds.Width;
        var scaleY = chartArea.Height / mapBounds.Height;
        var scale = Math.Min(scaleX, scaleY);

        var offsetX = chartArea.Left + (chartArea.Width - mapBounds.Width * scale) / 2 - mapBounds.X * scale;
        var offsetY = chartArea.Top + (chartArea.Height - mapBounds.Height * scale) / 2 - mapBounds.Y * scale;

        var mapTransform = Matrix.CreateScale(scale, scale) * Matrix.CreateTranslation(offsetX, offsetY);
        // A zero-size chart area gives scale 0 and a matrix that cannot be inverted, so nothing is
        // hit.
        if (!mapTransform.TryInvert(out var inverse))
        {
            mapPoint = default;
            return false;
        }

        cachedChartArea = chartArea;
        cachedMapBounds = mapBounds;
        cachedMapProjectionMatrix = inverse;
        mapPoint = inverse.Transform(point);
        return true;
    }

    private Dictionary<string, object> BuildItemLookup()
    {
        var result = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        if (ItemsSource == null) return result;

        foreach (var item in ItemsSource)
        {
            // Unlike BuildDataLookup, null items are not skipped here; the first item for each
            // region id is kept.
            var featureId = PropertyAccessor.GetPropertyValue<string>(item, RegionPath);
            if (!string.IsNullOrEmpty(featureId) && !result.ContainsKey(featureId))
            {
                result[featureId] = item;
            }
        }

        return result;
    }

    /// <summary>
    /// Gets data for a specific feature.
    /// </summary>
    /// <param name="feature">The feature.</param>
    /// <returns>Matching data item or null.</returns>
    public object? GetFeatureData(GeoJsonFeature feature)
    {
        if (feature == null) return null;

        // Try to find a matching data item
        if (itemLookup != null)
        {
            if (itemLookup.TryGetValue(feature.Id, out var item))
            {
                return item;
            }
        }
        else if (ItemsSource != null && !string.IsNullOrEmpty(RegionPath))
        {
            // Search for matching item directly
            foreach (var item in ItemsSource)
            {
                var regionValue = PropertyAccessor.GetPropertyValue<string>(item, RegionPath);
                if (string.Equals(regionValue, feature.Id, StringComparison.OrdinalIgnoreCase))
                {
                    return item;
                }
            }
        }

        // Fall back to the GeoJSON feature properties for name/value
        if (feature.Properties != null && feature.Properties.Count > 0)
        {
            string? name = null;
            string? value = null;

            // Try common name properties
            string[] nameProperties = { "name", "Name", "NAME", "title", "Title", "TITLE", "admin", "ADMIN", "label", "Label" };
            foreach (var prop in nameProperties)
            {
                if (feature.Properties.TryGetValue(prop, out var nameValue) && nameValue != null)
                {
                    name = nameValue.ToString();
                    break;
                }
            }

            // Try common value properties
            string[] valueProperties = { "value", "Value", "VALUE", "data", "Data", "DATA", "count", "Count", "amount", "Amount" };
            foreach (var prop in valueProperties)
            {
                if (feature.Properties.TryGetValue(prop, out var valueValue) && valueValue != null)
                {
                    value = valueValue.ToString();
                    break;
                }
            }

            // If found name property, return it along with value
            if (!string.IsNullOrEmpty(name))
            {
                if (!string.IsNullOrEmpty(value))
                {
                    return $"{name}: {value}";
                }
                return name;
            }

            // If no specific name property found, show all properties (fallback)
            var displayProperties = feature.Properties
                .Where(kvp => !string.Equals(kvp.Key, "id", StringComparison.OrdinalIgnoreCase)
                           && !string.Equals(kvp.Key, "class", StringComparison.OrdinalIgnoreCase)
                           && !string.Equals(kvp.Key, "style", StringComparison.OrdinalIgnoreCase))
                .ToList();

            if (displayProperties.Count == 0)
                return null;

            var sb = new System.Text.StringBuilder();
            int count = 0;
            foreach (var kvp in displayProperties)
            {
                // At most ten properties are listed, which keeps tooltips short for features with
                // many attributes.
                if (count >= 10) break;
                if (sb.Length > 0) sb.Append(", ");
                sb.Append($"{kvp.Key}: {kvp.Value}");
                count++;
            }
            return sb.ToString();
        }

        // A feature with no properties returns the feature object itself, not null.
        return feature;
    }

    #endregion

    private readonly struct LabelHit
    {
        public LabelHit(GeoJsonFeature feature, Rect bounds)
        {
            Feature = feature;
            Bounds = bounds;
        }

        public GeoJsonFeature Feature { get; }

        public Rect Bounds { get; }
    }
}
