/*
 * Draws a number as a small standalone piece of text. The text comes from
 * FootnoteNumbers.ToInvariantString and is laid out once, in a TextLayout that neither wraps nor
 * trims. Size, baseline and drawing all defer to that layout. Length is kept apart from the text
 * and tells the text formatter how many source characters the run covers.
 */
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Utilities;

internal sealed class LayoutTextRun : DrawableTextRun
{
    private readonly int _length;
    private readonly int _codePoint;
    private readonly string _codePointText;
    private readonly TextLayout _textLayout;

    public LayoutTextRun(int codePoint, TextRunProperties properties, int length)
    {
        Properties = properties ?? throw new System.ArgumentNullException(nameof(properties));
        _codePoint = codePoint;
        _codePointText = FootnoteNumbers.ToInvariantString(codePoint);
        // Clamped to at least 1, so a length of 0 or -3 becomes 1 and the run always moves the
        // formatter forward by at least one character.
        _length = global::System.Math.Max(1, length);
        _textLayout = new TextLayout(
            Text,
            properties.Typeface,
            properties.FontRenderingEmSize,
            properties.ForegroundBrush,
            textAlignment: TextAlignment.Left,
            textWrapping: TextWrapping.NoWrap,
            textTrimming: null,
            textDecorations: properties.TextDecorations);
    }

    public int TextOffset => _codePoint;

    public string Text => _codePointText;

    public TextLayout Layout => _textLayout;

    public override TextRunProperties Properties { get; }

    public override int Length => _length;

    public override Size Size => new(Layout.Width, Layout.Height);

    /// <summary>
    /// Uses the first line's baseline. If the layout has no lines, it falls back to the full layout
    /// height.
    /// </summary>
    public override double Baseline =>
        Layout.TextLines.Count > 0 ? Layout.TextLines[0].Baseline : Layout.Height;

    public override void Draw(DrawingContext drawingContext, Point origin) =>
        Layout.Draw(drawingContext, origin);
}
