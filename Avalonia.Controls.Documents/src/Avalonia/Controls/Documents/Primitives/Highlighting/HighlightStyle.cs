/*
 * Ways a highlight can be drawn, from a background fill to a border, plus Custom.
 */
namespace Avalonia.Controls.Documents.Primitives.Highlighting
{
    public enum HighlightStyle
    {
        Background = 0,
        Underline = 1,
        WavyUnderline = 2,
        DottedUnderline = 3,
        Strikethrough = 4,
        Border = 5,
        Custom = 6,
    }
}
