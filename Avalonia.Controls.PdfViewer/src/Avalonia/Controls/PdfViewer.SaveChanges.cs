/*
 * Saves the loaded document back to its source path, runs the focused-page render at most once at
 * a time, builds the selection context menu, and tears down the current document. Saving writes to
 * a temporary file beside the source, then moves it over the original, so a failed write leaves
 * the original untouched. The context menu always offers Copy, and adds markup toggles when
 * annotation editing is allowed. Clearing cancels background work first, then resets state while
 * holding the native gate shared through PdfiumAdapter.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private async Task SaveChangesAsync(bool reportOnly)
        {
            // Returns quietly when saving is disabled, there is no source path or document, or the
            // adapter is not Pdfium-backed; these cases set no error message.
            if (!IsSavingAllowed) return;
            ExitFormFocusIfActive();
            var source = Source;
            if (string.IsNullOrEmpty(source) || loadedDocument is null) return;
            if (pdfAdapter is not PdfiumAdapter adapter) return;

            // The process id in hex plus a fresh GUID keep concurrent saves from colliding, and
            // placing the file next to the source keeps the final move within one directory.
            var tempPath = $"{source}.{Environment.ProcessId:x}-{Guid.NewGuid():N}.tmp";
            try
            {
                // The using block closes the stream before the move, so the temp file is complete
                // and no longer held open when it replaces the source.
                using (var outStream = new FileStream(tempPath, FileMode.Create, FileAccess.Write))
                    await adapter.SaveToStreamAsync(loadedDocument, outStream, default);
                (loadedDocument as PdfDocumentAdapter)?.NotifyStreamRewritten();
                // Runs only after the whole document was written, so the original is replaced only
                // by a complete copy.
                File.Move(tempPath, source, overwrite: true);
                // Cleared only after a successful replace; any failure above leaves the document
                // marked dirty.
                IsDirty = false;
            }
            catch (Exception ex)
            {
                // Best-effort cleanup whose own errors are ignored, so the save failure is what
                // gets reported.
                try { File.Delete(tempPath); } catch { }
                SetErrorMessage($"Failed to save \"{source}\": {ex.Message}");
                PdfViewerLog.LogOperationFailure(this, "Saving in place", ex);
                // With reportOnly the error is shown and logged only; otherwise it is rethrown
                // with its original stack.
                if (!reportOnly) throw;
            }
        }

        private async Task RenderFocusedPageOnceAsync()
        {
            // isImageDirty serves as an in-progress flag, so a call made while a render runs is
            // dropped rather than queued.
            if (isImageDirty || isDetached)
                return;

            isImageDirty = true;
            try
            {
                await RenderFocusedPageAsync();
            }
            finally
            {
                // Reset in finally so a failed render does not block every later call.
                isImageDirty = false;
            }
        }

        internal async Task ShowContextMenuToolsAsync()
        {
            // Copy is always the first entry, whatever the editing state.
            var items = new List<ContextMenuItem>
            {
                new()
                {
                    Label = Strings.Copy,
                    Icon = copyIcon,
                    Command = () => CopySelectionToClipboard()
                }
            };

            if (CanEditAnnotations)
            {
                var styles = new AnnotationToggleHandler { Viewer = this };
                // Each toggle item is visible only when the selection rectangle already holds that
                // markup subtype.
                var colors = await CollectMarkupSubtypesInSelectionRectAsync();
                styles.hasHighlight = colors.Contains(OperationCode.Code9);
                styles.hasUnderline = colors.Contains(OperationCode.Code10);
                styles.hasSquiggly = colors.Contains(OperationCode.Code11);
                styles.hasStrikeout = colors.Contains(OperationCode.Code12);

                var categories = new List<ContextMenuItem>();
                if (IsHighlightToolVisible)
                    categories.Add(new()
                    {
                        Label = Strings.Highlight,
                        Icon = textIcon,
                        IsVisible = styles.hasHighlight,
                        Command = styles.ToggleHighlight
                    });
                if (IsUnderlineToolVisible)
                    categories.Add(new()
                    {
                        Label = Strings.Underline,
                        Icon = shapeIcon,
                        IsVisible = styles.hasUnderline,
                        Command = styles.ToggleUnderline
                    });
                if (IsSquigglyToolVisible)
                    categories.Add(new()
                    {
                        Label = Strings.Squiggly,
                        Icon = noteIcon,
                        IsVisible = styles.hasSquiggly,
                        Command = styles.ToggleSquiggly
                    });
                if (IsStrikethroughToolVisible)
                    categories.Add(new()
                    {
                        Label = Strings.Strikethrough,
                        Icon = linkIcon,
                        IsVisible = styles.hasStrikeout,
                        Command = styles.ToggleStrikeout
                    });

                // The extra entries and the clear item are added only when at least one tool is
                // enabled.
                if (categories.Count > 0)
                {
                    items.Add(new ContextMenuItem { IsChecked = true });
                    items.AddRange(categories);
                    items.Add(new ContextMenuItem { IsChecked = true });
                    items.Add(new ContextMenuItem
                    {
                        Label = Strings.ClearAnnotations,
                        Icon = deleteIcon,
                        IsEnabled = true,
                        Command = () => _ = RefreshOverlaysAsync()
                    });
                }
            }

            ShowContextMenu(items, true);
        }

        private async Task ClearDocumentAsync()
        {
            // Background rendering, the timer and search are stopped first, so none of them works
            // on the document while it is being cleared.
            renderCancellation2?.Cancel();
            renderCancellation?.Cancel();
            continuousTimer?.Stop();
            searchCancellation?.Cancel();

            await ResetViewAsync();

            // Holding the gate keeps other Pdfium calls from running while document state is
            // cleared, and finally releases it even if clearing throws.
            await PdfiumAdapter.NativeGate.LockAsync();
            try
            {
                ClearDocumentState();
            }
            finally
            {
                PdfiumAdapter.NativeGate.Release();
            }
        }
    }
}
