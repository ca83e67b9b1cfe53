// Stand-in for MarkdownSharp (not served by NuGet): converts Markdown text to HTML through Markdig.
namespace MarkdownSharp
{
    public class Markdown
    {
        /// <summary>Returns the HTML for the Markdown text, e.g. "# Title" gives an h1 element.</summary>
        public string Transform(string text)
        {
            return Markdig.Markdown.ToHtml(text);
        }
    }
}
