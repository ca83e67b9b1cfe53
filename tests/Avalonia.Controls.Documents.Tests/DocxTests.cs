using Avalonia.Headless.XUnit;
using System.IO;
using System.Linq;
using System.Threading;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The DOCX writer and reader, and the property conversions beneath them, which run without the
/// licensed serializer.
/// </summary>
public class DocxTests
{
    private static byte[] Write(DocumentSnapshot snapshot)
    {
        using var stream = new MemoryStream();
        new DocxWriter(new DocumentSerializerOptions()).Serialize(snapshot, stream, CancellationToken.None);
        return stream.ToArray();
    }

    private static DocumentSnapshot Read(byte[] docx)
    {
        using var stream = new MemoryStream(docx);
        using var document = WordprocessingDocument.Open(stream, false);
        return new DocxDocumentConverter(document, new DocumentSerializerOptions()).ConvertDocument(CancellationToken.None);
    }

    [AvaloniaFact]
    public void TextAndFormattingSurviveARoundTrip()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .AddParagraph("Hello ")
            .AddBold("bold")
            .AddText(" and ")
            .AddItalic("italic")
            .AddParagraph("Caf\u00e9 \u2014 \u65e5\u672c")
            .Build();

        var read = Read(Write(snapshot));

        var paragraphs = read.EnumerateParagraphs().Select(read.GetText).ToArray();
        Assert.Equal(new[] { "Hello bold and italic", "Caf\u00e9 \u2014 \u65e5\u672c" }, paragraphs);
        Assert.Contains(read.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Bold && read.GetText(node) == "bold");
        Assert.Contains(read.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Italic && read.GetText(node) == "italic");
    }

    [AvaloniaFact]
    public void TheWriterMakesAWordprocessingPackage()
    {
        var snapshot = DocumentSnapshotBuilder.Create().AddParagraph("One").AddParagraph("Two").Build();

        using var stream = new MemoryStream(Write(snapshot));
        using var document = WordprocessingDocument.Open(stream, false);
        var texts = document.MainDocumentPart!.Document.Body!.Descendants<W.Text>().Select(text => text.Text).ToArray();
        Assert.Equal(new[] { "One", "Two" }, texts);
    }

    [AvaloniaFact]
    public void ListsAndTablesSurviveARoundTrip()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .StartList(TextMarkerStyle.Decimal)
            .AddListItem("first")
            .AddListItem("second")
            .EndList()
            .StartTable()
            .StartTableRow()
            .StartTableCell().AddParagraph("a").EndTableCell()
            .StartTableCell().AddParagraph("b").EndTableCell()
            .EndTableRow()
            .EndTable()
            .Build();

        var read = Read(Write(snapshot));

        var list = Assert.IsType<ListSnapshotNode>(read.EnumerateNodes().Single(node => node.Kind == TextDocumentNodeKind.List));
        Assert.Equal(TextMarkerStyle.Decimal, list.ListFormatting.MarkerStyle);
        Assert.Equal(2, list.Children.Count);
        Assert.Contains(read.EnumerateNodes(), node => node.Kind == TextDocumentNodeKind.Table);
        Assert.Equal(new[] { "first", "second", "a", "b" }, read.EnumerateParagraphs().Select(read.GetText).ToArray());
    }

    [AvaloniaFact]
    public void NestedListItemsUseADefinedLevelWithTheirOwnNumber()
    {
        var snapshot = DocumentSnapshotBuilder.Create()
            .StartList(TextMarkerStyle.Decimal)
            .AddListItem("outer")
            .StartNestedList(TextMarkerStyle.Decimal).AddListItem("inner").EndList()
            .EndList()
            .Build();

        using var stream = new MemoryStream(Write(snapshot));
        using var document = WordprocessingDocument.Open(stream, false);
        var inner = document.MainDocumentPart!.Document.Body!.Descendants<W.Paragraph>().Single(paragraph => paragraph.InnerText == "inner");
        var ilvl = inner.ParagraphProperties!.NumberingProperties!.NumberingLevelReference!.Val!.Value;
        var level = document.MainDocumentPart.NumberingDefinitionsPart!.Numbering.Descendants<W.Level>().Single(level => level.LevelIndex!.Value == ilvl);
        Assert.Equal(1, ilvl);
        Assert.Equal("%2.", level.LevelText!.Val!.Value);
    }

    [AvaloniaFact]
    public void RunPropertiesConvertBothWays()
    {
        var formatting = new InlineFormatting { TextDecorations = TextDecorationFlags.Underline | TextDecorationFlags.Strikethrough, IsSuperscript = true };
        var element = new TextElementFormatting { FontWeight = Media.FontWeight.Bold, FontSize = 16, ForegroundArgb = 0xFF0000FFu, FontFamily = "Arial" };

        var properties = DocxFormatConverter.CreateRunProperties(formatting, element, null);
        var (readFormatting, readElement, metadata) = DocxFormatConverter.ParseRunProperties(properties, null);

        Assert.Equal("24", properties.FontSize!.Val!.Value);
        Assert.Equal(formatting.TextDecorations, readFormatting.TextDecorations);
        Assert.True(readFormatting.IsSuperscript);
        Assert.Equal(Media.FontWeight.Bold, readElement.FontWeight);
        Assert.Equal(16d, readElement.FontSize);
        Assert.Equal(0xFF0000FFu, readElement.ForegroundArgb);
        Assert.Equal("Arial", readElement.FontFamily);
        Assert.Null(metadata);
    }

    [AvaloniaFact]
    public void ParagraphPropertiesConvertBothWays()
    {
        var block = new BlockFormatting
        {
            TextAlignment = Media.TextAlignment.Center,
            Margin = new Thickness(48, 8, 0, 16),
            TextIndent = -24,
            KeepWithNext = true,
        };

        var properties = DocxFormatConverter.CreateParagraphProperties(block, default, null, new DocumentSerializerOptions());
        var (read, _, metadata) = DocxFormatConverter.ParseBlockFormatting(properties);

        Assert.Equal(block.TextAlignment, read.TextAlignment);
        Assert.Equal(block.Margin, read.Margin);
        Assert.Equal(block.TextIndent, read.TextIndent);
        Assert.True(read.KeepWithNext);
        Assert.Equal("360", properties.Indentation!.Hanging!.Value);
        Assert.Equal(720, metadata!.LeftMargin);
    }

    [AvaloniaFact]
    public void BulletsAndNumbersMapToMarkerStyles()
    {
        foreach (var style in new[] { TextMarkerStyle.Disc, TextMarkerStyle.Circle, TextMarkerStyle.Square, TextMarkerStyle.Box })
        {
            Assert.True(DocxFormatConverter.IsBulletMarker(style));
            var symbol = DocxFormatConverter.GetBulletSymbol(style);
            var (font, _) = DocxFormatConverter.GetBulletFontNames(style);
            Assert.Equal(style, DocxFormatConverter.ToTextMarkerStyle(W.NumberFormatValues.Bullet, symbol, font));
        }

        foreach (var style in new[] { TextMarkerStyle.Decimal, TextMarkerStyle.LowerRoman, TextMarkerStyle.UpperLatin })
        {
            Assert.False(DocxFormatConverter.IsBulletMarker(style));
            Assert.Equal(style, DocxFormatConverter.ToTextMarkerStyle(DocxFormatConverter.ToMarkerNumberFormat(style), "%1.", null));
        }
    }
}
