using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A span that gives its inlines formatting.
/// </summary>
public sealed class SpanInlineDraft(InlineFormatting formatting = default, TextElementFormatting elementFormatting = default)
    : ContainerInlineDraft(TextDocumentNodeKind.Span, formatting, elementFormatting)
{
}
