/*
 * Overlay panel laid over a table. It draws the selected cells, shows clickable strips above the
 * columns and left of the rows, places a toggle button near the hovered cell, and opens a flyout
 * toolbar of table commands. Pressing a strip maps the point to a column or row index through the
 * border positions taken from the table presenter, selects those cells, and shows the flyout.
 * Refresh reloads the border positions; when they change, it drops the selection and hides the
 * flyout. When the overlay itself changes the host selection, it raises _suppressSelectionVisuals
 * so its own selection-changed handler does not undo that work.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives;
using Avalonia.Controls.Documents.Primitives.Actions;
using Avalonia.Controls.Documents.Primitives.Toolbar;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Styling;

internal sealed partial class TableSelectionOverlay : Panel
{
    private const double StripThickness = 8;
    private const double MenuIconSize = 12;
    private const double ToggleControlWidth = 22;
    private const double ToggleControlHeight = 18;
    private const double ToggleInset = 2;
    private const double ToolbarVerticalOffset = 8;
    /// <summary>
    /// The flyout opens above its anchor only when the anchor's top is at least this far from the
    /// top of the UI scope.
    /// </summary>
    private const double PlacementMargin = 72;

    private readonly ITextEditorHost _host;
    private readonly TableLayoutSource _presenter;
    private readonly SelectionRenderer _selectionOverlay;
    private readonly StripHandle _columnBorderStrip;
    private readonly StripHandle _rowBorderStrip;
    private readonly Button _toggleButton;
    private readonly EditorSelectionFlyout _toolbarFlyout;
    private TableCell? _mouseOverTableCell;
    private Rect _toggleRectInLayers;
    private SelectionMode _selectionMode;
    private Rect _selectionOverlayBounds;
    /// <summary>
    /// True only while this overlay is changing the host selection; OnHostSelectionChanged ignores
    /// events raised during that time.
    /// </summary>
    private bool _suppressSelectionVisuals;
    /// <summary>
    /// Remembers each registered icon presenter with its resource key and fallback text, so
    /// ApplyTheme can apply them again once resources are available.
    /// </summary>
    private readonly List<(ContentPresenter Presenter, string DefaultResourceKey, string FallbackToolTip)> _strokeIconPresenters;
    /// <summary>
    /// Consecutive entries bound one column (or, for rows, one row); TableWidth reads the last
    /// entry as the table's width.
    /// </summary>
    private double[] _columnBorderPositions;
    private double[] _rowBorderPositions;
    private List<TableCell>? _selectedCells;
    private List<Rect>? _selectedCellRects;
    private IBrush? _selectionOverlayFill;
    private IPen? _selectionOverlayStroke;

    internal bool HasSelection => _selectionMode != SelectionMode.None;
    internal IReadOnlyList<TableCell>? SelectedCells => _selectedCells;
    internal TableCell? ActiveCell => _mouseOverTableCell;
    internal double TableWidth => _columnBorderPositions.Length == 0 ? 0 : _columnBorderPositions[^1];

    /// <summary>
    /// Never below 1, even when the table has no border or a thinner inside border.
    /// </summary>
    internal double GridLineThickness => Math.Max(1, _presenter.TableBorder?.InsideBorderThickness ?? 1);

    protected override void OnAttachedToLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        base.OnAttachedToLogicalTree(e);
        ApplyTheme();
        _host.SelectionChanged += OnHostSelectionChanged;
        // Listens on the whole editor scope with tunnelling, so hover tracking sees pointer moves
        // before any child handles them.
        _host.UIScope?.AddHandler(InputElement.PointerMovedEvent, OnPointerMoved, RoutingStrategies.Tunnel);
    }

    protected override void OnDetachedFromLogicalTree(LogicalTreeAttachmentEventArgs e)
    {
        _host.SelectionChanged -= OnHostSelectionChanged;
        _host.UIScope?.RemoveHandler(InputElement.PointerMovedEvent, OnPointerMoved);
        // Clears the explicit cell selection so the host does not keep a selection owned by an
        // overlay that is being removed.
        _host.Selection?.SetExplicitLogicalSelection(null, false);
        if (_toolbarFlyout.IsOpen)
            _toolbarFlyout.Hide();
        base.OnDetachedFromLogicalTree(e);
    }

    /// <summary>
    /// Children are measured without limits, but the panel reports zero size so it never changes
    /// the table's layout; ArrangeOverride places each child with explicit rects.
    /// </summary>
    protected override Size MeasureOverride(Size availableSize)
    {
        for (var i = 0; i < Children.Count; i++)
            Children[i].Measure(Size.Infinity);
        return default;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // Without a selection, or with empty bounds, the renderer gets an empty rect and so draws
        // nothing.
        _selectionOverlay.Arrange(HasSelection && _selectionOverlayBounds.Width > 0 && _selectionOverlayBounds.Height > 0 ? _selectionOverlayBounds : default);
        // Both strips sit outside the table, MenuIconSize (12) before its edge. The column strip
        // spans y = -12 to -4 and the row strip spans x = -12 to -4.
        _columnBorderStrip.Arrange(new Rect(0, -MenuIconSize, Math.Max(finalSize.Width, 0), StripThickness));
        _rowBorderStrip.Arrange(new Rect(-MenuIconSize, 0, StripThickness, Math.Max(finalSize.Height, 0)));

        if (_toggleButton.IsVisible)
        {
            // Right-aligns the button inside the hovered rect with a 2-unit inset; the Max keeps
            // it at least 2 units from the left edge on narrow cells. For a rect at X=100 with
            // width 50: max(150-22-2, 102) = 126.
            var x = Math.Max(_toggleRectInLayers.Right - ToggleControlWidth - ToggleInset, _toggleRectInLayers.X + ToggleInset);
            var y = _toggleRectInLayers.Y + ToggleInset;
            _toggleButton.Arrange(new Rect(x, y, ToggleControlWidth, ToggleControlHeight));
        }

        return finalSize;
    }

    internal void SelectColumn(int border) => SelectCells(true, border);

    internal void SelectRow(int border) => SelectCells(false, border);

    /// <summary>
    /// Does nothing when nothing is selected. The lists are replaced with empty ones instead of
    /// null, because SelectionRenderer iterates _selectedCellRects without a null check.
    /// </summary>
    internal void ResetSelection()
    {
        if (!HasSelection)
            return;

        _selectionMode = SelectionMode.None;
        _selectedCells = new List<TableCell>();
        _selectedCellRects = new List<Rect>();
        _selectionOverlayBounds = default;
        SetSelectedCells(null);
        _selectionOverlay.InvalidateVisual();
        InvalidateArrange();
    }

    /// <summary>
    /// Finds the interval [borders[i], borders[i+1]) that contains the pressed coordinate. For
    /// borders [0, 100, 250] and x = 120, the index is 1. Points before the first border or at or
    /// after the last are ignored.
    /// </summary>
    internal void SelectAtPoint(bool isColumnBorder, Point hitStripPosition)
    {
        var borders = isColumnBorder ? _columnBorderPositions : _rowBorderPositions; 
        var p = isColumnBorder ? hitStripPosition.X : hitStripPosition.Y;
        var border = -1;
        for (var i = 0; i < borders.Length - 1; i++)
        {
            if (p >= borders[i] && p < borders[i + 1])
            {
                border = i;
                break;
            }
        }

        if (border < 0)
            return;

        if (isColumnBorder) SelectColumn(border);
        else SelectRow(border);

        // The flyout opens only if selecting actually produced a selection.
        if (HasSelection)
            ShowSelectionFlyout();
    }

    /// <summary>
    /// Does nothing in read-only mode. With a cell selection, the flyout anchors to the selection
    /// bounds. Otherwise it puts the caret at the start of the hovered cell and anchors to the
    /// toggle rect; with no hovered cell it does nothing.
    /// </summary>
    internal void ShowSelectionFlyout()
    {
        if (_host.IsReadOnly)
            return;

        Rect placementRect;
        if (HasSelection)
        {
            placementRect = _selectionOverlayBounds;
        }
        else
        {
            var cell = _mouseOverTableCell;
            if (cell == null)
                return;

            SelectCell(cell);
            placementRect = _toggleRectInLayers;
        }

        PositionToolbarFlyout(placementRect);
    }

    internal void ReselectActiveCell()
    {
        var cell = _mouseOverTableCell;
        if (cell != null)
            SelectCell(cell);
    }

    /// <summary>
    /// Places a collapsed caret at the start of the cell's content. The early return inside try
    /// still runs finally, so suppression is always cleared.
    /// </summary>
    private void SelectCell(TableCell cell)
    {
        var start = cell.ContentStart;
        if (start == null)
            return;

        _suppressSelectionVisuals = true;
        try
        {
            var selection = _host.Selection;
            if (selection == null)
                return;

            selection.Select(start, start);
        }
        finally
        {
            _suppressSelectionVisuals = false;
        }
    }

    /// <summary>
    /// Hands the cell list to the host as an explicit logical selection while suppressed, so the
    /// resulting SelectionChanged does not reset this overlay.
    /// </summary>
    private void SetSelectedCells(IReadOnlyList<TableCell>? cells)
    {
        var selection = _host.Selection;
        if (selection == null)
            return;

        _suppressSelectionVisuals = true;
        try
        {
            selection.SetExplicitLogicalSelection(cells, true);
        }
        finally
        {
            _suppressSelectionVisuals = false;
        }
    }

    /// <summary>
    /// Converts the placement rect's top-left into UI scope coordinates and closes the host's
    /// context mini bar flyout so only one flyout shows. It places the toolbar above the anchor
    /// when there is room, otherwise below. For example, an anchor top of 50 is under 72, so the
    /// toolbar opens below with a +8 offset. FlipY lets the positioner flip it when the screen
    /// constrains it. An InvalidOperationException from ShowAt is swallowed and the flyout stays
    /// hidden.
    /// </summary>
    private void PositionToolbarFlyout(Rect placementRect)
    {
        var uiScope = _host.UIScope as Control;
        if (uiScope == null)
        {
            return;
        }

        EnsureToolbarContent();

        var presenterPoint = placementRect.TopLeft;
        var anchorPoint = this.TranslatePoint(presenterPoint, uiScope);
        if (anchorPoint == null)
            return;
        var contextMiniBarFlyout = (_host as FlyoutEditorHost)?.SelectionFlyout;
        if (contextMiniBarFlyout != null && contextMiniBarFlyout.IsOpen)
            contextMiniBarFlyout.Hide();

        var anchoredRect = new Rect(anchorPoint.Value, placementRect.Size);
        var hasRoomAbove = anchoredRect.Top >= PlacementMargin;
        _toolbarFlyout.Popup.PlacementRect = anchoredRect;
        _toolbarFlyout.Placement = hasRoomAbove ? PlacementMode.TopEdgeAlignedLeft : PlacementMode.BottomEdgeAlignedLeft;
        _toolbarFlyout.PlacementAnchor = hasRoomAbove ? PopupAnchor.TopLeft : PopupAnchor.BottomLeft;
        _toolbarFlyout.PlacementGravity = hasRoomAbove ? PopupGravity.Top : PopupGravity.Bottom;
        _toolbarFlyout.HorizontalOffset = -6;
        _toolbarFlyout.VerticalOffset = hasRoomAbove ? -ToolbarVerticalOffset : ToolbarVerticalOffset;
        _toolbarFlyout.PlacementConstraintAdjustment = PopupPositionerConstraintAdjustment.FlipY;
        // Input over the editor passes through the flyout's overlay instead of being blocked by
        // it.
        _toolbarFlyout.OverlayInputPassThroughElement = uiScope;
        try
        {
            _toolbarFlyout.ShowAt(uiScope, false);
        }
        catch (InvalidOperationException)
        {
        }
    }

    /// <summary>
    /// Builds the toolbar only once. A themed data template resource takes priority; the built-in
    /// toolbar is the fallback.
    /// </summary>
    private void EnsureToolbarContent()
    {
        if (_toolbarFlyout.Content != null)
            return;

        if (TryFindResource("EditorTableOverlayFlyoutToolbar", out var res) &&
            res is IDataTemplate template &&
            template.Build(null) is { } built)
        {
            _toolbarFlyout.Content = built;
            return;
        }

        _toolbarFlyout.Content = CreateDefaultFlyoutToolbar();
    }

    /// <summary>
    /// Built-in toolbar with row insert and delete, column insert and delete, merge, and split
    /// commands, each with a fixed tooltip.
    /// </summary>
    private static EditorToolbar CreateDefaultFlyoutToolbar()
    {
        var toolbar = new EditorToolbar();
        AddToolbarButton(toolbar, EditorActions.InsertRowBefore, "Insert row above");
        AddToolbarButton(toolbar, EditorActions.InsertRowAfter, "Insert row below");
        AddToolbarButton(toolbar, EditorActions.DeleteRow, "Delete row");
        AddToolbarButton(toolbar, EditorActions.InsertColumnBefore, "Insert column before");
        AddToolbarButton(toolbar, EditorActions.InsertColumnAfter, "Insert column after");
        AddToolbarButton(toolbar, EditorActions.DeleteColumn, "Delete column");
        AddToolbarButton(toolbar, EditorActions.MergeCells, "Merge cells");
        AddToolbarButton(toolbar, EditorActions.SplitCell, "Split cell");

        return toolbar;
    }

    private static void AddToolbarButton(EditorToolbar toolbar, IEditorAction action, string toolTip)
    {
        toolbar.Tools.Add(new ButtonTool { Action = action, ToolTipText = toolTip });
    }

    /// <summary>
    /// Compares the new border positions by content and returns early when nothing moved, so the
    /// selection and flyout survive repeated refreshes. After a real change, hover state, the
    /// selection (whose cell rects are now stale) and the flyout are cleared before repainting.
    /// </summary>
    internal void Refresh()
    {
        var columnBorderPositions = _presenter.ColumnBorderPositions;
        var rowBorderPositions = _presenter.RowBorderPositions;

        if (BordersEqual(_columnBorderPositions, columnBorderPositions)
            && BordersEqual(_rowBorderPositions, rowBorderPositions))
        {
            return;
        }

        _columnBorderPositions = columnBorderPositions;
        _rowBorderPositions = rowBorderPositions;

        UpdateHitTestLayer();
        CloseTableBorderMenu();

        if (HasSelection)
            ResetSelection();

        if (_toolbarFlyout.IsOpen)
            _toolbarFlyout.Hide();

        _columnBorderStrip.InvalidateVisual();
        _rowBorderStrip.InvalidateVisual();
        InvalidateArrange();
    }

    /// <summary>
    /// Keeps the hovered cell and button while the flyout is open, since ShowSelectionFlyout may
    /// still rely on that cell.
    /// </summary>
    private void CloseTableBorderMenu()
    {
        if (_mouseOverTableCell == null)
            return;

        if (_toolbarFlyout.IsOpen)
            return;

        _mouseOverTableCell = null;
        _toggleButton.IsVisible = false;
        InvalidateArrange();
    }

    /// <summary>
    /// The button cannot take focus, so clicking it leaves keyboard focus where it was.
    /// </summary>
    private Button CreateOverlayButton(string toolTip)
    {
        var button = new Button
        {
            Classes = { "tableOverlayIconButton" },
            Focusable = false,
            Content = new ContentPresenter
            {
                Width = 16,
                Height = 16,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center
            }
        };
        ToolTip.SetTip(button, toolTip);
        return button;
    }

    /// <summary>
    /// Resources that are missing leave the previous fill, stroke and strip brushes unchanged. The
    /// flyout presenter theme is set only when none was assigned before.
    /// </summary>
    private void ApplyTheme()
    {
        if (TryFindResource("EditorTableOverlaySelectionFill", out var fillRaw) && fillRaw is IBrush fill)
            _selectionOverlayFill = fill;

        if (TryFindResource("EditorTableOverlaySelectionStroke", out var strokeRaw) && strokeRaw is IBrush stroke)
            _selectionOverlayStroke = new Pen(stroke, 1);

        if (_toolbarFlyout.FlyoutPresenterTheme == null && TryFindResource("ContextMiniBarFlyoutPresenterTheme", out var flyoutThemeRaw) && flyoutThemeRaw is ControlTheme flyoutTheme)
            _toolbarFlyout.FlyoutPresenterTheme = flyoutTheme;

        EnsureToolbarContent();
        foreach (var (presenter, defaultResourceKey, fallbackToolTip) in _strokeIconPresenters)
            ApplyStrokeToggleContent(presenter, defaultResourceKey, fallbackToolTip);

        _columnBorderStrip.RefreshFill();
        _rowBorderStrip.RefreshFill();
    }

    /// <summary>
    /// A template needs some content to build from, so a new placeholder object is set. Without a
    /// template, the fallback text is shown instead.
    /// </summary>
    private void ApplyStrokeToggleContent(ContentPresenter iconPresenter, string defaultResourceKey, string fallbackToolTip)
    {
        var found = TryFindResource(defaultResourceKey, out var resource);
        if (found && resource is IDataTemplate template)
        {
            iconPresenter.ContentTemplate = template;
            iconPresenter.Content = new object();
            return;
        }

        iconPresenter.ContentTemplate = null;
        iconPresenter.Content = fallbackToolTip;
    }

    /// <summary>
    /// Presenters are matched by reference, so registering the same presenter again replaces its
    /// entry rather than adding a duplicate.
    /// </summary>
    private void RegisterStrokeIconPresenter(ContentPresenter presenter, string defaultResourceKey, string fallbackToolTip)
    {
        var existingIndex = -1;
        for (var i = 0; i < _strokeIconPresenters.Count; i++)
        {
            if (ReferenceEquals(_strokeIconPresenters[i].Presenter, presenter))
            {
                existingIndex = i;
                break;
            }
        }

        if (existingIndex >= 0)
            _strokeIconPresenters[existingIndex] = (presenter, defaultResourceKey, fallbackToolTip);
        else
            _strokeIconPresenters.Add((presenter, defaultResourceKey, fallbackToolTip));

        ApplyStrokeToggleContent(presenter, defaultResourceKey, fallbackToolTip);
    }

    /// <summary>
    /// Any selection change made outside this overlay hides the flyout. The cell selection survives
    /// only when KeepsCellSelection says so.
    /// </summary>
    private void OnHostSelectionChanged(object? sender, EventArgs e)
    {
        if (_suppressSelectionVisuals)
            return;

        if (_toolbarFlyout.IsOpen)
            _toolbarFlyout.Hide();

        if (KeepsCellSelection())
            return;

        ResetSelection();
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e) => UpdateMouseOverHoverState(e.GetPosition(this));

    private void OnToggleButtonClick(object? sender, RoutedEventArgs e) => ShowSelectionFlyout();

    /// <summary>
    /// Checks reference equality first, then compares length and each element.
    /// </summary>
    private static bool BordersEqual(double[] a, double[] b) => ReferenceEquals(a, b) || (a.Length == b.Length && a.SequenceEqual(b));

    /// <summary>
    /// Draws every selected cell rect, shifted from overlay coordinates into its own. For a cell at
    /// (120, 40) with bounds origin (100, 30), the rect is drawn at (20, 10). It ignores hit
    /// testing, so presses reach the table underneath.
    /// </summary>
    private sealed class SelectionRenderer : Control
    {
        private readonly TableSelectionOverlay _owner;

        public SelectionRenderer(TableSelectionOverlay owner)
        {
            _owner = owner;
            IsHitTestVisible = false;
        }

        public override void Render(DrawingContext context)
        {
            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            var origin = _owner._selectionOverlayBounds.TopLeft;
            foreach (var r in _owner._selectedCellRects!)
            {
                var rect = new Rect(r.X - origin.X, r.Y - origin.Y, r.Width, r.Height);
                context.DrawRectangle(_owner._selectionOverlayFill, _owner._selectionOverlayStroke, rect);
            }
        }
    }

    private sealed class StripHandle : Control
    {
        private readonly TableSelectionOverlay _owner;
        private readonly bool _isColumnBorder;
        /// <summary>
        /// Faint translucent gray by default; RefreshFill swaps in the theme brush when one is
        /// found.
        /// </summary>
        private IBrush _stripFillBrush = new SolidColorBrush(Color.FromArgb(20, 96, 96, 96));

        public StripHandle(TableSelectionOverlay owner, bool isColumnBorder)
        {
            _owner = owner;
            _isColumnBorder = isColumnBorder;
            Cursor = new Cursor(StandardCursorType.Hand);
        }

        public void RefreshFill()
        {
            if (TryFindResource("EditorTableOverlayStripFill", out var raw) && raw is IBrush brush)
                _stripFillBrush = brush;
        }

        /// <summary>
        /// With fewer than two borders, the whole strip is one rounded rect. Otherwise there is one
        /// segment per column or row, inset by half a grid line at inner borders but not at the
        /// outer ends. Segments shorter than 1 unit are skipped. For borders [0, 100, 250] with
        /// thickness 2, the segments are [0, 99] and [101, 250].
        /// </summary>
        public override void Render(DrawingContext context)
        {
            var bounds = new Rect(Bounds.Size);
            if (bounds.Width <= 0 || bounds.Height <= 0)
                return;

            var borders = _isColumnBorder ? _owner._columnBorderPositions : _owner._rowBorderPositions;
            if (borders.Length < 2)
            {
                context.DrawRectangle(_stripFillBrush, null, bounds, 3, 3);
                return;
            }

            var lineHalfThick = _owner.GridLineThickness / 2;
            for (var i = 0; i < borders.Length - 1; i++)
            {
                var lineStart = borders[i] + (i > 0 ? lineHalfThick : 0);
                var lineEnd = borders[i + 1] - (i < borders.Length - 2 ? lineHalfThick : 0);
                if (lineEnd - lineStart < 1)
                    continue;

                var rect = _isColumnBorder
                    ? new Rect(lineStart, 0, lineEnd - lineStart, bounds.Height)
                    : new Rect(0, lineStart, bounds.Width, lineEnd - lineStart);

                context.DrawRectangle(_stripFillBrush, null, rect, 3, 3);
            }
        }

        /// <summary>
        /// Reacts only to the left button and marks the event handled, so the press does not also
        /// move the caret in the editor.
        /// </summary>
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);
            var point = e.GetCurrentPoint(this);
            if (!point.Properties.IsLeftButtonPressed)
                return;

            _owner.SelectAtPoint(_isColumnBorder, point.Position);
            e.Handled = true;
        }
    }

    private enum SelectionMode
    {
        None = 0,
        Column = 1,
        Row = 2,
    }
}
