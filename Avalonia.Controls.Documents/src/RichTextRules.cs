/*
 * Decides which rich text elements may contain which, for validating insertions, and classifies
 * text model nodes by the flags of their kind. ValidateInsertion checks type containment, then
 * optional hyperlink nesting, then footnote placement, and stops at the first failure. The node
 * predicates only test NodeKindFlags bits. The placement checks walk either the attached model's
 * parents or the logical tree, depending on whether an element is attached to a document.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.LogicalTree;

internal static class RichTextRules
{
    /// <summary>
    /// With throwOnFailure false, a type, hyperlink nesting or footnote mismatch returns false instead of throwing.
    /// </summary>
    internal static bool ValidateInsertion(RichTextElement parent, RichTextElement child, bool throwOnFailure, bool rejectNestedHyperlink)
    {
        if (!CanContainType(parent.GetType(), child.GetType()))
        {
            if (throwOnFailure)
                throw new InvalidOperationException($"{parent.GetType().Name} cannot contain {child.GetType().Name}.");
            return false;
        }

        // The parent is tested directly and IsInHyperlink covers its ancestors, so a hyperlink is
        // rejected at any depth below another hyperlink.
        if (rejectNestedHyperlink && child is RichHyperlink && (parent is RichHyperlink || IsInHyperlink(parent)))
        {
            if (throwOnFailure)
                throw new InvalidOperationException("Hyperlinks cannot be nested.");
            return false;
        }
        // This check applies whether or not rejectNestedHyperlink is set.
        if (child is RichFootnoteReference && IsInPageBand(parent))
        {
            if (throwOnFailure)
                throw new InvalidOperationException("A footnote anchor cannot be placed inside a page band or a footnote.");
            return false;
        }

        return true;
    }

    internal static bool CanContain(RichTextElement parent, Type childType) => CanContainType(parent.GetType(), childType);

    internal static bool CanContainType(Type parentType, Type childType)
    {
        // The hyperlink test comes first, so a parent type that matches both it and the span rule
        // gets the stricter rule; any other parent accepts every RichTextElement.
        if (typeof(RichHyperlink).IsAssignableFrom(parentType))
            return typeof(RichInline).IsAssignableFrom(childType) && !typeof(RichHyperlink).IsAssignableFrom(childType);
        if (typeof(RichSpan).IsAssignableFrom(parentType) || typeof(Paragraph).IsAssignableFrom(parentType))
            return typeof(RichInline).IsAssignableFrom(childType);
        return typeof(RichTextElement).IsAssignableFrom(childType);
    }

    internal static bool IsInPageBand(RichTextElement element)
    {
        // An element with a text document answers from that document's flag. Otherwise the nearest
        // FlowDocument ancestor in the logical tree decides, and with none the element counts as
        // outside a band.
        var document = element.TextDocument;
        if (document is not null)
            return document.IsBandOrFootnoteDocument;

        for (ILogical? logical = element; logical is not null; logical = logical.LogicalParent)
        {
            if (logical is not FlowDocument flowDocument)
                continue;
            return flowDocument.RootKind != TextDocumentNodeKind.Document;
        }

        return false;
    }

    internal static bool CanFlowContain(Type rootType, Type childType)
    {
        // A FlowDocument root holds blocks; every other root holds only inlines.
        if (typeof(FlowDocument).IsAssignableFrom(rootType))
            return typeof(Block).IsAssignableFrom(childType);
        return typeof(RichInline).IsAssignableFrom(childType);
    }

    internal static bool IsEmptyNode(TextNode node)
    {
        // Only zero-length, childless inline nodes count as empty; block nodes never do.
        if (node.Span.Length > 0 || node.Children.Count > 0)
            return false;
        return IsInlineNode(node);
    }

    internal static bool IsBlockKind(TextDocumentNodeKind kind) => (kind.Flags & NodeKindFlags.Block) != 0;

    internal static bool IsBlockNode(TextNode node) => IsBlockKind(node.Kind);

    internal static bool IsInlineNode(TextNode node) => (node.Kind.Flags & NodeKindFlags.Inline) != 0;

    internal static bool IsInlineContainerKind(TextDocumentNodeKind kind) => (kind.Flags & NodeKindFlags.InlineContainer) != 0;

    internal static bool IsPlainInlineKind(TextDocumentNodeKind kind) =>
        (kind.Flags & NodeKindFlags.Inline) != 0 && (kind.Flags & NodeKindFlags.InlineContainer) == 0;

    /// <summary>
    /// Matches an inline kind that is neither a leaf nor an inline container.
    /// </summary>
    internal static bool IsInlineBranchKind(TextDocumentNodeKind kind) =>
        (kind.Flags & NodeKindFlags.Inline) != 0 &&
        (kind.Flags & NodeKindFlags.Leaf) == 0 &&
        (kind.Flags & NodeKindFlags.InlineContainer) == 0;

    internal static bool IsBlockContainerKind(TextDocumentNodeKind kind) => (kind.Flags & NodeKindFlags.BlockContainer) != 0;

    internal static bool IsTableStructureKind(TextDocumentNodeKind kind) => (kind.Flags & NodeKindFlags.TableStructure) != 0;

    internal static bool IsRemovedWhenChildless(TextDocumentNodeKind kind) =>
        (kind.Flags & NodeKindFlags.RemoveWhenChildless) != 0;

    private static bool IsInHyperlink(RichTextElement element)
    {
        for (var e = ParentContent(element); e is not null; e = ParentContent(e))
        {
            if (e is RichHyperlink)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Detached elements follow their Parent. Attached elements follow the text model, and the walk
    /// ends where a parent node's owner is not a RichTextElement.
    /// </summary>
    private static RichTextElement? ParentContent(RichTextElement element)
    {
        if (!element.IsAttachedToDocument)
            return element.Parent;
        return element.Model?.Parent?.Owner as RichTextElement;
    }
}
