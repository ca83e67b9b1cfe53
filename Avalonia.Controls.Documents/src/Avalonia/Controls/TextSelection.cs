using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Undo;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Serialization.Snapshot;

namespace Avalonia.Controls;

/// <summary>
/// Represents a selection in RichTextView.
/// </summary>
public class TextSelection : TextRange
{
    /// <summary>
    /// Subscribes for the life of the document; the handler stays attached after the selection is
    /// dropped, so the document keeps this selection reachable.
    /// </summary>
    public TextSelection(TextDocument document) : base(document)
    {
        document.TextChanged += OnDocumentTextChanged;
    }
    
    /// <summary>
    /// Handles document text changes to maintain selection validity.
    /// </summary>
    private void OnDocumentTextChanged(object? sender, TextChangeEventArgs e)
    {
        // Change kinds not listed here leave both ends untouched.
        switch (e.Kind)
        {
            case DocumentChangeKind.Insert:
                ShiftPositionsForInsert(e.Offset, e.NewLength);
                break;

            case DocumentChangeKind.Delete:
                ShiftPositionsForDelete(e.Offset, e.OldLength);
                break;

            case DocumentChangeKind.Replace:
                ShiftPositionsForReplace(e.Offset, e.OldLength, e.NewLength);
                break;
        }
    }

    /// <summary>
    /// Null means ordinary text selection; a non-empty list switches formatting, toggling and
    /// clearing to whole-cell mode.
    /// </summary>
    private IReadOnlyList<TableCell>? _cellSelection;
    /// <summary>
    /// True only while SetSelectedTableCells raises Changed, so OnChanged keeps the cell list it
    /// has just been given.
    /// </summary>
    private bool _isInternalNotification;
    /// <summary>
    /// True when the anchor lies after the caret; Start and End stay ordered, and this flag alone
    /// records which end is fixed.
    /// </summary>
    private bool _isFlipped;
    /// <summary>
    /// Values are boxed and keyed by property; the typed accessors cast them back, so a value
    /// stored under a property must match that property's type.
    /// </summary>
    private readonly Dictionary<AvaloniaProperty, object?> _springLoadedProperties = new Dictionary<AvaloniaProperty, object?>();

    /// <summary>
    /// Gets the current cell selection, or <c>null</c> if no cells are selected.
    /// </summary>
    internal IReadOnlyList<TableCell>? SelectedTableCells => _cellSelection;

    /// <summary>
    /// Sets the cell selection and raises <see cref="TextRange.Changed"/> so that
    /// listeners (e.g. RichTextView) can update their rendering.
    /// </summary>
    /// <param name="cells">The selected cells, or <c>null</c> to clear cell selection.</param>
    /// <param name="notify">Whether to raise <see cref="TextRange.Changed"/>. Default is <c>true</c>.</param>
    internal void SetSelectedTableCells(IReadOnlyList<TableCell>? cells, bool notify = true)
    {
        // Compares by reference, so passing a new list with the same cells still replaces the
        // selection and notifies.
        if (ReferenceEquals(_cellSelection, cells))
            return;

        _cellSelection = cells;

        if (!notify)
            return;

        // Guard against re-entrancy: OnChanged() would null out _cellSelection
        // when _isInternalNotification is false, so we must prevent that.
        _isInternalNotification = true;
        try
        {
            OnChanged();
        }
        finally
        {
            _isInternalNotification = false;
        }
    }

    /// <summary>
    /// Any change raised without the internal flag, such as a caret move or an edit, drops cell
    /// mode before listeners run.
    /// </summary>
    protected override void OnChanged()
    {
        // When not a targeted cell-selection notification, clear
        // cell selection so that normal text operations restore row highlighting.
        if (!_isInternalNotification)
            _cellSelection = null;

        base.OnChanged();
    }

    // ── Formatting ──────────────────────────────────────────────

    public override void ApplyPropertyValue<T>(StyledProperty<T> property, T value)
    {
        var cells = _cellSelection;
        // Cell mode takes priority over the text range, even when the text selection itself is
        // empty.
        if (cells is { Count: > 0 })
        {
            ApplyPropertyValueToCells(cells, property, value);
            return;
        }

        // With a collapsed caret there is no range to format, so the value goes onto the adjacent
        // element or waits for the next typed text.
        if (IsEmpty)
        {
            // Apply property to the element at the caret position immediately.
            // If no existing element is available, fall back to spring-loading so
            // that newly typed content inherits the property value.
            if (TextDocument?.SetPropertyAtPointer(CaretPosition, property, value) != true)
            {
                // Kept until the next Select, ExtendTo or ClearSpringloadProperties.
                SetSpringloadProperty(property, value);
            }

            // Notify that formatting state changed (triggers formatting state update)
            OnChanged();
        }
        else
        {
            // The base class changes the document, and its Changed event ends cell mode through
            // OnChanged.
            base.ApplyPropertyValue(property, value);
        }
    }

    /// <summary>
    /// Applies a property value to all text within the specified cells as a single undo unit.
    /// </summary>
    private void ApplyPropertyValueToCells<TProp>(IReadOnlyList<TableCell> cells, StyledProperty<TProp> property, TProp value)
    {
        // Scope is null when there is no document or undo manager; the loop still runs, but the
        // edits are not grouped.
        using var scope = TextDocument?.UndoManager?.BeginUndoUnit("Format Cells");
        foreach (var cell in cells)
        {
            var cellRange = cell.ContentRange;
            // Empty cells are skipped, so ApplyPropertyValue never runs on a zero-length range.
            if (cellRange is not null && !cellRange.IsEmpty)
                cellRange.ApplyPropertyValue(property, value);
        }
    }

    /// <summary>
    /// Clears the content of all selected cells.
    /// </summary>
    /// <returns>The content start of the first selected cell, or <c>null</c> if nothing was cleared.</returns>
    internal TextPointer? DeleteSelectedCells()
    {
        var cells = _cellSelection;
        if (cells is not { Count: > 0 })
            return null;

        var tableContainer = TextDocument;
        if (tableContainer is null)
            return null;

        // Find the enclosing table to group all deletions under one undo unit.
        var sourceTable = TextDocument.FindTable(cells[0].Model);
        if (sourceTable == null)
            return null;

        // Clear content of each cell
        using (tableContainer.BeginNodeChange(sourceTable))
        {
            foreach (var cell in cells)
            {
                var cellRange = cell.ContentRange;
                if (cellRange is not null && !cellRange.IsEmpty)
                    cellRange.DeleteText(false);
            }
        }

        // Returns the first cell's start even if every cell was already empty and nothing was
        // deleted.
        return cells[0].ContentStart;
    }

    /// <summary>
    /// Both ends are derived from Start/End and the flip flag, so they always follow the stored
    /// positions as they shift.
    /// </summary>
    public TextPointer AnchorPosition => _isFlipped ? End : Start;
    public TextPointer CaretPosition => _isFlipped ? Start : End;

    /// <param name="moving">The position to move to (caret position). Can be before <paramref name="anchor"/>.</param>
    /// <summary>
    /// Selects a range of text between the specified anchor and moving positions.
    /// </summary>
    /// <param name="anchor">The anchor position (fixed end). Can be before <paramref name="moving"/>.</param>
    /// <exception cref="ArgumentNullException">Thrown when either parameter is null.</exception>
    /// <exception cref="ArgumentException">Thrown when either parameter is not attached to the same document as this selection.</exception>
    public void Select(TextPointer anchor, TextPointer moving)
    {
        ValidatePointer(anchor, nameof(anchor));
        ValidatePointer(moving, nameof(moving));

        // Equal pointers give 0, so a collapsed selection is never flipped.
        var compareResult = anchor.CompareTo(moving);

        _isFlipped = compareResult > 0;

        // Normalize: always store Start <= End (LogicalDirection.Forward is fine for both ends)
        if (_isFlipped)
        {
            SetPositions(moving, anchor);
        }
        else
        {
            SetPositions(anchor, moving);
        }

        // Clear springloaded properties when selection changes
        ClearSpringloadProperties();
    }

    /// <summary>
    /// Selects all content in the document.
    /// </summary>
    public void SelectAll()
    {
        if (TextDocument == null)
            return;

        Select(TextDocument.ContentStart, TextDocument.ContentEnd);
    }

    /// <summary>
    /// Extends the selection to the specified position while keeping the anchor fixed.
    /// </summary>
    /// <param name="position">The position to extend the selection to.</param>
    /// <exception cref="ArgumentNullException">Thrown when position is null.</exception>
    /// <exception cref="ArgumentException">Thrown when position is not attached to the same document as this selection.</exception>
    public void ExtendTo(TextPointer position)
    {
        ValidatePointer(position, nameof(position));

        // The anchor is read before _isFlipped is overwritten; swapping these steps would take the
        // anchor from the wrong end.
        var anchor = AnchorPosition;
        var compareResult = anchor.CompareTo(position);

        // Example: anchor at 10, extend to 4 gives flipped, Start 4, End 10; the caret becomes 4
        // and the anchor stays at 10.
        _isFlipped = compareResult > 0;

        // Normalize: always store Start <= End (LogicalDirection.Forward is fine for both ends)
        if (_isFlipped)
        {
            SetPositions(position, anchor);
        }
        else
        {
            SetPositions(anchor, position);
        }

        // Clear springloaded properties when selection changes
        ClearSpringloadProperties();
    }

    /// <summary>
    /// Moves the selection to the specified position, optionally extending from the current selection.
    /// </summary>
    /// <param name="position">The position to move to.</param>
    /// <param name="extendSelection">True to extend from current selection; false to collapse to position.</param>
    /// <exception cref="ArgumentNullException">Thrown when position is null.</exception>
    /// <exception cref="ArgumentException">Thrown when position is not attached to the same document as this selection.</exception>
    public void MoveTo(TextPointer position, bool extendSelection)
    {
        if (extendSelection)
        {
            ExtendTo(position);
        }
        else
        {
            Select(position, position);
        }
    }

    /// <summary>
    /// Clears the selection, collapsing it to the current caret position.
    /// </summary>
    public void ClearSelection()
    {
        // Collapses to the moving end; the anchor end is lost.
        var currentPosition = CaretPosition;
        Select(currentPosition, currentPosition);
    }

    /// <summary>
    /// Inserts a document snapshot and places the caret at the end of the selection.
    /// </summary>
    /// <param name="snapshot">The snapshot representing the content to insert.</param>
    public override void InsertSnapshot(DocumentSnapshot snapshot)
    {
        base.InsertSnapshot(snapshot);
        var position = End;
        // Collapsing also clears spring-loaded properties, so pending formatting does not carry
        // past a paste.
        Select(position, position);
    }

    public override TextPointer Delete()
    {
        var deletionOffset = base.Delete();
        Select(deletionOffset, deletionOffset);
        return deletionOffset;
    }

    /// <summary>
    /// Sets a spring-loaded property to be applied to the next inserted text.
    /// </summary>
    /// <typeparam name="T">The type of property value.</typeparam>
    /// <param name="property">The formatting property to spring-load.</param>
    /// <param name="value">The property value to spring-load.</param>
    public void SetSpringloadProperty<T>(StyledProperty<T> property, T value)
    {
        // The null-forgiving operator only hides the warning; a null value is still stored and
        // counts as set.
        _springLoadedProperties[property] = value!;
    }

    /// <summary>
    /// Tries to get a spring-loaded property value.
    /// </summary>
    /// <typeparam name="T">The type of property value.</typeparam>
    /// <param name="property">The property to query.</param>
    /// <param name="value">When this method returns, contains the spring-loaded value if the property is set.</param>
    /// <returns>True if the property is spring-loaded; otherwise, false.</returns>
    public bool TryGetSpringloadProperty<T>(StyledProperty<T> property, out T? value)
    {
        if (_springLoadedProperties.TryGetValue(property, out var rawValue))
        {
            // The unboxing cast throws InvalidCastException if a value of another type was stored
            // under this property.
            value = (T?)rawValue;
            return true;
        }
        value = default;
        return false;
    }

    /// <summary>
    /// Clears a spring-loaded property.
    /// </summary>
    /// <param name="property">The property to clear.</param>
    public void ClearSpringloadProperty(AvaloniaProperty property)
    {
        _springLoadedProperties.Remove(property);
    }

    /// <summary>
    /// Clears all spring-loaded properties.
    /// </summary>
    public void ClearSpringloadProperties()
    {
        _springLoadedProperties.Clear();
    }

    /// <summary>
    /// Gets all spring-loaded properties.
    /// </summary>
    /// <returns>A read-only dictionary of spring-loaded properties.</returns>
    public IReadOnlyDictionary<AvaloniaProperty, object?> GetSpringloadProperties()
    {
        // Returns the live dictionary, so callers see later changes; only the read-only view keeps
        // them from editing it.
        return _springLoadedProperties;
    }

    /// <summary>
    /// Toggles a property value. If the current value equals onValue, applies offValue; otherwise applies onValue.
    /// </summary>
    /// <typeparam name="T">The type of property value.</typeparam>
    /// <param name="property">The formatting property to toggle.</param>
    /// <param name="onValue">The first property value to apply and check against for toggle.</param>
    /// <param name="offValue">The second property value to toggle to.</param>
    public void TogglePropertyValue<T>(StyledProperty<T> property, T onValue, T offValue)
    {
        // Toggle on all selected cells when in cell selection mode.
        var cells = _cellSelection;
        if (cells is { Count: > 0 })
        {
            // Determine if current cell selection value is the onValue;
            // if so, toggle to offValue, otherwise toggle to onValue.
            var toggleValue = true;
            // Cells count as "on" only when every non-empty cell reports onValue; one differing or
            // mixed cell turns all cells on.
            foreach (var cell in cells)
            {
                var cellRange = cell.ContentRange;
                // Empty cells are ignored, so when every cell is empty toggleValue stays true and
                // offValue is applied.
                if (cellRange is not null && !cellRange.IsEmpty
                    && (!cellRange.TryGetPropertyValue(property, out var cv) || !EqualityComparer<T>.Default.Equals(cv, onValue)))
                {
                    toggleValue = false;
                    break;
                }
            }
            ApplyPropertyValueToCells(cells, property, toggleValue ? offValue : onValue);
            return;
        }

        if (IsEmpty)
        {
            // Check for spring-loaded value first, otherwise get from current element
            T currentValue;
            if (TryGetSpringloadProperty(property, out var springLoadedValue))
            {
                // Use spring-loaded value
                currentValue = springLoadedValue!;
            }
            else
            {
                // Use current element's value as fallback
                currentValue = GetLocalOrInheritedValue(property);
            }

            // Determine the value to apply based on current value
            var valueToApply = EqualityComparer<T>.Default.Equals(currentValue, onValue) ? offValue : onValue;

            // Check if the valueToApply matches the default value - if so, clear spring-loaded properties
            // Otherwise, just toggle the property seamlessly without creating new elements
            var defaultValue = GetLocalOrInheritedValue(property);
            // defaultValue is read the same way as the fallback for currentValue, so with no
            // spring-loaded value this holds whenever the toggle stays on the caret's own value;
            // the spring-loaded entry is then removed instead of stored.
            if (EqualityComparer<T>.Default.Equals(valueToApply, defaultValue))
            {
                // Value is the default value - clear spring-loaded properties (TogglePropertyValue seamless behavior)
                ClearSpringloadProperty(property);
            }
            else
            {
                // Try to apply property seamlessly to existing element before caret
                if (TextDocument?.SetPropertyAtPointer(CaretPosition, property, valueToApply) == true)
                {
                    // Property was applied successfully to existing element
                    // No spring-loaded properties needed
                    ClearSpringloadProperty(property);
                }
                else
                {
                    // No adjacent element found - set spring-loaded for next text
                    SetSpringloadProperty(property, valueToApply);
                }
            }

            // Notify that formatting state changed (triggers formatting state update)
            OnChanged();
        }
        else
        {
            // For non-empty selections, check current value and toggle
            if (TryGetPropertyValue(property, out var currentValue) && EqualityComparer<T>.Default.Equals(currentValue, onValue))
            {
                // Apply off value
                ApplyPropertyValue(property, offValue);
            }
            else
            {
                // Apply on value
                ApplyPropertyValue(property, onValue);
            }
        }
    }

    /// <summary>
    /// Gets the current property value at the caret position.
    /// </summary>
    internal T GetLocalOrInheritedValue<T>(StyledProperty<T> property)
    {
        // The null checks fall back to the property's default registered for RichTextElement
        // rather than the concrete element type.
        var caretPos = CaretPosition;
        if (caretPos == null)
            return property.GetDefaultValue(typeof(RichTextElement));

        var element = caretPos.GetContainingElement();
        if (element == null)
            return property.GetDefaultValue(typeof(RichTextElement));

        // Walk up the element tree to find the first element with the property set
        var current = element;
        // Takes the nearest ancestor with a local value; the walk ends at the first parent that is
        // not a RichTextElement.
        while (current != null)
        {
            if (current.IsSet(property))
            {
                return current.GetValue(property);
            }
            current = current.Parent as RichTextElement;
        }

        // Fallback to the element's current value
        return element.GetValue(property);
    }

    /// <summary>
    /// Gets the Block element that contains the start of this selection.
    /// </summary>
    /// <returns>
    /// The containing Block element (Paragraph, Heading, TableCell, etc.),
    /// or null if the selection is not within a block element.
    /// </returns>
    public Block? GetContainingBlock()
    {
        // Uses Start rather than the caret, so a backward selection still reports the block at its
        // earlier end.
        StyledElement? element = Start.GetContainingElement();

        // Walk up the tree to find a Block
        while (element != null)
        {
            if (element is Block block)
                return block;

            element = element.Parent;
        }

        return null;
    }

    /// <summary>The selected table cells; null without a cell selection.</summary>
    internal IReadOnlyList<TableCell>? CellSelection => _cellSelection;

    /// <summary>The content start of the first selected cell; null without a cell selection.</summary>
    internal TextPointer? GetFirstSelectedCellStart() => _cellSelection is { Count: > 0 } cells ? cells[0].ContentStart : null;

    public void MoveTo(TextPointer position) => MoveTo(position, false);

    internal T GetCurrentValue<T>(StyledProperty<T> property) => GetLocalOrInheritedValue(property);

    private void ValidatePointer(TextPointer? pointer, string paramName)
    {
        if (pointer is null)
            throw new ArgumentNullException(paramName);

        // Compares by reference; pointers from another document instance are rejected even if the
        // content is the same.
        if (pointer.TextDocument != TextDocument)
            throw new ArgumentException("Pointer must belong to the same document", paramName);
    }
}
