using System;
using System.Collections.Generic;
using Markdig.Extensions.Footnotes;
using Markdig.Syntax;

/// <summary>
/// Owns footnote numbering for a single rendered document.
/// </summary>
internal sealed class FootnoteState
{
    /// <summary>
    /// Labels are keyed after the leading '^' is removed, so "^a" and "a" share one entry. Matching
    /// is case-sensitive.
    /// </summary>
    private readonly Dictionary<string, FootnoteEntry> _mappings = new(StringComparer.Ordinal);
    /// <summary>
    /// Counts how deeply footnote bodies are nested. While it is above zero, no citation can claim
    /// the first reference.
    /// </summary>
    private int _referenceDepth;

    /// <summary>
    /// Gets the stable display number and referenced state for a footnote.
    /// </summary>
    public FootnoteEntry GetReference(Footnote footnote)
    {
        var label = FootnoteLabels.NormalizeLabel(footnote.Label);
        if (!_mappings.TryGetValue(label, out var mapping))
        {
            // Numbers start at 1 and follow the order in which labels are first requested. They
            // are never renumbered, and Reset keeps them too.
            mapping = new FootnoteEntry(label, _mappings.Count + 1);
            _mappings.Add(label, mapping);
        }

        return mapping;
    }

    /// <summary>
    /// Returns true when the current reference is the first visible reference for its footnote.
    /// </summary>
    public bool TryMarkReferenced(FootnoteEntry mapping)
    {
        if (_referenceDepth > 0 || mapping.IsReferenced)
        {
            return false;
        }

        mapping.IsReferenced = true;
        return true;
    }

    public void BeginSuppress()
        => _referenceDepth++;

    /// <summary>
    /// Calls must be paired with BeginSuppress. An extra call would make the depth negative and
    /// would not suppress anything.
    /// </summary>
    public void EndSuppress()
        => _referenceDepth--;

    /// <summary>
    /// Clears reference state before another renderer pass.
    /// </summary>
    public void Reset()
    {
        // Numbers and labels stay, so a later pass shows the same footnote numbers.
        foreach (var mapping in _mappings.Values)
        {
            mapping.IsReferenced = false;
        }

        _referenceDepth = 0;
    }

    /// <summary>
    /// Marks the footnotes cited by the first document nodes, outside footnote groups, as already referenced.
    /// </summary>
    public void MarkReferencedFootnotes(MarkdownDocument document, int orderedNodeCount)
    {
        // Only the first orderedNodeCount top-level nodes are scanned, capped at the document
        // size. Footnote groups are skipped so that a citation inside a footnote body doesn't
        // count.
        for (var i = 0; i < orderedNodeCount && i < document.Count; i++)
        {
            if (document[i] is FootnoteGroup)
            {
                continue;
            }

            foreach (var link in document[i].Descendants<FootnoteLink>())
            {
                if (!link.IsBackLink && link.Footnote is { } footnote)
                {
                    // GetReference may assign new numbers here, in the order the nodes are
                    // scanned.
                    GetReference(footnote).IsReferenced = true;
                }
            }
        }
    }

    /// <summary>
    /// Stores one footnote's visible number and duplicate-reference status.
    /// </summary>
    internal sealed class FootnoteEntry
    {
        internal FootnoteEntry(string label, int number)
        {
            Label = label;
            Number = number;
        }

        public string Label { get; }

        public int Number { get; }

        public bool IsReferenced { get; set; }
    }
}
