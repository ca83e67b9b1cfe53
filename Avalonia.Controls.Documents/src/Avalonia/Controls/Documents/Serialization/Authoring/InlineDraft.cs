using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// An inline that a reader builds and hands to <see cref="Snapshot.DocumentSnapshotBuilder"/>, which
/// turns it into a snapshot node: its kind, its formatting and, for a container, its children.
/// </summary>
public abstract class InlineDraft
{
    private List<InlineDraft>? _inlines;

    protected InlineDraft(TextDocumentNodeKind kind, InlineFormatting formatting, TextElementFormatting elementFormatting)
    {
        Kind = kind;
        Formatting = formatting;
        ElementFormatting = elementFormatting;
    }

    public TextDocumentNodeKind Kind { get; }

    public InlineFormatting Formatting { get; set; }

    public TextElementFormatting ElementFormatting { get; set; }

    /// <summary>Format-specific data a writer of the same format reads back.</summary>
    public object? FormatMetadata { get; set; }

    public object? CustomData { get; set; }

    /// <summary>True for drafts whose <see cref="Inlines"/> become the node's children.</summary>
    public virtual bool IsContainerNode => false;

    public IList<InlineDraft> Inlines => _inlines ??= new List<InlineDraft>();
}

/// <summary>
/// Base of the drafts that hold other inlines.
/// </summary>
public abstract class ContainerInlineDraft(TextDocumentNodeKind kind, InlineFormatting formatting, TextElementFormatting elementFormatting)
    : InlineDraft(kind, formatting, elementFormatting)
{
    public override bool IsContainerNode => true;
}
