/*
 * A scrolling host for a text view, with extent, viewport, offset and bringing rectangles into
 * view.
 */
namespace Avalonia.Controls.Documents.Primitives
{
    public interface ITextViewHost
    {
        ITextView TextView { get; }

        Size Extent { get; }

        Size Viewport { get; }

        Vector Offset { get; set; }

        bool BringRectIntoView(Rect rect);
    }
}
