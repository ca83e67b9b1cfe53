/*
 * Manages one translucent bordered overlay, added to the Grid that holds a highlight canvas and
 * tracked through the shared pageAdorner and dragOverlay fields. It also provides two static
 * lookups over a page's annotations.
 */
using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    private void ShowPageAdorner(SelectionHighlightCanvas canvas)
    {
        // Skips rebuilding when this canvas already has an overlay.
        if (dragOverlay == canvas && pageAdorner != null)
        {
            return;
        }

        // This also clears dragOverlay, so it is null when this method returns.
        RemovePageAdorner();

        if (canvas.Parent is not Grid grid)
        {
            return;
        }

        var accent = ThemeBrushes.FindBrushResource(canvas, "PdfAdornerAccent", Brushes.CornflowerBlue);
        // The fill reuses the accent colour at 10% opacity, falling back to CornflowerBlue when
        // the resource isn't a solid brush. Hit testing is off so the overlay doesn't block
        // pointer input.
        pageAdorner = new Border
        {
            BorderBrush = accent,
            BorderThickness = new Thickness(3d),
            Background = new SolidColorBrush((accent as SolidColorBrush)?.Color ?? Colors.CornflowerBlue, 0.1),
            IsHitTestVisible = false
        };
        grid.Children.Add(pageAdorner);
    }

    private void RemovePageAdorner()
    {
        if (pageAdorner != null)
        {
            (pageAdorner.Parent as Grid)?.Children.Remove(pageAdorner);
            pageAdorner = null;
        }

        dragOverlay = null;
    }

    private bool HasSelectedPage => dragOverlay != null;

    private static AnnotationInfo? FindPageById(PdfiumPage page, int id)
    {
        // Linear scan matching AnnotationIndex; returns null when nothing matches.
        foreach (var annotation in page.LoadAnnotations())
        {
            if (annotation.AnnotationIndex == id)
            {
                return annotation;
            }
        }

        return null;
    }

    private static (float Width, float Height) GetPageDimensions(AnnotationInfo annotation)
    {
        IReadOnlyList<IReadOnlyList<FloatExtent>>? pointLists = null;
        var usePoints = false;
        // Uses the first point of the first stroke only when that stroke has 2 or 3 points. For
        // example, a 3-point stroke gives its first point's Width and Height. Otherwise the method
        // returns Size.
        if (annotation.AnnotationType == OperationCode.Code15)
        {
            pointLists = annotation.InkStrokes;
            usePoints = pointLists != null && pointLists.Count >= 1;
        }

        if (usePoints)
        {
            var count = pointLists![0].Count;
            usePoints = count == 2 || count == 3;
        }

        if (usePoints)
        {
            var first = pointLists![0][0];
            return (first.Width, first.Height);
        }

        return (annotation.Size.Width, annotation.Size.Height);
    }
}
