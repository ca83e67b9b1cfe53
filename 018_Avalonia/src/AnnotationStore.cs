using System;
using System.Runtime.InteropServices;

/// <summary>
/// A document's PDFium form-fill environment: it draws form fields and widget annotations with
/// the page and runs the document's actions.
/// </summary>
internal sealed class AnnotationStore : IDisposable
{
    /// <summary>
    /// FPDF_FORMFILLINFO: version 1 with no callbacks. PDFium checks each callback before calling
    /// it, so the zeroed table asks nothing of the host. The block is larger than the structure.
    /// </summary>
    private const int FormFillInfoSize = 512;

    private AnnotationStore(PdfDocumentBuffer buffer)
    {
        Buffer = buffer;
    }

    /// <summary>The native environment, held for as long as the document is open.</summary>
    internal PdfDocumentBuffer Buffer { get; }

    internal nint FormHandle => Buffer.DangerousGetHandle();

    /// <summary>
    /// Creates the environment for an open document that has a form; null for a document without
    /// one, or when PDFium refuses.
    /// </summary>
    internal static AnnotationStore? Create(PdfDocumentHandle document)
    {
        if (NativeApi.FPDF_GetFormType(document.DangerousGetHandle()) == 0)
            return null;
        var info = Marshal.AllocHGlobal(FormFillInfoSize);
        NativeMemory.WriteBytes(info, new byte[FormFillInfoSize]);
        Marshal.WriteInt32(info, 1);
        var form = NativeApi.FPDFDOC_InitFormFillEnvironment(document.DangerousGetHandle(), info);
        if (form == IntPtr.Zero)
        {
            Marshal.FreeHGlobal(info);
            return null;
        }
        return new AnnotationStore(new PdfDocumentBuffer(form, document, info, default));
    }

    internal void OnPageLoaded(nint page) => NativeApi.FORM_OnAfterLoadPage(page, FormHandle);

    /// <summary>Runs the document-level scripts, then the document's open action.</summary>
    internal void DoDocumentOpenAction()
    {
        NativeApi.FORM_DoDocumentJSAction(FormHandle);
        NativeApi.FORM_DoDocumentOpenAction(FormHandle);
    }

    public void Dispose() => Buffer.Dispose();
}
