/*
 * Builds a FlowDocument through chained calls that each return the same builder. The builder keeps
 * a cursor made of the current paragraph, list, list item, table, row group, row and cell. Start
 * and End methods move that cursor. Inline methods such as AddText or AddBold write into the
 * current paragraph, creating one where needed. Open lists are kept on a stack, so EndList returns
 * to the outer list.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.Metadata;

namespace Avalonia.Controls.Documents;

public sealed class FlowDocumentBuilder
{
    /// <summary>
    /// Holds the open lists with the innermost on top; _currentList is always the top entry, or
    /// null when the stack is empty.
    /// </summary>
    private readonly Stack<List> _listStack = new();
    private readonly FlowDocument _document;
    /// <summary>
    /// Target of AddText and the other inline methods. It is cleared whenever the cursor moves, so
    /// the next inline call starts a fresh paragraph in the new place.
    /// </summary>
    private Paragraph? _currentParagraph;
    private List? _currentList;
    private ListItem? _currentListItem;
    private Table? _currentTable;
    private TableRowGroup? _currentTableRowGroup;
    private TableRow? _currentTableRow;
    private TableCell? _currentTableCell;

    private FlowDocumentBuilder()
    {
        _document = new FlowDocument();
    }

    public static FlowDocumentBuilder Create() => new();

    /// <summary>
    /// Appends to the document's top-level blocks even while a list or table is open. The paragraph
    /// becomes current, so following AddText or AddBold calls extend it.
    /// </summary>
    public FlowDocumentBuilder AddParagraph(string text)
    {
        var paragraph = new Paragraph();
        paragraph.Inlines.Add(new RichRun { Text = text });
        _document.Blocks.Add(paragraph);
        _currentParagraph = paragraph;
        return this;
    }

    public FlowDocumentBuilder AddParagraph()
    {
        var paragraph = new Paragraph();
        _document.Blocks.Add(paragraph);
        _currentParagraph = paragraph;
        return this;
    }

    public FlowDocumentBuilder AddParagraph(params RichInline[] inlines)
    {
        var paragraph = new Paragraph();
        paragraph.Inlines.AddRange(inlines);
        _document.Blocks.Add(paragraph);
        _currentParagraph = paragraph;
        return this;
    }

    public FlowDocumentBuilder AddText(string text)
    {
        EnsureCurrentParagraph();
        _currentParagraph!.Inlines.Add(new RichRun { Text = text });
        return this;
    }

    public FlowDocumentBuilder AddBold(string text)
    {
        EnsureCurrentParagraph();
        var bold = new RichBold();
        bold.Inlines.Add(new RichRun { Text = text });
        _currentParagraph!.Inlines.Add(bold);
        return this;
    }

    public FlowDocumentBuilder AddItalic(string text)
    {
        EnsureCurrentParagraph();
        var italic = new RichItalic();
        italic.Inlines.Add(new RichRun { Text = text });
        _currentParagraph!.Inlines.Add(italic);
        return this;
    }

    public FlowDocumentBuilder AddUnderline(string text)
    {
        EnsureCurrentParagraph();
        var underline = new RichUnderline();
        underline.Inlines.Add(new RichRun { Text = text });
        _currentParagraph!.Inlines.Add(underline);
        return this;
    }

    public FlowDocumentBuilder AddHyperlink(string text, Uri? navigateUri = null)
    {
        EnsureCurrentParagraph();
        var hyperlink = new RichHyperlink { NavigateUri = navigateUri };
        hyperlink.Inlines.Add(new RichRun { Text = text });
        _currentParagraph!.Inlines.Add(hyperlink);
        return this;
    }

    public FlowDocumentBuilder AddInline(RichInline inline)
    {
        EnsureCurrentParagraph();
        _currentParagraph!.Inlines.Add(inline);
        return this;
    }

    public FlowDocumentBuilder AddSection(Action<SectionBuilder> configure)
    {
        var section = new Section();
        var builder = new SectionBuilder(section);
        // configure fills the section before it is appended, so the section lands after any
        // earlier blocks.
        configure(builder);
        _document.Blocks.Add(section);
        // Clearing the paragraph keeps later inline calls from going back to the paragraph before
        // the section.
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder StartList(TextMarkerStyle markerStyle = TextMarkerStyle.Disc, int startIndex = 1)
    {
        // Always goes to the document's top-level blocks and onto the stack, even when another
        // list is open; a list inside an item comes from StartNestedList.
        _currentList = new List
        {
            MarkerStyle = markerStyle,
            StartIndex = startIndex
        };
        _document.Blocks.Add(_currentList);
        _listStack.Push(_currentList);
        _currentParagraph = null;
        _currentListItem = null;
        return this;
    }

    public FlowDocumentBuilder StartNestedList(TextMarkerStyle markerStyle = TextMarkerStyle.Disc, int startIndex = 1)
    {
        // With no current item, an empty item is added first. If no list is open either,
        // AddListItem also starts a top-level list, so on an empty builder this leaves two lists
        // on the stack.
        if (_currentListItem == null)
        {
            AddListItem();
        }

        var nestedList = new List
        {
            MarkerStyle = markerStyle,
            StartIndex = startIndex
        };
        _currentListItem!.Blocks.Add(nestedList);
        _listStack.Push(nestedList);
        _currentList = nestedList;
        _currentListItem = null;
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder AddListItem(string text)
    {
        if (_currentList == null)
        {
            StartList();
        }

        // Each call adds a new item holding one paragraph with the text. That paragraph becomes
        // current, so AddBold or AddItalic continue the item's text.
        _currentListItem = new ListItem();
        var paragraph = new Paragraph();
        paragraph.Inlines.Add(new RichRun { Text = text });
        _currentListItem.Blocks.Add(paragraph);
        _currentList!.ListItems.Add(_currentListItem);
        _currentParagraph = paragraph;
        return this;
    }

    public FlowDocumentBuilder AddListItem()
    {
        if (_currentList == null)
        {
            StartList();
        }

        _currentListItem = new ListItem();
        _currentList!.ListItems.Add(_currentListItem);
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder EndList()
    {
        // An extra EndList with no open list is ignored.
        if (_listStack.Count > 0)
        {
            _listStack.Pop();
        }

        _currentList = _listStack.Count > 0 ? _listStack.Peek() : null;
        // Clearing the item means the next AddListItem adds a sibling after the item that holds
        // the nested list.
        _currentListItem = null;
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder StartTable()
    {
        _currentTable = new Table();
        _document.Blocks.Add(_currentTable);

        // Each table gets a single row group, and every row added through the builder goes into
        // it.
        _currentTableRowGroup = new TableRowGroup();
        _currentTable.RowGroups.Add(_currentTableRowGroup);

        _currentTableRow = null;
        _currentTableCell = null;
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder SetTableColumns(System.Collections.Generic.IReadOnlyList<double> widths)
    {
        // Ignored when no table is open or widths is null or empty. Otherwise the columns are
        // replaced; for example, [100, 200] gives pixel columns of 100 and 200.
        if (_currentTable == null || widths == null || widths.Count == 0)
        {
            return this;
        }

        _currentTable.Columns.Clear();
        foreach (var w in widths)
        {
            _currentTable.Columns.Add(new TableColumn { Width = new GridLength(w, GridUnitType.Pixel) });
        }
        return this;
    }

    public FlowDocumentBuilder StartTableRow()
    {
        // Starting a table here also sets _currentTableRowGroup, which the next lines rely on.
        if (_currentTable == null)
        {
            StartTable();
        }

        _currentTableRow = new TableRow();
        _currentTableRowGroup!.Rows.Add(_currentTableRow);
        _currentTableCell = null;
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder StartTableCell()
    {
        // With no open row, a row is started, and a table too if none is open.
        if (_currentTableRow == null)
        {
            StartTableRow();
        }

        _currentTableCell = new TableCell();
        _currentTableRow!.Cells.Add(_currentTableCell);
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder SetTableCellBackground(Color color)
    {
        // Only the current cell is painted; with no cell open nothing happens. AddTableCell leaves
        // its cell current, so this call can follow it.
        if (_currentTableCell != null)
        {
            _currentTableCell.Background = new SolidColorBrush(color).ToImmutable();
        }
        return this;
    }

    public FlowDocumentBuilder AddTableCell(string text)
    {
        StartTableCell();
        var paragraph = new Paragraph();
        paragraph.Inlines.Add(new RichRun { Text = text });
        _currentTableCell!.Blocks.Add(paragraph);
        _currentParagraph = paragraph;
        return this;
    }

    public FlowDocumentBuilder EndTableCell()
    {
        // The cell stays in its row, so the next StartTableCell adds to the same row.
        _currentTableCell = null;
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder EndTableRow()
    {
        // After this, StartTableCell begins a new row in the same table.
        _currentTableRow = null;
        _currentTableCell = null;
        _currentParagraph = null;
        return this;
    }

    public FlowDocumentBuilder EndTable()
    {
        // After this, StartTableRow or StartTableCell begins a new table.
        _currentTable = null;
        _currentTableRowGroup = null;
        _currentTableRow = null;
        _currentTableCell = null;
        _currentParagraph = null;
        return this;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public FlowDocument GetDocument() => _document;

    public FlowDocument Build()
    {
        // TextDocument is read and discarded, so whatever its getter does on access happens before
        // the document is returned; GetDocument skips this.
        _ = _document.TextDocument;
        return _document;
    }

    private void EnsureCurrentParagraph()
    {
        if (_currentParagraph == null)
        {
            _currentParagraph = new Paragraph();
            // The current table cell takes priority over the current list item, which takes
            // priority over the document's top-level blocks. The paragraph is created once and
            // reused until the cursor moves.
            if (_currentTableCell != null)
            {
                _currentTableCell.Blocks.Add(_currentParagraph);
            }
            else if (_currentListItem != null)
            {
                _currentListItem.Blocks.Add(_currentParagraph);
            }
            else
            {
                _document.Blocks.Add(_currentParagraph);
            }
        }
    }
}
