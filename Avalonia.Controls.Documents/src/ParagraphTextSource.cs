/*
 * Feeds the text formatter with runs for a single paragraph of a TextDocument. Each GetTextRun
 * call turns a paragraph-relative index into an absolute document offset and finds the node at
 * that offset. It then dispatches on the node's kind: text and page-number fields become
 * TextCharacters, line breaks become TextEndOfLine, footnote nodes become FootnoteRun, embedded
 * controls become EmbeddedControlRun, and other containers are searched through their children. A
 * case that cannot be resolved ends the paragraph. One brush dictionary is shared by all runs this
 * source produces.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;
using Avalonia.Controls.Documents.TextModel;
using System;
using System.Collections.Generic;
using Avalonia.Layout;
using Avalonia.Controls.Documents.TextModel.Formatting;

internal sealed class ParagraphTextSource : ITextSource
{
    private readonly TextDocument _document;
    private readonly TextNode _paragraphNode;
    private readonly TextRunProperties _defaultProperties;
    /// <summary>
    /// The paragraph's offset and length are read once in the constructor, so every later index is
    /// measured against the paragraph as it was at construction.
    /// </summary>
    private readonly int _baseTextOffset;
    private readonly int _paragraphLength;
    private readonly Size? _inlineMeasureSize;
    private readonly Action<Control>? _requestMeasureControl;
    /// <summary>
    /// Created lazily by TextDecorationCache.GetSolidBrush through a ref, so brushes for the same
    /// ARGB value are reused across runs.
    /// </summary>
    private Dictionary<uint, ImmutableSolidColorBrush>? _brushCache;

    public ParagraphTextSource(
        TextDocument document,
        TextNode paragraphNode,
        TextRunProperties defaultProperties,
        Size? inlineMeasureSize = null,
        Action<Control>? requestMeasureControl = null)
    {
        _document = document ?? throw new ArgumentNullException(nameof(document));
        _paragraphNode = paragraphNode ?? throw new ArgumentNullException(nameof(paragraphNode));
        _defaultProperties = defaultProperties ?? throw new ArgumentNullException(nameof(defaultProperties));
        _baseTextOffset = paragraphNode.AbsoluteOffset;
        _paragraphLength = paragraphNode.Span.Length;
        _inlineMeasureSize = inlineMeasureSize;
        _requestMeasureControl = requestMeasureControl;
    }

    /// <summary>
    /// The index is relative to the paragraph start. Any index at or past the paragraph length
    /// returns TextEndOfParagraph.
    /// </summary>
    public TextRun? GetTextRun(int textSourceCharacterIndex)
    {
        if (textSourceCharacterIndex >= _paragraphLength)
            return new TextEndOfParagraph();

        var absoluteIndex = _baseTextOffset + textSourceCharacterIndex;

        TextNode? currentNode = FindContainingNode(absoluteIndex);

        if (currentNode is null)
            return new TextEndOfParagraph();

        var nodeKind = currentNode.Kind;

        // At the node's first character, a footnote becomes one FootnoteRun whose Length is the
        // whole span of the node.
        if (IsImplicitLargeInlineNode(nodeKind) && absoluteIndex == currentNode.AbsoluteOffset)
        {
            return CreateCustomDrawableRun(currentNode);
        }

        if (nodeKind == TextDocumentNodeKind.Run || nodeKind == TextDocumentNodeKind.PageNumberField)
        {
            return CreateTextRunForRunNode(currentNode, absoluteIndex);
        }
        else if (nodeKind == TextDocumentNodeKind.LineBreak)
        {
            return CreateTextRunForLineBreakNode(currentNode, absoluteIndex);
        }
        else if (IsInlineElementNode(currentNode))
        {
            return CreateTextRunForInlineElementNode(currentNode);
        }
        else
        {
            return HandleContainerNodeForTextRun(currentNode, absoluteIndex);
        }
    }

    private TextRun? CreateTextRunForRunNode(TextNode runNode, int absoluteIndex)
    {
        int runStartAbsoluteIndex = runNode.AbsoluteOffset;
        int paragraphEndAbsoluteIndex = _baseTextOffset + _paragraphLength;

        int runOffset = absoluteIndex - runStartAbsoluteIndex;
        int runAvailableLength = runNode.Span.Length - runOffset;
        int paragraphAvailableLength = paragraphEndAbsoluteIndex - absoluteIndex;

        // Clips the run to whichever ends first, the run or the paragraph. Example: a run at
        // absolute 100 with length 10, a paragraph spanning 95 to 107, and index 103 give min(7,
        // 4) = 4 characters.
        int textLength = System.Math.Min(runAvailableLength, paragraphAvailableLength);

        if (textLength <= 0)
            return new TextEndOfParagraph();
        
        var textMemory = _document.GetTextMemory(absoluteIndex, textLength);

        if (textMemory.IsEmpty)
            return new TextEndOfParagraph();

        textMemory = ParagraphTextSource2.EnsureOwnedMemory(textMemory);

        // Formatting is inherited up the node tree as far as the paragraph, and falls back to the
        // default properties.
        var textProperties = TextDecorationCache.ResolveRunProperties(runNode, _paragraphNode, _defaultProperties, ref _brushCache);

        return new TextCharacters(textMemory, textProperties);
    }

    private static bool IsImplicitLargeInlineNode(TextDocumentNodeKind kind)
        => kind == TextDocumentNodeKind.FootnoteReference
            || kind == TextDocumentNodeKind.FootnoteCitation;

    private TextRun CreateCustomDrawableRun(TextNode node)
    {
        var textProperties = TextDecorationCache.ResolveRunProperties(node, _paragraphNode, _defaultProperties, ref _brushCache);
        return new FootnoteRun(
            _document.GetFootnoteNumber(node),
            _document.EffectiveFootnoteNumberFormat,
            textProperties,
            node.Span.Length);
    }

    /// <summary>
    /// Turns the remaining part of the break node, clipped to the paragraph end, into a
    /// TextEndOfLine of that length.
    /// </summary>
    private TextRun CreateTextRunForLineBreakNode(TextNode node, int absoluteIndex)
    {
        int nodeStartAbsoluteIndex = node.AbsoluteOffset;
        int paragraphEndAbsoluteIndex = _baseTextOffset + _paragraphLength;

        int nodeOffset = absoluteIndex - nodeStartAbsoluteIndex;
        int nodeAvailableLength = node.Span.Length - nodeOffset;
        int paragraphAvailableLength = paragraphEndAbsoluteIndex - absoluteIndex;

        int textLength = System.Math.Min(nodeAvailableLength, paragraphAvailableLength);

        if (textLength <= 0)
            return new TextEndOfParagraph();

        return new TextEndOfLine(textLength);
    }

    private TextRun CreateTextRunForInlineElementNode(TextNode node)
    {
        // Uses the node's existing owner or materializes one. Only a RichInlineUIContainer that
        // has a child yields a control run; anything else ends the paragraph.
        var element = (node.Owner ?? node.Materialize()) as RichInlineUIContainer;
        if (element is not null && element.Child is not null)
        {
            var child = element.Child;

            // The child is measured here only when a size was supplied. The callback then lets the
            // caller track the control as well.
            if (_inlineMeasureSize.HasValue)
                child.Measure(_inlineMeasureSize.Value);

            _requestMeasureControl?.Invoke(child);

            // The embedded run takes the paragraph defaults, not formatting resolved from
            // ancestors.
            return new EmbeddedControlRun(child, _defaultProperties);
        }

        return new TextEndOfParagraph();
    }

    /// <summary>
    /// Scans the children in order and builds absolute spans from each child's relative start. The
    /// first child whose half-open range contains the offset is dispatched again. If none matches,
    /// the paragraph ends.
    /// </summary>
    private TextRun? FindDescendantAtOffset(TextNode parentNode, int parentAbsoluteOffset)
    {
        if (parentNode.Children.Count > 0)
        {
            foreach (var child in parentNode.Children)
            {
                int childAbsoluteStart = parentNode.AbsoluteOffset + child.Span.RelativeStart;
                int childAbsoluteEnd = childAbsoluteStart + child.Span.Length;

                if (parentAbsoluteOffset >= childAbsoluteStart && parentAbsoluteOffset < childAbsoluteEnd)
                {
                    return HandleContainerNodeForTextRun(child, parentAbsoluteOffset);
                }
            }
        }
        return new TextEndOfParagraph();
    }

    /// <summary>
    /// Mirrors the dispatch in GetTextRun with two differences: footnote nodes produce their run at
    /// any offset inside them, and unknown kinds are searched one level deeper.
    /// </summary>
    private TextRun? HandleContainerNodeForTextRun(TextNode containerNode, int absoluteIndex)
    {
        if (IsImplicitLargeInlineNode(containerNode.Kind))
        {
            return CreateCustomDrawableRun(containerNode);
        }

        var nodeKind = containerNode.Kind;

        if (nodeKind == TextDocumentNodeKind.Run || nodeKind == TextDocumentNodeKind.PageNumberField)
        {
            return CreateTextRunForRunNode(containerNode, absoluteIndex);
        }
        else if (nodeKind == TextDocumentNodeKind.LineBreak)
        {
            return CreateTextRunForLineBreakNode(containerNode, absoluteIndex);
        }
        else if (IsInlineElementNode(containerNode))
        {
            return CreateTextRunForInlineElementNode(containerNode);
        }
        else
        {
            return FindDescendantAtOffset(containerNode, absoluteIndex);
        }
    }

    /// <summary>
    /// True for an InlineUIContainer, or for a node with no children whose kind passes IsLeafNode.
    /// </summary>
    private static bool IsInlineElementNode(TextNode node) =>
        node.Kind == TextDocumentNodeKind.InlineUIContainer ||
        (IsLeafNode(node.Kind) && node.Children.Count == 0);

    /// <summary>
    /// True only when the Inline flag is set and both InlineContainer and Leaf are clear.
    /// </summary>
    private static bool IsLeafNode(TextDocumentNodeKind kind) =>
        (kind.Flags & (NodeKindFlags.Inline | NodeKindFlags.InlineContainer | NodeKindFlags.Leaf)) == NodeKindFlags.Inline;

    /// <summary>
    /// Returns null for offsets outside the paragraph. The one exception is an empty paragraph
    /// queried at its own start, which returns the paragraph node itself.
    /// </summary>
    private TextNode? FindContainingNode(int absoluteTextIndex)
    {
        int paragraphAbsoluteStart = _baseTextOffset;
        int paragraphAbsoluteEnd = paragraphAbsoluteStart + _paragraphLength;

        if (absoluteTextIndex < paragraphAbsoluteStart || absoluteTextIndex >= paragraphAbsoluteEnd)
        {
            if (_paragraphLength == 0 && absoluteTextIndex == paragraphAbsoluteStart)
            {
                return _paragraphNode;
            }
            return null;
        }

        // A paragraph with no children is its own containing node. Otherwise the document looks up
        // the leaf at that offset.
        if (_paragraphNode.Children.Count == 0)
        {
            return _paragraphNode;
        }

        return _document.GetLeafAtOffset(_paragraphNode, absoluteTextIndex);
    }
}
