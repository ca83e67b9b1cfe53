/*
 * Prints a PDF through macOS PDFKit. The document is first written to a temp file off the UI
 * thread, then loaded as a native PDF document on the UI thread. From it, a print operation is
 * built using the shared print info and a scaling mode mapped from the options. The operation runs
 * as a sheet on the owner's window when one can be resolved, or as a standalone modal run
 * otherwise. The native document stays in a static field until the next print releases it.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Threading;

[SupportedOSPlatform("macos")]
internal sealed class MacPrintService : IPrintService
{
    /// <summary>
    /// Values passed as the scalingMode argument of
    /// printOperationForPrintInfo:scalingMode:autoRotate:, chosen from PageScaling in RunOperation.
    /// </summary>
    private const long NSPrintingScalingModeNone = 0;
    private const long NSPrintingScalingModeProportionallyDownOnly = 1;
    private const long NSPrintingScalingModeShrinkToFit = 2;

    // Keeps the most recent PDFDocument alive until the next print replaces it.
    private static IntPtr s_lastDocument;

    public bool IsSupported => OperatingSystem.IsMacOS();

    public async Task PrintAsync(IPdfDocument document, PrintOptions? options = null, CancellationToken cancellationToken = default)
    {
        // Export and the temp-file write happen before any UI-thread work; cancellation is
        // honoured only during this step, because the UI-thread call below takes no token.
        string path = await PdfExportHelper.SaveToTempFileAsync(document, options?.Title ?? "Document", cancellationToken);
        await Dispatcher.UIThread.InvokeAsync(() => RunOperation(path, options?.Title ?? "Document", options));
    }

    /// <summary>
    /// No separate preview exists: the print panel shown by the operation serves as the preview,
    /// and the call cannot be cancelled.
    /// </summary>
    public Task ShowPrintPreviewAsync(IPdfDocument document, PrintOptions? options = null)
        => PrintAsync(document, options);

    private static void RunOperation(string path, string title, PrintOptions? options)
    {
        IntPtr document = PdfKitDocument.FromFile(path);

        // The previous document is released before the field is overwritten, so at most one
        // document is held. On the first call the field is zero and ReleaseObject does nothing.
        ObjcInterop.ReleaseObject(s_lastDocument);
        s_lastDocument = document;

        IntPtr printInfo = ObjcInterop.objc_msgSend(ObjcInterop.GetClassHandle("NSPrintInfo"), ObjcInterop.GetSelector("sharedPrintInfo"));

        // A null options or any value other than None and ShrinkToFit falls to the default arm.
        // For example, options == null gives Scaling == null, which maps to ProportionallyDownOnly
        // (1).
        long scaling = options?.Scaling switch
        {
            PageScaling.None => NSPrintingScalingModeNone,
            PageScaling.ShrinkToFit => NSPrintingScalingModeShrinkToFit,
            _ => NSPrintingScalingModeProportionallyDownOnly
        };

        // This resolves to the (IntPtr, IntPtr, IntPtr, long, byte) overload, whose prototype
        // matches the selector's three arguments.
        IntPtr operation = ObjcInterop.objc_msgSend(document, ObjcInterop.GetSelector("printOperationForPrintInfo:scalingMode:autoRotate:"),
            printInfo, scaling, (byte)1); // YES: let AppKit flip the page to the paper orientation.

        if (operation == IntPtr.Zero)
            throw new InvalidOperationException("PDFKit could not create a print operation.");

        ObjcInterop.objc_msgSend2(operation, ObjcInterop.GetSelector("setJobTitle:"), ObjcInterop.ToNSString(title));
        ObjcInterop.objc_msgSend(operation, ObjcInterop.GetSelector("setShowsPrintPanel:"), (byte)1);
        ObjcInterop.objc_msgSend(operation, ObjcInterop.GetSelector("setShowsProgressPanel:"), (byte)1);

        // Zero when there is no owner or its platform handle cannot be resolved, which selects the
        // windowless branch.
        IntPtr window = WindowHandles.GetWindowHandle(options?.Owner);
        if (window != IntPtr.Zero)
        {
            // The delegate, selector and context are all zero, so no completion callback is made.
            ObjcInterop.objc_msgSend(operation, ObjcInterop.GetSelector("runOperationModalForWindow:delegate:didRunSelector:contextInfo:"),
                window, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
        }
        else
        {
            // The returned BOOL is read as a byte and ignored.
            ObjcInterop.objc_msgSend5(operation, ObjcInterop.GetSelector("runOperation"));
        }
    }
}
