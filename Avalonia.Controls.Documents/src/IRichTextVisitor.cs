/*
 * A visitor with a single Visit method that takes one rich text element.
 */
using Avalonia.Controls.Documents;

internal interface IRichTextVisitor
{
    void Visit(RichTextElement element);
}
