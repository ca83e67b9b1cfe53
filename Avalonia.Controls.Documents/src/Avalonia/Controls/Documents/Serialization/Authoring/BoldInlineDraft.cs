/*
 * Sets up a container inline whose node kind is Bold and whose element formatting sets the font
 * weight to bold. The second base argument is left at its default.
 */
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Serialization.Authoring;

/// <summary>
/// Inline draft that creates bold text.
/// </summary>
public sealed class BoldInlineDraft : ContainerInlineDraft
{
    public BoldInlineDraft() : base(
        TextDocumentNodeKind.Bold,
        default,
        new TextElementFormatting
        {
            FontWeight = FontWeight.Bold
        })
    {
    }
}
