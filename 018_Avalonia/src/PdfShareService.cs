using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;

/// <summary>
/// Stand-in for the Windows share service: the Windows share sheet is reached through the WinRT
/// interop (WinRtInterop), which stays out of this build, so sharing reports itself unsupported.
/// </summary>
internal sealed class PdfShareService : IShareService
{
    public bool IsSupported => false;

    public Task ShareAsync(IPdfDocument document, ShareOptions? options = null, CancellationToken cancellationToken = default) =>
        throw new PlatformNotSupportedException("Sharing needs the Windows share sheet, which is not part of this build.");

    public Task ShareFileAsync(string filePath, ShareOptions? options = null, CancellationToken cancellationToken = default) =>
        throw new PlatformNotSupportedException("Sharing needs the Windows share sheet, which is not part of this build.");
}
