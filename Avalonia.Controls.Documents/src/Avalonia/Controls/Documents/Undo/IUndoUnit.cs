namespace Avalonia.Controls.Documents.Undo
{
    /// <summary>
    /// Represents a unit of an undo operation.
    /// Undo manager clients may implement this interface to include in the
    /// undo history. For example, an IUndoUnit might represent a particular change to a document. 
    /// </summary>
    public interface IUndoUnit
    {
        /// <summary>
        /// The combined description of one or more undone actions.
        /// </summary>
        string Description { get; }
    }
}
