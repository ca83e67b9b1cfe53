using Avalonia.Controls.Documents.Serialization.Authoring;
using Avalonia.Controls.Documents.TextModel;
using Markdig.Renderers;
using Markdig.Syntax.Inlines;

/// <summary>
/// Renders inline code spans with the shared inline-code custom node kind.
/// </summary>
internal sealed class CodeInlineRenderer : ObjectRenderer<CodeInline>
{
    /// <summary>
    /// One wrapper array is shared by all calls, so inline code doesn't allocate an array each
    /// time.
    /// </summary>
    private static readonly InlineWrapper[] s_codeWrapper =
    [
        new InlineWrapper(MarkdownNodeKinds.CodeInline)
    ];

    protected override void Write(DocumentSnapshotRenderer renderer, CodeInline obj)
    {
        // Null content is written as an empty wrapped run.
        renderer.WriteWrapped(obj.Content ?? string.Empty, s_codeWrapper);
    }
}
