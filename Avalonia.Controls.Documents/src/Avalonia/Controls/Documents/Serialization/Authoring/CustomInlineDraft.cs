using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// An inline of a kind a format registers for itself, such as raw HTML in Markdown.
/// </summary>
public sealed class CustomInlineDraft(TextDocumentNodeKind kind, InlineFormatting formatting = default, TextElementFormatting elementFormatting = default)
    : ContainerInlineDraft(kind, formatting, elementFormatting)
{
    /// <summary>
    /// When the draft has no inlines, it still takes one character position (U+FFFC).
    /// </summary>
    public bool InsertObjectReplacementCharacter { get; set; }
}
