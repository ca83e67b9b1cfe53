using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Avalonia.Controls.Documents.Undo;

/// <summary>
/// The no-op <see cref="IUndoManager"/> implementation.
/// </summary>
[EditorBrowsable(EditorBrowsableState.Never)]
public sealed class NullUndoManager : IUndoManager, IDisposable, IUndoHistory
{
    /// <summary>
    /// The private constructor leaves Instance as the only object.
    /// </summary>
    private NullUndoManager() { }

    /// <summary>
    /// Gets the singleton instance of the <see cref="NullUndoManager"/> class.
    /// </summary>
    public static NullUndoManager Instance { get; } = new NullUndoManager();

    /// <inheritdoc />
    public int UndoLimit { get; set; } = 1;

    /// <inheritdoc />
    public bool IsEnabled { get; set; }

    /// <inheritdoc />
    public bool CanUndo => false;

    /// <inheritdoc />
    public bool CanRedo => false;

    /// <inheritdoc />
    public event EventHandler? StateChanged
    {
        add { /* intentionally left blank */ }
        remove { /* intentionally left blank */ }
    }

    /// <inheritdoc />
    public IUndoUnit? Undo() => null;

    /// <inheritdoc />
    public IUndoUnit? Redo() => null;

    /// <inheritdoc />
    public void Clear() { /* intentionally left blank */ }

    /// <inheritdoc />
    public IUndoScope BeginUndoUnit(
        string? description,
        SelectionSnapshot? selectionBefore = null)
    {
        // Every scope is the same shared object whose unit is EmptyUndoUnit.
        return NullUndoScope.Instance2;
    }

    /// <inheritdoc />
    public void Record(IUndoUnit unit) { /* intentionally left blank */ }

    /// <inheritdoc />
    public IReadOnlyList<IUndoUnit> UndoUnits => Array.Empty<IUndoUnit>();

    /// <inheritdoc />
    public IReadOnlyList<IUndoUnit> RedoUnits => Array.Empty<IUndoUnit>();

    /// <inheritdoc />
    public void Dispose() { /* intentionally left blank */ }

    private sealed class NullUndoScope : IUndoScope, IDisposable
    {
        public static NullUndoScope Instance2 { get; } = new NullUndoScope();

        public IUndoUnit Unit => EmptyUndoUnit.Instance;

        public void SetSelectionAfter(SelectionSnapshot? selectionAfter) { /* intentionally left blank */ }
        public void Dispose() { /* intentionally left blank */ }
    }

}
