/*
 * Replaces the viewer's loaded PDF with one parsed from a byte array, uses that replacement to
 * restore original bytes after a redaction, and routes text search to the adapter. Replacement
 * loads the new document before it cancels render and search work, resets the view, and disposes
 * the old document under the native gate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
namespace Avalonia.Controls;
public partial class PdfViewer : TemplatedControl
{
	private async Task ReplaceDocumentAsync(byte[] bytes)
	{
		// Only the Pdfium adapter can reload from bytes, so with any other adapter this does
		// nothing.
		if (!(pdfAdapter is PdfiumAdapter adapter))
		{
			return;
		}
		using (MemoryStream memoryStream = new MemoryStream(bytes))
		{
			// The load finishes before the current document is touched, so a failed load leaves it
			// in place.
			IPdfDocument document = await adapter.LoadDocumentAsync(memoryStream, null, CancellationToken.None);
			renderCancellation2?.Cancel();
			searchCancellation?.Cancel();
			await ResetViewAsync();
			IPdfDocument previous = loadedDocument;
			loadedDocument = document;
			// The native gate is held while the old document is disposed, so the disposal cannot
			// overlap other native calls that take the same gate.
			PdfiumAdapter.NativeGate.Acquire();
			try
			{
				previous?.Dispose();
			}
			finally
			{
				PdfiumAdapter.NativeGate.Release();
			}
		}
	}

	private async Task RestoreRedactionAsync(int pageIndex, byte[] original)
	{
		if (loadedDocument == null)
		{
			return;
		}
		await RenderPageAsync(pageIndex);
		await ReplaceDocumentAsync(original);
		// After the swap the view scrolls back to the first page.
		await ScrollAndRenderAsync(0);
		if (AutoSave)
		{
			await SaveIfAutoSaveAsync();
		}
	}

	private async Task<IReadOnlyList<PdfSearchResult>> SearchInternalAsync(string query, SearchOptions options, IProgress<IReadOnlyList<PdfSearchResult>> progress, CancellationToken cancellationToken)
	{
		if (loadedDocument == null || !(pdfAdapter is IPdfAdapterWithTextExtraction pdfAdapterWithTextExtraction))
		{
			return Array.Empty<PdfSearchResult>();
		}
		// The Pdfium path is the only one that receives the progress reporter.
		if (pdfAdapterWithTextExtraction is PdfiumAdapter pdfiumAdapter)
		{
			return await pdfiumAdapter.SearchInternalAsync(loadedDocument, query, options, progress, cancellationToken);
		}
		return await pdfAdapterWithTextExtraction.SearchAsync(loadedDocument, query, options, cancellationToken);
	}
}
