#nullable enable

using System;

namespace Avalonia.Controls.Documents.Undo
{
    /// <summary>
    /// Represents the interface for an undo manager, responsible for tracking and managing undo/redo functionality.
    /// </summary>
    /// <remarks>
    /// This interface also contains a <see cref="StateChanged"/> event which callers
    /// can subscribe an EventHandler to in order to be notified when the state (<see cref="CanUndo"/> and <see cref="CanRedo"/>) changes
    /// Controls should construct an <see cref="IUndoUnit"/> when a change occurs and record it using <see cref="Record"/>
    /// and invoke <see cref="Undo"/> or <see cref="Redo"/> when the respective command is executed.
    /// </remarks>
    public interface IUndoManager : IDisposable
    {
        /// <summary>
        /// Gets or sets a value indicating whether the undo functionality is enabled.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets a value indicating whether undo is possible.
        /// </summary>
        /// <remarks>
        /// <c>true</c> if a valid <see cref="IUndoUnit"/> can be undone, otherwise <c>false</c>.
        /// </remarks>
        bool CanUndo { get; }

        /// <summary>
        /// Gets a value indicating whether redo is possible
        /// </summary>
        /// <remarks>
        /// <c>true</c> if a valid <see cref="IUndoUnit"/> can be redone, otherwise <c>false</c>.
        /// </remarks>
        bool CanRedo { get; }

        /// <summary>
        /// Gets or sets the maximum number of undo actions that can be stored in the history.
        /// </summary>
        int UndoLimit { get; set; }

        /// <summary>
        /// Undo the next-most recent undo unit
        /// </summary>
        /// <returns>The <see cref="IUndoUnit"/> that was undone</returns>
        IUndoUnit? Undo();

        /// <summary>
        /// Redo the undo unit that was most recently undone
        /// </summary>
        /// <returns>The <see cref="IUndoUnit"/> that was redone</returns>
        IUndoUnit? Redo();

        /// <summary>
        /// Clear both the undo and redo stacks.
        /// </summary>
        void Clear();

        /// <summary>
        /// Opens a new undo unit for recording changes to the state of the undo manager.
        /// This unit represents a single action for undo and redo operations.
        /// </summary>
        /// <param name="description">A brief description of the action being recorded.</param>
        /// <param name="selectionBefore">An optional snapshot of the selection.</param>
        /// <returns>An <see cref="IUndoScope"/> instance representing the new undo unit.</returns>
        IUndoScope BeginUndoUnit(string description, SelectionSnapshot? selectionBefore = null);


        /// <summary>
        /// Record an <see cref="IUndoUnit"/> to this undo manager history.
        /// </summary>
        /// <param name="unit">undo unit to be pushed onto the undo stack</param>
        void Record(IUndoUnit unit);

        /// <summary>
        /// Occurs when the current undo/redo state has changed either by undo/redo or by
        /// pushing a new undo unit onto the stack.
        /// </summary>
        event EventHandler? StateChanged;
    }
}
