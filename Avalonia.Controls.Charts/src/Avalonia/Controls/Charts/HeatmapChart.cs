/*
 * Draws a heatmap: a grid of colored cells, one per distinct row and column category, read from
 * the items in ItemsSource through RowPath, ColumnPath and ValuePath. Render builds the caches on
 * demand, and any data or path change discards them. BuildCaches flattens the items into pairs,
 * categories and a min/max. It then fills either a row-major dense plane (up to 4,000,000 cells)
 * or a dictionary keyed by (row, column). Render tries a single-bitmap raster path for large plain
 * grids. Otherwise it draws one rounded rectangle per occupied cell, colored by blending LowBrush
 * toward HighBrush, with alpha scaled by the animation progress.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Charts;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

// ReSharper disable once CheckNamespace

namespace Avalonia.Controls.Charts;

/// <summary>
/// Heatmap chart that renders colored cells based on data values.
/// </summary>
/// <remarks>
/// Expects items that have three named fields: row category, column category, and value (double).
/// Use RowPath and ColumnPath and ValuePath to point at property names.
/// </remarks>
public class HeatmapChart : HighlightableChartBase
{
  /// <summary>Cell count above which the LUT and bitmap paths are used.</summary>
  private const int DenseCellThreshold = 50000;

  /// <summary>Number of entries in the color LUTs.</summary>
  private const int LutResolution = 256;

  /// <summary>Maximum cell count for the dense indexed backing plane.</summary>
  private const int MaxDenseBackingCells = 4000000;

  /// <summary>Cached flattened data pairs for rendering.</summary>
  private List<(object? Row, object? Column, double Value)>? _cachedPairs;

  // Cached sorted categories for rendering
  private List<object?>? _cachedRows;
  /// <summary>
  /// Column categories in first-seen order; _cachedRows holds row categories the same way.
  /// </summary>
  private List<object?>? _cachedColumns;
  /// <summary>
  /// Min and max over the finite values kept by BuildCaches; both are 0 when no pair survives
  /// filtering.
  /// </summary>
  private double _cachedMinValue;
  private double _cachedMaxValue;

  // Cached O(1) lookup dictionary
  private Dictionary<ValueTuple<object?, object?>, ValueTuple<object?,object?,double>>? _cachedValueLookup;
  /// <summary>
  /// Starts true so the first Render builds the caches; InvalidateBackingData sets it again.
  /// </summary>
  private bool _cacheInvalidated = true;

  // Dense indexed backing plane (row-major) with occupancy flags
  private double[]? _backingPlane;
  /// <summary>
  /// Marks which dense-plane slots hold data, so a missing cell is told apart from a stored value
  /// of 0.
  /// </summary>
  private bool[]? _backingOccupancy;
  /// <summary>
  /// Row stride of the dense plane; Render uses the plane only while this equals the current column
  /// count.
  /// </summary>
  private int _backingColumnCount;

  // Cached gradient brush LUT — invalidated when colors change
  private IBrush[]? _gradientLut;
  private Color _lastLowColor;
  private Color _lastHighColor;
  /// <summary>
  /// NaN never satisfies the tolerance test in BuildGradientLut, so no stored progress is reused
  /// before the first build.
  /// </summary>
  private double _lastProgress = double.NaN;

  // Dense rendering cache — bitmap and key for image-based cell rendering
  private WriteableBitmap? _cellBitmap;
  /// <summary>
  /// Inputs the current _cellBitmap was rasterized from; a different key forces a redraw of the
  /// pixels.
  /// </summary>
  private DenseRasterKey _cellBitmapKey;
  private bool _cellBitmapReady;
  private uint[]? _cellPixelLut;
  private Color _cellPixelLowColor;
  private Color _cellPixelHighColor;
  private double _cellPixelProgress = double.NaN;
  /// <summary>
  /// Bumped on every BuildCaches so the bitmap key changes whenever the data is rebuilt, even if
  /// the counts and colors stay the same.
  /// </summary>
  private int _backingDataVersion;

  // Compiled accessors for the current item type
  private Func<object, object>? _rowGetter;
  private Func<object, object>? _columnGetter;
  private Func<object, double>? _valueGetter;
  /// <summary>
  /// Getters are compiled for one item type at a time and recompiled whenever an item of another
  /// type is met.
  /// </summary>
  private Type? _cachedItemType;

  /// <summary>Data source (IEnumerable).</summary>
  public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
    AvaloniaProperty.Register<HeatmapChart, IEnumerable?>(nameof(ItemsSource));

  /// <summary>Path for row category.</summary>
  public static readonly StyledProperty<string?> RowPathProperty =
    AvaloniaProperty.Register<HeatmapChart, string?>(nameof(RowPath));

  /// <summary>Path for column category.</summary>
  public static readonly StyledProperty<string?> ColumnPathProperty =
    AvaloniaProperty.Register<HeatmapChart, string?>(nameof(ColumnPath));

  /// <summary>Path for cell value.</summary>
  public static readonly StyledProperty<string?> ValuePathProperty =
    AvaloniaProperty.Register<HeatmapChart, string?>(nameof(ValuePath));

  // Default gradient: light blue to deep blue
  private static readonly Color DefaultLowColor  = Color.Parse("#E3F2FD");
  private static readonly Color DefaultHighColor = Color.Parse("#1565C0");

  /// <summary>Color gradient low value (default: light blue).</summary>
  public static readonly StyledProperty<IBrush?> LowBrushProperty =
    AvaloniaProperty.Register<HeatmapChart, IBrush?>(nameof(LowBrush));

  /// <summary>Color gradient high value (default: deep blue).</summary>
  public static readonly StyledProperty<IBrush?> HighBrushProperty =
    AvaloniaProperty.Register<HeatmapChart, IBrush?>(nameof(HighBrush));

  /// <summary>Show value labels in cells.</summary>
  public static readonly StyledProperty<bool> ShowLabelsProperty =
    AvaloniaProperty.Register<HeatmapChart, bool>(nameof(ShowLabels), defaultValue: true);

  /// <summary>Cell gap in pixels.</summary>
  public static readonly StyledProperty<double> CellGapProperty =
    AvaloniaProperty.Register<HeatmapChart, double>(nameof(CellGap), defaultValue: 2);

  /// <summary>Cell corner radius.</summary>
  public static readonly StyledProperty<CornerRadius> CellCornerRadiusProperty =
    AvaloniaProperty.Register<HeatmapChart, CornerRadius>(nameof(CellCornerRadius), defaultValue: new CornerRadius(4));

  /// <summary>Cell label (value text) font size.</summary>
  public static readonly StyledProperty<double> LabelFontSizeProperty =
    AvaloniaProperty.Register<HeatmapChart, double>(nameof(LabelFontSize), defaultValue: 11);

  static HeatmapChart()
  {
    // Every visual property triggers a repaint; the four data-shaping properties below also drop
    // the caches so the next Render rebuilds them.
    AffectsRender<HeatmapChart>(
      ItemsSourceProperty, RowPathProperty, ColumnPathProperty, ValuePathProperty,
      LowBrushProperty, HighBrushProperty, ShowLabelsProperty,
      CellGapProperty, CellCornerRadiusProperty, LabelFontSizeProperty);

    ItemsSourceProperty.Changed.AddClassHandler<HeatmapChart>((x, _) => x.InvalidateBackingData());
    RowPathProperty.Changed.AddClassHandler<HeatmapChart>((x, _) => x.InvalidateBackingData());
    ColumnPathProperty.Changed.AddClassHandler<HeatmapChart>((x, _) => x.InvalidateBackingData());
    ValuePathProperty.Changed.AddClassHandler<HeatmapChart>((x, _) => x.InvalidateBackingData());
  }

  protected override AutomationPeer OnCreateAutomationPeer()
  {
    return new HeatmapChartAutomationPeer(this);
  }

  /// <summary>Data source (IEnumerable).</summary>
  public IEnumerable? ItemsSource
  {
    get => GetValue(ItemsSourceProperty);
    set => SetValue(ItemsSourceProperty, value);
  }

  /// <summary>Property name on item for the row category.</summary>
  public string? RowPath
  {
    get => GetValue(RowPathProperty);
    set => SetValue(RowPathProperty, value);
  }

  /// <summary>Property name on item for the column category.</summary>
  public string? ColumnPath
  {
    get => GetValue(ColumnPathProperty);
    set => SetValue(ColumnPathProperty, value);
  }

  /// <summary>Property name on item for the numeric value.</summary>
  public string? ValuePath
  {
    get => GetValue(ValuePathProperty);
    set => SetValue(ValuePathProperty, value);
  }

  /// <summary>Gradient brush for low values (default light blue).</summary>
  public IBrush? LowBrush
  {
    get => GetValue(LowBrushProperty);
    set => SetValue(LowBrushProperty, value);
  }

  /// <summary>Gradient brush for high values (default deep blue).</summary>
  public IBrush? HighBrush
  {
    get => GetValue(HighBrushProperty);
    set => SetValue(HighBrushProperty, value);
  }

  /// <summary>Show value labels in cells.</summary>
  public bool ShowLabels
  {
    get => GetValue(ShowLabelsProperty);
    set => SetValue(ShowLabelsProperty, value);
  }

  /// <summary>Gap between cells in pixels.</summary>
  public double CellGap
  {
    get => GetValue(CellGapProperty);
    set => SetValue(CellGapProperty, value);
  }

  /// <summary>Corner radius for each cell.</summary>
  public CornerRadius CellCornerRadius
  {
    get => GetValue(CellCornerRadiusProperty);
    set => SetValue(CellCornerRadiusProperty, value);
  }

  /// <summary>Font size for cell value labels.</summary>
  public double LabelFontSize
  {
    get => GetValue(LabelFontSizeProperty);
    set => SetValue(LabelFontSizeProperty, value);
  }

  /// <summary>
  /// For ItemsSource, moves the collection-changed handler from the old source to the new one,
  /// drops the caches and restarts the animation.
  /// </summary>
  protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
  {
    base.OnPropertyChanged(change);

    if (change.Property == ItemsSourceProperty)
    {
      UpdateCollectionChangedSubscription(
        change.OldValue,
        change.NewValue,
        OnDataCollectionChanged);
      InvalidateBackingData();
      // Clears hit regions at once so stale cells cannot be hit before the next Render refills
      // them.
      HitRegions.Clear();
      ReplayAnimation();
      InvalidateVisual();
    }
  }

  /// <summary>
  /// Re-subscribes to the current source and rebuilds, since the cache may be stale by the time
  /// subscriptions are attached again.
  /// </summary>
  protected override void OnLiveCollectionSubscriptionsAttached()
  {
    base.OnLiveCollectionSubscriptionsAttached();
    UpdateCollectionChangedSubscription(null, ItemsSource, OnDataCollectionChanged);
    InvalidateBackingData();
    InvalidateVisual();
  }

  protected override void OnLiveCollectionSubscriptionsDetached()
  {
    // Unsubscribes from the current source before the base class tears down its own live
    // subscriptions.
    UpdateCollectionChangedSubscription(ItemsSource, null, OnDataCollectionChanged);
    base.OnLiveCollectionSubscriptionsDetached();
  }

  /// <summary>
  /// Any collection change rebuilds the whole cache; there is no incremental update.
  /// </summary>
  private void OnDataCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
  {
    InvalidateBackingData();
    ReplayAnimation();
    InvalidateVisual();
  }

  public override void Render(DrawingContext context)
  {
    using ChartDrawingScope renderTrace = BeginRenderDiagnosticsScope(context);
    RecordRenderSourceDataPoints(ItemsSource);
    base.Render(context);

    Rect activeBounds = new Rect(Bounds.Size);

    if (activeBounds.Width <= 0 || activeBounds.Height <= 0)
    {
      return;
    }

    if (!string.IsNullOrEmpty(Title))
    {
      DrawTitle(context, activeBounds);
    }

    // Hit regions are rebuilt from scratch on each render, and only for cells drawn on the
    // per-cell path.
    HitRegions.Clear();

    if (ItemsSource == null)
    {
      return;
    }

    // Cache dictionary + categories — only rebuild when data changes
    if (_cacheInvalidated || _cachedPairs == null)
    {
      BuildCaches();
      _cacheInvalidated = false;
    }

    List<(object? Row, object? Column, double Value)> pairList = _cachedPairs!;
    if (pairList.Count == 0)
    {
      return;
    }

    double footprintHeight = MeasureTitleHeight();

    // Despite the names, `columns` holds the row categories and `columnKeys` the column
    // categories; the loops below index them that way.
    List<object?> columns = _cachedRows!;
    List<object?> columnKeys = _cachedColumns!;

    if (columns.Count == 0 || columnKeys.Count == 0)
    {
      return;
    }

    // Compute cell sizes
    double labelWidth = 60;
    double labelHeight = 30;

    // Keeps 60 px on the left for row labels and 30 px under the title for column labels, plus a
    // 20 px right and bottom margin.
    Rect cellArea = new Rect(
      labelWidth,
      footprintHeight + labelHeight,
      activeBounds.Width - labelWidth - 20,
      activeBounds.Height - footprintHeight - labelHeight - 20);

    // Gaps fall only between cells. For example, a 500 px wide area with 5 columns and a gap of 2
    // gives (500 - 8) / 5 = 98.4 px per cell.
    double cellWidth = (cellArea.Width - (columnKeys.Count - 1) * CellGap) / columnKeys.Count;
    double cellHeight = (cellArea.Height - (columns.Count - 1) * CellGap) / columns.Count;

    // Use cached min/max
    double minMagnitude = _cachedMinValue;
    double maxMagnitude = _cachedMaxValue;
    double range = maxMagnitude - minMagnitude;
    // When all values are equal, normalized becomes 0, so every cell takes the low color. For
    // example, all values 50 give range max(1, 5) = 5, and all values 0.5 give range 1.
    if (range == 0) range = Math.Max(1, Math.Abs(maxMagnitude) * 0.1);

    // Cached O(1) lookup dictionary
    Dictionary<(object?, object?), (object?, object?, double)>? valueLookup = _cachedValueLookup;
    double[]? pointerPlane = _backingPlane;
    bool[]? occupancyPlane = _backingOccupancy;
    // The dense plane is used only if BuildCaches produced it for the current column count;
    // otherwise cells come from the dictionary.
    bool denseBacking =
      pointerPlane != null &&
      occupancyPlane != null &&
      _backingColumnCount == columnKeys.Count;

    // Resolve gradient colors
    Color lowColor = SolidBrushCache.GetEffectiveColor(LowBrush, DefaultLowColor);
    Color highColor = SolidBrushCache.GetEffectiveColor(HighBrush, DefaultHighColor);
    double progress = EasedProgress;
    bool enableHitTest = IsInteractive();

    bool showLabels = ShowLabels;
    var cornerRadius = CellCornerRadius;
    bool highlightActive = IsHighlightEnabled && IsHighlightActive;

    // Cached typeface
    Typeface cellTypeface = CachedTypeface;

    // Draw column labels
    for (int colIdx = 0; colIdx < columnKeys.Count; colIdx++)
    {
      // Column labels are centered over each cell and drawn before either cell path runs, so both
      // paths share them.
      double x = cellArea.Left + colIdx * (cellWidth + CellGap) + cellWidth / 2;
      DrawCenteredText(context, columnKeys[colIdx]?.ToString() ?? string.Empty, x, footprintHeight + 5,
        cellTypeface, LabelFontSize, LabelForeground);
    }

    // The raster path draws its own row labels and the cell bitmap; on success nothing else is
    // drawn this frame.
    if (TryRenderDenseTable(
      context,
      cellArea,
      columns,
      columnKeys,
      pointerPlane!,
      occupancyPlane!,
      denseBacking,
      minMagnitude,
      range,
      lowColor,
      highColor,
      progress,
      enableHitTest,
      showLabels,
      highlightActive,
      cornerRadius,
      cellWidth,
      cellHeight,
      cellTypeface,
      labelWidth))
    {
      return;
    }

    // Build pre-computed brush LUT with color + opacity baked in (no per-cell allocation).
    IBrush[]? gradientLut = !highlightActive && pairList.Count > DenseCellThreshold
      ? BuildGradientLut(lowColor, highColor, IsAnimationEnabled ? progress : 1.0)
      : null;

    {
      // Draw data cells — nested loop by category index
      for (int rowIdx = 0; rowIdx < columns.Count; rowIdx++)
      {
        double y = cellArea.Top + rowIdx * (cellHeight + CellGap);

        // Row label
        DrawCenteredText(context, columns[rowIdx]?.ToString() ?? string.Empty,
          labelWidth / 2, y + cellHeight / 2 - 6,
          cellTypeface, LabelFontSize, LabelForeground);

        for (int colIdx = 0; colIdx < columnKeys.Count; colIdx++)
        {
          double x = cellArea.Left + colIdx * (cellWidth + CellGap);

          // Row-major cell index
          int pointerOffset = rowIdx * columnKeys.Count + colIdx;
          double value;
          object? drillRow;
          object? drillCol;

          if (denseBacking)
          {
            // Unoccupied slots are skipped, leaving the background visible where an item is
            // missing.
            if (!occupancyPlane![pointerOffset]) continue;
            value = pointerPlane![pointerOffset];
            drillRow = columns[rowIdx];
            drillCol = columnKeys[colIdx];
          }
          else
          {
            // Looks up by the category objects themselves, so the categories must compare equal to
            // the ones seen in BuildCaches.
            if (valueLookup == null || !valueLookup.TryGetValue((columns[rowIdx], columnKeys[colIdx]), out var pointerTriple))
            {
              continue;
            }
            value = pointerTriple.Item3;
            drillRow = pointerTriple.Item1;
            drillCol = pointerTriple.Item2;
          }

          // Pre-computed LUT lookup when available
          double normalized = (value - minMagnitude) / range;
          IBrush cellBrush;
          if (gradientLut != null)
          {
            // Clamps before indexing so the index stays in 0..255; 0.5 gives 127.5, which
            // Math.Round rounds to even, giving 128.
            int lutIndex = (int)Math.Round(Math.Clamp(normalized, 0, 1) * 255);
            cellBrush = gradientLut[lutIndex];
          }
          else
          {
            // Per-cell path: blends the two colors directly, then scales alpha by progress while
            // animation is enabled.
            Color interpolatedColor = PropertyAccessor.BlendColors(lowColor, highColor, normalized);
            Color animatedColor = Color.FromArgb(
              IsAnimationEnabled ? (byte)(interpolatedColor.A * progress) : interpolatedColor.A,
              interpolatedColor.R,
              interpolatedColor.G,
              interpolatedColor.B);
            cellBrush = SolidBrushCache.GetSolidBrush(animatedColor, 1d);
          }

          if (highlightActive)
          {
            // Highlighting wraps the base brush by the cell's row-major index, so the index must
            // match the one given to the hit region.
            cellBrush = GetHighlightBrush(cellBrush, this, pointerOffset);
          }

          var cellRect = new Rect(x, y, cellWidth, cellHeight);
          context.DrawRectangle(cellBrush, null, new RoundedRect(cellRect, cornerRadius));

          if (enableHitTest)
          {
            // Hit region tooltip text is "row / column" with the raw cell value.
            HitRegions.Add(new DataPointHitRegion(cellRect, this, pointerOffset, $"{drillRow} / {drillCol}", value));
          }

          // Draw value label
          if (showLabels)
          {
            // Labels use a brush that contrasts with the cell fill, a font one point smaller, and
            // "F0" formatting, so 3.6 shows as "4".
            IBrush valueLabelBrush = GetContrastBrush(cellBrush);
            DrawCenteredText(context, value.ToString("F0"),
              x + cellWidth / 2, y + cellHeight / 2 - 6,
              cellTypeface, LabelFontSize - 1, valueLabelBrush);
          }
        }
      }
    }
  }

  /// <summary>
  /// Title is bold at size 16, centered horizontally and placed 5 px from the top.
  /// </summary>
  protected override void DrawTitle(DrawingContext context, Rect bounds)
  {
    var titleFont = CachedBoldTypeface;

    var ft = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), titleFont);
    context.DrawText(ft, new Point((bounds.Width - ft.Width) / 2, 5));
  }

  /// <summary>
  /// Centers text horizontally on centerX only; y is the top of the text, so callers subtract 6 to
  /// roughly center it vertically.
  /// </summary>
  private void DrawCenteredText(DrawingContext context, string text, double centerX, double y,
    Typeface typeface, double fontSize, IBrush? brush = null)
  {
    var foregroundBrush = brush ?? GetEffectiveLabelForeground();
    var ft = FormattedTextCache.GetFormattedText(text, fontSize, foregroundBrush, typeface);
    context.DrawText(ft, new Point(centerX - ft.Width / 2, y));
  }

  /// <summary>
  /// Returns the cached brush array while the colors match and progress is within 0.0001; otherwise
  /// it builds 256 new brushes and stores them with their inputs.
  /// </summary>
  private IBrush[] BuildGradientLut(Color lowColor, Color highColor, double progress)
  {
    if (_gradientLut != null && _lastLowColor == lowColor && _lastHighColor == highColor && 
        Math.Abs(_lastProgress - progress) < 0.0001)
    {
      return _gradientLut;
    }

    IBrush[] lut = new IBrush[LutResolution];
    for (int i = 0; i < lut.Length; i++)
    {
      // t runs from 0 to 1 in steps of 1/255, so entry 0 is the low color and entry 255 the high
      // color.
      double t = (double)i / (lut.Length - 1);
      Color interpolatedColor = PropertyAccessor.BlendColors(lowColor, highColor, t);
      // Bake animation opacity into LUT alpha — no per-cell color construction at render time
      Color animatedColor = Color.FromArgb(
        IsAnimationEnabled ? (byte)(interpolatedColor.A * progress) : interpolatedColor.A,
        interpolatedColor.R,
        interpolatedColor.G,
        interpolatedColor.B);
      lut[i] = SolidBrushCache.GetSolidBrush(animatedColor, 1d);
    }

    _gradientLut = lut;
    _lastLowColor = lowColor;
    _lastHighColor = highColor;
    _lastProgress = progress;
    return lut;
  }

  /// <summary>
  /// Builds a premultiplied BGRA pixel LUT with animation opacity baked in.
  /// </summary>
  private uint[] BuildPremultipliedPixelLut(Color lowColor, Color highColor, double progress)
  {
    if (_cellPixelLut != null && _cellPixelLowColor == lowColor && _cellPixelHighColor == highColor &&
        Math.Abs(_cellPixelProgress - progress) < 0.0001)
    {
      return _cellPixelLut;
    }

    uint[] lut = new uint[LutResolution];
    for (int i = 0; i < lut.Length; i++)
    {
      double t = (double)i / (lut.Length - 1);
      Color interpolatedColor = PropertyAccessor.BlendColors(lowColor, highColor, t);
      
      // Apply animation opacity
      byte alpha = IsAnimationEnabled ? (byte)(interpolatedColor.A * progress) : interpolatedColor.A;
      
      // Convert to premultiplied BGRA
      lut[i] = PremultipliedPixel(interpolatedColor.R, interpolatedColor.G, interpolatedColor.B, alpha);
    }

    _cellPixelLut = lut;
    _cellPixelLowColor = lowColor;
    _cellPixelHighColor = highColor;
    _cellPixelProgress = progress;
    return lut;
  }

  /// <summary>
  /// Converts RGBA to premultiplied BGRA packed uint.
  /// </summary>
  private static uint PremultipliedPixel(byte r, byte g, byte b, byte alpha)
  {
    if (alpha == 0) return 0;
    
    uint premultipliedR = r;
    uint premultipliedG = g;
    uint premultipliedB = b;
    
    if (alpha < 255)
    {
      premultipliedR = (uint)((r * alpha + 127) / 255);
      premultipliedG = (uint)((g * alpha + 127) / 255);
      premultipliedB = (uint)((b * alpha + 127) / 255);
    }
    
    // BGRA in memory: B | (G << 8) | (R << 16) | (A << 24)
    return (premultipliedB) | (premultipliedG << 8) | (premultipliedR << 16) | ((uint)alpha << 24);
  }

  /// <summary>
  /// Tries to render the heatmap using indexed dense plane + single DrawImage call.
  /// </summary>
  private bool TryRenderDenseTable(
    DrawingContext context,
    Rect cellArea,
    List<object?> columns,
    List<object?> columnKeys,
    double[]? pointerPlane,
    bool[]? occupancyPlane,
    bool denseBacking,
    double minMagnitude,
    double range,
    Color lowColor,
    Color highColor,
    double progress,
    bool enableHitTest,
    bool showLabels,
    bool highlightActive,
    CornerRadius cornerRadius,
    double cellWidth,
    double cellHeight,
    Typeface cellTypeface,
    double labelWidth)
  {
    int rowCount = columns.Count;
    int columnCount = columnKeys.Count;
    // Counts rows times columns, including empty cells, unlike the per-cell LUT test, which counts
    // pairs.
    int totalCells = columnCount * rowCount;

    // Bitmap rendering requires: dense backing, gap=0, zero corner radius, valid sizes,
    // animation not in progress (animated color must change per cell)
    if (!denseBacking
      || pointerPlane == null
      || occupancyPlane == null
      || totalCells <= DenseCellThreshold   // 50K cells threshold for raster path
      || highlightActive
      || enableHitTest
      || showLabels
      || CellGap != 0
      || cornerRadius != default(CornerRadius)
      || cellWidth <= 0
      || cellHeight <= 0
      || (IsAnimationEnabled && progress < 0.999))
    {
      return false;
    }

    // Draw row labels before cells
    for (int rowIdx = 0; rowIdx < rowCount; rowIdx++)
    {
      // No gap term is needed here because the guard above requires CellGap to be 0.
      double y = cellArea.Top + rowIdx * cellHeight;
      DrawCenteredText(context, columns[rowIdx]?.ToString() ?? string.Empty,
        labelWidth / 2, y + cellHeight / 2 - 6,
        cellTypeface, LabelFontSize, LabelForeground);
    }

    // Build or reuse the cached cell bitmap
    RenderCellBitmap(columnCount, rowCount, pointerPlane!, occupancyPlane!, minMagnitude, range, lowColor, highColor, progress);

    if (_cellBitmap is null)
    {
      return false;
    }

    // Single DrawImage call for the entire cell area
    context.DrawImage(_cellBitmap, cellArea);

    // Reports every grid cell as rendered and one geometry operation, since the whole grid is a
    // single DrawImage.
    RecordRenderedDataPoints(totalCells);
    RecordRenderGeometry(1);
    return true;
  }

  /// <summary>
  /// Renders pixel data into a WriteableBitmap. Only rebuilds when key changes.
  /// Zero dictionary lookups in the loop — pure indexed plane access with LUT color.
  /// </summary>
  private unsafe void RenderCellBitmap(
    int columnCount, int rowCount,
    double[]? pointerPlane, bool[]? occupancyPlane,
    double minMagnitude, double range,
    Color lowColor, Color highColor, double progress)
  {
    var key = new DenseRasterKey(
      columnCount,
      rowCount,
      _backingDataVersion,
      minMagnitude,
      range,
      lowColor,
      highColor,
      progress);

    if (_cellBitmapReady && _cellBitmapKey == key && _cellBitmap != null)
    {
      return;
    }

    // The old bitmap is disposed before a new one replaces it, since each rebuild allocates a
    // fresh bitmap sized to the grid.
    _cellBitmap?.Dispose();
    _cellBitmap = new WriteableBitmap(
      new PixelSize(columnCount, rowCount),
      new Vector(96, 96),
      PixelFormats.Bgra8888,
      AlphaFormat.Premul);
    // The key is stored before the pixels are written; the pixel loop below always fills every
    // cell before returning.
    _cellBitmapKey = key;
    _cellBitmapReady = true;

    // Pre-built premultiplied BGRA LUT with animation baked in
    uint[] pixelLut = BuildPremultipliedPixelLut(lowColor, highColor, progress);

    using var fb = _cellBitmap.Lock();
    
    for (int row = 0; row < rowCount; row++)
    {
      // Each row's start is computed from RowBytes because the locked buffer's stride may exceed
      // columnCount * 4.
      uint* pixelRow = (uint*)((byte*)fb.Address + row * fb.RowBytes);
      int pointerRowStart = row * columnCount;

      for (int col = 0; col < columnCount; col++)
      {
        int pointerIndex = pointerRowStart + col;
        
        if (!occupancyPlane![pointerIndex])
        {
          // Empty cells become fully transparent pixels, matching the per-cell path, which skips
          // them.
          pixelRow[col] = 0;
          continue;
        }

        double value = pointerPlane![pointerIndex];
        double normalized = (value - minMagnitude) / range;
        // Same normalization and clamped rounding as the brush LUT, so both paths pick the same
        // color for a value.
        int lutIndex = (int)Math.Round(Math.Clamp(normalized, 0, 1) * 255);
        pixelRow[col] = pixelLut[lutIndex];
      }
    }
  }

  /// <summary>
  /// Disposes the cached cell bitmap.
  /// </summary>
  private void ReleaseCellBitmap()
  {
    // Clearing _cellBitmapReady with the bitmap forces the next raster render to rebuild even if
    // the key would still match.
    _cellBitmap?.Dispose();
    _cellBitmap = null;
    _cellBitmapReady = false;
  }

  /// <summary>
  /// Marks cached data, accessors and the cell bitmap as stale.
  /// </summary>
  private void InvalidateBackingData()
  {
    // Only raises the flag; the old pairs and planes stay in place until the next Render calls
    // BuildCaches. The color LUTs are kept, since they depend on colors, not data.
    _cacheInvalidated = true;
    _cachedItemType = null;
    _rowGetter = null;
    _columnGetter = null;
    _valueGetter = null;
    // Getters are cleared so a changed path is recompiled on the next enumeration even when the
    // item type is unchanged.
    ReleaseCellBitmap();
  }

  /// <summary>
  /// Rebuilds pairs, categories, min/max and either the dense plane or the lookup dictionary.
  /// </summary>
  private void BuildCaches()
  {
    var pairs = new List<(object? Row, object? Column, double Value)>();
    var rows = new List<object?>();
    var columns = new List<object?>();
    var seenRows = new HashSet<object?>();
    var seenColumns = new HashSet<object?>();
    double minValue = double.PositiveInfinity;
    double maxValue = double.NegativeInfinity;

    foreach (var pair in EnumerateItems())
    {
      if (IsUsableCategory(pair.Row) && IsUsableCategory(pair.Column) && double.IsFinite(pair.Value))
      {
        pairs.Add(pair);
        if (seenRows.Add(pair.Row))
        {
          rows.Add(pair.Row);
        }
        if (seenColumns.Add(pair.Column))
        {
          columns.Add(pair.Column);
        }
        if (pair.Value < minValue)
        {
          minValue = pair.Value;
        }
        if (pair.Value > maxValue)
        {
          maxValue = pair.Value;
        }
      }
    }

    _cachedPairs = pairs;
    _cachedRows = rows;
    _cachedColumns = columns;
    // With no usable pairs, min and max fall back to 0 instead of staying at the infinities.
    _cachedMinValue = pairs.Count == 0 ? 0 : minValue;
    _cachedMaxValue = pairs.Count == 0 ? 0 : maxValue;
    _cachedValueLookup = null;
    _backingPlane = null;
    _backingOccupancy = null;
    _backingColumnCount = 0;
    // New version invalidates the cell bitmap key even if counts and colors are unchanged.
    _backingDataVersion++;

    // Computed as long so a grid such as 70,000 by 70,000 cannot overflow before the 4,000,000
    // limit is checked.
    long cellCount = (long)rows.Count * columns.Count;
    if (cellCount > 0 && cellCount <= MaxDenseBackingCells)
    {
      // Maps each category to its position so a pair lands at row * stride + column in the plane.
      var rowIndex = new Dictionary<object, int>(rows.Count);
      for (int i = 0; i < rows.Count; i++)
      {
        object? row = rows[i];
        if (row != null)
        {
          rowIndex[row] = i;
        }
      }

      var columnIndex = new Dictionary<object, int>(columns.Count);
      for (int i = 0; i < columns.Count; i++)
      {
        object? column = columns[i];
        if (column != null)
        {
          columnIndex[column] = i;
        }
      }

      var plane = new double[(int)cellCount];
      var occupancy = new bool[(int)cellCount];
      int stride = columns.Count;

      foreach (var pair in pairs)
      {
        if (pair.Row != null
          && pair.Column != null
          && rowIndex.TryGetValue(pair.Row, out int rowIdx)
          && columnIndex.TryGetValue(pair.Column, out int colIdx))
        {
          int offset = rowIdx * stride + colIdx;
          // For duplicate (row, column) items, the first value wins and later ones are ignored.
          if (!occupancy[offset])
          {
            plane[offset] = pair.Value;
            occupancy[offset] = true;
          }
        }
      }

      _backingPlane = plane;
      _backingOccupancy = occupancy;
      _backingColumnCount = stride;
      return;
    }

    // Above the dense limit, a dictionary holds only occupied cells; TryAdd also keeps the first
    // duplicate, so both storage modes agree.
    var lookup = new Dictionary<(object?, object?), (object?, object?, double)>();
    foreach (var pair in pairs)
    {
      lookup.TryAdd((pair.Row, pair.Column), pair);
    }
    _cachedValueLookup = lookup;
  }

  private static bool IsUsableCategory(object? category)
  {
    // Rejects null and instances whose runtime type is exactly object; subclasses, strings and
    // boxed values pass.
    return category != null && category.GetType() != typeof(object);
  }

  /// <summary>
  /// Reads row, column and value from each item using compiled accessors per item type.
  /// </summary>
  private IEnumerable<(object? Row, object? Column, double Value)> EnumerateItems()
  {
    IEnumerable? source = ItemsSource;
    if (source == null)
    {
      yield break;
    }

    foreach (object? item in source)
    {
      if (item == null)
      {
        continue;
      }

      Type itemType = item.GetType();
      // Getters are rebuilt only when the item type changes from the previous item, so a source
      // that alternates between types recompiles on each switch.
      if (_cachedItemType != itemType)
      {
        _cachedItemType = itemType;
        // A null path is passed as an empty string when the getters are compiled.
        _rowGetter = PropertyAccessor.CreateGetter<object>(itemType, RowPath ?? string.Empty);
        _columnGetter = PropertyAccessor.CreateGetter<object>(itemType, ColumnPath ?? string.Empty);
        _valueGetter = PropertyAccessor.CreateGetter<double>(itemType, ValuePath ?? string.Empty);
      }

      // Falls back to a per-item lookup when no getter could be compiled for the current type.
      object? row = _rowGetter == null
        ? PropertyAccessor.GetPropertyValue<object>(item, RowPath)
        : _rowGetter(item);
      object? column = _columnGetter == null
        ? PropertyAccessor.GetPropertyValue<object>(item, ColumnPath)
        : _columnGetter(item);

      // NaN is the default, so an item whose value cannot be read is filtered out by BuildCaches.
      double value = double.NaN;
      if (_valueGetter != null)
      {
        // The message text names the item type and is passed to InvokeOrDefault with NaN as the
        // fallback result.
        value = PropertyAccessor.InvokeOrDefault(_valueGetter, item,
          "reading heatmap chart value from '" + item.GetType().Name + "'", double.NaN);
      }
      else
      {
        value = PropertyAccessor.GetDoubleValue(item, ValuePath);
      }

      yield return (row, column, value);
    }
  }

  /// <summary>
  /// Cache key for the dense cell bitmap.
  /// </summary>
  private readonly record struct DenseRasterKey(
    int ColumnCount,
    int RowCount,
    int DataVersion,
    double MinValue,
    double Range,
    Color LowColor,
    Color HighColor,
    double Progress);
}
