using Avalonia.Headless.XUnit;
using System.IO;
using System.Linq;
using System.Threading;
using Avalonia.Controls.Documents.Serialization.Markdown;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Markdig;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The Markdown reader (Markdig's syntax tree turned into a document snapshot) and writer, which
/// run beneath the licensed serializer.
/// </summary>
public class MarkdownTests
{
    private static DocumentSnapshot Read(string markdown)
    {
        var pipeline = new MarkdownPipelineBuilder().UseSupportedExtensions().Build();
        var renderer = new DocumentSnapshotRenderer(CancellationToken.None);
        pipeline.Setup(renderer);
        renderer.Render(Markdown.Parse(markdown, pipeline));
        return renderer.Build();
    }

    private static string Write(DocumentSnapshot snapshot)
    {
        using var text = new StringWriter();
        new MarkdownWriter(text, MarkdownSerializerOptions.Default).WriteDocument(snapshot, CancellationToken.None);
        return text.ToString().Replace("\r\n", "\n");
    }

    private static string[] Kinds(DocumentSnapshot snapshot) =>
        snapshot.EnumerateNodes().Select(node => node.Kind.Name).ToArray();

    [AvaloniaFact]
    public void BlocksBecomeTheirDocumentKinds()
    {
        var snapshot = Read("# Title\n\n- one\n- two\n\n> quoted\n\n```cs\nvar x = 1;\n```\n\n---\n\n- [x] done\n");
        var kinds = Kinds(snapshot);

        Assert.Contains("MarkdownHeading", kinds);
        Assert.Contains("MarkdownQuoteBlock", kinds);
        Assert.Contains("MarkdownThematicBreak", kinds);
        Assert.Contains("MarkdownTaskListItem", kinds);
        Assert.Equal(2, snapshot.EnumerateNodes().Count(node => node.Kind == TextDocumentNodeKind.List));

        var code = snapshot.EnumerateNodes().Single(node => node.Kind == MarkdownNodeKinds.CodeBlock);
        Assert.Equal("var x = 1;", snapshot.GetText(code));
        Assert.Equal("cs", code.CustomData);
        var heading = snapshot.EnumerateNodes().Single(node => node.Kind == MarkdownNodeKinds.Heading);
        Assert.Equal(1, heading.CustomData);
        var task = snapshot.EnumerateNodes().Single(node => node.Kind == MarkdownNodeKinds.TaskListItem);
        Assert.Equal(true, task.CustomData);
    }

    [AvaloniaFact]
    public void CodeBlocksKeepEachLineWithoutTheQuoteMarkers()
    {
        var snapshot = Read("```\n\nfirst\n```\n\n> ```\n> a\n> b\n> ```\n");

        var code = snapshot.EnumerateNodes().Where(node => node.Kind == MarkdownNodeKinds.CodeBlock).Select(snapshot.GetText).ToArray();
        Assert.Equal(new[] { "\nfirst", "a\nb" }, code);
    }

    [AvaloniaFact]
    public void EmphasisLinksAndCodeNestInTheParagraph()
    {
        var snapshot = Read("Some **bold *both*** and `code`, ~~gone~~, ==marked== and a [link](http://x.org \"t\").");
        var paragraph = snapshot.EnumerateParagraphs().Single();

        Assert.Equal("Some bold both and code, gone, marked and a link.", snapshot.GetText(paragraph));
        var bold = snapshot.EnumerateNodes().Single(node => node.Kind == TextDocumentNodeKind.Bold);
        Assert.Equal("bold both", snapshot.GetText(bold));
        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Italic && snapshot.GetText(node) == "both");
        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == MarkdownNodeKinds.CodeInline && snapshot.GetText(node) == "code");
        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == MarkdownNodeKinds.Marked && snapshot.GetText(node) == "marked");
        var link = Assert.IsType<HyperlinkSnapshotNode>(snapshot.EnumerateNodes().Single(node => node.Kind == TextDocumentNodeKind.Hyperlink));
        Assert.Equal("http://x.org", link.HyperlinkUri);
        Assert.Equal("t", link.HyperlinkTitle);
    }

    [AvaloniaFact]
    public void InlineHtmlOpensScopesThatCloseByNameOrAtTheParagraphEnd()
    {
        var snapshot = Read("H<sub>2</sub>O and <em>open\n\nstray</b> tag");
        var paragraphs = snapshot.EnumerateParagraphs().ToArray();

        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Subscript && snapshot.GetText(node) == "2");
        // The unclosed em still ends with its paragraph.
        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Italic && snapshot.GetText(node) == "open");
        // A closing tag with nothing to close is kept as raw HTML.
        var raw = snapshot.EnumerateNodes().Single(node => node.Kind == MarkdownNodeKinds.HtmlInline);
        Assert.Equal("</b>", raw.CustomData);
        Assert.Equal(2, paragraphs.Length);
    }

    [AvaloniaFact]
    public void FootnotesAreNumberedByTheirFirstCitation()
    {
        var snapshot = Read("Second[^b] then first[^a].\n\n[^a]: Note A.\n[^b]: Note B.\n");

        var references = snapshot.EnumerateNodes().OfType<FootnoteReferenceSnapshotNode>().Select(node => node.NoteId).ToArray();
        Assert.Equal(new[] { 1, 2 }, references);
        Assert.Equal(2, snapshot.Footnotes.Count);
    }

    [AvaloniaFact]
    public void MarkdownSurvivesARoundTrip()
    {
        const string markdown =
            "# Title\n\n" +
            "Some **bold** and *italic* and `code` text with a [link](http://x.org \"t\").\n\n" +
            "- one\n- two\n\n" +
            "> quoted\n\n" +
            "```cs\nvar x = 1;\n```\n\n" +
            "---\n\n" +
            "A note[^1] and H~2~O.\n\n" +
            "[^1]: The note.\n";

        var written = Write(Read(markdown));

        Assert.Equal(markdown.TrimEnd('\n'), written.TrimEnd('\n'));
        Assert.Equal(written, Write(Read(written)));
    }
}
