using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Internal;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Platform.Storage;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Restores previously captured annotation snapshots onto the given page,
    /// refreshes the page image, and auto-saves if enabled.
    /// </summary>
    private async Task RestoreAnnotationSnapshotsAsync(int pageIndex, IReadOnlyList<global::AnnotationPart> snapshots)
    {
        // Returns quietly when there is no adapter, no annotation store, or the index is outside
        // 0..PageCount-1, so a stale index never reaches the native page.
        if (!(this.loadedDocument is global::PdfDocumentAdapter adapter) || adapter.FormHandler is not global::AnnotationStore store || pageIndex < 0 || pageIndex >= adapter.PageCount) return;

        activeAnnotationGroup = null; // Clear any previous selection
        if (IsFormFocused) LeaveFormFocus(store);

        // CurrentPage is 1-based while pageIndex is 0-based, so page index 2 maps to page 3.
        if (CurrentPage != pageIndex + 1)
        {
            // Cleared before CurrentPage is set, so the page change is treated as a normal
            // navigation and then scrolled into view.
            isPageAdjusting = false;
            CurrentPage = pageIndex + 1;
            await ScrollAndRenderAsync(0);
        }

        // Looked up only after the scroll and render above, so the page is found once it is on
        // screen; if it is still not found, nothing is restored and nothing is saved.
        if (FindPageByIndex(pageIndex)?.Page is not global::PdfiumPage page) return;

        // Restore everything except applied redactions first
        foreach (var snapshot in snapshots.Where(s => s.FieldType != (int)global::SnapshotFieldType.Redaction || !s.IsSelected))
        {
            store.RestoreFieldSnapshot(page.PageHandle, snapshot);
        }

        // Restore applied redactions last
        foreach (var snapshot in snapshots.Where(s => s.FieldType == (int)global::SnapshotFieldType.Redaction && s.IsSelected))
        {
            store.RestoreFieldSnapshot(page.PageHandle, snapshot);
        }

        // Find page image for update
        var image = (FindPageByIndex(pageIndex)?.Parent as Grid)?.Children.OfType<Image>().FirstOrDefault()
            ?? (pageIndex < pageImages.Count ? pageImages[pageIndex] : previewImage);

        // The image is rendered again after every snapshot is back, so it shows the restored
        // annotations.
        await RenderPageIntoImageAsync(page, image);

        // Mark as modified and auto-save if enabled
        if (AutoSave)
        {
            await SaveIfAutoSaveAsync();
        }
    }

    /// <summary>
    /// Mutates an existing annotation on the given page: applies the mutation,
    /// refreshes the overlay, and auto-saves if enabled.
    /// </summary>
    private async Task MutatePageAsync(int pageIndex, Func<global::PdfiumPage, bool> mutate)
    {
        if (loadedDocument == null || pageIndex < 0 || pageIndex >= loadedDocument.PageCount) return;

        ResetAnnotationState();

        if (CurrentPage != pageIndex + 1)
        {
            isPageAdjusting = false;
            CurrentPage = pageIndex + 1;
            await ScrollAndRenderAsync(0);
        }

        var page = FindPageByIndex(pageIndex)?.Page;
        if (page is null) return;

        // Hold the native gate while the annotation is mutated in place.
        await global::PdfiumAdapter.NativeGate.LockAsync();
        try
        {
            // A false result means nothing changed, so the page is not re-rendered and no
            // auto-save runs; the gate is still released by the finally block.
            if (!mutate(page))
                return;
        }
        finally
        {
            global::PdfiumAdapter.NativeGate.Release();
        }
        await RenderPageAsync(pageIndex);

        // Mark as modified and auto-save if enabled
        if (AutoSave)
        {
            await SaveIfAutoSaveAsync();
        }
    }
}
