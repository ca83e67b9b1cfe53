#nullable enable

using System;

namespace Avalonia.Controls.Documents.Undo
{
    /// <summary>
    /// Provides a mechanism for managing undo/redo operations in Avalonia.
    /// </summary>
    public interface IUndoScope : IDisposable
    {
        /// <summary>
        /// Gets the undo unit associated with this undo scope.
        /// </summary>
        IUndoUnit? Unit { get; }

        /// <summary>
        /// Sets the selection snapshot after this undo scope has been committed.
        /// </summary>
        /// <param name="snapshot">The selection snapshot to set, or null to indicate no selection.</param>
        void SetSelectionAfter(SelectionSnapshot? snapshot);
    }
}
