/*
 * Writes a footnote group's definitions sorted by their display number. Each number comes from
 * renderer.Tracker.GetReference. After the sorted definitions, it writes any footnotes reachable
 * only through footnote link reference definitions in the group's parent container, namely those
 * without a parent block.
 */
using System.Collections.Generic;
using System.Linq;
using Markdig.Extensions.Footnotes;
using Markdig.Renderers;
using Markdig.Syntax;

/// <summary>
/// Renders footnote definitions in citation order.
/// </summary>
internal sealed class FootnoteGroupRenderer : ObjectRenderer<FootnoteGroup>
{
    protected override void Write(DocumentSnapshotRenderer renderer, FootnoteGroup obj)
    {
        var notes = new List<(int Index, Footnote Footnote)>();
        foreach (var block in obj)
        {
            if (block is Footnote footnote)
            {
                // Only Footnote blocks are collected; any other block in the group is not written.
                notes.Add((renderer.Tracker.GetReference(footnote).Number, footnote));
            }
        }

        notes.Sort((left, right) => left.Index.CompareTo(right.Index));

        foreach (var note in notes)
        {
            renderer.Write(note.Footnote);
        }

        // obj.Parent is the container that holds the group; orphan footnotes are written after the
        // sorted ones, in document order.
        WriteOrphanFootnotes(renderer, obj.Parent);
    }

    private static void WriteOrphanFootnotes(DocumentSnapshotRenderer renderer, ContainerBlock? document)
    {
        if (document is null)
        {
            return;
        }

        foreach (var linkGroup in document.OfType<LinkReferenceDefinitionGroup>())
        {
            foreach (var linkDefinition in linkGroup.OfType<FootnoteLinkReferenceDefinition>())
            {
                var footnote = linkDefinition.Footnote;
                // A footnote with no Parent sits in no group, so it would not have been written by
                // the loop above.
                if (footnote is not null && footnote.Parent is null)
                {
                    renderer.Write(footnote);
                }
            }
        }
    }
}
