using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// The index selection of one chart or series. It follows the owner's SelectionMode, lets
/// SelectionChanging veto a change, writes the first selected index back through the callback
/// and asks the owner to redraw.
/// </summary>
internal sealed class LazySelectionModel
{
    private readonly ISelectableChart _owner;
    private readonly Action<int> _setSelectedIndex;
    private readonly Action _invalidate;
    private readonly List<int> _selected = new();
    private bool _writingIndex;

    public LazySelectionModel(ISelectableChart owner, Action<int> setSelectedIndex, Action invalidate)
    {
        _owner = owner;
        _setSelectedIndex = setSelectedIndex;
        _invalidate = invalidate;
    }

    public event EventHandler<ChartSelectionChangingEventArgs>? ChangingSelection;
    public event EventHandler<ChartSelectionChangedEventArgs>? ChangedSelection;

    public IReadOnlyCollection<int> SelectedIndexes => _selected;

    public bool IsSelected(int index) => _selected.Contains(index);

    public void ClearSelection() => Apply(new List<int>());

    /// <summary>
    /// Single selects only the index, SingleDeselect toggles it alone, and Multiple toggles it
    /// within the current set. With mode None nothing changes.
    /// </summary>
    public bool ToggleSelection(int index)
    {
        if (index < 0)
            return false;

        var selected = _selected.Contains(index);
        List<int> next;
        switch (_owner.SelectionMode)
        {
            case ChartSelectionMode.Single:
                next = new List<int> { index };
                break;
            case ChartSelectionMode.SingleDeselect:
                next = selected ? new List<int>() : new List<int> { index };
                break;
            case ChartSelectionMode.Multiple:
                next = new List<int>(_selected);
                if (selected)
                    next.Remove(index);
                else
                    next.Add(index);
                break;
            default:
                return false;
        }

        return Apply(next);
    }

    /// <summary>
    /// Follows SelectedIndex: -1 clears the selection, any other index becomes the only one.
    /// </summary>
    public void SelectIndex(int index)
    {
        if (_writingIndex)
            return;
        if (index < 0 ? _selected.Count == 0 : _selected.Count == 1 && _selected[0] == index)
            return;
        if (!Apply(index < 0 ? new List<int>() : new List<int> { index }))
            WriteIndex();
    }

    private bool Apply(List<int> next)
    {
        if (next.SequenceEqual(_selected))
            return false;

        IList old = _selected.Cast<object?>().ToList();
        return SelectionUtils.TrySetSelection(
            next.Cast<object?>().ToList(),
            old,
            e => ChangingSelection?.Invoke(_owner, e),
            requested =>
            {
                _selected.Clear();
                _selected.AddRange(requested.OfType<int>().Distinct());
                return _selected.Cast<object?>().ToList();
            },
            e =>
            {
                WriteIndex();
                _invalidate();
                ChangedSelection?.Invoke(_owner, e);
            },
            applied => !SelectionUtils.SelectionsEqual(old, applied),
            WriteIndex);
    }

    private void WriteIndex()
    {
        _writingIndex = true;
        try
        {
            _setSelectedIndex(_selected.Count > 0 ? _selected[0] : -1);
        }
        finally
        {
            _writingIndex = false;
        }
    }
}
