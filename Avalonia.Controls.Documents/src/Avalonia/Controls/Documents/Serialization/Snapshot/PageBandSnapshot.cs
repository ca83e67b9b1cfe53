/*
 * Holds one page band with its name, role, rule and id. The content is re-tagged through
 * WithNodeKind as a PageBand snapshot, and a null content throws, while the name is stored as
 * given.
 */
using System;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Serialization.Snapshot;

public sealed class PageBandSnapshot
{
    public PageBandSnapshot(
        string name,
        DocumentSnapshot content,
        PageBandRole role,
        PageBandRule rule,
        Guid id)
    {
        Name = name;
        Content = (content ?? throw new ArgumentNullException(nameof(content)))
            .WithNodeKind(TextDocumentNodeKind.PageBand);
        Role = role;
        Rule = rule;
        Id = id;
    }

    public string Name { get; }
    public DocumentSnapshot Content { get; }
    public PageBandRole Role { get; }
    public PageBandRule Rule { get; }
    public Guid Id { get; }
}
