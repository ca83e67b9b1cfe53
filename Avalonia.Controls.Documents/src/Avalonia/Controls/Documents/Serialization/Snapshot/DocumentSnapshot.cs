using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Text;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

/// <summary>
/// An immutable snapshot of a <see cref="TextDocument"/>: its node tree, its text store,
/// and its page bands and footnotes at capture time.
/// </summary>
public sealed class DocumentSnapshot
{
    internal TextStore? Store { get; }

    /// <summary>The root of the snapshot tree (the document node).</summary>
    public SnapshotNode Root { get; }

    /// <summary>Document length in UTF-16 code units (matches the source document's <see cref="TextDocument.Length"/>).</summary>
    public int TextLength { get; }

    /// <summary>The source document's modification stamp at capture time.</summary>
    public long Generation { get; }

    /// <summary>Page geometry of the source document at capture time.</summary>
    public DocumentFormatting DocumentFormatting { get; internal set; }

    /// <summary>Named page bands (headers / footers) captured from the document, recursing
    /// into their content, in the document's order. Empty when none.</summary>
    public IReadOnlyList<PageBandSnapshot> PageBands { get; internal set; } = [];

    /// <summary>Footnotes captured from the document, in the document's order. Empty when none.</summary>
    public IReadOnlyList<FootnoteSnapshot> Footnotes { get; internal set; } = [];

    /// <summary>Gets the index of the page band with the given <paramref name="id"/> in
    /// <see cref="PageBands"/>, or -1 if no band has that id.</summary>
    public int IndexOfPageBand(Guid id)
    {
        for (var i = 0; i < PageBands.Count; i++)
        {
            if (PageBands[i].Id == id)
            {
                return i;
            }
        }

        return -1;
    }

    /// <summary>Returns the footnote with the given <paramref name="noteId"/>, or <c>null</c>
    /// if there is none. Linear search.</summary>
    public FootnoteSnapshot? FindFootnote(int noteId)
    {
        for (var i = 0; i < Footnotes.Count; i++)
        {
            if (Footnotes[i].NoteId == noteId)
            {
                return Footnotes[i];
            }
        }

        return null;
    }

    /// <summary>Returns the 1-based ordinal of the footnote with the given id, or 0 if not found.</summary>
    public int GetFootnoteOrdinal(int noteId)
    {
        for (var i = 0; i < Footnotes.Count; i++)
        {
            if (Footnotes[i].NoteId == noteId)
            {
                // The ordinal is the position in Footnotes plus one, for example the third
                // captured note gives 3. Zero is kept free to mean not found.
                return i + 1;
            }
        }

        return 0;
    }

    /// <summary>
    /// Captures a snapshot of <paramref name="document"/>: its text store, node tree,
    /// page setup, page bands and footnotes.
    /// </summary>
    internal DocumentSnapshot(TextDocument document)
    {
        if (document is null) throw new ArgumentNullException(nameof(document));

        Store = document.TextBuffer.CaptureStore();
        TextLength = document.Length;
        Generation = document.ModificationStamp;
        DocumentFormatting = document.PageSetup;
        var captured = Capture(document.RootNode);
        // Capture returns null only when the root itself is a UI container kind. The fallback
        // keeps Root non-null and spans the whole text with default formatting.
        Root = captured ?? new BlockSnapshotNode(
            document.RootNode.Kind,
            startOffset: 0,
            length: TextLength,
            blockFormatting: global::Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting.Default,
            children: SnapshotNode.EmptyChildren,
            textElementFormatting: default);

        // When the root carries no formatting of its own, the document's default text
        // formatting surfaces on the root node.
        if (Root.TextElementFormatting.Equals(default(TextElementFormatting))
            && !document.DefaultTextFormatting.Equals(default(TextElementFormatting)))
        {
            // The root is rebuilt rather than mutated because TextElementFormatting is set only
            // through the constructor. FormatMetadata and CustomData are copied across so the host
            // data captured on the node is not lost.
            Root = new BlockSnapshotNode(
                Root.Kind,
                Root.StartOffset,
                Root.Length,
                (Root as BlockSnapshotNode)?.BlockFormatting ?? global::Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting.Default,
                Root.Children,
                document.DefaultTextFormatting ?? default)
            {
                FormatMetadata = Root.FormatMetadata,
                CustomData = Root.CustomData,
            };
        }

        // This runs after the rebuild above, so host data fills only what neither the captured
        // root nor the rebuild already set. An existing root value always wins over the document's
        // HostData and HostState.
        Root.FormatMetadata ??= document.HostData;
        Root.CustomData ??= document.HostState;

        // Capture page bands (recursing into each band's own document). Empty when none.
        if (document.PageBands.Count > 0)
        {
            var bands = new PageBandSnapshot[document.PageBands.Count];
            for (var i = 0; i < bands.Length; i++)
            {
                var b = document.PageBands[i];
                // Each band is captured through its own document's CreateSnapshot, so a band gets
                // its own store, tree and generation, separate from this snapshot. Offsets inside
                // a band are relative to the band's document, not to this one.
                bands[i] = new PageBandSnapshot(b.Name, b.Document.CreateSnapshot(), b.Role, b.Rule, b.Id);
            }

            // The property keeps its empty default unless there is at least one band, so readers
            // never see null.
            PageBands = bands;
        }

        // Capture footnotes (recursing into each note's own document). Empty when none.
        if (document.Footnotes.Count > 0)
        {
            // Footnotes follow the same rule as page bands: each note is captured from its own
            // document, and the order of the source list is kept. GetFootnoteOrdinal depends on
            // that order.
            Footnotes = CaptureFootnotes(document.Footnotes);
        }
    }

    internal static FootnoteSnapshot[] CaptureFootnotes(IReadOnlyList<TextFootnote> footnotes)
    {
        var captured = new FootnoteSnapshot[footnotes.Count];
        for (var i = 0; i < captured.Length; i++)
        {
            var f = footnotes[i];
            captured[i] = new FootnoteSnapshot(f.NoteId, f.Document.CreateSnapshot(), f.Label);
        }

        return captured;
    }

    /// <summary>
    /// Returns a snapshot whose root node's <see cref="SnapshotNode.Kind"/> is replaced with
    /// <paramref name="kind"/>. Same store, same offsets; a shallow copy of the root carrying
    /// its children. Returns this snapshot when the root already has that kind.
    /// </summary>
    internal DocumentSnapshot WithNodeKind(TextDocumentNodeKind kind)
    {
        if (Root.Kind == kind)
        {
            return this;
        }

        // Children are reused as they are, so their offsets still index the shared store. Only the
        // root's Kind differs.
        var newRoot = new BlockSnapshotNode(
            kind,
            Root.StartOffset,
            Root.Length,
            (Root as BlockSnapshotNode)?.BlockFormatting ?? global::Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting.Default,
            Root.Children,
            Root.TextElementFormatting)
        {
            FormatMetadata = Root.FormatMetadata,
            CustomData = Root.CustomData,
        };
        // The new snapshot shares Store, PageBands and Footnotes by reference with this one. That
        // sharing is acceptable only because none of them is mutated after capture.
        return new DocumentSnapshot(Store, TextLength, newRoot, Generation, DocumentFormatting)
        {
            PageBands = PageBands,
            Footnotes = Footnotes,
        };
    }

    /// <summary>Internal constructor for explicit-root scenarios.</summary>
    internal DocumentSnapshot(
        TextStore? store,
        int textLength,
        SnapshotNode? root,
        long generation = 1,
        DocumentFormatting documentFormatting = default)
    {
        Store = store;
        TextLength = textLength;
        Generation = generation;
        DocumentFormatting = documentFormatting;
        Root = root ?? new BlockSnapshotNode(
            TextDocumentNodeKind.Document,
            startOffset: 0,
            length: textLength,
            blockFormatting: global::Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting.Default,
            children: SnapshotNode.EmptyChildren,
            textElementFormatting: default);
    }

    // ---- Text access ----

    /// <summary>
    /// Returns a borrowed view of the stored text, clamped to <c>[offset, TextLength)</c>.
    /// </summary>
    public ReadOnlyMemory<char> GetTextMemory(int offset, int maxLength)
    {
        // A missing store or a non-positive maxLength yields empty before the offset is checked. A
        // negative offset therefore throws only when there is text to read.
        if (Store is null || maxLength <= 0)
        {
            return ReadOnlyMemory<char>.Empty;
        }
        if (offset < 0)
        {
            throw new ArgumentOutOfRangeException(nameof(offset));
        }

        // An offset at or past TextLength is not an error; it yields empty. For example,
        // TextLength 10 and offset 12 give available -2.
        var available = TextLength - offset;
        if (available <= 0)
        {
            return ReadOnlyMemory<char>.Empty;
        }

        // The view is clamped to the text end. For example, TextLength 10, offset 7 and maxLength
        // 5 give a count of 3.
        var count = Math.Min(maxLength, available);
        return TextStore.LeaseText(Store, offset, count);
    }

    /// <summary>Convenience: returns a borrowed view of a node's text range.</summary>
    public ReadOnlyMemory<char> GetTextMemory(SnapshotNode node)
    {
        if (node is null) throw new ArgumentNullException(nameof(node));
        return GetTextMemory(node.StartOffset, node.Length);
    }

    /// <summary>
    /// Writes a node's text to a <see cref="TextWriter"/>.
    /// </summary>
    public void WriteTextTo(SnapshotNode node, TextWriter writer)
    {
        if (node is null) throw new ArgumentNullException(nameof(node));
        if (writer is null) throw new ArgumentNullException(nameof(writer));
        WriteTextTo(node.StartOffset, node.Length, writer);
    }

    /// <summary>
    /// Writes <paramref name="length"/> chars starting at <paramref name="offset"/> to a
    /// <see cref="TextWriter"/>, reading chunk by chunk from the store.
    /// </summary>
    public void WriteTextTo(int offset, int length, TextWriter writer)
    {
        if (writer is null) throw new ArgumentNullException(nameof(writer));
        // Unlike GetText, this overload does not check offset against TextLength; a short store
        // simply ends the loop early.
        if (Store is null || length <= 0)
        {
            return;
        }
        var remaining = length;
        var pos = offset;
        while (remaining > 0)
        {
            // LeaseText may return less than was asked for, so the loop keeps advancing chunk by
            // chunk. An empty chunk ends the loop, which keeps it from spinning forever when the
            // store runs out early.
            var memory = TextStore.LeaseText(Store, pos, remaining);
            if (memory.Length == 0)
            {
                break;
            }
            writer.Write(memory.Span);
            pos += memory.Length;
            remaining -= memory.Length;
        }
    }

    /// <summary>
    /// Appends a node's text into a <see cref="StringBuilder"/>.
    /// </summary>
    public void WriteTextTo(SnapshotNode node, StringBuilder sb)
    {
        if (node is null) throw new ArgumentNullException(nameof(node));
        if (sb is null) throw new ArgumentNullException(nameof(sb));
        WriteTextTo(node.StartOffset, node.Length, sb);
    }

    /// <summary>
    /// Appends <paramref name="length"/> chars starting at <paramref name="offset"/> into a
    /// <see cref="StringBuilder"/>, reading chunk by chunk from the store.
    /// </summary>
    public void WriteTextTo(int offset, int length, StringBuilder sb)
    {
        if (sb is null) throw new ArgumentNullException(nameof(sb));
        if (Store is null || length <= 0)
        {
            return;
        }
        var remaining = length;
        var pos = offset;
        while (remaining > 0)
        {
            // This is the same chunk loop as in the TextWriter overload: an empty lease stops the
            // copy, so the builder may receive fewer than length chars.
            var memory = TextStore.LeaseText(Store, pos, remaining);
            if (memory.Length == 0)
            {
                break;
            }
            sb.Append(memory.Span);
            pos += memory.Length;
            remaining -= memory.Length;
        }
    }

    /// <summary>
    /// Materializes a string from a node's range.
    /// Allocates; prefer <see cref="GetTextMemory(SnapshotNode)"/> for hot paths.
    /// </summary>
    public string GetText(SnapshotNode node)
    {
        if (node is null) throw new ArgumentNullException(nameof(node));
        return GetText(node.StartOffset, node.Length);
    }

    /// <summary>
    /// String extraction for arbitrary <paramref name="offset"/> / <paramref name="length"/> pairs.
    /// The result is shorter than <paramref name="length"/> when the store yields fewer chars.
    /// </summary>
    public string GetText(int offset, int length)
    {
        if (length <= 0 || Store is null) return string.Empty;
        if (offset < 0) throw new ArgumentOutOfRangeException(nameof(offset));
        // The range must lie inside TextLength, for example offset 8 with length 5 throws when
        // TextLength is 10. Offset plus length is not guarded against int overflow.
        if (offset + length > TextLength) throw new ArgumentOutOfRangeException(nameof(length));

        var buf = new char[length];
        var copied = 0;
        TextStore.CopyText(Store, offset, length, buf, ref copied);
        // CopyText reports how many chars it actually copied through the ref argument. A short
        // copy is trimmed instead of being padded with NUL chars.
        if (copied != length)
        {
            return new string(buf, 0, copied);
        }
        return new string(buf);
    }

    /// <summary>Internal: copies up to <paramref name="length"/> chars into <paramref name="destination"/>
    /// and returns the number copied.</summary>
    internal int CopyText(int offset, int length, Span<char> destination)
    {
        if (length <= 0 || Store is null) return 0;
        if (offset < 0 || offset + length > TextLength)
            throw new ArgumentOutOfRangeException(nameof(offset));
        // The copy is bounded by the destination size as well, so a smaller span truncates the
        // copy without throwing. The return value tells how much was written.
        var exportLength = Math.Min(length, destination.Length);
        // The store hands back contiguous chunks; loop while chunks advance.
        var copied = 0;
        var cur = offset;
        while (exportLength > 0)
        {
            var chunk = TextStore.LeaseText(Store, cur, exportLength);
            if (chunk.Length == 0)
            {
                break;
            }
            chunk.Span.CopyTo(destination.Slice(copied));
            copied += chunk.Length;
            cur += chunk.Length;
            exportLength -= chunk.Length;
        }
        return copied;
    }

    // ---- Tree walkers ----

    /// <summary>Walks the snapshot tree in document order, top-down.</summary>
    public IEnumerable<SnapshotNode> EnumerateNodes() => Root.EnumerateDescendants();

    /// <summary>Walks descendants matching <paramref name="predicate"/>, top-down.</summary>
    public IEnumerable<SnapshotNode> EnumerateNodes(Func<SnapshotNode, bool> predicate)
    {
        if (predicate is null) throw new ArgumentNullException(nameof(predicate));
        foreach (var n in EnumerateNodes())
        {
            if (predicate(n))
            {
                yield return n;
            }
        }
    }

    /// <summary>Convenience: walks non-empty descendants whose <see cref="TextDocumentNodeKind"/> is <see cref="TextDocumentNodeKind.Run"/>.</summary>
    public IEnumerable<SnapshotNode> EnumerateTextRuns() =>
        EnumerateNodes(n => n.Kind == TextDocumentNodeKind.Run && n.Length > 0);

    /// <summary>Walks <see cref="TextDocumentNodeKind.Paragraph"/> descendants in document order.</summary>
    public IEnumerable<SnapshotNode> EnumerateParagraphs() =>
        EnumerateNodes(n => n.Kind == TextDocumentNodeKind.Paragraph);

    // ---- Source capture ----

    private static SnapshotNode? Capture(TextNode node)
    {
        // Skip UI containers.
        if (node.Kind == TextDocumentNodeKind.InlineUIContainer ||
            node.Kind == TextDocumentNodeKind.BlockUIContainer)
        {
            return null;
        }

        SnapshotNode? captured = null;
        // A pending snapshot left on the node is reused whole only when its child count, start and
        // length all still match. Otherwise it is kept only as the source of formatting, and its
        // children are captured afresh.
        if (node.HasPendingSnapshot)
        {
            var cached = node.GetPendingSnapshot();
            if (cached is not null)
            {
                // Reuse the pending node when it still matches the node's children and range.
                if (cached.Children.Count == node.Children.Count &&
                    cached.StartOffset == node.AbsoluteOffset &&
                    cached.Length == node.Span.Length)
                {
                    return cached;
                }
                // Stale; re-capture the children but keep its formatting.
                captured = cached;
            }
        }

        var childCount = node.Children.Count;
        SnapshotNodeChildren capturedChildren;
        if (childCount == 0)
        {
            capturedChildren = SnapshotNode.EmptyChildren;
        }
        else
        {
            // UI container children capture as null and are dropped, so the array may be only
            // partly filled. nonNull records how many leading slots are valid.
            var values = new SnapshotNode[childCount];
            var nonNull = 0;
            for (var i = 0; i < childCount; i++)
            {
                var c = Capture(node.Children[i]);
                if (c is not null)
                {
                    values[nonNull++] = c;
                }
            }
            if (nonNull == 0)
            {
                capturedChildren = SnapshotNode.EmptyChildren;
            }
            else
            {
                capturedChildren = new SnapshotNodeChildren(values, nonNull);
            }
        }

        // A kind-specific handler takes over the building of the node, and it receives the stale
        // cached node for its formatting. The default Inline or Block nodes below get default
        // inline and block formatting.
        var handler = TextDocumentNodeKind.GetHandler(node.Kind);
        if (handler is not null)
        {
            var element = node.Owner as RichTextElement;
            return handler.CaptureSnapshot(
                node.Kind,
                node.AbsoluteOffset,
                node.Span.Length,
                element,
                captured,
                capturedChildren);
        }

        // Default snapshot node carries the source element's formatting. Prefer the
        // cached node's formatting when available.
        var capturedFormatting = default(TextElementFormatting);
        if (captured is not null)
        {
            capturedFormatting = captured.TextElementFormatting;
        }
        else if (node.Owner is RichTextElement richElt)
        {
            capturedFormatting = CaptureTextElementFormatting(richElt);
        }

        // The Inline flag on the kind decides which node type is built; every other kind becomes a
        // block node.
        if ((node.Kind.Flags & NodeKindFlags.Inline) != 0)
        {
            return new InlineSnapshotNode(
                node.Kind,
                node.AbsoluteOffset,
                node.Span.Length,
                inlineFormatting: InlineFormatting.Default,
                children: capturedChildren,
                textElementFormatting: capturedFormatting);
        }

        return new BlockSnapshotNode(
            node.Kind,
            node.AbsoluteOffset,
            node.Span.Length,
            blockFormatting: global::Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting.Default,
            children: capturedChildren,
            textElementFormatting: capturedFormatting);
    }

    /// <summary>
    /// Captures the snapshot subtree of <paramref name="node"/>.
    /// </summary>
    internal static SnapshotNode? CaptureSnapshotNode(TextNode node)
    {
        return Capture(node);
    }

    /// <summary>
    /// Captures the part of <paramref name="node"/>'s subtree that overlaps
    /// <c>[rangeStart, rangeEnd)</c>. Nodes fully inside the range are captured whole; nodes
    /// that straddle a boundary get a shell clipped to the range holding only the overlapping
    /// descendants. Empty nodes are kept when their offset lies inside the range.
    /// </summary>
    internal static SnapshotNode? CaptureSnapshotNodeInRange(TextNode node, int rangeStart, int rangeEnd)
    {
        if (node.Kind == TextDocumentNodeKind.InlineUIContainer ||
            node.Kind == TextDocumentNodeKind.BlockUIContainer)
        {
            return null;
        }

        var nodeStart = node.AbsoluteOffset;
        var nodeLength = node.Span.Length;
        var nodeEnd = nodeStart + nodeLength;
        // A zero-length node has no span to clip, so it is kept only when its offset lies in
        // [rangeStart, rangeEnd). A node at rangeEnd is excluded, and an empty range keeps
        // nothing.
        if (nodeLength == 0)
        {
            if (nodeStart < rangeStart || nodeStart >= rangeEnd)
            {
                return null;
            }
            return Capture(node);
        }

        var clippedStart = Math.Max(nodeStart, rangeStart);
        var clippedEnd = Math.Min(nodeEnd, rangeEnd);
        // This rejects nodes that touch the range only at an edge. For example, a node at [5,10)
        // with range [10,20) clips to [10,10) and is skipped.
        if (clippedStart >= clippedEnd)
        {
            return null;
        }
        // A node lying wholly inside the range goes through Capture, which may reuse its pending
        // snapshot unchanged.
        if (clippedStart == nodeStart && clippedEnd == nodeEnd)
        {
            return Capture(node);
        }

        // For a straddling node the cached snapshot is used only for formatting, never returned as
        // it is, because its range is wider than the clip.
        SnapshotNode? cached = null;
        if (node.HasPendingSnapshot)
        {
            cached = node.GetPendingSnapshot();
        }

        var childCount = node.Children.Count;
        SnapshotNodeChildren capturedChildren;
        if (childCount == 0)
        {
            capturedChildren = SnapshotNode.EmptyChildren;
        }
        else
        {
            var values = new SnapshotNode[childCount];
            var nonNull = 0;
            for (var i = 0; i < childCount; i++)
            {
                var c = CaptureSnapshotNodeInRange(node.Children[i], rangeStart, rangeEnd);
                if (c is not null)
                {
                    values[nonNull++] = c;
                }
            }
            capturedChildren = nonNull == 0 ? SnapshotNode.EmptyChildren : new SnapshotNodeChildren(values, nonNull);
        }

        // The shell takes the clipped range. For example, a node at [5,15) with range [10,20)
        // becomes offset 10, length 5.
        var clippedLength = clippedEnd - clippedStart;
        var handler = TextDocumentNodeKind.GetHandler(node.Kind);
        if (handler is not null)
        {
            var element = node.Owner as RichTextElement;
            return handler.CaptureSnapshot(
                node.Kind,
                clippedStart,
                clippedLength,
                element,
                cached,
                capturedChildren);
        }

        var capturedFormatting = default(TextElementFormatting);
        if (cached is not null)
        {
            capturedFormatting = cached.TextElementFormatting;
        }
        else if (node.Owner is RichTextElement richElt)
        {
            capturedFormatting = CaptureTextElementFormatting(richElt);
        }

        if ((node.Kind.Flags & NodeKindFlags.Inline) != 0)
        {
            return new InlineSnapshotNode(
                node.Kind,
                clippedStart,
                clippedLength,
                inlineFormatting: InlineFormatting.Default,
                children: capturedChildren,
                textElementFormatting: capturedFormatting);
        }

        return new BlockSnapshotNode(
            node.Kind,
            clippedStart,
            clippedLength,
            blockFormatting: global::Avalonia.Controls.Documents.TextModel.Formatting.BlockFormatting.Default,
            children: capturedChildren,
            textElementFormatting: capturedFormatting);
    }

    // ---- Formatting helpers ----

    /// <summary>
    /// Snapshots the subset of <see cref="RichTextElement"/> properties that are explicitly
    /// set (via <c>IsSet</c>) on the source element, into a serializer-side
    /// <see cref="TextElementFormatting"/>.
    /// </summary>
    public static TextElementFormatting CaptureTextElementFormatting(RichTextElement element)
    {
        FontFeature[]? fontFeatures = null;
        // Font features are captured only when the property is set and the collection is
        // non-empty, so an empty collection is recorded as absent. ToArray copies the list, so
        // later edits to the collection do not reach the snapshot.
        if (element.IsSet(RichTextElement.FontFeaturesProperty))
        {
            var collection = element.FontFeatures;
            if (collection is not null && collection.Count > 0)
            {
                fontFeatures = collection.ToArray();
            }
        }

        return new TextElementFormatting
        {
            FontWeight = element.IsSet(RichTextElement.FontWeightProperty) ? element.FontWeight : null,
            FontStyle = element.IsSet(RichTextElement.FontStyleProperty) ? element.FontStyle : null,
            FontStretch = element.IsSet(RichTextElement.FontStretchProperty) ? element.FontStretch : null,
            FontSize = element.IsSet(RichTextElement.FontSizeProperty) ? element.FontSize : null,
            FontFamily = element.IsSet(RichTextElement.FontFamilyProperty) ? element.FontFamily?.Name : null,
            ForegroundArgb = element.IsSet(RichTextElement.ForegroundProperty) ? BrushToArgb(element.Foreground) : null,
            BackgroundArgb = element.IsSet(RichTextElement.BackgroundProperty) ? BrushToArgb(element.Background) : null,
            LetterSpacing = element.IsSet(RichTextElement.LetterSpacingProperty) ? element.LetterSpacing : null,
            FontFeatures = fontFeatures,
        };
    }

    /// <summary>
    /// Snapshots an inline element's decoration / baseline alignment / underline-style
    /// state. <see cref="RichUnderline"/>, <see cref="RichSuperscript"/> and
    /// <see cref="RichSubscript"/> imply their decoration or alignment; other
    /// <see cref="RichInline"/> elements contribute their explicit baseline alignment,
    /// <c>UnderlineStyle</c> and <c>TextDecorations</c>.
    /// </summary>
    public static InlineFormatting CaptureInlineFormatting(RichTextElement element)
    {
        var decorations = TextDecorationFlags.None;
        UnderlineStyle? underlineStyle = null;
        BaselineAlignment? baselineAlignment = null;

        if (element is RichUnderline)
        {
            decorations |= TextDecorationFlags.Underline;
        }
        if (element is RichSuperscript)
        {
            baselineAlignment = BaselineAlignment.Superscript;
        }
        else if (element is RichSubscript)
        {
            baselineAlignment = BaselineAlignment.Subscript;
        }
        else if (element is RichInline inline && inline.IsSet(RichInline.BaselineAlignmentProperty))
        {
            baselineAlignment = inline.BaselineAlignment;
        }

        if (element is RichInline decoratable)
        {
            // UnderlineStyle is read without an IsSet check, unlike the other properties captured
            // here.
            underlineStyle = decoratable.UnderlineStyle;

            // Underline / Strikethrough / Overline decorations OR into the flag set.
            if (decoratable.TextDecorations is { } decorationList)
            {
                foreach (var decoration in decorationList)
                {
                    // Locations other than these three add no flag. The flags from decorations are
                    // ORed onto the Underline already implied by RichUnderline.
                    decorations |= decoration.Location switch
                    {
                        TextDecorationLocation.Underline => TextDecorationFlags.Underline,
                        TextDecorationLocation.Strikethrough => TextDecorationFlags.Strikethrough,
                        TextDecorationLocation.Overline => TextDecorationFlags.Overline,
                        _ => TextDecorationFlags.None,
                    };
                }
            }
        }

        return new InlineFormatting
        {
            TextDecorations = decorations != TextDecorationFlags.None ? decorations : null,
            UnderlineStyle = underlineStyle,
            BaselineAlignment = baselineAlignment,
            IsSuperscript = baselineAlignment == BaselineAlignment.Superscript,
            IsSubscript = baselineAlignment == BaselineAlignment.Subscript,
        };
    }

    /// <summary>
    /// Snapshots a <see cref="Block"/> subclass's explicitly-set layout properties into
    /// the serializer's <see cref="BlockFormatting"/>.
    /// </summary>
    public static BlockFormatting CaptureBlockFormatting(Block block)
    {
        return new BlockFormatting
        {
            TextAlignment = block.IsSet(Block.TextAlignmentProperty) ? block.TextAlignment : null,
            LineHeight = block.IsSet(Block.LineHeightProperty) && !double.IsNaN(block.LineHeight) ? block.LineHeight : null,
            TextIndent = block.IsSet(Block.TextIndentProperty) && !double.IsNaN(block.TextIndent) ? block.TextIndent : null,
            // Cloned so the captured snapshot is immutable with respect to later mutation of
            // the element's backing list.
            TabStopPositions = CloneTabStops(block.TabStopPositions),
            Margin = block.IsSet(Block.MarginProperty) ? NullableThickness(block.Margin) : null,
            Padding = block.IsSet(Block.PaddingProperty) ? NullableThickness(block.Padding) : null,
            FlowDirection = block.IsSet(Block.FlowDirectionProperty) ? block.FlowDirection : null,
            BorderThickness = block.IsSet(Block.BorderThicknessProperty) ? NullableThickness(block.BorderThickness) : null,
            BorderBrushArgb = block.IsSet(Block.BorderBrushProperty) ? BrushToArgb(block.BorderBrush) : null,
            CornerRadius = block.IsSet(Block.CornerRadiusProperty) ? block.CornerRadius : null,
            PageBreakBefore = block.IsSet(Block.BreakPageBeforeProperty) && block.BreakPageBefore ? true : null,
            KeepTogether = block.IsSet(Block.KeepTogetherProperty) && block.KeepTogether ? true : null,
            KeepWithNext = block.IsSet(Block.KeepWithNextProperty) && block.KeepWithNext ? true : null,
            // Default is widow-controlled; only an explicit opt-out is meaningful metadata.
            WidowControl = block is Paragraph { } paragraph && paragraph.IsSet(Paragraph.WidowControlProperty) && !paragraph.WidowControl ? false : null,
        };
    }

    /// <summary>
    /// <see cref="BlockFormatting"/> for a <see cref="ListItem"/>'s own display properties.
    /// </summary>
    /// <remarks>
    /// Captures alignment, line height, indent, tab stops, margin, padding, flow direction,
    /// border and corner radius when explicitly set on the item.
    /// </remarks>
    public static BlockFormatting CaptureListItemFormatting(ListItem item)
    {
        return new BlockFormatting
        {
            TextAlignment = item.IsSet(ListItem.TextAlignmentProperty) ? item.TextAlignment : null,
            LineHeight = item.IsSet(ListItem.LineHeightProperty) && !double.IsNaN(item.LineHeight) ? item.LineHeight : null,
            TextIndent = item.IsSet(ListItem.TextIndentProperty) && !double.IsNaN(item.TextIndent) ? item.TextIndent : null,
            TabStopPositions = CloneTabStops(item.TabStopPositions),
            Margin = item.IsSet(ListItem.MarginProperty) ? NullableThickness(item.Margin) : null,
            Padding = item.IsSet(ListItem.PaddingProperty) ? NullableThickness(item.Padding) : null,
            FlowDirection = item.IsSet(ListItem.FlowDirectionProperty) ? item.FlowDirection : null,
            BorderThickness = item.IsSet(ListItem.BorderThicknessProperty) ? NullableThickness(item.BorderThickness) : null,
            BorderBrushArgb = item.IsSet(ListItem.BorderBrushProperty) ? BrushToArgb(item.BorderBrush) : null,
            CornerRadius = item.IsSet(ListItem.CornerRadiusProperty) ? item.CornerRadius : null,
        };
    }

    private static double[]? CloneTabStops(IReadOnlyList<double>? tabStops)
    {
        // A null or empty list of tab stops captures as null, so an empty list cannot be told
        // apart from an unset one.
        if (tabStops is null || tabStops.Count <= 0)
        {
            return null;
        }

        return tabStops.ToArray();
    }

    /// <summary>
    /// <see cref="BlockFormatting"/> for a <see cref="TableCell"/>'s own display properties.
    /// </summary>
    /// <remarks>
    /// Captures the set cell-level properties: alignment, line height, padding, flow direction,
    /// border and vertical alignment, plus column/row spans greater than one.
    /// </remarks>
    public static BlockFormatting CaptureTableCellFormatting(TableCell cell)
    {
        return new BlockFormatting
        {
            TextAlignment = cell.IsSet(TableCell.TextAlignmentProperty) ? cell.TextAlignment : null,
            LineHeight = cell.IsSet(TableCell.LineHeightProperty) && !double.IsNaN(cell.LineHeight) ? cell.LineHeight : null,
            Padding = cell.IsSet(TableCell.PaddingProperty) ? NullableThickness(cell.Padding) : null,
            FlowDirection = cell.IsSet(TableCell.FlowDirectionProperty) ? cell.FlowDirection : null,
            BorderThickness = cell.IsSet(TableCell.BorderThicknessProperty) ? NullableThickness(cell.BorderThickness) : null,
            BorderBrushArgb = cell.IsSet(TableCell.BorderBrushProperty) ? BrushToArgb(cell.BorderBrush) : null,
            VerticalAlignment = cell.IsSet(TableCell.VerticalAlignmentProperty) ? cell.VerticalAlignment : null,
            ColumnSpan = cell.ColumnSpan > 1 ? cell.ColumnSpan : null,
            RowSpan = cell.RowSpan > 1 ? cell.RowSpan : null,
        };
    }

    /// <summary>
    /// <see cref="BlockFormatting"/> for a <see cref="TableRow"/>'s own display properties.
    /// </summary>
    /// <remarks>
    /// Captures the row's explicit positive height as its minimum height.
    /// </remarks>
    public static BlockFormatting CaptureTableRowFormatting(TableRow row)
    {
        return new BlockFormatting
        {
            MinHeight = row.IsSet(TableRow.HeightProperty) && row.Height > 0 ? row.Height : null,
        };
    }

    /// <summary>
    /// <see cref="TextModel.Formatting.TableFormatting"/> for a <see cref="Table"/>'s column widths
    /// and inside-border lines.
    /// </summary>
    internal static Avalonia.Controls.Documents.TextModel.Formatting.TableFormatting CaptureTableFormatting(Table table)
    {
        TableColumnWidth[]? columnWidths = null;
        if (table.Columns.Count > 0)
        {
            var builder = ImmutableArray.CreateBuilder<TableColumnWidth>(table.Columns.Count);
            for (var i = 0; i < table.Columns.Count; i++)
            {
                builder.Add(TableColumnWidth.FromGridLength(table.Columns[i].Width));
            }

            // Each column is converted through TableColumnWidth.FromGridLength in column order. No
            // columns gives null rather than an empty array.
            columnWidths = builder.MoveToImmutable().ToArray();
        }

        var insideBorderWidth = 0.0;
        uint? insideBorderArgb = null;
        // The inside-border colour is read only when a positive width is set. Otherwise the width
        // stays 0 and the colour stays null, even when a brush is set.
        if (table.IsSet(Table.InsideBorderThicknessProperty) && table.InsideBorderThickness > 0)
        {
            insideBorderWidth = table.InsideBorderThickness;
            insideBorderArgb = table.IsSet(Table.InsideBorderBrushProperty)
                ? BrushToArgb(table.InsideBorderBrush)
                : null;
        }

        return new Avalonia.Controls.Documents.TextModel.Formatting.TableFormatting
        {
            Columns = columnWidths,
            InsideBorderWidth = insideBorderWidth,
            InsideBorderArgb = insideBorderArgb,
        };
    }

    private static Thickness? NullableThickness(Thickness t)
    {
        // NaN sides are treated as 0; an all-zero thickness captures as null.
        var left = double.IsNaN(t.Left) ? 0 : t.Left;
        var top = double.IsNaN(t.Top) ? 0 : t.Top;
        var right = double.IsNaN(t.Right) ? 0 : t.Right;
        var bottom = double.IsNaN(t.Bottom) ? 0 : t.Bottom;

        // A thickness that is all zero after the NaN replacement is captured as null. For example,
        // (NaN, 0, 0, 0) gives null, and (NaN, 2, 0, 0) gives (0, 2, 0, 0).
        if (left == 0 && top == 0 && right == 0 && bottom == 0)
        {
            return null;
        }

        return new Thickness(left, top, right, bottom);
    }

    /// <summary>
    /// Only solid colour brushes convert, to packed ARGB through Color.ToUInt32. Gradient or other
    /// brushes, and null, give null.
    /// </summary>
    private static uint? BrushToArgb(IBrush? brush) =>
        brush is ISolidColorBrush s ? s.Color.ToUInt32() : null;
}
