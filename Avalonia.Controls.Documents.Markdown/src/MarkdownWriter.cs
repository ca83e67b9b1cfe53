/*
 * Converts a document snapshot into Markdown text and writes it to a TextWriter. WriteDocument
 * first assigns footnote labels, then walks the block tree, then appends the footnote definitions.
 * Every output line goes through WriteSourceLine, which adds the prefixes of the open containers
 * (quotes, list items, alerts, footnotes) kept on a stack. Paragraph, heading and table cell text
 * is built by flattening inline nodes into styled segments. Emphasis delimiters are then opened
 * and closed as the style set changes from one segment to the next, and plain text is escaped so
 * it parses back as text. The fields hold the state of the call in progress: the current snapshot,
 * the labels and the cancellation token.
 */
using System.Globalization;
using System.Text;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Markdown;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

/// <summary>
/// Serializes a <see cref="DocumentSnapshot"/> to Markdown (CommonMark + the dialects this library
/// parses: GFM, extended inline markup, alerts).
/// </summary>
/// <remarks>
/// Inline emphasis runs are emitted as a set of open/close delimiters that reproduces the adjacent
/// runs' style intervals (attributed text has overlapping, non-nested formatting: a bold phrase crossing an emphasis
/// word cannot be expressed with a single flanking <c>**…**</c> pair).
/// </remarks>
internal sealed partial class MarkdownWriter
{
    /// <summary>
    /// Bit flags let one segment carry several styles at once; DelimiterFor maps only the single
    /// flags.
    /// </summary>
    [Flags]
    private enum InlineStyle
    {
        None,
        Bold = 1 << 0,
        Italic = 1 << 1,
        Strikethrough = 1 << 2,
        Underline = 1 << 3,
        Marked = 1 << 4,
        Superscript = 1 << 5,
        Subscript = 1 << 6,
    }
    enum SegmentType
    {
        Text,
        CodeInline,
        Image,
        FootnoteReference,
        Hyperlink,
        HardBreak,
        RawHtml,
    }

    /// <summary>
    /// Stack of open container prefixes, outermost first. BeginContainer pushes and EndContainer
    /// pops, so the two calls must stay paired around the content they wrap.
    /// </summary>
    private readonly List<LinePrefix> _containers = new();
    private readonly TextWriter _output;
    private readonly MarkdownSerializerOptions _options;
    /// <summary>
    /// Swapped to a footnote's own content while that footnote is written, because every GetText
    /// call reads through this field.
    /// </summary>
    private DocumentSnapshot _snapshot = null!;
    /// <summary>
    /// Maps each NoteId to its output label. It is null when the snapshot has no footnotes, and
    /// then every footnote reference is dropped from the text.
    /// </summary>
    private Dictionary<int, string?>? _footnoteLabels;
    private CancellationToken _cancellationToken;

    // ReSharper disable once InconsistentNaming
    private const uint defaultHighlightArgb = 0xFFFAFAD2;
    
    /// <summary>
    /// Fixed order in which styles are opened. PlaceStyleDelimiters compares the open stack with
    /// this order position by position, so a stable order lets an outer delimiter that is already
    /// open be reused by the next segment.
    /// </summary>
    private static readonly InlineStyle[] orderedInlineStyles =
    {
        InlineStyle.Bold,
        InlineStyle.Italic, 
        InlineStyle.Strikethrough,
        InlineStyle.Underline,
        InlineStyle.Marked,
        InlineStyle.Superscript,
        InlineStyle.Subscript,
    };
    
    public MarkdownWriter(TextWriter output, MarkdownSerializerOptions options)
    {
        _output = output ?? throw new ArgumentNullException(nameof(output));
        _options = options ?? throw new ArgumentNullException(nameof(options));
    }

    /// <summary>
    /// Labels must be assigned before the body is written, because ParseInlineSegments looks up
    /// each footnote reference's label while the body paragraphs are generated.
    /// </summary>
    public void WriteDocument(DocumentSnapshot snapshot, CancellationToken cancellationToken)
    {
        _snapshot = snapshot ?? throw new ArgumentNullException(nameof(snapshot));
        _cancellationToken = cancellationToken;
        _footnoteLabels = AssignFootnoteLabels(snapshot);
        
        WriteBlocks(snapshot.Root);
        WriteFootnotes(snapshot);
    }

    /// <summary>
    /// Returns the container so the caller can check Started afterwards and tell whether any line
    /// was written inside it.
    /// </summary>
    private LinePrefix BeginContainer(string firstPrefix, string continuationPrefix)
    {
        var container = new LinePrefix(firstPrefix, continuationPrefix);
        _containers.Add(container);
        return container;
    }

    private void EndContainer() =>
        _containers.RemoveAt(_containers.Count - 1);

    /// <summary>
    /// A container's first line gets FirstPrefix and every later line gets ContinuationPrefix. For
    /// example, a "- " item inside a quote gives "&gt; - " on its first line and "&gt;   " on the
    /// next. Calling this marks every open container as started.
    /// </summary>
    private string BuildLinePrefix()
    {
        if (_containers.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder sb = new();
        foreach (LinePrefix container in _containers)
        {
            sb.Append(container.Started ? container.ContinuationPrefix : container.FirstPrefix);
            container.Started = true;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Used for blank separator lines. Unlike BuildLinePrefix it never marks a container as
    /// started, so a blank line does not use up a list marker or a footnote label.
    /// </summary>
    private string BuildContinuationLinePrefix()
    {
        if (_containers.Count == 0)
        {
            return string.Empty;
        }

        StringBuilder sb = new();
        foreach (LinePrefix container in _containers)
        {
            sb.Append(container.ContinuationPrefix);
        }

        return sb.ToString();
    }

    /// <summary>
    /// For empty text, trailing spaces are trimmed from the prefix, so an empty line in a quote
    /// comes out as "&gt;" rather than "&gt; ". Lines always end with a bare '\n'.
    /// </summary>
    private void WriteSourceLine(string text)
    {
        string linePrefix = BuildLinePrefix();
        if (text.Length == 0)
        {
            _output.Write(linePrefix.TrimEnd());
        }
        else
        {
            _output.Write(linePrefix);
            _output.Write(text);
        }

        _output.Write('\n');
    }

    private void WriteEmptySourceLine()
    {
        _output.Write(BuildContinuationLinePrefix().TrimEnd());
        _output.Write('\n');
    }

    /// <summary>
    /// Sibling blocks are separated by one blank line. Consecutive lists alternate marker style:
    /// the first, third and so on use the configured markers, and the second, fourth and so on use
    /// the alternates. In CommonMark, a change of bullet character or ordered delimiter is what
    /// keeps adjacent lists from merging. Any non-list block resets the count to zero.
    /// </summary>
    private void WriteBlocks(SnapshotNode container)
    {
        var isFirst = true;
        var orderedListDepth = 0;
        
        foreach (var child in container.Children)
        {
            _cancellationToken.ThrowIfCancellationRequested();
            
            if (!isFirst)
            {
                WriteEmptySourceLine();
            }

            if (child.Kind == TextDocumentNodeKind.List)
            {
                WriteList(child, orderedListDepth % 2 == 1);
                orderedListDepth++;
            }
            else
            {
                WriteBlock(child);
                orderedListDepth = 0;
            }

            isFirst = false;
        }
    }

    /// <summary>
    /// Each footnote becomes "[^label]: " followed by its blocks, with later lines indented four
    /// spaces. A blank line comes before every definition except the first one when the body is
    /// empty.
    /// </summary>
    private void WriteFootnotes(DocumentSnapshot snapshot)
    {
        var footnotes = snapshot.Footnotes;
        for (var i = 0; i < footnotes.Count; i++)
        {
            if (i > 0 || snapshot.Root.Children.Count > 0)
            {
                WriteEmptySourceLine();
            }

            var note = footnotes[i];
            var current = _snapshot;
            _snapshot = note.Content;
            WriteContainerBlock($"[^{EscapeLabel(GetFootnoteLabel(note))}]: ", "    ",
                () => WriteBlocks(note.Content.Root));
            // Restores the main document's snapshot after the definition is written.
            _snapshot = current;
        }
    }

    /// <summary>
    /// Works in two passes. The first pass keeps each non-empty explicit label the first time it
    /// appears; a later note with the same label loses it. The second pass gives every remaining
    /// note its 1-based position as a number, stepping up past any label already taken. Example:
    /// notes labelled "2", none, none get "2", then "3" (2 is taken), then "4" (3 is taken).
    /// </summary>
    private static Dictionary<int, string?>? AssignFootnoteLabels(DocumentSnapshot snapshot)
    {
        IReadOnlyList<FootnoteSnapshot> footnotes = snapshot.Footnotes;
        if (footnotes.Count == 0)
        {
            return null;
        }

        Dictionary<int, string?> labels = new();
        HashSet<string> used = new(StringComparer.Ordinal);
        foreach (var note in footnotes)
        {
            var label = note.Label;
            if (!string.IsNullOrEmpty(label) && !labels.ContainsKey(note.NoteId) && used.Add(label))
            {
                labels[note.NoteId] = label;
            }
        }

        var number = 0;
        foreach (var note in footnotes)
        {
            number++;
            if (labels.ContainsKey(note.NoteId))
            {
                continue;
            }

            var candidate = number;
            string numberLabel;
            while (!used.Add(numberLabel = candidate.ToString(CultureInfo.InvariantCulture)))
            {
                candidate++;
            }

            labels[note.NoteId] = numberLabel;
        }

        return labels;
    }

    /// <summary>
    /// Returns an empty label when the note has no entry in the map.
    /// </summary>
    private string GetFootnoteLabel(FootnoteSnapshot note) =>
        _footnoteLabels is not null && _footnoteLabels.TryGetValue(note.NoteId, out var label) ? label ?? string.Empty : string.Empty;

    // ---------------------------------------------------------------------
    // Blocks
    // ---------------------------------------------------------------------

    private void WriteBlock(SnapshotNode node)
    {
        // Dispatches on node kind. Unknown kinds flagged as blocks, sections and documents recurse
        // into their children, and anything else is written as a paragraph.
        var kind = node.Kind;
        if (kind == TextDocumentNodeKind.Paragraph)
        {
            WriteParagraph(node);
        }
        else if (kind == MarkdownNodeKinds.Heading)
        {
            WriteHeading(node);
        }
        else if (kind == MarkdownNodeKinds.CodeBlock)
        {
            WriteCodeBlock(node);
        }
        else if (kind == MarkdownNodeKinds.QuoteBlock)
        {
            // A quote uses "> " on every line, so the blank lines between its blocks trim to ">".
            WriteContainerBlock("> ", "> ", () => WriteBlocks(node));
        }
        else if (kind == MarkdownNodeKinds.AlertBlock)
        {
            WriteAlert(node);
        }
        else if (kind == MarkdownNodeKinds.ThematicBreak)
        {
            WriteSourceLine("---");
        }
        else if (kind == TextDocumentNodeKind.List)
        {
            WriteList(node, false);
        }
        else if (kind == TextDocumentNodeKind.Table)
        {
            WriteTable(node);
        }
        else if (kind == MarkdownNodeKinds.HtmlBlock)
        {
            WriteHtmlBlock(node);
        }
        else if (kind == TextDocumentNodeKind.BlockUIContainer || kind == TextDocumentNodeKind.InlineUIContainer)
        {
            // UI containers have no Markdown form.
        }
        else if ((kind.Flags & TextDocumentNodeFlags.IsBlockNode) != 0
                 || kind == TextDocumentNodeKind.Section || kind == TextDocumentNodeKind.Document)
        {
            WriteBlocks(node);
        }
        else
        {
            WriteParagraph(node);
        }
    }

    /// <summary>
    /// If writeContent produced no line, the container's first prefix would never appear, so one
    /// empty line is forced. An empty list item then still shows its marker, trimmed to "-".
    /// </summary>
    private void WriteContainerBlock(string firstPrefix, string continuationPrefix, Action writeContent)
    {
        var container = BeginContainer(firstPrefix, continuationPrefix);
        writeContent();
        if (!container.Started)
        {
            WriteSourceLine(string.Empty);
        }

        EndContainer();
    }

    private void WriteParagraph(SnapshotNode node)
    {
        foreach (var line in GetParagraphLines(node))
        {
            WriteSourceLine(line);
        }
    }

    private void WriteHeading(SnapshotNode node)
    {
        // A non-int level defaults to 1, and other levels are clamped to 1..6, so 9 gives
        // "######".
        var level = node.CustomData is int l ? Math.Clamp(l, 1, 6) : 1;
        string text = GetHeadingText(node);
        WriteSourceLine($"{new string('#', level)} {text}");
    }

    private void WriteAlert(SnapshotNode node)
    {
        // The type defaults to "Note" and is written uppercased as "[!NOTE]". That header line
        // starts the "> " container, so the later lines use its continuation prefix.
        var type = node.CustomData as string ?? "Note";
        BeginContainer("> ", "> ");
        WriteSourceLine($"[!{type.ToUpperInvariant()}]");
        WriteBlocks(node);
        EndContainer();
    }

    private void WriteHtmlBlock(SnapshotNode node)
    {
        var rawHtml = node.CustomData as string;
        // When the node text still matches the stored raw HTML, the raw HTML is written as-is.
        if (rawHtml is not null && _snapshot.GetText(node) == StripTrailingNewlines(rawHtml))
        {
            foreach (var line in EnumerateLines(rawHtml))
            {
                WriteSourceLine(line);
            }
        }
        else
        {
            // Otherwise the node's children are written as ordinary blocks instead of the stored
            // markup.
            WriteBlocks(node);
        }
    }

    private void WriteCodeBlock(SnapshotNode node)
    {
        var language = node.CustomData as string;
        var content = _snapshot.GetText(node);
        // The fence is one character longer than the longest run of the fence character anywhere
        // in the content, and at least 3 long. Content containing "````" gets a five-character
        // fence, so no content line can close the block early.
        var longestRun = GetLongestCharRun(content, _options.FenceChar);
        var fenceLength = Math.Max(3, longestRun + 1);
        var fence = new string(_options.FenceChar, fenceLength);

        // A language, if present, follows the opening fence directly as the info string.
        WriteSourceLine(string.IsNullOrEmpty(language) ? fence : fence + language);
        // Empty content writes no line, so the closing fence directly follows the opening one.
        if (content.Length > 0)
        {
            foreach (var line in EnumerateLines(content))
            {
                WriteSourceLine(line);
            }
        }
        WriteSourceLine(fence);
    }

    private void WriteList(SnapshotNode node, bool alternateMarkers)
    {
        // Only the Decimal marker style produces numbered items. Any other style, or a node that
        // is not a ListSnapshotNode, is written with bullets. Numbering starts at StartIndex, or
        // at 1 when that is null.
        var listFormatting = node is ListSnapshotNode list ? list.ListFormatting : default;
        var isOrdered = listFormatting.MarkerStyle == TextMarkerStyle.Decimal;
        var nextIndex = listFormatting.StartIndex ?? 1;
        // Alternate markers swap '-' with '*' and '.' with ')'. Any other configured bullet
        // alternates to '-', and any other delimiter alternates to '.'.
        var bullet = alternateMarkers ? (_options.BulletMarker == '-' ? '*' : '-') : _options.BulletMarker;
        var delimiter = alternateMarkers ? (_options.OrderedDelimiter == '.' ? ')' : '.') : _options.OrderedDelimiter;

        foreach (var item in node.Children)
        {
            var marker = isOrdered
                ? $"{nextIndex.ToString(CultureInfo.InvariantCulture)}{delimiter} "
                : $"{bullet} ";
            if (item.Kind == MarkdownNodeKinds.TaskListItem)
            {
                // Task items get a checkbox after the marker, checked only when CustomData is the
                // boolean true.
                marker += $"[{(item.CustomData is true ? 'x' : ' ')}] ";
            }

            nextIndex++;
            // Continuation lines are indented by the full marker width so that later content stays
            // inside the item; "10. [x] " gives eight spaces.
            WriteContainerBlock(marker, new string(' ', marker.Length), () => WriteListItemContent(item));
        }
    }

    /// <summary>
    /// Children are separated by blank lines, except that a nested list follows the block before it
    /// directly. Nested lists go through WriteBlock, so they always use the configured markers.
    /// </summary>
    private void WriteListItemContent(SnapshotNode item)
    {
        var isFirst = true;
        foreach (var child in item.Children)
        {
            if (!isFirst && child.Kind != TextDocumentNodeKind.List)
            {
                WriteEmptySourceLine();
            }

            WriteBlock(child);
            isFirst = false;
        }
    }

    /// <summary>
    /// Returns the longest consecutive run of ch; for example, "a``b```" with '`' gives 3.
    /// </summary>
    private static int GetLongestCharRun(string text, char ch)
    {
        var max = 0;
        var current = 0;
        foreach (var c in text)
        {
            current = c == ch ? current + 1 : 0;
            if (current > max)
            {
                max = current;
            }
        }

        return max;
    }

    /// <summary>
    /// Splits on '\n', drops a '\r' directly before it, and always yields the text after the last
    /// '\n'. For example, "a\r\nb\n" yields "a", "b" and "".
    /// </summary>
    private static IEnumerable<string> EnumerateLines(string text)
    {
        var lineStart = 0;
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] != '\n')
            {
                continue;
            }

            var lineEnd = i > lineStart && text[i - 1] == '\r' ? i - 1 : i;
            yield return text.Substring(lineStart, lineEnd - lineStart);
            lineStart = i + 1;
        }

        yield return text.Substring(lineStart);
    }

    /// <summary>
    /// Empty inline text yields no lines, so an empty paragraph writes nothing. The text is escaped
    /// as if it starts a source line.
    /// </summary>
    private IEnumerable<string> GetParagraphLines(SnapshotNode node)
    {
        var content = GenerateInlineText(node, false, false, true);
        return content.Length == 0
            ? Array.Empty<string>()
            : EnumerateLines(content);
    }

    /// <summary>
    /// Hard breaks become spaces because an ATX heading must stay on one line. Escaping treats the
    /// text as mid-line, since it follows "# ".
    /// </summary>
    private string GetHeadingText(SnapshotNode node) =>
        GenerateInlineText(node, false, true, false);

    // ---------------------------------------------------------------------
    // Inlines
    // ---------------------------------------------------------------------

    private string GenerateInlineText(SnapshotNode node, bool escapePipe, bool hardBreaksAsSpaces, bool atLineStart)
    {
        // escapePipe is set for table cells. atLineStart tells EscapeText whether the first text
        // begins a source line and so needs block-marker escaping.
        var stream = new List<Segment>();
        ParseInlineSegments(node, InlineStyle.None, stream);
        StringBuilder sb = new();
        GenerateInlineText(stream, sb, escapePipe, hardBreaksAsSpaces, atLineStart);
        return sb.ToString();
    }

    /// <summary>
    /// Flattens the inline tree into segments in document order. Each segment carries the union of
    /// the styles of its enclosing spans and its own formatting.
    /// </summary>
    private void ParseInlineSegments(SnapshotNode node, InlineStyle inlineStyles, List<Segment> output)
    {
        foreach (var child in node.Children)
        {
            var kind = child.Kind;
            if (kind == TextDocumentNodeKind.Run)
            {
                var text = _snapshot.GetText(child);
                if (text.Length > 0)
                {
                    output.Add(new Segment(SegmentType.Text, inlineStyles | GetTextStyle(child), text, null));
                }
            }
            else if (kind == TextDocumentNodeKind.LineBreak)
            {
                output.Add(new Segment(SegmentType.HardBreak, inlineStyles, string.Empty, null));
            }
            else if (kind == MarkdownNodeKinds.CodeInline)
            {
                output.Add(new Segment(SegmentType.CodeInline, inlineStyles, _snapshot.GetText(child), null));
            }
            else if (kind == MarkdownNodeKinds.Image)
            {
                output.Add(new Segment(SegmentType.Image, inlineStyles, string.Empty, child));
            }
            else if (child is FootnoteReferenceSnapshotNode footnoteReference)
            {
                // A reference with no assigned label produces no segment and is dropped.
                if (_footnoteLabels is not null && _footnoteLabels.TryGetValue(footnoteReference.NoteId, out var label))
                {
                    output.Add(new Segment(SegmentType.FootnoteReference, inlineStyles, label, null));
                }
            }
            else if (kind == MarkdownNodeKinds.HtmlInline)
            {
                output.Add(new Segment(SegmentType.RawHtml, inlineStyles, child.CustomData as string ?? string.Empty, null));
            }
            else
            {
                if (kind == TextDocumentNodeKind.Hyperlink)
                {
                    // A hyperlink stays one segment that keeps its node, so it is written whole by
                    // AppendHyperlinkInline rather than being flattened.
                    output.Add(new Segment(SegmentType.Hyperlink, inlineStyles, string.Empty, child));
                    continue;
                }

                if (kind == TextDocumentNodeKind.InlineUIContainer)
                {
                    // Inline UI containers have no Markdown form.
                    continue;
                }

                if ((kind.Flags & TextDocumentNodeFlags.IsInlineNode) != 0)
                {
                    // Unknown inline element: serialize its text content.
                    var elementText = _snapshot.GetText(child);
                    if (elementText.Length > 0)
                    {
                        output.Add(new Segment(SegmentType.Text, inlineStyles | GetTextStyle(child), elementText, null));
                    }

                    continue;
                }

                // Any remaining child is treated as a styling span. Its kind and its formatting
                // are added to the inherited styles passed down to its descendants.
                var childStyles = inlineStyles | GetElementStyle(kind) | GetTextStyle(child);
                ParseInlineSegments(child, childStyles, output);
            }
        }
    }

    /// <summary>
    /// Maps span kinds to style flags. Kinds without a mapping give None, so that span adds no
    /// style of its own.
    /// </summary>
    private static InlineStyle GetElementStyle(TextDocumentNodeKind kind)
    {
        if (kind == TextDocumentNodeKind.Bold)
        {
            return InlineStyle.Bold;
        }

        if (kind == TextDocumentNodeKind.Italic)
        {
            return InlineStyle.Italic;
        }

        if (kind == TextDocumentNodeKind.Underline)
        {
            return InlineStyle.Underline;
        }

        if (kind == TextDocumentNodeKind.Superscript)
        {
            return InlineStyle.Superscript;
        }

        if (kind == TextDocumentNodeKind.Subscript)
        {
            return InlineStyle.Subscript;
        }

        if (kind == MarkdownNodeKinds.Marked)
        {
            return InlineStyle.Marked;
        }

        return InlineStyle.None;
    }
    
    /// <summary>
    /// Reads the styles from a node's own formatting. Bold needs a weight of at least
    /// FontWeight.Bold, so SemiBold text is written plain. Any font style other than Normal, such
    /// as Oblique, counts as italic. Marked is set only when the background equals
    /// defaultHighlightArgb exactly; other backgrounds are not written at all.
    /// </summary>
    private static InlineStyle GetTextStyle(SnapshotNode node)
    {
        var styles = InlineStyle.None;
        if (node is InlineSnapshotNode { InlineFormatting: var formatting })
        {
            if (formatting.HasStrikethrough)
            {
                styles |= InlineStyle.Strikethrough;
            }

            if (formatting.HasUnderline)
            {
                styles |= InlineStyle.Underline;
            }

            if (formatting.IsSuperscript)
            {
                styles |= InlineStyle.Superscript;
            }

            if (formatting.IsSubscript)
            {
                styles |= InlineStyle.Subscript;
            }
        }

        var textElementFormatting = node.TextElementFormatting;
        if (textElementFormatting.FontWeight is { } fw && fw >= FontWeight.Bold)
        {
            styles |= InlineStyle.Bold;
        }

        if (textElementFormatting.FontStyle is { } fs && fs != FontStyle.Normal)
        {
            styles |= InlineStyle.Italic;
        }
        
        if (textElementFormatting.BackgroundArgb == defaultHighlightArgb)
        {
            styles |= InlineStyle.Marked;
        }

        return styles;
    }
    
    // Generates inline text blocks from formatting ranges
    private void GenerateInlineText(List<Segment> segments, StringBuilder sb, bool escapePipe, bool hardBreaksAsSpaces,
        bool atLineStart)
    {
        // Merging first lets one delimiter pair cover adjacent runs with identical styles, instead
        // of closing and reopening the delimiters between them.
        MergeEmpty(segments);
        List<InlineStyle> styleStack = new();
        foreach (var segment in segments)
        {
            // Place style delimiters before parsing the segment
            if (segment.Type != SegmentType.HardBreak)
            {
                // Hard breaks skip reconciliation, so styles open before a break stay open across
                // it.
                PlaceStyleDelimiters(styleStack, segment.Styles, sb);
            }
            switch (segment.Type)
            {
                case SegmentType.Text:
                    // Block-start escaping applies only at the very start (when atLineStart is
                    // set) or right after a written newline. Text that follows an opening
                    // delimiter is never treated as a line start.
                    var atStart = sb.Length == 0 ? atLineStart : sb[sb.Length - 1] == '\n';
                    sb.Append(EscapeText(segment.Text2, atStart, escapePipe));
                    break;
                case SegmentType.CodeInline:
                    // Pipes inside a code span in a table cell are still escaped, because GFM
                    // splits table rows on pipes before it parses inline content.
                    AppendCodeInline(sb, escapePipe ? segment.Text2.Replace("|", "\\|", StringComparison.Ordinal) : segment.Text2);
                    break;
                case SegmentType.Image:
                    AppendImageInline(sb, segment.Node!);
                    break;
                case SegmentType.FootnoteReference:
                    sb.Append("[^").Append(EscapeLabel(segment.Text2)).Append(']');
                    break;
                case SegmentType.RawHtml:
                    sb.Append(segment.Text2);
                    break;
                case SegmentType.Hyperlink:
                    AppendHyperlinkInline(sb, segment.Node!, escapePipe);
                    break;
                case SegmentType.HardBreak:
                    if (hardBreaksAsSpaces)
                    {
                        sb.Append(' ');
                    } else if (escapePipe)
                    {
                        // Cannot use a hard break on multiple lines of a table
                        sb.Append("<br>");
                        break;
                    }
                    else
                    {
                        // Writes two trailing spaces or a trailing backslash, as the options
                        // choose, then a newline. GetParagraphLines later splits on that newline
                        // into separate source lines.
                        sb.Append(_options.HardBreak == MarkdownHardBreak.TwoSpaces ? "  " : "\\");
                        sb.Append('\n');
                    }
                    break;
            }
        }
        
        // Close remaining
        PlaceStyleDelimiters(styleStack, 0, sb);
    }

    /// <summary>
    /// Walks from the end so that a chain of equal-style text segments collapses into its first
    /// member. With three such segments, the third merges into the second, then the second into the
    /// first.
    /// </summary>
    private static void MergeEmpty(List<Segment> segments)
    {
        for (var i = segments.Count - 1; i > 0; i--)
        {
            var segment = segments[i];
            if (segment.Type != SegmentType.Text)
            {
                continue;
            }

            segment = segments[i - 1];
            if (segment.Type != SegmentType.Text)
            {
                continue;
            }

            segment = segments[i];
            var actual = segment.Styles;
            segment = segments[i - 1];
            if (actual == segment.Styles)
            {
                segment = segments[i - 1];
                segments[i - 1] = segment with { Text2 = segments[i - 1].Text2 + segments[i].Text2 };
                segments.RemoveAt(i);
            }
        }
    }
    
    /// <summary>
    /// Keeps the longest common prefix of the open stack and the wanted styles in canonical order.
    /// It closes everything above that prefix, innermost first, then opens the rest. Example with
    /// '*' as the emphasis character: segments "a" (Bold), "b" (Bold+Strikethrough) and "c"
    /// (Strikethrough) give "**a~~b~~**~~c~~" after the final close.
    /// </summary>
    private void PlaceStyleDelimiters(List<InlineStyle> styleStack, InlineStyle actual, StringBuilder output)
    {
        List<InlineStyle> forwardStyles = new();
        foreach(var style in orderedInlineStyles)
        {
            if ((actual & style) != 0)
            {
                forwardStyles.Add(style);
            }
        }

        // Skip the common prefix of the two style lists (reuse delimiter pairs that are still open)
        int commonPrefixLength = 0;
        while (commonPrefixLength < styleStack.Count && commonPrefixLength < forwardStyles.Count &&
               styleStack[commonPrefixLength] == forwardStyles[commonPrefixLength])
        {
            commonPrefixLength++;
        }
        
        // Close the remaining mismatching styles (back to front)
        CloseStyles(styleStack, commonPrefixLength, output);
        
        // Open the remaining mismatching styles and add more
        for (int i = commonPrefixLength; i < forwardStyles.Count; i++)
        {
            output.Append(DelimiterFor(forwardStyles[i]));
            styleStack.Add(forwardStyles[i]);
        }
    }
    /// <summary>
    /// Pops down to targetCount, writing each delimiter again as its closer, since every style uses
    /// the same string to open and to close.
    /// </summary>
    private void CloseStyles(List<InlineStyle> styleStack, int targetCount, StringBuilder output)
    {
        // Close the remaining mismatching styles (back to front)
        for(int i = styleStack.Count - 1; i >= targetCount; i--)
        {
            output.Append(DelimiterFor(styleStack[i]));
            styleStack.RemoveAt(i);
        }
    }
    
    /// <summary>
    /// Only single flags arrive here, from orderedInlineStyles. Bold doubles the configured
    /// emphasis character and italic uses it once.
    /// </summary>
    private string DelimiterFor(InlineStyle style) =>
        style switch
        {
            InlineStyle.Bold => new string(_options.EmphasisChar, 2),
            InlineStyle.Italic => new string(_options.EmphasisChar, 1),
            InlineStyle.Strikethrough => "~~",
            InlineStyle.Underline => "++",
            InlineStyle.Marked => "==",
            InlineStyle.Superscript => "^",
            InlineStyle.Subscript => "~",
            _ => string.Empty,
        };

    private static void AppendCodeInline(StringBuilder sb, string code)
    {
        // Also covers the empty string, which keeps the code[0] access below in range. Empty code
        // becomes "` `", and code made only of spaces is written unchanged between single
        // backticks.
        if (IsAllSpaces(code))
        {
            // CommonMark code spans cannot be all spaces (leading/trailing space is stripped, unless the whole string is spaces)
            sb.Append('`').Append(code.Length == 0 ? " " : code).Append('`');
            return;
        }

        var longestRun = GetLongestCharRun(code, '`');
        // Uses one backtick more than the longest run inside, so the content cannot close the
        // span; "a`b" becomes "``a`b``".
        var ticks = new string('`', Math.Max(1, longestRun + 1));
        // CommonMark strips one space from each end when both ends are spaces, and a backtick at
        // an edge would join the fence. So a space is added on both sides, and "`x" becomes "`` `x
        // ``".
        var needsPadding = code[0] == '`' || code[code.Length - 1] == '`' || code[0] == ' ' || code[code.Length - 1] == ' ';
        sb.Append(ticks);
        if (needsPadding)
        {
            sb.Append(' ');
        }

        sb.Append(code);
        if (needsPadding)
        {
            sb.Append(' ');
        }

        sb.Append(ticks);
    }

    private static bool IsAllSpaces(String s)
    {
        foreach (char ch in s)
        {
            if (ch != ' ')
            {
                return false;
            }
        }
        return true;
    }

    private void AppendImageInline(StringBuilder sb, SnapshotNode node)
    {
        // Missing image data writes "![](<>)", because an empty destination is wrapped in angle
        // brackets.
        var image = node.CustomData as ImageData ?? new ImageData(string.Empty, null, string.Empty);
        sb.Append("![");
        sb.Append(EscapeLabel(image.Alt));
        sb.Append("](");
        sb.Append(FormatLinkDestination(image.Url, image.Title));
        sb.Append(')');
    }

    // ---------------------------------------------------------------------
    // Tables
    // ---------------------------------------------------------------------

    private void WriteTable(SnapshotNode node)
    {
        // Rows are gathered through row groups at any depth. The column count is the widest row,
        // and shorter rows are padded with empty cells.
        var rows = new List<SnapshotNode>();
        CollectRows(node, rows);

        if (rows.Count == 0)
        {
            return;
        }

        var columnCount = 0;
        foreach (var row in rows)
        {
            columnCount = Math.Max(columnCount, row.Children.Count);
        }

        if (columnCount == 0)
        {
            return;
        }

        // Only the first row's CustomData decides whether there is a header; a later flagged row
        // is written as a body row.
        var hasHeaderRow = rows[0].CustomData is true;

        string[][] cells = new string[rows.Count][];
        for (var i = 0; i < rows.Count; i++)
        {
            var rowCells = new string[columnCount];
            for (var j = 0; j < columnCount; j++)
            {
                rowCells[j] = j < rows[i].Children.Count ? GenerateCellContent(rows[i].Children[j]) : string.Empty;
            }

            cells[i] = rowCells;
        }

        // Column alignment from the first row whose cell in that column sets one.
        var alignments = ResolveColumnAlignments(rows, columnCount);

        if (hasHeaderRow)
        {
            WriteTableRow(cells[0]);
        }
        else
        {
            // GFM tables require a header row, so a table without one gets an empty header, such
            // as "|  |  |" for two columns.
            string[] emptyHeader = new string[columnCount];
            Array.Fill(emptyHeader, string.Empty);
            WriteTableRow(emptyHeader);
        }

        string[] separator = new string[columnCount];
        for (var i = 0; i < columnCount; i++)
        {
            // A column with no resolved alignment gets "---", which leaves its alignment
            // unspecified.
            separator[i] = alignments[i] switch
            {
                TextAlignment.Center => ":---:",
                TextAlignment.Right => "---:",
                TextAlignment.Left => ":---",
                _ => "---",
            };
        }
        WriteTableRow(separator);

        for (var r = hasHeaderRow ? 1 : 0; r < cells.Length; r++)
        {
            WriteTableRow(cells[r]);
        }
    }

    /// <summary>
    /// Rows inside groups are appended in tree order, and children of any other kind are ignored.
    /// </summary>
    private static void CollectRows(SnapshotNode node, List<SnapshotNode> rows)
    {
        foreach (var child in node.Children)
        {
            if (child.Kind == TextDocumentNodeKind.TableRow)
            {
                rows.Add(child);
            }
            else if (child.Kind == TextDocumentNodeKind.TableRowGroup)
            {
                CollectRows(child, rows);
            }
        }
    }

    /// <summary>
    /// Scans rows top to bottom. A column takes the alignment of the first cell whose first child
    /// is a block with an alignment set, and later rows cannot change it.
    /// </summary>
    private static TextAlignment?[] ResolveColumnAlignments(List<SnapshotNode> rows, int columnCount)
    {
        TextAlignment?[] alignments = new TextAlignment?[columnCount];
        foreach (var row in rows)
        {
            for (var c = 0; c < Math.Min(columnCount, row.Children.Count); c++)
            {
                if (alignments[c] is not null)
                {
                    continue;
                }

                var cell = row.Children[c];
                if (cell.Children.Count > 0 &&
                    cell.Children[0] is BlockSnapshotNode block &&
                    block.BlockFormatting.TextAlignment is { } alignment)
                {
                    alignments[c] = alignment;
                }
            }
        }

        return alignments;
    }

    /// <summary>
    /// A table row must fit on one line, so the children's inline texts are joined with
    /// "&lt;br&gt;", and any newline left inside a text also becomes "&lt;br&gt;". Children with no
    /// text and no children are skipped without adding a separator.
    /// </summary>
    private string GenerateCellContent(SnapshotNode cell)
    {
        StringBuilder sb = new(); 
        var isFirstParagraph = true;
        foreach (var child in cell.Children)
        {
            var paragraph = GenerateInlineText(child, true, false, false);
            if (paragraph.Length == 0 && child.Children.Count == 0)
            {
                continue;
            }

            if (!isFirstParagraph)
            {
                sb.Append("<br>");
            }

            sb.Append(paragraph.Replace("\n", "<br>", StringComparison.Ordinal));
            isFirstParagraph = false;
        }

        return sb.ToString();
    }

    /// <summary>
    /// Writes a row such as "| a | b |". The cells must already be escaped and on one line.
    /// </summary>
    private void WriteTableRow(string[] cells)
    {
        StringBuilder line = new();
        line.Append('|');
        foreach (var cell in cells)
        {
            line.Append(' ');
            line.Append(cell);
            line.Append(" |");
        }

        WriteSourceLine(line.ToString());
    }

    // ---------------------------------------------------------------------
    // Escaping
    // ---------------------------------------------------------------------

    private static string EscapeLabel(string label)
    {
        // Backslash-escapes '[', ']' and '\' so that a label or alt text cannot end its brackets
        // early; "a[1]" becomes "a\[1\]".
        StringBuilder sb = new(label.Length + 4);
        foreach (var c in label)
        {
            if (c == '[' || c == ']' || c == '\\')
            {
                sb.Append('\\');
            }
            sb.Append(c);
        }

        return sb.ToString();
    }
    
    /// <summary>
    /// Escapes regular text so it parses back to the same content.
    /// </summary>
    private static string EscapeText(string text, bool atLineStart, bool escapePipe)
    {
        StringBuilder sb = new(text.Length + 8);
        // At a line start, the block-marker check may write the first characters itself. It
        // returns how many it consumed, and the loop resumes after them.
        var index = atLineStart ? EscapeLineLeadingMarkup(text, sb) : 0;
        for (; index < text.Length; index++)
        {
            var c = text[index];
            switch (c)
            {
                case '\\': // Backslash needs to escape always as the character following implicitly means text
                case '<': // Prevent Html etc.
                case '*': // Incomplete emphasis
                case '_': // Incomplete emphasis
                case '~': // Incomplete strikethrough/subscript
                case '`': // Incomplete inline code
                case '^': // Incomplete superscript
                case '[':
                case ']':
                    sb.Append('\\').Append(c);
                    break;
                // '+' and '=' are escaped only when doubled, since "++" and "==" are the underline
                // and mark delimiters. Only the first of the pair gets the backslash, so "a==b"
                // becomes "a\==b".
                case '+':
                    if (index + 1 < text.Length && text[index + 1] == '+')
                        sb.Append('\\').Append(c);
                    else
                        sb.Append(c);
                    break;
                case '=':
                    if (index + 1 < text.Length && text[index + 1] == '=')
                        sb.Append('\\').Append(c);
                    else
                        sb.Append(c);
                    break;
                // An ampersand followed by a letter or '#' could be read back as an entity
                // reference such as "&amp;", so it is escaped.
                case '&':
                    if (index + 1 < text.Length && (Char.IsAsciiLetter(text[index + 1]) || text[index + 1] == '#'))
                        sb.Append("\\&"); // Escape entity-like text
                    else
                        sb.Append(c);
                    break;
                case '|': // Escape for tables
                    if (escapePipe)
                        sb.Append("\\|");
                    else
                        sb.Append(c);
                    break;
                default:
                    sb.Append(c);
                    break;
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Escapes a leading character that would otherwise start a block. '-', '&gt;' and '=' are
    /// always escaped; '+' only when it is alone or followed by a space. A run of '#' is escaped
    /// only when a space or the end follows it, so "#tag" is left as is but "## x" becomes "\## x".
    /// </summary>
    private static int EscapeLineLeadingMarkup(string text, StringBuilder sb)
    {
        if (text.Length == 0)
        {
            return 0;
        }

        switch (text[0])
        {
            case '-':
            case '>':
            case '=':
                sb.Append('\\').Append(text[0]);
                return 1;
            case '+':
                if (text.Length == 1 || text[1] == ' ')
                {
                    sb.Append('\\').Append(text[0]);
                    return 1;
                }

                return 0;
            case '#':
                var hashCount = 0;
                while (hashCount < text.Length && text[hashCount] == '#')
                {
                    hashCount++;
                }

                if (hashCount == text.Length || text[hashCount] == ' ')
                {
                    sb.Append('\\').Append('#');
                    return 1;
                }

                return 0;
            // Digits followed by '.' or ')' and then a space or the end would start an ordered
            // list. The digits are copied and the delimiter escaped, so "12. x" becomes "12\. x"
            // and the method returns 3.
            default:
                if (!Char.IsAsciiDigit(text[0]))
                {
                    return 0;
                }

                var digitCount = 0;
                while (digitCount < text.Length && Char.IsAsciiDigit(text[digitCount]))
                {
                    digitCount++;
                }

                if (digitCount < text.Length 
                    && (text[digitCount] == '.' || text[digitCount] == ')') 
                    && (digitCount + 1 == text.Length || text[digitCount + 1] == ' '))
                {
                    sb.Append(text, 0, digitCount);
                    sb.Append('\\').Append(text[digitCount]);
                    return digitCount + 1;
                }

                return 0;
        }
    }
    
    // ---------------------------------------------------------------------
    // Values
    // ---------------------------------------------------------------------

    private static string FormatLinkDestination(string destination, string? title)
    {
        // Angle brackets allow an empty destination, and spaces or parentheses that would
        // otherwise end the link. In the title, backslashes and quotes are escaped, so "a b.png"
        // with the title say "hi" gives <a b.png> "say \"hi\"".
        var needsAngleBrackets = destination.Length == 0
                                 || destination.Contains(' ', StringComparison.Ordinal)
                                 || destination.Contains('(', StringComparison.Ordinal)
                                 || destination.Contains(')', StringComparison.Ordinal);
        var formatted = needsAngleBrackets ? "<" + destination + ">" : destination;
        if (title is not null)
        {
            formatted += " \"" + title.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        return formatted;
    }

    /// <summary>
    /// Started is set by BuildLinePrefix once the first line inside this container has been
    /// written.
    /// </summary>
    private sealed class LinePrefix
    {
        public LinePrefix(string firstPrefix, string continuationPrefix)
        {
            FirstPrefix = firstPrefix;
            ContinuationPrefix = continuationPrefix;
        }

        public string FirstPrefix { get; }
        public string ContinuationPrefix { get; }
        public bool Started { get; set; }
    }
    
    /// <summary>
    /// Text2 holds the run text, code, footnote label or raw HTML, depending on Type. Node is set
    /// only for images and hyperlinks.
    /// </summary>
    private readonly record struct Segment(SegmentType Type, InlineStyle Styles, string Text2, SnapshotNode? Node);
    
}
