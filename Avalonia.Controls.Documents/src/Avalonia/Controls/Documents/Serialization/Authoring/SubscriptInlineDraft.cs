using System;
using System.Collections.Generic;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// A span set below the baseline.
/// </summary>
public sealed class SubscriptInlineDraft() : ContainerInlineDraft(TextDocumentNodeKind.Subscript,
    new InlineFormatting { IsSubscript = true }, default)
{
}
