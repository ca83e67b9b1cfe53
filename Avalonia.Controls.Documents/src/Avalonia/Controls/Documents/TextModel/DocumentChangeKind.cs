/*
 * Kinds of document change: insert, delete or replace, with Insert as zero.
 */
namespace Avalonia.Controls.Documents.TextModel
{
    public enum DocumentChangeKind
    {
        Insert = 0,
        Delete = 1,
        Replace = 2,
    }
}
