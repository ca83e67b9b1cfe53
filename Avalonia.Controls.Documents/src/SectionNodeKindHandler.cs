/*
 * Handles sections, storing page setup and page band references in a SectionSnapshotNode. Capture
 * takes them from an earlier section snapshot and then from the live Section. Apply restores page
 * size, padding and bands, links the bands to the owning flow document when one exists, and then
 * runs the base block formatting.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Controls.Documents.TextModel.Handlers;
using Avalonia.Media;

internal sealed class SectionNodeKindHandler : BlockNodeKindHandler
{
    public override RichTextElement CreateElement(TextDocumentNodeKind kind) => new Section();

    public override DocumentNode CreateDocumentNode(RichTextElement element) => new SectionNode((Section)element);

    protected override SnapshotNode CreateBlockSnapshot(
        TextDocumentNodeKind kind,
        int startOffset,
        int length,
        BlockFormatting blockFormatting,
        SnapshotNodeChildren children,
        TextElementFormatting textElementFormatting,
        RichTextElement? element,
        SnapshotNode? deferredSnapshot)
    {
        // Extract retained section page state from deferred snapshot (previously created)
        var sectionPageSetup = SectionPageSetup.Default;
        // Without an earlier snapshot or a live section, the node stores default page setup and
        // empty band references.
        var headerFooterReferences = default(PageBandReferences);

        if (deferredSnapshot is SectionSnapshotNode sectionSnapshot)
        {
            sectionPageSetup = sectionSnapshot.PageSetup;
            headerFooterReferences = sectionSnapshot.PageBandReferences;
        }

        // Capture from live element if available
        if (element is Section section)
        {
            // Values from the live section override any taken from the earlier snapshot.
            sectionPageSetup = section.GetPageSetup();
            headerFooterReferences = section.GetPageBandReferences();
        }

        return new SectionSnapshotNode(
            startOffset,
            length,
            blockFormatting,
            sectionPageSetup,
            children,
            textElementFormatting,
            headerFooterReferences);
    }

    protected override void ApplyBlockFormatting(RichTextElement element, BlockSnapshotNode snapshotNode)
    {
        if (snapshotNode is SectionSnapshotNode sectionNode && element is Section section)
        {
            // Each page setting is applied only when it has a value, so null width, height or
            // padding keep the section's current values.
            if (sectionNode.PageSetup.PageWidth is { } pageWidth)
            {
                section.PageWidth = pageWidth;
            }
            if (sectionNode.PageSetup.PageHeight is { } pageHeight)
            {
                section.PageHeight = pageHeight;
            }
            if (sectionNode.PageSetup.PagePadding is { } pagePadding)
            {
                section.PagePadding = pagePadding;
            }
            // Empty band references leave the section's existing references untouched.
            if (!sectionNode.PageBandReferences.IsEmpty)
            {
                section.PageBandReferences = sectionNode.PageBandReferences;
                // Pending bands are applied only when the element belongs to a text document with
                // an owner flow document; otherwise they are only stored in PageBandReferences.
                if (element.TextDocument?.OwnerFlowDocument is { } od)
                {
                    section.ApplyPendingPageBands(od);
                }
            }
        }
        // Base block formatting runs for every element, including ones that are not sections.
        base.ApplyBlockFormatting(element, snapshotNode);
    }

    internal static readonly SectionNodeKindHandler SectionInstance = new SectionNodeKindHandler();
}
