using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.Undo;

/// <summary>
/// Collects the text changes made during one change block.
/// </summary>
internal sealed class ChangeBatch
{
    private readonly List<TextChangeEventArgs> _changes = new List<TextChangeEventArgs>();
    private ChangeOrigin _origin;
    private IUndoUnit? _undoUnit;

    /// <summary>
    /// Returns the live list, so later Add and Reset calls show through it.
    /// </summary>
    public IReadOnlyList<TextChangeEventArgs> Changes => _changes;

    public bool HasChanges => _changes.Count > 0;

    public ChangeOrigin Origin
    {
        get => _origin;
        set => _origin = value;
    }

    public IUndoUnit? UndoUnit
    {
        get => _undoUnit;
        set => _undoUnit = value;
    }

    /// <summary>The origin under the name the text model records it by.</summary>
    public ChangeOrigin UndoState
    {
        get => _origin;
        set => _origin = value;
    }

    public void Add(TextChangeEventArgs change) => _changes.Add(change);

    /// <summary>
    /// Origin returns to Edit and UndoUnit to null, so a reused batch starts like a new one.
    /// </summary>
    public void Reset()
    {
        _changes.Clear();
        Origin = ChangeOrigin.Edit;
        UndoUnit = null;
    }
}
