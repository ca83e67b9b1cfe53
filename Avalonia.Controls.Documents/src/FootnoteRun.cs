using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>
/// A text run that shows a footnote's number, raised and smaller, in the place of the reference's
/// characters.
/// </summary>
internal sealed class FootnoteRun : DrawableTextRun
{
    private const double ScaleFactor = 0.65;
    private readonly TextLayout _layout;

    public FootnoteRun(int number, FootnoteNumberFormat format, TextRunProperties properties, int length)
    {
        Properties = properties;
        Length = length;
        Text = FootnoteNumbers.Format(number, format);
        _layout = new TextLayout(Text, properties.Typeface, properties.FontRenderingEmSize * ScaleFactor, properties.ForegroundBrush);
    }

    public string Text { get; }

    public override TextRunProperties? Properties { get; }

    public override int Length { get; }

    public override Size Size => new(_layout.WidthIncludingTrailingWhitespace, Properties!.FontRenderingEmSize);

    public override double Baseline => Properties!.FontRenderingEmSize * 0.8;

    public override void Draw(DrawingContext drawingContext, Point origin) => _layout.Draw(drawingContext, origin);
}
