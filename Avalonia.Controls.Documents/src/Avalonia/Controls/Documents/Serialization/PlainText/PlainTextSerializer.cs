/*
 * Converts between plain text and document snapshots. Parsing splits the text at mandatory Unicode
 * line breaks into paragraphs and trims the trailing line feed, carriage return and form feed
 * characters from each one. A trimmed form feed becomes a page break after that paragraph. Writing
 * wraps the output in a filter that drops U+FFFC, then walks the top-level blocks of the main
 * document and then of each footnote. It renders paragraphs as lines, list items with markers, and
 * tables as padded columns. A prevWasCellContent flag is passed by reference through every writer,
 * so each line knows whether the earlier output ended without a break and needs a line feed first.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Media.TextFormatting.Unicode;

namespace Avalonia.Controls.Documents.Serialization.PlainText;

/// <summary>
/// Serializes document snapshots to plain text.
/// </summary>
public sealed class PlainTextSerializer : IDocumentSerializer
{
    /// <summary>
    /// Stripped from serialized output in two places. The filter writer removes it from text
    /// written directly, and CollectCellTexts removes it explicitly from cell text, which is built
    /// in a StringBuilder outside the filter.
    /// </summary>
    const char ObjectReplacementCharacter = '\uFFFC';

    /// <summary>
    /// Default encoding without BOM.
    /// </summary>
    public static readonly Encoding DefaultEncoding = new UTF8Encoding(false);

    /// <summary>
    /// Used for writing and as the fallback for reading; a byte order mark found in the input
    /// overrides it when deserializing.
    /// </summary>
    readonly Encoding _encoding;

    /// <inheritdoc/>
    public async Task<DocumentSnapshot> DeserializeAsync(
        Stream stream,
        CancellationToken cancellationToken = default)
        => await Task.Run(() => Deserialize(stream, cancellationToken), cancellationToken);

    /// <inheritdoc/>
    public async Task SerializeAsync(
        DocumentSnapshot snapshot,
        Stream stream,
        CancellationToken cancellationToken = default)
        => await Task.Run(() => Serialize(snapshot, stream, cancellationToken), cancellationToken);

    /// <summary>
    /// Creates a serializer using UTF-8 without BOM.
    /// </summary>
    public PlainTextSerializer()
        : this(DefaultEncoding)
    {
    }

    /// <summary>
    /// Creates a serializer with the specified encoding.
    /// </summary>
    public PlainTextSerializer(Encoding encoding)
    {
        _encoding = encoding ?? throw new ArgumentNullException(nameof(encoding));
    }

    /// <inheritdoc/>
    public string FormatName => "PlainText";

    /// <inheritdoc/>
    public string FileExtension => ".txt";

    /// <inheritdoc/>
    public string MimeType => "text/plain";

    /// <inheritdoc/>
    public bool CanRead => true;

    /// <inheritdoc/>
    public bool CanWrite => true;

    /// <summary>
    /// Deserializes plain text from the stream into an immutable document snapshot.
    /// </summary>
    public DocumentSnapshot Deserialize(
        Stream stream,
        CancellationToken cancellationToken = default)
    {
        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (!stream.CanRead)
        {
            throw new ArgumentException("Stream must be readable.", nameof(stream));
        }

        // Checked once before reading; ReadToEnd and Parse do not observe the token afterwards.
        cancellationToken.ThrowIfCancellationRequested();

        string text;
        // leaveOpen keeps the caller's stream usable after the reader is disposed. The whole
        // stream is read into one string before parsing starts.
        using (var reader = new StreamReader(stream, _encoding, detectEncodingFromByteOrderMarks: true, bufferSize: 4096, leaveOpen: true))
        {
            text = reader.ReadToEnd();
        }

        // Both Deserialize overloads end in Parse, so stream and string input produce the same
        // structure.
        return Parse(text);
    }

    /// <summary>
    /// Deserializes plain text into an immutable document snapshot.
    /// </summary>
    public DocumentSnapshot Deserialize(string text)
    {
        if (text is null)
        {
            throw new ArgumentNullException(nameof(text));
        }

        return Parse(text);
    }

    /// <inheritdoc/>
    public void Serialize(DocumentSnapshot snapshot, Stream stream, CancellationToken cancellationToken = default)
    {
        if (snapshot is null)
        {
            throw new ArgumentNullException(nameof(snapshot));
        }

        if (stream is null)
        {
            throw new ArgumentNullException(nameof(stream));
        }

        if (!stream.CanWrite)
        {
            throw new ArgumentException("Stream must be writable.", nameof(stream));
        }

        cancellationToken.ThrowIfCancellationRequested();

        // leaveOpen leaves the caller's stream open when the writer is disposed at the end of the
        // method.
        using var writer = new StreamWriter(stream, _encoding, bufferSize: 4096, leaveOpen: true);
        // Shares SerializeCore with the string overload; only this path can be cancelled.
        SerializeCore(snapshot, writer, cancellationToken);
        writer.Flush();
    }

    /// <summary>
    /// Serializes the document snapshot to plain text.
    /// </summary>
    public string Serialize(DocumentSnapshot snapshot)
    {
        if (snapshot is null)
        {
            throw new ArgumentNullException(nameof(snapshot));
        }

        // Same walk as the stream overload, collected in memory with no cancellation.
        using var writer = new StringWriter();
        SerializeCore(snapshot, writer, CancellationToken.None);
        return writer.ToString();
    }

    /// <inheritdoc/>
    public bool CanDeserialize(Stream? stream)
    {
        // Any readable stream qualifies; its content is not inspected.
        return stream is not null && stream.CanRead;
    }

    /// <summary>
    /// Builds one paragraph per mandatory line break. For "a\r\nb" the first mandatory break wraps
    /// at 3, because CR LF is not split. Trimming then leaves "a", and the next paragraph starts at
    /// 3.
    /// </summary>
    static DocumentSnapshot Parse(string text)
    {
        var builder = DocumentSnapshotBuilder.Create();
        // Null or empty input still yields a document with one empty paragraph.
        if (string.IsNullOrEmpty(text))
        {
            builder.AddParagraph();
            return builder.Build();
        }

        ReadOnlyMemory<char> textMemory = text.AsMemory();
        // Only a capacity hint, assuming about 40 characters per line with a floor of 4. A
        // 1000-character text reserves (1000 + 39) / 40 = 25 slots.
        int estimatedLineCount = Math.Max(4, (text.Length + 39) / 40);
        builder.SetRootCapacity(estimatedLineCount);

        var breaker = new LineBreakEnumerator(text.AsSpan());
        int paragraphStart = 0;
        while (breaker.MoveNext(out Avalonia.Media.TextFormatting.Unicode.LineBreak lineBreak))
        {
            // Optional break opportunities, such as after spaces, are skipped; only mandatory
            // breaks end a paragraph.
            if (!lineBreak.Required)
            {
                continue;
            }

            // PositionWrap lies after the break characters, so they are trimmed back off the end
            // below.
            int paragraphEnd = lineBreak.PositionWrap;
            bool hasPageBreak = false;
            // Stops at paragraphStart, so a line made only of break characters becomes an empty
            // paragraph and does not reach into the previous one. A form feed anywhere in the
            // trimmed run marks a page break.
            while (paragraphEnd > paragraphStart && IsParagraphBreakChar(text[paragraphEnd - 1]))
            {
                hasPageBreak |= text[paragraphEnd - 1] == '\f';
                paragraphEnd--;
            }

            // Slicing the memory does not copy the string at this point.
            builder.AddParagraph(textMemory.Slice(paragraphStart, paragraphEnd - paragraphStart));
            if (hasPageBreak)
            {
                // Emitted after the paragraph whose trailing break run held the form feed.
                builder.AddPageBreak();
            }

            // The next paragraph starts after the whole break run, not at the trimmed end.
            paragraphStart = lineBreak.PositionWrap;
        }

        // Text after the last mandatory break becomes the final paragraph. If the text ends
        // exactly at a break, the else branch adds an empty paragraph, so a trailing line break is
        // kept as an empty last line.
        if (paragraphStart < text.Length)
        {
            builder.AddParagraph(textMemory.Slice(paragraphStart, text.Length - paragraphStart));
        }
        else
        {
            builder.AddParagraph();
        }

        return builder.Build();
    }

    static bool IsParagraphBreakChar(char value)
    {
        return value is '\n' or '\r' or '\f';
    }

    /// <summary>
    /// hadAnyBlock and prevWasCellContent are shared by the main scope and every footnote, so
    /// footnote text continues the same line-separation bookkeeping.
    /// </summary>
    static void SerializeCore(DocumentSnapshot snapshot, TextWriter output, CancellationToken cancellationToken)
    {
        // All later writes, including the raw fallback below, pass through the filter, so U+FFFC
        // placeholders are dropped from the output.
        output = new ReplacementCharFilterWriter(output);
        bool hadAnyBlock = false;
        bool prevWasCellContent = false;
        WriteScope(snapshot, output, ref prevWasCellContent, ref hadAnyBlock, cancellationToken);

        // Visit footnote bodies too so their text is not dropped.
        foreach (FootnoteSnapshot footnote in snapshot.Footnotes)
        {
            WriteScope(footnote.Content, output, ref prevWasCellContent, ref hadAnyBlock, cancellationToken);
        }

        // Taken only when no block was written in any scope but the main snapshot has text. That
        // text is then written unstructured.
        if (!hadAnyBlock && snapshot.TextLength > 0)
        {
            cancellationToken.ThrowIfCancellationRequested();
            snapshot.WriteTextTo(0, snapshot.TextLength, output);
        }
    }

    static void WriteScope(DocumentSnapshot scope, TextWriter output, ref bool prevWasCellContent, ref bool hadAnyBlock, CancellationToken cancellationToken)
    {
        foreach (SnapshotNode block in IterateTopLevelBlocks(scope.Root))
        {
            // Cancellation is checked between top-level blocks, so a single large list or table is
            // written in full once started.
            cancellationToken.ThrowIfCancellationRequested();

            switch (block.Kind)
            {
                case TextDocumentNodeKind kList when kList == TextDocumentNodeKind.List:
                    WriteList(scope, block, output, ref prevWasCellContent);
                    hadAnyBlock = true;
                    break;
                case TextDocumentNodeKind kTable when kTable == TextDocumentNodeKind.Table:
                    WriteTable(scope, block, output, ref prevWasCellContent);
                    hadAnyBlock = true;
                    break;
                case TextDocumentNodeKind kParagraph when kParagraph == TextDocumentNodeKind.Paragraph:
                    WriteParagraph(scope, block, output, ref prevWasCellContent);
                    hadAnyBlock = true;
                    break;
                default:
                    foreach (SnapshotNode child in IterateChildBlocks(block))
                    {
                        WriteParagraph(scope, child, output, ref prevWasCellContent);
                        hadAnyBlock = true;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// A paragraph flagged PageBreakBefore gets a form feed in front of it. Otherwise it gets a
    /// line feed only when the earlier output did not already end in a break.
    /// </summary>
    static void WriteParagraph(
        DocumentSnapshot scope,
        SnapshotNode paragraph,
        TextWriter output,
        ref bool prevWasCellContent)
    {
        if (paragraph is BlockSnapshotNode { BlockFormatting.PageBreakBefore: true })
        {
            output.Write('\f');
        }
        else if (prevWasCellContent)
        {
            output.Write('\n');
        }

        int paragraphLength = paragraph.Length;
        if (paragraphLength > 0)
        {
            scope.WriteTextTo(paragraph, output);
            // Only the paragraph's last UTF-16 unit is read. If it is a line feed, carriage return
            // or form feed, the next line needs no separator.
            Codepoint last = Codepoint.ReadAt(scope.GetTextMemory(
                paragraph.StartOffset + paragraphLength - 1, 1).Span, 0, out _);
            prevWasCellContent = last.Value is not ('\n' or '\r' or '\f');
        }
        else
        {
            // An empty paragraph still sets the flag, so the following line starts on a new line
            // and the empty line survives. Paragraphs "", "" and "x" give "\n\nx", which is three
            // lines.
            prevWasCellContent = true;
        }
    }

    /// <summary>
    /// Numbering starts at the list's StartIndex, or 1 if the node is not a ListSnapshotNode, which
    /// also falls back to disc markers. Only ListItem children print or consume a number.
    /// </summary>
    static void WriteList(DocumentSnapshot scope, SnapshotNode list, TextWriter output, ref bool prevWasCellContent)
    {
        ListSnapshotNode? listNode = list as ListSnapshotNode;
        Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle style = (list as ListSnapshotNode)?.ListFormatting.MarkerStyle
            ?? Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Disc;
        int itemIndex = listNode?.ListFormatting.StartIndex ?? 1;

        foreach (SnapshotNode child in list.Children)
        {
            if (child.Kind != TextDocumentNodeKind.ListItem)
            {
                continue;
            }

            WriteListItem(scope, child, style, itemIndex, output, ref prevWasCellContent);
            itemIndex++;
        }
    }

    /// <summary>
    /// Each paragraph inside the item goes on its own line. The first carries the marker, and later
    /// ones are indented by spaces of the marker's length, so after "3. " continuation lines start
    /// with three spaces.
    /// </summary>
    static void WriteListItem(
        DocumentSnapshot scope,
        SnapshotNode item,
        Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle style,
        int itemIndex,
        TextWriter output,
        ref bool prevWasCellContent)
    {
        string markerText = GetMarkerText(style, itemIndex);
        bool isFirstInItem = true;

        foreach (SnapshotNode contentNode in IterateChildBlocks(item))
        {
            // A line feed goes first unless the previous output already ended in a break.
            if (prevWasCellContent)
            {
                output.Write('\n');
            }

            if (isFirstInItem)
            {
                output.Write(markerText);
                isFirstInItem = false;
            }
            else
            {
                output.Write(new string(' ', markerText.Length));
            }

            int contentLength = contentNode.Length;
            if (contentLength > 0)
            {
                scope.WriteTextTo(contentNode, output);
                Codepoint last = Codepoint.ReadAt(scope.GetTextMemory(
                    contentNode.StartOffset + contentLength - 1, 1).Span, 0, out _);
                // Content ending in a break character needs no separating line feed before the
                // next line.
                prevWasCellContent = !last.IsBreakChar;
            }
            else
            {
                prevWasCellContent = true;
            }
        }
    }

    /// <summary>
    /// Markers include their trailing space. None gives an empty marker, so continuation lines get
    /// no indent, and unrecognized styles fall back to a bullet.
    /// </summary>
    static string GetMarkerText(Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle style, int index)
    {
        return style switch
        {
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.None => "",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Disc => "• ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Circle => "○ ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Square => "■ ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Box => "□ ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.Decimal => $"{index}. ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.LowerLatin => $"{ToLatin(index, lowercase: true)}. ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.UpperLatin => $"{ToLatin(index, lowercase: false)}. ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.LowerRoman => ToRoman(index).ToLowerInvariant() + ". ",
            Avalonia.Controls.Documents.Primitives.DocumentNodes.TextMarkerStyle.UpperRoman => ToRoman(index) + ". ",
            _ => "• "
        };
    }

    /// <summary>
    /// Wraps every 26 items without doubling letters: index 27 gives (27 - 1) % 26 = 0, which is
    /// 'a' again. Indices below 1 are treated as 1.
    /// </summary>
    static char ToLatin(int index, bool lowercase)
    {
        if (index < 1) index = 1;
        return (char)((index - 1) % 26 + (lowercase ? 'a' : 'A'));
    }

    /// <summary>
    /// Greedy subtraction over the value table, which includes the subtractive pairs. 14 takes X,
    /// leaving 4, then IV, giving "XIV". Values below 1 print "I", and values above 3999 fall back
    /// to decimal digits.
    /// </summary>
    static string ToRoman(int index)
    {
        if (index < 1)
        {
            return "I";
        }

        if (index > 3999)
        {
            return index.ToString();
        }

        (int value, string numeral)[] values =
        {
            (1000, "M"), (900, "CM"), (500, "D"), (400, "CD"), (100, "C"), (90, "XC"),
            (50, "L"), (40, "XL"), (10, "X"), (9, "IX"), (5, "V"), (4, "IV"), (1, "I")
        };

        var builder = new StringBuilder(8);
        foreach ((int value, string numeral) in values)
        {
            while (index >= value)
            {
                builder.Append(numeral);
                index -= value;
            }
        }
        return builder.ToString();
    }

    /// <summary>
    /// Works in two passes. First it collects each row's cell texts, from rows directly under the
    /// table or inside row groups. Then it sizes each column to its widest cell and writes the rows
    /// padded and joined by " | ".
    /// </summary>
    static void WriteTable(DocumentSnapshot scope, SnapshotNode table, TextWriter output, ref bool prevWasCellContent)
    {
        var rows = new List<List<string>>();
        int maxCols = 0;

        foreach (SnapshotNode child in table.Children)
        {
            if (child.Kind == TextDocumentNodeKind.TableRowGroup)
            {
                foreach (SnapshotNode row in child.Children)
                {
                    if (row.Kind == TextDocumentNodeKind.TableRow)
                    {
                        List<string> cells = CollectCellTexts(scope, row);
                        rows.Add(cells);
                        maxCols = Math.Max(maxCols, cells.Count);
                    }
                }
            }
            else if (child.Kind == TextDocumentNodeKind.TableRow)
            {
                List<string> cells = CollectCellTexts(scope, child);
                rows.Add(cells);
                maxCols = Math.Max(maxCols, cells.Count);
            }
        }

        // A table without rows writes nothing and leaves prevWasCellContent unchanged.
        if (rows.Count == 0)
        {
            return;
        }

        int[] widths = new int[maxCols];
        foreach (List<string> row in rows)
        {
            for (int i = 0; i < row.Count; i++)
            {
                widths[i] = Math.Max(widths[i], row[i].Length);
            }
        }

        for (int i = 0; i < widths.Length; i++)
        {
            // Minimum width of 3. Columns holding "a" and "bcde" get widths 3 and 4, so the row
            // prints as "a   | bcde".
            widths[i] = Math.Max(widths[i], 3);
        }

        foreach (List<string> row in rows)
        {
            if (prevWasCellContent)
            {
                output.Write('\n');
            }

            for (int colIndex = 0; colIndex < maxCols; colIndex++)
            {
                if (colIndex > 0)
                {
                    output.Write(" | ");
                }

                // Rows with fewer cells than maxCols are padded with empty cells so the separators
                // stay aligned.
                string cellText = colIndex < row.Count ? row[colIndex] : "";
                output.Write(cellText.PadRight(widths[colIndex]));
            }

            // Rows end without a line feed; the flag makes the next row or line start with one.
            prevWasCellContent = true;
        }
    }

    /// <summary>
    /// Joins each cell's paragraphs with a single space. Non-cell children of the row are skipped,
    /// so column positions count cells only.
    /// </summary>
    static List<string> CollectCellTexts(DocumentSnapshot scope, SnapshotNode row)
    {
        var texts = new List<string>();
        foreach (SnapshotNode child in row.Children)
        {
            if (child.Kind != TextDocumentNodeKind.TableCell)
            {
                continue;
            }

            var cellBuilder = new StringBuilder();
            bool firstParagraph = true;

            foreach (var paragraph in IterateChildBlocks(child))
            {
                if (!firstParagraph)
                {
                    cellBuilder.Append(' ');
                }

                firstParagraph = false;
                scope.WriteTextTo(paragraph, cellBuilder);
            }

            // Removed before the text is stored because WriteTable measures these strings for
            // column widths, and a placeholder would widen the column even though the filter drops
            // it later.
            cellBuilder.Replace(ObjectReplacementCharacter.ToString(), string.Empty);
            texts.Add(cellBuilder.ToString());
        }
        return texts;
    }

    /// <summary>
    /// Depth-first walk that yields the outermost paragraph, list or table on each branch and does
    /// not descend into it. Blocks nested inside lists or tables are left to those writers, and
    /// other nodes are looked through.
    /// </summary>
    static IEnumerable<SnapshotNode> IterateTopLevelBlocks(SnapshotNode node)
    {
        foreach (SnapshotNode child in node.Children)
        {
            if (IsBlockNode(child.Kind))
            {
                yield return child;
                continue;
            }

            foreach (SnapshotNode block in IterateTopLevelBlocks(child))
            {
                yield return block;
            }
        }
    }

    static bool IsBlockNode(TextDocumentNodeKind kind)
    {
        return kind == TextDocumentNodeKind.Paragraph ||
               kind == TextDocumentNodeKind.List ||
               kind == TextDocumentNodeKind.Table;
    }

    /// <summary>
    /// Yields every paragraph under a node in document order and stops descending at each
    /// paragraph. A list nested inside a list item is therefore flattened into plain paragraphs of
    /// that item.
    /// </summary>
    static IEnumerable<SnapshotNode> IterateChildBlocks(SnapshotNode block)
    {
        if (block.Kind == TextDocumentNodeKind.Paragraph)
        {
            yield return block;
            yield break;
        }

        foreach (SnapshotNode child in block.Children)
        {
            foreach (SnapshotNode descendant in IterateChildBlocks(child))
            {
                yield return descendant;
            }
        }
    }

    /// <summary>
    /// Forwards writes to the wrapped writer minus U+FFFC. The char, string, char-array and span
    /// overrides all route into the char or span path.
    /// </summary>
    sealed class ReplacementCharFilterWriter : TextWriter
    {
        private readonly TextWriter _writer;

        public ReplacementCharFilterWriter(TextWriter writer)
        {
            _writer = writer;
        }

        public override Encoding Encoding => _writer.Encoding;

        public override void Write(char value)
        {
            if (value == ObjectReplacementCharacter)
            {
                return;
            }

            _writer.Write(value);
        }

        public override void Write(string? value)
        {
            if (value is null)
            {
                return;
            }

            Write(value.AsSpan());
        }

        public override void Write(char[]? buffer, int index, int count)
        {
            Write((ReadOnlySpan<char>)buffer.AsSpan(index, count));
        }

        public override void Write(ReadOnlySpan<char> buffer)
        {
            while (!buffer.IsEmpty)
            {
                int replacementIndex = buffer.IndexOf(ObjectReplacementCharacter);
                if (replacementIndex < 0)
                {
                    _writer.Write(buffer);
                    return;
                }

                if (replacementIndex > 0)
                {
                    _writer.Write(buffer.Slice(0, replacementIndex));
                }

                // Moving past the placeholder guarantees progress, so the loop runs once per
                // placeholder plus at most one final pass.
                buffer = buffer.Slice(replacementIndex + 1);
            }
        }
    }
}
