using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// The number at the start of a footnote's text.
/// </summary>
public sealed class FootnoteCitationInlineDraft(int noteId)
    : InlineDraft(TextDocumentNodeKind.FootnoteCitation, default, default)
{
    public int NoteId { get; } = noteId;
}
