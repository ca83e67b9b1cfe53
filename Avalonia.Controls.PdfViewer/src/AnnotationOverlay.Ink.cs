using Avalonia;
using Avalonia.Media;

internal sealed partial class AnnotationOverlay
{
    /// <summary>
    /// Draws each ink stroke as a polyline through its points, with round caps and joins.
    /// </summary>
    private void RenderInk(DrawingContext dc, AnnotationInfo item)
    {
        Pen? pen = CreatePen(item.Color, item.BorderWidth ?? 2f, PenLineCap.Round, PenLineJoin.Round);
        if (pen == null || item.InkStrokes == null)
        {
            return;
        }
        foreach (var stroke in item.InkStrokes)
        {
            if (stroke.Count < 2)
            {
                continue;
            }
            var geometry = new StreamGeometry();
            using (var ctx = geometry.Open())
            {
                for (var i = 0; i < stroke.Count; i++)
                {
                    var (x, y) = page!.PageToDevicePoint(stroke[i].Width, stroke[i].Height, scale);
                    if (i == 0)
                    {
                        ctx.BeginFigure(new Point(x, y), isFilled: false);
                    }
                    else
                    {
                        ctx.LineTo(new Point(x, y));
                    }
                }
                ctx.EndFigure(isClosed: false);
            }
            dc.DrawGeometry(null, pen, geometry);
        }
    }
}
