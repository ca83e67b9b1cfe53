using System;
using System.IO;
using System.Linq;
using ColorCode;
using Markdig;
using Markdig.Renderers;
using Markdig.Renderers.Html;
using Markdig.Syntax;

namespace Daldevel.RemoteDesktopManager.Business.Helpers
{
    /// <summary>
    /// Markdown as an HTML page (Markdig), with the page's style sheet; code blocks that name a language
    /// ColorCode knows are coloured through its CSS classes.
    /// </summary>
    public static class MarkdownHelper
    {
        private static readonly MarkdownPipeline pipeline = new MarkdownPipelineBuilder().UseAdvancedExtensions().Build();

        /// <summary>
        /// The languages a code block may name (ColorCode's ids), offered as the default language of new blocks.
        /// </summary>
        public static string[] MarkdownSupportedLanguages { get; } = ColorCode.Languages.All.Select(l => l.Id).OrderBy(id => id, StringComparer.OrdinalIgnoreCase).ToArray();

        /// <summary>
        /// The whole page: the style in the head, the rendered Markdown in the body. Without highlightCode the
        /// code blocks stay plain.
        /// </summary>
        public static string GenerateMarkdown(string markdown, string style, bool highlightCode = true)
        {
            var document = Markdig.Markdown.Parse(markdown ?? string.Empty, pipeline);
            using var writer = new StringWriter();
            var renderer = new HtmlRenderer(writer);
            pipeline.Setup(renderer);

            if (highlightCode)
            {
                renderer.ObjectRenderers.ReplaceOrAdd<CodeBlockRenderer>(new ColorCodeBlockRenderer());
            }

            renderer.Render(document);
            writer.Flush();

            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><style>" + style + "</style></head><body>" + writer + "</body></html>";
        }

        /// <summary>
        /// The text of a style sheet shipped in this assembly, found by the end of its resource name; empty when
        /// none is shipped.
        /// </summary>
        public static string GetResourceContent(string name)
        {
            var assembly = typeof(MarkdownHelper).Assembly;
            var resource = assembly.GetManifestResourceNames().FirstOrDefault(n => n.EndsWith(name, StringComparison.OrdinalIgnoreCase));

            if (resource == null)
            {
                return string.Empty;
            }

            using var reader = new StreamReader(assembly.GetManifestResourceStream(resource));
            return reader.ReadToEnd();
        }

        /// <summary>
        /// A fenced block naming a known language as ColorCode's classed spans; any other block as Markdig renders it.
        /// </summary>
        private sealed class ColorCodeBlockRenderer : HtmlObjectRenderer<CodeBlock>
        {
            private readonly CodeBlockRenderer plain = new CodeBlockRenderer();

            protected override void Write(HtmlRenderer renderer, CodeBlock block)
            {
                var language = block is FencedCodeBlock fenced && !string.IsNullOrEmpty(fenced.Info) ? ColorCode.Languages.FindById(fenced.Info) : null;

                if (language == null)
                {
                    ((IMarkdownObjectRenderer)plain).Write(renderer, block);
                    return;
                }

                var code = string.Join("\n", block.Lines.Lines.Take(block.Lines.Count).Select(line => line.ToString()));
                renderer.Write(new HtmlClassFormatter().GetHtmlString(code, language));
            }
        }
    }
}
