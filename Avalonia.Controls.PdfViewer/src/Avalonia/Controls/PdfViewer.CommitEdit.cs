/*
 * Commits an in-place text edit to the annotation on the current PDF page. It first reads the
 * editor text and, in the Code3 mode, converts the on-screen frame into page-space bounds, then
 * detaches the editor. It returns early when neither the text nor the size changed. Otherwise it
 * copies the editing state into locals, loads the page, and rewrites the annotation's text,
 * appearance and rectangle while holding the native gate. It then re-renders the page, may record
 * a memento, and auto-saves; any exception is reported as an EditText annotation error.
 */
using System;
using System.Threading;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private async void CommitEditAsync()
        {
            if (!IsAnnotating || textEditor == null)
                return;

            // The flag is read and then cleared before any await, so a later call sees it as false
            // and only this commit can record the memento below.
            bool hadPendingSave = hasPendingSelection;
            hasPendingSelection = false;

            string editedText = textEditor.Text?.Trim();
            bool textChanged = editedText != (annotationText ?? "").Trim();
            // Bounds are taken from the resize frame only in Code3 mode, and only when both the
            // frame and a rendered page are available.
            bool canResize = annotationMode == OperationCode.Code3 && activeFrame != null && currentPage?.Page != null;

            FloatRect? bounds = null;
            if (canResize)
            {
                Rect box = activeFrame.ShapeBounds;
                PdfiumPage framePage = currentPage.Page;
                double scale = currentPage.Scale;
                (double left, double top) = framePage.DeviceToPagePoint(box.Left, box.Top, scale);
                (double right, double bottom) = framePage.DeviceToPagePoint(box.Right, box.Bottom, scale);
                // Page-space corners are put in order, so Left <= Right and Top <= Bottom
                // whichever way the page mapping flips them. For example, mapped x values of 200
                // and 100 give Left 100 and Right 200.
                FloatRect rect = default(FloatRect);
                rect.Left = (float)Math.Min(left, right);
                rect.Right = (float)Math.Max(left, right);
                rect.Bottom = (float)Math.Max(top, bottom);
                rect.Top = (float)Math.Min(top, bottom);
                bounds = rect;
            }

            // The frame bounds are captured before the editor is detached.
            DetachEditor();
            SyncTextToggleState();

            bool sizeChanged = false;
            if (bounds.HasValue)
            {
                FloatRect newBounds = bounds.Value;
                // The size counts as changed only when the height or width differs by more than
                // 0.5 page units. For example, a height of 40.3 against a stored 40.0 differs by
                // 0.3, so it is not a change.
                sizeChanged = Math.Abs(newBounds.Bottom - newBounds.Top - (annotationRect.Bottom - annotationRect.Top)) > 0.5
                    || Math.Abs(newBounds.Right - newBounds.Left - (annotationRect.Right - annotationRect.Left)) > 0.5;
            }

            if (!textChanged && !sizeChanged)
                return;
            if (loadedDocument == null || CurrentPageIndex < 0)
                return;

            // Empty or all-whitespace text is stored as null, not as an empty string.
            annotationText = string.IsNullOrEmpty(editedText) ? null : editedText;
            // A font size of zero or less means no style has been chosen for this annotation yet,
            // so the control-level text annotation defaults are copied in.
            if (fontSizeOverride <= 0f)
            {
                editorFontFamily = TextAnnotationFont;
                fontSizeOverride = TextAnnotationFontSize;
                fontAttributesOverride = TextAnnotationFontAttributes;
                textAlignment = TextAnnotationTextAlign;
                textColor = new PdfAnnotationColor(TextAnnotationTextColor.R, TextAnnotationTextColor.G, TextAnnotationTextColor.B, TextAnnotationTextColor.A);
            }

            int pageIndex = activeAnnotationIndex;
            int annotationIndex = CurrentPageIndex;
            string textContent = annotationText;
            string fontFamily = editorFontFamily;
            float fontSize = fontSizeOverride;
            FontAttributes fontStyle = fontAttributesOverride;
            TextAnnotationAlignment textAlign = textAlignment;
            PdfAnnotationColor? annotationTextColor = textColor;
            // These locals are copied before the first await, so the writes below use the values
            // that were current when the commit began.
            OperationCode tool = annotationMode;
            PdfAnnotationColor? borderColor = editStrokeColor;
            PdfAnnotationColor? fillColor = editFillColor;
            float borderWidth = strokeWidth;

            try
            {
                // The using block disposes the loaded page on every exit, including the early
                // returns below.
                using (IPdfPage page = await LoadPageAsync(pageIndex, default(CancellationToken)))
                {
                    if (page is not PdfiumPage pdfiumPage)
                        return;

                    // All native page calls run under the shared gate. The finally block releases
                    // it even when an early return leaves from inside.
                    await PdfiumAdapter.NativeGate.LockAsync();
                    try
                    {
                        if (tool == OperationCode.Code3)
                        {
                            // When the target is a shape annotation, a new text annotation is
                            // created and its index takes the place of the shape's. A negative
                            // result aborts the commit.
                            if (PdfAnnotationHelper.IsShapeAnnotation(pdfiumPage.PageHandle, annotationIndex))
                            {
                                annotationIndex = CreateTextAnnotation(pdfiumPage, pageIndex, annotationIndex, bounds ?? annotationRect, textContent, fontFamily, fontSize, fontStyle, textAlign, annotationTextColor, borderColor, fillColor, borderWidth);
                                if (annotationIndex < 0)
                                    return;
                                CurrentPageIndex = annotationIndex;
                            }
                            PdfAnnotationHelper.ApplyTextAppearance(pdfiumPage, annotationIndex, textContent, fontFamily, fontSize, fontStyle, annotationTextColor, textAlign);
                            if (bounds.HasValue)
                            {
                                FloatRect newBounds = bounds.Value;
                                PdfAnnotationHelper.SetAnnotationRect(pdfiumPage, annotationIndex, newBounds);
                                // The stored rectangle is updated here so that the wrapped text on
                                // the next line is laid out in the new bounds.
                                annotationRect = newBounds;
                            }
                            AddWrappedTextAnnotation(pdfiumPage, annotationIndex, annotationRect, textContent, fontFamily, fontSize, fontStyle, textAlign, annotationTextColor, borderColor, fillColor, borderWidth);
                        }
                        else
                        {
                            if (PdfAnnotationHelper.IsShapeAnnotation(pdfiumPage.PageHandle, annotationIndex))
                            {
                                annotationIndex = CreateShapeAnnotation(pdfiumPage, annotationIndex, tool, borderColor, fillColor, borderWidth);
                                if (annotationIndex < 0)
                                    return;
                                CurrentPageIndex = annotationIndex;
                            }
                            PdfAnnotationHelper.WriteFreeTextAppearance(pdfiumPage, annotationIndex, textContent, fontFamily, fontSize, fontStyle, textAlign, annotationTextColor);
                            // The text is wrapped to the annotation's rotated bounds and then
                            // written as a text block.
                            PdfAnnotationHelper.WriteTextBlock(pdfiumPage, annotationIndex, textContent, WrapTextWithoutPadding(GetRotatedBounds(pdfiumPage, annotationRect), textContent, fontFamily, fontSize, fontStyle, borderWidth), fontFamily, fontSize, fontStyle, textAlign, annotationTextColor, borderWidth);
                        }
                    }
                    finally
                    {
                        PdfiumAdapter.NativeGate.Release();
                    }

                    // Rendering happens after the gate is released.
                    await RenderPageAsync(pageIndex);

                    // A memento is created only when a pending selection existed at entry and the
                    // committed text is not empty.
                    if (hadPendingSave && !string.IsNullOrEmpty(textContent))
                    {
                        AnnotationMemento memento = await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotationIndex);
                        AddAnnotation(memento);
                    }

                    if (CurrentPageIndex >= 0)
                        await AddAnnotationAsync(pageIndex, tool, editStrokeColor, editFillColor, strokeWidth);

                    if (AutoSave)
                        await SaveIfAutoSaveAsync();
                }
            }
            catch (Exception ex)
            {
                // Every failure, including one from loading, rendering or saving, is reported
                // through this error event with the exception message formatted in.
                RaiseAnnotationError(PdfAnnotationOperation.EditText, string.Format(Strings.FailedToSaveTheAnnotationTextFormat, ex.Message), ex);
            }
        }
    }
}
