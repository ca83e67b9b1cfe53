using Avalonia.Controls.Documents.Undo;

/// <summary>
/// An undo unit that can be undone, redone and merged with another unit.
/// </summary>
internal interface IMergeableUndoUnit : IUndoUnit
{
    /// <summary>
    /// Reverts the change this unit represents.
    /// </summary>
    void Undo();

    /// <summary>
    /// Reapplies the change after an earlier Undo.
    /// </summary>
    void Redo();

    /// <summary>
    /// Returns true when this unit and the given unit can be combined into a single history entry.
    /// </summary>
    bool CanMergeWith(IMergeableUndoUnit other);
}
