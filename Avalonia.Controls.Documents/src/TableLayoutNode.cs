/*
 * Lays out and paints a table inside a document. Measuring gives every cell a grid slot, sizes the
 * columns from the table's column definitions or from an inferred count, measures the row groups
 * at that width, and then grows rows that a row-spanning cell does not fit into. The placements,
 * row count and offset arrays computed during measure are kept in fields that arrange and render
 * read later, so MeasureContent must run first. ArrangeInto reports the table to a line-arrange
 * context as vertical runs that keep each row span whole. Render rebuilds a cell grid from the
 * arranged bounds to draw backgrounds and pixel-snapped, collapsed borders.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.VisualTree;

internal partial class TableLayoutNode : StackLayoutNode
{
    /// <summary>
    /// Maps each cell to its grid slot. It is null until the first MeasureContent, so before then
    /// TryGetCellPlacement and GetContinuedRows treat the table as having no placements.
    /// </summary>
    private Dictionary<TableCell, CellPlacement>? _cellPlacements;
    /// <summary>
    /// Number of grid rows counted by ComputeCellPlacements during measure; it sizes the cell grid
    /// and the per-row flag arrays.
    /// </summary>
    private int _rowCount;

    public Table Table { get; }

    public TableLayoutNode(Table table) : base(table)
    {
        this.Table = table;
    }

    /// <summary>
    /// Backing store for ColumnWidths; it is empty before the first measure, and Render then draws
    /// no borders.
    /// </summary>
    private double[] _columnWidths = Array.Empty<double>();

    /// <summary>
    /// Snapped width of each grid column from the last measure; its length is the column count used
    /// by BuildCellGrid and Render.
    /// </summary>
    public double[] ColumnWidths
    {
        get => _columnWidths;
        private set => _columnWidths = value;
    }
    /// <summary>
    /// Prefix sums of ColumnWidths, starting at 0, with one more entry than there are columns; they
    /// are relative to the grid's left edge.
    /// </summary>
    internal double[] ColumnOffsets { get; private set; } = Array.Empty<double>();
    /// <summary>
    /// Row top positions from the last measure plus a final entry for the bottom, relative to the
    /// first row; GetRowsHeight reads spans from it.
    /// </summary>
    internal double[] RowOffsets { get; private set; } = Array.Empty<double>();

    /// <summary>
    /// Grid slot of one cell: the top-left row and column and the number of rows and columns it
    /// covers. ComputeCellPlacements always makes both spans at least 1. Equality compares all four
    /// numbers.
    /// </summary>
    internal readonly struct CellPlacement(int column, int columnSpan, int row, int rowSpan) : IEquatable<CellPlacement>
    {
        public int Column { get; init; } = column;
        public int ColumnSpan { get; init; } = columnSpan;
        public int Row { get; init; } = row;
        public int RowSpan { get; init; } = rowSpan;
        /// <summary>
        /// Produces text such as "CellPlacement { Column = 1, ColumnSpan = 2, Row = 0, RowSpan = 1
        /// }".
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CellPlacement");
            sb.Append(" { ");
            if (PrintMembers(sb))
                sb.Append(' ');
            sb.Append('}');
            return sb.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Column = ");
            builder.Append(value: Column.ToString());
            builder.Append(", ColumnSpan = ");
            builder.Append(value: ColumnSpan.ToString());
            builder.Append(", Row = ");
            builder.Append(value: Row.ToString());
            builder.Append(", RowSpan = ");
            builder.Append(value: RowSpan.ToString());
            return true;
        }
        public static bool operator !=(CellPlacement left, CellPlacement right)
        {
            return !left.Equals(other: right);
        }
        public static bool operator ==(CellPlacement left, CellPlacement right)
        {
            return left.Equals(other: right);
        }

        /// <summary>
        /// Mixes the four values in declaration order, the same fields that Equals compares.
        /// </summary>
        public override int GetHashCode()
        {
            return (((EqualityComparer<int>.Default.GetHashCode(Column) * -1521134295) + EqualityComparer<int>.Default.GetHashCode(ColumnSpan)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(Row)) * -1521134295 + EqualityComparer<int>.Default.GetHashCode(RowSpan);
        }
        public override bool Equals(object? obj)
        {
            return obj is CellPlacement other && Equals(other: other);
        }

        public bool Equals(CellPlacement other)
        {
            return EqualityComparer<int>.Default.Equals(x: Column, y: other.Column) && EqualityComparer<int>.Default.Equals(x: ColumnSpan, y: other.ColumnSpan) && EqualityComparer<int>.Default.Equals(x: Row, y: other.Row) && EqualityComparer<int>.Default.Equals(x: RowSpan, y: other.RowSpan);
        }

        public void Deconstruct(out int Column, out int ColumnSpan, out int Row, out int RowSpan)
        {
            Column = this.Column;
            ColumnSpan = this.ColumnSpan;
            Row = this.Row;
            RowSpan = this.RowSpan;
        }
    }

    /// <summary>
    /// Looks up a cell's slot from the last measure. It returns false with a default placement for
    /// a cell not in the map, or when no measure has run yet.
    /// </summary>
    internal bool TryGetCellPlacement(TableCell cell, out CellPlacement placement)
    {
        if (_cellPlacements != null && _cellPlacements.TryGetValue(key: cell, out placement))
            return true;
        placement = default(CellPlacement);
        return false;
    }

    /// <summary>
    /// Height covered by rows row through row+rowSpan-1, read from RowOffsets. A span below 1
    /// counts as 1 and both indexes are clamped into the array, so an out-of-range start gives 0.
    /// With offsets [0, 20, 50, 80], row 1 with span 2 gives 80 - 20 = 60.
    /// </summary>
    internal double GetRowsHeight(int row, int rowSpan)
    {
        double[] rowEdges = RowOffsets;
        if (rowEdges.Length == 0)
            return 0;
        int from = System.Math.Clamp(value: row, min: 0, max: rowEdges.Length - 1);
        int to = System.Math.Clamp(value: row + System.Math.Max(val1: 1, val2: rowSpan), min: from, max: rowEdges.Length - 1);
        return rowEdges[to] - rowEdges[from];
    }

    /// <summary>
    /// Supplies the row groups as this node's elements; the layout and paint code here skips any
    /// child node that is not a ContainerNode.
    /// </summary>
    protected override IEnumerable<RichTextElement> GetEnumerable()
    {
        return Table.RowGroups;
    }

    /// <summary>
    /// Reports the table to the context as vertical runs. Each run is pushed under the index of the
    /// row group it starts in, together with the index of its first row within that group. A row
    /// covered by a span that began in an earlier row joins the open run, so a row-spanning cell
    /// never splits across items. An empty table, or one whose groups hold no rows, becomes a
    /// single item of the full desired height.
    /// </summary>
    internal override void ArrangeInto(LineArrangeContext context, double top)
    {
        var collector = context;
        var rowGroups = ChildNodes;
        if (rowGroups.Count == 0)
            { collector.AddItem(top, top + DesiredSize.Height, 0, default(LineAlignmentMode?)); return; }
        // Flags, by global row index, the rows that continue a span from an earlier row; they are
        // read below through the running gap counter.
        bool[] gapPruned = GetContinuedRows();
        double y = top + ContentOffsetTop;
        int gap = 0;
        bool open = false;
        double runTop = 0;
        double runBottom = 0;
        int runGroup = 0;
        int runRow = 0;
        var runRows = new List<DocumentNode>();
        for (int groupIndex = 0; groupIndex < rowGroups.Count; groupIndex++)
        {
            DocumentNode group = rowGroups[index: groupIndex];
            if (group is ContainerNode container && container.ChildNodes.Count > 0)
            {
                // Row tops start inside the group by its content offset, and each row stacks on
                // the previous row's desired height.
                double rowY = y + group.ContentOffsetTop;
                IReadOnlyList<DocumentNode> rows = container.ChildNodes;
                for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                {
                    DocumentNode row = rows[index: rowIndex];
                    double rowBottom = rowY + row.DesiredSize.Height;
                    // Example: with rows 0 to 3 and one cell at row 1 spanning 3, rows 2 and 3 are
                    // flagged, giving runs {0} and {1, 2, 3}. The length check stops the counter
                    // from reading past the flags array. Because open is not reset per group, a
                    // run can carry on into the next row group.
                    if (open && gap < gapPruned.Length && gapPruned[gap])
                        { runBottom = rowBottom; }
                    else
                    {
                        FlushRun();
                        open = true;
                        runTop = rowY;
                        runBottom = rowBottom;
                        runGroup = groupIndex;
                        runRow = rowIndex;
                    }

                    // Every row of the run is kept so that FlushRun can scan it for footnote
                    // references after the run's item is added.
                    runRows.Add(item: rows[index: rowIndex]);
                    rowY = rowBottom;
                    gap++;
                }
            }

            // Advances by the whole group height, so a group that is not a container or has no
            // rows still moves later groups down.
            y += group.DesiredSize.Height;
        }

        // No row was found, so the whole table is one item, the same as for an empty table.
        if (!open)
            { collector.AddItem(top, top + DesiredSize.Height, 0, default(LineAlignmentMode?)); return; }
        FlushRun();

        // Emits the open run as one item scoped to its starting group, reports the footnotes found
        // in its rows, and closes the run. It does nothing while no run is open, which covers the
        // call made for the very first row.
        void FlushRun()
        {
            if (!open)
                return;

            collector.PushScope(runGroup);
            collector.AddItem(runTop, runBottom, runRow, default(LineAlignmentMode?));
            collector.PopScope();
            foreach (DocumentNode runNode in runRows)
                CollectFootnotes(runNode, collector);
            runRows.Clear();
            open = false;
        }
    }

    /// <summary>
    /// Walks the row's text tree depth first in document order. An explicit stack is used, with
    /// children pushed in reverse so the leftmost child pops first. Each footnote reference found
    /// ends a segment in the context with that note's id, and its own children are not searched. A
    /// row with no text node reference reports nothing.
    /// </summary>
    private static void CollectFootnotes(DocumentNode row, LineArrangeContext context)
    {
        var root = row.TextNodeReference;
        if (root == null)
            return;
        var stack = new Stack<TextNode>();
        for (int i = root.Children.Count - 1; i >= 0; i--)
            stack.Push(item: root.Children[i]);
        while (stack.Count > 0)
        {
            TextNode node = stack.Pop();
            if (node.Kind == Avalonia.Controls.Documents.TextModel.TextDocumentNodeKind.FootnoteReference)
                context.AddSegmentEnd(DocumentNode.GetNoteId(node));
            else
                for (int i = node.Children.Count - 1; i >= 0; i--)
                    stack.Push(item: node.Children[i]);
        }
    }
    /// <summary>
    /// Builds one flag per grid row and sets it for every row after the first of a multi-row span;
    /// spans reaching past the last row are clipped. It returns all false before the first measure.
    /// The local named columns holds the row count.
    /// </summary>
    private bool[] GetContinuedRows()
    {
        int columns = _rowCount;
        bool[] gapPruned = new bool[columns];
        if (_cellPlacements == null)
            return gapPruned;
        foreach (CellPlacement placement in _cellPlacements.Values)
        {
            int right = System.Math.Min(val1: columns, val2: placement.Row + placement.RowSpan);
            for (int c = placement.Row + 1; c < right; c++)
                gapPruned[c] = true;
        }

        return gapPruned;
    }

    /// <summary>
    /// Keeps the background from stretching to the available width; the table is only as wide as
    /// its columns.
    /// </summary>
    protected override bool StretchBackgroundToAvailableWidth => false;
    /// <summary>
    /// Recomputed on every read, because it runs ComputeCellPlacements afresh instead of using the
    /// cached map.
    /// </summary>
    protected override Thickness LayoutBorderThickness => ComputeLayoutBorderThickness();

    /// <summary>
    /// Makes each outer side as thick as the thicker of the table's own border and the matching
    /// border of any cell touching that side. For example, a table left of 1 and a column-0 cell
    /// with a left of 3 give a left of 3. A table with no cells keeps its own thickness. Here
    /// columns receives the grid row count, so the bottom test picks cells whose span ends on the
    /// last row.
    /// </summary>
    private Thickness ComputeLayoutBorderThickness()
    {
        Thickness own = Table.BorderThickness;
        var cells = ComputeCellPlacements(out int columns);
        if (cells.Count == 0)
            return own;
        // The grid's right edge is the furthest column end among all cells, since rows may hold
        // different numbers of cells.
        int gridRight = 0;
        foreach (CellPlacement p in cells.Values)
            gridRight = System.Math.Max(val1: gridRight, val2: p.Column + p.ColumnSpan);

        double border = own.Left;
        double top = own.Top;
        double right = own.Right;
        double bottom = own.Bottom;
        foreach (KeyValuePair<TableCell, CellPlacement> pair in cells)
        {
            Thickness reach = pair.Key.BorderThickness;
            CellPlacement placement = pair.Value;
            if (placement.Column == 0)
                border = System.Math.Max(val1: border, val2: reach.Left);
            if (placement.Row == 0)
                top = System.Math.Max(val1: top, val2: reach.Top);
            if (placement.Column + placement.ColumnSpan == gridRight)
                right = System.Math.Max(val1: right, val2: reach.Right);
            if (placement.Row + placement.RowSpan == columns)
                bottom = System.Math.Max(val1: bottom, val2: reach.Bottom);
        }

        return new Thickness(left: border, top: top, right: right, bottom: bottom);
    }

    /// <summary>
    /// Paints in this order: the table background, then group, row and cell backgrounds, then
    /// collapsed borders. Each border between two cells takes the thicker side, snapped to device
    /// pixels. Horizontal borders are drawn before vertical ones, and each line is lengthened over
    /// the crossing borders at its ends so corners fill in. Where a vertical gap separates two
    /// rows, the boundary gets separate closing and opening edges, and backgrounds are split around
    /// the gap.
    /// </summary>
    public override void Render(DrawingContext context)
    {
        // rowEdges and rowEdgesBottom hold each row's arranged top and bottom in this node's
        // coordinates; columnEdges holds the column boundaries.
        var boxes = BuildCellGrid(out var backgrounds, out double[] rowEdges, out double[] rowEdgesBottom, out double[] columnEdges);
        int rows = boxes.Length;
        // Marks boundary r when row r starts more than half a unit below where row r-1 ended;
        // boundaries 0 and rows stay false.
        bool[] gapPruned = new bool[rows + 1];
        for (int r = 1; r < rows; r++)
            gapPruned[r] = rowEdges[r] - rowEdgesBottom[r - 1] > 0.5;

        var node = Element;
        if (node is { Background: { } elementBackground } && BackgroundSize is var bg)
        {
            // With no rows, the table background fills the whole background size in one rectangle.
            if (rows == 0)
                context.DrawRectangle(brush: elementBackground, pen: null,
                    rect: new Rect(x: 0, y: 0, width: bg.Width, height: bg.Height));
            else
            {
                // Draws the table background once per run of touching rows, so gaps stay
                // unpainted. Example: three rows with a gap before row 2 give one rectangle from 0
                // to the bottom of row 1, and another from the top of row 2 to the background
                // height.
                int runStart = 0;
                for (int r = 1; r <= rows; r++)
                    if (r >= rows || gapPruned[r])
                    {
                        double top = runStart == 0 ? 0 : rowEdges[runStart];
                        double bottom = r == rows ? bg.Height : rowEdgesBottom[r - 1];
                        context.DrawRectangle(brush: elementBackground, pen: null,
                            rect: new Rect(x: 0, y: top, width: bg.Width, height: System.Math.Max(val1: 0, val2: bottom - top)));
                        runStart = r;
                    }
            }
        }
        // BuildCellGrid returns group, row and cell backgrounds in that order, so cells paint over
        // rows and rows paint over groups.
        foreach (var (brush, rect) in backgrounds)
            context.DrawRectangle(brush: brush, pen: null, rect: rect);

        // Without rows or columns there is no grid to draw borders for; the backgrounds are
        // already painted.
        int columns = ColumnWidths.Length;
        if (rows == 0 || columns == 0)
            return;

        double inside = Table.InsideBorderThickness;
        var insideBrush = GetSolidColor(Table.InsideBorderBrush);
        var outerThickness = Table.BorderThickness;
        var outerBrush = GetSolidColor(Table.BorderBrush);
        // Device scale used to snap borders; a missing presentation source or a non-positive value
        // falls back to 1.
        double scale = VisualRoot?.GetPresentationSource()?.RenderScaling ?? 1;
        if (scale <= 0)
            scale = 1;

        // horizontal holds one edge per row boundary and column. converge and diverge are
        // allocated only at gap boundaries, holding the edge that closes the row above and the
        // edge that opens the row below. A null entry means nothing is drawn there.
        System.Nullable<GridEdge>[][] horizontal = new System.Nullable<GridEdge>[rows + 1][];
        System.Nullable<GridEdge>[][] converge = new System.Nullable<GridEdge>[rows + 1][];
        System.Nullable<GridEdge>[][] diverge = new System.Nullable<GridEdge>[rows + 1][];
        for (int boundary = 0; boundary <= rows; boundary++)
        {
            horizontal[boundary] = new System.Nullable<GridEdge>[columns];
            bool outer = boundary == 0 || boundary == rows;
            // A gap boundary is treated like two outer edges, so the table's outer bottom and top
            // thicknesses serve as their minimums.
            bool junction = boundary > 0 && boundary < rows && gapPruned[boundary];
            if (junction)
            {
                converge[boundary] = new System.Nullable<GridEdge>[columns];
                diverge[boundary] = new System.Nullable<GridEdge>[columns];
            }

            for (int i = 0; i < columns; i++)
            {
                System.Nullable<CellBox> above = boundary > 0 ? boxes[boundary - 1][i] : (System.Nullable<CellBox>)null;
                System.Nullable<CellBox> below = boundary < rows ? boxes[boundary][i] : (System.Nullable<CellBox>)null;
                // The same cell above and below means the boundary runs through a row-spanning
                // cell, so no line is drawn. At a gap, a spanned cell still gets closing and
                // opening edges.
                if (!junction && above.HasValue && below.HasValue && ReferenceEquals(objA: above.Value.Cell, objB: below.Value.Cell))
                    continue;
                // A slot that no cell occupies on either side gets no edge.
                if (!above.HasValue && !below.HasValue)
                    continue;

                double aboveBottom = above.HasValue ? above.GetValueOrDefault().Cell.BorderThickness.Bottom : 0;
                double belowTop = below.HasValue ? below.GetValueOrDefault().Cell.BorderThickness.Top : 0;
                System.Nullable<Color> aboveColor = above.HasValue ? GetSolidColor(above.GetValueOrDefault().Cell.BorderBrush) : (System.Nullable<Color>)null;
                System.Nullable<Color> belowColor = below.HasValue ? GetSolidColor(below.GetValueOrDefault().Cell.BorderBrush) : (System.Nullable<Color>)null;
                // Uniformity matters only for breaking ties of equal thickness in TryResolveEdge.
                bool aboveUniform = above.HasValue && HasUniformBorder(above.GetValueOrDefault().Cell);
                bool belowUniform = below.HasValue && HasUniformBorder(below.GetValueOrDefault().Cell);
                if (junction)
                {
                    // The closing edge considers only the cell above and sits just below that
                    // row's bottom, inside the gap.
                    if (above.HasValue && TryResolveEdge(aboveBottom, aboveColor, aboveUniform, 0, null, false, outerThickness.Bottom, outerBrush, out double aboveTo, out Color aboveDominant))
                    {
                        var snappedAbove = SnapThickness(aboveTo, scale);
                        converge[boundary][i] = new GridEdge(snappedAbove, CenterOffset(rowEdgesBottom[boundary - 1], 1, snappedAbove, scale), aboveDominant);
                    }

                    // The opening edge considers only the cell below and sits just above that
                    // row's top.
                    if (below.HasValue && TryResolveEdge(0, null, false, belowTop, belowColor, belowUniform, outerThickness.Top, outerBrush, out double belowTo, out Color belowDominant))
                    {
                        var snappedBelow = SnapThickness(belowTo, scale);
                        diverge[boundary][i] = new GridEdge(snappedBelow, CenterOffset(rowEdges[boundary], -1, snappedBelow, scale), belowDominant);
                    }
                    continue;
                }

                // Outer boundaries use the table's top or bottom border as the minimum and its
                // brush as the fallback; inner boundaries use the inside border thickness and
                // brush.
                double minimum = outer ? (boundary == 0 ? outerThickness.Top : outerThickness.Bottom) : inside;
                var fallbackColor = outer ? outerBrush : insideBrush;
                if (!TryResolveEdge(aboveBottom, aboveColor, aboveUniform,
                        belowTop, belowColor, belowUniform, minimum, fallbackColor,
                        out double thickness, out var dominant))
                    continue;
                // The top boundary uses row 0's top, the bottom boundary uses the last row's
                // bottom, and inner boundaries use the lower row's top.
                double rowBoundary = boundary == 0 ? rowEdges[0] : boundary == rows ? rowEdgesBottom[rows - 1] : rowEdges[boundary];
                var snapped = SnapThickness(thickness, scale);
                // Outer lines are shifted half their thickness outward so they lie outside the
                // grid; inner lines are centred on the boundary.
                double crossAxis = outer ? CenterOffset(rowBoundary, boundary == 0 ? -1 : 1, snapped, scale) : CenterOnPixel(rowBoundary, snapped, scale);
                horizontal[boundary][i] = new GridEdge(snapped, crossAxis, dominant);
            }
        }

        // vertical holds, for each row, one edge per column boundary, including both outer sides;
        // a boundary inside a column-spanning cell is skipped.
        var vertical = new System.Nullable<GridEdge>[rows][];
        for (int row = 0; row < rows; row++)
        {
            vertical[row] = new System.Nullable<GridEdge>[columns + 1];
            for (int boundary = 0; boundary <= columns; boundary++)
            {
                bool outer = boundary == 0 || boundary == columns;
                System.Nullable<CellBox> left = boundary > 0 ? boxes[row][boundary - 1] : (System.Nullable<CellBox>)null;
                System.Nullable<CellBox> right = boundary < columns ? boxes[row][boundary] : (System.Nullable<CellBox>)null;
                if (left.HasValue && right.HasValue && ReferenceEquals(objA: left.Value.Cell, objB: right.Value.Cell))
                    continue;
                if (!left.HasValue && !right.HasValue)
                    continue;

                double leftRight = left.HasValue ? left.GetValueOrDefault().Cell.BorderThickness.Right : 0;
                double rightLeft = right.HasValue ? right.GetValueOrDefault().Cell.BorderThickness.Left : 0;
                var leftColor = left.HasValue ? GetSolidColor(left.GetValueOrDefault().Cell.BorderBrush) : (System.Nullable<Color>)null;
                var rightColor = right.HasValue ? GetSolidColor(right.GetValueOrDefault().Cell.BorderBrush) : (System.Nullable<Color>)null;
                bool leftUniform = left.HasValue && HasUniformBorder(left.GetValueOrDefault().Cell);
                bool rightUniform = right.HasValue && HasUniformBorder(right.GetValueOrDefault().Cell);
                double minimum = outer ? (boundary == 0 ? outerThickness.Left : outerThickness.Right) : inside;
                var fallbackColor = outer ? outerBrush : insideBrush;
                if (!TryResolveEdge(leftRight, leftColor, leftUniform,
                        rightLeft, rightColor, rightUniform, minimum, fallbackColor,
                        out double thickness, out var dominant))
                    continue;
                var snapped = SnapThickness(thickness, scale);
                double columnBoundary = columnEdges[boundary];
                // As for horizontal edges, outer side lines sit outside the grid and inner ones
                // are centred on the column boundary.
                double crossAxis = outer ? CenterOffset(columnBoundary, boundary == 0 ? -1 : 1, snapped, scale) : CenterOnPixel(columnBoundary, snapped, scale);
                vertical[row][boundary] = new GridEdge(snapped, crossAxis, dominant);
            }
        }

        // Pens are shared by all lines of equal color and thickness for the rest of this render.
        var pens = new Dictionary<(uint color, double thickness), Pen?>();
        for (int boundary = 0; boundary <= rows; boundary++)
        {
            for (int i = 0; i < columns; i++)
            {
                if (horizontal[boundary][i] is { Color: var maxColor, Thickness: var maxSize, Center: var centerY })
                {
                    // The line starts at the outer side of the thickest vertical edge meeting its
                    // left end, taken from the row above or below; if there is none, it starts at
                    // the snapped column edge. The right end mirrors this.
                    System.Nullable<GridEdge> leftVertical = FindVerticalEdge(vertical, boundary, i, rows);
                    double x1 = leftVertical is { } leftAtom ? leftAtom.Center - leftAtom.Thickness / 2 : SnapToDevice(columnEdges[i], scale);
                    System.Nullable<GridEdge> rightVertical = FindVerticalEdge(vertical, boundary, i + 1, rows);
                    double x2 = rightVertical is { } rightAtom ? rightAtom.Center + rightAtom.Thickness / 2 : SnapToDevice(columnEdges[i + 1], scale);
                    var pen = GetPen(pens, maxColor, maxSize);
                    context.DrawLine(pen: pen!, p1: new Point(x: x1, y: centerY), p2: new Point(x: x2, y: centerY));
                }

                // Gap boundaries have no horizontal entries. Their closing edge is bounded by the
                // vertical edges of the upper row, and their opening edge by those of the lower
                // row.
                if (converge[boundary] is { } convergeRow && convergeRow[i] is { } convergeAtom)
                    DrawJunctionEdge(context, pens, convergeAtom, vertical[boundary - 1], i, columnEdges, scale);
                if (diverge[boundary] is { } divergeRow && divergeRow[i] is { } divergeAtom)
                    DrawJunctionEdge(context, pens, divergeAtom, vertical[boundary], i, columnEdges, scale);
            }
        }

        for (int r = 0; r < rows; r++)
        {
            for (int boundary = 0; boundary <= columns; boundary++)
            {
                if (vertical[r][boundary] is { Color: var maxColor, Thickness: var maxSize, Center: var centerX })
                {
                    // At a gap boundary, the vertical line runs to the opening or closing edge
                    // rather than to the empty horizontal entry, so it stops at the gap.
                    var topEdges = diverge[r] ?? horizontal[r];
                    var bottomEdges = converge[r + 1] ?? horizontal[r + 1];
                    System.Nullable<GridEdge> topAtom = FindHorizontalEdge(topEdges, boundary, columns);
                    // The line runs from the top of the thicker horizontal edge at its upper end
                    // to the bottom of the thicker one at its lower end, falling back to the
                    // snapped row edges.
                    double y1 = topAtom is { } t ? t.Center - t.Thickness / 2 : SnapToDevice(rowEdges[r], scale);
                    System.Nullable<GridEdge> bottomAtom = FindHorizontalEdge(bottomEdges, boundary, columns);
                    double y2 = bottomAtom is { } bb ? bb.Center + bb.Thickness / 2 : SnapToDevice(rowEdgesBottom[r], scale);
                    var pen = GetPen(pens, maxColor, maxSize);
                    context.DrawLine(pen: pen!, p1: new Point(x: centerX, y: y1), p2: new Point(x: centerX, y: y2));
                }
            }
        }

    }
    /// <summary>
    /// Draws a gap-boundary edge across one column, extended to the outer sides of the vertical
    /// edges on its left and right in the given row.
    /// </summary>
    private static void DrawJunctionEdge(DrawingContext context, Dictionary<(uint color, double thickness), Pen?> pens, GridEdge edge, System.Nullable<GridEdge>[] verticalRow, int index, double[] columnEdges, double scale)
    {
        double x1 = verticalRow[index] is { } left ? left.Center - left.Thickness / 2 : SnapToDevice(columnEdges[index], scale);
        double x2 = verticalRow[index + 1] is { } right ? right.Center + right.Thickness / 2 : SnapToDevice(columnEdges[index + 1], scale);
        var pen = GetPen(pens, edge.Color, edge.Thickness);
        context.DrawLine(pen: pen!, p1: new Point(x: x1, y: edge.Center), p2: new Point(x: x2, y: edge.Center));
    }
    /// <summary>
    /// Picks the thicker of the vertical edges at a column boundary in the rows above and below a
    /// row boundary; on a tie, the one above is kept. At the top or bottom of the grid only one row
    /// is checked.
    /// </summary>
    private static System.Nullable<GridEdge> FindVerticalEdge(System.Nullable<GridEdge>[][] vertical, int boundary, int index, int rows)
    {
        System.Nullable<GridEdge> atom = null;
        if (boundary > 0 && vertical[boundary - 1][index] is { } above)
            atom = above;
        if (boundary < rows && vertical[boundary][index] is { } bottom && (atom is not { } current || bottom.Thickness > current.Thickness))
            atom = bottom;
        return atom;
    }
    /// <summary>
    /// Picks the thicker of the horizontal edges in the columns left and right of a column
    /// boundary; the left one wins a tie. A null array gives null.
    /// </summary>
    private static System.Nullable<GridEdge> FindHorizontalEdge(System.Nullable<GridEdge>[]? edges, int index, int columns)
    {
        if (edges == null)
            return null;
        System.Nullable<GridEdge> atom = null;
        if (index > 0 && edges[index - 1] is { } before)
            atom = before;
        if (index < columns && edges[index] is { } at && (atom is not { } current || at.Thickness > current.Thickness))
            atom = at;
        return atom;
    }
    /// <summary>
    /// Rounds a position to the nearest device pixel. At scale 1.5, 10.2 becomes round(15.3) / 1.5
    /// = 10.
    /// </summary>
    /// <summary>
    /// Rounds the column widths to whole device pixels, so column edges fall on pixel boundaries.
    /// </summary>
    private void SnapToDevicePixels(double[] widths)
    {
        // Each width also keeps at least one device pixel. At scale 2, 10.3 becomes round(20.6) /
        // 2 = 10.5, and 0.1 becomes 0.5.
        double scale = VisualRoot?.GetPresentationSource()?.RenderScaling ?? 1;
        if (scale <= 0)
            scale = 1;
        for (int i = 0; i < widths.Length; i++)
            widths[i] = System.Math.Max(1 / scale, SnapToDevice(widths[i], scale));
    }

    /// <summary>
    /// Math.Round rounds halves to even by default, so at scale 1 both 1.5 and 2.5 map to 2.
    /// </summary>
    private static double SnapToDevice(double value, double scale)
    {
        return System.Math.Round(value * scale) / scale;
    }
    /// <summary>
    /// Chooses the border drawn between two sides. The thicker side wins; on a tie the upper or
    /// left side wins unless only the other side is uniform, so 2 non-uniform above and 2 uniform
    /// below pick the side below. The color comes from the winning side, else the other side's
    /// solid color, else black. If neither side has a positive width, a positive minimum is used
    /// with the fallback color or black. Otherwise it returns false and nothing is drawn.
    /// </summary>
    private static bool TryResolveEdge(double above, System.Nullable<Color> aboveColor, bool aboveUniform, double below, System.Nullable<Color> belowColor, bool belowUniform, double minimum, System.Nullable<Color> fallbackColor, out double thickness, out Color dominant)
    {
        if (above > 0 || below > 0)
        {
            if ((above > below) || (above == below && (!belowUniform || aboveUniform)))
            {
                thickness = above;
                var side = aboveColor ?? belowColor;
                dominant = side ?? Avalonia.Media.Colors.Black;
            }
            else
            {
                thickness = below;
                var side = belowColor ?? aboveColor;
                dominant = side ?? Avalonia.Media.Colors.Black;
            }

            return true;
        }

        if (minimum > 0)
        {
            thickness = minimum;
            var token = fallbackColor;
            dominant = token ?? Avalonia.Media.Colors.Black;
            return true;
        }

        thickness = 0;
        dominant = default(Color);
        return false;
    }
    /// <summary>
    /// True when all four sides are equal and positive.
    /// </summary>
    private static bool HasUniformBorder(TableCell cell)
    {
        var border = cell.BorderThickness;
        return border.Left > 0 && border.Left == border.Top && border.Top == border.Right && border.Right == border.Bottom;
    }
    /// <summary>
    /// Keyed by the packed color value and the thickness, so within one dictionary the same pair
    /// always gets the same pen.
    /// </summary>
    private static Pen? GetPen(Dictionary<(uint color, double thickness), Pen?> pens, Color color, double thickness)
    {
        var key = (color.ToUInt32(), thickness);
        if (!pens.TryGetValue(key: key, value: out var value))
        {
            value = new Pen(brush: new SolidColorBrush(color: color), thickness: thickness);
            pens[key] = value;
        }

        return value;
    }
    /// <summary>
    /// Only solid color brushes give a color; any other brush returns null, so that side's color
    /// falls back.
    /// </summary>
    private static System.Nullable<Color> GetSolidColor(IBrush? brush)
    {
        if (brush is not ISolidColorBrush solid)
            return null;
        return solid.Color;
    }
    /// <summary>
    /// Rounds a thickness to whole device pixels, with a minimum of one. Example at scale 2: 0.2
    /// gives 0.4, which rounds to 0, is raised to 1, and becomes 0.5.
    /// </summary>
    private static double SnapThickness(double thickness, double scale)
    {
        double device = System.Math.Round(thickness * scale);
        if (device < 1)
            device = 1;
        return device / scale;
    }
    /// <summary>
    /// Returns a centre that puts the line's near side on a device pixel. At scale 1, an edge of
    /// 10.3 with thickness 1 gives round(9.8) + 0.5 = 10.5, covering 10 to 11; with thickness 2 it
    /// gives round(9.3) + 1 = 10, covering 9 to 11.
    /// </summary>
    private static double CenterOnPixel(double edge, double thickness, double scale)
    {
        double device = thickness * scale;
        return (System.Math.Round(edge * scale - device / 2) + device / 2) / scale;
    }

    /// <summary>
    /// Moves the edge half a thickness in the given direction before centring, so direction -1 puts
    /// the line just before the edge and 1 puts it just after.
    /// </summary>
    private static double CenterOffset(double edge, double direction, double thickness, double scale)
    {
        return CenterOnPixel(edge + direction * thickness / 2, thickness, scale);
    }
    /// <summary>
    /// Builds a rows-by-columns grid in which every slot covered by a cell holds that cell's box. A
    /// spanning cell therefore fills several slots with the same cell, which Render uses to skip
    /// interior lines. Positions become absolute by adding the group, row and cell bounds. It also
    /// collects backgrounds and the row and column edges. A cell without a placement adds a
    /// background but fills no slot.
    /// </summary>
    private System.Nullable<CellBox>[][] BuildCellGrid(out List<BackgroundBox> backgrounds, out double[] rowTops, out double[] rowBottoms, out double[] columnEdges)
    {
        int rowCount = _rowCount;
        int columnCount = ColumnWidths.Length;
        System.Nullable<CellBox>[][] boxes = new System.Nullable<CellBox>[rowCount][];
        for (int r = 0; r < rowCount; r++)
            boxes[r] = new System.Nullable<CellBox>[columnCount];

        rowTops = new double[rowCount];
        rowBottoms = new double[rowCount];
        // Stays NaN until the first row is seen; that row's X becomes the grid's left edge.
        double gridLeft = double.NaN;

        var groupBackgrounds = new List<BackgroundBox>();
        var rowBackgrounds = new List<BackgroundBox>();
        var cellBackgrounds = new List<BackgroundBox>();
        int row = 0;
        foreach (DocumentNode node in ChildNodes)
        {
            if (node is not ContainerNode group)
                continue;

            double groupX = node.Bounds.X;
            double groupY = node.Bounds.Y;
            int firstRow = row;
            foreach (DocumentNode rowNode in group.ChildNodes)
            {
                if (rowNode is not ContainerNode rowContainer)
                    continue;

                double rowX = groupX + rowNode.Bounds.X;
                double rowY = groupY + rowNode.Bounds.Y;
                AddRowBackground(rowBackgrounds, rowNode, rowX, rowY);
                // Rows past the counted grid rows still get backgrounds, but no edges.
                if (row < rowCount)
                {
                    rowTops[row] = rowY;
                    rowBottoms[row] = rowY + rowNode.Bounds.Height;
                }

                if (double.IsNaN(gridLeft))
                    gridLeft = rowX;
                foreach (DocumentNode cellNode in rowContainer.ChildNodes)
                {
                    if (cellNode.Element is not TableCell cell)
                        continue;

                    var cellRect = cellNode.Bounds;
                    var absolute = new Rect(x: rowX + cellRect.X, y: rowY + cellRect.Y,
                        width: cellRect.Width, height: cellRect.Height);
                    var box = new CellBox(cell, absolute);
                    if (cell.Background is { } background)
                        cellBackgrounds.Add(item: new BackgroundBox(background, absolute));

                    if (TryGetCellPlacement(cell, out CellPlacement placement))
                    {
                        // The slot range is clamped to the grid and spans below 1 count as 1, so a
                        // span running past the last row or column fills only the slots that
                        // exist.
                        int rowEnd = System.Math.Min(val1: rowCount, val2: System.Math.Max(val1: 0, val2: placement.Row) + System.Math.Max(val1: 1, val2: placement.RowSpan));
                        int columnEnd = System.Math.Min(val1: columnCount, val2: System.Math.Max(val1: 0, val2: placement.Column) + System.Math.Max(val1: 1, val2: placement.ColumnSpan));
                        for (int r1 = System.Math.Max(val1: 0, val2: placement.Row); r1 < rowEnd; r1++)
                            for (int col = System.Math.Max(val1: 0, val2: placement.Column); col < columnEnd; col++)
                                boxes[r1][col] = box;
                    }
                }
                row++;
            }
            // Called after the group's rows are read, so its background can be split at gaps
            // between them.
            AddGroupBackgrounds(groupBackgrounds, node, groupX, groupY, rowTops, rowBottoms, firstRow, row);
        }

        if (double.IsNaN(gridLeft))
            gridLeft = 0;
        double[] columnOffsets = ColumnOffsets;
        columnEdges = new double[columnCount + 1];
        // Edges beyond the stored offsets reuse the last offset, or 0 when there are no offsets.
        for (int e = 0; e <= columnCount; e++)
            columnEdges[e] = gridLeft + (e < columnOffsets.Length ? columnOffsets[e] : columnOffsets.Length == 0 ? 0 : columnOffsets[^1]);

        // This order is the painting order in Render: groups first, then rows, then cells.
        groupBackgrounds.AddRange(collection: rowBackgrounds);
        groupBackgrounds.AddRange(collection: cellBackgrounds);
        backgrounds = groupBackgrounds;
        return boxes;
    }

    /// <summary>
    /// Adds the group's background as one rectangle per run of rows that touch within half a unit.
    /// The first run starts at the group's top and the last ends at its bottom. With no counted
    /// rows, the whole group bounds are used.
    /// </summary>
    private static void AddGroupBackgrounds(List<BackgroundBox> target, DocumentNode group, double x, double y, double[] rowTops, double[] rowBottoms, int firstRow, int lastRow)
    {
        if (group.Element is not { Background: { } background })
            return;

        var bounds = group.Bounds;
        if (lastRow <= firstRow || firstRow >= rowTops.Length)
        {
            target.Add(item: new BackgroundBox(background, new Rect(x: x, y: y, width: bounds.Width, height: bounds.Height)));
            return;
        }

        int runStart = firstRow;
        int right = System.Math.Min(val1: lastRow, val2: rowTops.Length);
        for (int r = firstRow + 1; r <= right; r++)
            if (r >= right || !(rowTops[r] - rowBottoms[r - 1] <= 0.5))
            {
                double start = runStart == firstRow ? y : rowTops[runStart];
                double end = r == right ? y + bounds.Height : rowBottoms[r - 1];
                target.Add(item: new BackgroundBox(background, new Rect(x: x, y: start, width: bounds.Width, height: System.Math.Max(val1: 0, val2: end - start))));
                runStart = r;
            }
    }
    /// <summary>
    /// Adds the row's full bounds as one background rectangle when the row element has a
    /// background.
    /// </summary>
    private static void AddRowBackground(List<BackgroundBox> target, DocumentNode row, double x, double y)
    {
        if (row.Element is { Background: { } background })
            target.Add(item: new BackgroundBox(background, new Rect(x: x, y: y, width: row.Bounds.Width, height: row.Bounds.Height)));
    }

    /// <summary>
    /// The order matters. Placements must exist before columns are sized and rows measured, and row
    /// heights are reset so growth from an earlier pass does not carry over. After the base measure
    /// at the grid width, rows too short for their row-spanning cells are grown and the offsets
    /// recomputed. The returned width is the sum of the snapped column widths, not the available
    /// width.
    /// </summary>
    protected override Size MeasureContent(Size availableSize)
    {
        this._cellPlacements = ComputeCellPlacements(out this._rowCount);
        double width;
        ColumnWidths = ComputeColumnWidths(availableSize.Width, out width);
        ColumnOffsets = ComputeOffsets(ColumnWidths);
        ResetRowHeights();
        Size constrained = base.MeasureContent(new Size(width: width, height: availableSize.Height));
        RowOffsets = ComputeRowOffsets(this._rowCount);
        // Offsets are recomputed only when some row grew; the returned height adds that growth to
        // the base measure's height.
        double max = DistributeRowSpans(new Size(width: width, height: availableSize.Height));
        if (max > 0)
            RowOffsets = ComputeRowOffsets(this._rowCount);
        return new Size(width: width, height: constrained.Height + max);
    }

    /// <summary>
    /// Walks the rows in order. Each cell takes the first free column at or after the cursor,
    /// skipping slots claimed by earlier row spans, and then claims its whole area. Example: row 0
    /// holds A with row span 2 and then B; in row 1 slot (1, 0) is taken, so the first cell lands
    /// in column 1. Spans below 1 count as 1. The returned row count is the number of rows present,
    /// even when a span reaches beyond them.
    /// </summary>
    private Dictionary<TableCell, CellPlacement> ComputeCellPlacements(out int rowCount)
    {
        var map = new Dictionary<TableCell, CellPlacement>();
        var occupied = new HashSet<(int, int)>();
        int gridRow = 0;

        foreach (TableRowGroup group in Table.RowGroups)
        {
            foreach (TableRow row in group.Rows)
            {
                int gridColumn = 0;
                foreach (TableCell cell in row.Cells)
                {
                    while (occupied.Contains(item: (gridRow, gridColumn)))
                        gridColumn++;

                    int columnSpan = System.Math.Max(val1: 1, val2: cell.ColumnSpan);
                    int rowSpan = System.Math.Max(val1: 1, val2: cell.RowSpan);
                    map[cell] = new CellPlacement(gridColumn, columnSpan, gridRow, rowSpan);
                    // The anchor slot is left out because the cursor moves past it at once.
                    for (int r = gridRow; r < gridRow + rowSpan; r++)
                        for (int c = gridColumn; c < gridColumn + columnSpan; c++)
                            if (r != gridRow || c != gridColumn)
                                occupied.Add(item: (r, c));

                    gridColumn += columnSpan;
                }

                gridRow++;
            }
        }

        rowCount = gridRow;
        return map;
    }

    /// <summary>
    /// Turns widths into boundaries: [10, 20] gives [0, 10, 30].
    /// </summary>
    private static double[] ComputeOffsets(double[] widths)
    {
        double[] edges = new double[widths.Length + 1];
        double offset = 0;
        for (int i = 0; i < widths.Length; i++)
        {
            edges[i] = offset;
            offset += widths[i];
        }

        edges[widths.Length] = offset;
        return edges;
    }

    /// <summary>
    /// Adds up the desired row heights into top offsets plus a final bottom entry. Only RowNode
    /// children count, and rows beyond rowCount are ignored.
    /// </summary>
    private double[] ComputeRowOffsets(int rowCount)
    {
        double[] edges = new double[rowCount + 1];
        int row = 0;
        double offset = 0;
        foreach (var node in ChildNodes)
        {
            if (node is not ContainerNode group)
                continue;

            foreach (DocumentNode rowNode in group.ChildNodes)
            {
                if (rowNode is not RowNode)
                    continue;

                if (row < rowCount)
                {
                    edges[row] = offset;
                    offset += rowNode.DesiredSize.Height;
                    row++;
                }
            }
        }

        edges[System.Math.Min(val1: row, val2: rowCount)] = offset;
        return edges;
    }

    /// <summary>
    /// Clears heights applied by DistributeRowSpans in an earlier pass, before the base measure
    /// runs.
    /// </summary>
    private void ResetRowHeights()
    {
        foreach (DocumentNode node in ChildNodes)
        {
            if (node is not ContainerNode group)
                continue;
            foreach (DocumentNode rowNode in group.ChildNodes)
                if (rowNode is RowNode rowNodeNode)
                    rowNodeNode.ResetHeight();
        }
    }

    /// <summary>
    /// Grows rows so that each multi-row cell fits across the rows it spans, splitting the
    /// shortfall evenly. Rows are matched to grid rows by their order across all groups. Growth
    /// accumulates, so later cells see rows already enlarged by earlier ones. Example: a cell of
    /// height 100 over rows of 30 and 20 is short by 50, so each row gains 25, giving 55 and 45.
    /// Returns the total height added, or 0 when nothing changed.
    /// </summary>
    private double DistributeRowSpans(Size available)
    {
        var rows = new List<RowNode>();
        foreach (var node in ChildNodes)
        {
            if (node is not ContainerNode group)
                continue;

            foreach (DocumentNode rowNode in group.ChildNodes)
                if (rowNode is RowNode row)
                    rows.Add(item: row);
        }

        if (rows.Count == 0)
            return 0;

        var baseHeight = new double[rows.Count];
        var delta = new double[rows.Count];
        for (int i = 0; i < rows.Count; i++)
            baseHeight[i] = rows[index: i].DesiredSize.Height;

        bool applied = false;
        for (int i = 0; i < rows.Count; i++)
        foreach (DocumentNode node in rows[index: i].ChildNodes)
        if (node is TableCellNode cell && TryGetCellPlacement(cell.Cell, out CellPlacement placement) && placement.RowSpan > 1)
        {
            int first = System.Math.Clamp(value: placement.Row, min: 0, max: rows.Count - 1);
            int count = System.Math.Min(val1: placement.RowSpan, val2: rows.Count - first);
            // A span clipped to a single row needs no distribution.
            if (count <= 1)
                continue;
            double natural = 0;
            for (int k = first; k < first + count; k++)
                natural += baseHeight[k] + delta[k];
            double deficit = cell.DesiredSize.Height - natural;
            // Shortfalls of half a unit or less are ignored.
            if (deficit <= 0.5)
                continue;
            double share = deficit / count;
            for (int k = first; k < first + count; k++)
                delta[k] += share;
            applied = true;
        }

        if (!applied)
            return 0;
        // Only rows that grew by more than half a unit are applied, with the available size passed
        // through, and only those rows count toward the returned height.
        double added = 0;
        for (int i = 0; i < rows.Count; i++)
            if (delta[i] > 0.5)
            {
                rows[index: i].ApplyHeight(baseHeight[i] + delta[i], available);
                added += delta[i];
            }

        return added;
    }

    /// <summary>
    /// Narrows the arrange width to the measured width so the table does not stretch past its
    /// columns.
    /// </summary>
    protected override void ArrangeContent(Rect finalRect)
    {
        var narrowed = new Rect(x: finalRect.X, y: finalRect.Y, width: System.Math.Min(val1: finalRect.Width, val2: DesiredSize.Width), height: finalRect.Height);
        base.ArrangeContent(narrowed);
    }

    /// <summary>
    /// Sizes columns from their definitions. Pixel columns take their value, at least 1, and reduce
    /// the space left. If the remaining columns are all auto, they split what is left evenly. With
    /// star columns, each auto column reserves one star unit's share and the stars divide the rest
    /// by weight. Example: 500 available with 100 px, auto and 2*: 400 remains, auto reserves 400 /
    /// 3 ≈ 133.3, and the star gets 266.7. The widths are then snapped, and total is their sum.
    /// </summary>
    private double[] ComputeColumnWidths(double available, out double total)
    {
        var columns = Table.Columns;
        if (columns is null || columns.Count == 0)
        {
            // No explicit columns: infer count from row cell spans, distribute evenly.
            int inferred = CountImplicitColumns();
            // No row holds any cell, so there are no columns and the width is 0.
            if (inferred <= 0)
            {
                total = 0;
                return Array.Empty<double>();
            }
            // Each inferred column gets an equal share of at least 1.
            double share = System.Math.Max(val1: 1, val2: available / inferred);
            var implicitWidths = new double[inferred];
            for (int i = 0; i < inferred; i++)
                implicitWidths[i] = share;
            SnapToDevicePixels(implicitWidths);
            total = 0;
            for (int i = 0; i < implicitWidths.Length; i++)
                total += implicitWidths[i];
            return implicitWidths;
        }

        var widths = new double[columns.Count];
        int pixel = 0;
        int fit = 0;
        double gridUnit = 0;

        for (int i = 0; i < columns.Count; i++)
        {
            var column = columns[i];
            if (column.Width.GridUnitType == GridUnitType.Pixel)
            {
                double pixels = System.Math.Max(val1: 1, val2: column.Width.Value);
                widths[i] = pixels;
                available -= pixels;
                pixel++;
                continue;
            }

            if (column.Width.GridUnitType == GridUnitType.Auto)
                fit++;
            else if (column.Width.GridUnitType == GridUnitType.Star)
                gridUnit += System.Math.Max(val1: 1, val2: column.Width.Value);
        }

        if (columns.Count - pixel > 0)
        {
            if (gridUnit == 0 && fit > 0)
            {
                double share = System.Math.Max(val1: 1, val2: available / fit);
                for (int i = 0; i < columns.Count; i++)
                    if (columns[i].Width.GridUnitType == GridUnitType.Auto)
                        widths[i] = share;
            }
            else if (gridUnit > 0)
            {
                double remaining = available;
                if (fit > 0)
                {
                    // Each auto column counts as one star unit here, with a floor of 1.
                    double reserve = System.Math.Max(val1: 1, val2: available / (fit + gridUnit));
                    remaining -= reserve * fit;
                    for (int i = 0; i < columns.Count; i++)
                        if (columns[i].Width.GridUnitType == GridUnitType.Auto)
                            widths[i] = reserve;
                }

                // Star weights below 1 count as 1, the same way gridUnit was summed.
                double unit = remaining / gridUnit;
                for (int i = 0; i < columns.Count; i++)
                {
                    var column = columns[i];
                    if (column.Width.GridUnitType == GridUnitType.Star)
                    {
                        double units = System.Math.Max(val1: 1, val2: column.Width.Value);
                        widths[i] = units * unit;
                    }
                }
            }
        }

        // Snapping also raises any zero or negative width to one device pixel.
        SnapToDevicePixels(widths);
        total = 0;
        for (int i = 0; i < widths.Length; i++)
            total += widths[i];
        return widths;
    }

    /// <summary>
    /// Returns the largest sum of column spans in any row, with each span counted as at least 1.
    /// </summary>
    private int CountImplicitColumns()
    {
        int columns = 0;
        foreach (TableRowGroup group in Table.RowGroups)
        {
            foreach (TableRow row in group.Rows)
            {
                int sum = 0;
                foreach (TableCell cell in row.Cells)
                    sum += System.Math.Max(val1: 1, val2: cell.ColumnSpan);
                if (sum > columns)
                    columns = sum;
            }
        }

        return columns;
    }

    /// <summary>
    /// Pairs a cell with its absolute rectangle; Render compares the Cell of neighbouring slots by
    /// reference to find spans.
    /// </summary>
    private readonly struct CellBox(TableCell cell, Rect rect) : IEquatable<CellBox>
    {
        public TableCell Cell { get; init; } = cell;
        public Rect Rect { get; init; } = rect;
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("CellBox");
            sb.Append(" { ");
            if (PrintMembers(sb))
                sb.Append(' ');
            sb.Append('}');
            return sb.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Cell = ");
            builder.Append(value: Cell);
            builder.Append(", Rect = ");
            builder.Append(value: Rect.ToString());
            return true;
        }
        public static bool operator !=(CellBox left, CellBox right)
        {
            return !left.Equals(other: right);
        }

        public static bool operator ==(CellBox left, CellBox right)
        {
            return left.Equals(other: right);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<TableCell>.Default.GetHashCode(Cell) * -1521134295 + EqualityComparer<Rect>.Default.GetHashCode(Rect);
        }

        public override bool Equals(object? obj)
        {
            return obj is CellBox other && Equals(other: other);
        }

        public bool Equals(CellBox other)
        {
            return EqualityComparer<TableCell>.Default.Equals(x: Cell, y: other.Cell) && EqualityComparer<Rect>.Default.Equals(x: Rect, y: other.Rect);
        }

        public void Deconstruct(out TableCell Cell, out Rect Rect)
        {
            Cell = this.Cell;
            Rect = this.Rect;
        }
    }

    /// <summary>
    /// A brush and the rectangle to fill with it, in this node's coordinates.
    /// </summary>
    private readonly struct BackgroundBox(IBrush brush, Rect rect) : IEquatable<BackgroundBox>
    {
        public IBrush Brush { get; init; } = brush;
        public Rect Rect { get; init; } = rect;
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("BackgroundBox");
            sb.Append(" { ");
            if (PrintMembers(sb))
                sb.Append(' ');
            sb.Append('}');
            return sb.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Brush = ");
            builder.Append(value: Brush);
            builder.Append(", Rect = ");
            builder.Append(value: Rect.ToString());
            return true;
        }
        public static bool operator !=(BackgroundBox left, BackgroundBox right)
        {
            return !left.Equals(other: right);
        }

        public static bool operator ==(BackgroundBox left, BackgroundBox right)
        {
            return left.Equals(other: right);
        }

        public override int GetHashCode()
        {
            return EqualityComparer<IBrush>.Default.GetHashCode(Brush) * -1521134295 + EqualityComparer<Rect>.Default.GetHashCode(Rect);
        }

        public override bool Equals(object? obj)
        {
            return obj is BackgroundBox other && Equals(other: other);
        }

        public bool Equals(BackgroundBox other)
        {
            return EqualityComparer<IBrush>.Default.Equals(x: Brush, y: other.Brush) && EqualityComparer<Rect>.Default.Equals(x: Rect, y: other.Rect);
        }

        public void Deconstruct(out IBrush Brush, out Rect Rect)
        {
            Brush = this.Brush;
            Rect = this.Rect;
        }
    }

    /// <summary>
    /// One resolved border segment: its snapped thickness, the snapped position of its centre line
    /// across the direction it runs, and its color.
    /// </summary>
    private readonly struct GridEdge(double thickness, double center, Color color) : IEquatable<GridEdge>
    {
        public double Thickness { get; init; } = thickness;
        public double Center { get; init; } = center;
        public Color Color { get; init; } = color;
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("GridEdge");
            sb.Append(" { ");
            if (PrintMembers(sb))
                sb.Append(' ');
            sb.Append('}');
            return sb.ToString();
        }
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Thickness = ");
            builder.Append(value: Thickness.ToString());
            builder.Append(", Center = ");
            builder.Append(value: Center.ToString());
            builder.Append(", Color = ");
            builder.Append(value: Color.ToString());
            return true;
        }
        public static bool operator !=(GridEdge left, GridEdge right)
        {
            return !left.Equals(other: right);
        }

        public static bool operator ==(GridEdge left, GridEdge right)
        {
            return left.Equals(other: right);
        }

        public override int GetHashCode()
        {
            return ((EqualityComparer<double>.Default.GetHashCode(Thickness) * -1521134295) + EqualityComparer<double>.Default.GetHashCode(Center)) * -1521134295 + EqualityComparer<Color>.Default.GetHashCode(Color);
        }

        public override bool Equals(object? obj)
        {
            return obj is GridEdge other && Equals(other: other);
        }

        public bool Equals(GridEdge other)
        {
            return EqualityComparer<double>.Default.Equals(x: Thickness, y: other.Thickness) && EqualityComparer<double>.Default.Equals(x: Center, y: other.Center) && EqualityComparer<Color>.Default.Equals(x: Color, y: other.Color);
        }

        public void Deconstruct(out double Thickness, out double Center, out Color Color)
        {
            Thickness = this.Thickness;
            Center = this.Center;
            Color = this.Color;
        }
    }
}
