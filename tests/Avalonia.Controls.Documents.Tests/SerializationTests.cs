using Avalonia.Headless.XUnit;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Html;
using Avalonia.Controls.Documents.Serialization.PlainText;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The serializers' own rules, which work on document snapshots and run without the licensed
/// text model: reading and writing plain text, XAML and HTML.
/// </summary>
public class SerializationTests
{
    private static DocumentSnapshot BuildSample() =>
        DocumentSnapshotBuilder.Create()
            .AddParagraph("Hello ")
            .AddBold("world")
            .AddParagraph("Second line")
            .Build();

    [AvaloniaFact]
    public void PlainTextKeepsParagraphsAcrossARoundTrip()
    {
        var serializer = new PlainTextSerializer();
        var snapshot = serializer.Deserialize("First\nSecond");

        Assert.Equal(2, snapshot.EnumerateParagraphs().Count());
        Assert.Equal("First" + Environment.NewLine + "Second", serializer.Serialize(snapshot).TrimEnd('\r', '\n'));
    }

    [AvaloniaFact]
    public void AnUpperRomanListStartingAtZeroKeepsUpperCaseMarkers()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .StartList(Primitives.DocumentNodes.TextMarkerStyle.UpperRoman, startIndex: 0)
            .AddListItem("zero")
            .AddListItem("one")
            .EndList()
            .Build();

        var lines = new PlainTextSerializer().Serialize(snapshot).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        Assert.StartsWith("I. zero", lines[0]);
        Assert.StartsWith("I. one", lines[1]);
    }

    [AvaloniaFact]
    public void XamlKeepsTextAndFormattingAcrossARoundTrip()
    {
        var snapshot = BuildSample();
        var xaml = new StringBuilder();
        using (var writer = XmlWriter.Create(xaml, new XmlWriterSettings { Indent = true }))
            new DocumentXmlWriter(writer, snapshot).WriteDocument(CancellationToken.None);

        Assert.Contains("<FlowDocument", xaml.ToString());

        using var reader = XmlReader.Create(new StringReader(xaml.ToString()), new XmlReaderSettings { IgnoreWhitespace = true });
        var parser = new FlowDocumentReader(reader, new DocumentSerializerOptions());
        var read = parser.ReadDocument(CancellationToken.None);

        Assert.True(parser.SawFlowDocument);
        var paragraphs = read.EnumerateParagraphs().ToArray();
        Assert.Equal(2, paragraphs.Length);
        Assert.Equal("Hello world", read.GetText(paragraphs[0]));
        Assert.Contains(read.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Bold && read.GetText(node) == "world");
    }

    [AvaloniaFact]
    public void AListStartIndexThatIsNoIntegerFallsBackToOne()
    {
        using var reader = XmlReader.Create(new StringReader(
            "<FlowDocument><List MarkerStyle=\"Decimal\" StartIndex=\"2.5\"><ListItem><Paragraph><RichRun Text=\"one\"/></Paragraph></ListItem></List><Paragraph><RichRun Text=\"after\"/></Paragraph></FlowDocument>"));
        var read = new FlowDocumentReader(reader, new DocumentSerializerOptions()).ReadDocument(CancellationToken.None);

        var list = Assert.IsType<ListSnapshotNode>(read.EnumerateNodes().Single(node => node.Kind == TextDocumentNodeKind.List));
        Assert.Equal(1, list.ListFormatting.StartIndex);
        Assert.Equal(new[] { "one", "after" }, read.EnumerateParagraphs().Select(read.GetText).ToArray());
    }

    [AvaloniaFact]
    public void XamlWithoutADocumentRootIsRejected()
    {
        using var reader = XmlReader.Create(new StringReader("<Other/>"));
        var parser = new FlowDocumentReader(reader, new DocumentSerializerOptions());
        parser.ReadDocument(CancellationToken.None);
        Assert.False(parser.SawFlowDocument);
    }

    [AvaloniaFact]
    public void HtmlIsReadIntoParagraphsListsAndFormatting()
    {
        using var tokenizer = new HtmlTokenizer("<p>Hello <b>world</b></p><ul><li>one</li><li>two</li></ul><p>a&amp;b</p>");
        var snapshot = new HtmlToDocumentConverter(tokenizer, HtmlSerializerOptions.Default).ReadDocument(CancellationToken.None);

        var paragraphs = snapshot.EnumerateParagraphs().Select(snapshot.GetText).ToArray();
        Assert.Equal(new[] { "Hello world", "one", "two", "a&b" }, paragraphs);
        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Bold);
        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.List);
    }

    [AvaloniaFact]
    public void HtmlReadingGoesOnAfterAnEmptyTag()
    {
        using var tokenizer = new HtmlTokenizer("<p>one</p><><p>two</p>");
        var snapshot = new HtmlToDocumentConverter(tokenizer, HtmlSerializerOptions.Default).ReadDocument(CancellationToken.None);

        Assert.Equal(new[] { "one", "two" }, snapshot.EnumerateParagraphs().Select(snapshot.GetText).ToArray());
    }

    [AvaloniaFact]
    public void HtmlTagsKeepTheirNameAndAttributesAcrossLinesAndSlashes()
    {
        using var tokenizer = new HtmlTokenizer("<p><b\nclass=\"x\">bold</b> <a href=docs/page.html title=Docs>link</a></p>");
        var snapshot = new HtmlToDocumentConverter(tokenizer, HtmlSerializerOptions.Default).ReadDocument(CancellationToken.None);

        Assert.Contains(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Bold && snapshot.GetText(node) == "bold");
        var link = Assert.IsType<HyperlinkSnapshotNode>(Assert.Single(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Hyperlink));
        Assert.Equal("docs/page.html", link.HyperlinkUri);
    }

    [AvaloniaFact]
    public void AHyperlinkStoredWithoutATargetIsRestoredWithoutOne()
    {
        var link = new RichHyperlink();
        HyperlinkKindHandler.Instance.ApplyFormatting(link, new HyperlinkSnapshotNode(0, 0, default, SnapshotNode.EmptyChildren, string.Empty));

        Assert.Null(link.NavigateUri);
    }

    [AvaloniaFact]
    public void ARunIsNestedInItsFormattingLayers()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .AddParagraph()
            .AddRun("text".AsMemory(), default, default, new[] { Serialization.Authoring.InlineWrapper.Bold, Serialization.Authoring.InlineWrapper.Italic })
            .Build();

        var bold = Assert.Single(snapshot.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Bold);
        var italic = Assert.Single(bold.Children.ToArray());
        Assert.Equal(TextDocumentNodeKind.Italic, italic.Kind);
        Assert.Equal("text", snapshot.GetText(italic));
    }
}
