/*
 * Maps between text positions and laid-out text: rectangles for positions, positions for points,
 * lines found from a position and walked forward or back, and positions at a line's start, end or
 * x offset. IsLayoutValid and LayoutUpdated tell callers when these results can be relied on.
 */
using System;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives
{
    public interface ITextView
    {
        TextDocument TextDocument { get; }

        bool IsLayoutValid { get; }

        event EventHandler LayoutUpdated;

        Rect GetRectangleFromTextPosition(TextPointer position, LogicalDirection direction);

        TextPointer GetTextPositionFromPoint(Point point, bool snapToText);

        ITextLine GetLineFromPosition(TextPointer position);

        ITextLine GetNextLine(ITextLine currentLine);

        ITextLine GetPreviousLine(ITextLine currentLine);

        TextPointer GetPositionAtLineStart(TextPointer position);

        TextPointer GetPositionAtLineEnd(TextPointer position);

        ITextLine GetVisibleLineAtOrAfter(TextPointer position);

        TextPointer GetPositionAtLineX(ITextLine line, double x);
    }
}
