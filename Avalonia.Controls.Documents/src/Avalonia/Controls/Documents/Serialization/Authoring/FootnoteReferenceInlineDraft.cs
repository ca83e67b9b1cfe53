using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// The mark in the text that refers to a footnote.
/// </summary>
public sealed class FootnoteReferenceInlineDraft(int noteId)
    : InlineDraft(TextDocumentNodeKind.FootnoteReference, default, default)
{
    public int NoteId { get; } = noteId;
}
