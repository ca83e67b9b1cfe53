/*
 * Draws a stack of map layers inside a plot rectangle, which is what remains after the chart's
 * title and legend reservations and a 10-pixel inset. It routes pointer presses and moves to the
 * layers from the top of the stack down, and it shows a tooltip for the item under the pointer.
 * The tooltip uses the layer's template when that template applies, and otherwise a text label
 * worked out from the item's data. Before each render and each hit test, the union of the visible
 * layers' bounds is pushed to every layer, so drawing and hit testing use the same extent. The
 * legend comes from the first shape layer. It is either wrapped color swatches or a gradient bar,
 * and template legends are hosted in a named panel. Layer subscriptions are reference counted, so
 * a layer listed twice is attached once, and they exist only while the base class reports live
 * subscriptions as attached.
 */
using System.Collections;
using System.Collections.Specialized;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Styling;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A shape map control that displays geographic shapes with content.
/// </summary>
public class ShapeMap : ChartBase
{
    /// <summary>
    /// The tooltip sits 12 pixels to the right of the pointer and 52 pixels above it, because the
    /// negative vertical offset moves it up.
    /// </summary>
    private const double TooltipHorizontalOffset = 12;
    private const double TooltipVerticalOffset = -52;
    /// <summary>
    /// Counts how many times each layer occurs in the subscribed collections. A layer is attached
    /// when its count first reaches 1 and detached only when the count drops back to 0.
    /// </summary>
    private readonly Dictionary<MapLayer, int> _liveCollectionItemOwners = new();
    private Panel? _legendsPanel;
    /// <summary>
    /// The layer and data of the item last shown in the tooltip. While the pointer stays on an
    /// equal item, the tooltip is not rebuilt.
    /// </summary>
    private MapLayer? _lastHoveredItemLayer;
    private object? _lastHoveredItemData;
    /// <summary>
    /// Keys tried in this order. The first one with a non-blank value wins, so "name" is preferred
    /// over "label" and "id".
    /// </summary>
    private static readonly string[] _regionNamePropertyCandidates =
        ["name", "Name", "NAME", "label", "Label", "LABEL", "region", "Region", "REGION", "id", "Id", "ID", "shortName", "ShortName", "SHORTNAME"];
    /// <summary>
    /// Property names read from an arbitrary data object, in this order, when it is neither a
    /// feature nor a dictionary with a usable name.
    /// </summary>
    private static readonly string[] _tooltipDataPropertyCandidates =
        ["Name", "Label", "Region", "City", "Country", "Code", "ShortName", "SeatNumber"];

    public static readonly StyledProperty<IList<MapLayer>?> LayersProperty =
        AvaloniaProperty.Register<ShapeMap, IList<MapLayer>?>(nameof(Layers));

    public ShapeMap()
    {
        // Starts with an empty observable list, so layers can be added without assigning Layers
        // first.
        Layers = new AvaloniaList<MapLayer>();
        // The inherited tooltip object is disposed before its reference is dropped.
        Tooltip?.Dispose();
        Tooltip = null; // The map shows its own per-layer tooltips.
    }

    static ShapeMap()
    {
        // Legend entries cannot toggle visibility. A render is queued only when Layers is
        // replaced; changes inside the list reach the control through the collection subscriptions
        // below.
        DisableLegendVisibilityToggling<ShapeMap>();
        AffectsRender<ShapeMap>(LayersProperty);
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);

        var point = e.GetPosition(this);
        var plotBounds = GetMapPlotBounds();
        // Refreshing the shared bounds here makes each layer map the pointer with the same extent
        // it uses for drawing.
        UpdateSharedLayerStatistics();

        // Hit test from top to bottom.
        foreach (var layer in (Layers ?? Array.Empty<MapLayer>()).Reverse())
        {
            if (!layer.IsVisible)
                continue;

            // The first visible layer that reports a hit claims the press, and the layers beneath
            // it never see it.
            if (layer.OnPointerPressed(point, plotBounds))
            {
                e.Handled = true;
                break;
            }
        }
    }

    /// <summary>
    /// Forgets the hovered item and removes the tip, so the next hover always builds fresh content.
    /// </summary>
    private void ClearLastHoveredItem()
    {
        _lastHoveredItemLayer = null;
        _lastHoveredItemData = null;
        ToolTip.SetIsOpen(this, false);
        ToolTip.SetTip(this, null);
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);

        var point = e.GetPosition(this);
        var plotBounds = GetMapPlotBounds();
        UpdateSharedLayerStatistics();

        // Set only when a layer returns data and tooltips are enabled. When tooltips are disabled,
        // any open tooltip is closed after the loop.
        bool pointerOverItem = false;

        // Hit test from top to bottom.
        foreach (var layer in (Layers ?? Array.Empty<MapLayer>()).Reverse())
        {
            if (!layer.IsVisible)
                continue;

            // Check if hovering over item
            if (layer.OnPointerMoved(point, plotBounds) && IsTooltipEnabled)
            {
                // A hit without data does not count as an item, and the search continues to the
                // layers beneath.
                var data = layer.GetPointData(point, plotBounds);
                if (data != null)
                {
                    pointerOverItem = true;
                    // For the same layer and equal data, the open tooltip is left untouched. This
                    // means the pointer moving within one region does not rebuild it.
                    if (ReferenceEquals(layer, _lastHoveredItemLayer) && Equals(_lastHoveredItemData, data))
                        break;

                    // The tooltip is closed before its tip is replaced and reopened only after its
                    // placement is set.
                    ToolTip.SetIsOpen(this, false);
                    _lastHoveredItemLayer = layer;
                    _lastHoveredItemData = data;

                    // A layer template that rejects the data, throws, or yields nothing falls back
                    // to the default text label.
                    if (layer.TooltipTemplate is { } template && TryCreateTooltip(template, data, out var tooltip))
                    {
                        ToolTip.SetTip(this, tooltip);
                    }
                    else
                    {
                        ToolTip.SetTip(this, CreateTooltipContent(data));
                    }

                    // Anchor the tooltip to the pointer with a fixed offset.
                    ToolTip.SetPlacement(this, PlacementMode.Pointer);
                    ToolTip.SetHorizontalOffset(this, TooltipHorizontalOffset);
                    ToolTip.SetVerticalOffset(this, TooltipVerticalOffset);
                    // With no show delay, the tip appears as soon as the pointer reaches a new
                    // item.
                    ToolTip.SetShowDelay(this, 0);

                    ToolTip.SetIsOpen(this, true);
                    break;
                }
            }
        }

        if (!pointerOverItem)
            ClearLastHoveredItem();
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        ClearLastHoveredItem();

        // Every layer is notified here, visible or not, unlike the press and move handlers, which
        // skip hidden layers.
        foreach (var layer in Layers ?? Array.Empty<MapLayer>())
            layer.OnPointerExited();
    }

    /// <summary>Builds a tooltip from <paramref name="template"/> for the hit point data.
    /// Returns <c>false</c> when the template does not accept the data, fails, or
    /// produces no content.</summary>
    private bool TryCreateTooltip(IDataTemplate template, object hitData, out ToolTip? tooltip)
    {
        tooltip = null;
        // The resolved context is either the hit data itself or a TooltipDataContext wrapper
        // around it.
        if (!TryPrepareTooltipContext(template, hitData, out var dataContext))
        {
            // The template accepts neither the point data nor a wrapping context.
            return false;
        }

        object? content;
        try
        {
            // Exceptions from the template are caught and reported, so one failing template does
            // not break pointer handling.
            content = template.Build(dataContext);
        }
        catch (Exception ex)
        {
            // A fault inside the template stays scoped to this one tooltip.
            PropertyAccessor.ReportWarning("building shape map tooltip template", ex);
            return false;
        }

        if (content == null)
        {
            return false;
        }

        if (content is StyledElement styledContent)
        {
            try
            {
                // The content's DataContext is set to the matched context, so its bindings resolve
                // against the hit item and not against the map's own DataContext.
                styledContent.DataContext = dataContext;
            }
            catch (Exception ex)
            {
                PropertyAccessor.ReportWarning("assigning shape map tooltip data context", ex);
                return false;
            }
        }

        tooltip = new ToolTip { Content = content };
        // A bare Border root uses the "EmptyToolTip" theme, without its own shadow.
        if (IsBareTooltipRoot(content)
            && this.TryFindResource("EmptyToolTip", out var resource)
            && resource is ControlTheme bareTooltipTheme)
        {
            tooltip.Theme = bareTooltipTheme;
            // Clears any box shadow set locally on the tooltip, so the bare theme's appearance
            // applies.
            tooltip.ClearValue(Border.BoxShadowProperty);
        }
        return true;
    }

    /// <summary>
    /// The raw hit data is tried first. Only when the template rejects it is the data wrapped in a
    /// TooltipDataContext and tried again. A template typed for TooltipDataContext therefore
    /// receives the wrapper, with DataItem holding the feature.
    /// </summary>
    private static bool TryPrepareTooltipContext(IDataTemplate template, object hitData, out object? dataContext)
    {
        if (TryMatchTooltipContext(template, hitData, out dataContext))
            return true;

        TooltipDataContext context = new()
        {
            DataItem = hitData
        };

        if (TryMatchTooltipContext(template, context, out dataContext))
            return true;

        dataContext = null;
        return false;
    }

    private static bool TryMatchTooltipContext(IDataTemplate template, object data, out object? dataContext)
    {
        // A typed template with a DataType is judged only by an instance-of-type check, and Match
        // is not called. A template typed for a base class therefore accepts derived data.
        if (template is ITypedDataTemplate typedTemplate && typedTemplate.DataType is not null)
        {
            if (typedTemplate.DataType.IsInstanceOfType(data))
            {
                dataContext = data;
                return true;
            }

            dataContext = null;
            return false;
        }

        if (template.Match(data))
        {
            dataContext = data;
            return true;
        }

        dataContext = null;
        return false;
    }

    private static bool IsBareTooltipRoot(object content)
    {
        return content is Border;
    }

    /// <summary>Builds the default tooltip content for a hit point: a non-blank string,
    /// a GeoJSON feature's name property or id, a dictionary's name entry, a well-known
    /// data property, the point's own text, and finally its type name.</summary>
    private static object CreateTooltipContent(object data)
    {
        if (data is string text && !string.IsNullOrWhiteSpace(text))
            return text;

        if (data is GeoJsonFeature feature)
        {
            // A feature with properties {"NAME": "Ohio"} gives "Ohio", because "name" and "Name"
            // are absent. A feature with no usable name falls back to its Id.
            var name = FirstNameProperty(feature);
            if (!string.IsNullOrWhiteSpace(name))
                return name;
            return feature.Id;
        }

        if (data is IDictionary dictionary)
        {
            var name = FirstNameProperty(dictionary);
            if (!string.IsNullOrWhiteSpace(name))
                return name;
        }

        if (TryGetFirstTooltipDataProperty(data, out var dataPropertyLabel))
            return dataPropertyLabel;

        var raw = data.ToString();
        if (!string.IsNullOrWhiteSpace(raw) && raw != data.GetType().FullName)
            return raw;

        return data.GetType().Name;
    }

    private static string? FirstNameProperty(GeoJsonFeature feature)
    {
        // A feature without properties skips the candidate scan.
        if (feature.Properties.Count == 0)
            return null;

        for (int i = 0; i < _regionNamePropertyCandidates.Length; i++)
        {
            // Null values and blank text are skipped, so a blank "name" falls through to "Name",
            // then "NAME", then "label", and so on.
            if (feature.Properties.TryGetValue(_regionNamePropertyCandidates[i], out var value) && value != null)
            {
                var text = value.ToString();
                if (!string.IsNullOrWhiteSpace(text))
                    return text;
            }
        }

        return null;
    }

    private static string? FirstNameProperty(IDictionary dictionary)
    {
        for (int i = 0; i < _regionNamePropertyCandidates.Length; i++)
        {
            // A key that is present but holds null or blank text is passed over for the next
            // candidate. A dictionary without a usable name goes on to the property probe.
            if (dictionary.Contains(_regionNamePropertyCandidates[i]))
            {
                var text = dictionary[_regionNamePropertyCandidates[i]]?.ToString();
                if (!string.IsNullOrWhiteSpace(text))
                    return text;
            }
        }

        return null;
    }

    private static bool TryGetFirstTooltipDataProperty(object data, out string label)
    {
        for (int i = 0; i < _tooltipDataPropertyCandidates.Length; i++)
        {
            // The first non-blank value wins. For example, an object with Name "" and City "Paris"
            // is labeled "Paris".
            var value = PropertyAccessor.GetPropertyValue<object>(data, _tooltipDataPropertyCandidates[i])?.ToString();
            if (!string.IsNullOrWhiteSpace(value))
            {
                label = value!;
                return true;
            }
        }

        label = string.Empty;
        return false;
    }

    /// <summary>The plot rectangle for the current control bounds, after the title and
    /// legend reservations; hit testing uses the same rectangle as rendering.</summary>
    private Rect GetMapPlotBounds()
    {
        var bounds = Bounds;
        var controlBounds = new Rect(bounds.Size);
        // Before layout, the control has no size, and an empty rectangle is returned for hit
        // testing.
        if (controlBounds.Width <= 0 || controlBounds.Height <= 0)
            return default;

        var contentBounds = GetPlotBoundsWithTitleAndLegend(controlBounds, out _);
        // This must match the 10-pixel inset in Render. For example, content bounds (0, 30, 300,
        // 200) become (10, 40, 280, 180). Width and height never go below 0.
        return new Rect(contentBounds.X + 10, contentBounds.Y + 10, Math.Max(0, contentBounds.Width - 20), Math.Max(0, contentBounds.Height - 20));
    }

    protected override AutomationPeer OnCreateAutomationPeer()
    {
        // Exposes the map to accessibility tools through the map-specific peer.
        return new MapAutomationPeerBase(this);
    }

    /// <summary> Gets or sets the collection of map layers displayed in the control. </summary>
    public IList<MapLayer>? Layers
    {
        get => GetValue(LayersProperty);
        set => SetValue(LayersProperty, value);
    }

    public override void Render(DrawingContext context)
    {
        base.Render(context);

        var bounds = Bounds;
        var totalBounds = new Rect(bounds.Size);
        // Nothing is drawn while the control has no size.
        if (totalBounds.Width <= 0 || totalBounds.Height <= 0) return;

        if (!string.IsNullOrEmpty(Title))
        {
            DrawTitle(context, totalBounds);
        }

        var contentBounds = GetPlotBoundsWithTitleAndLegend(totalBounds, out var legendBounds);
        var plotBounds = new Rect(contentBounds.X + 10, contentBounds.Y + 10,
            Math.Max(0, contentBounds.Width - 20), Math.Max(0, contentBounds.Height - 20));

        // When the plot collapses to nothing, the legend is still drawn if it has room, but no
        // layer is rendered.
        if (plotBounds.Width <= 0 || plotBounds.Height <= 0)
        {
            if (legendBounds.Width > 0 && legendBounds.Height > 0)
                DrawLegendContent(context, legendBounds);
            return;
        }

        // Share the union of the visible layers' bounds with every layer before drawing.
        UpdateSharedLayerStatistics();

        foreach (var layer in Layers ?? Array.Empty<MapLayer>())
        {
            // All layers share the same eased progress. With animation disabled, they are drawn
            // fully at 1.0.
            double animationProgress = 1.0;
            if (IsAnimationEnabled)
            {
                animationProgress = EasedProgress;
            }
            // Layers are drawn in list order, so later layers paint over earlier ones. This is why
            // hit testing walks the list in reverse.
            layer.Render(context, plotBounds, animationProgress);
        }

        if (legendBounds.Width > 0 && legendBounds.Height > 0)
            DrawLegendContent(context, legendBounds);
    }

    /// <summary>Gives every layer the union of all visible layers' bounds as
    /// <see cref="MapLayer.CachedBounds"/>.</summary>
    private void UpdateSharedLayerStatistics()
    {
        // The union stays null when no visible layer reports bounds, and every layer then receives
        // null.
        Rect? union = null;
        foreach (var layer in Layers ?? Array.Empty<MapLayer>())
        {
            if (!layer.IsVisible) continue;
            var layerBounds = layer.GetLayerBounds();
            if (layerBounds == null) continue;
            // Example: layer bounds (0, 0, 10, 10) and (5, 5, 10, 10) combine into (0, 0, 15, 15).
            union = union == null ? layerBounds.Value : union.Value.Union(layerBounds.Value);
        }

        // Hidden layers also receive the union, even though they do not contribute to it.
        foreach (var layer in Layers ?? Array.Empty<MapLayer>())
            layer.CachedBounds = union;
    }

    protected override void DrawTitle(DrawingContext context, Rect bounds)
    {
        var typeface = CachedBoldTypeface;
        var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), typeface);

        // The title is 16-point bold, centered horizontally, and placed 5 pixels below the top
        // edge.
        context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
    }

    // The first shape layer supplies the legend content.
    private ShapeLayer? GetLegendLayer()
    {
        foreach (var layer in Layers ?? Array.Empty<MapLayer>())
        {
            // Visibility is not checked, so a hidden shape layer still supplies the legend.
            if (layer is ShapeLayer sl)
                return sl;
        }

        return null;
    }

    /// <summary>Color-mapping swatch entries for a layer, or <c>false</c> when the layer
    /// is not in ColorMappings mode (its legend then comes from the gradient path).</summary>
    private static bool TryGetColorMappingEntries(
        ShapeLayer layer,
        out List<(string Label, IBrush Brush)> entries)
    {
        entries = [];
        // With no mappings, the method returns false, and the caller uses the gradient legend.
        if (layer.ColorMappings == null || layer.ColorMappings.Count == 0)
            return false;

        foreach (var mapping in layer.ColorMappings)
        {
            // Mappings without a brush get no swatch. If every brush is null, the method returns
            // false and the gradient legend is used instead.
            if (mapping.Brush == null)
                continue;

            var label = mapping.Label;
            if (string.IsNullOrWhiteSpace(label))
            {
                // A blank label is generated. An equal mapping shows its value, or "Null" for a
                // null value. A range from 10 to 20 shows "10 - 20".
                label = mapping switch
                {
                    EqualColorMapping e => e.Value?.ToString() ?? "Null",
                    RangeColorMapping r => $"{r.From} - {r.To}",
                    _ => "Unknown",
                };
            }

            entries.Add((label, mapping.Brush));
        }

        return entries.Count > 0;
    }

    protected override Size MeasureLegendContent(Size availableSize)
    {
        var layer = GetLegendLayer();
        if (layer is null)
            return default;

        // ColorMappings mode: the legend is a swatch wrap.
        if (TryGetColorMappingEntries(layer, out var entries))
        {
            // Side legends are capped at a 220-pixel column. Top and bottom legends may use the
            // whole width.
            var legendWidth = LegendPosition is LegendPosition.Right or LegendPosition.Left
                ? Math.Min(220, availableSize.Width)   // Side list occupies a column.
                : availableSize.Width;                  // Bottom wrap uses the full width.
            return MeasureColorMappingLegend(
                new Size(legendWidth, availableSize.Height), entries);
        }

        var sideBarWidth = LegendPosition is LegendPosition.Right or LegendPosition.Left
            ? Math.Min(220, availableSize.Width)   // Side list occupies a column.
            : availableSize.Width;                  // Bottom bar uses the full width.
        // Example: a 220-pixel side column gives a 180-pixel bar, and a 600-pixel bottom width is
        // capped at 200. A width of 40 pixels or less reserves no legend.
        var barWidth = Math.Min(200, Math.Max(0, sideBarWidth - 40));  // 20px padding each side.
        if (barWidth <= 0)
            return default;

        return new Size(barWidth, 40);
    }

    protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
    {
        var layer = GetLegendLayer();
        if (layer is null)
            return;

        // ColorMappings mode: draw discrete swatches instead of the gradient bar.
        if (TryGetColorMappingEntries(layer, out var entries))
        {
            DrawColorMappingLegend(context, legendBounds, entries);
            return;
        }

        // The gradient bar runs horizontally from the low color at the left to the high color at
        // the right.
        const int legendBarHeight = 15;

        // Get high and low colors, falling back to gray
        var lowColor = Colors.Gray;
        var highColor = Colors.Gray;

        // Convert brushes to colors
        lowColor = SolidBrushCache.GetEffectiveColor(layer.LowBrush, lowColor);
        highColor = SolidBrushCache.GetEffectiveColor(layer.HighBrush, highColor);

        var gradientBrush = new LinearGradientBrush
        {
            StartPoint = new RelativePoint(0, 0, RelativeUnit.Relative),
            EndPoint = new RelativePoint(1, 0, RelativeUnit.Relative),
            GradientStops = [
                    new GradientStop(lowColor, 0),
                    new GradientStop(highColor, 1)]
        };

        var barTop = legendBounds.Y + 5;
        context.DrawRectangle(gradientBrush, null,
            new Rect(legendBounds.X, barTop, legendBounds.Width, legendBarHeight),
            3, 3);

        // Draw min/max value annotations below the bar.
        var typeface = CachedTypeface;
        var labelForeground = GetEffectiveLabelForeground();

        // N0 prints the value in the current culture with group separators and no decimals.
        var minText = FormattedTextCache.GetFormattedText(layer.MinValue.ToString("N0"), 10, labelForeground, typeface);
        context.DrawText(minText, new Point(legendBounds.X, barTop + legendBarHeight + 3));

        var maxText = FormattedTextCache.GetFormattedText(layer.MaxValue.ToString("N0"), 10, labelForeground, typeface);
        // The minimum label is left-aligned under the bar's start, and the maximum label is
        // right-aligned to the legend's right edge.
        context.DrawText(maxText, new Point(legendBounds.Right - maxText.Width, barTop + legendBarHeight + 3));
    }

    /// <summary>Row height of the color-mapping wrap layout, shared by its measure and draw.</summary>
    private const double ColorMappingLegendRowHeight = 20;

    private const double ColorMappingMarkerSize = 12;
    private const double ColorMappingLabelGap = 4;
    private const double ColorMappingItemGap = 20;

    /// <summary>Measures the swatch entries wrapped into rows that fit the available
    /// width less 40 pixels of padding.</summary>
    private Size MeasureColorMappingLegend(Size availableSize, List<(string Label, IBrush Brush)> entries)
    {
        // Example: with 100 pixels available and items 50 pixels wide, the first item fills 50.
        // The second would need 50 + 20 + 50 = 120 > 100, so it opens a second row, and the height
        // becomes 2 × 20 + 10 = 50.
        if (entries.Count == 0)
            return default;

        var availableWidth = Math.Max(0, availableSize.Width - 40);
        // When padding leaves no width, a fixed 30-pixel-high strip is still reserved.
        if (availableWidth <= 0)
            return new Size(0, 30);

        var typeface = CachedTypeface;
        var labelForeground = GetEffectiveLabelForeground();
        double rowWidth = 0;
        int rowCount = 1;
        double maxRowWidth = 0;

        foreach (var (label, _) in entries)
        {
            var text = FormattedTextCache.GetFormattedText(label, 10, labelForeground, typeface);
            var itemWidth = ColorMappingMarkerSize + ColorMappingLabelGap + text.Width;
            // An item on an empty row gets no leading gap, so even an item wider than the row
            // width is placed rather than looping.
            var gap = rowWidth > 0 ? ColorMappingItemGap : 0;
            if (rowWidth > 0 && rowWidth + gap + itemWidth > availableWidth)
            {
                maxRowWidth = Math.Max(maxRowWidth, rowWidth);
                rowCount++;
                rowWidth = itemWidth;
            }
            else
            {
                rowWidth += itemWidth + gap;
            }
        }

        maxRowWidth = Math.Max(maxRowWidth, rowWidth);
        // The width never exceeds the available width, even when a single item is wider than it.
        return new Size(Math.Min(availableWidth, maxRowWidth), rowCount * ColorMappingLegendRowHeight + 10);
    }

    private void DrawColorMappingLegend(DrawingContext context, Rect legendBounds, List<(string Label, IBrush Brush)> entries)
    {
        // Drawing wraps against the full width the layout assigned to the legend, and no padding
        // is subtracted here.
        var availableWidth = Math.Max(0, legendBounds.Width);
        var typeface = CachedTypeface;
        var labelForeground = GetEffectiveLabelForeground();

        // Measure all entries first and wrap them into rows.
        var resolvedRows = new List<List<(FormattedText Text, IBrush Brush, double Width)>>();
        var currentRow = new List<(FormattedText Text, IBrush Brush, double Width)>();
        double currentRowWidth = 0;
        foreach (var (label, brush) in entries)
        {
            var text = FormattedTextCache.GetFormattedText(label, 10, labelForeground, typeface);
            var itemWidth = ColorMappingMarkerSize + ColorMappingLabelGap + text.Width;
            var gap = currentRow.Count > 0 ? ColorMappingItemGap : 0;
            if (currentRow.Count > 0 && currentRowWidth + gap + itemWidth > availableWidth)
            {
                resolvedRows.Add(currentRow);
                currentRow = new List<(FormattedText Text, IBrush Brush, double Width)>();
                currentRowWidth = 0;
                // The item that opens a new row carries no leading gap.
                gap = 0;
            }

            currentRow.Add((text, brush, itemWidth));
            currentRowWidth += itemWidth + gap;
        }

        if (currentRow.Count > 0)
            resolvedRows.Add(currentRow);

        // Draw rows centered.
        var totalHeight = resolvedRows.Count * ColorMappingLegendRowHeight;
        // The block of rows is centered vertically, and it is pinned to the top when it is taller
        // than the legend.
        var startY = legendBounds.Y + Math.Max(0, (legendBounds.Height - totalHeight) / 2);

        for (int rowIndex = 0; rowIndex < resolvedRows.Count; rowIndex++)
        {
            var resolvedRow = resolvedRows[rowIndex];
            // Example: items 50 and 60 pixels wide make a row of 50 + 60 + 20 = 130 pixels, which
            // is then centered horizontally.
            var rowWidth = resolvedRow.Sum(item => item.Width) + (resolvedRow.Count - 1) * ColorMappingItemGap;
            var startX = legendBounds.X + Math.Max(0, (legendBounds.Width - rowWidth) / 2);
            var rowY = startY + rowIndex * ColorMappingLegendRowHeight;
            double x = startX;
            foreach (var (text, brush, width) in resolvedRow)
            {
                var swatchRect = new Rect(x, rowY, ColorMappingMarkerSize, ColorMappingMarkerSize);
                context.DrawRectangle(brush, null, swatchRect, 2, 2);
                // The label starts after the swatch and the label gap, raised 1 pixel relative to
                // the swatch top.
                context.DrawText(text, new Point(x + ColorMappingMarkerSize + ColorMappingLabelGap, rowY - 1));
                x += width + ColorMappingItemGap;
            }
        }
    }

    // Template legend: the "PART_Legends" panel hosts the legend control of each shape layer.

    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        base.OnApplyTemplate(e);
        // Without a PART_Legends panel in the template, template legends are not shown.
        _legendsPanel = e.NameScope.Find("PART_Legends") as Panel;
        UpdateLayerLegends();
    }

    private void UpdateLayerLegends()
    {
        if (_legendsPanel is null)
            return;

        // Each ShapeLayer with a legend contributes it; the legend's source defaults to that layer.
        _legendsPanel.Children.Clear();

        if (Layers is not null)
        {
            foreach (var layer in Layers)
            {
                if (layer is ShapeLayer { Legend: { } legend } shapeLayer)
                {
                    _legendsPanel.Children.Add(legend);
                    // An explicitly assigned legend source is kept. Only a missing source is set
                    // to the layer.
                    legend.Source ??= shapeLayer;
                }
            }
        }
    }

    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // Subscribing starts from the current list once the base class allows live subscriptions.
        ReplaceLiveCollectionSubscriptions(null, Layers);
    }

    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Layer subscriptions are released before the base class marks subscriptions as detached.
        ReplaceLiveCollectionSubscriptions(Layers, null);
        base.OnLiveCollectionSubscriptionsDetached();
    }

    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == LayersProperty)
        {
            // The old list's layers are released before the new list's layers are counted, so a
            // layer present in both ends with the right count.
            ReplaceLiveCollectionSubscriptions(
                change.OldValue as IEnumerable,
                change.NewValue as IEnumerable);

            UpdateLayerLegends();
        }
    }

    private void OnLayersCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // A reset supplies no removed items, so all counts are discarded and rebuilt from the
        // current Layers.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            RebuildLiveCollectionSubscriptions();
            UpdateLayerLegends();
            InvalidateVisual();
            return;
        }

        if (e.OldItems is not null)
        {
            // On a move, the same layer appears in both lists. A layer that occurs only once is
            // therefore detached here and attached again below.
            foreach (MapLayer item in e.OldItems)
                UnsubscribeLayer(item);
        }

        if (e.NewItems is not null)
        {
            foreach (MapLayer item in e.NewItems)
                SubscribeLayer(item);
        }

        UpdateLayerLegends();
        InvalidateVisual();
    }

    private void ReplaceLiveCollectionSubscriptions(IEnumerable? oldEnumerable, IEnumerable? newEnumerable)
    {
        if (oldEnumerable is not null)
        {
            if (oldEnumerable is INotifyCollectionChanged oldNotifyCollection)
                oldNotifyCollection.CollectionChanged -= OnLayersCollectionChanged;

            foreach (var item in oldEnumerable.OfType<MapLayer>())
                UnsubscribeLayer(item);
        }

        // While subscriptions are not attached, only the release step runs. The new list is picked
        // up when OnLiveCollectionSubscriptionsAttached runs.
        if (!AreLiveCollectionSubscriptionsAttached || newEnumerable is null)
            return;

        if (newEnumerable is INotifyCollectionChanged newNotifyCollection)
            newNotifyCollection.CollectionChanged += OnLayersCollectionChanged;

        foreach (var item in newEnumerable.OfType<MapLayer>())
            SubscribeLayer(item);
    }

    private void SubscribeLayer(MapLayer item)
    {
        // A layer added a second time only raises its count. Its handler and Attach are not
        // repeated.
        if (_liveCollectionItemOwners.TryGetValue(item, out var ownerCount))
        {
            _liveCollectionItemOwners[item] = ownerCount + 1;
            return;
        }

        _liveCollectionItemOwners[item] = 1;
        item.CoreInvalidated += OnLayerInvalidationChanged;
        item.Attach();
    }

    private void UnsubscribeLayer(MapLayer item)
    {
        if (!_liveCollectionItemOwners.TryGetValue(item, out var ownerCount))
            return;

        // Only the removal of a layer's last occurrence unhooks and detaches it.
        if (ownerCount > 1)
        {
            _liveCollectionItemOwners[item] = ownerCount - 1;
            return;
        }

        _liveCollectionItemOwners.Remove(item);
        item.CoreInvalidated -= OnLayerInvalidationChanged;
        item.Detach();
    }

    private void RebuildLiveCollectionSubscriptions()
    {
        // Every tracked layer is detached once, whatever its count, before the counts are rebuilt.
        foreach (var item in _liveCollectionItemOwners.Keys.ToArray())
        {
            item.CoreInvalidated -= OnLayerInvalidationChanged;
            item.Detach();
        }

        _liveCollectionItemOwners.Clear();

        foreach (var item in Layers)
            SubscribeLayer(item);
    }

    private void OnLayerInvalidationChanged(object? sender, MapLayerInvalidatedEventArgs e)
    {
        // Legend changes can alter legend content and size, so the template legends are rebuilt
        // and layout is remeasured. Every other kind of invalidation only repaints.
        if ((e.Kind & MapLayerInvalidationKind.Legend) != 0)
        {
            UpdateLayerLegends();
            InvalidateMeasure();
        }

        InvalidateVisual();
    }
}
