/*
 * Lays out, draws and hit-tests one paragraph of a rich-text document, together with the controls
 * embedded in it. Measure and Arrange build a TextLayout from a text source that is cached until
 * the text changes. Both passes place or reuse hosted controls. Per-line extra spacing is folded
 * into two cumulative offset arrays, built lazily. Render, ArrangeInto and the line queries map
 * layout coordinates onto padded positions through these arrays. Hit testing maps them back the
 * other way. Caret, selection and line queries turn absolute document offsets into paragraph-local
 * character indices. Pointer handlers use the same hit testing to find hyperlinks under the
 * pointer.
 */
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;
using Avalonia.Utilities;

namespace Avalonia.Controls.Documents.Primitives.DocumentNodes
{
    public class ParagraphNode : DocumentNode
    {
        /// <summary>
        /// Built lazily by CreateNewTextLayout and disposed whenever it is replaced or reset. It is
        /// null when the paragraph is not in a document or has not been measured yet.
        /// </summary>
        private TextLayout? _textLayout;
        /// <summary>
        /// Kept across rebuilds for a new width and only dropped by ResetTextLayout. Re-wrapping
        /// the same content therefore reuses the source and its registered controls.
        /// </summary>
        private ITextSource? _textSource;
        private TextRunProperties? _paragraphProperties;
        /// <summary>
        /// Embedded controls that were added as visual children of this node. CleanupHostedControls
        /// removes them again.
        /// </summary>
        private List<Control>? _hostedControls;
        /// <summary>
        /// Embedded controls that could not be hosted as children. Render paints their content into
        /// the line box instead of drawing the run.
        /// </summary>
        private HashSet<Control>? _detachedHostedControls;
        /// <summary>
        /// Width the current layout was built for. NaN compares unequal to every width, so the
        /// first measure or arrange always builds a layout.
        /// </summary>
        private double _cachedAvailableWidth = double.NaN;
        /// <summary>
        /// Cumulative unpadded line heights, one entry per line plus a final total. They are null
        /// until EnsureLineOffsetsBuilt runs.
        /// </summary>
        private double[]? _lineTops;
        /// <summary>
        /// Cumulative heights including per-line padding, one entry per line plus a final total.
        /// Entry i is the padded top of line i, even though the name speaks of bottoms.
        /// </summary>
        private double[]? _lineBottoms;
        private RichHyperlink? _hoveredHyperlink;

        /// <summary>
        /// Font size factor for subscript and superscript runs; a 12 pt run becomes 8 pt.
        /// </summary>
        internal const double ScriptSizeRatio = 2.0 / 3;

        public ParagraphNode(Paragraph paragraph) : base(paragraph)
        {
            Paragraph = paragraph;
        }

        public Paragraph Paragraph { get; }

        public TextLayout? TextLayout => _textLayout;

        /// <summary>
        /// Full reset after a content change: the layout, text source, cached run properties, width
        /// and offsets are dropped, and hosted controls are removed. The next measure rebuilds all
        /// of them.
        /// </summary>
        private void ResetTextLayout()
        {
            _textLayout?.Dispose();
            _textLayout = null;
            _textSource = null;
            _paragraphProperties = null;
            _cachedAvailableWidth = double.NaN;
            _lineTops = null;
            _lineBottoms = null;
            CleanupHostedControls();
        }

        /// <summary>
        /// Fills both offset arrays in one pass. Example: two lines of height 10 and 12 with
        /// padding 2 and 3 give tops [0, 10, 22] and bottoms [0, 12, 27]. The last entry of each
        /// array is the total height. Requires _textLayout to be non-null; callers check this
        /// first.
        /// </summary>
        private void EnsureLineOffsetsBuilt()
        {
            if (_lineBottoms is not null)
                return;

            var lines = _textLayout!.TextLines;
            var tops = new double[lines.Count + 1];
            var bottoms = new double[lines.Count + 1];
            double cumulativeHeight = 0;
            double cumulativeBandHeight = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                tops[i] = cumulativeHeight;
                bottoms[i] = cumulativeBandHeight;
                cumulativeHeight += lines[i].Height;
                cumulativeBandHeight += lines[i].Height + GetLinePadding(i);
            }

            tops[lines.Count] = cumulativeHeight;
            bottoms[lines.Count] = cumulativeBandHeight;
            _lineTops = tops;
            _lineBottoms = bottoms;
        }

        private double GetLinePadding(int lineIndex)
        {
            var spacing = LayoutOwnerProperty;
            if (spacing is null || spacing.Seams is null || spacing.Seams.Length == 0)
                return 0;

            return spacing.SumAdvance(lineIndex + 1);
        }

        /// <summary>
        /// Only the offset arrays are dropped here; the layout itself stays until a new width or a
        /// content change forces a rebuild.
        /// </summary>
        private protected override void InvalidateLayout()
        {
            _lineTops = null;
            _lineBottoms = null;
            base.InvalidateLayout();
        }

        /// <summary>
        /// Reports each line's vertical band to the line-arrangement context, along with the
        /// paragraph's widow and keep-together settings. Each footnote reference is emitted right
        /// after the line that contains it.
        /// </summary>
        internal override void ArrangeInto(LineArrangeContext dc, double y)
        {
            if (_textLayout is null || _textLayout.TextLines.Count == 0)
            {
                base.ArrangeInto(dc, y);
                return;
            }

            EnsureLineOffsetsBuilt();

            // ContentOffsetTop shifts every line from the node's own top to where its content
            // starts.
            double yTop = y + ContentOffsetTop;
            var lines = _textLayout.TextLines;

            LineAlignmentMode? paragraphFlags = (Element as Paragraph) is { } p
                ? new LineAlignmentMode(p.WidowControl, p.KeepTogether)
                : null;

            // Footnote references come back in document order, so one forward index can walk them
            // alongside the lines.
            var footnoteReferences = CollectFootnoteReferences();
            int footnoteIndex = 0;

            for (int i = 0; i < lines.Count; i++)
            {
                // Lines are reported at their padded tops, the same positions Render draws them
                // at.
                dc.AddItem(yTop + _lineBottoms![i], yTop + _lineBottoms![i] + lines[i].Height, i, paragraphFlags);

                if (footnoteReferences is not null)
                {
                    int lineEnd = lines[i].FirstTextSourceIndex + lines[i].Length;
                    // The last line takes every remaining reference, including any whose offset
                    // lies at or past the final line end.
                    bool isLastLine = i == lines.Count - 1;
                    while (footnoteIndex < footnoteReferences.Count
                        && (footnoteReferences[footnoteIndex].Offset < lineEnd || isLastLine))
                    {
                        dc.AddSegmentEnd(footnoteReferences[footnoteIndex].NoteId);
                        footnoteIndex++;
                    }
                }
            }
        }

        /// <summary>
        /// Walks the paragraph's text tree depth-first and collects each footnote reference node.
        /// Offsets are relative to the paragraph node's start. Children are pushed in reverse so
        /// they pop in left-to-right order, which keeps the list in ascending document order. The
        /// walk does not descend into a footnote reference's own children. Returns null when
        /// nothing is found.
        /// </summary>
        private List<(int Offset, int NoteId)>? CollectFootnoteReferences()
        {
            var tree = TextNodeReference;
            if (tree is null || tree.Children.Count == 0)
                return null;

            List<(int, int)>? list = null;
            int baseOffset = tree.AbsoluteOffset;

            var stack = new Stack<TextNode>();
            for (int i = tree.Children.Count - 1; i >= 0; i--)
                stack.Push(tree.Children[i]);

            while (stack.Count > 0)
            {
                var node = stack.Pop();
                if (node.Kind == TextDocumentNodeKind.FootnoteReference)
                {
                    (list ??= new List<(int, int)>()).Add((node.AbsoluteOffset - baseOffset, GetNoteId(node)));
                }
                else
                {
                    for (int i = node.Children.Count - 1; i >= 0; i--)
                        stack.Push(node.Children[i]);
                }
            }

            return list;
        }

        /// <summary>
        /// The height including line padding, that is, the last entry of the padded offsets.
        /// </summary>
        private double GetTextLayoutHeight()
        {
            if (_textLayout is null)
                return 0;
            EnsureLineOffsetsBuilt();
            return _lineBottoms![^1];
        }

        private Rect GetWhitespaceAdjustedRect(Rect r)
        {
            if (_textLayout is null)
                return r;

            EnsureLineOffsetsBuilt();
            double scaledHeight = _lineBottoms![^1];
            double unscaledHeight = _lineTops![^1];
            // With no padding the two coordinate systems match and nothing needs shifting.
            if (scaledHeight == unscaledHeight)
                return r;

            int index = FindFirstLineIndexAfter(_lineTops, r.Y + r.Height / 2);
            return r.WithY(r.Y + _lineBottoms[index] - _lineTops[index]);
        }

        /// <summary>
        /// Inverse of GetWhitespaceAdjustedRect: maps a padded y back to a layout y for hit
        /// testing. A y that falls in the padding gap below a line is clamped to just inside that
        /// line.
        /// </summary>
        private double GetPositionAdjusted(double pos)
        {
            if (_textLayout is null)
                return pos;

            EnsureLineOffsetsBuilt();
            double scaledHeight = _lineBottoms![^1];
            double unscaledHeight = _lineTops![^1];
            if (scaledHeight == unscaledHeight)
                return pos;

            int index = FindFirstLineIndexAfter(_lineBottoms, pos);
            double offset = pos - _lineBottoms[index];
            double roundingWindow = _textLayout.TextLines[index].Height;
            if (offset > roundingWindow)
                offset = System.Math.Max(0, roundingWindow - 0.01);
            return _lineTops[index] + offset;
        }

        /// <summary>
        /// Binary search for the last line index m whose offset is at most pos. Only indices 0 to
        /// Length-2 are searched, so the final total entry is never returned. Example: offsets [0,
        /// 10, 22] give index 1 for pos 15 and also for pos 30. A non-positive pos, or an array
        /// with no lines, gives 0.
        /// </summary>
        private static int FindFirstLineIndexAfter(double[] offsets, double pos)
        {
            int max = offsets.Length - 1;
            if (max <= 0 || pos <= 0)
                return 0;

            int l = 0, r = max - 1;
            while (l < r)
            {
                // Rounding the midpoint up keeps the search moving when l = m would otherwise loop
                // forever.
                int m = (l + r + 1) / 2;
                if (offsets[m] <= pos)
                    l = m;
                else
                    r = m - 1;
            }
            return l;
        }

        protected override void OnTextNodeChanged()
        {
            ResetTextLayout();
            base.OnTextNodeChanged();
        }

        internal override void Refresh()
        {
            ResetTextLayout();
            base.Refresh();
        }

        /// <summary>
        /// Draws each line in two passes at its padded top. The first pass paints run backgrounds,
        /// merging neighbouring runs that share a brush. The second pass draws glyphs, decorations
        /// and drawable runs on top of those backgrounds.
        /// </summary>
        public override void Render(DrawingContext context)
        {
            base.Render(context);

            if (_textLayout is null)
                return;

            Thickness borderAndPadding = ThicknessExtensions.Sum(new[] { BorderThickness, Padding });

            EnsureLineOffsetsBuilt();

            var textLines = _textLayout.TextLines;

            for (var index = 0; index < textLines.Count; index++)
            {
                var textLine = textLines[index];
                double lineY = borderAndPadding.Top + _lineBottoms![index];
                double lineStartX = borderAndPadding.Left + textLine.Start;
                double segmentY = lineY;
                double segmentHeight = textLine.Height;

                double currentX = lineStartX;
                bool hasSegment = false;
                double segmentStart = 0;
                double segmentEnd = 0;
                IBrush? segmentBrush = null;

                foreach (var textRun in textLine.TextRuns)
                {
                    // Non-text drawable runs take horizontal space but never carry a background,
                    // so only x advances here.
                    if (textRun is not ShapedTextRun shapedTextRun)
                    {
                        if (textRun is DrawableTextRun drawableTextRun)
                        {
                            currentX += drawableTextRun.Size.Width;
                        }

                        continue;
                    }

                    var backgroundBrush = shapedTextRun.Properties.BackgroundBrush;
                    double runRight = currentX + shapedTextRun.Size.Width;

                    if (backgroundBrush is not null)
                    {
                        if (!hasSegment)
                        {
                            hasSegment = true;
                            segmentStart = currentX;
                            segmentEnd = runRight;
                            segmentBrush = backgroundBrush;
                        }
                        else if (ReferenceEquals(segmentBrush, backgroundBrush) && System.Math.Abs(segmentEnd - currentX) <= 0.5)
                        {
                            segmentEnd = runRight;
                        }
                        else
                        {
                            var segmentRect = new Rect(segmentStart, segmentY, segmentEnd - segmentStart, segmentHeight);
                            context.DrawRectangle(segmentBrush, null, segmentRect);
                            segmentStart = currentX;
                            segmentEnd = runRight;
                            segmentBrush = backgroundBrush;
                        }
                    }

                    currentX = runRight;
                }

                if (hasSegment)
                {
                    var finalRect = new Rect(segmentStart, segmentY, segmentEnd - segmentStart, segmentHeight);
                    context.DrawRectangle(segmentBrush, null, finalRect);
                }

                currentX = lineStartX;

                foreach (var textRun in textLine.TextRuns)
                {
                    if (textRun is not ShapedTextRun shapedTextRunFg)
                    {
                        if (textRun is DrawableTextRun run)
                        {
                            var runPoint = new Point(currentX, lineY + TextLineImpl.GetBaselineOffset(textLine, run));

                            // A control that could not be hosted as a child has its content
                            // painted into the run's line box. This stands in for drawing the run.
                            if (run is EmbeddedControlRun { Control: EmbeddedControl embeddedControl } && _detachedHostedControls?.Contains(embeddedControl) == true)
                            {
                                embeddedControl.RenderContent(context, new Rect(currentX, lineY, run.Size.Width, textLine.Height));
                            }
                            else
                            {
                                run.Draw(context, runPoint);
                            }

                            currentX += run.Size.Width;
                        }

                        continue;
                    }

                    var foregroundBrush = shapedTextRunFg.Properties.ForegroundBrush;
                    double baselineOffset = TextLineImpl.GetBaselineOffset(textLine, shapedTextRunFg);

                    // Glyph runs are positioned at the origin, so the transform moves them to the
                    // run's x and to the line top plus the run's baseline offset.
                    using (context.PushTransform(Matrix.CreateTranslation(new Point(currentX, lineY + baselineOffset))))
                    {
                        // A run without a foreground brush still takes its width but draws neither
                        // glyphs nor decorations.
                        if (foregroundBrush is not null)
                        {
                            context.DrawGlyphRun(foregroundBrush, shapedTextRunFg.GlyphRun);
                            var textDecorations = shapedTextRunFg.Properties.TextDecorations;
                            if (textDecorations is not null)
                            {
                                foreach (var decoration in textDecorations)
                                {
                                    TextDecorationRenderer.Draw(decoration, context, shapedTextRunFg.GlyphRun, shapedTextRunFg.TextMetrics,
                                        foregroundBrush);
                                }
                            }
                        }
                    }

                    currentX += shapedTextRunFg.Size.Width;
                }
            }
        }

        /// <summary>
        /// Clips the selection to this paragraph's span [contentStart, contentEnd) and hit-tests
        /// that range in paragraph-local indices. The resulting rects are shifted for line padding,
        /// border and padding, then mapped into the text view's coordinate space.
        /// </summary>
        public override IEnumerable<Rect> GetSelectionRects(TextModel.TextRange selection)
        {
            var textView = TextView as Visual;
            if (textView is null || TextLayout is null)
            {
                yield break;
            }

            var paragraph = Paragraph;
            if (paragraph.Model is not { } paragraphTreeNode)
            {
                yield break;
            }

            var contentStart = paragraphTreeNode.AbsoluteOffset;
            var contentEnd = contentStart + paragraphTreeNode.Span.Length;

            // Intersecting with the paragraph span lets one selection that crosses several
            // paragraphs be passed to each of them unchanged.
            var paragraphStart = System.Math.Max(selection.Start.Offset, contentStart);
            var paragraphEnd = System.Math.Min(selection.End.Offset, contentEnd);

            if (paragraphEnd <= paragraphStart)
            {
                yield break;
            }

            var startInParagraph = paragraphStart - contentStart;
            var lengthInParagraph = paragraphEnd - paragraphStart;
            if (lengthInParagraph <= 0)
            {
                yield break;
            }

            var textLayout = TextLayout;
            var textRects = textLayout.HitTestTextRange(startInParagraph, lengthInParagraph);

            var origin = new Point(
                BorderThickness.Left + Padding.Left,
                BorderThickness.Top + Padding.Top);

            var transformToTextView = this.TransformToVisual(textView);

            foreach (var rect in textRects)
            {
                var adjusted = GetWhitespaceAdjustedRect(rect);
                var absoluteRect = adjusted.Translate(origin);

                // Bounding boxes are used, so a rotated or skewed transform yields axis-aligned
                // rects.
                yield return transformToTextView is { } t
                    ? absoluteRect.TransformToAABB(t)
                    : absoluteRect;
            }
        }

        public static TextRunProperties GetTextRunProperties(RichTextElement element)
        {
            return CreateRunProperties(element, null);
        }

        /// <summary>
        /// Builds run properties from an element's font settings. Subscript and superscript sizes
        /// are scaled by ScriptSizeRatio, and caller-supplied font features are merged in. A
        /// background is only resolved for inline elements; a paragraph gets none, so its own
        /// background is not repeated behind every run.
        /// </summary>
        internal static TextRunProperties CreateRunProperties(RichTextElement element, FontFeatureCollection? fontFeatures)
        {
            var textDecorations = (element as RichInline)?.TextDecorations;
            var typeface = new Typeface(element.FontFamily, element.FontStyle, element.FontWeight, element.FontStretch);
            var fontSize = element.FontSize;
            var features = MergeFontFeatures(element.FontFeatures, fontFeatures);
            var baselineAlignment = (element as RichInline)?.BaselineAlignment ?? BaselineAlignment.Baseline;

            if (baselineAlignment is BaselineAlignment.Subscript or BaselineAlignment.Superscript)
            {
                fontSize *= ScriptSizeRatio;
            }

            return new GenericTextRunProperties(
                typeface,
                fontSize,
                textDecorations,
                element.Foreground,
                element is RichInline ? FindEffectiveBackground(element) : null,
                baselineAlignment,
                null,
                features);
        }

        /// <summary>
        /// Combines two feature collections, letting the base collection win on a shared tag.
        /// Example: base {liga, kern} with override {kern, smcp} gives {liga, kern, smcp}, where
        /// kern is the base entry. When either side is null or empty, the other is returned as it
        /// is, without a new collection being built.
        /// </summary>
        internal static FontFeatureCollection? MergeFontFeatures(
            FontFeatureCollection? baseFeatures,
            FontFeatureCollection? overrideFeatures)
        {
            if (overrideFeatures is null or { Count: 0 })
                return baseFeatures;

            if (baseFeatures is null or { Count: 0 })
                return overrideFeatures;

            var combined = new FontFeatureCollection();
            foreach (var feature in baseFeatures)
                combined.Add(feature);

            foreach (var feature in overrideFeatures)
            {
                bool exists = false;
                foreach (var existing in baseFeatures)
                {
                    if (existing.Tag == feature.Tag)
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                    combined.Add(feature);
            }

            return combined;
        }

        /// <summary>
        /// Returns the nearest background that was explicitly set, looking first on the element and
        /// then on enclosing inlines. Default or inherited values are ignored because IsSet is
        /// checked. The walk stops at the first ancestor whose owner is not a RichInline.
        /// </summary>
        private static IBrush? FindEffectiveBackground(RichTextElement element)
        {
            if (element.IsSet(RichTextElement.BackgroundProperty))
            {
                return element.Background;
            }

            for (var node = element.Model?.Parent; node is not null; node = node.Parent)
            {
                AvaloniaObject? owner = node.Owner;

                // A tree node can exist without an owner object while it holds a pending snapshot.
                // It is materialized here so its background can be read.
                if (owner is null && node.HasPendingSnapshot)
                {
                    owner = node.Materialize();
                }

                if (owner is not RichInline parentInline)
                {
                    break;
                }

                if (parentInline.IsSet(RichTextElement.BackgroundProperty))
                {
                    return parentInline.Background;
                }
            }

            return null;
        }

        /// <summary>
        /// Maps a point in this node to a text pointer. The point is made content-relative and
        /// un-padded before the layout is hit-tested. An empty paragraph always answers with its
        /// content start.
        /// </summary>
        internal override TextModel.TextPointer? HitTestOffset(Point point)
        {
            var textTreeNode = Paragraph.Model;
            if (textTreeNode is null || !Paragraph.IsAttachedToDocument)
            {
                return null;
            }

            if (ContentLength == 0)
            {
                return ContentStart;
            }

            if (TextLayout is null)
            {
                return null;
            }

            var topLeft = new Point(
                point.X - BorderThickness.Left - Padding.Left,
                point.Y - BorderThickness.Top - Padding.Top);
            topLeft = topLeft.WithY(GetPositionAdjusted(topLeft.Y));

            var hitTestResult = TextLayout.HitTestPoint(topLeft);
            // Hit testing can report the position after a trailing line break, so the index is
            // clamped into the paragraph's content.
            var characterHit = MathUtilities.Clamp(hitTestResult.TextPosition, 0, ContentLength);

            var offset = textTreeNode.AbsoluteOffset;
            var paragraphEnd = textTreeNode.AbsoluteEndOffset;
            var textDocument = Paragraph.TextDocument!;
            var firstLeaf = TextDocument.GetFirstLeaf(textTreeNode);
            // At the paragraph end the pointer faces backward, so it stays attached to this
            // paragraph rather than the next node.
            var direction = offset + characterHit < paragraphEnd ? TextModel.LogicalDirection.Forward : TextModel.LogicalDirection.Backward;
            return textDocument.CreatePointerInNode(offset + characterHit, direction, firstLeaf);
        }

        /// <summary>
        /// The first line's baseline, measured from the node's top.
        /// </summary>
        internal override double GetMiddleOffset()
        {
            var top = BorderThickness.Top + Padding.Top;
            if (TextLayout?.TextLines is { Count: > 0 } lines)
                return top + lines[0].Baseline;
            return base.GetMiddleOffset();
        }

        /// <summary>
        /// The first line's start x; it is not zero for centred or right-aligned text.
        /// </summary>
        internal override double GetZeroOffset()
        {
            var start = BorderThickness.Left + Padding.Left;
            if (TextLayout?.TextLines is { Count: > 0 } lines)
                return start + lines[0].Start;
            return base.GetZeroOffset();
        }

        /// <summary>
        /// Returns a zero-width caret rect for a document position in this node's coordinates. With
        /// no layout, only an empty paragraph gets a rect: its height is LineHeight when positive,
        /// otherwise 1.2 × the font's em size, so a 16 pt font gives 19.2.
        /// </summary>
        public override Rect? GetRectFromTextPointer(TextModel.TextPointer position, TextModel.LogicalDirection direction)
        {
            var textTreeNode = Paragraph.Model;
            if (textTreeNode is null || !Paragraph.IsAttachedToDocument)
                return default;

            int contentStart = textTreeNode.AbsoluteOffset;
            int contentEnd = textTreeNode.AbsoluteEndOffset;
            var topLeft = ThicknessExtensions.Sum(new[] { BorderThickness, Padding });

            if (TextLayout is null)
            {
                if (textTreeNode.Span.Length == 0 && position.Offset >= contentStart && position.Offset <= contentEnd)
                {
                    var paraProps = GetTextRunProperties(Paragraph);
                    double h = Paragraph.LineHeight > 0 ? Paragraph.LineHeight : paraProps.FontRenderingEmSize * 1.2;
                    return new Rect(topLeft.Left, topLeft.Top, 0, h);
                }
                return default;
            }

            // A forward-facing pointer at the paragraph end belongs to the following sibling, so
            // this node reports no rect and lets that sibling draw the caret.
            if (contentEnd == position.Offset
                && direction == TextModel.LogicalDirection.Forward
                && NextSiblingNode is not null)
            {
                return default;
            }

            int characterIndex = position.Offset - contentStart;
            characterIndex = MathUtilities.Clamp(characterIndex, 0, ContentLength);
            var rect = TextLayout.HitTestTextPosition(characterIndex);
            var fixedRect = GetWhitespaceAdjustedRect(new Rect(rect.Position, new Size(0, rect.Height)));

            return new Rect(fixedRect.Position + new Point(topLeft.Left, topLeft.Top), fixedRect.Size);
        }

        public override TextLineInfo? GetLineFromPosition(TextModel.TextPointer position)
        {
            var textTreeNode = Paragraph.Model;
            if (textTreeNode is null || !Paragraph.IsAttachedToDocument)
                return default;

            int contentStart = textTreeNode.AbsoluteOffset;
            int contentEnd = textTreeNode.AbsoluteEndOffset;
            int posOffset = position.Offset;

            if (posOffset < contentStart || posOffset > contentEnd)
                return default;

            int characterIndex = posOffset - contentStart;
            characterIndex = MathUtilities.Clamp(characterIndex, 0, ContentLength);
            var topLeft = ThicknessExtensions.Sum(new[] { BorderThickness, Padding });
            var toVisual = GetRenderTransformToRoot();

            int paraTextStart = 0;

            if (_textLayout is null || _textLayout.TextLines.Count == 0)
            {
                return CreateEmptyLineInfo(textTreeNode, topLeft, toVisual);
            }

            EnsureLineOffsetsBuilt();
            var textLines = _textLayout.TextLines;

            for (var i = 0; i < textLines.Count; i++)
            {
                var line = textLines[i];
                // Capping at ContentLength keeps the final line end from counting a trailing
                // paragraph terminator.
                int paraTextEnd = System.Math.Min(paraTextStart + line.Length, ContentLength);

                if (characterIndex >= paraTextStart && characterIndex <= paraTextEnd)
                {
                    bool isDifferentLine = characterIndex == paraTextEnd
                        && characterIndex < ContentLength
                        && position.LogicalDirection == TextModel.LogicalDirection.Forward;
                    if (isDifferentLine)
                    {
                        paraTextStart += line.Length;
                        continue;
                    }

                    var start = new TextModel.StaticTextPointer(contentStart + paraTextStart, TextModel.LogicalDirection.Forward);
                    var end = new TextModel.StaticTextPointer(contentStart + paraTextEnd, TextModel.LogicalDirection.Forward);
                    var lineRect = TransformRect(new Rect(
                        topLeft.Left + line.Start,
                        topLeft.Top + _lineBottoms![i],
                        line.WidthIncludingTrailingWhitespace,
                        line.Height), toVisual);

                    // The last flag is set for a collapsed line or for a line that reaches the end
                    // of the content.
                    return new TextLineInfo(start, end, lineRect, line.Baseline,
                        line.HasCollapsed || !(paraTextEnd < ContentLength), this);
                }

                paraTextStart += line.Length;
            }

            return default;
        }

        /// <summary>
        /// Yields every line as line info with document-absolute start and end pointers, using the
        /// same padded rects as GetLineFromPosition. An empty or unlaid paragraph yields one
        /// placeholder line.
        /// </summary>
        public override IEnumerable<TextLineInfo> GetLines()
        {
            var textTreeNode = Paragraph.Model;
            if (textTreeNode is null || !Paragraph.IsAttachedToDocument)
                yield break;

            var topLeft = ThicknessExtensions.Sum(new[] { BorderThickness, Padding });
            var toVisual = GetRenderTransformToRoot();

            if (_textLayout is null || _textLayout.TextLines.Count == 0)
            {
                yield return CreateEmptyLineInfo(textTreeNode, topLeft, toVisual);
                yield break;
            }

            int paraStart = textTreeNode.AbsoluteOffset;

            int paraTextStart = 0;
            EnsureLineOffsetsBuilt();
            var textLines = _textLayout.TextLines;

            for (int i = 0; i < textLines.Count; i++)
            {
                var line = textLines[i];
                int paraTextEnd = System.Math.Min(paraTextStart + line.Length, ContentLength);

                var start = new TextModel.StaticTextPointer(paraStart + paraTextStart, TextModel.LogicalDirection.Forward);
                var end = new TextModel.StaticTextPointer(paraStart + paraTextEnd, TextModel.LogicalDirection.Forward);

                var lineRect = TransformRect(new Rect(
                    topLeft.Left + line.Start,
                    topLeft.Top + _lineBottoms![i],
                    line.WidthIncludingTrailingWhitespace,
                    line.Height), toVisual);

                yield return new TextLineInfo(start, end, lineRect, line.Baseline,
                    line.HasCollapsed || !(paraTextEnd < ContentLength), this);

                paraTextStart += line.Length;
            }
        }

        /// <summary>
        /// A placeholder line for a paragraph with no laid-out lines. Its height follows the same
        /// LineHeight or 1.2 em rule as the caret, and its baseline is put at 80% of that height.
        /// </summary>
        private TextLineInfo CreateEmptyLineInfo(TextNode textTreeNode, Thickness contentOffset, Matrix? toVisual)
        {
            var start = new TextModel.StaticTextPointer(textTreeNode.AbsoluteOffset, TextModel.LogicalDirection.Forward);
            var end = new TextModel.StaticTextPointer(textTreeNode.AbsoluteOffset + textTreeNode.Span.Length, TextModel.LogicalDirection.Forward);

            var paraProps = GetTextRunProperties(Paragraph);
            double fontEm = Paragraph.LineHeight > 0 ? Paragraph.LineHeight : paraProps.FontRenderingEmSize * 1.2;

            var rect = TransformRect(
                new Rect(contentOffset.Left, contentOffset.Top, 0, fontEm),
                toVisual);

            return new TextLineInfo(start, end, rect, fontEm * 0.8, true, this);
        }

        private Matrix? GetRenderTransformToRoot()
        {
            var root = TextView as Visual;
            return root is not null ? this.TransformToVisual(root) : null;
        }

        private static Rect TransformRect(Rect rect, Matrix? toVisual)
        {
            return toVisual.HasValue ? rect.TransformToAABB(toVisual.Value) : rect;
        }

        /// <summary>
        /// The cached layout is reused only when the width matches and no controls are hosted.
        /// Hosted controls may change their desired size, so with any of them the layout is rebuilt
        /// on every measure.
        /// </summary>
        protected override Size MeasureContent(Size availableSize)
        {
            if (_textLayout is not null && _cachedAvailableWidth == availableSize.Width && !HasHostedControls)
                return new Size(_textLayout.WidthIncludingTrailingWhitespace, GetTextLayoutHeight());

            CreateNewTextLayout(availableSize.Width);
            return _textLayout is null ? new Size(0, 0) : new Size(_textLayout.WidthIncludingTrailingWhitespace, GetTextLayoutHeight());
        }

        /// <summary>
        /// Rebuilds the layout for a new width while keeping the text source. An existing
        /// ParagraphTextSource2 just gets the new available width. Without a source, old hosted
        /// controls are removed first, because CreateTextLayout builds a new source with
        /// RegisterHostedControl as its callback.
        /// </summary>
        private void CreateNewTextLayout(double availableWidth)
        {
            _textLayout?.Dispose();
            _textLayout = null;
            _lineTops = null;
            _lineBottoms = null;

            if (_textSource is null)
            {
                CleanupHostedControls();
            }
            else if (_textSource is ParagraphTextSource2 src)
            {
                src.AvailableSize = new Size(availableWidth, double.PositiveInfinity);
            }

            _textLayout = CreateTextLayout(availableWidth);
            _cachedAvailableWidth = availableWidth;
        }

        /// <summary>
        /// Rebuilds the layout if arrange gets a different width than measure did. Each embedded
        /// control is then placed at its run's x and its line's padded top. It gets its desired
        /// width and the full line height.
        /// </summary>
        protected override void ArrangeContent(Rect contentRect)
        {
            if (_textLayout is null || _cachedAvailableWidth != contentRect.Width)
            {
                CreateNewTextLayout(contentRect.Width);
            }

            if (_textLayout is null)
                return;

            EnsureLineOffsetsBuilt();

            var lines = _textLayout.TextLines;

            for (var index = 0; index < lines.Count; index++)
            {
                var textLine = lines[index];
                double lineY = contentRect.Y + _lineBottoms![index];
                double currentX = contentRect.X + textLine.Start;

                foreach (var textRun in textLine.TextRuns)
                {
                    if (textRun is not DrawableTextRun drawableTextRun)
                        continue;

                    if (drawableTextRun is EmbeddedControlRun { Control: { } embeddedControl })
                    {
                        embeddedControl.Arrange(new Rect(new Point(currentX, lineY), new Size(embeddedControl.DesiredSize.Width, textLine.Height)));
                    }

                    currentX += drawableTextRun.Size.Width;
                }
            }
        }

        /// <summary>
        /// Switches to the hand cursor and notifies the hyperlink when the pointer enters over one.
        /// </summary>
        protected override void OnPointerEntered(PointerEventArgs e)
        {
            base.OnPointerEntered(e);

            var hyperlink = GetInlineAt<RichHyperlink>(e.GetPosition(this));

            // we aren't interested in the event otherwise
            if (hyperlink == null)
            {
                return;
            }

            hyperlink.OnPointerEnter(this, e);
            _hoveredHyperlink = hyperlink;
            SetCurrentValue(CursorProperty, new Cursor(StandardCursorType.Hand));
        }

        /// <summary>
        /// When the pointer leaves one hyperlink for another, or for plain text, the old one is
        /// notified and the cursor is restored. OnPointerEnter is then called on every move over a
        /// hyperlink, not only on the first.
        /// </summary>
        protected override void OnPointerMoved(PointerEventArgs e)
        {
            base.OnPointerMoved(e);

            var hyperlink = GetInlineAt<RichHyperlink>(e.GetPosition(this));

            if (_hoveredHyperlink is not null && !ReferenceEquals(_hoveredHyperlink, hyperlink))
            {
                _hoveredHyperlink.OnPointerExit(this, e);
                ClearValue(CursorProperty);
            }

            _hoveredHyperlink = hyperlink;

            // we aren't interested in the event otherwise
            if (hyperlink == null)
            {
                return;
            }

            hyperlink.OnPointerEnter(this, e);
            SetCurrentValue(CursorProperty, new Cursor(StandardCursorType.Hand));
        }

        /// <summary>
        /// A hit test is not possible once the pointer has left, so every hyperlink in the
        /// paragraph is told the pointer exited.
        /// </summary>
        protected override void OnPointerExited(PointerEventArgs e)
        {
            base.OnPointerExited(e);
            _hoveredHyperlink = null;

            var inlines = Paragraph.Inlines;
            if (inlines == null)
            {
                return;
            }

            RecursiveLeaveHyperlink(inlines, e);
        }

        /// <summary>
        /// Descends through nested spans so hyperlinks at any depth are reached.
        /// </summary>
        private void RecursiveLeaveHyperlink(RichInlineCollection inlines, PointerEventArgs e)
        {
            foreach (var inline in inlines)
            {
                if (inline is RichHyperlink hyperlink)
                {
                    hyperlink.OnPointerExit(this, e);
                    ClearValue(CursorProperty);
                }
                else if (inline is RichSpan span)
                {
                    var spanInlines = span.Inlines;
                    if (spanInlines != null)
                    {
                        RecursiveLeaveHyperlink(spanInlines, e);
                    }
                }
            }
        }

        /// <summary>
        /// A press on a hyperlink is marked handled so it is not processed further, for example as
        /// the start of a text selection.
        /// </summary>
        protected override void OnPointerPressed(PointerPressedEventArgs e)
        {
            base.OnPointerPressed(e);

            var hyperlink = GetInlineAt<RichHyperlink>(e.GetPosition(this));

            // we aren't interested in the event otherwise
            if (hyperlink is null)
            {
                return;
            }

            hyperlink.OnPointerPressed(this, e);
            e.Handled = true;
        }

        protected override void OnPointerReleased(PointerReleasedEventArgs e)
        {
            base.OnPointerReleased(e);

            var hyperlink = GetInlineAt<RichHyperlink>(e.GetPosition(this));

            // we aren't interested in the event otherwise
            if (hyperlink is null)
            {
                return;
            }

            hyperlink.OnPointerReleased(this, e);
        }


        /// <summary>
        /// Returns null until the paragraph is part of a document and has a model. Lines always
        /// wrap to the available width and have no height limit. The text source is created once,
        /// and RegisterHostedControl and GetPageNumber are handed to it as callbacks.
        /// </summary>
        protected virtual TextLayout? CreateTextLayout(double availableWidth)
        {
            if (Paragraph.TextDocument is null || Paragraph.Model is null)
            {
                return null;
            }

            _paragraphProperties ??= GetTextRunProperties(Paragraph);

            var paraProperties = new GenericTextParagraphProperties(
                Paragraph.FlowDirection,
                Paragraph.TextAlignment,
                firstLineInParagraph: true,
                alwaysCollapsible: false,
                _paragraphProperties,
                TextWrapping.Wrap,
                Paragraph.LineHeight,
                0,
                Paragraph.LetterSpacing);

            if (_textSource is null)
            {
                _textSource = TextLayoutFactory.Create(
                    Paragraph.TextDocument,
                    Paragraph.Model,
                    _paragraphProperties,
                    new Size(availableWidth, double.PositiveInfinity),
                    RegisterHostedControl,
                    GetPageNumber);
            }

            return new TextLayout(
                _textSource,
                paraProperties,
                null,
                availableWidth,
                double.PositiveInfinity,
                0);
        }

        /// <summary>
        /// Called by the text source for embedded controls. Duplicates and calls made while this
        /// node is detached are ignored. An embedded control that cannot be hosted is recorded so
        /// Render paints it instead. Any other control that cannot be hosted is left out.
        /// </summary>
        private void RegisterHostedControl(Control child)
        {
            if (VisualChildren.Contains(child))
            {
                return;
            }

            if (IsDetached)
            {
                return;
            }

            if (!CanHostEmbeddedControl(child))
            {
                if (child is EmbeddedControl)
                {
                    (_detachedHostedControls ??= new HashSet<Control>()).Add(child);
                }
                return;
            }

            _hostedControls ??= new List<Control>();
            _hostedControls.Add(child);
            VisualChildren.Add(child);
        }

        /// <summary>
        /// Hosted controls are removed before detaching so none stay behind as visual children.
        /// </summary>
        internal override void Detach()
        {
            CleanupHostedControls();
            base.Detach();
        }

        /// <summary>
        /// Removes only the controls this node added itself; other visual children are left alone.
        /// </summary>
        private void CleanupHostedControls()
        {
            _detachedHostedControls?.Clear();

            if (_hostedControls is null || _hostedControls.Count == 0)
            {
                return;
            }

            foreach (var control in _hostedControls)
            {
                VisualChildren.Remove(control);
            }
            _hostedControls.Clear();
        }

        private bool HasHostedControls => _hostedControls?.Count > 0;

        /// <summary>
        /// Returns the nearest enclosing inline of type T at a point, or default. The point must
        /// lie within DesiredSize. It is mapped to a character index the same way HitTestOffset
        /// does. The walk then goes from that character's leaf up toward the paragraph node, and
        /// the first owner of type T found wins.
        /// </summary>
        internal T? GetInlineAt<T>(Point p) where T : RichInline
        {
            if (p.X < 0 || p.X > DesiredSize.Width || p.Y < 0 || p.Y > DesiredSize.Height)
            {
                return default;
            }

            if (TextLayout is null)
            {
                return default;
            }

            var paragraph = Paragraph;
            var document = paragraph.TextDocument;
            var containingNode = paragraph.Model;
            if (document is null || containingNode is null)
            {
                return default;
            }

            var fixedPoint = new Point(
                p.X - BorderThickness.Left - Padding.Left,
                p.Y - BorderThickness.Top - Padding.Top);
            fixedPoint = fixedPoint.WithY(GetPositionAdjusted(fixedPoint.Y));
            var characterIndex = TextLayout.HitTestPoint(fixedPoint).TextPosition;

            // Unlike HitTestOffset, an index at or past the content end is rejected, so the empty
            // space after the text never counts as a hit on a hyperlink.
            if (characterIndex < 0 || characterIndex >= ContentLength)
            {
                return default;
            }

            var symbolIndex = containingNode.AbsoluteOffset + characterIndex;
            for (var row = document.GetLeafAtOffset(containingNode, symbolIndex); row is not null && !ReferenceEquals(row, containingNode); row = row.Parent)
            {
                if (row.Owner is T hyperlink)
                {
                    return hyperlink;
                }
            }

            return default;
        }
    }
}
