using Avalonia.Headless.XUnit;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The RTF writer and reader, which work on snapshots without the licensed serializer.
/// </summary>
public class RtfTests
{
    private static string Write(DocumentSnapshot snapshot)
    {
        using var stream = new MemoryStream();
        new RtfWriter(stream, true, null, new DocumentSerializerOptions()).WriteDocument(snapshot, CancellationToken.None);
        return Encoding.ASCII.GetString(stream.ToArray());
    }

    private static (DocumentSnapshot Snapshot, bool Finished) Read(string rtf)
    {
        using var tokenizer = new RtfTokenizer(rtf);
        var reader = new RtfDocumentReader(tokenizer, null, new DocumentSerializerOptions());
        var snapshot = reader.Deserialize(CancellationToken.None);
        return (snapshot, reader.IsFinished);
    }

    [AvaloniaFact]
    public void TextAndFormattingSurviveARoundTrip()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .AddParagraph("Hello ")
            .AddBold("bold")
            .AddParagraph("Caf\u00e9 \u2014 \u65e5\u672c")
            .Build();

        var rtf = Write(snapshot);
        Assert.StartsWith("{\\rtf1", rtf);

        var (read, finished) = Read(rtf);
        Assert.True(finished);
        var paragraphs = read.EnumerateParagraphs().Select(read.GetText).ToArray();
        Assert.Equal(new[] { "Hello bold", "Caf\u00e9 \u2014 \u65e5\u672c" }, paragraphs);
        var boldRun = Assert.Single(read.EnumerateTextRuns(), run => run.TextElementFormatting.FontWeight == Media.FontWeight.Bold);
        Assert.Equal("bold", read.GetText(boldRun));
    }

    [AvaloniaFact]
    public void TablesSurviveARoundTrip()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .StartTable()
            .StartTableRow().StartTableCell().AddParagraph("a").EndTableCell().StartTableCell().AddParagraph("b").EndTableCell().EndTableRow()
            .StartTableRow().StartTableCell().AddParagraph("c").EndTableCell().StartTableCell().AddParagraph("d").EndTableCell().EndTableRow()
            .EndTable()
            .AddParagraph("after")
            .Build();

        var (read, _) = Read(Write(snapshot));

        var table = Assert.Single(read.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Table);
        var cells = read.EnumerateNodes().Where(node => node.Kind == TextDocumentNodeKind.TableCell).Select(read.GetText).ToArray();
        Assert.Equal(new[] { "a", "b", "c", "d" }, cells.Select(c => c.Trim()).ToArray());
        Assert.Equal("after", read.GetText(read.EnumerateParagraphs().Last()));
    }

    [AvaloniaFact]
    public void ColoursFontsAndHyperlinksAreRead()
    {
        const string rtf = @"{\rtf1\ansi{\fonttbl{\f0 Arial;}{\f1 Courier New;}}{\colortbl;\red255\green0\blue0;}" +
                           @"\pard\qc\f1\fs28\cf1 Red\cf0  plain {\field{\*\fldinst HYPERLINK ""https://example.invalid/""}{\fldrslt link}}\par}";

        var (read, finished) = Read(rtf);

        Assert.True(finished);
        var paragraph = Assert.Single(read.EnumerateParagraphs());
        Assert.Equal("Red plain link", read.GetText(paragraph));
        Assert.Equal(Media.TextAlignment.Center, ((BlockSnapshotNode)paragraph).BlockFormatting.TextAlignment);
        var red = read.EnumerateTextRuns().First();
        Assert.Equal(0xFFFF0000u, red.TextElementFormatting.ForegroundArgb);
        Assert.Equal("Courier New", red.TextElementFormatting.FontFamily);
        var link = Assert.IsType<HyperlinkSnapshotNode>(Assert.Single(read.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Hyperlink));
        Assert.Equal("https://example.invalid/", link.HyperlinkUri);
    }

    [AvaloniaFact]
    public void AUnicodeFallbackCountEndsWithItsGroup()
    {
        var (read, _) = Read(@"{\rtf1\ansi {\uc2 \u233??}\u233?x\par}");

        Assert.Equal("\u00e9\u00e9x", read.GetText(Assert.Single(read.EnumerateParagraphs())));
    }

    [AvaloniaFact]
    public void TextWithoutAnRtfHeaderIsNotADocument() => Assert.False(Read("plain text").Finished);
}
