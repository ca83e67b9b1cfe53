namespace Avalonia.Controls.Documents.Undo
{
    /// <summary>
    /// Undo unit that does nothing.
    /// </summary>
    public sealed class EmptyUndoUnit : IUndoUnit
    {
        private EmptyUndoUnit() { }

        /// <summary>
        /// Gets the singleton instance of the <see cref="EmptyUndoUnit"/>.
        /// </summary>
        public static EmptyUndoUnit Instance { get; } = new EmptyUndoUnit();

        /// <inheritdoc/>
        public string Description => string.Empty;
    }
}
