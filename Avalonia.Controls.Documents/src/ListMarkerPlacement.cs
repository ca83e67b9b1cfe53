/*
 * Captures a list item's index, level, marker style and vertical marker offset when it is
 * constructed, then builds ListMarker objects from those stored values.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

internal class ListMarkerPlacement
{
    private readonly List _list;

    private readonly int _itemIndex;

    private readonly int _level;

    private readonly double _markerOffset;

    private readonly TextMarkerStyle _markerStyle;

    public ListMarkerPlacement(List list, RichTextElement element, int itemIndex, int level)
    {
        _list = list;
        _itemIndex = itemIndex;
        _level = level;
        _markerOffset = list.MarkerOffset;
        // An unset (NaN) list offset is derived as minus half the line height: a line height of 20
        // gives -10.
        if (double.IsNaN(MarkerOffset))
        {
            double lineHeight = list.LineHeight;
            // Without a list line height, the height spans from ascent to descent in the element's
            // font metrics.
            if (double.IsNaN(lineHeight))
            {
                TextRunProperties runProperties = ParagraphNode.GetTextRunProperties(element);
                GlyphTypeface glyphTypeface = runProperties.Typeface.GlyphTypeface;
                var metrics = new TextMetrics(glyphTypeface, runProperties.FontRenderingEmSize);
                lineHeight = metrics.Descent - metrics.Ascent;
            }
            _markerOffset = -0.5 * lineHeight;
        }
        else
        {
            // An explicit offset is negated: 6 becomes -6.
            _markerOffset = -MarkerOffset;
        }

        _markerStyle = list.MarkerStyle;
        _itemIndex = itemIndex;
    }

    public List ListElement => _list;

    public int ItemIndex => _itemIndex;

    public int Level => _level;

    public double MarkerOffset => _markerOffset;

    public TextMarkerStyle MarkerStyle => _markerStyle;

    /// <summary>
    /// Each call builds a new marker from the stored values and the given paragraph properties.
    /// </summary>
    public ListMarker CreateMarker(TextParagraphProperties paragraphProperties)
        => new ListMarker(MarkerStyle, MarkerOffset, ItemIndex, Level, paragraphProperties);
}
