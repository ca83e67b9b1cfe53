using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Native;
using Avalonia.Controls.Primitives;
namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Cancels any load in progress, clears the view and opens the document
    /// produced by <paramref name="open"/>. <paramref name="retryData"/> is kept
    /// so the load can be retried once the user has entered a password.
    /// </summary>
    private async Task OpenDocumentAsync(Func<CancellationToken, Task<IPdfDocument>> open, ReadOnlyMemory<byte>? retryData)
    {
        // Signal any earlier load to stop before a new source is created, so a slower earlier open
        // cannot overwrite this document.
        loadCancellation?.Cancel();
        loadCancellation = new CancellationTokenSource();
        await ClearDocumentAsync();

        try
        {
            IsLoading = true;
            ErrorMessage = null;

            loadedDocument = await open(loadCancellation.Token);
            HasDocument = true;

            // The password is cleared once the document opens, so the bound field does not keep
            // it; it is kept in documentPassword.
            var pw = Password;
            if (pw != null)
            {
                documentPassword = pw;
                SetCurrentValue(PasswordProperty, null);
            }
            await ActivateDocumentAsync(loadedDocument);
        }
        catch (OperationCanceledException)
        {
            // Load was cancelled by a newer load, which owns the UI state.
        }
        catch (PdfPasswordException)
        {
            // With no overlay to host a prompt, the password error is reported like any other load
            // failure.
            if (customZoomOverlay == null)
            {
                SetErrorMessage("A password is required to open this document.");
                LoadError?.Invoke(this, new PdfLoadErrorEventArgs("A password is required to open this document.", null));
                return;
            }
            // Reopen the prompt, with a hint when a typed password was wrong.
            bool hadTypedPassword = !string.IsNullOrEmpty(Password);
            Password = null;
            // The retry data is kept so the dialog can reopen the same bytes after the user types
            // a password.
            documentData = retryData;
            ShowPasswordDialog(hadTypedPassword);
        }
        catch (Exception ex)
        {
            SetErrorMessage(ex.Message);
            LoadError?.Invoke(this, new PdfLoadErrorEventArgs(ex.Message, ex));
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Moves the sticky note <paramref name="annotIndex"/> on page
    /// <paramref name="pageIndex"/> so it is centred on the given PDF point.
    /// </summary>
    private async Task MoveStickyNoteAsync(int pageIndex, int annotIndex, double pdfX, double pdfY)
    {
        if (loadedDocument == null || pdfAdapter is not PdfiumAdapter editor)
            return;

        try
        {
            using (IPdfPage page = await LoadPageAsync(pageIndex, CancellationToken.None))
            {
                // If a move for this same note is already pending, no new before-snapshot is
                // taken.
                bool isSameLocation = pendingNoteKey == (pageIndex, annotIndex);
                AnnotationMemento? currentAnnotation = isSameLocation
                    ? null
                    : await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotIndex);

                // The note is placed in a 24-point square centred on the target; for a point (100,
                // 200) that gives Left 88, Top 188, Right 112, Bottom 212.
                var rect = new FloatRect
                {
                    Left = (float)pdfX - 12f,
                    Top = (float)pdfY - 12f,
                    Right = (float)pdfX + 12f,
                    Bottom = (float)pdfY + 12f,
                };
                await editor.RemoveAnnotationAsync(page, annotIndex, rect, CancellationToken.None);

                // The after-snapshot is taken only once the move is done, so the before and after
                // states are recorded together.
                if (!isSameLocation)
                    EditAnnotation(currentAnnotation, await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, annotIndex));

                if (AutoSave)
                    await SaveIfAutoSaveAsync();

                // The field is read once into a local, so the check and the reposition act on the
                // same session.
                var session = documentSession;
                if (session != null && session.Matches(annotIndex, pageIndex))
                {
                    var note = FindStickyNote(pageIndex, annotIndex);
                    if (note != null)
                        session.Reposition(note);
                }
            }
        }
        catch (Exception ex)
        {
            RaiseAnnotationError(PdfAnnotationOperation.StickyNote, string.Format(Strings.FailedToMoveTheNoteFormat, ex.Message), ex);
        }
    }
}
