/*
 * Turns a drag between two PDF-space points into a shape or text-box annotation on one page
 * through the Pdfium adapter, then reports and records it. The shape is created first, then
 * described as an AnnotationInfo for the AnnotationAdded event, the page is re-rendered, and the
 * annotation is recorded. Text boxes also prime the viewer's text-editor fields and open an editor
 * at the end. The preview shape is removed on every exit path, including failures, which are
 * reported rather than thrown.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Does nothing useful unless a document is loaded and the adapter is a PdfiumAdapter. Every
    /// return path and the catch block call RemovePreviewShape, so the drag preview never outlives
    /// this call.
    /// </summary>
    private async Task DrawShapeOnPageAsync(int pageIndex, FloatExtent startPdf, FloatExtent endPdf)
    {
        if (loadedDocument is null || pdfAdapter is not PdfiumAdapter inkAdapter)
        {
            RemovePreviewShape();
            return;
        }

        // Text boxes take the TextAnnotation* styling and every other shape takes the Shape*
        // styling. These values are read once into locals so that the created annotation, the
        // reported AnnotationInfo and the editor state all use the same colors and width.
        var shapeType = SelectedShapeType;
        var strokeColor = shapeType == ShapeType.Text ? TextAnnotationStrokeColor : ShapeStrokeColor;
        var fillColor = shapeType == ShapeType.Text ? TextAnnotationFillColor : ShapeFillColor;
        var strokeWidth = shapeType == ShapeType.Text ? TextAnnotationStrokeWidth : ShapeStrokeWidth;

        try
        {
            // The loaded page is disposed when the try block ends, after all adapter calls that
            // use it.
            using var page = await LoadPageAsync(pageIndex, default);

            int annotationIndex;
            switch (shapeType)
            {
                // Line and Arrow use the same adapter call and differ only in the boolean
                // argument, which is true for Arrow.
                case ShapeType.Line:
                    annotationIndex = await inkAdapter.AddArrowAnnotationAsync(page, startPdf, endPdf, strokeColor, strokeWidth, false, default, null);
                    break;
                case ShapeType.Arrow:
                    annotationIndex = await inkAdapter.AddArrowAnnotationAsync(page, startPdf, endPdf, strokeColor, strokeWidth, true, default, null);
                    break;
                // Rectangles and ellipses are placed in the box that ComputeBounds derives from
                // the two drag points.
                case ShapeType.Rectangle:
                    annotationIndex = await inkAdapter.AddRectangleAnnotationAsync(page, ComputeBounds(startPdf, endPdf), strokeColor, fillColor, strokeWidth, default, 0d);
                    break;
                case ShapeType.Circle:
                    annotationIndex = await inkAdapter.AddEllipseAnnotationAsync(page, ComputeBounds(startPdf, endPdf), strokeColor, fillColor, strokeWidth, default);
                    break;
                // Polygon and Star share one adapter call and differ in the boolean and the
                // trailing numeric arguments.
                case ShapeType.Polygon:
                    annotationIndex = await inkAdapter.AddPolygonAnnotationAsync(page, ComputeBounds(startPdf, endPdf), strokeColor, fillColor, strokeWidth, highlightThickness, cornerRadius, false, 5, 0.5, default);
                    break;
                case ShapeType.Star:
                    annotationIndex = await inkAdapter.AddPolygonAnnotationAsync(page, ComputeBounds(startPdf, endPdf), strokeColor, fillColor, strokeWidth, defaultPenWidth, cornerRadius, true, defaultPenWidth, dashFraction, default);
                    break;
                case ShapeType.Text:
                {
                    // The box height comes from GetLineHeight, which counts the stroke width only
                    // when a stroke color is set. The box is created with null text.
                    var textBounds = ComputeLineBounds(startPdf, endPdf, (float)GetLineHeight(strokeColor.HasValue ? strokeWidth : 0f));
                    var annotationTextColor = TextAnnotationTextColor;
                    annotationIndex = await inkAdapter.AddTextBoxAnnotationAsync(
                        page,
                        textBounds,
                        null,
                        TextAnnotationFont,
                        TextAnnotationFontSize,
                        TextAnnotationFontAttributes,
                        annotationTextColor,
                        strokeColor,
                        fillColor,
                        strokeWidth,
                        TextAnnotationTextAlign,
                        default);

                    // Primes the editor fields from the same values used to create the box, so the
                    // editor opened at the end matches it. The field strokeWidth needs "this."
                    // because the local of the same name shadows it.
                    annotationText = null;
                    editorFontFamily = TextAnnotationFont;
                    fontSizeOverride = TextAnnotationFontSize;
                    fontAttributesOverride = TextAnnotationFontAttributes;
                    textAlignment = TextAnnotationTextAlign;
                    textColor = annotationTextColor;
                    editStrokeColor = strokeColor;
                    editFillColor = fillColor;
                    this.strokeWidth = strokeWidth;
                    break;
                }
                default:
                    RemovePreviewShape();
                    return;
            }

            // A negative index means the adapter added nothing, so no event, render or save
            // follows.
            if (annotationIndex < 0)
            {
                RemovePreviewShape();
                return;
            }

            CurrentPageIndex = annotationIndex;
            activeAnnotationIndex = pageIndex;

            var isLine = shapeType is ShapeType.Line or ShapeType.Arrow;
            var isText = shapeType == ShapeType.Text;
            // The default arm is never reached, because unsupported shapes already returned from
            // the switch above.
            var annotationType = shapeType switch
            {
                ShapeType.Line or ShapeType.Arrow => OperationCode.Code15,
                ShapeType.Rectangle => OperationCode.Code5,
                ShapeType.Circle => OperationCode.Code6,
                ShapeType.Polygon or ShapeType.Star => OperationCode.Code7,
                ShapeType.Text => OperationCode.Code3,
                _ => OperationCode.Code0
            };
            // Lines and arrows are reported with no fill color, even when a fill color is
            // configured.
            PdfAnnotationColor? annotationFillColor = isLine ? null : fillColor;
            // Recomputes the bounds the same way they were computed at creation, so the reported
            // bounds match the drawn annotation.
            var bounds = isText
                ? ComputeLineBounds(startPdf, endPdf, (float)GetLineHeight(strokeColor.HasValue ? strokeWidth : 0f))
                : ComputeBounds(startPdf, endPdf);

            var annotation = new AnnotationInfo(
                pageIndex,
                annotationIndex,
                annotationType,
                OptionFlags.Gamma,
                bounds,
                strokeColor,
                annotationFillColor,
                null,
                null,
                null,
                null,
                strokeWidth,
                null,
                null,
                false,
                null,
                0d,
                null,
                0d,
                0.5,
                false,
                null,
                0f,
                FontAttributes.None,
                TextAnnotationAlignment.Left,
                null,
                null,
                null,
                PdfStampStyle.Classic,
                null,
                null,
                true);

            AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(annotation));
            await RenderPageAsync(pageIndex);

            // Text boxes only flag a pending selection here. Other shapes build a memento from the
            // displayed page, if one is found for the index, and record it.
            if (isText)
            {
                hasPendingSelection = true;
            }
            else
            {
                var memento = await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotationIndex);
                AddAnnotation(memento);
            }

            RemovePreviewShape();
            await AddAnnotationAsync(pageIndex, annotationType, strokeColor, annotationFillColor, strokeWidth);
            // Saving happens only when AutoSave is on, and it runs before any text editor opens.
            if (AutoSave)
            {
                await SaveIfAutoSaveAsync();
            }

            // The editor is created last and relies on the fields primed in the Text case.
            if (isText)
            {
                CreateTextEditor();
            }
        }
        catch (Exception ex)
        {
            // Any exception from the adapter, rendering or saving is swallowed here. It is
            // reported as an AddShape error whose message includes the exception text.
            RemovePreviewShape();
            RaiseAnnotationError(PdfAnnotationOperation.AddShape, string.Format(Strings.FailedToAddTheShapeFormat, ex.Message), ex);
        }
    }
}
