/*
 * Turns one laid-out page slice, plus optional header and footer flows, into the text of a PDF
 * content stream. BuildPageContent first copies the section's page height, margins, content top
 * and content width into fields that MapX and MapY read, so every drawing helper depends on it
 * having run for the current page. Body anchors, lines, kept lines and list markers are drawn
 * inside one clipped q/Q block, and footnote bands, header and footer each get their own clip
 * afterwards. Fonts, alpha levels and images go to the three registries, which return the resource
 * names the stream refers to. Layout values are CSS pixels with y growing downward, and MapX and
 * MapY turn them into bottom-origin points.
 */
using System;
using System.Globalization;
using System.Text;
using Avalonia;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

/// <summary>Emits PDF page content-stream drawing instructions for a laid-out page slice.</summary>
internal sealed class ResourceWriter
{
    /// <summary>Conversion factor from CSS pixels (1/96 in) to PDF points (1/72 in).</summary>
    private const double PointsPerPixel = 0.75;

    /// <summary>
    /// The three registries collect every font, alpha state and image this writer draws with; the
    /// stream itself only carries the names they return.
    /// </summary>
    private readonly FontEmbeddingRegistry _fonts;
    private readonly ExtGStateRegistry _graphicsStates;
    private readonly XObjectRegistry _images;
    /// <summary>
    /// Per-page geometry, overwritten by each BuildPageContent call; of the padding only Left is
    /// read, by MapX.
    /// </summary>
    private double _contentTopPixels;
    private Avalonia.Thickness _pagePaddingPixels;
    private double _pageHeightPixels;
    private double _contentWidthPixels;

    /// <summary>Initializes a <see cref="ResourceWriter"/>.</summary>
    public ResourceWriter(FontEmbeddingRegistry fonts, ExtGStateRegistry graphicsStates, XObjectRegistry images)
    {
        _fonts = fonts;
        _graphicsStates = graphicsStates;
        _images = images;
    }

    /// <summary>Writes one page's content stream.</summary>
    public string BuildPageContent(PageSlice page, ContentFlow? header = null, ContentFlow? footer = null)
    {
        // These fields must be set before any drawing call below, because every coordinate passes
        // through MapX and MapY.
        var section = page.Section;
        _pageHeightPixels = section.PageSize.Height;
        _pagePaddingPixels = section.Margins;
        _contentTopPixels = page.ContentTop;
        _contentWidthPixels = section.ContentWidth;

        var sb = new StringBuilder(1024);
        // This q is matched by the Q after the markers, which ends the clip so the footnote,
        // header and footer blocks drawn later are not cut by it.
        sb.Append("q\n");

        // Clip the body copy to its page flow so continuation pages show only their slice.
        WriteRect(sb, new Rect(0, page.Top, _contentWidthPixels, page.ReservedHeight - page.Top), page.Top);
        // W makes the path just built the clip and n ends the path without painting it.
        sb.Append("W n\n");

        // Anchor rectangles are filled before any body text so the lines paint on top of them.
        foreach (var shape in page.Anchors)
        {
            // A translucent colour pushes a q and a gs; disposing the scope in finally writes the
            // Q that balances it, even if WriteRect throws.
            var fill = SetFillColor(sb, shape.Argb);
            try
            {
                WriteRect(sb, shape.Rect, page.Top);
                sb.Append("f\n");
            }
            finally { fill.Dispose(); }
        }

        // Body lines, kept lines and markers share the page.Top offset, so flow y page.Top lands
        // on the content top.
        foreach (var line in page.Lines)
            WriteTextLine(sb, line, page.Top);
        foreach (var line in page.KeptLines)
            WriteTextLine(sb, line, page.Top);
        foreach (var marker in page.Decorations)
            WriteListMarker(sb, marker, page.Top);

        sb.Append("Q\n");

        // Footnote bands, header and footer are not clipped by the page flow clip.
        WriteFootnoteBands(sb, page);
        WriteMarginFlow(sb, page, header, isHeader: true);
        WriteMarginFlow(sb, page, footer, isHeader: false);

        return sb.ToString();
    }

    /// <summary>
    /// Places a header flow so its y 0 is bandDistance below the page's top edge, and a footer flow
    /// so its bottom is bandDistance above the page's bottom edge. With offsetY = −flowTop, MapY
    /// yields pageHeight − contentTop − flowY − flowTop; for a header that is pageHeight −
    /// bandDistance − flowY, and for a footer it is bandDistance + flow.PageHeight − flowY.
    /// </summary>
    private void WriteMarginFlow(StringBuilder sb, PageSlice page, ContentFlow? flow, bool isHeader)
    {
        // Only Lines and Boxes are checked, so a flow holding nothing but pending lines or markers
        // is skipped as well.
        if (flow is null || (flow.Lines.Count == 0 && flow.Boxes.Count == 0))
            return;

        var bandDistance = page.BandDistance;
        var pageHeight = page.Section.PageSize.Height;
        // For a header the clip spans from the page's top edge down to the content top: rect y
        // −ContentTop with offset 0 maps to the page top, and its bottom at y 0 maps to the
        // content top. For a footer it starts at y page.Height and runs ContentBottom pixels
        // downward.
        var clipTop = isHeader ? -page.ContentTop : page.Height;
        var clipHeight = isHeader ? page.ContentTop : page.ContentBottom;
        var flowTop = isHeader
            ? bandDistance - page.ContentTop
            : pageHeight - bandDistance - flow.PageHeight - page.ContentTop;

        sb.Append("q\n");
        // The clip is as wide as the content and starts at the left margin, so margin flows are
        // cut at the same side edges as the body.
        WriteRect(sb, new Rect(0, clipTop, _contentWidthPixels, clipHeight), 0);
        sb.Append("W n\n");

        var offsetY = -flowTop;

        foreach (var box in flow.Boxes)
        {
            var fill = SetFillColor(sb, box.Argb);
            try { WriteRect(sb, box.Rect, offsetY); sb.Append("f\n"); }
            finally { fill.Dispose(); }
        }

        foreach (var line in flow.Lines)
            WriteTextLine(sb, line, offsetY);
        foreach (var line in flow.PendingLines)
            WriteTextLine(sb, line, offsetY);
        foreach (var marker in flow.Markers)
            WriteListMarker(sb, marker, offsetY);

        sb.Append("Q\n");
    }

    /// <summary>
    /// Draws footnote bands under a gray separator, clipped to the page's content box, stacking the
    /// bands downward in the order given; each band's own coordinates start at 0.
    /// </summary>
    private void WriteFootnoteBands(StringBuilder sb, PageSlice page)
    {
        if (page.Bands.Count == 0)
            return;

        sb.Append("q\n");
        // Same mapping as the body clip: the top lands on the content top and the box is
        // page.Height pixels tall.
        WriteRect(sb, new Rect(0, page.Top, _contentWidthPixels, page.Height), page.Top);
        sb.Append("W n\n");

        // A short gray separator rule sits above the bands.
        var separatorTop = page.Height - page.Offset;
        // The rule is one pixel tall, centred 6 pixels below separatorTop and a third of the
        // content width; its colour is opaque, so SetFillRgb is enough and no gs state is pushed.
        SetFillRgb(sb, 0xFF808080);
        WriteRect(sb, new Rect(0, separatorTop + 6.0 - 0.5, _contentWidthPixels / 3, 1), 0);
        sb.Append("f\n");
        // Bands start 12 pixels below separatorTop and each one moves the next start down by its
        // height. With separatorTop 800 and a first band 40 pixels tall, the first band's y 0
        // lands at 812 and the second's at 852; negating gives the offset MapY expects.
        var offsetY = separatorTop + 12.0;

        foreach (var band in page.Bands)
        {
            var bandOffsetY = -offsetY;

            // Each band's colour changes stay inside its own q/Q.
            sb.Append("q\n");

            foreach (var box in band.Boxes)
            {
                var fill = SetFillColor(sb, box.Argb);
                try
                {
                    WriteRect(sb, box.Rect, bandOffsetY);
                    sb.Append("f\n");
                }
                finally { fill.Dispose(); }
            }

            foreach (var line in band.Lines)
                WriteTextLine(sb, line, bandOffsetY);

            foreach (var line in band.PendingLines)
                WriteTextLine(sb, line, bandOffsetY);

            foreach (var marker in band.Markers)
                WriteListMarker(sb, marker, bandOffsetY);

            sb.Append("Q\n");
            offsetY += band.Height;
        }

        sb.Append("Q\n");
    }

    /// <summary>
    /// Square and the default kind are filled with the marker colour; Circle and Box are stroked
    /// outlines.
    /// </summary>
    private void WriteListMarker(StringBuilder sb, PdfListMarker node, double offsetYPixels)
    {
        var b = node.Rect;

        switch (node.Kind)
        {
            case ListMarkerShapeKind.Square:
            {
                using var fill = SetFillColor(sb, node.Argb);
                WriteRect(sb, b, offsetYPixels);
                sb.Append("f\n");
                break;
            }

            case ListMarkerShapeKind.Circle:
            {
                // The path is inset by half the stroke so the stroke's outer edge lies on the
                // marker rect: with thickness 2 a 10 × 10 rect becomes 8 × 8, and the 1.5 pt line
                // (2 px × 0.75) reaches back to the original edges.
                var strokeInset = node.StrokeThickness * 0.5;
                var strokeRect = b.Deflate(strokeInset);
                sb.Append("q\n");
                // Outline colour comes from the RGB bytes only; no alpha state is pushed for
                // strokes.
                SetStrokeColor(sb, node.Argb);
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0} w\n", PdfDouble(node.StrokeThickness * 0.75));
                WriteEllipse(sb, strokeRect, offsetYPixels);
                sb.Append("S\nQ\n");
                return;
            }

            case ListMarkerShapeKind.Box:
            {
                var strokeInset = node.StrokeThickness * 0.5;
                sb.Append("q\n");
                SetStrokeColor(sb, node.Argb);
                sb.AppendFormat(CultureInfo.InvariantCulture, "{0} w\n", PdfDouble(node.StrokeThickness * 0.75));
                WriteRect(sb, b.Deflate(strokeInset), offsetYPixels);
                sb.Append("S\nQ\n");
                return;
            }

            default:
            {
                using var fill = SetFillColor(sb, node.Argb);
                WriteEllipse(sb, b, offsetYPixels);
                sb.Append("f\n");
                break;
            }
        }
    }

    /// <summary>
    /// Approximates the ellipse with four cubic Bézier quarter arcs using the standard circle
    /// constant k = 4(√2 − 1)/3, starting at the leftmost point and passing the top, right and
    /// bottom points before h closes the path. Centre and radii are converted to points first, so
    /// the curve points are final PDF coordinates; because PDF y grows upward, cy + ry is the top.
    /// </summary>
    private void WriteEllipse(StringBuilder sb, Rect rect, double offsetYPixels)
    {
        var cx = MapX(rect.Center.X);
        var cy = MapY(rect.Center.Y, offsetYPixels);
        var rx = rect.Width * 0.5 * PointsPerPixel;
        var ry = rect.Height * 0.5 * PointsPerPixel;

        const double k = 0.5522847498307936;
        var kx = rx * k;
        var ky = ry * k;

        sb.Append(PdfDouble(cx - rx)).Append(' ').Append(PdfDouble(cy)).Append(" m\n");
        AppendCubicCurve(sb, cx - rx, cy + ky, cx - kx, cy + ry, cx, cy + ry);
        AppendCubicCurve(sb, cx + kx, cy + ry, cx + rx, cy + ky, cx + rx, cy);
        AppendCubicCurve(sb, cx + rx, cy - ky, cx + kx, cy - ry, cx, cy - ry);
        AppendCubicCurve(sb, cx - kx, cy - ry, cx - rx, cy - ky, cx - rx, cy);
        sb.Append("h\n");
    }

    /// <summary>
    /// Takes coordinates already in points and appends one c operator; the curve starts at the
    /// current point left by the previous m or c.
    /// </summary>
    internal static void AppendCubicCurve(StringBuilder sb, double x1, double y1, double x2, double y2, double x3, double y3)
    {
        sb.Append(PdfDouble(x1)).Append(' ').Append(PdfDouble(y1)).Append(' ')
          .Append(PdfDouble(x2)).Append(' ').Append(PdfDouble(y2)).Append(' ')
          .Append(PdfDouble(x3)).Append(' ').Append(PdfDouble(y3)).Append(" c\n");
    }

    /// <summary>
    /// Walks a line's runs left to right, advancing left by each drawable run's width whether or
    /// not that run kind is drawn; runs that are not DrawableTextRun are skipped without advancing.
    /// </summary>
    private void WriteTextLine(StringBuilder sb, LineLayout layout, double offsetYPixels)
    {
        var left = layout.InlineStart;
        var line = layout.Line;

        foreach (var textRun in line.TextRuns)
        {
            if (textRun is not DrawableTextRun run)
                continue;

            // The shift is the run's top relative to the line top, so adding the run's own
            // baseline gives its drawn baseline.
            var lineBaseline = CalculateBaselineShift(line, run);

            switch (run)
            {
                case ShapedTextRun shaped:
                {
                    // A solid background is filled from the glyph run's bounds, shifted to the
                    // run's top, before the glyphs so the text paints over it; other brush types
                    // draw no background.
                    if (shaped.Properties?.BackgroundBrush is ISolidColorBrush runBackgroundBrush)
                    {
                        var textBounds = shaped.GlyphRun.Bounds;
                        using var bg = SetFillColor(sb, runBackgroundBrush.Color.ToUInt32());
                        WriteRect(sb, new Rect(
                            left + textBounds.X,
                            layout.Top + lineBaseline + textBounds.Y,
                            textBounds.Width,
                            textBounds.Height), offsetYPixels);
                        sb.Append("f\n");
                    }

                    var baseline = layout.Top + lineBaseline + shaped.Baseline;
                    WriteShapedRun(sb, shaped, left, baseline, offsetYPixels);
                    WriteTextDecorations(sb, shaped, left, baseline, offsetYPixels);
                    break;
                }

                case LineContainerRun preComposed:
                {
                    // Each inner line of a pre-composed run restarts at the outer run's left edge;
                    // only its shaped runs are drawn, but every drawable inner run advances
                    // innerX.
                    foreach (var innerLine in preComposed.InnerTextLine.TextLines)
                    {
                        var innerX = left;
                        var innerBaseline = layout.Top + lineBaseline + innerLine.Baseline;

                        foreach (var innerRun in innerLine.TextRuns)
                        {
                            if (innerRun is ShapedTextRun innerShaped)
                            {
                                WriteShapedRun(sb, innerShaped, innerX, innerBaseline, offsetYPixels);
                                WriteTextDecorations(sb, innerShaped, innerX, innerBaseline, offsetYPixels);
                            }

                            if (innerRun is DrawableTextRun innerRunSize)
                                innerX += innerRunSize.Size.Width;
                        }
                    }

                    break;
                }

                case ImageRun image:
                    // The y passed here is the run's top, not a baseline.
                    WriteImage(sb, image, left, layout.Top + lineBaseline, offsetYPixels);
                    break;
            }

            left += run.Size.Width;
        }
    }

    /// <summary>
    /// Emits one BT/ET text object per shaped run: font and size through Tf, position and any
    /// oblique skew through Tm, then TJ arrays whose numbers correct each glyph's drawn advance to
    /// the shaper's advance.
    /// </summary>
    private void WriteShapedRun(StringBuilder sb, ShapedTextRun run, double left, double baseline, double offsetYPixels)
    {
        var shapedBuffer = run.ShapedBuffer;
        var glyphCount = shapedBuffer.Length;

        // An empty buffer or a non-positive size returns before any font is registered or any
        // operator written.
        if (glyphCount == 0)
            return;

        var glyphTypeface = shapedBuffer.GlyphTypeface;

        // Render scale (pixels -> points) stays on Tf's size operand: widths and offsets in the TJ array are measured at that
        // same size.
        var scale = shapedBuffer.FontRenderingEmSize * PointsPerPixel;

        if (scale <= 0)
            return;

        // Record the source text of every shaped glyph so text extraction and copy/paste stay faithful.
        var registered = _fonts.GetOrAddFont(glyphTypeface);
        registered.MapGlyphsToText(shapedBuffer);

        // Text is black unless the foreground is a solid colour brush; SetFillRgb drops that
        // colour's alpha byte.
        var textBrush = 0xFF000000u;

        if (run.Properties?.ForegroundBrush is ISolidColorBrush solidTextBrush)
            textBrush = solidTextBrush.Color.ToUInt32();

        // The q/Q pair keeps the fill colour, stroke width and the Tr 2 rendering mode from
        // leaking into later runs.
        sb.Append("q\n");
        SetFillRgb(sb, textBrush);

        // Example: a 16 px em size gives a 12 pt Tf size.
        sb.Append("BT\n/").Append(registered.ResourceName).Append(' ').Append(PdfDouble(scale)).Append(" Tf\n");

        var simulations = glyphTypeface.FontSimulations;
        var emboldened = (simulations & FontSimulations.Bold) != 0;
        var obliqued = (simulations & FontSimulations.Oblique) != 0;

        // The stroke width is 2% of the point size, 0.24 pt at 12 pt, thickening each glyph
        // outline.
        if (emboldened)
        {
            SetStrokeColor(sb, textBrush);
            // Synthetic bold is drawn as stroke + fill (Tr 2).
            sb.Append(PdfDouble(scale * 0.02)).Append(" w\n2 Tr\n");
        }

        // Synthetic oblique adds a fixed skew to the run's text matrix on top of its position.
        var skew = obliqued ? 0.25 : 0.0;

        // Tm sets the text matrix absolutely, so each run places its first glyph independently of
        // earlier runs; its third operand shears x by y for the oblique skew.
        var x = MapX(left);
        var y = MapY(baseline, offsetYPixels);

        sb.Append("1 0 ").Append(PdfDouble(skew)).Append(" 1 ")
          .Append(PdfDouble(x)).Append(' ').Append(PdfDouble(y)).Append(" Tm\n");

        // A TJ array for the whole run: hex-string chunks interleaved with adjustments (1/1000 text space) that make up the
        // difference between the drawn and the shaped advances. A change of vertical offset drains the current array and sets
        // the text rise.
        var useGlyphIndices = registered.IsEmbeddable;
        // arrayBuilder holds the current TJ array's finished elements and hexBuilder the codes of
        // the open hex string; pendingAdjustment collects spacing in thousandths of the text size
        // until the next element needs it.
        var arrayBuilder = new StringBuilder();
        var hexBuilder = new StringBuilder();
        var pendingAdjustment = 0.0;
        var yOffset = 0.0;

        for (var i = 0; i < glyphCount; i++)
        {
            var glyph = shapedBuffer[i];

            // Shaper offsets grow downward; the text rise grows upward.
            var glyphTop = -glyph.GlyphOffset.Y * PointsPerPixel;

            // A new vertical offset closes the current array, writes it as a TJ and sets Ts,
            // because a rise applies to whole show operators, not to single glyphs inside one.
            // Example: a glyph offset y of −4 px gives a rise of 3 pt.
            if (Math.Abs(glyphTop - yOffset) > 0.001)
            {
                FlushPendingAdjustment(ref pendingAdjustment, arrayBuilder, hexBuilder);
                FlushHex(arrayBuilder, hexBuilder);

                if (arrayBuilder.Length > 0)
                {
                    sb.Append('[').Append(arrayBuilder).Append("] TJ\n");
                    arrayBuilder.Clear();
                }

                sb.Append(PdfDouble(glyphTop)).Append(" Ts\n");
                yOffset = glyphTop;
            }

            var glyphOffsetLeft = glyph.GlyphOffset.X * PointsPerPixel;

            // A horizontal shaper offset moves this glyph only: TJ numbers are subtracted from the
            // position, so −offset × 1000 / scale shifts it right, and the matching +offset after
            // the glyph restores the pen. Example: 2 px = 1.5 pt at 12 pt gives −125 before and
            // +125 after.
            if (Math.Abs(glyphOffsetLeft) > 0.001)
                pendingAdjustment += -glyphOffsetLeft * 1000.0 / scale;

            // Flushing here places the accumulated gap between the previous glyph and this one;
            // FlushPendingAdjustment closes the open hex string first so the order stays intact.
            FlushPendingAdjustment(ref pendingAdjustment, arrayBuilder, hexBuilder);

            double drawnAdvance;

            if (useGlyphIndices)
            {
                // Glyph indices are written directly as two-byte codes, so the glyph's own advance width is drawn; the shaper's
                // advance then decides the gap to the next glyph.
                hexBuilder.Append(glyph.GlyphIndex.ToString("X4", CultureInfo.InvariantCulture));
                // GetAdvance is in thousandths of the font size, hence × scale / 1000.
                drawnAdvance = registered.GetAdvance(glyph.GlyphIndex) * scale / 1000.0;
            }
            else
            {
                drawnAdvance = AppendTrueTypeCodes(hexBuilder, registered, glyph.GlyphIndex, scale);
            }

            // Space beyond the drawn glyph, plus the undoing of any horizontal glyph offset.
            var glyphRightline = glyph.GlyphAdvance * PointsPerPixel;
            // Example at 12 pt: a drawn advance of 6 pt and a shaped advance of 10 px (7.5 pt) add
            // (6 − 7.5) × 1000 / 12 = −125, moving the next glyph 1.5 pt right so the shaper's
            // spacing wins.
            pendingAdjustment += (drawnAdvance - glyphRightline) * 1000.0 / scale;

            if (Math.Abs(glyphOffsetLeft) > 0.001)
                pendingAdjustment += glyphOffsetLeft * 1000.0 / scale;
        }

        // Any adjustment left after the last glyph is not written, since nothing follows it inside
        // this text object.
        FlushHex(arrayBuilder, hexBuilder);

        if (arrayBuilder.Length > 0 || hexBuilder.Length > 0)
            sb.Append('[').Append(arrayBuilder).Append("] TJ\n");

        // Returns the rise to zero before the text object ends.
        if (Math.Abs(yOffset) > 0.001)
            sb.Append("0 Ts\n");

        sb.Append("ET\nQ\n");
    }

    /// <summary>
    /// Writes the code of each character recorded for the glyph by MapGlyphsToText and returns
    /// their combined width in points. A glyph with no recorded text writes nothing and returns 0,
    /// so its whole shaped advance becomes spacing; characters without a code are skipped and add
    /// no width. Example: a ligature mapped to two characters of widths 300 and 280 at 12 pt
    /// returns 580 × 12 / 1000 = 6.96 pt.
    /// </summary>
    private static double AppendTrueTypeCodes(StringBuilder hexBuilder, FontProgram registered, ushort glyphIndex, double scale)
    {
        // A glyph may stand for several characters (e.g. a ligature): each character's code is written so extraction and
        // copy/paste recover the full sequence, and their widths together make up the drawn advance.
        if (!registered.GlyphText.TryGetValue(glyphIndex, out var codesText) || codesText.Length == 0)
            return 0;

        var advance = 0;

        foreach (var rune in codesText.EnumerateRunes())
        {
            if (!registered.TryGetCode(rune.Value, out var code))
                continue;

            hexBuilder.Append(code.ToString("X2", CultureInfo.InvariantCulture));
            advance += registered.GetWidth(code);
        }

        return advance * scale / 1000.0;
    }

    /// <summary>
    /// Draws nothing for an empty size or an image the registry declines; no placeholder is drawn.
    /// </summary>
    private void WriteImage(StringBuilder sb, ImageRun node, double x, double baseline, double offsetYPixels)
    {
        if (node.Size2.Width <= 0 || node.Size2.Height <= 0)
            return;

        var img = _images.GetOrAddImage(node.Image);

        if (img is null)
            return;

        var width = node.Size2.Width * PointsPerPixel;
        var height = node.Size2.Height * PointsPerPixel;
        var left = MapX(x);
        // cm maps the unit square to width × height points with its origin at the image's
        // lower-left corner, which in flow coordinates lies Size2.Height below the run top.
        var bottom = MapY(baseline + node.Size2.Height, offsetYPixels);

        sb.Append("q\n")
          .Append(PdfDouble(width)).Append(" 0 0 ").Append(PdfDouble(height)).Append(' ')
          .Append(PdfDouble(left)).Append(' ').Append(PdfDouble(bottom)).Append(" cm\n")
          .Append('/').Append(img.Name).Append(" Do\n")
          .Append("Q\n");
    }

    /// <summary>
    /// Draws each underline, overline or strikethrough as a filled rectangle across the run's full
    /// width, centred on the decoration's position.
    /// </summary>
    private void WriteTextDecorations(StringBuilder sb, ShapedTextRun run, double left, double baseline, double offsetYPixels)
    {
        var decorations = run.Properties?.TextDecorations;

        if (decorations is null || decorations.Count == 0)
            return;

        var metrics = run.TextMetrics;
        var width = run.Size.Width;

        if (width <= 0)
            return;

        var textBrush = 0xFF000000u;

        if (run.Properties?.ForegroundBrush is ISolidColorBrush solidTextBrush)
            textBrush = solidTextBrush.Color.ToUInt32();

        foreach (var decoration in decorations)
        {
            var thickness = decoration.StrokeThickness;

            // FontRecommended takes the font's own thickness, FontRenderingEmSize treats
            // StrokeThickness as a fraction of the em size, and any other unit keeps it as pixels.
            switch (decoration.StrokeThicknessUnit)
            {
                case TextDecorationUnit.FontRecommended:
                    thickness = decoration.Location == TextDecorationLocation.Strikethrough
                        ? metrics.StrikethroughThickness
                        : metrics.UnderlineThickness;
                    break;

                case TextDecorationUnit.FontRenderingEmSize:
                    thickness = metrics.FontRenderingEmSize * decoration.StrokeThickness;
                    break;
            }

            // A non-positive thickness falls back to one fourteenth of the em size but at least 1
            // px: 28 px gives 2, 12 px gives 1.
            if (thickness <= 0)
                thickness = Math.Max(1, metrics.FontRenderingEmSize / 14);

            // Overline uses the ascent, strikethrough its own metric position and everything else
            // the underline position, each added to the baseline.
            var offset = baseline + decoration.Location switch
            {
                TextDecorationLocation.Overline => metrics.Ascent,
                TextDecorationLocation.Strikethrough => metrics.StrikethroughPosition,
                _ => metrics.UnderlinePosition
            };

            // Em offsets are scaled by the em size, pixel offsets are added as they are, and any
            // other unit adds nothing.
            switch (decoration.StrokeOffsetUnit)
            {
                case TextDecorationUnit.FontRenderingEmSize:
                    offset += decoration.StrokeOffset * metrics.FontRenderingEmSize;
                    break;
                case TextDecorationUnit.Pixel:
                    offset += decoration.StrokeOffset;
                    break;
            }

            var decorationBrush = textBrush;

            // A solid stroke brush overrides the text colour; other brushes keep it.
            if (decoration.Stroke is ISolidColorBrush solidStroke)
                decorationBrush = solidStroke.Color.ToUInt32();

            // Each decoration gets its own alpha scope, closed at the end of its iteration.
            using var fill = SetFillColor(sb, decorationBrush);
            WriteRect(sb, new Rect(left, offset - thickness / 2, width, thickness), offsetYPixels);
            sb.Append("f\n");
        }
    }

    /// <summary>
    /// Returns the run's top relative to the line's top: the aligned baseline position minus the
    /// run's baseline, so callers add the run baseline back. Default: line.Baseline − run.Baseline,
    /// so a line baseline of 14 and a run baseline of 10 give 4. Superscript gives 0, the line top;
    /// Center centres the run box in the line height; Bottom, TextBottom and Subscript put the
    /// run's bottom on the line's bottom.
    /// </summary>
    internal static double CalculateBaselineShift(TextLine line, DrawableTextRun run)
    {
        var baseline = run.Baseline;
        var baselineAlignment = run.Properties?.BaselineAlignment ?? BaselineAlignment.Baseline;

        var lineHeight = -baseline;
        switch (baselineAlignment)
        {
            case BaselineAlignment.Top:
            case BaselineAlignment.TextTop:
                lineHeight += line.Height - line.Extent + run.Size.Height / 2;
                break;

            case BaselineAlignment.Center:
                lineHeight += line.Height / 2 + baseline - run.Size.Height / 2;
                break;

            case BaselineAlignment.Bottom:
            case BaselineAlignment.TextBottom:
            case BaselineAlignment.Subscript:
                lineHeight += line.Height - run.Size.Height + baseline;
                break;

            case BaselineAlignment.Superscript:
                lineHeight += baseline;
                break;

            default:
                lineHeight += line.Baseline;
                break;
        }

        return lineHeight;
    }

    /// <summary>
    /// Takes alpha from the top byte. Below 0.999, which is every alpha byte under 255 since
    /// 254/255 ≈ 0.996, it pushes q, selects a shared gs state and returns a scope whose Dispose
    /// writes Q; an opaque colour returns the default scope, whose Dispose writes nothing. Callers
    /// must dispose only after painting, or the alpha covers the wrong operators. Example: 0x80
    /// gives 0.502, which the registry rounds to level 502.
    /// </summary>
    private GraphicsStateScope SetFillColor(StringBuilder sb, uint color)
    {
        var alpha = ((color >> 24) & 0xFF) / 255.0;
        var scope = default(GraphicsStateScope);

        if (alpha < 0.999)
        {
            sb.Append("q\n");
            var resource = _graphicsStates.GetStateName(alpha);
            sb.Append('/').Append(resource).Append(" gs\n");
            scope = new GraphicsStateScope(sb);
        }

        SetFillRgb(sb, color);
        return scope;
    }

    /// <summary>Disposable that emits a matching Q for a pushed state.</summary>
    private readonly struct GraphicsStateScope : IDisposable
    {
        /// <summary>
        /// The default value has a null stream, so an unused scope writes no output.
        /// </summary>
        private readonly StringBuilder? _stream;

        public GraphicsStateScope(StringBuilder? stream) => _stream = stream;

        public void Dispose() => _stream?.Append("Q\n");
    }

    /// <summary>
    /// Writes the RGB bytes as 0–1 components and ignores the alpha byte, so transparency comes
    /// only from SetFillColor. Example: a channel of 0x80 becomes 0.502.
    /// </summary>
    private void SetFillRgb(StringBuilder sb, uint color)
    {
        var r = ((color >> 16) & 0xFF) / 255.0;
        var g = ((color >> 8) & 0xFF) / 255.0;
        var b = (color & 0xFF) / 255.0;
        sb.Append(PdfDouble(r)).Append(' ').Append(PdfDouble(g)).Append(' ').Append(PdfDouble(b)).Append(" rg\n");
    }

    private void SetStrokeColor(StringBuilder sb, uint color)
    {
        var r = ((color >> 16) & 0xFF) / 255.0;
        var g = ((color >> 8) & 0xFF) / 255.0;
        var b = (color & 0xFF) / 255.0;
        sb.Append(PdfDouble(r)).Append(' ').Append(PdfDouble(g)).Append(' ').Append(PdfDouble(b)).Append(" RG\n");
    }

    /// <summary>
    /// PDF re takes the lower-left corner and an upward height, so the rect's bottom edge is mapped
    /// and the size is only converted to points.
    /// </summary>
    private void WriteRect(StringBuilder sb, Rect rect, double offsetYPixels)
    {
        var x = MapX(rect.X);
        var y = MapY(rect.Bottom, offsetYPixels);

        sb.Append(PdfDouble(x)).Append(' ')
          .Append(PdfDouble(y)).Append(' ')
          .Append(PdfDouble(rect.Width * PointsPerPixel)).Append(' ')
          .Append(PdfDouble(rect.Height * PointsPerPixel)).Append(" re\n");
    }

    /// <summary>Maps a content X (CSS pixels) to a left-origin PDF X (points).</summary>
    private double MapX(double contentX) =>
        (_pagePaddingPixels.Left + contentX) * PointsPerPixel;

    /// <summary>Maps a flow Y (CSS pixels) to a bottom-origin PDF Y (points).</summary>
    private double MapY(double flowY, double offsetYPixels) =>
        (_pageHeightPixels - _contentTopPixels - (flowY - offsetYPixels)) * PointsPerPixel;

    /// <summary>Formats a double with <see cref="CultureInfo.InvariantCulture"/> for the content stream.</summary>
    private static string PdfDouble(double value) => (value).ToString("0.###", CultureInfo.InvariantCulture);

    /// <summary>
    /// Amounts under 0.01 thousandths are dropped; anything else closes the open hex string first
    /// so the number sits between the right glyphs, and the accumulator is reset either way.
    /// </summary>
    private static void FlushPendingAdjustment(ref double pendingAdjustment, StringBuilder arrayBuilder, StringBuilder hexBuilder)
    {
        if (Math.Abs(pendingAdjustment) < 0.01)
        {
            pendingAdjustment = 0;
            return;
        }

        FlushHex(arrayBuilder, hexBuilder);

        arrayBuilder.Append(PdfDouble(pendingAdjustment));
        pendingAdjustment = 0;
    }

    /// <summary>
    /// Wraps the collected glyph codes as one hex string element of the TJ array and empties the
    /// buffer.
    /// </summary>
    private static void FlushHex(StringBuilder arrayBuilder, StringBuilder hexBuilder)
    {
        if (hexBuilder.Length == 0)
            return;

        arrayBuilder.Append('<').Append(hexBuilder).Append('>');
        hexBuilder.Clear();
    }
}
