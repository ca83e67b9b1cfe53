using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A run of text.
/// </summary>
public sealed class RunInlineDraft(string text, InlineFormatting formatting = default, TextElementFormatting elementFormatting = default)
    : InlineDraft(TextDocumentNodeKind.Run, formatting, elementFormatting)
{
    public string Text { get; } = text ?? string.Empty;
}
