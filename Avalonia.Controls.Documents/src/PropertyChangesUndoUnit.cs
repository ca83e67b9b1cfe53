using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Compound undo unit containing multiple property changes that should be undone/redone as an atomic operation.
/// </summary>
internal sealed class PropertyChangesUndoUnit : IMergeableUndoUnit, IUndoUnit
{
    private readonly List<PropertyChangeUndoUnit> _changes;

    public PropertyChangesUndoUnit(List<PropertyChangeUndoUnit> changes)
    {
        // Requires at least one change; the list is copied so later edits to the caller's list do
        // not change this unit.
        if (changes == null || changes.Count == 0)
            throw new ArgumentException("Must have at least one property change", nameof(changes));
        _changes = new List<PropertyChangeUndoUnit>(changes);
    }

    public string Description
    {
        get
        {
            // One change takes its own description, for example "Change FontSize"; more give
            // "Change 3 properties".
            if (_changes.Count == 1)
                return _changes[0].Description;
            return $"Change {_changes.Count} properties";
        }
    }

    public void Undo()
    {
        // Undo changes in reverse order
        for (int i = _changes.Count - 1; i >= 0; --i)
        {
            _changes[i].Undo();
        }
    }

    public void Redo()
    {
        // Redo changes in forward order
        foreach (var change in _changes)
        {
            change.Redo();
        }
    }

    public bool CanMergeWith(IMergeableUndoUnit unit)
    {
        return false; // Never merge compound units
    }
}
