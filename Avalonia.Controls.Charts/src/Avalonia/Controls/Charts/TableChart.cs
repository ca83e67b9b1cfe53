/*
 * Draws a table of items in which each row is one item and each column reads one value from it,
 * with optional color-scaled cell backgrounds. TableChartColumn holds the settings for one column
 * and raises PropertyChanged when a setting actually changes. TableChart keeps handlers on the
 * ItemsSource collection, on the Columns collection and on every listed column while live
 * collection subscriptions are attached, and each change replays the animation or re-measures and
 * redraws. Render takes an indexed snapshot of the items and sizes the cells. It then draws the
 * column headers and, row by row, the label, the cells, the hit regions and the grid lines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Collections;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Defines a column in a <see cref="TableChart"/>.
/// </summary>
public class TableChartColumn : INotifyPropertyChanged
{
    /// <summary>
    /// Same ARGB values as the chart's own fallback colors, so a new column and a column whose
    /// brushes are set to null scale between the same two colors.
    /// </summary>
    private static readonly IBrush DefaultLowBrush = SolidBrushCache.GetSolidBrush(Color.FromArgb(255, 220, 235, 255), 1);
    private static readonly IBrush DefaultHighBrush = SolidBrushCache.GetSolidBrush(Color.FromArgb(255, 33, 150, 243), 1);

    private string? _header;
    private string? _valuePath;
    private string? _format;
    private bool _useColorScale;
    private double _minValue;
    /// <summary>
    /// With MinValue at 0, a new column maps values from 0 to 100 onto the low-to-high brush range.
    /// </summary>
    private double _maxValue = 100;
    private IBrush? _lowBrush = DefaultLowBrush;
    private IBrush? _highBrush = DefaultHighBrush;

    /// <summary>
    /// Gets or sets the column header text.
    /// </summary>
    public string? Header
    {
        get => _header;
        set => SetField(ref _header, value);
    }

    /// <summary>
    /// Gets or sets the value path for data binding.
    /// </summary>
    public string? ValuePath
    {
        get => _valuePath;
        set => SetField(ref _valuePath, value);
    }

    /// <summary>
    /// Gets or sets the format string for values.
    /// </summary>
    public string? Format
    {
        get => _format;
        set => SetField(ref _format, value);
    }

    /// <summary>
    /// Gets or sets whether to use color scaling for this column.
    /// </summary>
    public bool UseColorScale
    {
        get => _useColorScale;
        set => SetField(ref _useColorScale, value);
    }

    /// <summary>
    /// Gets or sets the minimum value for color scaling.
    /// </summary>
    public double MinValue
    {
        get => _minValue;
        set => SetField(ref _minValue, value);
    }

    /// <summary>
    /// Gets or sets the maximum value for color scaling.
    /// </summary>
    public double MaxValue
    {
        get => _maxValue;
        set => SetField(ref _maxValue, value);
    }

    /// <summary>
    /// Gets or sets the color at the low end of the scale.
    /// </summary>
    public IBrush? LowBrush
    {
        get => _lowBrush;
        set => SetField(ref _lowBrush, value);
    }

    /// <summary>
    /// Gets or sets the color at the high end of the scale.
    /// </summary>
    public IBrush? HighBrush
    {
        get => _highBrush;
        set => SetField(ref _highBrush, value);
    }

    /// <inheritdoc/>
    public event PropertyChangedEventHandler? PropertyChanged;

    private void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Stores the value before raising PropertyChanged, so handlers read the new value; an equal
    /// value raises nothing, and the chart does not redraw for it.
    /// </summary>
    private void SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        OnPropertyChanged(propertyName);
    }
}

/// <summary>
/// Displays data in a table/heatmap format.
/// </summary>
public class TableChart : GridLineChartBase
{
    /// <summary>
    /// Used as the fallback colors when a column's solid brushes are resolved in GetColorForValue,
    /// and as the brushes used in place of null column brushes.
    /// </summary>
    private static readonly Color DefaultLowColor = Color.FromArgb(255, 220, 235, 255);
    private static readonly Color DefaultHighColor = Color.FromArgb(255, 33, 150, 243);
    private static readonly IBrush DefaultLowBrush = SolidBrushCache.GetSolidBrush(DefaultLowColor, 1);
    private static readonly IBrush DefaultHighBrush = SolidBrushCache.GetSolidBrush(DefaultHighColor, 1);

    /// <summary>
    /// Defines the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<TableChart, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="RowLabelPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> RowLabelPathProperty =
        AvaloniaProperty.Register<TableChart, string?>(nameof(RowLabelPath));

    /// <summary>
    /// Defines the <see cref="Columns"/> property.
    /// </summary>
    public static readonly StyledProperty<IList<TableChartColumn>?> ColumnsProperty =
        AvaloniaProperty.Register<TableChart, IList<TableChartColumn>?>(nameof(Columns));

    /// <summary>
    /// Defines the <see cref="RowHeight"/> property.
    /// </summary>
    public static readonly StyledProperty<double> RowHeightProperty =
        AvaloniaProperty.Register<TableChart, double>(nameof(RowHeight), 40);

    /// <summary>
    /// Defines the <see cref="ColumnWidth"/> property.
    /// </summary>
    public static readonly StyledProperty<double> ColumnWidthProperty =
        AvaloniaProperty.Register<TableChart, double>(nameof(ColumnWidth), 80);

    /// <summary>
    /// Defines the <see cref="RowLabelWidth"/> property.
    /// </summary>
    public static readonly StyledProperty<double> RowLabelWidthProperty =
        AvaloniaProperty.Register<TableChart, double>(nameof(RowLabelWidth), 100);

    /// <summary>
    /// Defines the <see cref="HeaderHeight"/> property.
    /// </summary>
    public static readonly StyledProperty<double> HeaderHeightProperty =
        AvaloniaProperty.Register<TableChart, double>(nameof(HeaderHeight), 50);

    /// <summary>
    /// Defines the <see cref="ShowGridLines"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowGridLinesProperty =
        AvaloniaProperty.Register<TableChart, bool>(nameof(ShowGridLines), true);

    /// <summary>
    /// Defines the <see cref="CellPadding"/> property.
    /// </summary>
    public static readonly StyledProperty<double> CellPaddingProperty =
        AvaloniaProperty.Register<TableChart, double>(nameof(CellPadding), 5);

    /// <summary>
    /// Defines the <see cref="LabelFontSize"/> property.
    /// </summary>
    public static readonly StyledProperty<double> LabelFontSizeProperty =
        AvaloniaProperty.Register<TableChart, double>(nameof(LabelFontSize), 12);

    /// <summary>
    /// Counts how many times each column occurs in the attached Columns list, so a column listed
    /// twice is subscribed once and stays subscribed until its last occurrence is removed (count 2
    /// drops to 1 on the first removal, and the handler stays).
    /// </summary>
    private readonly Dictionary<TableChartColumn, int> _columnReferenceCounts = new();

    static TableChart()
    {
        // AffectsRender makes a change to any of these properties invalidate the visual.
        AffectsRender<TableChart>(ItemsSourceProperty, RowLabelPathProperty, ColumnsProperty,
            RowHeightProperty, ColumnWidthProperty, RowLabelWidthProperty, HeaderHeightProperty,
            ShowGridLinesProperty, CellPaddingProperty, LabelFontSizeProperty);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableChart"/> class.
    /// </summary>
    public TableChart()
    {
        // AvaloniaList raises collection-changed events, so adding or removing columns in place
        // triggers a re-measure and redraw.
        Columns = new AvaloniaList<TableChartColumn>();
    }

    /// <inheritdoc />
    protected override AutomationPeer OnCreateAutomationPeer()
    {
        return new TableChartAutomationPeer(this);
    }

    /// <summary>
    /// Gets or sets the data items to display.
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
    /// Gets or sets the column definitions.
    /// </summary>
    public IList<TableChartColumn>? Columns
    {
        get => GetValue(ColumnsProperty);
        // A list that does not raise collection-changed events is copied into an AvaloniaList, so
        // the stored list may be a different instance and later edits to the caller's list are not
        // seen; values set directly on ColumnsProperty, such as through bindings or styles, skip
        // this step.
        set => SetValue(ColumnsProperty, NormalizeColumns(value));
    }

    /// <summary>
    /// Gets or sets the height of each row.
    /// </summary>
    public double RowHeight
    {
        get => GetValue(RowHeightProperty);
        set => SetValue(RowHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets the width of each column.
    /// </summary>
    public double ColumnWidth
    {
        get => GetValue(ColumnWidthProperty);
        set => SetValue(ColumnWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the width of the row label column.
    /// </summary>
    public double RowLabelWidth
    {
        get => GetValue(RowLabelWidthProperty);
        set => SetValue(RowLabelWidthProperty, value);
    }

    /// <summary>
    /// Gets or sets the height of the header row.
    /// </summary>
    public double HeaderHeight
    {
        get => GetValue(HeaderHeightProperty);
        set => SetValue(HeaderHeightProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show grid lines.
    /// </summary>
    public bool ShowGridLines
    {
        get => GetValue(ShowGridLinesProperty);
        set => SetValue(ShowGridLinesProperty, value);
    }

    /// <summary>
    /// Gets or sets cell padding.
    /// </summary>
    public double CellPadding
    {
        get => GetValue(CellPaddingProperty);
        set => SetValue(CellPaddingProperty, value);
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
            // Moves the collection-changed handler from the previous items source to the new one
            // before the redraw.
            UpdateCollectionChangedSubscription(change.OldValue, change.NewValue, OnItemsSourceCollectionChanged);

            ReplayAnimation();
            InvalidateVisual();
        }
        else if (change.Property == ColumnsProperty)
        {
            // Drops the per-column handlers of the old list and adds them for the new list along
            // with its collection-changed handler.
            UpdateColumns(change.OldValue as IList<TableChartColumn>, change.NewValue as IList<TableChartColumn>);
            InvalidateVisual();
        }
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsAttached()
    {
        base.OnLiveCollectionSubscriptionsAttached();

        // Passing null as the old value re-creates the subscriptions from the current property
        // values, because detaching removed them.
        UpdateCollectionChangedSubscription(null, ItemsSource, OnItemsSourceCollectionChanged);
        UpdateColumns(null, Columns);

        ReplayAnimation();
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <inheritdoc />
    protected override void OnLiveCollectionSubscriptionsDetached()
    {
        // Tears down in the reverse order of attaching, and only then calls the base class.
        UpdateColumns(Columns, null);
        UpdateCollectionChangedSubscription(ItemsSource, null, OnItemsSourceCollectionChanged);

        base.OnLiveCollectionSubscriptionsDetached();
    }

    private void OnItemsSourceCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Any change to the items, including a reset, restarts the animation and re-measures.
        ReplayAnimation();
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <summary>
    /// Old columns are always detached, and DetachColumn ignores columns it never counted; new
    /// columns are attached only while live subscriptions are attached, so a detached chart holds
    /// no handlers on its columns.
    /// </summary>
    private void UpdateColumns(IList<TableChartColumn>? oldColumns, IList<TableChartColumn>? newColumns)
    {
        UpdateCollectionChangedSubscription(oldColumns, newColumns, OnColumnsCollectionChanged);

        if (oldColumns != null)
        {
            foreach (var column in oldColumns)
            {
                DetachColumn(column);
            }
        }

        if (newColumns == null || !AreLiveCollectionSubscriptionsAttached)
        {
            return;
        }

        foreach (var column in newColumns)
        {
            AttachColumn(column);
        }
    }

    private void OnColumnsCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Reset events carry no old items, so every column subscription is dropped and rebuilt
        // from the current Columns list.
        if (e.Action == NotifyCollectionChangedAction.Reset)
        {
            ClearColumnReferences();

            if (Columns != null)
            {
                foreach (var column in Columns)
                {
                    AttachColumn(column);
                }
            }
        }
        else
        {
            // Handling removals before additions keeps Replace and Move balanced: a moved column
            // appears in both OldItems and NewItems, so its count goes down by one and back up,
            // and its handler stays attached.
            if (e.OldItems != null)
            {
                foreach (var column in e.OldItems.OfType<TableChartColumn>())
                {
                    DetachColumn(column);
                }
            }

            if (e.NewItems != null)
            {
                foreach (var column in e.NewItems.OfType<TableChartColumn>())
                {
                    AttachColumn(column);
                }
            }
        }

        InvalidateMeasure();
        InvalidateVisual();
    }

    private void AttachColumn(TableChartColumn column)
    {
        // Only the first attach subscribes; later attaches of the same column just raise the
        // count, so the handler runs once per change.
        if (_columnReferenceCounts.TryGetValue(column, out var referenceCount))
        {
            _columnReferenceCounts[column] = referenceCount + 1;
            return;
        }

        _columnReferenceCounts[column] = 1;
        column.PropertyChanged += OnColumnPropertyChanged;
    }

    private void DetachColumn(TableChartColumn column)
    {
        // A column that was never attached is ignored, so detaching an unknown or already-removed
        // column leaves the counts unchanged.
        if (!_columnReferenceCounts.TryGetValue(column, out var referenceCount))
        {
            return;
        }

        // The last reference removes both the count entry and the handler; any other count is just
        // lowered by one.
        if (referenceCount == 1)
        {
            _columnReferenceCounts.Remove(column);
            column.PropertyChanged -= OnColumnPropertyChanged;
            return;
        }

        _columnReferenceCounts[column] = referenceCount - 1;
    }

    private void ClearColumnReferences()
    {
        // Unsubscribes every counted column once, however high its count, then empties the table.
        foreach (var column in _columnReferenceCounts.Keys)
        {
            column.PropertyChanged -= OnColumnPropertyChanged;
        }

        _columnReferenceCounts.Clear();
    }

    private void OnColumnPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Any setting change on a column, such as its header, format or scale range, re-measures
        // and redraws the whole chart.
        InvalidateMeasure();
        InvalidateVisual();
    }

    /// <summary>
    /// Null and lists that already raise collection-changed events are passed through unchanged;
    /// any other list is copied.
    /// </summary>
    private static IList<TableChartColumn>? NormalizeColumns(IList<TableChartColumn>? columns)
    {
        if (columns == null || columns is INotifyCollectionChanged)
        {
            return columns;
        }

        return new AvaloniaList<TableChartColumn>(columns);
    }

    /// <inheritdoc />
    public override void Render(DrawingContext context)
    {
        // The diagnostics scope is disposed when Render returns, including on the early returns
        // below.
        using var averageFrameScope = BeginRenderDiagnosticsScope(context);
        RecordRenderSourceDataPoints(ItemsSource);
        base.Render(context);

        // A rectangle in local coordinates with its origin at 0,0 and the control's size.
        var themedBounds = new Rect(Bounds.Size);
        if (themedBounds.Width <= 0 || themedBounds.Height <= 0) return;

        DrawTitle(context, themedBounds);

        // Cleared before the early returns, so no hit regions from an earlier frame remain when
        // nothing is drawn.
        HitRegions.Clear();

        if (ItemsSource == null || Columns == null)
        {
            return;
        }

        // Gives indexed access and a fixed Count for the rest of the pass, whatever kind of
        // enumerable the source is.
        var items = ItemSnapshot.Create(ItemsSource);
        if (items.Count == 0 || Columns.Count == 0)
        {
            return;
        }

        var progress = AnimationProgress;
        var labelBrush = GetThemeAwareForeground();
        // During the animation the label brush fades in with progress; a brush that is not solid
        // is used as is.
        if (labelBrush is ISolidColorBrush solidLabel && progress < 1.0)
        {
            labelBrush = SolidBrushCache.GetBrushWithOpacity(solidLabel, progress);
        }

        var typeface = CachedTypeface;
        // The default grid line alpha grows with progress: at 0.5 it is 40 × 0.5 = 20, at 1.0 it
        // is 40.
        var gridLineBrush = GridLineBrush ?? SolidBrushCache.GetSolidBrush(Color.FromArgb((byte)(40 * progress), 128, 128, 128), 1);
        var gridLinePen = PenCache.GetPen(gridLineBrush, 1, null, PenLineCap.Flat, PenLineJoin.Miter);

        var plotBounds = GetPlotBoundsWithTitle(themedBounds);
        var plotWidth = Math.Max(0d, plotBounds.Width - 1);
        var plotHeight = Math.Max(0d, plotBounds.Height - 1);
        // Columns stretch to fill the plot but never shrink below ColumnWidth: plotWidth 500,
        // RowLabelWidth 100 and 4 columns give max(80, 100) = 100, while 10 columns give max(80,
        // 40) = 80 and the table runs past the right edge.
        var columnWidth = Math.Max(ColumnWidth, (plotWidth - RowLabelWidth) / Columns.Count);
        // Rows follow the same rule: plotHeight 450, HeaderHeight 50 and 5 items give max(40, 80)
        // = 80.
        var rowHeight = Math.Max(RowHeight, (plotHeight - HeaderHeight) / items.Count);
        // Both sizes can only be zero or negative when RowHeight or ColumnWidth is set that way
        // and the plot leaves no room.
        if (columnWidth <= 0 || rowHeight <= 0)
        {
            return;
        }

        var tableLeft = plotBounds.Left + RowLabelWidth;
        var tableTop = plotBounds.Top + HeaderHeight;

        // Limits drawing to rows that start inside the plot: with plot Top 0, Bottom 450,
        // HeaderHeight 50 and rowHeight 40, startRow is max(0, floor(-1.25)) = 0 and endRow is
        // min(count, ceil(10)) = 10, so only 10 rows are drawn even if there are more items.
        var startRow = Math.Max(0, (int)Math.Floor((plotBounds.Top - tableTop) / rowHeight));
        var endRow = Math.Min(items.Count, (int)Math.Ceiling((plotBounds.Bottom - tableTop) / rowHeight));

        // Turns a negative span into an empty one, so the row loop does not run.
        if (endRow < startRow)
        {
            endRow = startRow;
        }

        // Applies the same visible-range rule to columns, measured from the left edge of the
        // table.
        var startColumn = Math.Max(0, (int)Math.Floor((plotBounds.Left - tableLeft) / columnWidth));
        var endColumn = Math.Min(Columns.Count, (int)Math.Ceiling((plotBounds.Right - tableLeft) / columnWidth));

        if (endColumn < startColumn)
        {
            endColumn = startColumn;
        }

        DrawColumnHeaders(context, plotBounds, tableLeft, columnWidth, labelBrush, typeface, startColumn, endColumn);

        HitRegions.Clear();

        // Hit regions are only collected when the chart is interactive, which saves the
        // allocations otherwise.
        var addHitRegions = IsInteractive();

        // Property readers are built once per item type and reused while consecutive items share
        // that type; they are rebuilt when the type changes, and only for the visible columns.
        Func<object?, string>? rowLabelReader = null;
        Func<object?, object?>?[] compiledColumnReaders = new Func<object?, object?>?[Columns.Count];
        Type? compiledItemType = null;

        for (int row = startRow; row < endRow; row++)
        {
            var item = items[row];
            // A null item leaves its row blank but keeps its slot, because y is computed from the
            // row index.
            if (item == null) continue;

            var itemType = item.GetType();
            if (compiledItemType != itemType)
            {
                compiledItemType = itemType;
                // A null RowLabelPath is passed as an empty path.
                rowLabelReader = PropertyAccessor.CreateGetter<string>(itemType, RowLabelPath ?? string.Empty);
                compiledColumnReaders = new Func<object?, object?>?[Columns.Count];

                for (int columnIndex = startColumn; columnIndex < endColumn; columnIndex++)
                {
                    compiledColumnReaders[columnIndex] = PropertyAccessor.CreateGetter<object>(itemType, Columns[columnIndex].ValuePath ?? string.Empty);
                }
            }

            var y = tableTop + row * rowHeight;

            // Row label
            var rowLabel = rowLabelReader != null ? rowLabelReader(item) : PropertyAccessor.GetPropertyValue<string>(item, RowLabelPath);
            // A missing or null label is drawn as empty text, and the hit-region text is then just
            // "Row: ".
            rowLabel ??= string.Empty;

            var rowLabelText = FormattedTextCache.GetFormattedText(rowLabel, LabelFontSize, labelBrush, typeface);
            var rowLabelRect = new Rect(plotBounds.Left, y, RowLabelWidth, rowHeight);
            // Labels are left-aligned with CellPadding and centered vertically in the row.
            context.DrawText(rowLabelText, new Point(plotBounds.Left + CellPadding, y + (rowHeight - rowLabelText.Height) / 2));

            if (addHitRegions)
            {
                // The row label region uses the chart as its source and carries a value of 0,
                // while cell regions use the column as their source.
                HitRegions.Add(new DataPointHitRegion(
                    rowLabelRect,
                    this,
                    row,
                    "Row: " + rowLabel,
                    0,
                    item));
            }

            // Cells
            for (int col = startColumn; col < endColumn; col++)
            {
                var column = Columns[col];
                var x = tableLeft + col * columnWidth;
                var cellRect = new Rect(x, y, columnWidth, rowHeight);

                object? value;
                // Without a compiled reader, the value is read by path on each call.
                var compiledReader = col < compiledColumnReaders.Length ? compiledColumnReaders[col] : null;
                if (compiledReader != null)
                {
                    // The context text names the column by header, else value path, else index,
                    // and null is the default value.
                    value = PropertyAccessor.InvokeOrDefault<object>(compiledReader, item,
                        "reading table column '" + (column.Header ?? column.ValuePath ?? col.ToString()) + "'", null);
                }
                else
                {
                    value = PropertyAccessor.GetPropertyValue<object>(item, column.ValuePath);
                }
                var text = FormatValue(value, column.Format);

                // Determine background color
                var cellBrush = labelBrush;
                // Only IConvertible values can be color scaled; a value that fails to convert,
                // such as the string "abc", becomes NaN and the cell gets no background.
                if (column.UseColorScale && value is IConvertible convertible)
                {
                    double doubleValue;
                    try
                    {
                        doubleValue = Convert.ToDouble(convertible);
                    }
                    catch
                    {
                        doubleValue = double.NaN;
                    }

                    if (!double.IsNaN(doubleValue))
                    {
                        var backgroundBrush = GetColorForValue(doubleValue, column.MinValue, column.MaxValue, column.LowBrush, column.HighBrush);
                        context.DrawRectangle(backgroundBrush, null, cellRect);
                        // Text over a colored background switches to a brush chosen for contrast
                        // with that background.
                        cellBrush = GetContrastBrush(backgroundBrush);
                    }
                }

                var cellText = FormattedTextCache.GetFormattedText(text, LabelFontSize, cellBrush, typeface);
                // Cell text is centered in both directions, unlike the row labels.
                var textX = x + (columnWidth - cellText.Width) / 2;
                var textY = y + (rowHeight - cellText.Height) / 2;
                context.DrawText(cellText, new Point(textX, textY));

                // Values that are not numeric, or that fail to convert, report 0 as the hit value.
                var hitValue = 0d;
                // Cells of a column without a ValuePath get no hit region, although their text is
                // still drawn.
                if (column.ValuePath != null)
                {
                    if (value is IConvertible valueConvertible)
                    {
                        try
                        {
                            hitValue = Convert.ToDouble(valueConvertible);
                        }
                        catch (FormatException) { }
                        catch (InvalidCastException) { }
                        catch (OverflowException) { }
                    }

                    if (addHitRegions)
                    {
                        HitRegions.Add(new DataPointHitRegion(
                            cellRect,
                            column,
                            row,
                            rowLabel + ": " + column.Header,
                            hitValue,
                            item));
                    }
                }

                // Draw cell border
                if (ShowGridLines)
                {
                    // Each cell draws its own full border, so borders shared by adjacent cells are
                    // drawn twice.
                    context.DrawRectangle(null, gridLinePen, cellRect);
                }
            }

            // Draw row lines
            if (ShowGridLines)
            {
                // The row label column has no cell borders, so only its top and bottom lines are
                // drawn for each row.
                context.DrawLine(gridLinePen, new Point(plotBounds.Left, y), new Point(tableLeft, y));
                context.DrawLine(gridLinePen, new Point(plotBounds.Left, y + rowHeight), new Point(tableLeft, y + rowHeight));
            }
        }
    }

    /// <summary>
    /// Wraps an IList or IReadOnlyList without copying it and buffers any other enumerable once;
    /// Count is captured when the snapshot is made, so the render loop sees a fixed length.
    /// </summary>
    private readonly struct ItemSnapshot
    {
        private readonly IList? _list;
        private readonly IReadOnlyList<object?>? _readOnlyList;

        private ItemSnapshot(IList list)
        {
            _list = list;
            _readOnlyList = null;
            Count = list.Count;
        }

        private ItemSnapshot(IReadOnlyList<object?> readOnlyList)
        {
            _list = null;
            _readOnlyList = readOnlyList;
            Count = readOnlyList.Count;
        }

        public int Count { get; }

        /// <summary>
        /// Exactly one of the two fields is set, depending on which constructor built the snapshot.
        /// </summary>
        public object? this[int index]
            => _list != null ? _list[index] : _readOnlyList![index];

        public static ItemSnapshot Create(IEnumerable items)
        {
            // IList is checked first, so a List<T> source goes through the IList path.
            if (items is IList list)
            {
                return new ItemSnapshot(list);
            }

            if (items is IReadOnlyList<object?> readOnlyList)
            {
                return new ItemSnapshot(readOnlyList);
            }

            var buffer = new List<object?>();
            foreach (var item in items)
            {
                buffer.Add(item);
            }

            // The cast selects the read-only constructor for the buffered copy.
            return new ItemSnapshot((IReadOnlyList<object?>)buffer);
        }
    }

    private void DrawColumnHeaders(DrawingContext context, Rect bounds, double tableLeft, double columnWidth,
        IBrush labelBrush, Typeface typeface, int startColumn, int endColumn)
    {
        if (Columns == null) return;

        for (int col = startColumn; col < endColumn; col++)
        {
            var column = Columns[col];
            var x = tableLeft + col * columnWidth;
            var headerText = FormattedTextCache.GetFormattedText(column.Header ?? string.Empty, LabelFontSize, labelBrush, typeface);
            var textX = x + (columnWidth - headerText.Width) / 2;
            var textY = bounds.Top + (HeaderHeight - headerText.Height) / 2;
            context.DrawText(headerText, new Point(textX, textY));
        }

        // Draw separator under header
        var linePen = PenCache.GetPen(GetThemeAwareForeground(), 1, null, PenLineCap.Flat, PenLineJoin.Miter);
        // This is an x coordinate, not a width: the separator runs from the left edge to the end
        // of all columns, including columns outside the visible range.
        var totalWidth = tableLeft + Columns.Count * columnWidth;
        context.DrawLine(linePen, new Point(bounds.Left, bounds.Top + HeaderHeight - 2),
            new Point(totalWidth, bounds.Top + HeaderHeight - 2));
    }

    /// <summary>
    /// A null value gives empty text; a format is applied only to IFormattable values with a
    /// non-empty format, using the current culture (in an English culture, 3.14159 with "N2" gives
    /// "3.14").
    /// </summary>
    private string FormatValue(object? value, string? format)
    {
        if (value == null) return "";

        if (!string.IsNullOrEmpty(format) && value is IFormattable formattable)
        {
            return formattable.ToString(format, CultureInfo.CurrentCulture);
        }

        return value.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Null brushes fall back to the defaults, and an empty or inverted range returns the low
    /// brush. The value is clamped to 0–1, and if either brush is not solid, the nearer end is
    /// picked at 0.5. Two solid brushes are blended per channel.
    /// </summary>
    private IBrush GetColorForValue(double value, double min, double max, IBrush? lowBrush, IBrush? highBrush)
    {
        var low = lowBrush ?? DefaultLowBrush;
        var high = highBrush ?? DefaultHighBrush;

        var range = max - min;
        if (range <= 0)
        {
            return low;
        }

        var normalized = Math.Clamp((value - min) / range, 0, 1);

        if (low is not ISolidColorBrush lowSolid || high is not ISolidColorBrush highSolid)
        {
            return normalized < 0.5 ? low : high;
        }

        var lowColor = SolidBrushCache.GetEffectiveColor(lowSolid, DefaultLowColor);
        var highColor = SolidBrushCache.GetEffectiveColor(highSolid, DefaultHighColor);

        // With the defaults, min 0, max 100 and value 50, normalized is 0.5 and R = 220 + (33 −
        // 220) × 0.5 = 126.5, truncated to 126; G becomes 192 and B becomes 249.
        var r = (byte)(lowColor.R + (highColor.R - lowColor.R) * normalized);
        var g = (byte)(lowColor.G + (highColor.G - lowColor.G) * normalized);
        var b = (byte)(lowColor.B + (highColor.B - lowColor.B) * normalized);
        var a = (byte)(lowColor.A + (highColor.A - lowColor.A) * normalized);

        return SolidBrushCache.GetSolidBrush(Color.FromArgb(a, r, g, b), 1);
    }
}
