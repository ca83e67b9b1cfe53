using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Avalonia.Controls
{
    /// <summary>
    /// A PDF viewer control with zoom, page navigation, text search and annotation support.
    /// </summary>
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Gets or sets whether the highlight tool is visible in the annotation section and the menu.
        /// </summary>
        public bool IsHighlightToolVisible
        {
            get => GetValue(IsHighlightToolVisibleProperty);
            set => SetValue(IsHighlightToolVisibleProperty, value);
        }

        private void AttachInkOverlay(SelectionHighlightCanvas canvas)
        {
            // Any earlier overlay is removed first, so only one ink control is ever attached.
            DetachInkOverlay();
            // An ink overlay is only attached when the canvas sits in a Grid. Otherwise
            // drawingTool stays null after the detach.
            if (canvas.Parent is not Grid host)
            {
                return;
            }

            drawingTool = new InkAnnotationControl();
            // The stroke width is scaled to the canvas zoom, so a width of 2 at scale 1.5 becomes
            // a 3-pixel pen.
            drawingTool.SetPen(DrawStrokeColor, DrawStrokeWidth * canvas.Scale);
            overlayHost = host;
            host.Children.Add(drawingTool);
        }

        private void DetachInkOverlay()
        {
            // If either field is null, nothing is removed, but both fields are still cleared.
            if (drawingTool != null && overlayHost != null)
            {
                overlayHost.Children.Remove(drawingTool);
            }

            drawingTool = null;
            overlayHost = null;
        }

        /// <summary>
        /// Highlights the current text selection.
        /// </summary>
        /// <param name="color">The color to use; defaults to <see cref="HighlightColor"/>.</param>
        public Task<int> HighlightSelectionAsync(PdfAnnotationColor? color = null)
            => AddSelectionAnnotationAsync(OperationCode.Code9, color ?? HighlightColor);

        /// <summary>
        /// Underlines the current text selection.
        /// </summary>
        /// <param name="color">The color to use; defaults to <see cref="UnderlineColor"/>.</param>
        public Task<int> UnderlineSelectionAsync(PdfAnnotationColor? color = null)
            => AddSelectionAnnotationAsync(OperationCode.Code10, color ?? UnderlineColor);

        /// <summary>
        /// Strikes out the current text selection.
        /// </summary>
        /// <param name="color">The color to use; defaults to <see cref="StrikeoutColor"/>.</param>
        public Task<int> StrikeoutSelectionAsync(PdfAnnotationColor? color = null)
            => AddSelectionAnnotationAsync(OperationCode.Code12, color ?? StrikeoutColor);

        /// <summary>
        /// Adds a squiggly underline to the current text selection.
        /// </summary>
        /// <param name="color">The color to use; defaults to <see cref="SquigglyColor"/>.</param>
        public Task<int> SquigglySelectionAsync(PdfAnnotationColor? color = null)
            => AddSelectionAnnotationAsync(OperationCode.Code11, color ?? SquigglyColor);

        /// <summary>
        /// Marks the current text selection for redaction.
        /// </summary>
        /// <param name="color">The color to use; defaults to black.</param>
        public Task<int> RedactSelectionAsync(PdfAnnotationColor? color = null)
            => AddSelectionAnnotationAsync(OperationCode.Code28, color ?? new PdfAnnotationColor(0, 0, 0, 255));

        /// <summary>
        /// Adds a sticky note at the given PDF coordinates.
        /// </summary>
        /// <returns>The index of the new annotation, or -1 on failure.</returns>
        public async Task<int> AddStickyNoteAsync(int pageIndex, double pdfX, double pdfY, string text, PdfAnnotationColor? color = null)
        {
            // With no document loaded, this returns -1 without raising an error event.
            if (loadedDocument == null || pdfAdapter is not PdfiumAdapter pdfiumAdapter)
            {
                return -1;
            }

            PdfAnnotationColor pinColor = color ?? NoteColor;
            try
            {
                using IPdfPage page = await LoadPageAsync(pageIndex, default);
                // The pin is a 24-unit square centred on the point. For example, (100, 200) gives
                // Left 88, Top 188, Right 112, Bottom 212.
                var rect = new FloatRect
                {
                    Left = (float)pdfX - 12f,
                    Top = (float)pdfY - 12f,
                    Right = (float)pdfX + 12f,
                    Bottom = (float)pdfY + 12f,
                };
                int annotIndex = await pdfiumAdapter.AddNoteAnnotationAsync(page, rect, text, pinColor, default);
                // A negative index skips rendering, recording, the AnnotationAdded event and
                // autosave.
                if (annotIndex >= 0)
                {
                    // The page is re-rendered before the snapshot is taken and the event is
                    // raised.
                    await RenderPageAsync(pageIndex);
                    if (string.IsNullOrEmpty(text))
                    {
                        // A note with empty text stays pending and is kept out of the annotation
                        // history until UpdateStickyNoteAsync gives it text, so an empty pin has
                        // no history entry to undo.
                        pendingNoteKey = (pageIndex, annotIndex);
                    }
                    else
                    {
                        AddAnnotation(await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotIndex));
                    }

                    var info = new AnnotationInfo(
                        pageIndex, annotIndex, OperationCode.Code1, OptionFlags.Delta, rect, pinColor, null, text,
                        null, null, null, null, null, null, false, null, 0d, null, 0d, 0.5, false, null, 0f,
                        FontAttributes.None, TextAnnotationAlignment.Left, null, null, null, PdfStampStyle.Classic,
                        null, null, true);
                    AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(info));
                    // The add is saved only when AutoSave is on. A save failure is reported
                    // through the catch below.
                    if (AutoSave)
                    {
                        await SaveIfAutoSaveAsync();
                    }
                }

                return annotIndex;
            }
            catch (Exception ex)
            {
                // Any exception becomes -1 plus an annotation error event, so callers see the same
                // result as an adapter failure.
                RaiseAnnotationError(PdfAnnotationOperation.StickyNote, string.Format(Strings.FailedToAddTheNoteFormat, ex.Message), ex);
                return -1;
            }
        }

        /// <summary>
        /// Updates the text and color of an existing sticky note.
        /// </summary>
        public async Task UpdateStickyNoteAsync(int pageIndex, int annotIndex, string text, PdfAnnotationColor? color)
        {
            if (loadedDocument == null || pdfAdapter is not PdfiumAdapter pdfiumAdapter)
            {
                return;
            }

            try
            {
                using IPdfPage page = await LoadPageAsync(pageIndex, default);
                // A note counts as pending only while both its page index and annotation index
                // match the key stored by AddStickyNoteAsync.
                bool isPendingAdd = pendingNoteKey.HasValue
                    && pendingNoteKey.Value.Item1 == pageIndex
                    && pendingNoteKey.Value.Item2 == annotIndex;
                // A pending note was never recorded, so it has no before-state, and the change is
                // recorded as an add rather than an edit.
                AnnotationMemento before = isPendingAdd
                    ? null
                    : await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotIndex);
                await pdfiumAdapter.SetNoteContentsAsync(page, annotIndex, text, color, default);
                if (isPendingAdd)
                {
                    // Setting empty text again leaves the note pending. Only non-empty text clears
                    // the key and records the add.
                    if (!string.IsNullOrEmpty(text))
                    {
                        pendingNoteKey = null;
                        AddAnnotation(await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotIndex));
                    }
                }
                else
                {
                    EditAnnotation(before, await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotIndex));
                }

                if (AutoSave)
                {
                    await SaveIfAutoSaveAsync();
                }
            }
            catch (Exception ex)
            {
                // Failures are reported only through the error event. This method does not
                // rethrow.
                RaiseAnnotationError(PdfAnnotationOperation.StickyNote, string.Format(Strings.FailedToUpdateTheNoteFormat, ex.Message), ex);
            }
        }

        /// <summary>
        /// Saves the current document to a file.
        /// </summary>
        /// <param name="filePath">The target file path.</param>
        public async Task SaveDocumentAsync(string filePath)
        {
            if (loadedDocument == null || pdfAdapter is not PdfiumAdapter)
            {
                throw new InvalidOperationException("No document is loaded.");
            }

            // FileMode.Create replaces an existing file, and the stream is disposed once the save
            // finishes.
            using var stream = new FileStream(filePath, FileMode.Create, FileAccess.Write);
            await SaveDocumentAsync(stream);
        }

        /// <summary>
        /// Saves the current document to a stream.
        /// </summary>
        /// <param name="stream">The target stream.</param>
        public async Task SaveDocumentAsync(Stream stream)
        {
            // Unlike the annotation methods, saving with no document loaded throws instead of
            // returning quietly.
            if (loadedDocument == null || pdfAdapter is not PdfiumAdapter adapter)
            {
                throw new InvalidOperationException("No document is loaded.");
            }

            // Form focus is ended before the document is written.
            ExitFormFocusIfActive();
            await adapter.SaveToStreamAsync(loadedDocument, stream, default);
            // IsDirty is cleared only after the write completes, so a failed save leaves it set.
            IsDirty = false;
        }

        private Task SaveIfAutoSaveAsync() => SaveChangesAsync(true);
    }
}
