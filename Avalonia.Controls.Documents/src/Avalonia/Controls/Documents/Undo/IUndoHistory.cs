#nullable enable
using System.Collections.Generic;

namespace Avalonia.Controls.Documents.Undo
{
    /// <summary>
    /// A simple collection of undo units, providing just the basics needed for an undo history.
    /// </summary>
    public interface IUndoHistory
    {
        /// <summary>
        /// Should return undo units in the order they added them.
        /// The most recently added undo unit will be last.
        /// </summary>
        IReadOnlyList<IUndoUnit> UndoUnits { get; }

        /// <summary>
        /// Should return redo units in the order they added them.
        /// The most recently added redo unit will be last.
        /// </summary>
        IReadOnlyList<IUndoUnit> RedoUnits { get; }
    }
}
