using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;

/// <summary>
/// Prints on Windows through the shell: the document is written to a temporary PDF file and handed
/// to the "print" verb of the application registered for PDF files; the preview opens that file.
/// </summary>
internal sealed class WindowsPrintService : IPrintService
{
    public bool IsSupported => OperatingSystem.IsWindows();

    public async Task PrintAsync(IPdfDocument document, PrintOptions? options = null, CancellationToken cancellationToken = default)
    {
        string path = await PdfExportHelper.SaveToTempFileAsync(document, options?.Title ?? "Document", cancellationToken);
        Process.Start(new ProcessStartInfo(path) { Verb = "print", UseShellExecute = true })?.Dispose();
    }

    public async Task ShowPrintPreviewAsync(IPdfDocument document, PrintOptions? options = null)
    {
        string path = await PdfExportHelper.SaveToTempFileAsync(document, options?.Title ?? "Document");
        Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
    }
}
