using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Rendering.Composition;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>Raised when the current page changes.</summary>
        public event EventHandler<PdfPageChangedEventArgs>? PageChanged;

        /// <summary>Raised when the zoom level changes.</summary>
        public event EventHandler<PdfZoomChangedEventArgs>? ZoomChanged;

        /// <summary>Raised when the open document is closed.</summary>
        public event EventHandler? DocumentClosed;

        /// <summary>Raised when a page has been rendered.</summary>
        public event EventHandler<PdfPageRenderedEventArgs>? PageRendered;

        /// <summary>Share the open PDF document.</summary>
        /// <param name="options">Options for the share. A missing title, owner or anchor is filled in by the viewer.</param>
        /// <param name="cancellationToken">A cancellation token.</param>
        /// <returns>A task that completes when the share has finished, or immediately if no document is open.</returns>
        /// <exception cref="InvalidOperationException">Neither a <see cref="ShareRequested"/> handler nor a supported <see cref="ShareService"/> can handle the request.</exception>
        /// <remarks>
        /// <para>
        /// With no title in <paramref name="options"/>, the shared copy is titled after the document's
        /// metadata title, falling back to the source file name.
        /// </para>
        /// <para>
        /// A <see cref="ShareRequested"/> handler may take the request over; otherwise the
        /// <see cref="ShareService"/> is used.
        /// </para>
        /// </remarks>
        public async Task ShareAsync(ShareOptions? options = null, CancellationToken cancellationToken = default)
        {
            var document = loadedDocument;
            if (document is null)
                return;

            // Leaving form focus first lets a pending field edit be committed before the bytes are
            // exported or shared.
            ExitFormFocusIfActive();

            options ??= new ShareOptions();
            options.Title ??= GetDefaultTitle();
            // Only unset options are filled in, so values the caller supplied always win. Because
            // the options object is changed in place, a reused instance keeps these defaults the
            // next time.
            options.Owner ??= TopLevel.GetTopLevel(this);
            // The anchor is the more-options button when the template supplied one, and otherwise
            // the viewer itself, so a popover share sheet always has a visual to attach to.
            options.Anchor ??= moreOptionsButton ?? (Avalonia.Visual)this;

            // The export delegate closes over this document instance, so a handler that calls it
            // later still exports the document that was open when the share began, even if the
            // viewer has moved on.
            var @event = new PdfShareRequestedEventArgs(document, options,
                ct => global::PdfExportHelper.ExportPdfBytesAsync(document, ct));
            // Handlers run before the service check, so a host can support sharing on platforms
            // where ShareService is null or not supported.
            ShareRequested?.Invoke(this, @event);
            if (@event.Handled)
                return;

            var service = ShareService;
            if (service is null || !service.IsSupported)
            {
                throw new InvalidOperationException(
                    "Sharing is not available on this platform. Handle PdfViewer.ShareRequested or assign PdfViewer.ShareService.");
            }

            await service.ShareAsync(document, options, cancellationToken);
        }

        /// <summary>
        /// Shares the open PDF document through the operating system's share sheet or share pickers.
        /// </summary>
        /// <remarks>
        /// This is a fire-and-forget wrapper around <see cref="ShareAsync" /> which swallows
        /// exceptions into the toolbar error banner rather than rethrowing them — use
        /// <see cref="ShareAsync" /> directly (or handle <see cref="ShareRequested" />) for custom error handling.
        /// </remarks>
        public void Share()
        {
            if (!CanShare)
                return;
            ObserveTask(ShareAsync());
        }

        /// <summary>
        /// The document's default title: its metadata title, then the source file name, then "Document".
        /// </summary>
        private string GetDefaultTitle()
        {
            var title = loadedDocument?.Metadata.Title;
            if (!string.IsNullOrWhiteSpace(title))
                return title;

            if (!string.IsNullOrEmpty(Source))
                return Path.GetFileNameWithoutExtension(Source);

            return "Document";
        }

        /// <summary>Runs a command's task in the background, surfacing any failure in the toolbar error banner.</summary>
        private void ObserveTask(Task operation)
        {
            // The wrapper catches every exception, including cancellation, and shows its message
            // in the banner. ObserveTaskFaults watches the wrapper itself, so a fault in
            // SetErrorMessage is not left unobserved either.
            global::TaskExtensions.ObserveTaskFaults(RunOperationAsync(), "RunReporting");

            async Task RunOperationAsync()
            {
                try
                {
                    // ConfigureAwait(false) means the catch may run off the UI thread, so
                    // SetErrorMessage is reached from whatever thread completed the operation.
                    await operation.ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    SetErrorMessage(ex.Message);
                }
            }
        }
        /// <summary>
        /// Saves the open PDF in place, over its <see cref="Source" /> file.
        /// </summary>
        /// <returns>A task that completes once the document has been saved, or immediately if no document is open or saving is not allowed.</returns>
        /// <exception cref="InvalidOperationException">The document was loaded from a stream and so has no file to save in place.</exception>
        public Task SaveAsync()
        {
            // This returns quietly, not with an exception, when saving is disabled or no document
            // is open. Only the missing-Source case throws, and it throws synchronously before any
            // task exists.
            if (!IsSavingAllowed || loadedDocument is null)
                return Task.CompletedTask;
            if (string.IsNullOrEmpty(Source))
                throw new InvalidOperationException(
                    "The document was loaded from a stream, so there is no file to save in place. Use SaveDocumentAsync(Stream) or SaveAsAsync.");

            return SaveChangesAsync(false);
        }

        /// <summary>
        /// Saves the open PDF in place.
        /// </summary>
        /// <remarks>
        /// This is a fire-and-forget wrapper around <see cref="SaveAsync" /> which surfaces errors in the
        /// toolbar error banner rather than rethrowing them — use <see cref="SaveAsync" /> directly
        /// for custom error handling.
        /// </remarks>
        public void Save()
        {
            // SaveAsync throws its InvalidOperationException synchronously rather than in a
            // faulted task, so ObserveTask alone would never see it and it would escape to the
            // command binding.
            try
            {
                ObserveTask(SaveAsync());
            }
            catch (InvalidOperationException ex)
            {
                // In-place save is unavailable (e.g. document loaded from a stream) — surface it in
                // the banner rather than rethrowing into the command binding.
                SetErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Asks the host application to open a PDF file, then loads it.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token whose cancellation aborts the open once the picker has closed.</param>
        /// <returns>A task that completes when the picker closes and any chosen document has been loaded, or without a picker when a <see cref="OpenRequested" /> handler took the request over.</returns>
        /// <exception cref="InvalidOperationException">Neither a <see cref="OpenRequested" /> handler nor a storage provider can handle the request.</exception>
        /// <remarks>
        /// A <see cref="OpenRequested" /> handler replaces the default process entirely, for opening
        /// documents from elsewhere (a database, a recent-files list, a URL).
        /// </remarks>
        public async Task OpenAsync(CancellationToken cancellationToken = default)
        {
            var @event = new PdfOpenRequestedEventArgs();
            OpenRequested?.Invoke(this, @event);
            if (@event.Handled)
                return;

            var provider = TopLevel.GetTopLevel(this)?.StorageProvider;
            if (provider is null || !provider.CanOpen)
            {
                throw new InvalidOperationException(
                    "A file picker is not available here. Handle PdfViewer.OpenRequested to open documents in the application.");
            }

            var files = await provider.OpenFilePickerAsync(new FilePickerOpenOptions
            {
                Title = "Open PDF",
                AllowMultiple = false,
                FileTypeFilter = new[] { pdfFileType },
            });
            if (files.Count == 0)
                return;
            // As in SaveAsAsync, the token is honored only after the picker returns. An empty
            // selection returns quietly rather than throwing.
            cancellationToken.ThrowIfCancellationRequested();

            var file = files[0];
            // A local path is preferred, so the document keeps a Source and can later be saved in
            // place. The stream route leaves no Source, so SaveAsync will throw for it.
            if (file.TryGetLocalPath() is { } path)
            {
                await LoadDocumentAsync(path, null);
                return;
            }

            // No local path (e.g. a content URI) — read the bytes through a stream instead.
            await using var stream = await file.OpenReadAsync();
            await LoadDocumentAsync(stream, null);
        }

        /// <summary>
        /// Opens a PDF file chosen through the host application's file picker.
        /// </summary>
        /// <remarks>
        /// This is a fire-and-forget wrapper around <see cref="OpenAsync" />, for commands which
        /// can't await (a toolbar button binding's <c>Command</c>). Cancelling the picker loads nothing, and
        /// failures surface in the toolbar error banner rather than rethrowing — use <see cref="OpenAsync" /> directly
        /// for custom error handling.
        /// </remarks>
        public void Open() => ObserveTask(OpenAsync());

        /// <summary>
        /// Saves the open PDF to a user-chosen location, then reloads it from there.
        /// </summary>
        /// <param name="cancellationToken">A cancellation token whose cancellation aborts the save once the picker has closed.</param>
        /// <returns>A task that completes when the picker closes and any chosen location has been saved, or without a picker when a <see cref="SaveAsRequested" /> handler took the request over.</returns>
        /// <exception cref="InvalidOperationException">Neither a <see cref="SaveAsRequested" /> handler nor a storage provider can handle the request.</exception>
        /// <remarks>
        /// <para>
        /// After saving to a local file the viewer reloads from the saved copy, keeping the current
        /// page when the copy has it and the password the document was opened with. Choosing the
        /// file currently open falls back to <see cref="SaveAsync" /> when saving in place is
        /// allowed, and fails otherwise.
        /// </para>
        /// <para>
        /// A <see cref="SaveAsRequested" /> handler replaces the default process entirely and
        /// disables the reload.
        /// </para>
        /// </remarks>
        public async Task SaveAsAsync(CancellationToken cancellationToken = default)
        {
            var document = loadedDocument;
            if (document is null)
                return;
            // Form focus is left before exporting for the same reason as in ShareAsync, so the
            // saved copy includes the field currently being edited.
            ExitFormFocusIfActive();

            var suggestedFileName = GetSuggestedFileName();
            var @event = new PdfSaveAsRequestedEventArgs(document, suggestedFileName,
                ct => global::PdfExportHelper.ExportPdfBytesAsync(document, ct));
            SaveAsRequested?.Invoke(this, @event);
            if (@event.Handled)
                return;

            var provider = TopLevel.GetTopLevel(this)?.StorageProvider;
            if (provider is null || !provider.CanSave)
            {
                throw new InvalidOperationException(
                    "A save picker is not available here. Handle PdfViewer.SaveAsRequested to save documents in the application.");
            }

            var file = await provider.SaveFilePickerAsync(new FilePickerSaveOptions
            {
                Title = "Save PDF As",
                SuggestedFileName = suggestedFileName,
                DefaultExtension = "pdf",
                ShowOverwritePrompt = true,
                FileTypeChoices = new[] { pdfFileType },
            });
            if (file is null)
                return; // cancelled: nothing written, nothing to reload
            // Cancellation is checked only after the picker closes, because the picker call itself
            // does not take the token. A cancelled request throws only once the user has chosen a
            // file, and nothing has been written yet.
            cancellationToken.ThrowIfCancellationRequested();

            if (file.TryGetLocalPath() is { } path)
            {
                // This check comes before SaveDocumentAsync, so the file being viewed is never
                // written and then reloaded over itself. With no Source, because the document came
                // from a stream, there is nothing to match against.
                if (!string.IsNullOrEmpty(Source) && PathsEqual(path, Source))
                {
                    // Choosing the file being viewed means "save in place" — honor it as the
                    // in-place save it is instead of saving and reloading.
                    if (!IsSavingAllowed)
                        throw new InvalidOperationException(
                            "Saving over the open document is disabled (AllowDocumentSaving). Choose another file.");
                    // Because IsSavingAllowed was checked just above and Source is set, SaveAsync
                    // here neither returns early for that reason nor throws.
                    await SaveAsync();
                    return;
                }
                await SaveDocumentAsync(path);
                // Reload from the saved copy, with the password the document was opened with.
                var page = CurrentPage;
                // The same password is passed again, because the saved copy may still be encrypted
                // and reloading without it could fail.
                await LoadDocumentAsync(path, documentPassword);
                // Reapply the page only when it exists in the saved copy too.
                if (page >= 1 && page <= PageCount)
                    CurrentPage = page;
            }
            else
            {
                // The stream is disposed only after SaveDocumentAsync finishes, so the written
                // bytes are flushed to the picked location before the method returns.
                await using var stream = await file.OpenWriteAsync();
                await SaveDocumentAsync(stream);
                // A stream result has no path to reload from, so the viewer stays on the original.
            }
        }

        /// <summary>
        /// Saves the open PDF to a user-chosen location.
        /// </summary>
        /// <remarks>
        /// This is a fire-and-forget wrapper around <see cref="SaveAsAsync" />, for commands which
        /// can't await (a toolbar button binding's <c>Command</c>). Cancelling the picker writes
        /// nothing, and failures surface in the toolbar error banner rather than rethrowing — use <see cref="SaveAsAsync" /> directly
        /// for custom error handling.
        /// </remarks>
        public void SaveAs() => ObserveTask(SaveAsAsync());

        /// <summary>A suggested file name for the save-as picker, derived from the document's default title.</summary>
        private string GetSuggestedFileName()
        {
            var name = GetDefaultTitle();

            foreach (var c in Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            name = name.Trim();
            // After replacing and trimming, a title made only of whitespace is empty here, so this
            // check keeps the suggested name from being just ".pdf".
            if (name.Length == 0)
                name = "Document";

            return name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? name : name + ".pdf";
        }

        /// <summary>Whether two local paths name the same file, normalizing relative segments first.</summary>
        private static bool PathsEqual(string a, string b)
        {
            // Linux file systems usually tell case apart, so paths there are compared exactly.
            // Elsewhere, names that differ only in case are treated as the same file, so a picker
            // that returns the open file with different casing still counts as saving in place.
            var comparison = OperatingSystem.IsLinux() ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // Paths that cannot be fully qualified (a null character) fall back to textual comparison.
            try
            {
                // GetFullPath resolves relative segments such as ".." against the current
                // directory before comparing. That way two spellings of the same location match,
                // though links are not followed.
                return string.Equals(Path.GetFullPath(a), Path.GetFullPath(b), comparison);
            }
            catch (Exception ex) when (ex is ArgumentException or NotSupportedException or PathTooLongException)
            {
                return string.Equals(a, b, comparison);
            }
        }
        private void RaisePageRendered(int pageIndex)
        {
            // Negative indexes are dropped, so PageRendered subscribers only ever see a page index
            // of zero or more.
            if (pageIndex < 0) return;
            PageRendered?.Invoke(this, new PdfPageRenderedEventArgs(pageIndex));
        }
    }
}
