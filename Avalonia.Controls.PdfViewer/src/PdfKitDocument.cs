using System;
using System.Runtime.Versioning;

/// <summary>
/// PDFKit's PDFDocument, opened from a file for AppKit's print operation.
/// </summary>
[SupportedOSPlatform("macos")]
internal static class PdfKitDocument
{
    private const string PdfKitPath = "/System/Library/Frameworks/PDFKit.framework/PDFKit";

    /// <summary>
    /// An owned PDFDocument for the file (released with ObjcInterop.ReleaseObject); throws when
    /// PDFKit cannot read it.
    /// </summary>
    public static IntPtr FromFile(string path)
    {
        ObjcInterop.LoadLibrary(PdfKitPath);
        IntPtr allocated = ObjcInterop.objc_msgSend(ObjcInterop.GetClassHandle("PDFDocument"), ObjcInterop.GetSelector("alloc"));
        IntPtr document = ObjcInterop.objc_msgSend(allocated, ObjcInterop.GetSelector("initWithURL:"), ObjcInterop.ToNSURL(path));
        if (document == IntPtr.Zero)
            throw new InvalidOperationException("PDFKit could not open " + path + ".");
        return document;
    }
}
