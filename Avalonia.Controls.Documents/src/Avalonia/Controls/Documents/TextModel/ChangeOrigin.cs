/*
 * Tells whether a document change came from an edit, an undo or a redo.
 */
namespace Avalonia.Controls.Documents.TextModel
{
    public enum ChangeOrigin
    {
        Edit = 0,
        Undo = 1,
        Redo = 2,
    }
}
