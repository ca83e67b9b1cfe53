/*
 * Markdig extension that puts SymbolInlineParser first in the inline parser list, so it sees input
 * before the other inline parsers. The Contains check stops repeated setup from adding it twice.
 * Renderer setup adds nothing.
 */
using Markdig;
using Markdig.Parsers;
using Markdig.Parsers.Inlines;
using Markdig.Renderers;

internal class InlineParserExtension : IMarkdownExtension
{
    public void Setup(MarkdownPipelineBuilder pipeline)
    {
        if (!pipeline.InlineParsers.Contains<SymbolInlineParser>())
            pipeline.InlineParsers.Insert(0, new SymbolInlineParser());
    }

    public void Setup(MarkdownPipeline pipeline, IMarkdownRenderer renderer)
    {
    }
}
