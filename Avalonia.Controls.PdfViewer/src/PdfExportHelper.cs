/*
 * Exports PDFium-backed documents to bytes and writes them into per-call temp folders for print
 * and share. Export waits on a shared native gate, so PDFium calls do not overlap, and does the
 * save on a worker thread. Before each new file is written, folders older than the retention
 * period are swept. Each file gets its own randomly named folder, so the sanitized title can be
 * used as the file name without collisions.
 */
using Avalonia.Controls.Pdf.Core;

internal static class PdfExportHelper
{
    private const string TempDirectory = "AvaloniaPdfViewer";

    internal static readonly TimeSpan RetentionPeriod = TimeSpan.FromHours(24);

    public static async Task<byte[]> ExportPdfBytesAsync(IPdfDocument document, CancellationToken cancellationToken = default)
    {
        // Only PdfDocumentAdapter can save itself to a stream; any other IPdfDocument is rejected.
        if (document is not PdfDocumentAdapter pdfiumDocument)
            throw new ArgumentException("Document must be from a PDFium adapter.", nameof(document));

        await PdfiumAdapter.NativeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            return await Task.Run(() =>
            {
                // Checked again inside the task, because the token may fire while waiting for the
                // gate.
                cancellationToken.ThrowIfCancellationRequested();

                using var memoryStream = new MemoryStream();
                pdfiumDocument.SaveToStream(memoryStream);
                return memoryStream.ToArray();
            }, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            // Released in finally, so cancellation or a save failure never leaves the gate held.
            PdfiumAdapter.NativeGate.Release();
        }
    }

    public static async Task<string> SaveToTempFileAsync(IPdfDocument document, string? title, CancellationToken cancellationToken = default)
    {
        byte[] bytes = await ExportPdfBytesAsync(document, cancellationToken).ConfigureAwait(false);

        // Cleanup is best-effort: a failure must never prevent the share/print.
        DeleteStaleTempFolders();

        string path = CreateTempFilePath(title);
        await File.WriteAllBytesAsync(path, bytes, cancellationToken).ConfigureAwait(false);
        return path;
    }

    public static string GetTempRoot()
    {
        string directory = Path.Combine(Path.GetTempPath(), TempDirectory);
        // CreateDirectory does nothing when the folder already exists, so this is called freely on
        // each use.
        Directory.CreateDirectory(directory);
        return directory;
    }

    public static string CreateTempFilePath(string? title)
    {
        // GetRandomFileName returns a name like "abcdefgh.xyz"; dropping the dot leaves 11
        // characters for the folder name.
        string directory = Path.Combine(GetTempRoot(), Path.GetRandomFileName().Replace(".", string.Empty));
        Directory.CreateDirectory(directory);
        return Path.Combine(directory, SanitizeFileName(title));
    }

    internal static void DeleteStaleTempFolders()
    {
        try
        {
            var cutoff = DateTime.UtcNow - RetentionPeriod;
            foreach (string directory in Directory.EnumerateDirectories(GetTempRoot()))
            {
                try
                {
                    // Age is judged by the folder's last write time. With the 24-hour period, a
                    // folder written 25 hours ago is deleted and one written 23 hours ago is kept.
                    if (Directory.GetLastWriteTimeUtc(directory) >= cutoff)
                        continue;

                    Directory.Delete(directory, recursive: true);
                }
                catch
                {
                    // This directory may still be in use; it is cleaned up on a later pass.
                }
            }
        }
        catch
        {
            // Best-effort cleanup only.
        }
    }

    public static string SanitizeFileName(string? title)
    {
        // Null, empty or whitespace titles become "Document"; others are trimmed.
        string name = string.IsNullOrWhiteSpace(title) ? "Document" : title.Trim();
        foreach (char invalid in Path.GetInvalidFileNameChars())
            name = name.Replace(invalid, '_');

        // The name is truncated to 120 characters before ".pdf" is appended, so names reach at
        // most 124 characters.
        if (name.Length > 120)
            name = name[..120];

        // The extension check ignores case, so "Report.PDF" is kept as is, while "Q3 Report"
        // becomes "Q3 Report.pdf".
        return name.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase) ? name : name + ".pdf";
    }
}
