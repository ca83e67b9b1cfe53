/*
 * Reads and writes PDF annotations through NativeApi's PDFium functions, storing both the standard
 * dictionary entries and extra string keys such as SH, ST, LPTS, R and URECT. LoadAnnotations
 * reads those keys to recognise shapes, lines, stamps and text boxes again. The create methods
 * make an annotation, set its Rect, colors, border and flags, append path and text objects as its
 * drawn content, write those extra keys and return the index FPDFPage_GetAnnotIndex reports.
 * LoadAnnotations reverses this: it remaps the native subtype from the extra keys, recovers
 * colors, rotation, geometry and text style, and packs each annotation into an AnnotationInfo.
 * Every method that opens or creates an annotation handle closes it in a finally block, and the
 * public methods taking a PdfiumPage call InvalidateAnnotations first. Rotations share one
 * formula, (dx, dy) about a centre becoming (dx·cos + dy·sin, −dx·sin + dy·cos), in RotatePoint,
 * PlaceTextObject, AppendRectanglePath and ComputePolygonVertices.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;

internal static class PdfAnnotationHelper
{
    /// <summary>
    /// Gap in page units between a text box's frame and its text in WriteMultilineText, where the
    /// border width is added on top of it.
    /// </summary>
    public const float DefaultPadding = 5f;
    /// <summary>
    /// Dictionary key that holds the annotation's name; GetAnnotationName, SetAnnotationName and
    /// FindAnnotationIndex all go through it.
    /// </summary>
    private const string AnnotationNameKey = "NM";

    /// <summary>
    /// String entries that LoadAnnotations collects into the extraStrings it hands to
    /// AnnotationInfo whenever they have a value; WriteAnnotationProperties writes
    /// info.ExtraStrings back key by key, so these values survive a load and write round trip.
    /// </summary>
    private static readonly string[] PreservedStringKeys = { "T", "M", "CreationDate", "Subj", "RC", "IT" };
    /// <summary>
    /// If an annotation has any of these keys, LoadAnnotations sets hasCustomKeys on its
    /// AnnotationInfo, stopping at the first one found. Every key in the list is one that some
    /// method in this class writes.
    /// </summary>
    private static readonly string[] CustomMarkerKeys = { "SH", "ST", "LPTS", "SSTY", "TFS", "URECT", "CR", "SIDES", "UC", "R" };

    /// <summary>
    /// Reads a string entry in two native calls: the first, with a null buffer and zero length,
    /// returns the size in bytes, which is then allocated and filled. A size of 2 or less leaves
    /// room for at most the two-byte UTF-16 terminator, so an absent or empty key yields null, and
    /// so does a value that is only whitespace. The native buffer is freed in finally even if
    /// reading throws.
    /// </summary>
    private static string? GetAnnotationString(nint annotation, string key)
    {
        uint length = NativeApi.FPDFAnnot_GetStringValue(annotation, key, IntPtr.Zero, 0);
        if (length <= 2)
        {
            return null;
        }

        nint buffer = NativeMemory.Alloc((int)length);
        try
        {
            NativeApi.FPDFAnnot_GetStringValue(annotation, key, buffer, length);
            string value = NativeMemory.ReadUtf16Terminated(buffer, (int)length);
            return string.IsNullOrWhiteSpace(value) ? null : value;
        }
        finally
        {
            NativeMemory.Free(buffer);
        }
    }

    /// <summary>
    /// Writes the angle as the R entry with invariant formatting, so 0.5 is stored as "0.5" in
    /// every culture. Only R changes: Rect, URECT and the drawn objects keep their values. An index
    /// that does not open returns without effect.
    /// </summary>
    public static void SetRotation(PdfiumPage page, int index, double angle)
    {
        page.InvalidateAnnotations();
        nint annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            SetString(annotation, "R", angle.ToString(CultureInfo.InvariantCulture));
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Rewrites the text entries of an existing annotation without touching its drawn objects:
    /// Contents only when given, then DA and the style keys. DA is built from the resource name for
    /// the family and attributes, a size that falls back to 12 when fontSize is not positive, and
    /// the color as fractions with three decimals; Bold Helvetica at 14 in pure red gives "/HeBo
    /// 14.0 Tf 1.000 0.000 0.000 rg". TFS and TC are written only for a positive size or an
    /// explicit color, so earlier values stay otherwise.
    /// </summary>
    public static void WriteFreeTextAppearance(
        PdfiumPage page,
        int index,
        string? contents,
        string? fontFamily,
        float fontSize,
        FontAttributes fontAttributes,
        TextAnnotationAlignment alignment,
        PdfAnnotationColor? fontColor)
    {
        page.InvalidateAnnotations();
        nint annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            if (contents != null) SetString(annotation, "Contents", contents);

            string resourceName = GetFontResourceName(fontFamily, fontAttributes);
            // Black is used for DA when no color is given, while TC below is written only for an
            // explicit color.
            PdfAnnotationColor color = fontColor ?? new PdfAnnotationColor(0, 0, 0, 255);
            float size = fontSize > 0f ? fontSize : 12f;
            SetString(annotation, "DA", string.Create(CultureInfo.InvariantCulture, $"/{resourceName} {size:F1} Tf {color.R / 255f:F3} {color.G / 255f:F3} {color.B / 255f:F3} rg"));
            if (fontFamily != null)
                SetString(annotation, "TF", fontFamily);
            if (fontSize > 0f)
                SetString(annotation, "TFS", fontSize.ToString(CultureInfo.InvariantCulture));
            // Attributes and alignment are stored as their integer enum values, which
            // LoadAnnotations parses back with int.TryParse.
            SetString(annotation, "TFA", ((int)fontAttributes).ToString(CultureInfo.InvariantCulture));
            SetString(annotation, "TTA", ((int)alignment).ToString(CultureInfo.InvariantCulture));
            if (fontColor.HasValue)
            {
                PdfAnnotationColor fc = fontColor.Value;
                // TC holds four comma-separated bytes R,G,B,A, the form LoadAnnotations splits on
                // commas when reading the font color.
                SetString(annotation, "TC", $"{fc.R},{fc.G},{fc.B},{fc.A}");
            }
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Replaces only the Rect entry; drawn objects and any URECT or R entries keep their old
    /// values.
    /// </summary>
    public static void SetAnnotationRect(PdfiumPage page, int index, FloatRect rectangle)
    {
        page.InvalidateAnnotations();
        nint annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            NativeApi.FPDFAnnot_SetRect(annotation, rectangle);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Rebuilds a text box's content from lines already broken by the caller. It stores the text
    /// and style keys, removes every drawn object, resets the appearance, sets Rect to the rotated
    /// bounds of rectangle, redraws the optional border and fill, then places one text object per
    /// non-empty line and regenerates the page content. Each line pairs its text with a width
    /// measured by the caller, used only when no embedded font can measure it. The rotation comes
    /// from the annotation's stored R entry, not from a parameter.
    /// </summary>
    public static void WriteMultilineText(
        PdfiumPage page,
        int index,
        FloatRect rectangle,
        string? contents,
        IReadOnlyList<(string, float)>? lines,
        string? fontFamily,
        float fontSize,
        FontAttributes fontAttributes,
        TextAnnotationAlignment alignment,
        PdfAnnotationColor? fontColor,
        PdfAnnotationColor? borderColor,
        PdfAnnotationColor? fillColor,
        float borderWidth)
    {
        page.InvalidateAnnotations();
        nint annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            // Contents and UC both get the full text; LoadAnnotations prefers a non-empty UC over
            // Contents for annotations it reports as Code3, and the SH value FT written next turns
            // a Code13 annotation into Code3 on load.
            SetString(annotation, "Contents", contents ?? string.Empty);
            SetString(annotation, "UC", contents ?? string.Empty);
            string resourceName = GetFontResourceName(fontFamily, fontAttributes);
            PdfAnnotationColor color = fontColor ?? new PdfAnnotationColor(0, 0, 0, 255);
            float size = fontSize > 0f ? fontSize : 12f;
            SetString(annotation, "DA", string.Create(CultureInfo.InvariantCulture, $"/{resourceName} {size:F1} Tf {color.R / 255f:F3} {color.G / 255f:F3} {color.B / 255f:F3} rg"));
            SetString(annotation, "SH", "FT");
            SetString(annotation, "TTA", ((int)alignment).ToString(CultureInfo.InvariantCulture));
            SetString(annotation, "TFA", ((int)fontAttributes).ToString(CultureInfo.InvariantCulture));
            // WriteTextStyleKeys writes TTA and TFA again and adds TF, TFS and TC when given, so
            // the stored keys match those written by the other text methods.
            WriteTextStyleKeys(annotation, fontFamily, fontSize, fontAttributes, alignment, fontColor);

            // Objects are removed from the last index down so each removal leaves the lower
            // indices still valid.
            for (int i = NativeApi.FPDFAnnot_GetObjectCount(annotation) - 1; i >= 0; i--)
            {
                NativeApi.FPDFAnnot_RemoveObject(annotation, i);
            }

            // After a successful appearance reset the handle is closed and fetched again by index,
            // and the method stops quietly if that second lookup fails; the finally block then
            // closes whatever handle annotation holds at that point.
            if (NativeApi.FPDFAnnot_SetAP(annotation, 0, IntPtr.Zero))
            {
                NativeApi.FPDFPage_CloseAnnot(annotation);
                annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);
                if (annotation == IntPtr.Zero)
                {
                    return;
                }
            }

            // Rotation is read back from the stored R entry so an existing rotation carries over;
            // Rect becomes the bounding box of rectangle turned by that angle, and
            // WriteRotationKeys refreshes R and URECT.
            double rotation = ReadRotationAngle(annotation);
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(rectangle, rotation));
            WriteRotationKeys(annotation, rectangle, rotation);

            FloatRect frame = rectangle;
            // The border counts only when a border color exists. The frame path is drawn on a
            // rectangle shrunk by half the border width so the stroke, centred on the path, stays
            // within rectangle; a 2-unit border on 0..100 puts the path on 1..99.
            float borderInset = borderColor.HasValue ? borderWidth : 0f;
            float halfBorder = borderInset / 2f;
            if (borderColor.HasValue || fillColor.HasValue)
            {
                FloatRect inner = new FloatRect { Left = frame.Left + halfBorder, Top = frame.Top + halfBorder, Right = frame.Right - halfBorder, Bottom = frame.Bottom - halfBorder };
                AppendRectanglePath(annotation, inner, borderColor, fillColor, borderWidth, 0d, rotation);
            }

            // With no lines or no usable size only the frame is kept, and GenerateContent still
            // runs so the cleared objects and the new frame reach the page.
            if (lines == null || lines.Count == 0 || size <= 0f)
            {
                NativeApi.FPDFPage_GenerateContent(page.PageHandle);
                return;
            }

            (FloatRect layoutRect, double textAngle) = AdjustForPageRotation(frame, rotation, page.RotationSteps);
            // Text turns about the centre of the unrotated frame; AdjustForPageRotation keeps that
            // centre, so the layout rectangle and the frame share it.
            float centerX = (frame.Left + frame.Right) / 2f;
            float centerY = (frame.Top + frame.Bottom) / 2f;
            // Padding is the default gap plus the full border width. Text starts at the layout
            // rectangle's Bottom minus the padding, and each later baseline has a smaller y; with
            // Bottom 200 and a 1-unit border, top is 194.
            float padding = DefaultPadding + borderInset;
            float left = layoutRect.Left + padding;
            float right = layoutRect.Right - padding;
            float top = layoutRect.Bottom - padding;
            float available = right - left;
            // A frame no wider than twice the padding leaves no room for text; the method returns
            // after the frame is drawn, before GenerateContent is called.
            if (available <= 0f)
            {
                return;
            }

            string standardFont = GetStandardFontName(fontFamily, fontAttributes);
            // Lines are spaced 1.2 times the font size, and the first baseline sits one font size
            // below the top edge: with size 12 and top 194 the baselines are 182, 167.6, 153.2 and
            // so on.
            float lineHeight = size * 1.2f;
            float baseline = top - size;
            // All lines joined with newlines are passed as coverage text, so when a fallback font
            // is needed it is chosen and subset for the whole block rather than for each line
            // alone.
            string allText = string.Join("\n", lines.Select(line => line.Item1));
            foreach ((string text, float measuredWidth) in lines)
            {
                // Empty lines create no object but still advance the baseline below, so blank
                // lines keep their height.
                if (!string.IsNullOrEmpty(text))
                {
                    nint textObject = CreateTextObject(page, standardFont, size, text, out TrueTypeFont? font, allText);
                    if (textObject != IntPtr.Zero)
                    {
                        NativeApi.FPDFPageObj_SetFillColor(textObject, color.R, color.G, color.B, color.A);
                        // When a fallback TrueType font was embedded its own measurement is used;
                        // with a standard font the caller's measured width is used.
                        float lineWidth = font?.MeasureWidth(text, size) ?? measuredWidth;
                        // Center adds half the free space but never less than zero, so an
                        // over-wide line starts at the left edge; Right subtracts at most the
                        // available width, so such a line also starts at left. With 100 available
                        // and a 40-wide line, Center starts 30 and Right 60 past left.
                        float x = alignment switch
                        {
                            TextAnnotationAlignment.Center => left + Math.Max(0f, (available - lineWidth) / 2f),
                            TextAnnotationAlignment.Right => right - Math.Min(lineWidth, available),
                            _ => left,
                        };
                        PlaceTextObject(textObject, x, baseline, centerX, centerY, textAngle);
                        NativeApi.FPDFAnnot_AppendObject(annotation, textObject);
                    }
                }
                baseline -= lineHeight;
            }

            NativeApi.FPDFPage_GenerateContent(page.PageHandle);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Writes R and URECT when the angle is more than 1e-6 from zero. At zero it only overwrites
    /// keys that already exist, setting R to 0 and URECT to the current rectangle, so a later load
    /// does not pick up a stale rotation or box. URECT is stored as four invariant numbers, Left
    /// Top Right Bottom, separated by spaces.
    /// </summary>
    private static void WriteRotationKeys(nint annotation, FloatRect rectangle, double angle)
    {
        CultureInfo culture = CultureInfo.InvariantCulture;
        bool rotated = Math.Abs(angle) > 1e-06;
        if (rotated || NativeApi.FPDFAnnot_HasKey(annotation, "R"))
        {
            SetString(annotation, "R", (rotated ? angle : 0d).ToString(culture));
        }
        if (rotated || NativeApi.FPDFAnnot_HasKey(annotation, "URECT"))
        {
            SetString(annotation, "URECT", $"{rectangle.Left.ToString(culture)} {rectangle.Top.ToString(culture)} {rectangle.Right.ToString(culture)} {rectangle.Bottom.ToString(culture)}");
        }
    }

    /// <summary>
    /// Turns page rotation into a layout box and a text angle. rotationSteps is reduced to 0..3, so
    /// -1 becomes 3 and 5 becomes 1. For odd steps the box's width and height are swapped about its
    /// centre, and each step subtracts a quarter turn from the angle. A 100 by 40 box with steps 1
    /// and angle 0 becomes a 40 by 100 box on the same centre with angle −π/2.
    /// </summary>
    private static (FloatRect, double) AdjustForPageRotation(FloatRect rectangle, double angle, int rotationSteps)
    {
        int steps = (rotationSteps % 4 + 4) % 4;
        if (steps == 0)
        {
            return (rectangle, angle);
        }

        FloatRect adjusted = rectangle;
        if (steps == 1 || steps == 3)
        {
            float cx = (rectangle.Left + rectangle.Right) / 2f;
            float cy = (rectangle.Top + rectangle.Bottom) / 2f;
            float halfWidth = Math.Abs(rectangle.Right - rectangle.Left) / 2f;
            float halfHeight = Math.Abs(rectangle.Bottom - rectangle.Top) / 2f;
            adjusted = new FloatRect { Left = cx - halfHeight, Right = cx + halfHeight, Top = cy - halfWidth, Bottom = cy + halfWidth };
        }

        return (adjusted, angle - steps * Math.PI / 2d);
    }

    /// <summary>
    /// Transforms a text object so its origin lands at (x, y) turned by angle about the given
    /// centre, with its glyphs turned by the same angle. The translation terms are RotatePoint
    /// applied to (x, y), and the matrix (cos, −sin, sin, cos) is the one AppendRectanglePath uses
    /// for paths. An angle within 1e-6 of zero uses a plain translation to (x, y).
    /// </summary>
    private static void PlaceTextObject(nint textObject, double x, double y, float centerX, float centerY, double angle)
    {
        if (Math.Abs(angle) > 1e-06)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            double dx = x - centerX;
            double dy = y - centerY;
            NativeApi.FPDFPageObj_Transform(textObject, cos, -sin, sin, cos, centerX + dx * cos + dy * sin, centerY - dx * sin + dy * cos);
            return;
        }

        NativeApi.FPDFPageObj_Transform(textObject, 1d, 0d, 0d, 1d, x, y);
    }

    /// <summary>
    /// Updates only the text entries, Contents when given plus DA and the style keys, and leaves
    /// drawn objects, Rect and rotation alone; alignment defaults to left. DA uses 12 as the size
    /// when fontSize is not positive, while TFS is written only for a positive size.
    /// </summary>
    public static void ApplyTextAppearance(
        PdfiumPage page,
        int index,
        string? contents,
        string? fontFamily,
        float fontSize,
        FontAttributes fontAttributes,
        PdfAnnotationColor? fontColor,
        TextAnnotationAlignment alignment = TextAnnotationAlignment.Left)
    {
        page.InvalidateAnnotations();
        nint annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            if (contents != null) SetString(annotation, "Contents", contents);

            string resourceName = GetFontResourceName(fontFamily, fontAttributes);
            PdfAnnotationColor color = fontColor ?? new PdfAnnotationColor(0, 0, 0, 255);
            SetString(annotation, "DA", string.Create(CultureInfo.InvariantCulture, $"/{resourceName} {(fontSize > 0f ? fontSize : 12f):F1} Tf {color.R / 255f:F3} {color.G / 255f:F3} {color.B / 255f:F3} rg"));
            WriteTextStyleKeys(annotation, fontFamily, fontSize, fontAttributes, alignment, fontColor);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Stores the font settings as extra string keys that LoadAnnotations reads back for Code3 and
    /// Code5 to Code7 annotations. TF is skipped for a null or empty family and TFS for a size that
    /// is not positive, so existing values stay; TFA and TTA are always written as integers, and TC
    /// only for an explicit color, as R,G,B,A bytes.
    /// </summary>
    private static void WriteTextStyleKeys(nint annotation, string? fontFamily, float fontSize, FontAttributes fontAttributes, TextAnnotationAlignment alignment, PdfAnnotationColor? fontColor)
    {
        if (!string.IsNullOrEmpty(fontFamily))
            SetString(annotation, "TF", fontFamily);
        if (fontSize > 0f)
            SetString(annotation, "TFS", fontSize.ToString(CultureInfo.InvariantCulture));
        SetString(annotation, "TFA", ((int)fontAttributes).ToString(CultureInfo.InvariantCulture));
        SetString(annotation, "TTA", ((int)alignment).ToString(CultureInfo.InvariantCulture));
        if (fontColor.HasValue)
        {
            PdfAnnotationColor fc = fontColor.Value;
            SetString(annotation, "TC", $"{fc.R},{fc.G},{fc.B},{fc.A}");
        }
    }

    /// <summary>
    /// Returns size raised to 2 when smaller; WriteTextBlock applies it to its padding, so a
    /// padding of 0 becomes 2 while 6 stays 6.
    /// </summary>
    public static float ClampMinFontSize(float size)
    {
        return Math.Max(size, 2f);
    }

    /// <summary>
    /// Rewrites only the type 1 objects of an annotation, keeping its other drawn objects such as
    /// frames. An empty contents removes those objects and stops; otherwise lines must be non-empty
    /// and fontSize positive, or the method returns before opening the annotation. The text block
    /// is centred vertically inside the box given by URECT when it parses, else by Rect, after
    /// adjusting for page rotation.
    /// </summary>
    public static void WriteTextBlock(
        PdfiumPage page,
        int index,
        string? contents,
        IReadOnlyList<(string, float)>? lines,
        string? fontFamily,
        float fontSize,
        FontAttributes fontAttributes,
        TextAnnotationAlignment alignment,
        PdfAnnotationColor? fontColor,
        float padding)
    {
        page.InvalidateAnnotations();
        bool clearOnly = string.IsNullOrEmpty(contents);
        if (!clearOnly && (lines == null || lines.Count <= 0 || fontSize <= 0f))
        {
            return;
        }

        IReadOnlyList<(string, float)> textLines = lines ?? Array.Empty<(string, float)>();
        nint annotation = NativeApi.FPDFPage_GetAnnot(page.PageHandle, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            // Only objects whose type is 1 are removed, walking from the last index down so
            // earlier indices stay valid; objects of other types stay in place.
            for (int i = NativeApi.FPDFAnnot_GetObjectCount(annotation) - 1; i >= 0; i--)
            {
                nint pageObject = NativeApi.FPDFAnnot_GetObject(annotation, i);
                if (pageObject != IntPtr.Zero && NativeApi.FPDFPageObj_GetType(pageObject) == 1)
                {
                    NativeApi.FPDFAnnot_RemoveObject(annotation, i);
                }
            }

            if (clearOnly)
            {
                return;
            }

            // URECT replaces Rect when it holds four numbers, because for a rotated annotation the
            // methods here store the rotated bounding box in Rect and the unrotated box in URECT.
            NativeApi.FPDFAnnot_GetRect(annotation, out FloatRect rect);
            string? unrotatedText = GetAnnotationString(annotation, "URECT");
            if (unrotatedText != null)
            {
                string[] parts = unrotatedText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 4
                    && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float left)
                    && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float top)
                    && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float right)
                    && float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float bottom))
                {
                    rect = new FloatRect { Left = left, Top = top, Right = right, Bottom = bottom };
                }
            }

            // The centre is taken before the page-rotation swap; AdjustForPageRotation keeps it,
            // so text turns about the box centre.
            float centerX = (rect.Left + rect.Right) / 2f;
            float centerY = (rect.Top + rect.Bottom) / 2f;
            (FloatRect layoutRect, double textAngle) = AdjustForPageRotation(rect, ReadRotationAngle(annotation), page.RotationSteps);
            rect = layoutRect;

            string standardFont = GetStandardFontName(fontFamily, fontAttributes);
            string resourceName = GetFontResourceName(fontFamily, fontAttributes);
            PdfAnnotationColor color = fontColor ?? new PdfAnnotationColor(0, 0, 0, 255);
            // DA uses fontSize as given; the guard at the top has already made it positive on this
            // path.
            SetString(annotation, "DA", string.Create(CultureInfo.InvariantCulture, $"/{resourceName} {fontSize:F1} Tf {color.R / 255f:F3} {color.G / 255f:F3} {color.B / 255f:F3} rg"));

            float lineHeight = fontSize * 1.2f;
            float textHeight = textLines.Count * lineHeight;
            // The inset is the padding raised to at least 2 units. The text area runs from the
            // box's Bottom minus the inset down to its Top plus the inset.
            float inset = ClampMinFontSize(padding);
            float areaLeft = rect.Left + inset;
            float areaRight = rect.Right - inset;
            float areaTop = rect.Bottom - inset;
            float areaBottom = rect.Top + inset;
            float available = areaRight - areaLeft;
            float availableHeight = areaTop - areaBottom;
            // A box too small for the inset on either axis leaves the removed text objects gone
            // and returns before GenerateContent.
            if (available <= 0f || availableHeight <= 0f)
            {
                return;
            }

            // The first baseline centres the block: half the spare height is skipped, then one
            // font size. For areaTop 190, areaBottom 110 and two lines at size 10, availableHeight
            // is 80, textHeight 24, so baselines are 190 − 28 − 10 = 152, then 140. Text taller
            // than the area makes the spare height negative and lifts the first baseline above
            // areaTop.
            float baseline = areaTop - (availableHeight - textHeight) / 2f - fontSize;
            string allText = string.Join("\n", textLines.Select(line => line.Item1));
            foreach ((string text, float measuredWidth) in textLines)
            {
                if (!string.IsNullOrEmpty(text))
                {
                    nint textObject = CreateTextObject(page, standardFont, fontSize, text, out TrueTypeFont? font, allText);
                    if (textObject != IntPtr.Zero)
                    {
                        NativeApi.FPDFPageObj_SetFillColor(textObject, color.R, color.G, color.B, color.A);
                        float lineWidth = font?.MeasureWidth(text, fontSize) ?? measuredWidth;
                        float x = alignment switch
                        {
                            TextAnnotationAlignment.Center => areaLeft + Math.Max(0f, (available - lineWidth) / 2f),
                            TextAnnotationAlignment.Right => areaRight - Math.Min(lineWidth, available),
                            _ => areaLeft,
                        };
                        PlaceTextObject(textObject, x, baseline, centerX, centerY, textAngle);
                        NativeApi.FPDFAnnot_AppendObject(annotation, textObject);
                    }
                }
                baseline -= lineHeight;
            }

            NativeApi.FPDFPage_GenerateContent(page.PageHandle);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Maps a family and style to one of twelve short resource names used in DA strings. The family
    /// is matched by case-insensitive substring, first Courier, Consolas or Mono, then Times, Serif
    /// or Georgia; anything else, including null, takes the Helvetica names. "Consolas" with Bold
    /// gives CoBo. ApplyFontResource maps each of these names back, and GetStandardFontName follows
    /// the same branches.
    /// </summary>
    private static string GetFontResourceName(string? fontFamily, FontAttributes fontAttributes)
    {
        bool bold = fontAttributes.HasFlag(FontAttributes.Bold);
        bool italic = fontAttributes.HasFlag(FontAttributes.Italic);
        string family = (fontFamily ?? "Helvetica").Trim();

        if (family.Contains("Courier", StringComparison.OrdinalIgnoreCase) || family.Contains("Consolas", StringComparison.OrdinalIgnoreCase) || family.Contains("Mono", StringComparison.OrdinalIgnoreCase))
        {
            return (bold, italic) switch
            {
                (true, true) => "CoBO",
                (true, false) => "CoBo",
                (false, true) => "CoOb",
                _ => "Cour",
            };
        }

        if (family.Contains("Times", StringComparison.OrdinalIgnoreCase) || family.Contains("Serif", StringComparison.OrdinalIgnoreCase) || family.Contains("Georgia", StringComparison.OrdinalIgnoreCase))
        {
            return (bold, italic) switch
            {
                (true, true) => "TiBI",
                (true, false) => "TiBo",
                (false, true) => "TiIt",
                _ => "TiRo",
            };
        }

        return (bold, italic) switch
        {
            (true, true) => "HeBO",
            (true, false) => "HeBo",
            (false, true) => "HeOb",
            _ => "Helv",
        };
    }

    /// <summary>
    /// Same matching as GetFontResourceName but returns the full standard font name handed to
    /// FPDFPageObj_NewTextObj, for example Times-BoldItalic for a Georgia family with both flags
    /// set. CreateTextObject reads Bold, Oblique and Italic back out of this name to pick a
    /// fallback font's style.
    /// </summary>
    private static string GetStandardFontName(string? fontFamily, FontAttributes fontAttributes)
    {
        bool bold = fontAttributes.HasFlag(FontAttributes.Bold);
        bool italic = fontAttributes.HasFlag(FontAttributes.Italic);
        string family = (fontFamily ?? "Helvetica").Trim();

        if (family.Contains("Courier", StringComparison.OrdinalIgnoreCase) || family.Contains("Consolas", StringComparison.OrdinalIgnoreCase) || family.Contains("Mono", StringComparison.OrdinalIgnoreCase))
        {
            return (bold, italic) switch
            {
                (true, true) => "Courier-BoldOblique",
                (true, false) => "Courier-Bold",
                (false, true) => "Courier-Oblique",
                _ => "Courier",
            };
        }

        if (family.Contains("Times", StringComparison.OrdinalIgnoreCase) || family.Contains("Serif", StringComparison.OrdinalIgnoreCase) || family.Contains("Georgia", StringComparison.OrdinalIgnoreCase))
        {
            return (bold, italic) switch
            {
                (true, true) => "Times-BoldItalic",
                (true, false) => "Times-Bold",
                (false, true) => "Times-Italic",
                _ => "Times-Roman",
            };
        }

        return (bold, italic) switch
        {
            (true, true) => "Helvetica-BoldOblique",
            (true, false) => "Helvetica-Bold",
            (false, true) => "Helvetica-Oblique",
            _ => "Helvetica",
        };
    }

    /// <summary>
    /// Creates a text object for text, choosing the font from coverageText when given, else from
    /// text itself. If that sample cannot be encoded as WinAnsi, FallbackFonts looks for a TrueType
    /// font with the glyphs, and the document's FontCache builds a subset of it covering the whole
    /// sample; on success embeddedFont is set so callers can measure with it. If no font or object
    /// results, a warning is logged and a standard-font text object is made instead, which may
    /// itself be IntPtr.Zero.
    /// </summary>
    private static nint CreateTextObject(PdfiumPage page, string fontName, float fontSize, string text, out TrueTypeFont? embeddedFont, string? coverageText = null)
    {
        embeddedFont = null;
        string sample = coverageText ?? text;

        if (!FallbackFonts.CanEncodeWinAnsi(sample))
        {
            // Style comes from the standard name: Courier-BoldOblique gives bold and italic,
            // Times-Italic italic only.
            bool bold = fontName.Contains("Bold", StringComparison.Ordinal);
            bool italic = fontName.Contains("Oblique", StringComparison.Ordinal) || fontName.Contains("Italic", StringComparison.Ordinal);
            TrueTypeFont? font = FallbackFonts.FindFontForText(sample, bold, italic);
            nint fontHandle = font == null ? IntPtr.Zero : page.Document.FontCache.CreateSubsetFont(page.DocumentHandle, font, sample);
            if (fontHandle != IntPtr.Zero)
            {
                nint textObject = NativeApi.FPDFPageObj_CreateTextObj(page.DocumentHandle, fontHandle, fontSize);
                if (textObject != IntPtr.Zero)
                {
                    SetTextObjectText(textObject, text);
                    embeddedFont = font;
                    return textObject;
                }
            }

            PdfViewerLog.LogWarning(null, "No font with glyphs for the text \"" + text + "\" could be embedded; it is written in " + fontName + ", where characters outside WinAnsi show as ÿ in other readers.");
        }

        nint standardObject = NativeApi.FPDFPageObj_NewTextObj(page.DocumentHandle, fontName, fontSize);
        if (standardObject != IntPtr.Zero)
        {
            SetTextObjectText(standardObject, text);
        }
        return standardObject;
    }

    /// <summary>
    /// Passes the text as a null-terminated UTF-16 buffer, freed in finally right after
    /// FPDFText_SetText returns.
    /// </summary>
    private static void SetTextObjectText(nint textObject, string text)
    {
        nint buffer = NativeMemory.AllocCopy(Encoding.Unicode.GetBytes(text + "\0"));
        try
        {
            NativeApi.FPDFText_SetText(textObject, buffer);
        }
        finally
        {
            NativeMemory.Free(buffer);
        }
    }

    /// <summary>
    /// Returns the stored R entry parsed with the invariant culture, or 0 when the key is absent,
    /// blank or not a number.
    /// </summary>
    public static double ReadRotationAngle(nint annotation)
    {
        string? value = GetAnnotationString(annotation, "R");
        if (value != null && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out double angle))
        {
            return angle;
        }
        return 0d;
    }

    /// <summary>
    /// Writes a string entry as null-terminated UTF-16 and returns the native success flag; every
    /// string-key write in this class goes through here.
    /// </summary>
    private static bool SetString(nint annotation, string key, string value)
    {
        nint buffer = NativeMemory.AllocCopy(Encoding.Unicode.GetBytes(value + "\0"));
        try
        {
            return NativeApi.FPDFAnnot_SetStringValue(annotation, key, buffer);
        }
        finally
        {
            NativeMemory.Free(buffer);
        }
    }

    /// <summary>
    /// Returns the NM entry, or null when the index does not open or the entry is empty or
    /// whitespace.
    /// </summary>
    internal static string? GetAnnotationName(nint page, int index)
    {
        nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);
        if (annotation == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            return GetAnnotationString(annotation, AnnotationNameKey);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Returns false when the index does not open, else the native result of writing NM.
    /// </summary>
    internal static bool SetAnnotationName(nint page, int index, string name)
    {
        nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);
        if (annotation == IntPtr.Zero)
        {
            return false;
        }

        try
        {
            return SetString(annotation, AnnotationNameKey, name);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Linear search that opens each annotation, compares its NM entry with name by ordinal string
    /// equality and returns the first matching index, or -1 when none match. Each handle is closed
    /// in finally, the matching one included, before the index is returned.
    /// </summary>
    internal static int FindAnnotationIndex(nint page, string name)
    {
        for (int count = NativeApi.FPDFPage_GetAnnotCount(page), i = 0; i < count; i++)
        {
            nint annotation = NativeApi.FPDFPage_GetAnnot(page, i);
            if (annotation == IntPtr.Zero)
            {
                continue;
            }

            try
            {
                if (GetAnnotationString(annotation, AnnotationNameKey) == name)
                {
                    return i;
                }
            }
            finally
            {
                NativeApi.FPDFPage_CloseAnnot(annotation);
            }
        }
        return -1;
    }

    /// <summary>
    /// Scans a DA string token by token and updates only what it finds; later operators override
    /// earlier ones. A Tf token takes the font resource from two tokens back, slash removed, and
    /// the size from one back if positive; rg takes three fractions and g one gray level, each
    /// scaled by 255, clamped and truncated to a byte. "/HeBo 14.0 Tf 0 0.502 1 rg" gives Helvetica
    /// with Bold added, size 14 and color 0,128,255.
    /// </summary>
    private static void ParseDefaultAppearance(string appearance, ref string? fontFamily, ref float fontSize, ref PdfAnnotationColor? fontColor, ref FontAttributes fontAttributes)
    {
        string[] tokens = appearance.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < tokens.Length; i++)
        {
            if (tokens[i] == "Tf" && i >= 2)
            {
                ApplyFontResource(tokens[i - 2].TrimStart('/'), ref fontFamily, ref fontAttributes);
                if (float.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float size) && size > 0f)
                {
                    fontSize = size;
                }
            }

            if (tokens[i] == "rg" && i >= 3
                && float.TryParse(tokens[i - 3], NumberStyles.Float, CultureInfo.InvariantCulture, out float red)
                && float.TryParse(tokens[i - 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float green)
                && float.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float blue))
            {
                fontColor = new PdfAnnotationColor((byte)Math.Clamp(red * 255f, 0f, 255f), (byte)Math.Clamp(green * 255f, 0f, 255f), (byte)Math.Clamp(blue * 255f, 0f, 255f), 255);
            }

            if (tokens[i] == "g" && i >= 1 && float.TryParse(tokens[i - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float gray))
            {
                byte level = (byte)Math.Clamp(gray * 255f, 0f, 255f);
                fontColor = new PdfAnnotationColor(level, level, level, 255);
            }
        }
    }

    /// <summary>
    /// Maps a DA font resource, short or standard name, to a family and ORs in Bold or Italic;
    /// flags are only added, never cleared, so attributes read earlier from TFA stay set. Times
    /// names map to the family "Times New Roman". An unknown name becomes the family as written,
    /// and an empty one becomes Helvetica.
    /// </summary>
    private static void ApplyFontResource(string resourceName, ref string? fontFamily, ref FontAttributes fontAttributes)
    {
        switch (resourceName)
        {
            case "Helv":
            case "Helvetica":
                fontFamily = "Helvetica";
                return;
            case "HeBo":
            case "Helvetica-Bold":
                fontFamily = "Helvetica";
                fontAttributes |= FontAttributes.Bold;
                return;
            case "HeOb":
            case "Helvetica-Oblique":
                fontFamily = "Helvetica";
                fontAttributes |= FontAttributes.Italic;
                return;
            case "HeBO":
            case "Helvetica-BoldOblique":
                fontFamily = "Helvetica";
                fontAttributes |= FontAttributes.Bold | FontAttributes.Italic;
                return;
            case "Cour":
            case "Courier":
                fontFamily = "Courier";
                return;
            case "CoBo":
            case "Courier-Bold":
                fontFamily = "Courier";
                fontAttributes |= FontAttributes.Bold;
                return;
            case "CoOb":
            case "Courier-Oblique":
                fontFamily = "Courier";
                fontAttributes |= FontAttributes.Italic;
                return;
            case "CoBO":
            case "Courier-BoldOblique":
                fontFamily = "Courier";
                fontAttributes |= FontAttributes.Bold | FontAttributes.Italic;
                return;
            case "TiRo":
            case "Times-Roman":
                fontFamily = "Times New Roman";
                return;
            case "TiBo":
            case "Times-Bold":
                fontFamily = "Times New Roman";
                fontAttributes |= FontAttributes.Bold;
                return;
            case "TiIt":
            case "Times-Italic":
                fontFamily = "Times New Roman";
                fontAttributes |= FontAttributes.Italic;
                return;
            case "TiBI":
            case "Times-BoldItalic":
                fontFamily = "Times New Roman";
                fontAttributes |= FontAttributes.Bold | FontAttributes.Italic;
                return;
            default:
                fontFamily = resourceName.Length > 0 ? resourceName : "Helvetica";
                return;
        }
    }

    /// <summary>
    /// Copies metadata from an AnnotationInfo back to an annotation. When ExtraStrings exists every
    /// pair is written as is; otherwise only a non-empty Author is written as T. Flags are written
    /// with the bit of value 2 cleared, and only when the result is non-zero and differs from the
    /// current flags.
    /// </summary>
    public static void WriteAnnotationProperties(nint page, int index, AnnotationInfo info)
    {
        if (info == null || index < 0)
        {
            return;
        }

        nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);
        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            IReadOnlyDictionary<string, string>? extraStrings = info.ExtraStrings;
            if (extraStrings != null)
            {
                foreach ((string key, string value) in extraStrings)
                {
                    SetString(annotation, key, value);
                }
            }
            else
            {
                string? author = info.Author;
                if (author != null && author.Length > 0)
                {
                    SetString(annotation, "T", author);
                }
            }

            // Flags 6 become 4 and are written unless the annotation already holds 4; flags 2
            // become 0 and nothing is written.
            int flags = (int)info.Flags & ~2;
            if (flags != 0 && flags != NativeApi.FPDFAnnot_GetFlags(annotation))
            {
                NativeApi.FPDFAnnot_SetFlags(annotation, flags);
            }
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Returns the native color for colorType, or null when it cannot be read or its alpha is 0.
    /// Channels arrive as uint and are cast to byte.
    /// </summary>
    private static PdfAnnotationColor? ReadColor(nint annotation, ToggleState colorType)
    {
        if (NativeApi.FPDFAnnot_GetColor(annotation, (int)colorType, out uint r, out uint g, out uint b, out uint a))
        {
            if (a == 0)
            {
                return null;
            }

            return new PdfAnnotationColor((byte)r, (byte)g, (byte)b, (byte)a);
        }

        return null;
    }

    public static int GetAnnotationCount(nint page)
    {
        return NativeApi.FPDFPage_GetAnnotCount(page);
    }

    /// <summary>
    /// Builds one AnnotationInfo per annotation that opens, in index order; indices that fail to
    /// open are skipped, and each record keeps its native index. The order of steps matters: the
    /// subtype is remapped first from the extra keys this class writes, and later steps choose what
    /// to read from the remapped subtype.
    /// </summary>
    public static List<AnnotationInfo> LoadAnnotations(nint page, int pageIndex)
    {
        int count = NativeApi.FPDFPage_GetAnnotCount(page);
        var result = new List<AnnotationInfo>(count);

        for (int index = 0; index < count; index++)
        {
            nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);
            if (annotation == IntPtr.Zero)
            {
                continue;
            }

            try
            {
                // The native subtype is remapped from keys written on creation: ST of P or S turns
                // Code5 or Code13 into Code7, SH of R, E or FT turns Code13 into Code5, Code6 or
                // Code3, and LPTS turns Code4 or Code13 into Code15. CreatePolygonAnnotation,
                // CreateRectangleAnnotation, CreateEllipseAnnotation, CreateFreeTextAnnotation and
                // CreateLineAnnotation all create Code13 and load as those codes.
                OperationCode subtype = (OperationCode)NativeApi.FPDFAnnot_GetSubtype(annotation);

                if (subtype == OperationCode.Code5 || subtype == OperationCode.Code13)
                {
                    string? shapeType = GetAnnotationString(annotation, "ST");
                    if (shapeType == "P" || shapeType == "S")
                    {
                        subtype = OperationCode.Code7;
                    }
                }

                if (subtype == OperationCode.Code13)
                {
                    switch (GetAnnotationString(annotation, "SH"))
                    {
                        case "R":
                            subtype = OperationCode.Code5;
                            break;
                        case "E":
                            subtype = OperationCode.Code6;
                            break;
                        case "FT":
                            subtype = OperationCode.Code3;
                            break;
                    }
                }

                if ((subtype == OperationCode.Code4 || subtype == OperationCode.Code13) && GetAnnotationString(annotation, "LPTS") != null)
                {
                    subtype = OperationCode.Code15;
                }

                // Rect here is the stored box, which for a rotated annotation written here is the
                // rotated bounding box; it is replaced by URECT further down when that parses.
                OptionFlags flags = (OptionFlags)NativeApi.FPDFAnnot_GetFlags(annotation);
                NativeApi.FPDFAnnot_GetRect(annotation, out FloatRect rect);
                double rotation = ReadRotationAngle(annotation);

                FloatRect? unrotatedRect = null;
                // URECT must be exactly four invariant numbers separated by spaces; any other form
                // leaves unrotatedRect null and Rect is used as the box.
                string? unrotatedText = GetAnnotationString(annotation, "URECT");
                if (unrotatedText != null)
                {
                    string[] parts = unrotatedText.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length == 4
                        && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float left)
                        && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float top)
                        && float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float right)
                        && float.TryParse(parts[3], NumberStyles.Float, CultureInfo.InvariantCulture, out float bottom))
                    {
                        unrotatedRect = new FloatRect { Left = left, Top = top, Right = right, Bottom = bottom };
                    }
                }

                // The main color comes from the ToggleState.Off slot and interiorColor from
                // ToggleState.On; either is null when absent or fully transparent.
                PdfAnnotationColor? color = ReadColor(annotation, ToggleState.Off);
                PdfAnnotationColor? interiorColor = ReadColor(annotation, ToggleState.On);
                PdfStampStyle stampStyle = PdfStampStyle.Classic;
                bool isStamp = false;
                // An annotation counts as a stamp only when it is still Code13 after remapping,
                // has a non-empty Name and an SSTY that parses to a defined PdfStampStyle, as
                // CreateStampAnnotation writes; stampStyle stays Classic otherwise.
                if (subtype == OperationCode.Code13
                    && !string.IsNullOrEmpty(GetAnnotationString(annotation, "Name"))
                    && int.TryParse(GetAnnotationString(annotation, "SSTY"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int styleValue)
                    && Enum.IsDefined(typeof(PdfStampStyle), styleValue))
                {
                    isStamp = true;
                    stampStyle = (PdfStampStyle)styleValue;
                }

                string? stampDate = isStamp ? GetAnnotationString(annotation, "SDT") : null;
                // For Code3 to Code7 and Code15, colors absent from the dictionary are recovered
                // from the drawn path objects below.
                bool hasPathColors = subtype is >= OperationCode.Code3 and <= OperationCode.Code7 || subtype == OperationCode.Code15;

                // Flat stamps take the interior from the first filled path and reuse it as the
                // main color; other path-drawn types take the main color from the first stroked
                // path via GetInteriorColor and the interior from the first filled path via
                // AnnotationHitTest.
                if (isStamp && PdfStampLayout.IsFlatStyle(stampStyle))
                {
                    if (!interiorColor.HasValue)
                    {
                        interiorColor = AnnotationHitTest(annotation);
                    }
                    if (!color.HasValue)
                    {
                        color = interiorColor;
                    }
                }
                else if (hasPathColors || isStamp)
                {
                    if (!color.HasValue)
                    {
                        color = GetInteriorColor(annotation);
                    }
                    if (!interiorColor.HasValue)
                    {
                        interiorColor = AnnotationHitTest(annotation);
                    }
                }

                // Code1 notes without a native color fall back to SNC, four comma-separated bytes
                // as CreateTextAnnotation and UpdateTextAndColor write it.
                if (subtype == OperationCode.Code1 && !color.HasValue)
                {
                    string? noteColor = GetAnnotationString(annotation, "SNC");
                    if (noteColor != null)
                    {
                        string[] parts = noteColor.Split(',');
                        if (parts.Length == 4 && byte.TryParse(parts[0], out byte r) && byte.TryParse(parts[1], out byte g) && byte.TryParse(parts[2], out byte b) && byte.TryParse(parts[3], out byte a))
                        {
                            color = new PdfAnnotationColor(r, g, b, a);
                        }
                    }
                }

                Dictionary<string, string>? extraStrings = null;
                // The dictionary is created only when at least one preserved key has a value, so
                // annotations without any carry null.
                foreach (string key in PreservedStringKeys)
                {
                    string? value = GetAnnotationString(annotation, key);
                    if (value != null)
                    {
                        extraStrings ??= new Dictionary<string, string>(StringComparer.Ordinal);
                        extraStrings[key] = value;
                    }
                }

                // A CA value in [0, 1) becomes the alpha of any color that is still fully opaque;
                // translucent colors keep their own alpha. For CA 0.5, 0.5 × 255 = 127.5, which
                // Math.Round takes to the even 128.
                if (NativeApi.FPDFAnnot_GetNumberValue(annotation, "CA", out float opacity) && opacity >= 0f && opacity < 1f)
                {
                    byte alpha = (byte)Math.Round(opacity * 255f);
                    if (color is { A: 255 } opaqueColor)
                    {
                        color = opaqueColor with { A = alpha };
                    }
                    if (interiorColor is { A: 255 } opaqueInterior)
                    {
                        interiorColor = opaqueInterior with { A = alpha };
                    }
                }

                bool hasCustomKeys = false;
                foreach (string key in CustomMarkerKeys)
                {
                    if (NativeApi.FPDFAnnot_HasKey(annotation, key))
                    {
                        hasCustomKeys = true;
                        break;
                    }
                }

                // Code3 annotations prefer UC, which WriteMultilineText fills with the same text
                // as Contents, whenever it is non-empty.
                string? contents = GetAnnotationString(annotation, "Contents");
                if (subtype == OperationCode.Code3)
                {
                    string? unformatted = GetAnnotationString(annotation, "UC");
                    if (!string.IsNullOrEmpty(unformatted))
                    {
                        contents = unformatted;
                    }
                }

                string? author = GetAnnotationString(annotation, "T");

                IReadOnlyList<FloatQuad>? quads = null;
                // Attachment points that fail to read are skipped, so quads may hold fewer entries
                // than the native count; with a count of 0 quads stays null.
                if (NativeApi.FPDFAnnot_HasAttachmentPoints(annotation))
                {
                    int quadCount = (int)NativeApi.FPDFAnnot_CountAttachmentPoints(annotation);
                    if (quadCount > 0)
                    {
                        var quadList = new List<FloatQuad>(quadCount);
                        for (int i = 0; i < quadCount; i++)
                        {
                            if (NativeApi.FPDFAnnot_GetAttachmentPoints(annotation, (nuint)i, out FloatQuad quad))
                            {
                                quadList.Add(quad);
                            }
                        }
                        quads = quadList;
                    }
                }

                IReadOnlyList<IReadOnlyList<FloatExtent>>? inkStrokes = null;
                // For Code15, LPTS with 4 or 6 numbers becomes one stroke of 2 or 3 points, the
                // start, optional control and end that CreateLineAnnotation writes. Any parse
                // failure discards it and the native ink list is read instead.
                if (subtype == OperationCode.Code15)
                {
                    string? linePoints = GetAnnotationString(annotation, "LPTS");
                    if (linePoints != null)
                    {
                        string[] parts = linePoints.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        if (parts.Length == 4 || parts.Length == 6)
                        {
                            var points = new FloatExtent[parts.Length / 2];
                            bool parsed = true;
                            for (int i = 0; i < points.Length; i++)
                            {
                                if (!float.TryParse(parts[i * 2], NumberStyles.Float, CultureInfo.InvariantCulture, out float x)
                                    || !float.TryParse(parts[i * 2 + 1], NumberStyles.Float, CultureInfo.InvariantCulture, out float y))
                                {
                                    parsed = false;
                                    break;
                                }
                                // Points throughout this file are FloatExtent values with Width
                                // holding x and Height holding y.
                                points[i] = new FloatExtent { Width = x, Height = y };
                            }
                            if (parsed)
                            {
                                inkStrokes = new List<IReadOnlyList<FloatExtent>> { points };
                            }
                        }
                    }

                    if (inkStrokes == null)
                    {
                        // Each ink stroke is read in two calls: a size query with a null buffer,
                        // then a copy into a native buffer sized pointCount FloatExtent structs.
                        // Strokes with no points are left out, so the list can be shorter than
                        // strokeCount.
                        uint strokeCount = (uint)NativeApi.FPDFAnnot_GetInkListCount(annotation).Value;
                        if (strokeCount > 0)
                        {
                            var strokes = new List<IReadOnlyList<FloatExtent>>((int)strokeCount);
                            for (uint strokeIndex = 0; strokeIndex < strokeCount; strokeIndex++)
                            {
                                uint pointCount = NativeApi.FPDFAnnot_GetInkListPath(annotation, strokeIndex, IntPtr.Zero, 0);
                                if (pointCount > 0)
                                {
                                    var points = new FloatExtent[(int)pointCount];
                                    nint buffer = NativeMemory.Alloc((int)pointCount * System.Runtime.InteropServices.Marshal.SizeOf<FloatExtent>());
                                    try
                                    {
                                        NativeApi.FPDFAnnot_GetInkListPath(annotation, strokeIndex, buffer, pointCount);
                                        NativeMemory.ReadStructInto<FloatExtent>(buffer, points.AsSpan());
                                    }
                                    finally
                                    {
                                        NativeMemory.Free(buffer);
                                    }
                                    strokes.Add(points);
                                }
                            }
                            inkStrokes = strokes;
                        }
                    }
                }

                float? borderWidth = null;
                // A positive width in the border entry wins; for path-drawn types the first
                // readable path stroke width fills in, which may still leave null.
                if (NativeApi.FPDFAnnot_GetBorder(annotation, out _, out _, out float width) && width > 0f)
                {
                    borderWidth = width;
                }
                if (hasPathColors && !borderWidth.HasValue)
                {
                    borderWidth = GetBorderWidth(annotation);
                }

                FloatExtent? lineStart = null;
                FloatExtent? lineEnd = null;
                bool hasArrow = false;
                // For Code4, endpoints come from the native line entry and an arrow is assumed
                // when LE contains "Arrow", ignoring case.
                if (subtype == OperationCode.Code4)
                {
                    if (NativeApi.FPDFAnnot_GetLine(annotation, out FloatExtent start, out FloatExtent end))
                    {
                        lineStart = start;
                        lineEnd = end;
                    }
                    string? lineEnding = GetAnnotationString(annotation, "LE");
                    hasArrow = lineEnding != null && (lineEnding.Contains("Arrow", StringComparison.OrdinalIgnoreCase) || lineEnding.Contains("OpenArrow", StringComparison.OrdinalIgnoreCase));
                }

                FloatExtent? arrowTip = null;
                // Code15 annotations have an arrow when LE contains Arrow or an AT entry exists;
                // CreateLineAnnotation and CreateInkAnnotation write LE as Arrow, and
                // CreateLineAnnotation also writes the tip to AT.
                if (!hasArrow && subtype == OperationCode.Code15)
                {
                    string? lineEnding = GetAnnotationString(annotation, "LE");
                    if (lineEnding != null && lineEnding.Contains("Arrow", StringComparison.OrdinalIgnoreCase) || GetAnnotationString(annotation, "AT") != null)
                    {
                        hasArrow = true;
                    }
                }

                if (hasArrow && subtype == OperationCode.Code15)
                {
                    string? tipText = GetAnnotationString(annotation, "AT");
                    if (tipText != null)
                    {
                        // AT must split on single spaces into exactly two invariant numbers, x
                        // then y; otherwise arrowTip stays null while hasArrow remains true.
                        string[] parts = tipText.Split(' ');
                        if (parts.Length == 2
                            && float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out float tipX)
                            && float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float tipY))
                        {
                            arrowTip = new FloatExtent { Width = tipX, Height = tipY };
                        }
                    }
                }

                // Values kept when the keys are absent: no side count, corner radius 0, inner
                // ratio 0.5 and not a star.
                int? sides = null;
                double cornerRadius = 0d;
                double innerRatio = 0.5;
                bool isStar = false;
                IReadOnlyList<FloatExtent>? vertices = null;
                // Code7 vertices come from the native vertex list, read with the same
                // size-then-copy pattern as ink strokes. SIDES, CR and IR come from the keys
                // CreatePolygonAnnotation writes, and ST of S marks a star.
                if (subtype == OperationCode.Code7)
                {
                    uint vertexCount = NativeApi.FPDFAnnot_GetVertices(annotation, IntPtr.Zero, 0);
                    if (vertexCount > 0)
                    {
                        var points = new FloatExtent[(int)vertexCount];
                        nint buffer = NativeMemory.Alloc((int)vertexCount * System.Runtime.InteropServices.Marshal.SizeOf<FloatExtent>());
                        try
                        {
                            NativeApi.FPDFAnnot_GetVertices(annotation, buffer, vertexCount);
                            NativeMemory.ReadStructInto<FloatExtent>(buffer, points.AsSpan());
                            vertices = points;
                        }
                        finally
                        {
                            NativeMemory.Free(buffer);
                        }
                    }

                    isStar = GetAnnotationString(annotation, "ST") == "S";
                    string? sidesText = GetAnnotationString(annotation, "SIDES");
                    if (sidesText != null && int.TryParse(sidesText, out int sideCount))
                    {
                        sides = sideCount;
                    }
                    string? radiusText = GetAnnotationString(annotation, "CR");
                    if (radiusText != null && double.TryParse(radiusText, NumberStyles.Float, CultureInfo.InvariantCulture, out double radius))
                    {
                        cornerRadius = radius;
                    }
                    string? innerText = GetAnnotationString(annotation, "IR");
                    if (innerText != null && double.TryParse(innerText, NumberStyles.Float, CultureInfo.InvariantCulture, out double inner))
                    {
                        innerRatio = inner;
                    }
                }

                // Code5 rectangles read CR, which CreateRectangleAnnotation writes when its corner
                // value is positive.
                if (subtype == OperationCode.Code5)
                {
                    string? radiusText = GetAnnotationString(annotation, "CR");
                    if (radiusText != null && double.TryParse(radiusText, NumberStyles.Float, CultureInfo.InvariantCulture, out double radius))
                    {
                        cornerRadius = radius;
                    }
                }

                string? fontFamily = null;
                float fontSize = 0f;
                FontAttributes fontAttributes = FontAttributes.None;
                TextAnnotationAlignment alignment = TextAnnotationAlignment.Left;
                PdfAnnotationColor? fontColor = null;
                // Font settings are read for Code3 and Code5 to Code7 from the keys
                // WriteTextStyleKeys writes. Only when contents exists and no positive TFS was
                // found is DA parsed, and the size then defaults to 12 if still unset.
                if (subtype == OperationCode.Code3 || subtype is >= OperationCode.Code5 and <= OperationCode.Code7)
                {
                    fontFamily = GetAnnotationString(annotation, "TF");
                    string? sizeText = GetAnnotationString(annotation, "TFS");
                    if (sizeText != null && float.TryParse(sizeText, NumberStyles.Float, CultureInfo.InvariantCulture, out float size))
                    {
                        fontSize = size;
                    }
                    string? attributesText = GetAnnotationString(annotation, "TFA");
                    if (attributesText != null && int.TryParse(attributesText, out int attributesValue))
                    {
                        fontAttributes = (FontAttributes)attributesValue;
                    }
                    string? alignmentText = GetAnnotationString(annotation, "TTA");
                    if (alignmentText != null && int.TryParse(alignmentText, out int alignmentValue))
                    {
                        alignment = (TextAnnotationAlignment)alignmentValue;
                    }
                    string? colorText = GetAnnotationString(annotation, "TC");
                    if (colorText != null)
                    {
                        string[] parts = colorText.Split(',');
                        if (parts.Length == 4 && byte.TryParse(parts[0], out byte r) && byte.TryParse(parts[1], out byte g) && byte.TryParse(parts[2], out byte b) && byte.TryParse(parts[3], out byte a))
                        {
                            fontColor = new PdfAnnotationColor(r, g, b, a);
                        }
                    }
                    if (contents != null && fontSize <= 0f)
                    {
                        string? appearance = GetAnnotationString(annotation, "DA");
                        if (appearance != null)
                        {
                            ParseDefaultAppearance(appearance, ref fontFamily, ref fontSize, ref fontColor, ref fontAttributes);
                        }
                        if (fontSize <= 0f)
                        {
                            fontSize = 12f;
                        }
                    }
                }

                // When URECT parsed, the result uses it as the box. If no R was stored but Rect
                // exceeds URECT by more than 0.5 in both width and height, the rotation is
                // recovered from the drawn outline for Code7 with SIDES and for Code5, otherwise
                // estimated from the two boxes' sizes.
                if (unrotatedRect.HasValue)
                {
                    FloatRect unrotated = unrotatedRect.Value;
                    bool noStoredRotation = Math.Abs(rotation) < 1e-06;
                    float unrotatedWidth = Math.Abs(unrotated.Right - unrotated.Left);
                    float unrotatedHeight = Math.Abs(unrotated.Bottom - unrotated.Top);
                    float rectWidth = Math.Abs(rect.Right - rect.Left);
                    float rectHeight = Math.Abs(rect.Bottom - rect.Top);
                    bool grown = rectWidth > unrotatedWidth + 0.5f && rectHeight > unrotatedHeight + 0.5f;

                    if (noStoredRotation && grown)
                    {
                        double? detected = null;
                        if (subtype == OperationCode.Code7 && sides.HasValue)
                        {
                            detected = DetectPolygonRotation(annotation, sides.Value, isStar);
                        }
                        else if (subtype == OperationCode.Code5)
                        {
                            // A rectangle within 1 unit of square is treated as a square, so its
                            // angle is reduced modulo a quarter turn instead of a half turn.
                            detected = DetectRectangleRotation(annotation, Math.Abs(unrotatedWidth - unrotatedHeight) < 1f);
                        }

                        if (detected.HasValue)
                        {
                            rotation = detected.Value;
                        }
                        else if (unrotatedWidth > 0f && unrotatedHeight > 0f)
                        {
                            rotation = EstimateRotation(unrotatedWidth, unrotatedHeight, rectWidth, rectHeight);
                        }
                    }

                    float rectCenterX = (rect.Left + rect.Right) / 2f;
                    float rectCenterY = (rect.Top + rect.Bottom) / 2f;
                    float unrotatedCenterX = (unrotated.Left + unrotated.Right) / 2f;
                    float unrotatedCenterY = (unrotated.Top + unrotated.Bottom) / 2f;
                    // If Rect's centre differs from URECT's by more than 0.1 on either axis, URECT
                    // is shifted by that difference so the returned box follows Rect's position;
                    // Rect centred at (120, 80) and URECT at (100, 80) move URECT right by 20.
                    if (Math.Abs(rectCenterX - unrotatedCenterX) > 0.1f || Math.Abs(rectCenterY - unrotatedCenterY) > 0.1f)
                    {
                        float dx = rectCenterX - unrotatedCenterX;
                        float dy = rectCenterY - unrotatedCenterY;
                        unrotated = new FloatRect { Left = unrotated.Left + dx, Top = unrotated.Top + dy, Right = unrotated.Right + dx, Bottom = unrotated.Bottom + dy };
                    }
                    // From here the record carries the unrotated box, with the rotation held
                    // separately.
                    rect = unrotated;
                }

                // Empty stamp names and dates are stored as null in the AnnotationInfo.
                string? stampName = isStamp ? GetAnnotationString(annotation, "Name") : null;
                result.Add(new AnnotationInfo(
                    pageIndex, index, subtype, flags, rect, color, interiorColor, contents, author, quads, inkStrokes,
                    borderWidth, lineStart, lineEnd, hasArrow, arrowTip, rotation, sides, cornerRadius, innerRatio, isStar,
                    fontFamily, fontSize, fontAttributes, alignment, fontColor, vertices,
                    string.IsNullOrEmpty(stampName) ? null : stampName, stampStyle,
                    string.IsNullOrEmpty(stampDate) ? null : stampDate, extraStrings, hasCustomKeys));
            }
            finally
            {
                NativeApi.FPDFPage_CloseAnnot(annotation);
            }
        }

        return result;
    }

    /// <summary>
    /// Creates an annotation of the given subtype over a list of quads: Rect is their joint bounds,
    /// each quad is appended as attachment points in order, the color goes into slot 0 and the
    /// flags are set to 4. Returns the new index, or -1 when creation fails.
    /// </summary>
    public static int CreateQuadAnnotation(nint page, int pageIndex, OperationCode subtype, IReadOnlyList<FloatQuad> quads, PdfAnnotationColor color)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)subtype);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            NativeApi.FPDFAnnot_SetRect(annotation, GetQuadsBounds(quads));
            for (int i = 0; i < quads.Count; i++)
            {
                FloatQuad quad = quads[i];
                NativeApi.FPDFAnnot_AppendAttachmentPoints(annotation, ref quad);
            }

            NativeApi.FPDFAnnot_SetColor(annotation, 0, color.R, color.G, color.B, color.A);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Creates a Code15 annotation from freehand strokes. Without rotation Rect is the points'
    /// bounds grown by half the line width on every side; with a non-zero angle and an unrotated
    /// rectangle, Rect is that rectangle's rotated bounds and R and URECT are stored. Strokes are
    /// stored both as the native ink list, which LoadAnnotations reads back, and as drawn path
    /// objects.
    /// </summary>
    public static int CreateInkAnnotation(
        nint page,
        int pageIndex,
        IReadOnlyList<IReadOnlyList<FloatExtent>> strokes,
        PdfAnnotationColor color,
        float width,
        bool endArrow = false,
        double angle = 0d,
        FloatRect? unrotatedRectangle = null)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code15);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        // Rotation needs both an angle beyond 1e-6 and an unrotated rectangle; an angle given
        // alone has no effect.
        bool rotated = Math.Abs(angle) > 1e-06 && unrotatedRectangle.HasValue;
        try
        {
            FloatRect bounds;
            if (rotated)
            {
                bounds = GetRotatedBounds(unrotatedRectangle!.Value, angle);
            }
            else
            {
                bounds = GetInkBounds(strokes);
                // For width 4 and points spanning x 10..50, Rect spans 8..52.
                float half = width / 2f;
                bounds.Left -= half;
                bounds.Top -= half;
                bounds.Right += half;
                bounds.Bottom += half;
            }
            NativeApi.FPDFAnnot_SetRect(annotation, bounds);

            foreach (IReadOnlyList<FloatExtent> stroke in strokes)
            {
                // Each stroke is copied into an array for AllocCopyOf, and the native buffer is
                // freed right after FPDFAnnot_AddInkStroke returns.
                var points = new FloatExtent[stroke.Count];
                for (int i = 0; i < stroke.Count; i++)
                {
                    points[i] = stroke[i];
                }

                nint buffer = NativeMemory.AllocCopyOf<FloatExtent>(points);
                try
                {
                    NativeApi.FPDFAnnot_AddInkStroke(annotation, buffer, (nuint)points.Length);
                }
                finally
                {
                    NativeMemory.Free(buffer);
                }
            }

            // The width goes into the border entry, which LoadAnnotations reads back as
            // borderWidth.
            NativeApi.FPDFAnnot_SetColor(annotation, 0, color.R, color.G, color.B, color.A);
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, width);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            AppendInkPaths(annotation, strokes, color, width);
            if (endArrow)
            {
                SetString(annotation, "LE", "Arrow");
            }

            if (rotated)
            {
                CultureInfo culture = CultureInfo.InvariantCulture;
                FloatRect unrotated = unrotatedRectangle!.Value;
                SetString(annotation, "R", angle.ToString(culture));
                SetString(annotation, "URECT", $"{unrotated.Left.ToString(culture)} {unrotated.Top.ToString(culture)} {unrotated.Right.ToString(culture)} {unrotated.Bottom.ToString(culture)}");
            }

            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Draws each stroke of two or more points as a stroke-only path in the given color and width.
    /// A three-point stroke is read as the start, control and end of a quadratic curve and drawn as
    /// the matching cubic, whose control points lie two thirds of the way from each end toward the
    /// control; other strokes become straight segments through every point.
    /// </summary>
    private static void AppendInkPaths(nint annotation, IReadOnlyList<IReadOnlyList<FloatExtent>> strokes, PdfAnnotationColor color, float width)
    {
        foreach (IReadOnlyList<FloatExtent> stroke in strokes)
        {
            if (stroke.Count < 2)
            {
                continue;
            }

            nint path = NativeApi.FPDFPageObj_CreateNewPath(stroke[0].Width, stroke[0].Height);
            if (path == IntPtr.Zero)
            {
                continue;
            }

            if (stroke.Count == 3)
            {
                FloatExtent start = stroke[0];
                FloatExtent control = stroke[1];
                FloatExtent end = stroke[2];
                // Start (0, 0), control (30, 60) and end (60, 0) give cubic controls (20, 40) and
                // (40, 40).
                float c1x = start.Width + 2f / 3f * (control.Width - start.Width);
                float c1y = start.Height + 2f / 3f * (control.Height - start.Height);
                float c2x = end.Width + 2f / 3f * (control.Width - end.Width);
                float c2y = end.Height + 2f / 3f * (control.Height - end.Height);
                NativeApi.FPDFPath_BezierTo(path, c1x, c1y, c2x, c2y, end.Width, end.Height);
            }
            else
            {
                for (int i = 1; i < stroke.Count; i++)
                {
                    NativeApi.FPDFPath_LineTo(path, stroke[i].Width, stroke[i].Height);
                }
            }

            NativeApi.FPDFPageObj_SetStrokeColor(path, color.R, color.G, color.B, color.A);
            NativeApi.FPDFPageObj_SetStrokeWidth(path, width);
            NativeApi.FPDFPageObj_SetLineCap(path, 0);
            NativeApi.FPDFPageObj_SetLineJoin(path, 0);
            NativeApi.FPDFPath_SetDrawMode(path, 0, true);
            NativeApi.FPDFAnnot_AppendObject(annotation, path);
        }
    }

    /// <summary>
    /// Creates a Code13 text box with SH set to FT, which LoadAnnotations reports as Code3. Rect is
    /// the rotated bounds of rectangle and WriteRotationKeys records R and URECT for a non-zero
    /// angle. Border and fill colors go into slots 0 and 1. This method draws only the frame;
    /// WriteMultilineText and WriteTextBlock add text objects. GenerateContent runs before the
    /// index is returned.
    /// </summary>
    public static int CreateFreeTextAnnotation(
        nint page,
        int pageIndex,
        FloatRect rectangle,
        string? contents,
        string? fontFamily,
        float fontSize,
        FontAttributes fontAttributes,
        PdfAnnotationColor? fontColor,
        PdfAnnotationColor? borderColor = null,
        PdfAnnotationColor? fillColor = null,
        float borderWidth = 0f,
        TextAnnotationAlignment alignment = TextAnnotationAlignment.Left,
        double angle = 0d)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code13);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(rectangle, angle));
            WriteRotationKeys(annotation, rectangle, angle);
            if (!string.IsNullOrEmpty(contents))
            {
                SetString(annotation, "Contents", contents);
            }

            string resourceName = GetFontResourceName(fontFamily, fontAttributes);
            PdfAnnotationColor color = fontColor ?? new PdfAnnotationColor(0, 0, 0, 255);
            SetString(annotation, "DA", string.Create(CultureInfo.InvariantCulture, $"/{resourceName} {(fontSize > 0f ? fontSize : 12f):F1} Tf {color.R / 255f:F3} {color.G / 255f:F3} {color.B / 255f:F3} rg"));
            WriteTextStyleKeys(annotation, fontFamily, fontSize, fontAttributes, alignment, fontColor);
            SetString(annotation, "SH", "FT");

            if (borderColor is { } border)
            {
                NativeApi.FPDFAnnot_SetColor(annotation, 0, border.R, border.G, border.B, border.A);
            }
            if (fillColor is { } fill)
            {
                NativeApi.FPDFAnnot_SetColor(annotation, 1, fill.R, fill.G, fill.B, fill.A);
            }
            // Without a border color the border width is recorded as 0, matching a frame drawn
            // with no stroke.
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, borderColor.HasValue ? borderWidth : 0f);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);

            if (borderColor.HasValue || fillColor.HasValue)
            {
                // The frame path sits half a border width inside rectangle so the stroke stays
                // within it.
                float half = borderColor.HasValue ? borderWidth / 2f : 0f;
                FloatRect inner = new FloatRect { Left = rectangle.Left + half, Top = rectangle.Top + half, Right = rectangle.Right - half, Bottom = rectangle.Bottom - half };
                AppendRectanglePath(annotation, inner, borderColor, fillColor, borderWidth, 0d, angle);
            }

            NativeApi.FPDFPage_GenerateContent(page);
            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Tests the raw native subtype against the values from Code3 through Code7, without the
    /// key-based remapping LoadAnnotations applies.
    /// </summary>
    public static bool IsShapeAnnotation(nint page, int index)
    {
        nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);

        if (annotation == IntPtr.Zero)
        {
            return false;
        }

        try
        {
            OperationCode subtype = (OperationCode)NativeApi.FPDFAnnot_GetSubtype(annotation);
            return subtype is >= OperationCode.Code3 and <= OperationCode.Code7;
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Creates a Code13 stamp. The label is upper-cased and measured at 18 in Helvetica-Bold, the
    /// optional date upper-cased and measured in Courier at PdfStampLayout.BodyFontSize, and
    /// PdfStampLayout turns those widths into an unscaled layout. With bounds, the layout is scaled
    /// to fit inside them, never below 0.1, and centred there; otherwise it is drawn at scale 1
    /// around centerX, centerY. Frame, optional inner frame, rule, label and date are appended as
    /// drawn objects turned by angle about the centre.
    /// </summary>
    public static int CreateStampAnnotation(
        PdfiumPage page,
        FloatRect? bounds,
        double centerX,
        double centerY,
        string label,
        string name,
        PdfAnnotationColor color,
        double angle = 0d,
        PdfStampStyle style = PdfStampStyle.Classic,
        string? dateText = null)
    {
        page.InvalidateAnnotations();
        PdfStampLayout.StampMetrics metrics = PdfStampLayout.GetMetrics(style);
        PdfAnnotationColor ink = PdfStampLayout.ClampColorAlpha(style, color);
        PdfAnnotationColor white = new PdfAnnotationColor(255, 255, 255, 255);
        // Filled styles draw text in white over the ink color; others draw text in the ink color.
        PdfAnnotationColor textColor = metrics.Filled ? white : ink;
        string labelText = label.ToUpperInvariant();
        string? date = string.IsNullOrWhiteSpace(dateText) ? null : dateText.ToUpperInvariant();
        // Label and date are joined as one coverage text so both use the same fallback font if
        // either needs one.
        string coverage = date == null ? labelText : labelText + "\n" + date;

        (float labelLeft, float labelBottom, float labelRight, float labelTop) = MeasureText(page, "Helvetica-Bold", 18f, labelText, coverage);
        float dateLeft, dateBottom, dateRight, dateTop;
        if (date != null)
        {
            (dateLeft, dateBottom, dateRight, dateTop) = MeasureText(page, "Courier", PdfStampLayout.BodyFontSize, date, coverage);
        }
        else
        {
            dateLeft = 0f;
            dateBottom = 0f;
            dateRight = 0f;
            dateTop = 0f;
        }

        PdfStampLayout.StampLayout layout = PdfStampLayout.ComputeLayout(style, labelRight - labelLeft, dateRight - dateLeft, date != null);
        float scale = 1f;
        if (bounds.HasValue)
        {
            FloatRect target = bounds.Value;
            float targetWidth = Math.Abs(target.Right - target.Left);
            float targetHeight = Math.Abs(target.Bottom - target.Top);
            // The smaller ratio keeps the whole stamp inside bounds: a 200 by 60 layout in a 100
            // by 50 target gives min(0.5, 0.83) = 0.5, so the stamp becomes 100 by 30.
            scale = Math.Max(0.1f, Math.Min(targetWidth / layout.Width, targetHeight / layout.Height));
            centerX = (target.Left + target.Right) / 2f;
            centerY = (target.Top + target.Bottom) / 2f;
        }

        // The stroke width and every layout distance are multiplied by the same scale.
        float stroke = metrics.Stroke * scale;
        float halfWidth = layout.Width * scale / 2f;
        float halfHeight = layout.Height * scale / 2f;
        FloatRect box = new FloatRect
        {
            Left = (float)centerX - halfWidth,
            Right = (float)centerX + halfWidth,
            Top = (float)centerY - halfHeight,
            Bottom = (float)centerY + halfHeight,
        };
        float pivotX = (float)centerX;
        float pivotY = (float)centerY;

        nint annotation = NativeApi.FPDFPage_CreateAnnot(page.PageHandle, (int)OperationCode.Code13);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            bool rotated = Math.Abs(angle) > 1e-06;
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(box, angle));
            NativeApi.FPDFAnnot_SetColor(annotation, 0, ink.R, ink.G, ink.B, ink.A);
            if (metrics.Filled)
            {
                NativeApi.FPDFAnnot_SetColor(annotation, 1, ink.R, ink.G, ink.B, ink.A);
            }
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, stroke);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            // Name, SSTY and SDT are what LoadAnnotations uses to recognise the stamp and restore
            // its style and date; Contents keeps the label in its given case.
            SetString(annotation, "Name", name);
            SetString(annotation, "Contents", label);
            // DA carries the scaled label size; at scale 0.5 it reads "/HeBo 9.0 Tf 0 g".
            SetString(annotation, "DA", string.Create(CultureInfo.InvariantCulture, $"/HeBo {18f * scale:F1} Tf 0 g"));
            SetString(annotation, "SSTY", ((int)style).ToString(CultureInfo.InvariantCulture));
            if (date != null)
            {
                SetString(annotation, "SDT", date);
            }

            // The outer frame is inset by half the stroke so the stroke stays inside box.
            FloatRect frame = new FloatRect
            {
                Left = box.Left + stroke / 2f,
                Right = box.Right - stroke / 2f,
                Top = box.Top + stroke / 2f,
                Bottom = box.Bottom - stroke / 2f,
            };
            // Filled styles fill the frame with the ink color, tinted ones with a lightened ink,
            // and others leave it unfilled; a zero stroke draws no outline.
            PdfAnnotationColor? frameFill = metrics.Filled ? ink : metrics.Tinted ? PdfStampLayout.Lighten(ink) : null;
            double cornerRatio = PdfStampLayout.GetCornerRatio(metrics.Corner, frame.Right - frame.Left, frame.Bottom - frame.Top);
            AppendRectanglePath(annotation, frame, stroke > 0f ? ink : null, frameFill, stroke, cornerRatio, angle);

            if (metrics.Inner > 0f)
            {
                // The inner frame sits inside the outer stroke, the scaled gap and half its own
                // line width: stroke 2, gap 3 and inner 1 at scale 1 give an inset of 5.5.
                float innerInset = stroke + metrics.InnerGap * scale + metrics.Inner * scale / 2f;
                FloatRect innerFrame = new FloatRect
                {
                    Left = box.Left + innerInset,
                    Right = box.Right - innerInset,
                    Top = box.Top + innerInset,
                    Bottom = box.Bottom - innerInset,
                };
                double innerCornerRatio = PdfStampLayout.GetCornerRatio(metrics.InnerCorner, innerFrame.Right - innerFrame.Left, innerFrame.Bottom - innerFrame.Top);
                AppendRectanglePath(annotation, innerFrame, metrics.Filled ? white : ink, null, metrics.Inner * scale, innerCornerRatio, angle);
            }

            // Rule coordinates come from the layout, where y grows away from box.Bottom, so MapY
            // subtracts; the rule's Bottom uses RuleY and its Top RuleY + RuleH.
            if (layout.HasRule)
            {
                FloatRect rule = new FloatRect
                {
                    Left = MapX(layout.RuleX),
                    Right = MapX(layout.RuleX + layout.RuleW),
                    Bottom = MapY(layout.RuleY),
                    Top = MapY(layout.RuleY + layout.RuleH),
                };
                AppendRule(annotation, rule, textColor, pivotX, pivotY, angle);
            }

            // The label is centred on its layout cell using its measured glyph bounds: x subtracts
            // half the scaled width and the scaled left offset, y subtracts the scaled midpoint of
            // bottom and top. At scale 1 with left 1, right 101, bottom −0.2 and top 13, x is the
            // centre − 51 and y the centre − 6.4.
            float labelCenterX = MapX(layout.LabelX + layout.LabelW / 2f);
            float labelCenterY = MapY(layout.LabelY + layout.LabelH / 2f);
            AppendText(annotation, page, "Helvetica-Bold", 18f * scale, labelText, textColor,
                labelCenterX - (labelRight - labelLeft) * scale / 2f - labelLeft * scale,
                labelCenterY - (labelTop + labelBottom) * scale / 2f,
                pivotX, pivotY, angle, coverage);

            if (date != null)
            {
                float dateCenterX = MapX(layout.DateX + layout.DateW / 2f);
                float dateCenterY = MapY(layout.DateY + layout.DateH / 2f);
                AppendText(annotation, page, "Courier", PdfStampLayout.BodyFontSize * scale, date, textColor,
                    dateCenterX - (dateRight - dateLeft) * scale / 2f - dateLeft * scale,
                    dateCenterY - (dateTop + dateBottom) * scale / 2f,
                    pivotX, pivotY, angle, coverage);
            }

            // R and URECT are written only for a non-zero angle; URECT is the unrotated box, while
            // Rect already holds its rotated bounds.
            if (rotated)
            {
                CultureInfo culture = CultureInfo.InvariantCulture;
                SetString(annotation, "R", angle.ToString(culture));
                SetString(annotation, "URECT", $"{box.Left.ToString(culture)} {box.Top.ToString(culture)} {box.Right.ToString(culture)} {box.Bottom.ToString(culture)}");
            }

            NativeApi.FPDFPage_GenerateContent(page.PageHandle);
            return NativeApi.FPDFPage_GetAnnotIndex(page.PageHandle, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }

        // Maps layout coordinates into page space: x grows from box.Left and y is measured from
        // box.Bottom toward Top, both multiplied by scale.
        float MapX(float layoutX) => box.Left + layoutX * scale;

        float MapY(float layoutY) => box.Bottom - layoutY * scale;
    }

    /// <summary>
    /// Draws a filled, unstroked rectangle, turning its four corners about the pivot with
    /// RotatePoint when the angle is beyond 1e-6.
    /// </summary>
    private static void AppendRule(nint annotation, FloatRect rectangle, PdfAnnotationColor color, float pivotX, float pivotY, double angle)
    {
        FloatExtent p1 = new FloatExtent { Width = rectangle.Left, Height = rectangle.Bottom };
        FloatExtent p2 = new FloatExtent { Width = rectangle.Right, Height = rectangle.Bottom };
        FloatExtent p3 = new FloatExtent { Width = rectangle.Right, Height = rectangle.Top };
        FloatExtent p4 = new FloatExtent { Width = rectangle.Left, Height = rectangle.Top };
        if (Math.Abs(angle) > 1e-06)
        {
            p1 = RotatePoint(p1, pivotX, pivotY, angle);
            p2 = RotatePoint(p2, pivotX, pivotY, angle);
            p3 = RotatePoint(p3, pivotX, pivotY, angle);
            p4 = RotatePoint(p4, pivotX, pivotY, angle);
        }

        nint path = NativeApi.FPDFPageObj_CreateNewPath(p1.Width, p1.Height);
        if (path == IntPtr.Zero)
        {
            return;
        }

        NativeApi.FPDFPath_LineTo(path, p2.Width, p2.Height);
        NativeApi.FPDFPath_LineTo(path, p3.Width, p3.Height);
        NativeApi.FPDFPath_LineTo(path, p4.Width, p4.Height);
        NativeApi.FPDFPath_Close(path);
        NativeApi.FPDFPageObj_SetFillColor(path, color.R, color.G, color.B, color.A);
        NativeApi.FPDFPath_SetDrawMode(path, 1, false);
        NativeApi.FPDFAnnot_AppendObject(annotation, path);
    }

    /// <summary>
    /// Creates, colors, places and appends one text object; nothing is added when the object cannot
    /// be created.
    /// </summary>
    private static void AppendText(nint annotation, PdfiumPage page, string fontName, float fontSize, string text, PdfAnnotationColor color, double x, double y, float pivotX, float pivotY, double angle, string? coverageText = null)
    {
        nint textObject = CreateTextObject(page, fontName, fontSize, text, out _, coverageText);
        if (textObject == IntPtr.Zero)
        {
            return;
        }

        NativeApi.FPDFPageObj_SetFillColor(textObject, color.R, color.G, color.B, color.A);
        PlaceTextObject(textObject, x, y, pivotX, pivotY, angle);
        NativeApi.FPDFAnnot_AppendObject(annotation, textObject);
    }

    /// <summary>
    /// Measures text by building a temporary text object, reading its bounds and destroying it in
    /// finally. When the object cannot be made or its bounds are unreadable or have no width, it
    /// estimates 0.6 × size per character wide and 0.72 × size tall from a zero origin; "APPROVED"
    /// at 18 would give 86.4 by 12.96.
    /// </summary>
    private static (float Left, float Bottom, float Right, float Top) MeasureText(PdfiumPage page, string fontName, float fontSize, string text, string? coverageText = null)
    {
        nint textObject = CreateTextObject(page, fontName, fontSize, text, out _, coverageText);

        if (textObject == IntPtr.Zero)
        {
            return (0f, 0f, text.Length * fontSize * 0.6f, fontSize * 0.72f);
        }

        try
        {
            if (NativeApi.FPDFPageObj_GetBounds(textObject, out float left, out float bottom, out float right, out float top) && right > left)
            {
                return (left, bottom, right, top);
            }
            return (0f, 0f, text.Length * fontSize * 0.6f, fontSize * 0.72f);
        }
        finally
        {
            NativeApi.FPDFPageObj_Destroy(textObject);
        }
    }

    /// <summary>
    /// Creates a Code1 note at rectangle with the given contents. A color is stored both in native
    /// slot 0 and as SNC R,G,B,A, which LoadAnnotations falls back on when the native color is
    /// absent.
    /// </summary>
    public static int CreateTextAnnotation(nint page, int pageIndex, FloatRect rectangle, string contents, PdfAnnotationColor? color = null)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code1);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            NativeApi.FPDFAnnot_SetRect(annotation, rectangle);
            SetString(annotation, "Contents", contents);
            if (color.HasValue)
            {
                PdfAnnotationColor noteColor = color.Value;
                NativeApi.FPDFAnnot_SetColor(annotation, 0, noteColor.R, noteColor.G, noteColor.B, noteColor.A);
                SetString(annotation, "SNC", $"{noteColor.R},{noteColor.G},{noteColor.B},{noteColor.A}");
            }
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Changes contents and color independently; a null argument leaves that part alone. A new
    /// color first resets the appearance through FPDFAnnot_SetAP with a null stream, then updates
    /// slot 0 and SNC as CreateTextAnnotation writes them.
    /// </summary>
    public static void UpdateTextAndColor(nint page, int index, string? contents, PdfAnnotationColor? color)
    {
        nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);

        if (annotation == IntPtr.Zero)
        {
            return;
        }

        try
        {
            if (contents != null)
            {
                SetString(annotation, "Contents", contents);
            }
            if (color.HasValue)
            {
                PdfAnnotationColor noteColor = color.Value;
                NativeApi.FPDFAnnot_SetAP(annotation, 0, IntPtr.Zero);
                NativeApi.FPDFAnnot_SetColor(annotation, 0, noteColor.R, noteColor.G, noteColor.B, noteColor.A);
                SetString(annotation, "SNC", $"{noteColor.R},{noteColor.G},{noteColor.B},{noteColor.A}");
            }
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Covers an area of the page. Page objects of types 1, 2, 3 and 5 within the area, with one
    /// unit of slack, are removed along with some partly overlapping ones; every annotation whose
    /// Rect overlaps the area is deleted; and a filled rectangle in the given color is inserted
    /// over the area. Returns the result of regenerating the page content.
    /// </summary>
    public static bool ReplaceAnnotationsInArea(nint document, nint page, FloatRect area, PdfAnnotationColor color)
    {
        var objectsToRemove = new List<nint>();
        nint textPage = NativeApi.FPDFText_LoadPage(page);

        try
        {
            int objectCount = NativeApi.FPDFPage_CountObjects(page);
            // All handles and types are gathered before any removal, so removing objects never
            // disturbs the index walk.
            var objects = new List<(nint Handle, int Type)>(objectCount);
            for (int i = 0; i < objectCount; i++)
            {
                nint pageObject = NativeApi.FPDFPage_GetObject(page, i);
                if (pageObject != IntPtr.Zero)
                {
                    objects.Add((pageObject, NativeApi.FPDFPageObj_GetType(pageObject)));
                }
            }

            foreach ((nint pageObject, int type) in objects)
            {
                if (type != 1 && type != 2 && type != 3 && type != 5)
                {
                    continue;
                }

                if (!NativeApi.FPDFPageObj_GetBounds(pageObject, out float left, out float bottom, out float right, out float top))
                {
                    continue;
                }

                // inside allows one unit of slack on each side, while overlaps is a strict
                // intersection test; the area's Top is compared with the object's bottom and its
                // Bottom with the object's top.
                bool inside = left >= area.Left - 1f && right <= area.Right + 1f && bottom >= area.Top - 1f && top <= area.Bottom + 1f;
                bool overlaps = left < area.Right && right > area.Left && bottom < area.Bottom && top > area.Top;

                if (inside)
                {
                    objectsToRemove.Add(pageObject);
                }
                else if (overlaps)
                {
                    // A partly overlapping type 1 object is removed when no text page is
                    // available, or when TextRunBuilder reports FullMatch or Failed; other
                    // outcomes keep it. A partly overlapping type 3 object is removed whole, and
                    // types 2 and 5 are removed only when inside.
                    if (type == 1)
                    {
                        if (textPage == IntPtr.Zero)
                        {
                            objectsToRemove.Add(pageObject);
                            continue;
                        }

                        TextRunBuilder.RunOutcome outcome = TextRunBuilder.CreateTextRuns(document, page, textPage, pageObject, area);
                        if (outcome == TextRunBuilder.RunOutcome.FullMatch || outcome == TextRunBuilder.RunOutcome.Failed)
                        {
                            objectsToRemove.Add(pageObject);
                        }
                    }
                    else if (type == 3)
                    {
                        objectsToRemove.Add(pageObject);
                    }
                }
            }
        }
        finally
        {
            // The text page is closed before any object is removed from the page.
            if (textPage != IntPtr.Zero)
            {
                NativeApi.FPDFText_ClosePage(textPage);
            }
        }

        foreach (nint pageObject in objectsToRemove)
        {
            // An object is destroyed only after the page has released it; a failed removal leaves
            // it alone.
            if (NativeApi.FPDFPage_RemoveObject(page, pageObject))
            {
                NativeApi.FPDFPageObj_Destroy(pageObject);
            }
        }

        int annotationCount = NativeApi.FPDFPage_GetAnnotCount(page);
        var overlapping = new List<int>();
        for (int i = 0; i < annotationCount; i++)
        {
            nint annotation = NativeApi.FPDFPage_GetAnnot(page, i);
            if (annotation == IntPtr.Zero)
            {
                continue;
            }

            try
            {
                if (NativeApi.FPDFAnnot_GetRect(annotation, out FloatRect rect))
                {
                    FloatRect normalized = area.Normalize();
                    if (rect.Left < normalized.Right && rect.Right > normalized.Left && rect.Top < normalized.Bottom && rect.Bottom > normalized.Top)
                    {
                        overlapping.Add(i);
                    }
                }
            }
            finally
            {
                NativeApi.FPDFPage_CloseAnnot(annotation);
            }
        }

        // Indices are gathered first and removed from the highest down, so each removal leaves the
        // smaller indices still pointing at the same annotations.
        for (int i = overlapping.Count - 1; i >= 0; i--)
        {
            NativeApi.FPDFPage_RemoveAnnot(page, overlapping[i]);
        }

        // The cover is built from Left, Top and the area's width and height, filled and not
        // stroked, and inserted after all removals.
        nint cover = NativeApi.FPDFPageObj_CreateNewRect(area.Left, area.Top, area.Right - area.Left, area.Bottom - area.Top);
        if (cover != IntPtr.Zero)
        {
            NativeApi.FPDFPageObj_SetFillColor(cover, color.R, color.G, color.B, color.A);
            NativeApi.FPDFPath_SetDrawMode(cover, 1, false);
            NativeApi.FPDFPage_InsertObject(page, cover);
        }

        return NativeApi.FPDFPage_GenerateContent(page);
    }

    /// <summary>
    /// Returns the stroke color of the first type 2 object that strokes, or whose draw mode cannot
    /// be read; null when no such object yields a color. LoadAnnotations uses it as the fallback
    /// for the main color.
    /// </summary>
    public static PdfAnnotationColor? GetInteriorColor(nint annotation)
    {
        for (int count = NativeApi.FPDFAnnot_GetObjectCount(annotation), i = 0; i < count; i++)
        {
            nint pageObject = NativeApi.FPDFAnnot_GetObject(annotation, i);
            if (pageObject == IntPtr.Zero || NativeApi.FPDFPageObj_GetType(pageObject) != 2) continue;
            if ((!NativeApi.FPDFPath_GetDrawMode(pageObject, out _, out bool stroke) || stroke)
                && NativeApi.FPDFPageObj_GetStrokeColor(pageObject, out uint r, out uint g, out uint b, out uint a))
                return new PdfAnnotationColor((byte)r, (byte)g, (byte)b, (byte)a);
        }
        return null;
    }

    /// <summary>
    /// Returns the fill color of the first type 2 object whose fill mode is non-zero, or whose draw
    /// mode cannot be read; null otherwise. LoadAnnotations uses it as the fallback for the
    /// interior color.
    /// </summary>
    public static PdfAnnotationColor? AnnotationHitTest(nint annotation)
    {
        for (int count = NativeApi.FPDFAnnot_GetObjectCount(annotation), i = 0; i < count; i++)
        {
            nint pageObject = NativeApi.FPDFAnnot_GetObject(annotation, i);
            if (pageObject == IntPtr.Zero || NativeApi.FPDFPageObj_GetType(pageObject) != 2) continue;
            if ((!NativeApi.FPDFPath_GetDrawMode(pageObject, out int fillMode, out _) || fillMode != 0)
                && NativeApi.FPDFPageObj_GetFillColor(pageObject, out uint r, out uint g, out uint b, out uint a))
                return new PdfAnnotationColor((byte)r, (byte)g, (byte)b, (byte)a);
        }
        return null;
    }

    /// <summary>
    /// Returns the stroke width of the first type 2 object whose width can be read, filled or not;
    /// null when none can.
    /// </summary>
    public static float? GetBorderWidth(nint annotation)
    {
        for (int count = NativeApi.FPDFAnnot_GetObjectCount(annotation), i = 0; i < count; i++)
        {
            nint pageObject = NativeApi.FPDFAnnot_GetObject(annotation, i);
            if (pageObject != IntPtr.Zero && NativeApi.FPDFPageObj_GetType(pageObject) == 2 &&
                NativeApi.FPDFPageObj_GetStrokeWidth(pageObject, out float width))
                return width;
        }
        return null;
    }

    /// <summary>
    /// Creates a Code13 line, or a curve through control, which LoadAnnotations reports as Code15
    /// because of its LPTS key. Rect is the padded bounds of the points, rotated when angle is
    /// non-zero; the drawn path and arrowhead turn about that bounds' centre while LPTS and AT keep
    /// the unrotated points.
    /// </summary>
    public static int CreateLineAnnotation(
        nint page,
        int pageIndex,
        FloatExtent start,
        FloatExtent end,
        PdfAnnotationColor? color,
        float width,
        bool endArrow,
        FloatExtent? control = null,
        double angle = 0d)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code13);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            PdfAnnotationColor strokeColor = color ?? new PdfAnnotationColor(0, 0, 0, 255);
            FloatExtent lineEnd = end;
            // For a straight line with an arrow, the shaft is cut short by the head length minus
            // one unit so it ends just inside the head: width 2 gives a head of 10, so the shaft
            // stops 9 units before end. Lines of length 1 or less, and curves, keep their end.
            if (endArrow && !control.HasValue)
            {
                float dx = end.Width - start.Width;
                float dy = end.Height - start.Height;
                float length = MathF.Sqrt(dx * dx + dy * dy);
                if (length > 1f)
                {
                    double headLength = width * 5f;
                    float ux = dx / length;
                    float uy = dy / length;
                    lineEnd = new FloatExtent { Width = end.Width - ux * (float)(headLength - 1d), Height = end.Height - uy * (float)(headLength - 1d) };
                }
            }

            // Bounds use the full end point, not the shortened one.
            FloatRect bounds = GetLineBounds(start, end, control, width, endArrow);
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(bounds, angle));
            NativeApi.FPDFAnnot_SetColor(annotation, 0, strokeColor.R, strokeColor.G, strokeColor.B, strokeColor.A);
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, width);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);

            FloatExtent drawStart = start;
            FloatExtent drawEnd = lineEnd;
            FloatExtent tip = end;
            FloatExtent? drawControl = control;
            // Drawn points turn about the centre of the unrotated bounds, the same centre
            // GetRotatedBounds used for Rect.
            if (Math.Abs(angle) > 1e-06)
            {
                float cx = (bounds.Left + bounds.Right) / 2f;
                float cy = (bounds.Top + bounds.Bottom) / 2f;
                drawStart = RotatePoint(start, cx, cy, angle);
                drawEnd = RotatePoint(lineEnd, cx, cy, angle);
                tip = RotatePoint(end, cx, cy, angle);
                if (control is { } controlPoint)
                {
                    drawControl = RotatePoint(controlPoint, cx, cy, angle);
                }
            }
            AppendLinePath(annotation, drawStart, drawEnd, tip, drawControl, strokeColor, width, endArrow);

            CultureInfo culture = CultureInfo.InvariantCulture;
            // LPTS holds start, optional control and end as invariant numbers separated by spaces,
            // 4 or 6 values, the forms LoadAnnotations accepts.
            string linePoints = control is { } mid
                ? $"{start.Width.ToString(culture)} {start.Height.ToString(culture)} {mid.Width.ToString(culture)} {mid.Height.ToString(culture)} {end.Width.ToString(culture)} {end.Height.ToString(culture)}"
                : $"{start.Width.ToString(culture)} {start.Height.ToString(culture)} {end.Width.ToString(culture)} {end.Height.ToString(culture)}";
            SetString(annotation, "LPTS", linePoints);
            SetString(annotation, "DA", "/Helv 12 Tf 0 g");
            if (endArrow)
            {
                SetString(annotation, "LE", "Arrow");
                // AT stores the unrotated tip, which LoadAnnotations reads back as arrowTip.
                SetString(annotation, "AT", end.Width.ToString(culture) + " " + end.Height.ToString(culture));
            }
            if (Math.Abs(angle) > 1e-06)
            {
                SetString(annotation, "R", angle.ToString(culture));
                SetString(annotation, "URECT", $"{bounds.Left.ToString(culture)} {bounds.Top.ToString(culture)} {bounds.Right.ToString(culture)} {bounds.Bottom.ToString(culture)}");
            }

            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Rotates a point about a centre with x' = cx + dx·cos + dy·sin and y' = cy − dx·sin + dy·cos.
    /// With angle π/2 a point one unit right of the centre moves to one unit below it in y.
    /// </summary>
    private static FloatExtent RotatePoint(FloatExtent point, float centerX, float centerY, double angle)
    {
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);
        float dx = point.Width - centerX;
        float dy = point.Height - centerY;
        return new FloatExtent { Width = (float)(centerX + dx * cos + dy * sin), Height = (float)(centerY - dx * sin + dy * cos) };
    }

    /// <summary>
    /// Bounds of start, end and the control point when given, padded by 4 × width with an arrow or
    /// 0.6 × width without. For width 2 and no arrow, points (10, 10) and (50, 30) give Left 8.8,
    /// Top 8.8, Right 51.2, Bottom 31.2.
    /// </summary>
    private static FloatRect GetLineBounds(FloatExtent start, FloatExtent end, FloatExtent? control, float width, bool endArrow)
    {
        var xs = new List<float> { start.Width, end.Width };
        var ys = new List<float> { start.Height, end.Height };
        if (control is { } controlPoint)
        {
            xs.Add(controlPoint.Width);
            ys.Add(controlPoint.Height);
        }

        float padding = width * (endArrow ? 4f : 0.6f);
        float minX = float.MaxValue;
        float maxX = float.MinValue;
        float minY = float.MaxValue;
        float maxY = float.MinValue;
        for (int i = 0; i < xs.Count; i++)
        {
            if (xs[i] < minX) minX = xs[i];
            if (xs[i] > maxX) maxX = xs[i];
            if (ys[i] < minY) minY = ys[i];
            if (ys[i] > maxY) maxY = ys[i];
        }

        return new FloatRect { Left = minX - padding, Top = minY - padding, Right = maxX + padding, Bottom = maxY + padding };
    }

    /// <summary>
    /// Creates a Code13 rectangle marked with SH R, which LoadAnnotations reports as Code5. Rect
    /// and URECT use rectangle grown by half the width, so the stroke centred on the path drawn on
    /// rectangle fits inside. cornerRadius is handed to AppendRectanglePath as its corner ratio and
    /// stored as CR when positive; R and URECT are written for a non-zero angle.
    /// </summary>
    public static int CreateRectangleAnnotation(
        nint page,
        int pageIndex,
        FloatRect rectangle,
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        float width,
        double cornerRadius = 0d,
        double angle = 0d)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code13);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            float half = width / 2f;
            // Width 4 on Left 10 and Right 110 gives 8 and 112.
            FloatRect inflated = new FloatRect { Left = rectangle.Left - half, Top = rectangle.Top - half, Right = rectangle.Right + half, Bottom = rectangle.Bottom + half };
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(inflated, angle));
            if (strokeColor is { } stroke) NativeApi.FPDFAnnot_SetColor(annotation, 0, stroke.R, stroke.G, stroke.B, stroke.A);
            if (fillColor is { } fill) NativeApi.FPDFAnnot_SetColor(annotation, 1, fill.R, fill.G, fill.B, fill.A);
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, strokeColor.HasValue ? width : 0f);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            AppendRectanglePath(annotation, rectangle, strokeColor, fillColor, width, cornerRadius, angle);
            SetString(annotation, "SH", "R");
            SetString(annotation, "DA", "/Helv 12 Tf 0 g");
            if (cornerRadius > 0d)
            {
                SetString(annotation, "CR", cornerRadius.ToString(CultureInfo.InvariantCulture));
            }
            if (Math.Abs(angle) > 1e-06)
            {
                CultureInfo culture = CultureInfo.InvariantCulture;
                SetString(annotation, "R", angle.ToString(culture));
                SetString(annotation, "URECT", $"{inflated.Left.ToString(culture)} {inflated.Top.ToString(culture)} {inflated.Right.ToString(culture)} {inflated.Bottom.ToString(culture)}");
            }
            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Appends one closed path for rectangle turned by angle about its centre. With a positive
    /// cornerRatio the rounded path is built axis-aligned, then transformed by a matrix equal to
    /// RotatePoint; otherwise the four corners are rotated before drawing. Stroke and fill colors
    /// are set only when given, and the draw mode fills when a fill exists and strokes when a
    /// stroke color exists. Nothing is appended when no path results, including a rounded path
    /// whose radius works out to zero.
    /// </summary>
    private static void AppendRectanglePath(nint annotation, FloatRect rectangle, PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor, float width, double cornerRatio, double angle)
    {
        float cx = (rectangle.Left + rectangle.Right) / 2f;
        float cy = (rectangle.Top + rectangle.Bottom) / 2f;
        nint path;

        if (cornerRatio > 0d)
        {
            path = CreateRoundedRectPath(rectangle, cornerRatio);
            if (path != IntPtr.Zero && Math.Abs(angle) > 1e-06)
            {
                double cos = Math.Cos(angle);
                double sin = Math.Sin(angle);
                NativeApi.FPDFPageObj_Transform(path, cos, -sin, sin, cos, cx - cx * cos - cy * sin, cy + cx * sin - cy * cos);
            }
        }
        else
        {
            FloatExtent p1 = new FloatExtent { Width = rectangle.Left, Height = rectangle.Bottom };
            FloatExtent p2 = new FloatExtent { Width = rectangle.Right, Height = rectangle.Bottom };
            FloatExtent p3 = new FloatExtent { Width = rectangle.Right, Height = rectangle.Top };
            FloatExtent p4 = new FloatExtent { Width = rectangle.Left, Height = rectangle.Top };
            if (Math.Abs(angle) > 1e-06)
            {
                p1 = RotatePoint(p1, cx, cy, angle);
                p2 = RotatePoint(p2, cx, cy, angle);
                p3 = RotatePoint(p3, cx, cy, angle);
                p4 = RotatePoint(p4, cx, cy, angle);
            }

            path = NativeApi.FPDFPageObj_CreateNewPath(p1.Width, p1.Height);
            if (path == IntPtr.Zero)
            {
                return;
            }

            NativeApi.FPDFPath_LineTo(path, p2.Width, p2.Height);
            NativeApi.FPDFPath_LineTo(path, p3.Width, p3.Height);
            NativeApi.FPDFPath_LineTo(path, p4.Width, p4.Height);
            NativeApi.FPDFPath_Close(path);
        }

        if (path == IntPtr.Zero)
        {
            return;
        }

        bool hasStroke = strokeColor.HasValue;
        if (strokeColor is { } stroke)
        {
            NativeApi.FPDFPageObj_SetStrokeColor(path, stroke.R, stroke.G, stroke.B, stroke.A);
        }
        NativeApi.FPDFPageObj_SetStrokeWidth(path, width);
        NativeApi.FPDFPageObj_SetLineCap(path, 0);
        NativeApi.FPDFPageObj_SetLineJoin(path, 0);
        bool hasFill = fillColor.HasValue;
        if (fillColor is { } fill)
        {
            NativeApi.FPDFPageObj_SetFillColor(path, fill.R, fill.G, fill.B, fill.A);
        }
        NativeApi.FPDFPath_SetDrawMode(path, hasFill ? 1 : 0, hasStroke);
        NativeApi.FPDFAnnot_AppendObject(annotation, path);
    }

    public static int CreateEllipseAnnotation(
        nint page,
        int pageIndex,
        FloatRect rectangle,
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        float width,
        double angle = 0d)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code13);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            float half = width / 2f;
            FloatRect inflated = new FloatRect { Left = rectangle.Left - half, Top = rectangle.Top - half, Right = rectangle.Right + half, Bottom = rectangle.Bottom + half };
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(inflated, angle));
            if (strokeColor is { } stroke) NativeApi.FPDFAnnot_SetColor(annotation, 0, stroke.R, stroke.G, stroke.B, stroke.A);
            if (fillColor is { } fill) NativeApi.FPDFAnnot_SetColor(annotation, 1, fill.R, fill.G, fill.B, fill.A);
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, strokeColor.HasValue ? width : 0f);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            AppendEllipsePath(annotation, rectangle, strokeColor, fillColor, width, angle);
            SetString(annotation, "SH", "E");
            SetString(annotation, "DA", "/Helv 12 Tf 0 g");
            if (Math.Abs(angle) > 1e-06)
            {
                CultureInfo culture = CultureInfo.InvariantCulture;
                SetString(annotation, "R", angle.ToString(culture));
                SetString(annotation, "URECT", $"{inflated.Left.ToString(culture)} {inflated.Top.ToString(culture)} {inflated.Right.ToString(culture)} {inflated.Bottom.ToString(culture)}");
            }
            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Draws the ellipse inside rectangle as four cubic Bezier quarters starting at the rightmost
    /// point. Each quarter's control points sit 0.5522848 times the radius from the axis points,
    /// the usual constant for approximating a quarter circle. All twelve points are rotated about
    /// the centre when needed, and stroke and fill follow the same rules as AppendRectanglePath.
    /// </summary>
    private static void AppendEllipsePath(nint annotation, FloatRect rectangle, PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor, float width, double angle)
    {
        float cx = (rectangle.Left + rectangle.Right) / 2f;
        float cy = (rectangle.Top + rectangle.Bottom) / 2f;
        float rx = (rectangle.Right - rectangle.Left) / 2f;
        float ry = (rectangle.Bottom - rectangle.Top) / 2f;
        float kx = rx * 0.5522848f;
        float ky = ry * 0.5522848f;
        FloatExtent[] points =
        {
            new FloatExtent { Width = cx + rx, Height = cy },
            new FloatExtent { Width = cx + rx, Height = cy + ky },
            new FloatExtent { Width = cx + kx, Height = cy + ry },
            new FloatExtent { Width = cx, Height = cy + ry },
            new FloatExtent { Width = cx - kx, Height = cy + ry },
            new FloatExtent { Width = cx - rx, Height = cy + ky },
            new FloatExtent { Width = cx - rx, Height = cy },
            new FloatExtent { Width = cx - rx, Height = cy - ky },
            new FloatExtent { Width = cx - kx, Height = cy - ry },
            new FloatExtent { Width = cx, Height = cy - ry },
            new FloatExtent { Width = cx + kx, Height = cy - ry },
            new FloatExtent { Width = cx + rx, Height = cy - ky },
        };

        if (Math.Abs(angle) > 1e-06)
        {
            for (int i = 0; i < points.Length; i++)
            {
                points[i] = RotatePoint(points[i], cx, cy, angle);
            }
        }

        nint path = NativeApi.FPDFPageObj_CreateNewPath(points[0].Width, points[0].Height);
        if (path == IntPtr.Zero)
        {
            return;
        }

        NativeApi.FPDFPath_BezierTo(path, points[1].Width, points[1].Height, points[2].Width, points[2].Height, points[3].Width, points[3].Height);
        NativeApi.FPDFPath_BezierTo(path, points[4].Width, points[4].Height, points[5].Width, points[5].Height, points[6].Width, points[6].Height);
        NativeApi.FPDFPath_BezierTo(path, points[7].Width, points[7].Height, points[8].Width, points[8].Height, points[9].Width, points[9].Height);
        NativeApi.FPDFPath_BezierTo(path, points[10].Width, points[10].Height, points[11].Width, points[11].Height, points[0].Width, points[0].Height);
        NativeApi.FPDFPath_Close(path);

        if (strokeColor is { } stroke)
        {
            NativeApi.FPDFPageObj_SetStrokeColor(path, stroke.R, stroke.G, stroke.B, stroke.A);
        }
        NativeApi.FPDFPageObj_SetStrokeWidth(path, width);
        NativeApi.FPDFPageObj_SetLineCap(path, 0);
        NativeApi.FPDFPageObj_SetLineJoin(path, 0);
        bool hasFill = fillColor.HasValue;
        bool hasStroke = strokeColor.HasValue;
        if (fillColor is { } fill)
        {
            NativeApi.FPDFPageObj_SetFillColor(path, fill.R, fill.G, fill.B, fill.A);
        }
        NativeApi.FPDFPath_SetDrawMode(path, hasFill ? 1 : 0, hasStroke);
        NativeApi.FPDFAnnot_AppendObject(annotation, path);
    }

    /// <summary>
    /// Creates a Code13 polygon or star, marked with ST P or S so LoadAnnotations reports it as
    /// Code7. For a star, starPoints replaces sides as the vertex count and the path has twice that
    /// many points alternating outer and inner radius. SIDES, VTX, CR when positive, IR for stars,
    /// and R with URECT for a non-zero angle are stored as strings.
    /// </summary>
    public static int CreatePolygonAnnotation(
        nint page,
        int pageIndex,
        FloatRect rectangle,
        PdfAnnotationColor? strokeColor,
        PdfAnnotationColor? fillColor,
        float width,
        int sides,
        double cornerRadius,
        bool starShape = false,
        int starPoints = 5,
        double innerRadiusRatio = 0.5,
        double angle = 0d)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code13);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        int result;
        try
        {
            float half = width / 2f;
            FloatRect inflated = new FloatRect { Left = rectangle.Left - half, Top = rectangle.Top - half, Right = rectangle.Right + half, Bottom = rectangle.Bottom + half };
            NativeApi.FPDFAnnot_SetRect(annotation, GetRotatedBounds(inflated, angle));
            if (strokeColor is { } stroke) NativeApi.FPDFAnnot_SetColor(annotation, 0, stroke.R, stroke.G, stroke.B, stroke.A);
            if (fillColor is { } fill) NativeApi.FPDFAnnot_SetColor(annotation, 1, fill.R, fill.G, fill.B, fill.A);
            NativeApi.FPDFAnnot_SetBorder(annotation, 0f, 0f, strokeColor.HasValue ? width : 0f);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);

            int vertexCount = starShape ? starPoints : sides;
            AppendPolygonPath(annotation, rectangle, strokeColor, fillColor, width, vertexCount, starShape, innerRadiusRatio, angle);
            SetString(annotation, "ST", starShape ? "S" : "P");
            SetString(annotation, "DA", "/Helv 12 Tf 0 g");
            SetString(annotation, "SIDES", vertexCount.ToString(CultureInfo.InvariantCulture));
            // VTX stores the already-rotated vertices flattened as x y pairs, each number with at
            // most three decimals: 12.3456 becomes 12.346 and 50 stays 50.
            SetString(annotation, "VTX", string.Join(' ', Array.ConvertAll(
                ComputePolygonVertices(rectangle, vertexCount, starShape, innerRadiusRatio, angle),
                v => v.ToString("0.###", CultureInfo.InvariantCulture))));
            if (cornerRadius > 0d)
            {
                SetString(annotation, "CR", cornerRadius.ToString(CultureInfo.InvariantCulture));
            }
            if (starShape)
            {
                SetString(annotation, "IR", innerRadiusRatio.ToString(CultureInfo.InvariantCulture));
            }
            if (Math.Abs(angle) > 1e-06)
            {
                SetString(annotation, "R", angle.ToString(CultureInfo.InvariantCulture));
                CultureInfo culture = CultureInfo.InvariantCulture;
                SetString(annotation, "URECT", $"{inflated.Left.ToString(culture)} {inflated.Top.ToString(culture)} {inflated.Right.ToString(culture)} {inflated.Bottom.ToString(culture)}");
            }

            result = NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }

        return result;
    }

    /// <summary>
    /// Draws the shaft from start to end, as a quadratic curve converted to a cubic when a control
    /// point is given. With endArrow, a filled and stroked triangle is added at tip, pointing along
    /// the direction from the control point, or from start, to tip; for a quadratic curve that is
    /// its direction at the end.
    /// </summary>
    private static void AppendLinePath(nint annotation, FloatExtent start, FloatExtent end, FloatExtent tip, FloatExtent? control, PdfAnnotationColor color, float width, bool endArrow)
    {
        nint path = NativeApi.FPDFPageObj_CreateNewPath(start.Width, start.Height);
        if (path == IntPtr.Zero)
        {
            return;
        }

        if (control is { } controlPoint)
        {
            float c1x = start.Width + 2f / 3f * (controlPoint.Width - start.Width);
            float c1y = start.Height + 2f / 3f * (controlPoint.Height - start.Height);
            float c2x = end.Width + 2f / 3f * (controlPoint.Width - end.Width);
            float c2y = end.Height + 2f / 3f * (controlPoint.Height - end.Height);
            NativeApi.FPDFPath_BezierTo(path, c1x, c1y, c2x, c2y, end.Width, end.Height);
        }
        else
        {
            NativeApi.FPDFPath_LineTo(path, end.Width, end.Height);
        }

        NativeApi.FPDFPageObj_SetStrokeColor(path, color.R, color.G, color.B, color.A);
        NativeApi.FPDFPageObj_SetStrokeWidth(path, width);
        NativeApi.FPDFPageObj_SetLineCap(path, 1);
        NativeApi.FPDFPageObj_SetLineJoin(path, 1);
        NativeApi.FPDFPath_SetDrawMode(path, 0, true);
        NativeApi.FPDFAnnot_AppendObject(annotation, path);

        if (!endArrow)
        {
            return;
        }

        FloatExtent from = control.GetValueOrDefault(start);
        float dx = tip.Width - from.Width;
        float dy = tip.Height - from.Height;
        float length = MathF.Sqrt(dx * dx + dy * dy);
        // A tip within 0.001 of its reference point gives no direction, so no head is drawn.
        if (length < 0.001f)
        {
            return;
        }

        float ux = dx / length;
        float uy = dy / length;
        float nx = -uy;
        float ny = ux;
        // The head is 5 × width long and 6 × width across, since headWidth is applied on both
        // sides of the axis; width 2 gives a head 10 long and 12 wide.
        float headLength = width * 5f;
        float headWidth = width * 3f;
        float baseX = tip.Width - ux * headLength;
        float baseY = tip.Height - uy * headLength;

        nint head = NativeApi.FPDFPageObj_CreateNewPath(tip.Width, tip.Height);
        if (head == IntPtr.Zero)
        {
            return;
        }

        NativeApi.FPDFPath_LineTo(head, baseX + nx * headWidth, baseY + ny * headWidth);
        NativeApi.FPDFPath_LineTo(head, baseX - nx * headWidth, baseY - ny * headWidth);
        NativeApi.FPDFPath_Close(head);
        NativeApi.FPDFPageObj_SetFillColor(head, color.R, color.G, color.B, color.A);
        NativeApi.FPDFPageObj_SetStrokeColor(head, color.R, color.G, color.B, color.A);
        NativeApi.FPDFPageObj_SetStrokeWidth(head, width);
        NativeApi.FPDFPageObj_SetLineJoin(head, 1);
        NativeApi.FPDFPath_SetDrawMode(head, 1, true);
        NativeApi.FPDFAnnot_AppendObject(annotation, head);
    }

    /// <summary>
    /// Draws the vertices from ComputePolygonVertices as one closed path; fewer than three
    /// vertices, six numbers, draw nothing.
    /// </summary>
    private static void AppendPolygonPath(nint annotation, FloatRect rectangle, PdfAnnotationColor? strokeColor, PdfAnnotationColor? fillColor, float width, int sides, bool starShape, double innerRadiusRatio, double angle)
    {
        double[] vertices = ComputePolygonVertices(rectangle, sides, starShape, innerRadiusRatio, angle);
        if (vertices.Length < 6)
        {
            return;
        }

        nint path = NativeApi.FPDFPageObj_CreateNewPath((float)vertices[0], (float)vertices[1]);
        if (path == IntPtr.Zero)
        {
            return;
        }

        // Vertices are read as x, y pairs from the second one on, since the first opened the path.
        for (int i = 2; i < vertices.Length; i += 2)
        {
            NativeApi.FPDFPath_LineTo(path, (float)vertices[i], (float)vertices[i + 1]);
        }
        NativeApi.FPDFPath_Close(path);

        bool hasStroke = strokeColor.HasValue;
        if (strokeColor is { } stroke)
        {
            NativeApi.FPDFPageObj_SetStrokeColor(path, stroke.R, stroke.G, stroke.B, stroke.A);
        }
        NativeApi.FPDFPageObj_SetStrokeWidth(path, width);
        NativeApi.FPDFPageObj_SetLineCap(path, 0);
        NativeApi.FPDFPageObj_SetLineJoin(path, 1);
        bool hasFill = fillColor.HasValue;
        if (fillColor is { } fill)
        {
            NativeApi.FPDFPageObj_SetFillColor(path, fill.R, fill.G, fill.B, fill.A);
        }
        NativeApi.FPDFPath_SetDrawMode(path, hasFill ? 1 : 0, hasStroke);
        NativeApi.FPDFAnnot_AppendObject(annotation, path);
    }

    /// <summary>
    /// Axis-aligned bounds of rectangle turned by angle about its centre: the half extents become
    /// w·|cos| + h·|sin| and w·|sin| + h·|cos|. A 100 by 40 box turned π/2 becomes 40 by 100, and
    /// turned π/4 about 99 by 99. Angles within 1e-6 of zero return rectangle unchanged.
    /// </summary>
    private static FloatRect GetRotatedBounds(FloatRect rectangle, double angle)
    {
        if (Math.Abs(angle) < 1e-06)
        {
            return rectangle;
        }

        float cx = (rectangle.Left + rectangle.Right) / 2f;
        float cy = (rectangle.Top + rectangle.Bottom) / 2f;
        float halfWidth = (rectangle.Right - rectangle.Left) / 2f;
        float halfHeight = (rectangle.Bottom - rectangle.Top) / 2f;
        double cos = Math.Abs(Math.Cos(angle));
        double sin = Math.Abs(Math.Sin(angle));
        float extentX = (float)(halfWidth * cos + halfHeight * sin);
        float extentY = (float)(halfWidth * sin + halfHeight * cos);
        return new FloatRect { Left = cx - extentX, Top = cy - extentY, Right = cx + extentX, Bottom = cy + extentY };
    }

    /// <summary>
    /// Collects the point list of each type 2 object that fills or strokes, or whose draw mode
    /// cannot be read. Only segments of type 0 and 2 contribute points, each mapped through the
    /// object's matrix, or the identity when it cannot be read, into page space. Paths with fewer
    /// than three such points are dropped.
    /// </summary>
    private static List<List<(double X, double Y)>> ReadPathPolygons(nint annotation)
    {
        var polygons = new List<List<(double X, double Y)>>();
        for (int count = NativeApi.FPDFAnnot_GetObjectCount(annotation), i = 0; i < count; i++)
        {
            nint pageObject = NativeApi.FPDFAnnot_GetObject(annotation, i);
            if (pageObject == IntPtr.Zero || NativeApi.FPDFPageObj_GetType(pageObject) != 2)
            {
                continue;
            }

            if (NativeApi.FPDFPath_GetDrawMode(pageObject, out int fillMode, out bool stroke) && fillMode == 0 && !stroke)
            {
                continue;
            }

            int segmentCount = NativeApi.FPDFPath_CountSegments(pageObject);
            if (segmentCount <= 0)
            {
                continue;
            }

            if (!NativeApi.FPDFPageObj_GetMatrix(pageObject, out AffineMatrix matrix))
            {
                matrix = AffineMatrix.Identity;
            }

            var points = new List<(double X, double Y)>(segmentCount);
            for (int j = 0; j < segmentCount; j++)
            {
                nint segment = NativeApi.FPDFPath_GetPathSegment(pageObject, j);
                if (segment == IntPtr.Zero)
                {
                    continue;
                }

                int segmentType = NativeApi.FPDFPathSegment_GetType(segment);
                if ((segmentType == 0 || segmentType == 2) && NativeApi.FPDFPathSegment_GetPoint(segment, out float x, out float y))
                {
                    float px = matrix.M11 * x + matrix.M21 * y + matrix.OffsetX;
                    float py = matrix.M12 * x + matrix.M22 * y + matrix.OffsetY;
                    points.Add((px, py));
                }
            }

            if (points.Count >= 3)
            {
                polygons.Add(points);
            }
        }
        return polygons;
    }

    /// <summary>
    /// Drops the last point when it repeats the first within 0.001 on both axes, so a closed
    /// outline counts each vertex once; a new list is returned in that case and the same list
    /// otherwise.
    /// </summary>
    private static List<(double X, double Y)> TrimClosingPoint(List<(double X, double Y)> points)
    {
        if (points.Count > 1)
        {
            (double X, double Y) first = points[0];
            (double X, double Y) last = points[points.Count - 1];
            if (Math.Abs(first.X - last.X) < 0.001 && Math.Abs(first.Y - last.Y) < 0.001)
            {
                points = points.GetRange(0, points.Count - 1);
            }
        }
        return points;
    }

    /// <summary>
    /// Recovers the rotation of a polygon or star drawn by AppendPolygonPath. It takes the first
    /// path whose trimmed point count equals sides, or twice sides for a star, averages every
    /// point, or every other point (the outer ones) for a star, to get the centre, and measures the
    /// first point's angle. ComputePolygonVertices places that point at π/2 from the centre before
    /// rotation, so the rotation is π/2 minus that angle; a pentagon turned 0.3 gives 0.3.
    /// </summary>
    private static double? DetectPolygonRotation(nint annotation, int sides, bool starShape)
    {
        if (sides < 3)
        {
            return null;
        }

        int expected = starShape ? sides * 2 : sides;
        List<(double X, double Y)>? outline = null;
        foreach (List<(double X, double Y)> polygon in ReadPathPolygons(annotation))
        {
            List<(double X, double Y)> trimmed = TrimClosingPoint(polygon);
            if (trimmed.Count == expected)
            {
                outline = trimmed;
                break;
            }
        }

        if (outline == null)
        {
            return null;
        }

        int step = starShape ? 2 : 1;
        double centerX = 0d;
        double centerY = 0d;
        int used = 0;
        for (int i = 0; i < outline.Count; i += step)
        {
            centerX += outline[i].X;
            centerY += outline[i].Y;
            used++;
        }

        // Fewer than three averaged points cannot fix a centre.
        if (used < 3)
        {
            return null;
        }

        centerX /= used;
        centerY /= used;
        (double X, double Y) first = outline[0];
        double firstAngle = Math.Atan2(first.Y - centerY, first.X - centerX);
        double rotation = Math.PI / 2 - firstAngle;
        double period = 2 * Math.PI / sides;
        // Subtracting the nearest whole period leaves the result within half a period of zero,
        // since turning a regular shape by one period gives the same outline.
        rotation -= period * Math.Round(rotation / period);
        return rotation;
    }

    /// <summary>
    /// Recovers a rectangle's rotation from the first four-point outline: it finds the longest edge
    /// and returns the negated angle of its direction, reduced modulo a half turn, or a quarter
    /// turn for a square, since those turns map the outline onto itself.
    /// </summary>
    private static double? DetectRectangleRotation(nint annotation, bool isSquare)
    {
        List<(double X, double Y)>? outline = null;
        foreach (List<(double X, double Y)> polygon in ReadPathPolygons(annotation))
        {
            List<(double X, double Y)> trimmed = TrimClosingPoint(polygon);
            if (trimmed.Count == 4)
            {
                outline = trimmed;
                break;
            }
        }

        if (outline == null)
        {
            return null;
        }

        double longest = -1d;
        int longestIndex = 0;
        for (int i = 0; i < 4; i++)
        {
            (double X, double Y) a = outline[i];
            (double X, double Y) b = outline[(i + 1) % 4];
            double dx = b.X - a.X;
            double dy = b.Y - a.Y;
            double lengthSquared = dx * dx + dy * dy;
            if (lengthSquared > longest)
            {
                longest = lengthSquared;
                longestIndex = i;
            }
        }

        (double X, double Y) edgeStart = outline[longestIndex];
        (double X, double Y) edgeEnd = outline[(longestIndex + 1) % 4];
        // A horizontal edge turned by θ with RotatePoint has direction −θ, so the negated angle is
        // θ.
        double rotation = -Math.Atan2(edgeEnd.Y - edgeStart.Y, edgeEnd.X - edgeStart.X);
        double period = isSquare ? Math.PI / 2 : Math.PI;
        rotation -= period * Math.Round(rotation / period);
        return rotation;
    }

    /// <summary>
    /// Inverts GetRotatedBounds from sizes alone: its bounds satisfy W + H = (w + h)(cos + sin) and
    /// W − H = (w − h)(cos − sin), solved here for cos and sin. For a square the second equation
    /// says nothing, so cos − sin is taken as √(2 − (cos + sin)²), picking an angle between 0 and
    /// π/4. Both are clamped to [0, 1], so the result lies in [0, π/2]. A 100 by 40 box with 99 by
    /// 99 bounds gives sum 1.414, difference 0, and π/4.
    /// </summary>
    private static double EstimateRotation(float width, float height, float boundsWidth, float boundsHeight)
    {
        double cos, sin;
        if (Math.Abs(width - height) > 0.001)
        {
            double sum = (double)(boundsWidth + boundsHeight) / (width + height);
            double difference = (double)(boundsWidth - boundsHeight) / (width - height);
            cos = (sum + difference) / 2d;
            sin = (sum - difference) / 2d;
        }
        else
        {
            double sum = (double)(boundsWidth + boundsHeight) / (width + height);
            double root = Math.Sqrt(Math.Max(0d, 2d - sum * sum));
            cos = (sum + root) / 2d;
            sin = (sum - root) / 2d;
        }

        cos = Math.Clamp(cos, 0d, 1d);
        sin = Math.Clamp(sin, 0d, 1d);
        return Math.Atan2(sin, cos);
    }

    /// <summary>
    /// Returns the vertices as a flat x, y array. The first vertex is at the centre of rectangle's
    /// Bottom edge, since y subtracts the sine of −π/2; the rest step evenly, and stars alternate
    /// outer and inner radii at half the step. Each point is then turned about the centre with
    /// RotatePoint's formula. A 0..100 square with four sides gives (50, 100), (100, 50), (50, 0),
    /// (0, 50).
    /// </summary>
    internal static double[] ComputePolygonVertices(FloatRect rectangle, int sides, bool starShape, double innerRadiusRatio, double angle = 0d)
    {
        double cx = (rectangle.Left + rectangle.Right) / 2d;
        double cy = (rectangle.Top + rectangle.Bottom) / 2d;
        double rx = (rectangle.Right - rectangle.Left) / 2d;
        double ry = (rectangle.Bottom - rectangle.Top) / 2d;
        int count = starShape ? sides * 2 : sides;
        double[] vertices = new double[count * 2];
        double cos = Math.Cos(angle);
        double sin = Math.Sin(angle);

        for (int i = 0; i < count; i++)
        {
            double theta;
            double radiusX;
            double radiusY;
            if (starShape)
            {
                theta = -Math.PI / 2 + i * Math.PI / sides;
                if (i % 2 == 0)
                {
                    radiusX = rx;
                    radiusY = ry;
                }
                else
                {
                    radiusX = rx * innerRadiusRatio;
                    radiusY = ry * innerRadiusRatio;
                }
            }
            else
            {
                theta = -Math.PI / 2 + i * 2d * Math.PI / sides;
                radiusX = rx;
                radiusY = ry;
            }

            double x = cx + radiusX * Math.Cos(theta);
            double y = cy - radiusY * Math.Sin(theta);
            double dx = x - cx;
            double dy = y - cy;
            vertices[i * 2] = cx + dx * cos + dy * sin;
            vertices[i * 2 + 1] = cy - dx * sin + dy * cos;
        }

        return vertices;
    }

    /// <summary>
    /// Creates a Code2 annotation at rectangle with its URI set; a null uri is written as an empty
    /// string.
    /// </summary>
    public static int CreateCommentAnnotation(nint page, int pageIndex, FloatRect rectangle, string? uri)
    {
        nint annotation = NativeApi.FPDFPage_CreateAnnot(page, (int)OperationCode.Code2);

        if (annotation == IntPtr.Zero)
        {
            return -1;
        }

        try
        {
            NativeApi.FPDFAnnot_SetRect(annotation, rectangle);
            NativeApi.FPDFAnnot_SetURI(annotation, uri ?? string.Empty);
            NativeApi.FPDFAnnot_SetFlags(annotation, 4);
            return NativeApi.FPDFPage_GetAnnotIndex(page, annotation);
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    /// <summary>
    /// Updates Rect and the URI when given and returns false at the first failed write, so a Rect
    /// failure skips the URI; true when nothing failed, including when both arguments are null.
    /// </summary>
    public static bool TryUpdateAnnotation(nint page, int index, FloatRect? rectangle, string? uri)
    {
        nint annotation = NativeApi.FPDFPage_GetAnnot(page, index);

        if (annotation == IntPtr.Zero)
        {
            return false;
        }

        try
        {
            if (rectangle.HasValue && !NativeApi.FPDFAnnot_SetRect(annotation, rectangle.Value))
            {
                return false;
            }
            if (uri != null && !NativeApi.FPDFAnnot_SetURI(annotation, uri))
            {
                return false;
            }
            return true;
        }
        finally
        {
            NativeApi.FPDFPage_CloseAnnot(annotation);
        }
    }

    public static bool DeleteAnnotation(nint page, int index)
    {
        return NativeApi.FPDFPage_RemoveAnnot(page, index);
    }

    /// <summary>
    /// Builds a closed rounded-rectangle path with radius cornerRatio × half the shorter side,
    /// capped at that half side, and returns IntPtr.Zero when the radius is not positive. Each
    /// corner is a cubic Bezier with control offset 0.5522848 × radius. A 100 by 40 rectangle with
    /// ratio 0.5 gives radius 10 and an offset of about 5.52.
    /// </summary>
    private static nint CreateRoundedRectPath(FloatRect rectangle, double cornerRatio)
    {
        float width = Math.Abs(rectangle.Right - rectangle.Left);
        float height = Math.Abs(rectangle.Bottom - rectangle.Top);
        double maxRadius = Math.Min(width, height) / 2d;
        float radius = (float)(cornerRatio * maxRadius);
        if (radius <= 0f)
        {
            return IntPtr.Zero;
        }
        if (radius > maxRadius)
        {
            radius = (float)maxRadius;
        }

        float k = radius * 0.5522848f;
        float x0 = rectangle.Left;
        float x1 = rectangle.Right;
        float y1 = rectangle.Bottom;
        float y0 = rectangle.Top;

        nint path = NativeApi.FPDFPageObj_CreateNewPath(x0, y1 - radius);
        if (path == IntPtr.Zero)
        {
            return IntPtr.Zero;
        }

        NativeApi.FPDFPath_BezierTo(path, x0, y1 - radius + k, x0 + radius - k, y1, x0 + radius, y1);
        NativeApi.FPDFPath_LineTo(path, x1 - radius, y1);
        NativeApi.FPDFPath_BezierTo(path, x1 - radius + k, y1, x1, y1 - radius + k, x1, y1 - radius);
        NativeApi.FPDFPath_LineTo(path, x1, y0 + radius);
        NativeApi.FPDFPath_BezierTo(path, x1, y0 + radius - k, x1 - radius + k, y0, x1 - radius, y0);
        NativeApi.FPDFPath_LineTo(path, x0 + radius, y0);
        NativeApi.FPDFPath_BezierTo(path, x0 + radius - k, y0, x0, y0 + radius - k, x0, y0 + radius);
        NativeApi.FPDFPath_Close(path);
        return path;
    }

    /// <summary>
    /// Bounds over all four corners of every quad. With no quads the result keeps Left and Top at
    /// float.MaxValue and Right and Bottom at float.MinValue.
    /// </summary>
    internal static FloatRect GetQuadsBounds(IReadOnlyList<FloatQuad> quads)
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        foreach (FloatQuad quad in quads)
        {
            minX = Math.Min(minX, Math.Min(Math.Min(quad.X1, quad.X2), Math.Min(quad.X3, quad.X4)));
            maxX = Math.Max(maxX, Math.Max(Math.Max(quad.X1, quad.X2), Math.Max(quad.X3, quad.X4)));
            minY = Math.Min(minY, Math.Min(Math.Min(quad.Y1, quad.Y2), Math.Min(quad.Y3, quad.Y4)));
            maxY = Math.Max(maxY, Math.Max(Math.Max(quad.Y1, quad.Y2), Math.Max(quad.Y3, quad.Y4)));
        }
        return new FloatRect { Left = minX, Top = minY, Right = maxX, Bottom = maxY };
    }

    /// <summary>
    /// Bounds over every point of every stroke, before any padding for line width. With no points
    /// the result keeps Left and Top at float.MaxValue and Right and Bottom at float.MinValue.
    /// </summary>
    private static FloatRect GetInkBounds(IReadOnlyList<IReadOnlyList<FloatExtent>> strokes)
    {
        float minX = float.MaxValue;
        float minY = float.MaxValue;
        float maxX = float.MinValue;
        float maxY = float.MinValue;
        foreach (IReadOnlyList<FloatExtent> stroke in strokes)
        {
            foreach (FloatExtent point in stroke)
            {
                minX = Math.Min(minX, point.Width);
                maxX = Math.Max(maxX, point.Width);
                minY = Math.Min(minY, point.Height);
                maxY = Math.Max(maxY, point.Height);
            }
        }
        return new FloatRect { Left = minX, Top = minY, Right = maxX, Bottom = maxY };
    }
}
