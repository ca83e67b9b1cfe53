using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A span set above the baseline.
/// </summary>
public sealed class SuperscriptInlineDraft() : ContainerInlineDraft(TextDocumentNodeKind.Superscript,
    new InlineFormatting { IsSuperscript = true }, default)
{
}
