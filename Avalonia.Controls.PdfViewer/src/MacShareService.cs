/*
 * Shares a PDF through the macOS sharing service picker. The document is exported to a temp file,
 * and the picker is built around a one-element array holding that file's URL. It is then shown on
 * the UI thread, anchored to the owner's content view. ComputeCalloutRect turns the optional
 * anchor visual into a rect in that view's coordinates and picks the edge for the callout. The
 * newest picker is held in a static field and released when the next one is created.
 */
using System.Runtime.Versioning;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Threading;

[SupportedOSPlatform("macos")]
internal sealed class MacShareService : IShareService
{
    /// <summary>
    /// Both edges end up below the anchor: MaxY is the bottom in a flipped view and MinY is the
    /// bottom in an unflipped one.
    /// </summary>
    private const long NSMinYEdge = 1;
    private const long NSMaxYEdge = 3;

    /// <summary>
    /// Owns the alloc/init'd picker, so it outlives Present until the next share replaces it.
    /// </summary>
    private static IntPtr s_lastPicker;

    public bool IsSupported => OperatingSystem.IsMacOS();

    public async Task ShareAsync(IPdfDocument document, ShareOptions? options = null, CancellationToken cancellationToken = default)
    {
        // A null title is sanitized to "Document.pdf".
        string path = await PdfExportHelper.SaveToTempFileAsync(document, options?.Title, cancellationToken);
        await ShareFileAsync(path, options, cancellationToken);
    }

    public async Task ShareFileAsync(string filePath, ShareOptions? options = null, CancellationToken cancellationToken = default)
    {
        // System UI: present on the UI thread. Let any failure surface to the caller.
        await Dispatcher.UIThread.InvokeAsync(() => Present(filePath, options));
    }

    private static void Present(string filePath, ShareOptions? options)
    {
        IntPtr window = WindowHandles.GetContentViewHandle(options?.Owner);
        // Unlike printing, sharing has no windowless fallback; the picker must be shown relative
        // to a view.
        if (window == IntPtr.Zero)
            throw new InvalidOperationException("Sharing needs an open window to anchor the share sheet to.");

        IntPtr fileUrl = ObjcInterop.ToNSURL(filePath);
        IntPtr items = ObjcInterop.objc_msgSend(ObjcInterop.GetClassHandle("NSArray"), ObjcInterop.GetSelector("arrayWithObject:"), fileUrl);

        // The picker is anchored to the window's content view, so the anchor rect is in that view's coordinates.
        IntPtr view = window;

        IntPtr picker = ObjcInterop.objc_msgSend(
            ObjcInterop.objc_msgSend(ObjcInterop.GetClassHandle("NSSharingServicePicker"), ObjcInterop.GetSelector("alloc")),
            ObjcInterop.GetSelector("initWithItems:"), items);
        if (picker == IntPtr.Zero)
            throw new InvalidOperationException("Could not create the share sheet.");

        // The old picker is released only after the new one is created, so a failed creation
        // leaves the previous one held.
        ObjcInterop.ReleaseObject(s_lastPicker);
        s_lastPicker = picker;

        var (rect, edge) = ComputeCalloutRect(options, view);

        ObjcInterop.objc_msgSend(picker, ObjcInterop.GetSelector("showRelativeToRect:ofView:preferredEdge:"), rect, view, edge);
    }

    private static (ObjcInterop.NativeRect rect, long edge) ComputeCalloutRect(ShareOptions? options, IntPtr view)
    {
        bool flipped = ObjcInterop.objc_msgSend5(view, ObjcInterop.GetSelector("isFlipped")) != 0;
        ObjcInterop.NativeRect bounds = ObjcInterop.SendRectMessageAuto(view, ObjcInterop.GetSelector("bounds"));

        // The default is a 1x1 rect at the top-right corner. For an 800x600 unflipped view this
        // gives (799, 599, 1, 1) after the Y flip below.
        double x = bounds.Width - 1;
        double y = 0;
        double w = 1;
        double h = 1;

        Visual? anchor = options?.Anchor;
        TopLevel? owner = options?.Owner;
        if (anchor != null && owner != null)
        {
            // TranslatePoint yields null when anchor and owner share no visual tree, and the
            // default corner rect is kept in that case.
            Point? point = anchor.TranslatePoint(new Point(0, 0), owner);
            if (point != null)
            {
                x = point.Value.X;
                y = point.Value.Y;
                // The size is clamped to at least 1 so a zero-size anchor still gives a usable
                // rect.
                w = Math.Max(1, anchor.Bounds.Width);
                h = Math.Max(1, anchor.Bounds.Height);
            }
        }

        if (flipped)
            return (new ObjcInterop.NativeRect(x, y, w, h), NSMaxYEdge);

        // Avalonia points are Y-down; AppKit views on macOS are Y-up.
        return (new ObjcInterop.NativeRect(x, bounds.Height - y - h, w, h), NSMinYEdge);
    }
}
