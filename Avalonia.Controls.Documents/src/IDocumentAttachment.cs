/*
 * Exposes whether an object is attached to a document, plus that document and a caret node.
 */
using Avalonia.Controls.Documents.TextModel;

internal interface IDocumentAttachment
{
    bool IsAttachedToDocument { get; }

    TextDocument TextDocument { get; }

    TextNode Caret { get; }
}
