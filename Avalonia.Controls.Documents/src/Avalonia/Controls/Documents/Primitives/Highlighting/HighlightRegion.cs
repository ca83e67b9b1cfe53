/*
 * Describes one highlighted text range: fixed start and end pointers, plus a style, brush,
 * opacity, optional pen and a free Tag that can be changed later.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Media;
using System;

namespace Avalonia.Controls.Documents.Primitives.Highlighting;

public class HighlightRegion
{
    public HighlightRegion(TextPointer start,
                          TextPointer end,
                          IBrush? brush = null,
                          double opacity = 1.0,
                          HighlightStyle style = HighlightStyle.Background)
    {
        Start = start ?? throw new ArgumentNullException(nameof(start));
        End = end ?? throw new ArgumentNullException(nameof(end));
        Brush = brush;
        Opacity = opacity;
        Style = style;
    }

    public TextPointer Start { get; }
    public TextPointer End { get; }
    /// <summary>
    /// Setting these raises no event; the owning layer must call OnRegionsChanged itself, as
    /// SelectionHighlightLayer does for Brush.
    /// </summary>
    public IBrush? Brush { get; set; }
    public double Opacity { get; set; }
    public HighlightStyle Style { get; set; }
    /// <summary>
    /// When set, it is used for the line and border styles instead of a 1-unit pen built from
    /// Brush.
    /// </summary>
    public IPen? Pen { get; set; }
    public object? Tag { get; set; }
}
