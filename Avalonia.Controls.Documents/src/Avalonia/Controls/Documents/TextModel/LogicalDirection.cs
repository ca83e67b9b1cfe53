/*
 * Direction along the text, backward or forward, with Backward as the zero default.
 */
namespace Avalonia.Controls.Documents.TextModel
{
    public enum LogicalDirection
    {
        Backward = 0,
        Forward = 1,
    }
}
