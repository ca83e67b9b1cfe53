using System;
using System.IO;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Threading;

/// <summary>
/// Shows the Windows share sheet for a PDF, for the owner window, through the WinRT interop.
/// </summary>
[SupportedOSPlatform("windows10.0.10240")]
internal sealed class PdfShareService : IShareService
{
    public bool IsSupported => OperatingSystem.IsWindowsVersionAtLeast(10, 0, 10240);

    public async Task ShareAsync(IPdfDocument document, ShareOptions? options = null, CancellationToken cancellationToken = default)
    {
        string path = await PdfExportHelper.SaveToTempFileAsync(document, options?.Title, cancellationToken);
        await ShareFileAsync(path, options, cancellationToken);
    }

    public async Task ShareFileAsync(string filePath, ShareOptions? options = null, CancellationToken cancellationToken = default)
    {
        // The sheet belongs to a window; without an owner the interop throws before any native work.
        nint hwnd = options?.Owner?.TryGetPlatformHandle()?.Handle ?? 0;
        string title = options?.Title ?? Path.GetFileNameWithoutExtension(filePath);
        // System UI: shown from the UI thread. Let any failure surface to the caller.
        await Dispatcher.UIThread.InvokeAsync(() => WinRtInterop.ShareFileAsync(hwnd, filePath, title));
    }
}
