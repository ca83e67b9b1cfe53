using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Provides data for the event raised before a selection changes. Setting Cancel vetoes the
/// change; NewSelection may be edited to change what is applied.
/// </summary>
public class ChartSelectionChangingEventArgs : CancelEventArgs
{
    public ChartSelectionChangingEventArgs(IList oldSelection, IList newSelection)
    {
        OldSelection = oldSelection;
        NewSelection = newSelection;
    }

    public IList OldSelection { get; }
    public IList NewSelection { get; }
}
