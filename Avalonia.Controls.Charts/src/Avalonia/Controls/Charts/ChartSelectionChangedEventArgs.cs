using System;
using System.Collections;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Provides data for the event raised after a selection changed.
/// </summary>
public class ChartSelectionChangedEventArgs : EventArgs
{
    public ChartSelectionChangedEventArgs(IList oldSelection, IList newSelection)
    {
        OldSelection = oldSelection;
        NewSelection = newSelection;
    }

    public IList OldSelection { get; }
    public IList NewSelection { get; }
}
