using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A line break inside a paragraph.
/// </summary>
public sealed class LineBreakInlineDraft(bool isHard = false)
    : InlineDraft(TextDocumentNodeKind.LineBreak, default, default)
{
    /// <summary>
    /// A hard break keeps a newline in the text; a soft one takes no text.
    /// </summary>
    public bool PreserveTextContent { get; set; } = isHard;
}
