using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Primitives;

/// <summary>
/// Represents a single-line of text contents that can be retrieved from <see cref="TextPresenter"/> or <see cref="TextBlock"/> controls.
/// </summary>
public interface ITextLine
{
    /// <summary>
    /// Gets the text source position corresponds to the start text position in the line.
    /// </summary>
    StaticTextPointer StartPosition { get; }

    /// <summary>
    /// Gets the text source position corresponds to the end text position in the line.
    /// </summary>
    StaticTextPointer EndPosition { get; }

    /// <summary>
    /// Gets the rect that contains the line's rendering bounds, relative to presenter control.
    /// </summary>
    /// <remarks>
    /// In text line, Top and Bottom in Bounds is vertical center-line of the line. 
    /// With <see cref="Height"/>, users can calculate the vertical line margin shift.
    /// HitTest and Character measurements use Bounds as line box.
    /// </remarks>
    Rect Bounds { get; }

    /// <summary>
    /// Gets y-coordinate of the baseline for all text in the line.
    /// </summary>
    double Baseline { get; }

    /// <summary>
    /// Gets the height of the line.
    /// </summary>
    double Height { get; }

    /// <summary>
    /// Gets the width of the line.
    /// </summary>
    double Width { get; }

    /// <summary>
    /// Gets the number of text characters of text contained in the line.
    /// </summary>
    int Length { get; }

    /// <summary>
    /// Gets a flag indicating whether this line ends with a line-break symbol or not.
    /// This is to distinguish <see cref="Environment.NewLine"/> from soft-breaks.
    /// Users can't use <see cref="ContainingElement"/> as line break symbol will be contained by <see cref="TextModel.TextEndOfLine"/>.
    /// </summary>
    /// <remarks>
    /// Note that last line of text content (TextEndOfParagraph) also returns true in this property as it may contain NewLine character.
    /// Trailing line-break in word-wrap mode returns true too.
    /// For the cases of both last line of text content and trailing line-break, browse <see cref="TextModel.TextEndOfLine"/> or <see cref="TextModel.TextEndOfParagraph"/>
    /// in <see cref="ContainingElement"/> for their underlying character counts.
    /// </remarks>
    bool HasLineBreak { get; }

    /// <summary>
    /// Gets the <see cref="TextElement"/> that contains this ITextLine.
    /// </summary>
    object? ContainingElement => null;
}
