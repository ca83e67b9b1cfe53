/*
 * Chooses the print and share implementations by operating system at runtime. Windows and macOS
 * each get their own services, while other platforms get null, so callers must treat null as
 * unsupported.
 */
using Avalonia.Controls.Pdf.Services;

internal static class PlatformServices
{
    public static IPrintService? CreatePrintService()
    {
        if (OperatingSystem.IsWindows())
            return new WindowsPrintService();
        if (OperatingSystem.IsMacOS())
            return new MacPrintService();
        return null;
    }

    public static IShareService? CreateShareService()
    {
        if (OperatingSystem.IsWindows())
            return new PdfShareService();
        if (OperatingSystem.IsMacOS())
            return new MacShareService();
        return null;
    }
}
