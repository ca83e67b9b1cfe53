using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A span of underlined text.
/// </summary>
public sealed class UnderlineInlineDraft() : ContainerInlineDraft(TextDocumentNodeKind.Underline,
    new InlineFormatting { TextDecorations = TextDecorationFlags.Underline }, default)
{
}
