/*
 * Decides how the characters of one native text object relate to a selection region and, when only
 * part of it lies inside, rebuilds the outside part as new native edit-text objects.
 * CreateTextRuns reads the glyphs through EnumerateCharacters and marks each one as inside or
 * outside the region. It returns early when none or all of them overlap; otherwise it groups the
 * non-overlapping glyphs into runs. FlushRun turns each run into an object through CreateText,
 * using font, size, colour and stroke values read once from the source. RunState carries the open
 * run, those values and every created handle between the two methods. Any creation failure drops
 * all handles through Cleanup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

internal static class TextRunBuilder
{
    /// <summary>
    /// Margin applied to each region comparison in CreateTextRuns.
    /// </summary>
    private const float OverlapTolerance = 0.1f;

    private const int DefaultRenderMode = 0;
    private const int StrokeRenderMode = 1;
    private const int FillThenStrokeRenderMode = 2;
    private const int StrokeClipRenderMode = 5;
    private const int FillThenStrokeClipRenderMode = 6;

    public static RunOutcome CreateTextRuns(
        IntPtr document,
        IntPtr page,
        IntPtr pdfDocument,
        IntPtr pdfPage,
        FloatRect region)
    {
        RunState context = new RunState { document = document };
        // Glyphs are counted on pdfDocument and kept only when their target is pdfPage; an empty
        // list, including one emptied by an invalid code point, ends as Failed.
        var spans = EnumerateCharacters(pdfDocument, pdfPage);
        if (spans.Count == 0) return RunOutcome.Failed;
        bool[] overlaps = new bool[spans.Count];
        int overlapCount = 0;
        for (int i = 0; i < spans.Count; ++i)
        {
            var span = spans[i];
            // A glyph counts as overlapping only when all four comparisons hold, each tightened by
            // OverlapTolerance.
            overlaps[i] = span.Left < region.Right - OverlapTolerance &&
                span.Top > region.Left + OverlapTolerance &&
                span.Right < region.Bottom - OverlapTolerance &&
                span.Bottom > region.Top + OverlapTolerance;
            if (overlaps[i]) ++overlapCount;
        }

        // None or all overlapping returns before any font or colour state is read, so no object is
        // created.
        if (overlapCount == 0) return RunOutcome.NoMatch;
        if (overlapCount == spans.Count) return RunOutcome.FullMatch;

        // Font, size, render mode, fill, stroke and stroke width are read once and reused for
        // every run; a missing font or a non-positive size fails before any object exists.
        context.font = NativeApi.FZFontHandle(pdfPage);
        if (context.font == IntPtr.Zero ||
            !NativeApi.TryGetCharFontSize(pdfPage, out context.fontSize) ||
            context.fontSize <= 0f)
            return RunOutcome.Failed;
        context.renderMode = NativeApi.FZRenderMode(pdfPage);
        context.hasFill = NativeApi.TryGetActualFill(pdfPage,
            out context.FillR, out context.FillG, out context.FillB, out context.FillA);
        context.hasStroke = NativeApi.TryGetActualStroke(pdfPage,
            out context.StrokeR, out context.StrokeG, out context.StrokeB, out context.StrokeA);
        context.hasStrokeWidth = NativeApi.TryGetActualStrokeWidth(pdfPage, out context.strokeWidth);
        context.created = [];
        context.run = new StringBuilder();
        context.runStart = null;
        // int.MinValue makes the first glyph fail the consecutiveness check, which only flushes
        // the still-empty run.
        var previousOriginalIndex = int.MinValue;

        for (int i = 0; i < spans.Count; ++i)
        {
            var span = spans[i];
            // A glyph with empty text, i.e. char code 0, counts as whitespace.
            bool whitespace = span.Text.Length == 0 || char.IsWhiteSpace(span.Text[0]);
            // The open run closes at an overlapping glyph, at whitespace, at a gap in original
            // indexes (3, 4 then 6), when the height differs from the run's first glyph by more
            // than 0.5, or when the rotation differs.
            bool flush = overlaps[i] || whitespace ||
                span.Index != previousOriginalIndex + 1 ||
                (context.runStart is { } runFirst &&
                    (Math.Abs(runFirst.Height - span.Height) > .5 || !HasSameRotation(runFirst.Bounds, span.Bounds)));
            previousOriginalIndex = span.Index;
            // Flushing before appending means the glyph that triggered the flush starts the next
            // run; a failed flush drops every text created so far.
            if (flush && !FlushRun(ref context)) return Cleanup(context.created);

            // Overlapping and whitespace glyphs are never appended, so they only separate runs and
            // are absent from the rebuilt text.
            if (!overlaps[i] && !whitespace)
            context.runStart ??= span;
            if (!overlaps[i] && !whitespace)
                context.run.Append(span.Text);
        }

        // Emits the final open run.
        if (!FlushRun(ref context)) return Cleanup(context.created);
        foreach (var text in context.created)
            NativeApi.DeleteEditText(page, text);
        return RunOutcome.FullMatch;
    }

    private static bool FlushRun(ref RunState context)
    {
        // An empty run is not an error: state is reset and true returned, so repeated flushes are
        // harmless.
        if (context.runStart is not { } first || context.run.Length == 0)
        {
            context.run.Clear();
            context.runStart = null;
            return true;
        }

        IntPtr text = CreateText(
            context.document,
            context.font,
            context.fontSize,
            first,
            context.run.ToString(),
            context.renderMode,
            context.hasFill,
            context.FillR, context.FillG, context.FillB, context.FillA,
            context.hasStroke,
            context.StrokeR, context.StrokeG, context.StrokeB, context.StrokeA,
            context.hasStrokeWidth,
            context.strokeWidth);
        // The run is reset before the result is checked, so the state is clean even on failure.
        context.run.Clear();
        context.runStart = null;
        if (text == IntPtr.Zero) return false;
        context.created.Add(text);
        return true;
    }

    /// <summary>
    /// Drops every handle created so far with FZDropEditText and always reports Failed.
    /// </summary>
    private static RunOutcome Cleanup(List<IntPtr> created)
    {
        foreach (var text in created)
            NativeApi.FZDropEditText(text);
        return RunOutcome.Failed;
    }

    private static bool HasSameRotation(AffineMatrix a, AffineMatrix b)
    {
        // Only the linear part M11..M22 is compared, within 0.0001; offsets are ignored, so glyphs
        // at different positions can share a run.
        return Math.Abs(a.M11 - b.M11) < 0.0001 &&
               Math.Abs(a.M12 - b.M12) < 0.0001 &&
               Math.Abs(a.M21 - b.M21) < 0.0001 &&
               Math.Abs(a.M22 - b.M22) < 0.0001;
    }

    private readonly struct GlyphInfo
    {
        public GlyphInfo(
            int index,
            string text,
            double left,
            double top,
            double right,
            double bottom,
            double width,
            double height,
            AffineMatrix bounds)
        {
            Index = index;
            Text = text;
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
            Width = width;
            Height = height;
            Bounds = bounds;
        }

        public int Index { get; }
        public string Text { get; }
        public double Left { get; }
        public double Top { get; }
        public double Right { get; }
        public double Bottom { get; }
        public double Width { get; }
        public double Height { get; }
        public AffineMatrix Bounds { get; }
    }

    private static List<GlyphInfo> EnumerateCharacters(IntPtr page, IntPtr target)
    {
        var result = new List<GlyphInfo>();
        int count = NativeApi.TextEdit_CharacterCount(page);
        for (int i = 0; i < count; ++i)
        {
            // Characters with another target are skipped, and so are those whose bounds, size or
            // direction can't be read, without failing the whole list.
            if (NativeApi.TextEdit_CharacterTarget(page, i) != target) continue;
            if (!NativeApi.TextEdit_Bounds(page, i, out double x0, out double y0, out double x1, out double y1) ||
                !NativeApi.TextEdit_Size(page, i, out double width, out double height) ||
                !NativeApi.TextEdit_Direction(page, i, out AffineMatrix direction)) continue;
            uint charCode = NativeApi.TextEdit_CharacterCode(page, i);
            string text;
            try
            {
                // Code 0 becomes empty text; a surrogate or a value beyond U+10FFFF makes
                // ConvertFromUtf32 throw, and then the whole list is discarded.
                text = charCode == 0 ? string.Empty : char.ConvertFromUtf32((int)charCode);
            }
            catch (ArgumentOutOfRangeException)
            {
                return new List<GlyphInfo>();
            }
            // Index keeps the character's position in the full native list, which CreateTextRuns
            // uses to detect gaps.
            result.Add(new GlyphInfo(i, text, x0, y0, x1, y1, width, height, direction));
        }
        return result;
    }

    /// <summary>
    /// Mutable state passed by ref between CreateTextRuns and FlushRun: the open run's first glyph
    /// and text, the style values read once, and every handle created so far, kept for cleanup.
    /// </summary>
    [StructLayout(LayoutKind.Auto)]
    private struct RunState
    {
        public GlyphInfo? runStart;
        public StringBuilder run;
        public IntPtr document;
        public IntPtr font;
        public float fontSize;
        public int renderMode;
        public bool hasFill;
        public uint FillR, FillG, FillB, FillA;
        public bool hasStroke;
        public uint StrokeR, StrokeG, StrokeB, StrokeA;
        public bool hasStrokeWidth;
        public float strokeWidth;
        public List<IntPtr> created;
    }

    /// <summary>
    /// NoMatch when no glyph overlaps, FullMatch when all overlap or the rebuild succeeds, Failed
    /// otherwise.
    /// </summary>
    internal enum RunOutcome
    {
        NoMatch = 0,
        FullMatch = 1,
        Failed = 2
    }

    private static IntPtr CreateText(
        IntPtr document,
        IntPtr font,
        float size,
        GlyphInfo first,
        string character,
        int renderMode,
        bool hasFill,
        uint fr, uint fg, uint fb, uint fa,
        bool hasStroke,
        uint sr, uint sg, uint sb, uint sa,
        bool hasStrokeWidth,
        float strokeWidth)
    {
        // Every failure after creation drops the new handle, so the caller gets either a fully
        // configured object or zero.
        IntPtr created = NativeApi.FZCreateEditText(document, font, size);
        if (created == IntPtr.Zero) return IntPtr.Zero;

        if (!SetEditUTF16(created, character))
        {
            NativeApi.FZDropEditText(created);
            return IntPtr.Zero;
        }

        // The linear part comes from the run's first glyph, and the offsets are filled from that
        // glyph's Width and Height.
        var matrix = new AffineMatrix
        {
            M11 = first.Bounds.M11,
            M12 = first.Bounds.M12,
            M21 = first.Bounds.M21,
            M22 = first.Bounds.M22,
            OffsetX = (float)first.Width,
            OffsetY = (float)first.Height,
        };
        if (!NativeApi.FZSetEditTextMatrix(created, ref matrix))
        {
            NativeApi.FZDropEditText(created);
            return IntPtr.Zero;
        }

        if (hasFill) NativeApi.FZSetEditTextFill(created, fr, fg, fb, fa);
        if (hasStroke) NativeApi.FZSetEditTextStroke(created, sr, sg, sb, sa);
        // Fill and stroke colours are applied whenever they were read; stroke thickness only for
        // modes 1, 2, 5 and 6, and only when a width was read.
        if ((renderMode == StrokeRenderMode ||
             renderMode == FillThenStrokeRenderMode ||
             renderMode == StrokeClipRenderMode ||
             renderMode == FillThenStrokeClipRenderMode) && hasStrokeWidth)
            NativeApi.FZSetEditTextStrokeThickness(created, strokeWidth);
        // Any non-negative mode is passed on, 0 included.
        if (renderMode >= 0)
            NativeApi.FZSetEditTextRenderMode(created, renderMode);
        return created;
    }

    private static bool SetEditUTF16(IntPtr text, string value)
    {
        // Encoding.Unicode is UTF-16 little-endian, and the appended \0 becomes a two-byte
        // terminator.
        var bytes = Encoding.Unicode.GetBytes(value + "\0");
        IntPtr native = NativeMemory.AllocCopy(bytes);
        // The native copy is freed in finally, whether the call returns or throws.
        try { return NativeApi.FZSetEditTextUTF16(text, native); }
        finally { NativeMemory.Free(native); }
    }
}
