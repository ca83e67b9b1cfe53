using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A span of italic text.
/// </summary>
public sealed class ItalicInlineDraft() : ContainerInlineDraft(TextDocumentNodeKind.Italic, default,
    new TextElementFormatting { FontStyle = FontStyle.Italic })
{
}
