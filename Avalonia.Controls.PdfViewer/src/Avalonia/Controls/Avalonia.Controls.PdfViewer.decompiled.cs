/*
 * Holds async viewer helpers for placing the selected stamp, adding a sticky note and opening its
 * editor, loading sidebar thumbnails and jumping to a page. Thumbnail loading cancels the run held
 * in the shared searchCancellation, waits for any unfinished save, then renders with a fresh
 * token. The annotation helpers treat a negative index from the add call as failure.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
	private async Task PlaceSelectedStampAsync(int pageIndex, double pdfX, double pdfY)
	{
		string stampLabel = selectedStampLabel;
		if (stampLabel == null)
		{
			return;
		}
		int annotIndex = await AddStampAsync(pageIndex, pdfX, pdfY, stampLabel, null, null, null);
		// The stamp choice is cleared even when adding fails.
		ClearStampLabelSelection();
		if (annotIndex >= 0)
		{
			TrySelectAnnotation(pageIndex, annotIndex);
		}
	}

	private async Task AddStickyNoteAtOverlayAsync(SelectionHighlightCanvas overlay, double pdfX, double pdfY)
	{
		if (overlay.Page == null)
		{
			return;
		}
		int pageIndex = overlay.Page.Index;
		int annotIndex = await AddStickyNoteAsync(pageIndex, pdfX, pdfY, string.Empty, NoteColor);
		if (annotIndex < 0)
		{
			return;
		}
		StickyNote note = FindStickyNote(pageIndex, annotIndex);
		if (note != null)
		{
			GetStickyNoteEditor().Show(note);
		}
	}

	private async Task LoadThumbnailsAsync()
	{
		ThumbnailBuilder builder = new ThumbnailBuilder();
		builder.Owner = this;
		if (isDetached)
		{
			return;
		}
		builder.doc = loadedDocument;
		if (builder.doc == null)
		{
			return;
		}
		if (!(pdfAdapter is IPdfAdapterWithBitmapRendering))
		{
			return;
		}
		if (rightCluster == null)
		{
			return;
		}
		// This source is shared, so cancelling here also stops whatever earlier work holds its
		// token.
		searchCancellation?.Cancel();
		Task pendingSave = saveTask;
		if (pendingSave != null && !pendingSave.IsCompleted)
		{
			try
			{
				// Save errors are ignored here; only completion matters before rendering.
				await saveTask;
			}
			catch
			{
			}
		}
		searchCancellation = new CancellationTokenSource();
		CancellationToken cancelToken = searchCancellation.Token;
		// With 10 images for 10 pages, only sizes update; any other count clears and rebuilds the
		// thumbnails.
		bool sameCount = thumbnailImages.Count == builder.doc.PageCount;
		builder.dpiScale = 1.0;
		builder.maxThumbnailWidthDips = 150.0;
		if (sameCount)
		{
			await Dispatcher.UIThread.InvokeAsync(new Action(builder.UpdateThumbnailSizes));
		}
		else
		{
			ClearThumbnails();
			await Dispatcher.UIThread.InvokeAsync(new Action(builder.BuildThumbnails));
		}
		isSidebarLoaded = true;
		AttachScrollViewer();
		try
		{
			await StartPageRenderAsync(builder.dpiScale, builder.maxThumbnailWidthDips, cancelToken, true);
		}
		catch (OperationCanceledException)
		{
		}
		catch (Exception ex)
		{
			PdfViewerLog.LogWarning(this, "Thumbnail render failed: " + ex.Message);
		}
	}

	private async Task NavigateToPageAsync(int pageIndex)
	{
		ResetAnnotationState();
		ClearSelection();
		// CurrentPage is one-based, so pageIndex 4 matches page 5 and returns after the reset,
		// without scrolling.
		if (CurrentPage == pageIndex + 1)
		{
			return;
		}
		isPageAdjusting = false;
		CurrentPage = pageIndex + 1;
		await ScrollAndRenderAsync(0);
	}
}
