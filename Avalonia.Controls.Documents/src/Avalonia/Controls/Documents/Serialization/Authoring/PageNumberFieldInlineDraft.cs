using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A page-number or page-count field.
/// </summary>
public sealed class PageNumberFieldInlineDraft(PageNumberFieldKind fieldKind)
    : InlineDraft(TextDocumentNodeKind.PageNumberField, default, default)
{
    public PageNumberFieldKind FieldKind { get; } = fieldKind;
}
