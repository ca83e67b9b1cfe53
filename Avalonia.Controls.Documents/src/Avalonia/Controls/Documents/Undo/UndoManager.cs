/*
 * Records document edits as undo units and replays them. SelectionSnapshot freezes a selection's
 * two positions, with node-local offsets and node paths, so that a unit can carry the selection
 * before and after it. UndoManager keeps two bounded UndoBuffer stacks: Push and Record put a new
 * unit on the undo stack and empty the redo stack, while BeginUndoUnit opens a composite group
 * that collects the units pushed until its scope is disposed. Groups nest, and a closed inner
 * group joins its parent. Undo and Redo move one unit between the stacks and set flags that make
 * recording ignore edits made while it replays.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Undo;

/// <summary>
/// Immutable snapshot of a selection's anchor and moving positions.
/// </summary>
public readonly struct SelectionSnapshot : IEquatable<SelectionSnapshot>
{
    /// <summary>
    /// Capture stores clones of the selection's pointers here, not the live pointers; when anchor
    /// and caret were one object, both fields hold the same clone.
    /// </summary>
    private readonly TextModel.TextPointer _anchor;
    private readonly int _anchorLeafOffset;
    /// <summary>
    /// Node path from GetPath, shared by both ends when anchor and caret were the same object.
    /// </summary>
    private readonly int[] _anchorPath;
    private readonly TextModel.TextPointer _moving;
    private readonly int _movingLeafOffset;
    private readonly int[] _movingPath;

    internal SelectionSnapshot(
        TextModel.TextPointer anchor,
        int anchorLeafOffset,
        int[] anchorPath,
        TextModel.TextPointer moving,
        int movingLeafOffset,
        int[] movingPath)
    {
        _anchor = anchor;
        _anchorLeafOffset = anchorLeafOffset;
        _anchorPath = anchorPath;
        _moving = moving;
        _movingLeafOffset = movingLeafOffset;
        _movingPath = movingPath;
    }

    /// <summary>
    /// Gets the selection anchor pointer.
    /// </summary>
    public TextModel.TextPointer Anchor => _anchor;

    /// <summary>
    /// Gets the selection anchor leaf-local offset.
    /// </summary>
    public int AnchorLeafOffset => _anchorLeafOffset;

    /// <summary>
    /// Gets the node path of the selection anchor.
    /// </summary>
    internal int[] AnchorPath => _anchorPath;

    /// <summary>
    /// Gets the selection moving/caret pointer.
    /// </summary>
    public TextModel.TextPointer Moving => _moving;

    /// <summary>
    /// Gets the selection moving/caret leaf-local offset.
    /// </summary>
    public int MovingLeafOffset => _movingLeafOffset;

    /// <summary>
    /// Gets the node path of the selection moving/caret position.
    /// </summary>
    internal int[] MovingPath => _movingPath;

    /// <summary>
    /// Gets a value indicating whether the selection is empty.
    /// </summary>
    public bool IsEmpty =>
        ReferenceEquals(_anchor, _moving)
        || (_anchor is not null
            && _moving is not null
            && _anchor.Offset == _moving.Offset
            && _anchor.LogicalDirection == _moving.LogicalDirection);

    /// <summary>
    /// Captures a snapshot of the given selection.
    /// </summary>
    /// <param name="selection">The source selection.</param>
    /// <returns>A selection snapshot.</returns>
    public static SelectionSnapshot Capture(TextSelection selection)
    {
        if (selection is null)
            throw new ArgumentNullException(nameof(selection));

        var anchor = selection.AnchorPosition;
        var caret = selection.CaretPosition;
        // A single shared pointer is cloned, measured and given a path only once, and both ends
        // keep that one object, which also makes IsEmpty true by reference.
        var sameReference = ReferenceEquals(anchor, caret);
        var anchorClone = anchor.Clone();
        var caretClone = sameReference ? anchorClone : caret.Clone();
        // The leaf offset is the absolute offset minus the node's start: an anchor at 57 in a node
        // starting at 50 gives 7.
        var anchorLeafOffset = anchor.Offset - anchor.Node.AbsoluteOffset;
        var caretLeafOffset = sameReference ? anchorLeafOffset : caret.Offset - caret.Node.AbsoluteOffset;
        var anchorPath = anchor.Node.GetPath();
        var caretPath = sameReference ? anchorPath : caret.Node.GetPath();

        return new SelectionSnapshot(
            anchorClone,
            anchorLeafOffset,
            anchorPath,
            caretClone,
            caretLeafOffset,
            caretPath);
    }

    /// <summary>
    /// Determines whether this selection equals another selection.
    /// </summary>
    /// <param name="other">The other selection.</param>
    /// <returns>True if the selections are equal, otherwise false.</returns>
    public bool Equals(SelectionSnapshot other) =>
        ReferenceEquals(_anchor, other._anchor) &&
        _anchorLeafOffset == other._anchorLeafOffset &&
        _anchorPath == other._anchorPath &&
        ReferenceEquals(_moving, other._moving) &&
        _movingLeafOffset == other._movingLeafOffset &&
        _movingPath == other._movingPath;

    /// <inheritdoc />
    public override bool Equals(object? obj) =>
        obj is SelectionSnapshot other && Equals(other);

    /// <inheritdoc />
    public override int GetHashCode() =>
        HashCode.Combine(_anchor, _anchorLeafOffset, _moving, _movingLeafOffset);

    /// <summary>Determines whether two selection snapshots are equal.</summary>
    public static bool operator ==(SelectionSnapshot left, SelectionSnapshot right) =>
        left.Equals(right);

    /// <summary>Determines whether two selection snapshots are not equal.</summary>
    public static bool operator !=(SelectionSnapshot left, SelectionSnapshot right) =>
        !left.Equals(right);
}

/// <summary>
/// Keeps the undo and redo history of a document.
/// </summary>
public class UndoManager : IUndoManager, IDisposable, IUndoHistory
{
    /// <summary>
    /// Both stacks share one limit through UndoLimit, and index 0 of each is its newest unit.
    /// </summary>
    private readonly UndoBuffer _undoStack;
    private readonly UndoBuffer _redoStack;
    /// <summary>
    /// True only while Undo or Redo runs a unit; Push, BeginUndoUnit, CanUndo and CanRedo check
    /// these, so edits made during replay are not recorded and replays cannot nest.
    /// </summary>
    private bool _isUndoing;
    private bool _isRedoing;
    /// <summary>
    /// The unit being replayed, exposed through CurrentUnit; it is null outside Undo and Redo and
    /// is reset in finally even if the unit throws.
    /// </summary>
    private IUndoUnit? _currentUnit;
    /// <summary>
    /// Open composite groups with the innermost on top; while any group is open, pushed units go
    /// into the top group instead of the undo stack.
    /// </summary>
    private readonly Stack<CompositeUndoUnit> _openGroups = new Stack<CompositeUndoUnit>();
    /// <summary>
    /// When false, Push and BeginUndoUnit record nothing and CanUndo and CanRedo are false, but the
    /// existing history is kept.
    /// </summary>
    private bool _isEnabled = true;

    /// <summary>
    /// A limit of zero or less makes UndoBuffer throw here.
    /// </summary>
    public UndoManager(int undoLimit = 100)
    {
        _undoStack = new UndoBuffer(undoLimit);
        _redoStack = new UndoBuffer(undoLimit);
    }

    internal IUndoUnit? CurrentUnit => _currentUnit;

    /// <summary>
    /// Reports Undo while a unit is being undone, Redo while one is redone, and Edit otherwise.
    /// </summary>
    internal ChangeOrigin CurrentOrigin
    {
        get
        {
            if (_isUndoing)
                return ChangeOrigin.Undo;

            return _isRedoing ? ChangeOrigin.Redo : ChangeOrigin.Edit;
        }
    }

    public bool IsEnabled
    {
        get => _isEnabled;
        set
        {
            // Setting the same value raises no StateChanged.
            if (_isEnabled == value)
                return;

            _isEnabled = value;
            RaiseStateChanged();
        }
    }

    public bool CanUndo => _isEnabled && _undoStack.Count > 0 && !_isUndoing && !_isRedoing;

    public bool CanRedo => _isEnabled && _redoStack.Count > 0 && !_isUndoing && !_isRedoing;

    /// <summary>
    /// Setting applies one limit to both stacks, drops their oldest units if they now exceed it,
    /// and raises StateChanged even when the value is unchanged.
    /// </summary>
    public int UndoLimit
    {
        get => _undoStack.Limit;
        set
        {
            _undoStack.Limit = value;
            _redoStack.Limit = value;
            RaiseStateChanged();
        }
    }

    public event EventHandler? StateChanged;

    public IReadOnlyList<IUndoUnit> UndoUnits => _undoStack;

    public IReadOnlyList<IUndoUnit> RedoUnits => _redoStack;

    public IUndoUnit? Undo()
    {
        if (!CanUndo)
            return null;

        // The unit is popped before it runs, so it reaches the redo stack only if its Undo returns
        // without throwing.
        IMergeableUndoUnit unit = _undoStack.Pop();
        try
        {
            _isUndoing = true;
            _currentUnit = unit;
            unit.Undo();
        }
        finally
        {
            _currentUnit = null;
            _isUndoing = false;
        }

        // After a successful undo the unit moves to the redo stack, and StateChanged reports the
        // new CanUndo and CanRedo values.
        _redoStack.Push(unit);
        RaiseStateChanged();
        return unit;
    }

    public IUndoUnit? Redo()
    {
        if (!CanRedo)
            return null;

        // Mirrors Undo with the stacks swapped and the redo flag set.
        IMergeableUndoUnit unit = _redoStack.Pop();
        try
        {
            _isRedoing = true;
            _currentUnit = unit;
            unit.Redo();
        }
        finally
        {
            _currentUnit = null;
            _isRedoing = false;
        }

        _undoStack.Push(unit);
        RaiseStateChanged();
        return unit;
    }

    public void Clear()
    {
        _undoStack.Clear();
        _redoStack.Clear();
        // Open groups are dropped too, so disposing their scopes afterwards finds no matching
        // group and does nothing.
        _openGroups.Clear();
        RaiseStateChanged();
    }

    /// <summary>
    /// A disabled or replaying manager returns the shared scope that ignores everything. Otherwise
    /// a new group becomes the innermost one, and only an outermost group stores selectionBefore,
    /// since nested groups end up inside it.
    /// </summary>
    public IUndoScope BeginUndoUnit(string description, SelectionSnapshot? selectionBefore = default)
    {
        if (!_isEnabled || _isUndoing || _isRedoing)
            return EmptyUndoScope.Instance;

        var group = new CompositeUndoUnit(description);
        if (_openGroups.Count == 0)
            group.SelectionBefore = selectionBefore;

        _openGroups.Push(group);
        return new UndoScope(this, group);
    }

    /// <summary>
    /// Closes a group only when it is the innermost open one; a scope disposed out of order, or
    /// after Clear, leaves the stack untouched.
    /// </summary>
    internal void EndGroup(CompositeUndoUnit group)
    {
        if (_openGroups.Count == 0)
            return;

        if (!ReferenceEquals(_openGroups.Peek(), group))
            return;

        _openGroups.Pop();
        CommitGroup(group);
    }

    /// <summary>
    /// Accepts only units that also implement IMergeableUndoUnit and throws ArgumentException for
    /// any other unit.
    /// </summary>
    public void Record(IUndoUnit unit)
    {
        if (unit is not IMergeableUndoUnit action)
            throw new ArgumentException("Unit must implement IUndoAction.", nameof(unit));

        Push(action);
    }

    internal void Push(IMergeableUndoUnit action)
    {
        if (action is null)
            throw new ArgumentNullException(nameof(action));

        // Ignored while disabled or replaying, so the edits made by Undo and Redo are not recorded
        // again.
        if (!_isEnabled || _isUndoing || _isRedoing)
            return;

        // Inside a group the unit is only collected; StateChanged waits until the outermost group
        // commits.
        if (_openGroups.Count > 0)
        {
            _openGroups.Peek().Add(action);
            return;
        }

        // A new entry on the undo stack invalidates the redo history, so that history is emptied.
        _undoStack.Push(action);
        _redoStack.Clear();
        RaiseStateChanged();
    }

    private void CommitGroup(CompositeUndoUnit group)
    {
        // A group that collected nothing is discarded, so empty scopes leave no entry in the
        // history.
        if (!group.HasActions)
            return;

        // EndGroup has already popped this group, so the top is its parent; disposing an inner
        // scope within an outer one adds the inner group as a single unit of the outer group.
        if (_openGroups.Count > 0)
        {
            _openGroups.Peek().Add(group);
            return;
        }

        _undoStack.Push(group);
        _redoStack.Clear();
        RaiseStateChanged();
    }

    private void RaiseStateChanged() => StateChanged?.Invoke(this, EventArgs.Empty);

    /// <summary>
    /// Disposing only clears both histories and the open groups.
    /// </summary>
    public void Dispose() => Clear();

    /// <summary>
    /// Handle returned by BeginUndoUnit; disposing it closes its group, and any later Dispose call
    /// is ignored.
    /// </summary>
    internal sealed class UndoScope : IUndoScope, IDisposable
    {
        private readonly UndoManager _manager;
        private readonly CompositeUndoUnit _unit;
        private bool _disposed;

        public UndoScope(UndoManager manager, CompositeUndoUnit unit)
        {
            _manager = manager;
            _unit = unit;
        }

        public IUndoUnit Unit => _unit;

        public void SetSelectionAfter(SelectionSnapshot? selection)
        {
            // Only the scope of the single open outermost group may set SelectionAfter; calls from
            // nested scopes, or after the group has closed, are ignored.
            if (_manager._openGroups.Count == 1 && ReferenceEquals(_manager._openGroups.Peek(), _unit))
                _unit.SelectionAfter = selection;
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _manager.EndGroup(_unit);
        }
    }

    /// <summary>
    /// Returned when recording is off or a unit is replaying, so callers can use a scope in every
    /// case; it reports the shared empty unit and does nothing.
    /// </summary>
    internal sealed class EmptyUndoScope : IUndoScope, IDisposable
    {
        private static readonly EmptyUndoScope s_instance = new EmptyUndoScope();

        public static EmptyUndoScope Instance => s_instance;

        public IUndoUnit Unit => EmptyUndoUnit.Instance;

        public void SetSelectionAfter(SelectionSnapshot? selection)
        {
        }

        public void Dispose()
        {
        }
    }
}
