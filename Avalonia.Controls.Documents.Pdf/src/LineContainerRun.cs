using Avalonia;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// A run that stands for a field or footnote marker: it shows <paramref name="text"/> as its own
/// composed layout while covering <paramref name="length"/> characters of the text source.
/// </summary>
internal sealed class LineContainerRun(string text, TextRunProperties properties, int length) : DrawableTextRun
{
    /// <summary>The composed lines of the run's text, drawn by the PDF writer line by line.</summary>
    public TextLayout InnerTextLine { get; } = new(
        new SingleTextSource(text, properties),
        new GenericTextParagraphProperties(FlowDirection.LeftToRight, TextAlignment.Left, true, false,
            properties, TextWrapping.NoWrap, double.NaN, 0, 0));

    public override TextRunProperties Properties { get; } = properties;

    public override int Length { get; } = System.Math.Max(1, length);

    public override Size Size => new(InnerTextLine.WidthIncludingTrailingWhitespace, InnerTextLine.Height);

    public override double Baseline => InnerTextLine.Baseline;

    public override void Draw(DrawingContext drawingContext, Point origin) => InnerTextLine.Draw(drawingContext, origin);

    private sealed class SingleTextSource(string text, TextRunProperties properties) : ITextSource
    {
        public TextRun? GetTextRun(int textSourceIndex) =>
            textSourceIndex < text.Length ? new TextCharacters(text.AsMemory(), properties) : new TextEndOfParagraph();
    }
}
