/*
 * Turns a Markdown link into a hyperlink scope holding its rendered children, and an image into an
 * image inline with no payload. An image's children are not rendered; they are flattened into alt
 * text instead. An empty title becomes null for both kinds.
 */
using System;
using System.Text;
using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders Markdown links as hyperlinks and image syntax as safe placeholder image inlines.
/// </summary>
internal sealed class LinkRenderer : ObjectRenderer<LinkInline>
{
    protected override void Write(DocumentSnapshotRenderer renderer, LinkInline obj)
    {
        // A dynamic URL callback wins when it is set and returns non-null; otherwise the parsed
        // Url is used.
        var url = obj.GetDynamicUrl is null ? obj.Url : obj.GetDynamicUrl() ?? obj.Url;

        var title = string.IsNullOrEmpty(obj.Title) ? null : obj.Title;
        if (obj.IsImage)
        {
            // The image carries no bytes; Markdown's alt text serves as its label.
            var altText = GetPlainText(obj);
            // The image is passed an empty byte buffer and a generic octet-stream MIME type; its
            // source is given only as a URI string.
            var image = new ImageInlineDraft(MarkdownNodeKinds.Image, ReadOnlyMemory<byte>.Empty,
                "application/octet-stream", AltText: altText)
            {
                SourceUri = url ?? string.Empty,
                // The source, optional Markdown title and alt text travel along as custom data.
                CustomData = new ImageData(url ?? string.Empty, title, altText)
            };

            renderer.AddInline(image);
            return;
        }

        var link = new HyperlinkInlineDraft(url)
        {
            Title = title
        };

        // The depth is saved before the push so PopTo ends the hyperlink scope once the children
        // have been written.
        var blockIndex = renderer.Depth;
        renderer.PushInline(new InlineScope(link, null));
        renderer.WriteChildren(obj);
        renderer.PopTo(blockIndex);
    }

    private static string GetPlainText(ContainerInline container)
    {
        var builder = new StringBuilder();
        AppendPlainText(container, builder);
        return builder.ToString();
    }

    /// <summary>
    /// Flattens the inline tree depth-first into plain text. Literals and code spans add their
    /// text, line breaks add a space, and nested containers are recursed into. Any other inline
    /// adds nothing. Alt text "a *b* `c`" becomes "a b c".
    /// </summary>
    private static void AppendPlainText(ContainerInline container, StringBuilder builder)
    {
        for (var child = container.FirstChild; child is not null; child = child.NextSibling)
        {
            switch (child)
            {
                case LiteralInline literal:
                    builder.Append(literal.Content.AsSpan());
                    break;
                case CodeInline code:
                    builder.Append(code.Content);
                    break;
                case LineBreakInline:
                    builder.Append(' ');
                    break;
                case ContainerInline nested:
                    AppendPlainText(nested, builder);
                    break;
            }
        }
    }
}
