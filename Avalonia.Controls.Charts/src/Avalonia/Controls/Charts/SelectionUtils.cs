using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// The selection change protocol shared by the selectable chart elements: raise Changing, let a
/// handler veto or edit the request, apply it, and raise Changed when something changed.
/// </summary>
internal static class SelectionUtils
{
    public static bool SelectionsEqual(IList? left, IList? right)
    {
        if (left == null || right == null)
            return (left?.Count ?? 0) == (right?.Count ?? 0);
        if (left.Count != right.Count)
            return false;
        for (var i = 0; i < left.Count; i++)
        {
            if (!Equals(left[i], right[i]))
                return false;
        }
        return true;
    }

    /// <summary>
    /// A vetoed request calls rollback and returns false; otherwise the (possibly edited) request
    /// is applied, and Changed is raised only when hasChanged reports a difference.
    /// </summary>
    public static bool TrySetSelection(
        IList requested,
        IList oldSelection,
        Action<ChartSelectionChangingEventArgs> raiseChanging,
        Func<IList, IList> apply,
        Action<ChartSelectionChangedEventArgs> raiseChanged,
        Func<IList, bool> hasChanged,
        Action rollback)
    {
        var changing = new ChartSelectionChangingEventArgs(oldSelection, new List<object?>(requested.Cast<object?>()));
        raiseChanging(changing);
        if (changing.Cancel)
        {
            rollback();
            return false;
        }

        var applied = apply(changing.NewSelection);
        if (!hasChanged(applied))
            return false;

        raiseChanged(new ChartSelectionChangedEventArgs(oldSelection, applied));
        return true;
    }
}
