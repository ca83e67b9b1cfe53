/*
 * Supplies a text formatter with the runs of one paragraph of a TextDocument, plus factory methods
 * that build such sources. GetTextRun turns a paragraph-relative index into an absolute document
 * offset and finds the leaf node there. It then picks a run by node kind: text characters, a line
 * break, an embedded control, a page-number field or a footnote. Other nodes are searched through
 * their children. Run properties come from the nearest ancestor that has a rich text element. The
 * paragraph's start offset and length are read once, in the constructor, so a source only matches
 * the document as it was when it was built.
 */
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Data;
using Avalonia.Media;
using Avalonia.Media.TextFormatting;

internal sealed class ParagraphTextSource2 : ITextSource
{
    private readonly TextDocument _document;
    private readonly TextNode _paragraphNode;
    private readonly TextRunProperties _defaultProperties;
    private readonly RichTextElement _paragraphRichTextElement;
    private readonly int _paragraphStartOffset;
    private readonly int _paragraphLength;
    /// <summary>
    /// Mutable through AvailableSize so a caller can change the size that inline controls are
    /// measured against between formatting passes; when null, controls are not measured here.
    /// </summary>
    private Size? _availableSize;
    private readonly Action<Control>? _addVisual;
    private readonly Func<PageNumberFieldKind, int?>? _resolvePageNumberField;
    /// <summary>
    /// Used whenever no resolver is supplied, the field node has no RichPageNumberField, or the
    /// resolver returns null.
    /// </summary>
    private const int DefaultPageNumber = 1;

    internal Size? AvailableSize { set => _availableSize = value; }


    public ParagraphTextSource2(
        TextDocument document, 
        TextNode paragraphNode,
        TextRunProperties defaultProperties,
        Size? availableSize = null,
        Action<Control>? addVisual = null,
        Func<PageNumberFieldKind, int?>? resolvePageNumberField = null)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _paragraphNode = paragraphNode ?? throw new ArgumentNullException(nameof(paragraphNode));
        _defaultProperties = defaultProperties ?? throw new ArgumentNullException(nameof(defaultProperties));
        // May end up null when the owner is not a RichTextElement; GetRunProperties then skips
        // this fallback and uses the default properties.
        _paragraphRichTextElement = (paragraphNode.Owner ?? paragraphNode.Materialize()) as RichTextElement;
        _paragraphStartOffset = paragraphNode.AbsoluteOffset;
        _paragraphLength = paragraphNode.Span.Length;
        _availableSize = availableSize;
        _addVisual = addVisual;
        _resolvePageNumberField = resolvePageNumberField;
    }

    public TextRun? GetTextRun(int textSourceCharacterIndex)
    {
        // Indexes at or past the cached length end the paragraph; for a 10-character paragraph,
        // index 10 yields TextEndOfParagraph.
        if (textSourceCharacterIndex >= _paragraphLength)
            return new TextEndOfParagraph();
        
        var absoluteOffset = _paragraphStartOffset + textSourceCharacterIndex;
        var node = FindDocumentNodeAt(absoluteOffset);
        
        if (node == null)
            return new TextEndOfParagraph();
            
        // Field and footnote runs are built only at the node's first offset and carry the node's
        // whole span length, so the formatter's next request starts after the field rather than
        // inside it.
        if (node.Kind == TextDocumentNodeKind.PageNumberField && absoluteOffset == node.AbsoluteOffset)
        {
            int pageNumber = TryResolvePageNumberField(node) ?? DefaultPageNumber;
            return new LayoutTextRun(pageNumber, GetRunProperties(node), node.Span.Length);
        }

        if (IsFootnoteNodeKind(node.Kind) && absoluteOffset == node.AbsoluteOffset)
        {
            return CreateFootnoteRun(node);
        }

        if (node.Kind == TextDocumentNodeKind.Run)
        {
            return CreateTextCharactersRun(node, absoluteOffset);
        }
        else if (node.Kind == TextDocumentNodeKind.LineBreak)
        {
            return CreateLineBreakRun(node, absoluteOffset);
        }
        else if (IsInlineUIElement(node))
        {
            return CreateInlineUIRun(node);
        }
        
        return GetInlineRunRecursive(node, absoluteOffset);
    }

    private static bool IsFootnoteNodeKind(TextDocumentNodeKind nodeKind)
    {
        return nodeKind == TextDocumentNodeKind.FootnoteReference ||
               nodeKind == TextDocumentNodeKind.FootnoteCitation;
    }

    private TextRun CreateFootnoteRun(TextNode node)
    {
        return new FootnoteRun(_document.GetFootnoteNumber(node), _document.EffectiveFootnoteNumberFormat, GetRunProperties(node), node.Span.Length);
    }

    /// <summary>
    /// Reads from the offset to whichever comes first, the node's end or the paragraph's end. For
    /// example, a node at 100 of length 20 in a paragraph ending at 110, read at 105, gives
    /// remainingInNode 15, remainingInParagraph 5 and toRead 5.
    /// </summary>
    private TextRun CreateTextCharactersRun(TextNode node, int absoluteOffset)
    {
        int nodeOffset = node.AbsoluteOffset;
        int offsetInNode = absoluteOffset - nodeOffset;
        
        int remainingInNode = node.Span.Length - offsetInNode;
        int remainingInParagraph = (_paragraphStartOffset + _paragraphLength) - absoluteOffset;
        int toRead = Math.Min(remainingInNode, remainingInParagraph);
        
        if (toRead <= 0)
            return new TextEndOfParagraph();
        var memory = _document.GetTextMemory(absoluteOffset, toRead);
        if (memory.IsEmpty)
            return new TextEndOfParagraph();
        
        memory = ParagraphTextSource2.EnsureOwnedMemory(memory);
        var runProps = GetRunProperties(node);
        return new TextCharacters(memory, runProps);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    internal static ReadOnlyMemory<char> EnsureOwnedMemory(ReadOnlyMemory<char> memory)
    {
        if (MemoryMarshal.TryGetString(memory, out _, out var start, out _))
        {
            return start == 0 ? memory : memory.ToArray();
        }

        if (MemoryMarshal.TryGetArray(memory, out var segment))
        {
            return segment.Offset == 0 ? memory : memory.ToArray();
        }

        if (MemoryMarshal.TryGetMemoryManager<char, MemoryManager<char>>(
                memory,
                out _,
                out var memoryManagerStart,
                out _))
        {
            return memoryManagerStart == 0 ? memory : memory.ToArray();
        }

        return memory.ToArray();
    }

    /// <summary>
    /// Clamped the same way as text runs; the resulting TextEndOfLine covers the break's
    /// characters, so the formatter ends the line and skips them.
    /// </summary>
    private TextRun CreateLineBreakRun(TextNode node, int absoluteOffset)
    {
        int nodeOffset = node.AbsoluteOffset;
        int remainingInParagraph = (_paragraphStartOffset + _paragraphLength) - absoluteOffset;
        int remainingInNode = node.Span.Length - (absoluteOffset - nodeOffset);
        int toRead = Math.Min(remainingInNode, remainingInParagraph);
        
        return toRead > 0 ? (TextRun)new TextEndOfLine(toRead) : new TextEndOfParagraph();
    }

    /// <summary>
    /// Measures the child before handing it to _addVisual, and only when a size is known. The run
    /// uses the default properties, not the inherited ones. A container without a child ends the
    /// paragraph.
    /// </summary>
    private TextRun CreateInlineUIRun(TextNode node)
    {
        if ((node.Owner ?? node.Materialize()) is RichInlineUIContainer { Child: not null } container)
        {
            var control = container.Child;
            if (_availableSize.HasValue)
                control.Measure(_availableSize.Value);
            _addVisual?.Invoke(control);
            return new EmbeddedControlRun(control, _defaultProperties);
        }

        return new TextEndOfParagraph();
    }

    /// <summary>
    /// Child spans are relative to the parent's absolute offset and half-open. For a parent at 50,
    /// a child with RelativeStart 3 and length 4 covers offsets 53 to 56. The first child
    /// containing the offset wins; if none does, the paragraph ends.
    /// </summary>
    private TextRun GetInlineRunRecursive(TextNode node, int absoluteOffset)
    {
        if (node.Children.Count <= 0)
            return new TextEndOfParagraph();

        foreach (var child in node.Children)
        {
            int childStart = node.AbsoluteOffset + child.Span.RelativeStart;
            int childEnd = childStart + child.Span.Length;
            if (absoluteOffset >= childStart && absoluteOffset < childEnd)
            {
                return TextAtNodeOffset(child, absoluteOffset);
            }
        }
        return new TextEndOfParagraph();
    }

    /// <summary>
    /// Dispatches like GetTextRun, but field and footnote runs are made without checking that the
    /// offset is the node's start.
    /// </summary>
    private TextRun TextAtNodeOffset(TextNode node, int absoluteOffset)
    {
        if (node.Kind == TextDocumentNodeKind.PageNumberField)
        {
            int pageNumber = TryResolvePageNumberField(node) ?? DefaultPageNumber;
            return new LayoutTextRun(pageNumber, GetRunProperties(node), node.Span.Length);
        }

        if (IsFootnoteNodeKind(node.Kind))
        {
            return CreateFootnoteRun(node);
        }

        if (node.Kind == TextDocumentNodeKind.Run)
        {
            return CreateTextCharactersRun(node, absoluteOffset);
        }
        else if (node.Kind == TextDocumentNodeKind.LineBreak)
        {
            return CreateLineBreakRun(node, absoluteOffset);
        }
        else if (IsInlineUIElement(node))
        {
            return CreateInlineUIRun(node);
        }
        
        return GetInlineRunRecursive(node, absoluteOffset);
    }


    /// <summary>
    /// Besides the two built-in kinds, a custom kind counts when it has the Inline flag, has
    /// neither the InlineContainer nor the Leaf flag, and has no children.
    /// </summary>
    private static bool IsInlineUIElement(TextNode node)
    {
        if (node.Kind == TextDocumentNodeKind.InlineUIContainer || node.Kind == TextDocumentNodeKind.Image)
            return true;

        // Also support custom inline elements that override TextDocumentNodeKind.
        var flags = node.Kind.Flags;
        return (flags & NodeKindFlags.Inline) != 0
               && (flags & (NodeKindFlags.InlineContainer | NodeKindFlags.Leaf)) == 0
               && node.Children.Count == 0;
    }

    private TextNode? FindDocumentNodeAt(int absoluteOffset)
    {
        int dStart = _paragraphStartOffset;
        int end = dStart + _paragraphLength;
        
        if (absoluteOffset < dStart || absoluteOffset >= end)
        {
            // An empty paragraph still resolves its own start offset to the paragraph node.
            if (_paragraphLength == 0 && absoluteOffset == dStart)
            {
                return _paragraphNode;
            }
            return null;
        }

        // A paragraph without children is treated as its own leaf.
        if (_paragraphNode.Children.Count == 0)
        {
            return _paragraphNode;
        }
        
        return _document.GetLeafAtOffset(_paragraphNode, absoluteOffset);
    }

    /// <summary>
    /// Returns null when no resolver was given or the node's element is not a RichPageNumberField;
    /// the resolver itself may also return null.
    /// </summary>
    private int? TryResolvePageNumberField(TextNode node)
    {
        if (_resolvePageNumberField is null)
        {
            return null;
        }

        if ((node.Owner ?? node.Materialize()) is not RichPageNumberField field)
        {
            return null;
        }

        return _resolvePageNumberField(field.Kind);
    }

    /// <summary>
    /// Walks from the node up through its parents. An ancestor without an owner is materialized
    /// only when it has a pending snapshot, and the first RichTextElement found supplies the
    /// properties. After that it falls back to the paragraph element, then to the default
    /// properties.
    /// </summary>
    private TextRunProperties GetRunProperties(TextNode node)
    {
        for (var current = node; current != null; current = current.Parent)
        {
            var element = current.Owner ?? (current.HasPendingSnapshot ? current.Materialize() : null);
            if (element is RichTextElement richElement)
            {
                return ParagraphNode.GetTextRunProperties(richElement);
            }
        }

        if (_paragraphRichTextElement is { } paragraphElement)
        {
            return ParagraphNode.GetTextRunProperties(paragraphElement);
        }

        return _defaultProperties;
    }
}

/// <summary>
/// Builds paragraph text sources, as extension methods or as a plain static call.
/// </summary>
internal static class TextLayoutFactory
{
    internal static ITextSource CreateTextSource(
        this TextDocument document,
        TextNode paragraphNode,
        TextRunProperties defaultProperties,
        Size? availableSize = null,
        Action<Control>? addVisual = null,
        Func<PageNumberFieldKind, int?>? resolvePageNumberField = null)
    {
        return new ParagraphTextSource2(document, paragraphNode, defaultProperties, availableSize, addVisual, resolvePageNumberField);
    }

    /// <summary>
    /// The text source of a paragraph whose runs default to the given properties.
    /// </summary>
    internal static ITextSource Create(
        TextDocument document,
        TextNode paragraphNode,
        TextRunProperties defaultProperties,
        Size? availableSize = null,
        Action<Control>? addVisual = null,
        Func<PageNumberFieldKind, int?>? resolvePageNumberField = null) =>
        CreateTextSource(document, paragraphNode, defaultProperties, availableSize, addVisual, resolvePageNumberField);

    /// <summary>
    /// Builds a ParagraphTextSource instead of ParagraphTextSource2 and takes no page-number
    /// resolver.
    /// </summary>
    internal static ITextSource CreateSimpleTextSource(
        this TextDocument document,
        TextNode paragraphNode,
        TextRunProperties defaultProperties,
        Size? availableSize = null,
        Action<Control>? addVisual = null)
    {
        return new ParagraphTextSource(document, paragraphNode, defaultProperties, availableSize, addVisual);
    }
}
