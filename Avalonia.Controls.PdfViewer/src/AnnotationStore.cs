using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// A document's PDFium form-fill environment: it draws form fields and widget annotations with
/// the page and runs the document's actions.
/// </summary>
internal sealed class AnnotationStore : IDisposable
{
    /// <summary>
    /// FPDF_FORMFILLINFO: version 1 whose only callback is FFI_Invalidate. PDFium checks each
    /// callback before calling it, so the rest of the zeroed table asks nothing of the host. The
    /// block is larger than the structure.
    /// </summary>
    private const int FormFillInfoSize = 512;

    /// <summary>Offset of FFI_Invalidate: after the version and the Release callback.</summary>
    private static readonly int InvalidateOffset = 2 * IntPtr.Size;

    private const int WidgetSubtype = 20;

    /// <summary>The open environments, by their FPDF_FORMFILLINFO block, for the callback.</summary>
    private static readonly ConcurrentDictionary<nint, AnnotationStore> Stores = new();

    /// <summary>
    /// Raised with the page handle when PDFium redraws part of a page: a field gained or lost
    /// focus, or its value or appearance changed.
    /// </summary>
    internal event Action<nint>? onControlFocused;

    private readonly nint _info;

    private AnnotationStore(PdfDocumentBuffer buffer, nint info)
    {
        Buffer = buffer;
        _info = info;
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
        unsafe
        {
            Marshal.WriteIntPtr(info, InvalidateOffset, (nint)(delegate* unmanaged<nint, nint, double, double, double, double, void>)&OnInvalidate);
        }
        var form = NativeApi.FPDFDOC_InitFormFillEnvironment(document.DangerousGetHandle(), info);
        if (form == IntPtr.Zero)
        {
            Marshal.FreeHGlobal(info);
            return null;
        }
        var store = new AnnotationStore(new PdfDocumentBuffer(form, document, info, default), info);
        Stores[info] = store;
        return store;
    }

    [UnmanagedCallersOnly]
    private static void OnInvalidate(nint info, nint page, double left, double top, double right, double bottom)
    {
        if (Stores.TryGetValue(info, out var store))
            store.onControlFocused?.Invoke(page);
    }

    internal void OnPageLoaded(nint page) => NativeApi.FORM_OnAfterLoadPage(page, FormHandle);

    /// <summary>Runs the document-level scripts, then the document's open action.</summary>
    internal void DoDocumentOpenAction()
    {
        NativeApi.FORM_DoDocumentJSAction(FormHandle);
        NativeApi.FORM_DoDocumentOpenAction(FormHandle);
    }

    // ---- Pointer, keys and text of the focused field ------------------------

    internal bool PointerDown(nint page, int flags, double x, double y) => NativeApi.FORM_OnLButtonDown(FormHandle, page, flags, x, y);

    internal bool PointerUp(nint page, int flags, double x, double y) => NativeApi.FORM_OnLButtonUp(FormHandle, page, flags, x, y);

    internal bool HandlePointerMove(nint page, int flags, double x, double y) => NativeApi.FORM_OnMouseMove(FormHandle, page, flags, x, y);

    internal bool SendKeyDown(nint page, int keyCode, int flags) => NativeApi.FORM_OnKeyDown(FormHandle, page, keyCode, flags);

    internal bool SendChar(nint page, int charCode, int flags) => NativeApi.FORM_OnChar(FormHandle, page, charCode, flags);

    internal bool HandleChar(nint page, char c, int flags) => NativeApi.FORM_OnChar(FormHandle, page, c, flags);

    /// <summary>Moves focus to the next field of the page (Tab), or the previous one with Shift.</summary>
    internal bool FocusNextField(nint page, bool backward) => NativeApi.FORM_OnKeyDown(FormHandle, page, 9, backward ? 1 : 0);

    internal bool KillFocus() => NativeApi.FORM_ForceToKillFocus(FormHandle);

    /// <summary>The selected text of the focused field, empty when nothing is selected.</summary>
    internal string GetText(nint page) => ReadString((b, n) => NativeApi.FORM_GetSelectedText(FormHandle, page, b, n));

    internal void ReplaceSelection(nint page, string text) => NativeApi.FORM_ReplaceSelection(FormHandle, page, text);

    internal bool SelectAllText(nint page) => NativeApi.FORM_SelectAllText(FormHandle, page);

    internal bool Undo(nint page) => NativeApi.FORM_CanUndo(FormHandle, page) && NativeApi.FORM_Undo(FormHandle, page);

    internal bool Redo(nint page) => NativeApi.FORM_CanRedo(FormHandle, page) && NativeApi.FORM_Redo(FormHandle, page);

    // ---- Fields of a page ----------------------------------------------------

    /// <summary>The field type under the point (6 is a text field), or -1 where there is none.</summary>
    internal int GetCursorKind(nint page, double x, double y) => NativeApi.FPDFPage_HasFormFieldAtPoint(FormHandle, page, x, y);

    /// <summary>The annotation index of the field widget under the point, or -1.</summary>
    internal int GetFieldIndexAt(nint page, double x, double y)
    {
        var point = new FloatExtent { Width = (float)x, Height = (float)y };
        var annot = NativeApi.FPDFAnnot_GetFormFieldAtPoint(FormHandle, page, ref point);
        if (annot == IntPtr.Zero)
            return -1;
        try { return NativeApi.FPDFPage_GetAnnotIndex(page, annot); }
        finally { NativeApi.FPDFPage_CloseAnnot(annot); }
    }

    /// <summary>Focuses the first field widget of the page, or the last one when going backward.</summary>
    internal bool TryGetFirstControlIndex(nint page, bool backward)
    {
        var count = NativeApi.FPDFPage_GetAnnotCount(page);
        for (var n = 0; n < count; n++)
        {
            var annot = NativeApi.FPDFPage_GetAnnot(page, backward ? count - 1 - n : n);
            if (annot == IntPtr.Zero)
                continue;
            try
            {
                if (NativeApi.FPDFAnnot_GetSubtype(annot) == WidgetSubtype && NativeApi.FORM_SetFocusedAnnot(FormHandle, annot))
                    return true;
            }
            finally { NativeApi.FPDFPage_CloseAnnot(annot); }
        }
        return false;
    }

    /// <summary>The page index and page-space rectangle of the focused field.</summary>
    internal bool TryGetCurrentControlRect(out int pageIndex, out FloatRect rect)
    {
        rect = default;
        if (!NativeApi.FORM_GetFocusedAnnot(FormHandle, out pageIndex, out var annot) || annot == IntPtr.Zero)
            return false;
        try { return NativeApi.FPDFAnnot_GetRect(annot, out rect); }
        finally { NativeApi.FPDFPage_CloseAnnot(annot); }
    }

    /// <summary>The annotation index of the focused field on this page, or -1.</summary>
    internal int GetFocusedAnnotationIndex(nint page)
    {
        if (!NativeApi.FORM_GetFocusedAnnot(FormHandle, out _, out var annot) || annot == IntPtr.Zero)
            return -1;
        try { return NativeApi.FPDFPage_GetAnnotIndex(page, annot); }
        finally { NativeApi.FPDFPage_CloseAnnot(annot); }
    }

    /// <summary>The indices of the field widgets of the page whose field has the given name.</summary>
    internal IEnumerable<int> FindFieldIndicesByName(nint page, string name)
    {
        var result = new List<int>();
        var count = NativeApi.FPDFPage_GetAnnotCount(page);
        for (var i = 0; i < count; i++)
        {
            var annot = NativeApi.FPDFPage_GetAnnot(page, i);
            if (annot == IntPtr.Zero)
                continue;
            try
            {
                if (NativeApi.FPDFAnnot_GetSubtype(annot) == WidgetSubtype && FieldName(annot) == name)
                    result.Add(i);
            }
            finally { NativeApi.FPDFPage_CloseAnnot(annot); }
        }
        return result;
    }

    /// <summary>The value of the field widget at the index, or null when it is no field.</summary>
    internal AnnotationPart? GetFieldSnapshot(nint page, int index)
    {
        var annot = NativeApi.FPDFPage_GetAnnot(page, index);
        if (annot == IntPtr.Zero)
            return null;
        try
        {
            var type = NativeApi.FPDFAnnot_GetFormFieldType(FormHandle, annot);
            if (type <= 0)
                return null;
            var options = new List<int>();
            var optionCount = NativeApi.FPDFAnnot_GetOptionCount(FormHandle, annot);
            for (var i = 0; i < optionCount; i++)
                if (NativeApi.FPDFAnnot_IsOptionSelected(FormHandle, annot, i))
                    options.Add(i);
            return new AnnotationPart(index, type, FieldName(annot),
                ReadString((b, n) => NativeApi.FPDFAnnot_GetFormFieldValue(FormHandle, annot, b, n)),
                NativeApi.FPDFAnnot_IsChecked(FormHandle, annot), options);
        }
        finally { NativeApi.FPDFPage_CloseAnnot(annot); }
    }

    /// <summary>
    /// Puts a snapshot's value back into its field through the form, as a user would: a check box
    /// or radio button is clicked when its state differs, a list box gets its options selected, and
    /// any other field has its text replaced.
    /// </summary>
    internal void RestoreFieldSnapshot(nint page, AnnotationPart snapshot)
    {
        var annot = NativeApi.FPDFPage_GetAnnot(page, snapshot.AnnotationIndex);
        if (annot == IntPtr.Zero)
            return;
        try
        {
            if (snapshot.FieldType is 2 or 3)
            {
                if (NativeApi.FPDFAnnot_IsChecked(FormHandle, annot) != snapshot.IsSelected && NativeApi.FPDFAnnot_GetRect(annot, out var r))
                {
                    double x = (r.Left + r.Right) / 2, y = (r.Top + r.Bottom) / 2;
                    NativeApi.FORM_OnLButtonDown(FormHandle, page, 0, x, y);
                    NativeApi.FORM_OnLButtonUp(FormHandle, page, 0, x, y);
                }
            }
            else if (NativeApi.FORM_SetFocusedAnnot(FormHandle, annot))
            {
                if (snapshot.FieldType == 5)
                {
                    var optionCount = NativeApi.FPDFAnnot_GetOptionCount(FormHandle, annot);
                    for (var i = 0; i < optionCount; i++)
                        NativeApi.FORM_SetIndexSelected(FormHandle, page, i, snapshot.SelectedOptions.Contains(i));
                }
                else
                {
                    NativeApi.FORM_SelectAllText(FormHandle, page);
                    NativeApi.FORM_ReplaceSelection(FormHandle, page, snapshot.Value);
                }
            }
            NativeApi.FORM_ForceToKillFocus(FormHandle);
        }
        finally { NativeApi.FPDFPage_CloseAnnot(annot); }
    }

    private string FieldName(nint annot) => ReadString((b, n) => NativeApi.FPDFAnnot_GetFormFieldName(FormHandle, annot, b, n));

    /// <summary>Reads a UTF-16LE string by PDFium's two-call pattern: the byte length first, then the text.</summary>
    private static string ReadString(Func<byte[]?, uint, uint> read)
    {
        var length = read(null, 0);
        if (length <= 2)
            return string.Empty;
        var buffer = new byte[length];
        read(buffer, length);
        return Encoding.Unicode.GetString(buffer, 0, (int)length - 2);
    }

    public void Dispose()
    {
        Stores.TryRemove(_info, out _);
        Buffer.Dispose();
    }
}
