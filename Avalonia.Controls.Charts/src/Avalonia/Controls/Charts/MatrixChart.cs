using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a matrix chart that displays data in a grid layout.
/// </summary>
public class MatrixChart : HighlightableChartBase
{
    /// <summary>
    /// Visible rows times visible columns must exceed this. For example, 300 by 200 (60,000)
    /// qualifies, while 200 by 200 (40,000) does not.
    /// </summary>
    private const int FastPathCellLimit = 50_000;

    private static readonly Color DefaultTrueBrushColor = Color.FromRgb(33, 150, 243);
    /// <summary>
    /// Starts true so the first Render builds the cache. Source, path and collection changes set
    /// it, and only a rebuild in Render clears it.
    /// </summary>
    private bool _containerGeometryDirty = true;
    /// <summary>
    /// Rows bound from _cachedRowSource. Null items produce no row.
    /// </summary>
    private List<MatrixRowData>? _cachedRows;
    /// <summary>
    /// Snapshot of the non-null ItemsSource items taken at the last rebuild; Render indexes it by row to attach each
    /// source item to its hit regions.
    /// </summary>
    private List<object>? _cachedRowSource;
    /// <summary>
    /// Remembers the instance that was subscribed, so detaching unsubscribes that one even if
    /// ColumnLabels has changed since.
    /// </summary>
    private INotifyCollectionChanged? _columnLabelsNotifier;

    /// <summary>
    /// Identifies the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<MatrixChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Identifies the <see cref="RowLabelPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> RowLabelPathProperty =
        AvaloniaProperty.Register<MatrixChart, string?>(nameof(RowLabelPath));

    /// <summary>
    /// Identifies the <see cref="ColumnLabels"/> property.
    /// </summary>
    public static readonly StyledProperty<IList<string>?> ColumnLabelsProperty =
        AvaloniaProperty.Register<MatrixChart, IList<string>?>(nameof(ColumnLabels));

    /// <summary>
    /// Identifies the <see cref="ValuesPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuesPathProperty =
        AvaloniaProperty.Register<MatrixChart, string?>(nameof(ValuesPath));

    /// <summary>
    /// Identifies the <see cref="CellSize"/> property.
    /// </summary>
    public static readonly StyledProperty<double> CellSizeProperty =
        AvaloniaProperty.Register<MatrixChart, double>(nameof(CellSize), 30);

    /// <summary>
    /// Identifies the <see cref="CellGap"/> property.
    /// </summary>
    public static readonly StyledProperty<double> CellGapProperty =
        AvaloniaProperty.Register<MatrixChart, double>(nameof(CellGap), 2);

    /// <summary>
    /// Identifies the <see cref="TrueBrush"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> TrueBrushProperty =
        AvaloniaProperty.Register<MatrixChart, IBrush?>(nameof(TrueBrush));

    /// <summary>
    /// Identifies the <see cref="FalseBrush"/> property.
    /// </summary>
    public static readonly StyledProperty<IBrush?> FalseBrushProperty =
        AvaloniaProperty.Register<MatrixChart, IBrush?>(nameof(FalseBrush));

    /// <summary>
    /// Identifies the <see cref="ShowFilledCircles"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowFilledCirclesProperty =
        AvaloniaProperty.Register<MatrixChart, bool>(nameof(ShowFilledCircles), true);

    /// <summary>
    /// Identifies the <see cref="ShowRowLabels"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowRowLabelsProperty =
        AvaloniaProperty.Register<MatrixChart, bool>(nameof(ShowRowLabels), true);

    /// <summary>
    /// Identifies the <see cref="ShowColumnLabels"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowColumnLabelsProperty =
        AvaloniaProperty.Register<MatrixChart, bool>(nameof(ShowColumnLabels), true);

    /// <summary>
    /// Identifies the <see cref="LabelFontSize"/> property.
    /// </summary>
    public static readonly StyledProperty<double> LabelFontSizeProperty =
        AvaloniaProperty.Register<MatrixChart, double>(nameof(LabelFontSize), 11);
    static MatrixChart()
    {
        // A change to any of these re-runs Render. The data-related ones also set the dirty flag
        // below.
        AffectsRender<MatrixChart>(
            ItemsSourceProperty,
            RowLabelPathProperty,
            ColumnLabelsProperty,
            ValuesPathProperty,
            CellSizeProperty,
            CellGapProperty,
            TrueBrushProperty,
            FalseBrushProperty,
            ShowFilledCirclesProperty,
            ShowRowLabelsProperty,
            ShowColumnLabelsProperty,
            LabelFontSizeProperty);

        // Mark the cached rows dirty when the data source or a binding path changes.
        ItemsSourceProperty.Changed.AddClassHandler<MatrixChart>((x, _) =>
        {
            x._containerGeometryDirty = true;
        });
        RowLabelPathProperty.Changed.AddClassHandler<MatrixChart>((x, _) =>
        {
            x._containerGeometryDirty = true;
        });
        ValuesPathProperty.Changed.AddClassHandler<MatrixChart>((x, _) =>
        {
            x._containerGeometryDirty = true;
        });
    }

    /// <inheritdoc />
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new MatrixChartAutomationPeer(this);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MatrixChart"/> class.
    /// </summary>
    public MatrixChart()
    {
    }

    /// <summary>
    /// Gets or sets the items source for the chart.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path for row labels.
    /// </summary>
    public string? RowLabelPath
    {
        get => GetValue(RowLabelPathProperty);
        set => SetValue(RowLabelPathProperty, value);
    }

    /// <summary>
    /// Gets the column labels.
    /// </summary>
    public IList<string>? ColumnLabels
    {
        get => GetValue(ColumnLabelsProperty);
    }

    /// <summary>
    /// Gets or sets the property path for the values array.
    /// </summary>
    public string? ValuesPath
    {
        get => GetValue(ValuesPathProperty);
        set => SetValue(ValuesPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of each cell in pixels.
    /// </summary>
    public double CellSize
    {
        get => GetValue(CellSizeProperty);
        set => SetValue(CellSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the gap between cells in pixels.
    /// </summary>
    public double CellGap
    {
        get => GetValue(CellGapProperty);
        set => SetValue(CellGapProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush for true values.
    /// </summary>
    public IBrush? TrueBrush
    {
        get => GetValue(TrueBrushProperty);
        set => SetValue(TrueBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush for false values.
    /// </summary>
    public IBrush? FalseBrush
    {
        get => GetValue(FalseBrushProperty);
        set => SetValue(FalseBrushProperty, value);
    }

    /// <summary>
    /// Gets or sets whether true values show filled circles.
    /// </summary>
    public bool ShowFilledCircles
    {
        get => GetValue(ShowFilledCirclesProperty);
        set => SetValue(ShowFilledCirclesProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show row labels.
    /// </summary>
    public bool ShowRowLabels
    {
        get => GetValue(ShowRowLabelsProperty);
        set => SetValue(ShowRowLabelsProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show column labels.
    /// </summary>
    public bool ShowColumnLabels
    {
        get => GetValue(ShowColumnLabelsProperty);
        set => SetValue(ShowColumnLabelsProperty, value);
    }

    /// <summary>
    /// Gets or sets the font size for labels.
    /// </summary>
    public double LabelFontSize
    {
        get => GetValue(LabelFontSizeProperty);
        set => SetValue(LabelFontSizeProperty, value);
    }

    /// <inheritdoc />
    protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
    {
        base.OnPropertyChanged(change);

        if (change.Property == ItemsSourceProperty)
        {
            // Moves the change handler from the old source to the new one, so edits to a replaced
            // source no longer invalidate this chart.
            UpdateCollectionChangedSubscription(change.OldValue, change.NewValue, OnItemsSourceChanged);
            _containerGeometryDirty = true;
            // A new source restarts the entrance animation, so the circles regrow from zero
            // radius.
            ReplayAnimation();
            InvalidateVisual();
        }
        else if (change.Property == ColumnLabelsProperty)
        {
            UpdateCollectionChangedSubscription(change.OldValue, change.NewValue, OnColumnLabelsChanged);
            // Track an observable collection supplied as the ColumnLabels property value itself.
            _columnLabelsNotifier = change.NewValue as INotifyCollectionChanged;
            InvalidateVisual();
        }
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();
        // The old value is null because detaching removed every subscription; this resubscribes to
        // the current values.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceChanged);
        _columnLabelsNotifier = ColumnLabels as INotifyCollectionChanged;
        UpdateCollectionChangedSubscription(null, _columnLabelsNotifier, OnColumnLabelsChanged);
        // The data may have changed while detached, so the row cache is rebuilt.
        _containerGeometryDirty = true;
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceChanged);
        UpdateCollectionChangedSubscription(_columnLabelsNotifier, null, OnColumnLabelsChanged);
        // Cleared so the next attach reads ColumnLabels afresh.
        _columnLabelsNotifier = null;
        base.OnLiveCollectionSubscriptionsDetached();
    }

    private void OnItemsSourceChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Any edit to the source invalidates the whole snapshot; it is rebuilt, not patched.
        _containerGeometryDirty = true;
        ReplayAnimation();
        InvalidateMeasure();
        InvalidateVisual();
    }

    private void OnColumnLabelsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // ColumnLabels feeds the cell-column measurement in Render; invalidate both measure and
        // visual so a Clear, Replace, or Add lands during the next layout pass.
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <summary>
    /// Null or already observable lists are returned as-is. Others are copied into an AvaloniaList,
    /// so later changes to the original list do not reach the copy.
    /// </summary>
    private static IList<string>? ToObservableColumnLabels(IList<string>? labels)
    {
        if (labels == null || labels is INotifyCollectionChanged)
        {
            return labels;
        }

        return new AvaloniaList<string>(labels);
    }

    /// <inheritdoc />
    public override void Render(DrawingContext context)
    {
        using var drawingScope = BeginRenderDiagnosticsScope(context);
        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);

        // Create container bounds
        var containerBounds = new Rect(Bounds.Size);

        // Draw title if present
        DrawTitle(context, containerBounds);

        // Get plot bounds
        var plotBounds = GetPlotBoundsWithTitle(containerBounds);

        HitRegions.Clear();
        // Validate data
        if (ItemsSource == null || ColumnLabels == null)
            return;

        // Refresh the cached row collection only when the source or a binding path has changed,
        // reusing the previous list during steady-state renders.
        if (_containerGeometryDirty || _cachedRows == null || _cachedRowSource == null)
        {
            // Materialised once so Count and indexing do not re-enumerate the source on every
            // frame.
            _cachedRowSource = ItemsSource.Cast<object>().Where(item => item is not null).ToList();
            // An empty source skips binding and caches an empty list.
            _cachedRows = _cachedRowSource.Count > 0 ? BindDataPointsCollection(_cachedRowSource) : new List<MatrixRowData>();
            _containerGeometryDirty = false;
        }
        var items = _cachedRowSource;
        var columns = ColumnLabels;

        // With no items or no columns, only the title is drawn.
        if (items.Count == 0 || columns.Count == 0)
            return;

        // Get theme-aware colors
        var trueBrush = TrueBrush ?? SolidBrushCache.GetSolidBrush(DefaultTrueBrushColor, 1.0);
        var falseBrush = FalseBrush ?? Brushes.Transparent;
        var borderPen = PenCache.GetPen(trueBrush, 2, null, PenLineCap.Flat, PenLineJoin.Miter);
        var foregroundBrush = GetThemeAwareForeground();
        var typeface = CachedTypeface;

        var rows = _cachedRows;
        // Null items are excluded from both lists, so rows and items stay aligned by index.
        if (rows.Count == 0)
            return;

        // Calculate label widths
        var maxRowLabelWidth = 0.0;
        if (ShowRowLabels)
        {
            foreach (var row in rows)
            {
                var labelText = FormattedTextCache.GetFormattedText(row.Label, LabelFontSize, foregroundBrush, typeface);
                maxRowLabelWidth = Math.Max(maxRowLabelWidth, labelText.Width);
            }
            // 16 px of padding in total; each label is right-aligned 8 px short of the grid.
            maxRowLabelWidth += 16; // padding
        }

        // A fixed 40 px band, whatever LabelFontSize is.
        var columnLabelHeight = ShowColumnLabels ? 40 : 0;

        // Calculate cell size and grid dimensions. The cell width grows to fit the widest column
        // label, so the caller doesn't have to tune CellSize by hand.
        var cellWidth = CellSize + CellGap;
        if (ShowColumnLabels)
        {
            foreach (var col in columns)
            {
                var labelText = FormattedTextCache.GetFormattedText(col, LabelFontSize, foregroundBrush, typeface);
                cellWidth = Math.Max(cellWidth, labelText.Width + CellGap);
            }
        }
        // Cells start square at CellSize + CellGap, widened by the widest label. With CellSize 30
        // and gap 2 that is 32, and a 45 px label makes it 47. The scaling below may change height
        // and width separately.
        var cellHeight = cellWidth;

        var columnCount = columns.Count;
        var rowCount = rows.Count;

        // The trailing gap after the last column is dropped: 10 columns at 32 give 318.
        var gridWidth = columnCount * cellWidth - CellGap;
        var gridHeight = rows.Count * cellHeight - CellGap;

        // Scale down if exceeds bounds
        var totalWidth = maxRowLabelWidth + gridWidth;
        var totalHeight = columnLabelHeight + gridHeight;

        if (totalHeight > plotBounds.Height && rows.Count > 0)
        {
            var availableGridHeight = plotBounds.Height - columnLabelHeight;
            if (availableGridHeight > 0)
            {
                // Rows shrink toward a fit but never below CellSize. With 20 rows, CellGap 2 and
                // 400 px available, 402 / 20 = 20.1 is clamped to a CellSize of 30, so the grid
                // still overflows.
                cellHeight = Math.Max(CellSize, (availableGridHeight + CellGap) / rows.Count);
                gridHeight = rows.Count * cellHeight - CellGap;
                totalHeight = columnLabelHeight + gridHeight;
            }
        }

        if (totalWidth > plotBounds.Width && columnCount > 0)
        {
            var availableGridWidth = plotBounds.Width - maxRowLabelWidth;
            if (availableGridWidth > 0)
            {
                // Same clamp as the rows: columns never go below CellSize, so an oversized grid
                // overflows rather than squeezing.
                cellWidth = Math.Max(CellSize, (availableGridWidth + CellGap) / columnCount);
                gridWidth = columnCount * cellWidth - CellGap;
                totalWidth = maxRowLabelWidth + gridWidth;
            }
        }

        // Calculate offsets to center within plot bounds
        var offsetX = plotBounds.Left + Math.Max(0, (plotBounds.Width - totalWidth) / 2);
        var offsetY = plotBounds.Top + Math.Max(0, (plotBounds.Height - totalHeight) / 2);

        var gridOffsetX = offsetX + maxRowLabelWidth;
        var gridOffsetY = offsetY + columnLabelHeight;

        // Clear hit regions
        HitRegions.Clear();
        var emitHitRegions = IsInteractive();

        // Visible-rect culling: only the rows and columns that intersect the plot bounds are drawn.
        var visibleColStart = 0;
        var visibleColEnd = columnCount;
        if (cellWidth > 0)
        {
            // The plot's left and top edges normally lie at or before the grid origin, so the
            // start index is usually 0. Culling mostly trims cells past the right and bottom
            // edges. With plot right 500, gridOffsetX 100 and cellWidth 32, ceil(400 / 32) + 1 =
            // 14 columns at most.
            visibleColStart = Math.Max(0, (int)Math.Floor((plotBounds.Left - gridOffsetX - CellSize) / cellWidth));
            visibleColEnd = Math.Min(columnCount, (int)Math.Ceiling((plotBounds.Right - gridOffsetX) / cellWidth) + 1);
        }
        var visibleRowStart = 0;
        var visibleRowEnd = rowCount;
        if (cellHeight > 0)
        {
            visibleRowStart = Math.Max(0, (int)Math.Floor((plotBounds.Top - gridOffsetY - CellSize) / cellHeight));
            visibleRowEnd = Math.Min(rowCount, (int)Math.Ceiling((plotBounds.Bottom - gridOffsetY) / cellHeight) + 1);
        }

        // Circle radius scales with the entrance animation progress.
        var cellExtent = Math.Min(CellSize, cellHeight - CellGap);
        var cellRadius = Math.Max(1, cellExtent / 2 - 2);
        // At progress 0 the circles have zero radius, so the grid starts invisible and grows.
        var animatedCellRadius = cellRadius * AnimationProgress;
        var cellOuterRadius = cellExtent / 2;
        var highlightActive = IsHighlightEnabled && IsHighlightActive;

        // Draw column labels (above grid). Each label sits in its own cell-column-width rectangle so a
        // long label can't push into the next column.
        if (ShowColumnLabels)
        {
            for (var col = visibleColStart; col < visibleColEnd; col++)
            {
                var colLabel = columns[col];
                var labelText = FormattedTextCache.GetFormattedText(colLabel, LabelFontSize, foregroundBrush, typeface);
                // Labels are centred in the cell width minus the gap.
                var colLabelWidth = cellWidth - CellGap;
                var x = gridOffsetX + col * cellWidth + (colLabelWidth - labelText.Width) / 2;
                var colLabelBounds = new Rect(gridOffsetX + col * cellWidth, offsetY, colLabelWidth, columnLabelHeight);
                context.DrawText(labelText, new Point(x, offsetY + (columnLabelHeight - labelText.Height) / 2));

                if (emitHitRegions)
                {
                    // Column-label regions carry the label string as the data, the column number
                    // as the index and 0 as the value.
                    HitRegions.Add(new DataPointHitRegion(
                        colLabelBounds,
                        colLabel,
                        col,
                        $"Column: {colLabel}",
                        0,
                        colLabel,
                        null));
                }
            }
        }

        // Fast path for very large dense matrices: opaque solid true brush, transparent false brush,
        // no gaps, and no row/column labels, hit regions or highlighting. The generic route creates
        // a Rect and hit-region wrapper per cell, which is correct but allocation-heavy for large grids.
        if (TryRenderFullGridFastPath(
                context,
                rows,
                trueBrush,
                falseBrush,
                gridOffsetX,
                gridOffsetY,
                gridWidth,
                gridHeight,
                cellWidth,
                cellHeight,
                cellExtent,
                animatedCellRadius,
                visibleRowStart,
                visibleRowEnd,
                visibleColStart,
                visibleColEnd,
                emitHitRegions,
                highlightActive))
        {
            // Returning skips the separator line, which the fast path never needs because it
            // requires column labels to be off.
            return;
        }

        // Draw grid cells with row labels.
        for (var row = visibleRowStart; row < visibleRowEnd; row++)
        {
            var rowData = rows[row];
            var originalData = items[row];
            var y = gridOffsetY + row * cellHeight;

            // Row label
            if (ShowRowLabels)
            {
                var labelText = FormattedTextCache.GetFormattedText(rowData.Label, LabelFontSize, foregroundBrush, typeface);
                var rowLabelBounds = new Rect(offsetX, y, maxRowLabelWidth, CellSize);
                context.DrawText(labelText, new Point(offsetX + maxRowLabelWidth - labelText.Width - 8, y + (CellSize - labelText.Height) / 2));

                // Add hit region for row label
                if (emitHitRegions)
                {
                    HitRegions.Add(new DataPointHitRegion(
                        rowLabelBounds,
                        originalData,
                        row,
                        $"Row: {rowData.Label}",
                        0,
                        originalData,
                        null));
                }
            }

            var values = rowData.Values;
            // Rows with fewer values than columns leave their trailing cells blank. Extra values
            // beyond the visible columns are not drawn.
            var cellCount = Math.Min(values.Length, visibleColEnd);

            for (var col = visibleColStart; col < cellCount; col++)
            {
                var x = gridOffsetX + col * cellWidth;
                var circleX = x + (cellWidth - CellGap) / 2;
                var circleY = y + cellOuterRadius;
                var dataPointIndex = -1;

                var value = values[col];
                var cellBrush = value ? trueBrush : falseBrush;

                if (highlightActive)
                {
                    // Row-major index, so row 2, column 5 in a 10-column grid is 25. Highlighting
                    // and hit regions use the same formula and so refer to the same cell.
                    dataPointIndex = row * columnCount + col;
                    cellBrush = GetHighlightBrush(cellBrush, this, dataPointIndex);
                }

                // Outline-only true cells and all false cells share borderPen, which is drawn in
                // the true brush colour. False cells therefore show as rings around the false
                // fill.
                if (value)
                {
                    // True value
                    if (ShowFilledCircles)
                    {
                        // Draw filled circle
                        context.DrawEllipse(cellBrush, null, new Point(circleX, circleY),
                            animatedCellRadius, animatedCellRadius);
                    }
                    else
                    {
                        // Draw border circle
                        context.DrawEllipse(cellBrush, borderPen, new Point(circleX, circleY),
                            animatedCellRadius, animatedCellRadius);
                    }
                }
                else
                {
                    // False value - just draw border
                    context.DrawEllipse(cellBrush, borderPen, new Point(circleX, circleY),
                        animatedCellRadius, animatedCellRadius);
                }

                // Add hit region for cell. Use the cell's drawn area for hit detection so pointer
                // events anywhere inside a cell resolve to this cell, even outside the circle.
                if (emitHitRegions)
                {
                    // Computed here only when highlighting did not already set it.
                    if (dataPointIndex < 0)
                    {
                        dataPointIndex = row * columnCount + col;
                    }

                    var cellBounds = new Rect(x, y, cellWidth - CellGap, cellHeight - CellGap);
                    var tooltip = $"{rowData.Label}: {columns[col]}";

                    // Cell regions carry the chart as their source, 1 or 0 as their value, and the
                    // row's original item.
                    HitRegions.Add(new DataPointHitRegion(
                        cellBounds,
                        this,
                        dataPointIndex,
                        tooltip,
                        value ? 1 : 0,
                        originalData,
                        null));
                }
            }
        }

        // Draw the separator line below the column labels
        if (ShowColumnLabels)
        {
            // Alpha 30 of 255 gives a faint grey.
            var bottomBorderBrush = SolidBrushCache.GetSolidBrush(Color.FromArgb(30, 128, 128, 128), 1);
            var bottomBorderPen = PenCache.GetPen(bottomBorderBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);
            // Drawn 5 px above the grid, inside the column-label band.
            var bottomBorderTop = gridOffsetY - 5;
            context.DrawLine(bottomBorderPen,
                new Point(offsetX, bottomBorderTop),
                new Point(offsetX + totalWidth, bottomBorderTop));
        }
    }

    /// <summary>
    /// Returns whether the true brush is an opaque solid colour and the false brush paints nothing.
    /// </summary>
    private static bool IsOpaqueSolidColourBrush(IBrush brush, IBrush falseBrush)
    {
        // The negated comparison also rejects a NaN opacity, which a plain Opacity < 1.0 test
        // would let through.
        if (brush is not ISolidColorBrush solid || solid.Color.A != 255 || !(brush.Opacity >= 1.0))
        {
            return false;
        }

        if (!ReferenceEquals(falseBrush, Brushes.Transparent))
        {
            // Accept transparent fills as well: a caller may set FalseBrush to another fully
            // transparent solid brush rather than the shared Transparent singleton. The
            // paint is identical (alpha 0 contributes nothing).
            if (falseBrush is not ISolidColorBrush falseSolid
                || (falseSolid.Color.A != 0 && falseBrush.Opacity > 0))
            {
                // Reached for a non-solid false brush, or for one with a visible colour and
                // positive opacity. A solid brush at zero opacity passes even when its colour is
                // opaque.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Fast path for a large dense grid without labels, hit regions, highlighting or gaps, whose
    /// cells are no larger than their circles: the whole grid is painted as one rectangle.
    /// </summary>
    private bool TryRenderFullGridFastPath(
        DrawingContext context,
        List<MatrixRowData> rows,
        IBrush trueBrush,
        IBrush falseBrush,
        double gridOffsetX,
        double gridOffsetY,
        double gridWidth,
        double gridHeight,
        double cellWidth,
        double cellHeight,
        double cellExtent,
        double animatedCellRadius,
        int visibleRowStart,
        int visibleRowEnd,
        int visibleColStart,
        int visibleColEnd,
        bool accessibilityHitRegions,
        bool highlightActive)
    {
        // A single rectangle stands in for every circle only when cells are at most 1 px, there
        // are no gaps, each circle's radius spans at least a full cell and the entrance animation
        // has finished. Under those rules each circle covers its whole cell, and false cells are
        // ringed by borderPen in the true brush. Below FastPathCellLimit visible cells the
        // per-cell route is kept.
        var visibleRowCount = visibleRowEnd - visibleRowStart;
        var visibleColumnCount = visibleColEnd - visibleColStart;
        if (visibleRowCount <= 0
            || visibleColumnCount <= 0
            || visibleRowCount * visibleColumnCount <= FastPathCellLimit
            || ShowRowLabels
            || ShowColumnLabels
            || accessibilityHitRegions
            || highlightActive
            || !IsOpaqueSolidColourBrush(trueBrush, falseBrush)
            || CellGap != 0
            || cellWidth <= 0
            || cellHeight <= 0
            || cellExtent > 1.0
            || animatedCellRadius < cellWidth
            || animatedCellRadius < cellHeight
            || (IsAnimationEnabled && AnimationProgress < 0.999))
        {
            return false;
        }

        // A visible row shorter than visibleColEnd must leave blank cells, which one filled
        // rectangle cannot show, so any such row drops back to the per-cell route.
        for (var row = visibleRowStart; row < visibleRowEnd; row++)
        {
            if (rows[row].Values.Length < visibleColEnd)
            {
                return false;
            }
        }

        // Paints the full grid extent, but only the visible cells are counted as rendered data
        // points.
        var inkRect = new Rect(gridOffsetX, gridOffsetY, gridWidth, gridHeight);
        context.DrawRectangle(trueBrush, null, inkRect);

        RecordRenderedDataPoints(visibleRowCount * visibleColumnCount);
        RecordRenderGeometry(1);
        return true;
    }

    /// <summary>
    /// Builds one row per non-null item. Getters are cached per runtime type, so a source
    /// alternating types A, B, A recreates them three times.
    /// </summary>
    private List<MatrixRowData> BindDataPointsCollection(List<object> collection)
    {
        var dataPoints = new List<MatrixRowData>();

        Func<object, string>? rowLabelGetter = null;
        Func<object, object?>? valuesGetter = null;
        var valuesLookupType = default(System.Type?);
        foreach (var item in collection)
        {
            if (item is null)
                continue;

            var itemType = item.GetType();
            if (valuesLookupType != itemType)
            {
                valuesLookupType = itemType;
                // A null path is passed as an empty string when the getter is created.
                rowLabelGetter = PropertyAccessor.CreateGetter<string>(itemType, RowLabelPath ?? string.Empty);
                valuesGetter = PropertyAccessor.CreateGetter<object>(itemType, ValuesPath ?? string.Empty);
            }

            // Without a getter, the value is read by path on each item instead.
            var label = rowLabelGetter is not null
                ? rowLabelGetter(item)
                : PropertyAccessor.GetPropertyValue<string>(item, RowLabelPath);
            // A null label becomes empty, so text measurement and tooltips never receive null.
            label ??= string.Empty;

            // The getter may yield null or a non-boolean value; such rows get an empty values array.
            object? valuesObj = valuesGetter is not null
                ? PropertyAccessor.InvokeOrDefault<object>(
                    valuesGetter,
                    item,
                    $"reading matrix values from '{itemType.Name}'",
                    null)
                : PropertyAccessor.GetPropertyValue<object>(item, ValuesPath);

            bool[] values = [];
            if (valuesObj is bool[] boolArray)
            {
                // Kept by reference, so in-place edits to this array show on the next render even
                // without a rebuild.
                values = boolArray;
            }
            else if (valuesObj is IEnumerable<bool> boolEnumerable)
            {
                // Other sequences are copied at rebuild, so in-place edits appear only after the
                // cache is marked dirty.
                values = boolEnumerable.ToArray();
            }

            dataPoints.Add(new MatrixRowData(label, values));
        }

        return dataPoints;
    }
}
