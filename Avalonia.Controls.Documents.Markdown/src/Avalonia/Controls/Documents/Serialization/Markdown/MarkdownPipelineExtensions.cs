using Markdig;

namespace Avalonia.Controls.Documents.Serialization.Markdown;

internal static class MarkdownPipelineExtensions
{
    /// <summary>
    /// Adds the Markdown extensions the document renderers understand: footnotes, task lists,
    /// alert blocks, the extra emphasis forms (~~, ~, ==, ++, ^) and the symbol parser.
    /// </summary>
    public static MarkdownPipelineBuilder UseSupportedExtensions(this MarkdownPipelineBuilder pipeline)
    {
        pipeline.UseFootnotes()
            .UseTaskLists()
            .UseAlertBlocks()
            .UseEmphasisExtras();
        if (!pipeline.Extensions.Contains<InlineParserExtension>())
        {
            pipeline.Extensions.Add(new InlineParserExtension());
        }

        return pipeline;
    }
}
