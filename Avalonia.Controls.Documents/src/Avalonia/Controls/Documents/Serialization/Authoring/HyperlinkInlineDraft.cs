using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A link around its inlines.
/// </summary>
public sealed class HyperlinkInlineDraft(string? navigateUri, InlineFormatting formatting = default, TextElementFormatting elementFormatting = default)
    : ContainerInlineDraft(TextDocumentNodeKind.Hyperlink, formatting, elementFormatting)
{
    public string? NavigateUri { get; set; } = navigateUri;

    public string? Title { get; set; }
}
