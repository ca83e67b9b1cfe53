/*
 * Draws a waffle chart: a grid of equal square cells in which a share of the cells, Value divided
 * by MaxValue, is painted with the filled brush and the rest with the empty brush. Render lays out
 * the title, the grid, an optional percentage line and the legend. It then picks one of two
 * drawing paths. With a zero corner radius it reuses two cached StreamGeometry objects built by
 * UpdateGeometryCache. Any other radius draws one rounded rectangle per cell on every pass. The
 * legend shows a single swatch with Label, and its measure and draw overrides agree on the same
 * 12-pixel swatch plus 4-pixel gap layout.
 */
using System;
using System.Linq;
using Avalonia;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Media;

namespace Avalonia.Controls.Charts
{
    /// <summary>
    /// A waffle chart showing a grid of cells where a portion is filled.
    /// </summary>
    public class WaffleChart : ChartBase
    {
        /// <summary>
        /// Used for filled cells and the legend swatch whenever FilledBrush is null.
        /// </summary>
        private static readonly Color DefaultSeriesColor = Color.Parse("#2196F3");
        /// <summary>
        /// Used for unfilled cells whenever EmptyBrush is null.
        /// </summary>
        private static readonly Color DefaultBackgroundColor = Color.Parse("#E0E0E0");
        /// <summary>
        /// Holds every input that decides cell positions and the filled/empty split. Equal keys
        /// mean the cached geometries can be reused as they are. StartX and StartY are included, so
        /// moving or resizing the grid also forces a rebuild.
        /// </summary>
        private readonly record struct WaffleGeometryKey
        {
            public int Rows3 { get; init; }

            public int Columns2 { get; init; }

            public int FilledCells { get; init; }

            public double CellSize { get; init; }

            public double CellGap2 { get; init; }

            public double StartX { get; init; }

            public double StartY { get; init; }
        }

        /// <summary>
        /// Null until the first flat-corner render. It is compared against a freshly built key in
        /// UpdateGeometryCache.
        /// </summary>
        private WaffleGeometryKey? _cachedGeometryKey;
        /// <summary>
        /// Null when no cell is filled, so Render skips drawing it.
        /// </summary>
        private StreamGeometry? _filledCellsGeometry;
        /// <summary>
        /// Null when every cell is filled.
        /// </summary>
        private StreamGeometry? _backgroundCellsGeometry;
        /// <summary>
        /// Defines the <see cref="Value"/> property.
        /// </summary>
        public static readonly StyledProperty<double> ValueProperty =
            AvaloniaProperty.Register<WaffleChart, double>(nameof(Value), 0);

        /// <summary>
        /// Defines the <see cref="MaxValue"/> property.
        /// </summary>
        public static readonly StyledProperty<double> MaxValueProperty =
            AvaloniaProperty.Register<WaffleChart, double>(nameof(MaxValue), 100);

        /// <summary>
        /// Defines the <see cref="Rows"/> property.
        /// </summary>
        public static readonly StyledProperty<int> RowsProperty =
            AvaloniaProperty.Register<WaffleChart, int>(nameof(Rows), 10);

        /// <summary>
        /// Defines the <see cref="Columns"/> property.
        /// </summary>
        public static readonly StyledProperty<int> ColumnsProperty =
            AvaloniaProperty.Register<WaffleChart, int>(nameof(Columns), 10);

        /// <summary>
        /// Defines the <see cref="CellGap"/> property.
        /// </summary>
        public static readonly StyledProperty<double> CellGapProperty =
            AvaloniaProperty.Register<WaffleChart, double>(nameof(CellGap), 2);

        /// <summary>
        /// Defines the <see cref="CellCornerRadius"/> property.
        /// </summary>
        public static readonly StyledProperty<CornerRadius> CellCornerRadiusProperty =
            AvaloniaProperty.Register<WaffleChart, CornerRadius>(nameof(CellCornerRadius), new CornerRadius(2));

        /// <summary>
        /// Defines the <see cref="FilledBrush"/> property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> FilledBrushProperty =
            AvaloniaProperty.Register<WaffleChart, IBrush?>(nameof(FilledBrush));

        /// <summary>
        /// Defines the <see cref="EmptyBrush"/> property.
        /// </summary>
        public static readonly StyledProperty<IBrush?> EmptyBrushProperty =
            AvaloniaProperty.Register<WaffleChart, IBrush?>(nameof(EmptyBrush));

        /// <summary>
        /// Defines the <see cref="ShowPercentage"/> property.
        /// </summary>
        public static readonly StyledProperty<bool> ShowPercentageProperty =
            AvaloniaProperty.Register<WaffleChart, bool>(nameof(ShowPercentage), true);

        public static readonly StyledProperty<string?> LabelProperty =
    AvaloniaProperty.Register<WaffleChart, string?>(nameof(Label));

        static WaffleChart()
        {
            DisableLegendVisibilityToggling<WaffleChart>();

            // Any change to these properties invalidates the visual, so the next Render recomputes
            // the fill and revalidates the geometry cache.
            AffectsRender<WaffleChart>(
                ValueProperty,
                MaxValueProperty,
                RowsProperty,
                ColumnsProperty,
                CellGapProperty,
                CellCornerRadiusProperty,
                FilledBrushProperty,
                EmptyBrushProperty,
                ShowPercentageProperty,
                LabelProperty);
        }

        /// <inheritdoc />
        protected override AutomationPeer OnCreateAutomationPeer() =>
            new WaffleChartAutomationPeer(this);

        /// <summary>
        /// Gets or sets the current value.
        /// </summary>
        public double Value
        {
            get => GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the maximum value.
        /// </summary>
        public double MaxValue
        {
            get => GetValue(MaxValueProperty);
            set => SetValue(MaxValueProperty, value);
        }

        /// <summary>
        /// Gets or sets the number of rows.
        /// </summary>
        public int Rows
        {
            get => GetValue(RowsProperty);
            set => SetValue(RowsProperty, value);
        }

        /// <summary>
        /// Gets or sets the number of columns.
        /// </summary>
        public int Columns
        {
            get => GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// Gets or sets the gap between cells.
        /// </summary>
        public double CellGap
        {
            get => GetValue(CellGapProperty);
            set => SetValue(CellGapProperty, value);
        }

        /// <summary>
        /// Gets or sets the cell corner radius.
        /// </summary>
        public CornerRadius CellCornerRadius
        {
            get => GetValue(CellCornerRadiusProperty);
            set => SetValue(CellCornerRadiusProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush for filled cells.
        /// </summary>
        public IBrush? FilledBrush
        {
            get => GetValue(FilledBrushProperty);
            set => SetValue(FilledBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets the brush for empty cells.
        /// </summary>
        public IBrush? EmptyBrush
        {
            get => GetValue(EmptyBrushProperty);
            set => SetValue(EmptyBrushProperty, value);
        }

        /// <summary>
        /// Gets or sets whether to show the percentage label.
        /// </summary>
        public bool ShowPercentage
        {
            get => GetValue(ShowPercentageProperty);
            set => SetValue(ShowPercentageProperty, value);
        }

        public string? Label
        {
            get => GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }

        /// <inheritdoc />
        public override void Render(DrawingContext context)
        {
            using var diagnosticsScope = BeginRenderDiagnosticsScope(context);
            base.Render(context);

            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            // Vertical space reserved below the grid for the 24-point percentage text.
            var percentageHeight = ShowPercentage ? 40 : 0;

            // Draw title if present
            if (!string.IsNullOrEmpty(Title))
            {
                DrawTitle(context, bounds);
            }

            // A non-finite value or a MaxValue of zero or less gives no meaningful ratio. In that
            // case only the title is drawn, with no grid, percentage or legend.
            if (!double.IsFinite(Value) || !double.IsFinite(MaxValue) || MaxValue <= 0)
            {
                if (AreRenderDiagnosticsEnabled)
                {
                    RecordRenderedDataPoints(0);
                    RecordRenderGeometry((!string.IsNullOrEmpty(Title) ? 1 : 0));
                }

                return;
            }

            var plotBounds = GetPlotBoundsWithTitleAndLegend(bounds, out var legendBounds);

            // Insets the grid 10 pixels on each side of the plot area and also takes the
            // percentage strip off the bottom.
            var gridArea = new Rect(
                plotBounds.X + 10,
                plotBounds.Y + 10,
                System.Math.Max(0, plotBounds.Width - 20),
                System.Math.Max(0, plotBounds.Height - percentageHeight - 20));

            // When the insets leave no room for cells, the legend is still drawn before returning.
            if (gridArea.Width <= 0 || gridArea.Height <= 0)
            {
                if (legendBounds.Width > 0 && legendBounds.Height > 0)
                {
                    DrawLegendContent(context, legendBounds);
                }

                return;
            }

            // Rows and Columns below 1 are treated as 1, which keeps the cell count and the
            // cell-size divisions positive.
            var rows = System.Math.Max(1, Rows);
            var columns = System.Math.Max(1, Columns);
            // A negative, NaN or infinite gap becomes 0.
            var cellGap = double.IsFinite(CellGap) && CellGap > 0 ? CellGap : 0;

            var totalCells = rows * columns;

            // Ratio stays unclamped for the percentage label, so Value 150 with MaxValue 100 shows
            // "150%" while all cells fill. Only clampedRatio drives the cells.
            var ratio = Value / MaxValue;
            var clampedRatio = System.Math.Clamp(ratio, 0, 1);

            // While animation is enabled the fill scales with AnimationProgress, so the filled
            // count grows as the progress value grows.
            var displayedRatio = IsAnimationEnabled
                ? clampedRatio * AnimationProgress
                : clampedRatio;

            // Math.Round rounds halves to even. For example, 37 of 100 on a 10x10 grid gives 37
            // cells, while a product of 2.5 gives 2. The outer clamp keeps the count within
            // 0..totalCells.
            var filledCells = System.Math.Clamp((int)System.Math.Round(displayedRatio * totalCells), 0, totalCells);

            // Space for the gaps is removed before dividing, and the smaller of width and height
            // is used so cells stay square. For example, a 300x200 area with a 10x10 grid and gap
            // 2 gives a cell width of (300-18)/10 = 28.2 and a cell height of (200-18)/10 = 18.2,
            // so the cell size is 18.2.
            var cellWidth = (gridArea.Width - (columns - 1) * cellGap) / columns;
            var cellHeight = (gridArea.Height - (rows - 1) * cellGap) / rows;
            var cellSize = System.Math.Min(cellWidth, cellHeight);

            // Guards against a size that is zero or negative when gaps alone exceed the area. This
            // return also skips the percentage, legend and diagnostics.
            if (!double.IsFinite(cellSize) || cellSize <= 0)
            {
                return;
            }

            // Center the waffle grid
            var gridWidth = cellSize * columns + cellGap * (columns - 1);
            var gridHeight = cellSize * rows + cellGap * (rows - 1);
            // Centers any leftover space on the looser axis. In the 300x200 example the grid is
            // 18.2*10 + 2*9 = 200 wide, so startX = Left + 50 and startY = Top.
            var startX = gridArea.Left + (gridArea.Width - gridWidth) / 2;
            var startY = gridArea.Top + (gridArea.Height - gridHeight) / 2;

            var filledBrush = FilledBrush ?? SolidBrushCache.GetSolidBrush(DefaultSeriesColor, 1);
            var emptyBrush = EmptyBrush ?? SolidBrushCache.GetSolidBrush(DefaultBackgroundColor, 1);

            var cornerRadius = CellCornerRadius;
            // A zero corner radius takes the cached-geometry path, which draws all cells in two
            // calls. A rounded radius falls through to drawing each cell separately.
            if (cornerRadius == default)
            {
                UpdateGeometryCache(
                    rows,
                    columns,
                    filledCells,
                    cellSize,
                    cellGap,
                    startX,
                    startY);

                if (_filledCellsGeometry is not null)
                {
                    context.DrawGeometry(filledBrush, null, _filledCellsGeometry);
                }

                if (_backgroundCellsGeometry is not null)
                {
                    context.DrawGeometry(emptyBrush, null, _backgroundCellsGeometry);
                }
            }
            else
            {
                var cellIndex = 0;
                // Starting j at rows-1 makes the first row visited the top one, since y uses
                // rows-1-j. Cells therefore fill left to right and then top to bottom. 37 filled
                // cells on a 10x10 grid cover three full rows plus 7 cells of the fourth. This
                // matches the order used in UpdateGeometryCache.
                for (var j = rows - 1; j >= 0; j--)
                {
                    for (var i = 0; i < columns; i++)
                    {
                        var x = startX + i * (cellSize + cellGap);
                        var y = startY + (rows - 1 - j) * (cellSize + cellGap);
                        var cellRect = new Rect(x, y, cellSize, cellSize);

                        var brush = cellIndex < filledCells ? filledBrush : emptyBrush;
                        context.DrawRectangle(brush, null, new RoundedRect(cellRect, CellCornerRadius));

                        cellIndex++;
                    }
                }
            }

            // Draw percentage label
            if (ShowPercentage)
            {
                // Formatted with F0, so the text shows a whole-number percentage.
                var percentageText = FormattedTextCache.GetFormattedText($"{ratio * 100:F0}%", 24, GetEffectiveLabelForeground(), CachedBoldTypeface);
                // Centered horizontally across the whole control, 10 pixels below the grid area,
                // inside the reserved 40-pixel strip.
                context.DrawText(percentageText, new Point((bounds.Width - percentageText.Width) / 2, gridArea.Bottom + 10));
            }

            if (legendBounds.Width > 0 && legendBounds.Height > 0)
            {
                DrawLegendContent(context, legendBounds);
            }

            if (AreRenderDiagnosticsEnabled)
            {
                RecordRenderedDataPoints(totalCells);
                // Counts one geometry per cell, plus one each for the percentage text and the
                // title when they are shown.
                RecordRenderGeometry(totalCells + (ShowPercentage ? 1 : 0) + (!string.IsNullOrEmpty(Title) ? 1 : 0));
            }
        }

        /// <summary>
        /// Draws the title.
        /// </summary>
        protected override void DrawTitle(DrawingContext context, Rect bounds)
        {
            // Only called from Render after Title has been checked to be non-empty, which is what
            // the null-forgiving operator relies on.
            var titleText = FormattedTextCache.GetFormattedText(Title!, 16, GetEffectiveLabelForeground(), CachedBoldTypeface);
            context.DrawText(titleText, new Point((bounds.Width - titleText.Width) / 2, 5));
        }

        /// <summary>
        /// Rebuilds the filled and empty geometries only when the key differs from the last one, so
        /// repeated renders with the same layout and fill reuse the existing StreamGeometry
        /// objects.
        /// </summary>
        private void UpdateGeometryCache(
            int rows,
            int columns,
            int filledCells,
            double cellSize,
            double cellGap,
            double startX,
            double startY)
        {
            var key = new WaffleGeometryKey
            {
                Rows3 = rows,
                Columns2 = columns,
                FilledCells = filledCells,
                CellSize = cellSize,
                CellGap2 = cellGap,
                StartX = startX,
                StartY = startY
            };

            // Record struct equality compares all seven members, including the exact double
            // positions and size.
            if (_cachedGeometryKey is { } existingKey && existingKey.Equals(key))
            {
                return;
            }

            _cachedGeometryKey = key;

            var filledGeometry = new StreamGeometry();
            var emptyGeometry = new StreamGeometry();

            var totalCells = rows * columns;
            var emittedCells = 0;

            // Both geometry contexts must be disposed before the geometries are drawn, so the
            // using blocks close each figure set once all cells have been appended.
            using (var filledContext = filledGeometry.Open())
            using (var emptyContext = emptyGeometry.Open())
            {
                for (var j = rows - 1; j >= 0; j--)
                {
                    for (var i = 0; i < columns; i++)
                    {
                        var x = startX + i * (cellSize + cellGap);
                        var y = startY + (rows - 1 - j) * (cellSize + cellGap);
                        var rect = new Rect(x, y, cellSize, cellSize);

                        // The first filledCells cells in the top-to-bottom, left-to-right order go
                        // to the filled geometry, and the rest go to the empty one.
                        WaffleChart.AppendCell(emittedCells < filledCells ? filledContext : emptyContext, rect);

                        emittedCells++;
                    }
                }
            }

            // A geometry that received no cells is stored as null instead, which Render treats as
            // nothing to draw.
            _filledCellsGeometry = filledCells > 0 ? filledGeometry : null;
            _backgroundCellsGeometry = filledCells < totalCells ? emptyGeometry : null;
        }

        /// <summary>
        /// Passes the cell's corners clockwise from top-left as one four-point figure. The corners
        /// are square, which is why this path is used only when the corner radius is zero.
        /// </summary>
        private static void AppendCell(StreamGeometryContext geometryContext, Rect rect)
        {
            var topLeft = new Point(rect.Left, rect.Top);
            var topRight = new Point(rect.Right, rect.Top);
            var bottomRight = new Point(rect.Right, rect.Bottom);
            var bottomLeft = new Point(rect.Left, rect.Bottom);

            CartesianChart.AppendQuadFigure(geometryContext, topLeft, topRight, bottomRight, bottomLeft);
        }

        protected override Size MeasureLegendContent(Size availableSize)
        {
            // An empty Label yields a zero size, and DrawLegendContent then draws nothing.
            if (string.IsNullOrEmpty(Label))
            {
                return default;
            }

            var labelText = FormattedTextCache.GetFormattedText(Label, 11, GetEffectiveLabelForeground(), CachedTypeface);
            // Width is the 12-pixel swatch, a 4-pixel gap and the text. Height is at least the
            // swatch height.
            return new Size(16 + labelText.Width, System.Math.Max(12, labelText.Height));
        }

        protected override void DrawLegendContent(DrawingContext context, Rect legendBounds)
        {
            if (string.IsNullOrEmpty(Label))
            {
                return;
            }

            var labelText = FormattedTextCache.GetFormattedText(Label, 11, GetEffectiveLabelForeground(), CachedTypeface);
            var swatchBrush = FilledBrush ?? SolidBrushCache.GetSolidBrush(DefaultSeriesColor, 1);
            // Vertically centers the swatch in the legend bounds, pinned to the top when the
            // bounds are shorter than 12 pixels. The text below is centered the same way.
            var swatchY = legendBounds.Y + System.Math.Max(0, (legendBounds.Height - 12) / 2);
            var swatchRect = new Rect(legendBounds.X, swatchY, 12, 12);
            context.DrawRectangle(swatchBrush, null, swatchRect, 2, 2);
            context.DrawText(labelText, new Point(legendBounds.X + 16, legendBounds.Y + System.Math.Max(0, (legendBounds.Height - labelText.Height) / 2)));
        }
    }
}
