using System;
using System.Runtime.InteropServices;

/// <summary>
/// P/Invoke declarations for the PDFium native library ("pdfium", resolved by PdfiumLoader). Members
/// named after another PDFium function, and the helpers that PDFium has no single function for,
/// are thin managed wrappers over the functions PDFium exports.
/// </summary>
internal static class NativeApi
{
    private const string Lib = "pdfium";

    // ---- Library and documents -------------------------------------------

    [DllImport(Lib, EntryPoint = "FPDF_InitLibrary", ExactSpelling = true)]
    public static extern void Initialize();

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDF_DestroyLibrary();

    /// <summary>The last error of the native library (FPDF_GetLastError).</summary>
    [DllImport(Lib, EntryPoint = "FPDF_GetLastError", ExactSpelling = true)]
    public static extern CULong GetLastError();

    [DllImport(Lib, EntryPoint = "FPDF_LoadMemDocument64", ExactSpelling = true)]
    public static extern nint LoadMemDocument(nint data, nuint size, string password);

    [DllImport(Lib, EntryPoint = "FPDF_LoadCustomDocument", ExactSpelling = true)]
    public static extern nint LoadCustomDocument(ref NativeHandleRecord fileAccess, string password);

    [DllImport(Lib, EntryPoint = "FPDF_CloseDocument", ExactSpelling = true)]
    public static extern void CloseDocument(nint document);

    [DllImport(Lib, EntryPoint = "FPDF_GetPageCount", ExactSpelling = true)]
    public static extern int GetPageCount(nint document);

    [DllImport(Lib, ExactSpelling = true)]
    private static extern CULong FPDF_GetDocPermissions(nint document);

    public static bool TryGetPermissions(nint document, out int permissions)
    {
        permissions = (int)(uint)FPDF_GetDocPermissions(document).Value;
        return document != IntPtr.Zero;
    }

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDF_SaveAsCopy(nint document, ref NativeHandleSlot fileWrite, uint flags);

    // ---- Pages ------------------------------------------------------------

    [DllImport(Lib, EntryPoint = "FPDF_LoadPage", ExactSpelling = true)]
    public static extern nint LoadPage(nint document, int pageIndex);

    [DllImport(Lib, EntryPoint = "FPDF_ClosePage", ExactSpelling = true)]
    public static extern void ClosePage(nint page);

    [DllImport(Lib, EntryPoint = "FPDF_GetPageWidthF", ExactSpelling = true)]
    public static extern float GetPageWidth(nint page);

    [DllImport(Lib, EntryPoint = "FPDF_GetPageHeightF", ExactSpelling = true)]
    public static extern float GetPageHeight(nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDF_GetPageBoundingBox(nint page, out FloatRect rect);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDF_PageToDevice(nint page, int startX, int startY, int sizeX, int sizeY, int rotate, double pageX, double pageY, out int deviceX, out int deviceY);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDF_RenderPageBitmap(nint bitmap, nint page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPage_GenerateContent(nint page);

    // ---- Forms ------------------------------------------------------------

    [DllImport(Lib, EntryPoint = "FORM_OnBeforeClosePage", ExactSpelling = true)]
    public static extern void OnBeforeClosePage(nint page, nint form);

    [DllImport(Lib, EntryPoint = "FPDFDOC_ExitFormFillEnvironment", ExactSpelling = true)]
    public static extern void ReleaseDocumentBuffer(nint form);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDF_FFLDraw(nint form, nint bitmap, nint page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

    /// <summary>A form XObject is destroyed like any page object.</summary>
    [DllImport(Lib, EntryPoint = "FPDFPageObj_Destroy", ExactSpelling = true)]
    public static extern void ReleaseForm(nint formObject);

    [DllImport(Lib, EntryPoint = "FPDFFormObj_CountObjects", ExactSpelling = true)]
    public static extern int GetFormItemCount(nint formObject);

    // ---- Bitmaps ----------------------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFBitmap_Create(int width, int height, int alpha);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFBitmap_Destroy(nint bitmap);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFBitmap_FillRect(nint bitmap, int left, int top, int width, int height, uint color);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFBitmap_GetBuffer(nint bitmap);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFBitmap_GetStride(nint bitmap);

    public static void DestroyBitmap(nint bitmap) => FPDFBitmap_Destroy(bitmap);

    public static nint GetBitmapBuffer(nint bitmap) => FPDFBitmap_GetBuffer(bitmap);

    public static int GetBitmapStride(nint bitmap) => FPDFBitmap_GetStride(bitmap);

    [DllImport(Lib, EntryPoint = "FPDFBitmap_GetWidth", ExactSpelling = true)]
    public static extern int GetBitmapWidth(nint bitmap);

    [DllImport(Lib, EntryPoint = "FPDFBitmap_GetHeight", ExactSpelling = true)]
    public static extern int GetBitmapHeight(nint bitmap);

    [DllImport(Lib, EntryPoint = "FPDFBitmap_GetFormat", ExactSpelling = true)]
    public static extern int GetBitmapFormat(nint bitmap);

    // ---- Bookmarks --------------------------------------------------------

    /// <summary>Bookmarks belong to their document in PDFium; there is nothing to free.</summary>
    public static void ReleaseBookmark(nint bookmark)
    {
    }

    [DllImport(Lib, EntryPoint = "FPDFBookmark_GetCount", ExactSpelling = true)]
    public static extern int GetBookmarkChildCount(nint bookmark);

    // ---- Text pages -------------------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFText_LoadPage(nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFText_ClosePage(nint textPage);

    public static void ReleaseText(nint textPage) => FPDFText_ClosePage(textPage);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_CountChars(nint textPage);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_CountRects(nint textPage, int startIndex, int count);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFText_GetRect(nint textPage, int rectIndex, out double left, out double top, out double right, out double bottom);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_GetText(nint textPage, int startIndex, int count, nint result);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFText_GetLooseCharBox(nint textPage, int index, out FloatRect rect);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_GetCharIndexAtPos(nint textPage, double x, double y, double xTolerance, double yTolerance);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_IsGenerated(nint textPage, int index);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFText_FindStart(nint textPage, nint findWhat, uint flags, int startIndex);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFText_FindNext(nint search);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFText_FindClose(nint search);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_GetSchResultIndex(nint search);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFText_GetSchCount(nint search);

    // ---- Characters of a text page, used to rebuild text runs --------------

    public static int TextEdit_CharacterCount(nint textPage) => FPDFText_CountChars(textPage);

    /// <summary>The text object that the character at index belongs to.</summary>
    [DllImport(Lib, EntryPoint = "FPDFText_GetTextObject", ExactSpelling = true)]
    public static extern nint TextEdit_CharacterTarget(nint textPage, int index);

    /// <summary>The character box, in PDFium's order: left, right, bottom, top.</summary>
    [DllImport(Lib, EntryPoint = "FPDFText_GetCharBox", ExactSpelling = true)]
    public static extern bool TextEdit_Bounds(nint textPage, int index, out double left, out double right, out double bottom, out double top);

    /// <summary>The origin of the character (its pen position on the baseline).</summary>
    [DllImport(Lib, EntryPoint = "FPDFText_GetCharOrigin", ExactSpelling = true)]
    public static extern bool TextEdit_Size(nint textPage, int index, out double x, out double y);

    [DllImport(Lib, EntryPoint = "FPDFText_GetMatrix", ExactSpelling = true)]
    public static extern bool TextEdit_Direction(nint textPage, int index, out AffineMatrix matrix);

    [DllImport(Lib, EntryPoint = "FPDFText_GetUnicode", ExactSpelling = true)]
    public static extern uint TextEdit_CharacterCode(nint textPage, int index);

    // ---- Text objects ------------------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPageObj_NewTextObj(nint document, string font, float fontSize);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPageObj_CreateTextObj(nint document, nint font, float fontSize);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFText_SetText(nint textObject, nint text);

    [DllImport(Lib, EntryPoint = "FPDFText_LoadCidType2Font", ExactSpelling = true)]
    public static extern nint LoadCidFont(nint document, nint fontData, uint fontDataSize, string toUnicodeCMap, nint cidToGidMap, uint cidToGidMapSize);

    [DllImport(Lib, EntryPoint = "FPDFFont_Close", ExactSpelling = true)]
    public static extern void CloseFont(nint font);

    [DllImport(Lib, EntryPoint = "FPDFTextObj_GetFont", ExactSpelling = true)]
    public static extern nint FZFontHandle(nint textObject);

    [DllImport(Lib, EntryPoint = "FPDFTextObj_GetFontSize", ExactSpelling = true)]
    public static extern bool TryGetCharFontSize(nint textObject, out float size);

    [DllImport(Lib, EntryPoint = "FPDFTextObj_GetTextRenderMode", ExactSpelling = true)]
    public static extern int FZRenderMode(nint textObject);

    [DllImport(Lib, EntryPoint = "FPDFTextObj_SetTextRenderMode", ExactSpelling = true)]
    public static extern bool FZSetEditTextRenderMode(nint textObject, int renderMode);

    public static bool TryGetActualFill(nint pageObject, out uint r, out uint g, out uint b, out uint a) => FPDFPageObj_GetFillColor(pageObject, out r, out g, out b, out a);

    public static bool TryGetActualStroke(nint pageObject, out uint r, out uint g, out uint b, out uint a) => FPDFPageObj_GetStrokeColor(pageObject, out r, out g, out b, out a);

    public static bool TryGetActualStrokeWidth(nint pageObject, out float width) => FPDFPageObj_GetStrokeWidth(pageObject, out width);

    /// <summary>A new text object in the font and size given, not yet on any page.</summary>
    public static nint FZCreateEditText(nint document, nint font, float size) => FPDFPageObj_CreateTextObj(document, font, size);

    /// <summary>Sets the text from a NUL-terminated UTF-16LE buffer.</summary>
    public static bool FZSetEditTextUTF16(nint textObject, nint text) => FPDFText_SetText(textObject, text);

    [DllImport(Lib, EntryPoint = "FPDFPageObj_SetMatrix", ExactSpelling = true)]
    public static extern bool FZSetEditTextMatrix(nint pageObject, ref AffineMatrix matrix);

    public static bool FZSetEditTextFill(nint textObject, uint r, uint g, uint b, uint a) => FPDFPageObj_SetFillColor(textObject, r, g, b, a);

    public static bool FZSetEditTextStroke(nint textObject, uint r, uint g, uint b, uint a) => FPDFPageObj_SetStrokeColor(textObject, r, g, b, a);

    public static bool FZSetEditTextStrokeThickness(nint textObject, float width) => FPDFPageObj_SetStrokeWidth(textObject, width);

    /// <summary>Frees a text object that was never placed on a page.</summary>
    public static void FZDropEditText(nint textObject) => FPDFPageObj_Destroy(textObject);

    /// <summary>
    /// Hands a finished text object over to the page, which owns it from then on: the builder's
    /// own reference is given up once the run stands on the page.
    /// </summary>
    public static void DeleteEditText(nint page, nint textObject) => FPDFPage_InsertObject(page, textObject);

    // ---- Links and actions --------------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFLink_Enumerate(nint page, ref int startPosition, out nint link);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFLink_GetAction(nint link);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFLink_GetDest(nint document, nint link);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFLink_GetAnnotRect(nint link, out FloatRect rect);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern CULong FPDFAction_GetType(nint action);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFAction_GetDest(nint document, nint action);

    [DllImport(Lib, EntryPoint = "FPDFAction_GetFilePath", ExactSpelling = true)]
    private static extern CULong GetFilePath(nint action, nint buffer, CULong length);

    public static uint FPDFAction_GetFilePath(nint action, nint buffer, uint length) => (uint)GetFilePath(action, buffer, new CULong(length)).Value;

    [DllImport(Lib, EntryPoint = "FPDFAction_GetURIPath", ExactSpelling = true)]
    private static extern CULong GetUriPath(nint document, nint action, nint buffer, CULong length);

    public static uint FPDFAction_GetURIPath(nint document, nint action, nint buffer, uint length) => (uint)GetUriPath(document, action, buffer, new CULong(length)).Value;

    // ---- Annotations --------------------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPage_CreateAnnot(nint page, int subtype);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPage_GetAnnotCount(nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPage_GetAnnot(nint page, int index);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPage_GetAnnotIndex(nint page, nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFPage_CloseAnnot(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPage_RemoveAnnot(nint page, int index);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFAnnot_GetSubtype(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetColor(nint annotation, int type, uint r, uint g, uint b, uint a);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_GetColor(nint annotation, int type, out uint r, out uint g, out uint b, out uint a);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_HasAttachmentPoints(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_AppendAttachmentPoints(nint annotation, ref FloatQuad quadPoints);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nuint FPDFAnnot_CountAttachmentPoints(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_GetAttachmentPoints(nint annotation, nuint quadIndex, out FloatQuad quadPoints);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetRect(nint annotation, in FloatRect rect);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_GetRect(nint annotation, out FloatRect rect);

    [DllImport(Lib, EntryPoint = "FPDFAnnot_GetVertices", ExactSpelling = true)]
    private static extern CULong GetVertices(nint annotation, nint buffer, CULong length);

    public static uint FPDFAnnot_GetVertices(nint annotation, nint buffer, uint length) => (uint)GetVertices(annotation, buffer, new CULong(length)).Value;

    [DllImport(Lib, ExactSpelling = true)]
    public static extern CULong FPDFAnnot_GetInkListCount(nint annotation);

    [DllImport(Lib, EntryPoint = "FPDFAnnot_GetInkListPath", ExactSpelling = true)]
    private static extern CULong GetInkListPath(nint annotation, CULong pathIndex, nint buffer, CULong length);

    public static uint FPDFAnnot_GetInkListPath(nint annotation, uint pathIndex, nint buffer, uint length) => (uint)GetInkListPath(annotation, new CULong(pathIndex), buffer, new CULong(length)).Value;

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_GetLine(nint annotation, out FloatExtent start, out FloatExtent end);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetBorder(nint annotation, float horizontalRadius, float verticalRadius, float borderWidth);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_GetBorder(nint annotation, out float horizontalRadius, out float verticalRadius, out float borderWidth);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_HasKey(nint annotation, string key);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetStringValue(nint annotation, string key, nint value);

    [DllImport(Lib, EntryPoint = "FPDFAnnot_GetStringValue", ExactSpelling = true)]
    private static extern CULong GetStringValue(nint annotation, string key, nint buffer, CULong length);

    public static uint FPDFAnnot_GetStringValue(nint annotation, string key, nint buffer, uint length) => (uint)GetStringValue(annotation, key, buffer, new CULong(length)).Value;

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_GetNumberValue(nint annotation, string key, out float value);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetAP(nint annotation, int appearanceMode, nint value);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFAnnot_GetFlags(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetFlags(nint annotation, int flags);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFAnnot_AddInkStroke(nint annotation, nint points, nuint pointCount);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_SetURI(nint annotation, string uri);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFAnnot_GetLink(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_AppendObject(nint annotation, nint pageObject);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFAnnot_GetObjectCount(nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFAnnot_GetObject(nint annotation, int index);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_RemoveObject(nint annotation, int index);

    // ---- Page objects and paths ----------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPage_CountObjects(nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPage_GetObject(nint page, int index);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFPage_InsertObject(nint page, nint pageObject);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPage_RemoveObject(nint page, nint pageObject);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFPageObj_Destroy(nint pageObject);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPageObj_GetType(nint pageObject);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_GetBounds(nint pageObject, out float left, out float bottom, out float right, out float top);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_GetMatrix(nint pageObject, out AffineMatrix matrix);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FPDFPageObj_Transform(nint pageObject, double a, double b, double c, double d, double e, double f);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_SetFillColor(nint pageObject, uint r, uint g, uint b, uint a);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_GetFillColor(nint pageObject, out uint r, out uint g, out uint b, out uint a);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_SetStrokeColor(nint pageObject, uint r, uint g, uint b, uint a);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_GetStrokeColor(nint pageObject, out uint r, out uint g, out uint b, out uint a);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_SetStrokeWidth(nint pageObject, float width);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_GetStrokeWidth(nint pageObject, out float width);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_SetLineJoin(nint pageObject, int lineJoin);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPageObj_SetLineCap(nint pageObject, int lineCap);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPageObj_CreateNewPath(float x, float y);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPageObj_CreateNewRect(float x, float y, float width, float height);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPath_LineTo(nint path, float x, float y);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPath_BezierTo(nint path, float x1, float y1, float x2, float y2, float x3, float y3);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPath_Close(nint path);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPath_SetDrawMode(nint path, int fillMode, bool stroke);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPath_GetDrawMode(nint path, out int fillMode, out bool stroke);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPath_CountSegments(nint path);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFPath_GetPathSegment(nint path, int index);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPathSegment_GetType(nint segment);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFPathSegment_GetPoint(nint segment, out float x, out float y);

    // ---- Document information, outline and page labels -----------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern CULong FPDF_GetMetaText(nint document, string tag, nint buffer, CULong length);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDF_GetFileVersion(nint document, out int version);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDF_GetSecurityHandlerRevision(nint document);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDF_GetPageSizeByIndexF(nint document, int pageIndex, out FloatExtent size);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern CULong FPDF_GetPageLabel(nint document, int pageIndex, nint buffer, CULong length);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFBookmark_GetFirstChild(nint document, nint bookmark);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFBookmark_GetNextSibling(nint document, nint bookmark);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern CULong FPDFBookmark_GetTitle(nint bookmark, nint buffer, CULong length);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFBookmark_GetDest(nint document, nint bookmark);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFBookmark_GetAction(nint bookmark);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFDest_GetDestPageIndex(nint document, nint dest);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFDest_GetLocationInPage(nint dest, out bool hasX, out bool hasY, out bool hasZoom, out float x, out float y, out float zoom);

    /// <summary>Reads a UTF-16 string from a PDFium getter that takes a buffer and its length in bytes.</summary>
    public static string ReadString(Func<nint, CULong, CULong> getter)
    {
        var length = (int)getter(IntPtr.Zero, new CULong(0)).Value;
        if (length <= 2)
            return string.Empty;
        var buffer = NativeMemory.Alloc(length);
        try
        {
            getter(buffer, new CULong((nuint)length));
            return NativeMemory.ReadUtf16Terminated(buffer, length) ?? string.Empty;
        }
        finally
        {
            NativeMemory.Free(buffer);
        }
    }

    // ---- Form-fill environment ------------------------------------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDF_GetFormType(nint document);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFDOC_InitFormFillEnvironment(nint document, nint formInfo);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FORM_OnAfterLoadPage(nint page, nint form);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FORM_DoDocumentJSAction(nint form);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern void FORM_DoDocumentOpenAction(nint form);

    // ---- Form fill: the focused field's input and editing ------------------

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_OnMouseMove(nint form, nint page, int modifier, double pageX, double pageY);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_OnLButtonDown(nint form, nint page, int modifier, double pageX, double pageY);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_OnLButtonUp(nint form, nint page, int modifier, double pageX, double pageY);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_OnKeyDown(nint form, nint page, int keyCode, int modifier);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_OnChar(nint form, nint page, int charCode, int modifier);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern uint FORM_GetSelectedText(nint form, nint page, byte[]? buffer, uint length);

    [DllImport(Lib, ExactSpelling = true, CharSet = CharSet.Unicode)]
    public static extern void FORM_ReplaceSelection(nint form, nint page, string text);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_SelectAllText(nint form, nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_CanUndo(nint form, nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_CanRedo(nint form, nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_Undo(nint form, nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_Redo(nint form, nint page);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_ForceToKillFocus(nint form);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_GetFocusedAnnot(nint form, out int pageIndex, out nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_SetFocusedAnnot(nint form, nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FORM_SetIndexSelected(nint form, nint page, int index, bool selected);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFPage_HasFormFieldAtPoint(nint form, nint page, double pageX, double pageY);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern nint FPDFAnnot_GetFormFieldAtPoint(nint form, nint page, ref FloatExtent point);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFAnnot_GetFormFieldType(nint form, nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern uint FPDFAnnot_GetFormFieldName(nint form, nint annotation, byte[]? buffer, uint length);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern uint FPDFAnnot_GetFormFieldValue(nint form, nint annotation, byte[]? buffer, uint length);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_IsChecked(nint form, nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern int FPDFAnnot_GetOptionCount(nint form, nint annotation);

    [DllImport(Lib, ExactSpelling = true)]
    public static extern bool FPDFAnnot_IsOptionSelected(nint form, nint annotation, int index);
}
