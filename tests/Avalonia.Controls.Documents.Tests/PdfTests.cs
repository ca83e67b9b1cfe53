using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Pdf;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Headless.XUnit;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// The PDF writer beneath the licensed serializer: layout, paging and the file it writes, read
/// back.
/// </summary>
public class PdfTests
{
    /// <summary>A written PDF, read back: its raw text, its page objects and each page's decompressed content.</summary>
    private sealed record Pdf(string Raw, List<string> Contents)
    {
        public int PageCount => Regex.Matches(Raw, @"/Type /Page ").Count;

        /// <summary>The text of each BT…ET object of a page, from the single-byte codes of its TJ strings.</summary>
        public List<string> TextObjects(int page) =>
            Regex.Matches(Contents[page], @"BT\n(.*?)ET\n", RegexOptions.Singleline)
                .Select(m => string.Concat(Regex.Matches(m.Groups[1].Value, @"<([0-9A-F]*)>").Select(h => Latin1(h.Groups[1].Value))))
                .ToList();

        private static string Latin1(string hex) => Encoding.Latin1.GetString(Convert.FromHexString(hex));
    }

    private static Pdf Write(DocumentSnapshot snapshot, PdfSerializerOptions options = null)
    {
        using var stream = new MemoryStream();
        new PdfDocumentWriter(options ?? new PdfSerializerOptions { FontEmbedding = PdfFontEmbedding.None, Deterministic = true })
            .Write(snapshot, stream);
        var bytes = stream.ToArray();
        var raw = Encoding.Latin1.GetString(bytes);
        var contents = new List<string>();
        foreach (Match page in Regex.Matches(raw, @"/Contents (\d+) 0 R"))
        {
            var header = $"\n{page.Groups[1].Value} 0 obj\n";
            var start = raw.IndexOf(header, StringComparison.Ordinal);
            var length = int.Parse(Regex.Match(raw.Substring(start), @"/Length (\d+)").Groups[1].Value);
            var data = raw.IndexOf("stream\n", start, StringComparison.Ordinal) + 7;
            using var zlib = new ZLibStream(new MemoryStream(bytes, data, length), CompressionMode.Decompress);
            using var reader = new StreamReader(zlib, Encoding.Latin1);
            contents.Add(reader.ReadToEnd());
        }
        return new Pdf(raw, contents);
    }

    private static DocumentSnapshot Lines(int count)
    {
        var builder = DocumentSnapshotBuilder.Create();
        for (var i = 1; i <= count; i++)
            builder.AddParagraph($"Line {i}");
        return builder.Build();
    }

    /// <summary>Where the text matrix of each text object on a page puts it, in points from the bottom left.</summary>
    private static List<(double X, double Y)> TextOrigins(Pdf pdf, int page) =>
        Regex.Matches(pdf.Contents[page], @"1 0 [\d.]+ 1 ([\d.-]+) ([\d.-]+) Tm")
            .Select(m => (double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture), double.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture))).ToList();

    [AvaloniaFact]
    public void ParagraphsAreWrittenAsTextOnOnePage()
    {
        var pdf = Write(DocumentSnapshotBuilder.Create().AddParagraph("Hello ").AddBold("world").AddParagraph("Second line").Build());

        Assert.Equal(1, pdf.PageCount);
        Assert.Equal(new[] { "Hello ", "world", "Second line" }, pdf.TextObjects(0));
        // The bold run is drawn with its own face, and the first line above the second.
        Assert.Contains("/BaseFont /DejaVuSans-Bold", pdf.Raw);
        var origins = TextOrigins(pdf, 0);
        Assert.True(origins[0].Y > origins[2].Y);
    }

    [AvaloniaFact]
    public void ContentPastThePageBottomContinuesOnTheNextPage()
    {
        var pdf = Write(Lines(120));

        Assert.True(pdf.PageCount > 1);
        Assert.Equal("Line 1", pdf.TextObjects(0)[0]);
        Assert.Equal("Line 120", pdf.TextObjects(pdf.PageCount - 1).Last());
        // Every line is written once, in order, across the pages.
        var all = Enumerable.Range(0, pdf.PageCount).SelectMany(pdf.TextObjects).ToList();
        Assert.Equal(Enumerable.Range(1, 120).Select(i => $"Line {i}"), all);
    }

    [AvaloniaFact]
    public void APageBreakStartsANewPage()
    {
        var pdf = Write(DocumentSnapshotBuilder.Create().AddParagraph("First").AddPageBreak().AddParagraph("Second").Build());

        Assert.Equal(2, pdf.PageCount);
        Assert.Equal(new[] { "First" }, pdf.TextObjects(0));
        Assert.Equal(new[] { "Second" }, pdf.TextObjects(1));
    }

    [AvaloniaFact]
    public void AKeepWithNextParagraphMovesToThePageOfTheNextOne()
    {
        // Lines fill the first page up to its last line, which is a heading that keeps with the
        // paragraph after it.
        var capacity = Write(Lines(120)).TextObjects(0).Count;
        var builder = DocumentSnapshotBuilder.Create();
        for (var i = 1; i < capacity; i++)
            builder.AddParagraph($"Line {i}");
        builder.AddParagraph("Heading").SetParagraphFormatting(new BlockFormatting { KeepWithNext = true });
        builder.AddParagraph("Body");
        var pdf = Write(builder.Build());

        Assert.Equal(2, pdf.PageCount);
        Assert.Equal(new[] { "Heading", "Body" }, pdf.TextObjects(1));
    }

    [AvaloniaFact]
    public void AnEmbeddedFontIsWrittenWithItsProgramAndAToUnicodeMap()
    {
        var pdf = Write(DocumentSnapshotBuilder.Create().AddParagraph("Hi").Build(), new PdfSerializerOptions { Deterministic = true });

        Assert.Contains("/Subtype /Type0", pdf.Raw);
        Assert.Contains("/Encoding /Identity-H", pdf.Raw);
        Assert.Contains("/FontFile2", pdf.Raw);
        // Glyphs are written by index, and the ToUnicode map gives their text back.
        var glyphs = Regex.Matches(pdf.Contents[0], @"<([0-9A-F]{4})>|<([0-9A-F]{8})>").Count;
        Assert.True(glyphs > 0);
        Assert.Matches(@"<[0-9A-F]{4}> <0048>", pdf.Raw);
        Assert.Matches(@"<[0-9A-F]{4}> <0069>", pdf.Raw);
    }

    [AvaloniaFact]
    public void AHyperlinkBecomesALinkAnnotationOnItsPage()
    {
        var pdf = Write(DocumentSnapshotBuilder.Create().AddParagraph("See ").AddHyperlink("the site", "https://example.com/a b").Build());

        Assert.Contains("/Annots [", pdf.Raw);
        Assert.Contains("/S /URI /URI (https://example.com/a%20b)", pdf.Raw);
    }

    [AvaloniaFact]
    public void FootnotesAreStackedBelowTheTextOnThePageOfTheirReference()
    {
        var first = DocumentSnapshotBuilder.Create().AddParagraph("First note").Build();
        var second = DocumentSnapshotBuilder.Create().AddParagraph("Second note").Build();
        var pdf = Write(DocumentSnapshotBuilder.Create().AddParagraph("Text").AddFootnoteReference(7).AddText(" more").AddFootnoteReference(9)
            .AddFootnote(7, first).AddFootnote(9, second).Build());

        Assert.Equal(1, pdf.PageCount);
        // The references and the notes' own markers show their numbers.
        Assert.Equal(new[] { "Text", "1", " more", "2", "First note", "1", "Second note", "2" }, pdf.TextObjects(0));
        var origins = TextOrigins(pdf, 0);
        // The notes sit at the page foot, one below the other, each after its number.
        Assert.True(origins[4].Y < origins[0].Y - 500);
        Assert.InRange(origins[4].Y - origins[6].Y, 5, 30);
        Assert.Equal(origins[4].X, origins[6].X, 3);
        Assert.True(origins[5].X < origins[4].X);
    }

    [AvaloniaFact]
    public void AFooterShowsEachPagesNumber()
    {
        var footer = DocumentSnapshotBuilder.Create().AddParagraph("Page ").AddPageNumberField(PageNumberFieldKind.PageNumber)
            .AddText(" of ").AddPageNumberField(PageNumberFieldKind.PageCount).Build();
        var builder = DocumentSnapshotBuilder.Create().AddParagraph("First").AddPageBreak().AddParagraph("Second");
        builder.AddPageBand(footer, PageBandRole.Footer, PageBandRule.Default, out _);
        var pdf = Write(builder.Build());

        Assert.Equal(2, pdf.PageCount);
        Assert.Equal(new[] { "First", "Page ", "1", " of ", "2" }, pdf.TextObjects(0));
        Assert.Equal(new[] { "Second", "Page ", "2", " of ", "2" }, pdf.TextObjects(1));
    }

    [AvaloniaFact]
    public void TableCellsAreWrittenSideBySideWithTheirBorders()
    {
        var pdf = Write(DocumentSnapshotBuilder.Create()
            .StartTable().SetTableInteriorBorders(1, 0xFF000000)
            .StartTableRow().StartTableCell().AddParagraph("a").EndTableCell().StartTableCell().AddParagraph("b").EndTableCell().EndTableRow()
            .StartTableRow().StartTableCell().AddParagraph("c").EndTableCell().StartTableCell().AddParagraph("d").EndTableCell().EndTableRow()
            .EndTable()
            .AddParagraph("after")
            .Build());

        Assert.Equal(new[] { "a", "b", "c", "d", "after" }, pdf.TextObjects(0));
        var origins = TextOrigins(pdf, 0);
        Assert.Equal(origins[0].Y, origins[1].Y, 3);
        Assert.True(origins[1].X > origins[0].X + 100);
        Assert.True(origins[2].Y < origins[0].Y && origins[4].Y < origins[2].Y);
        // The inside lines are filled rectangles: one edge between the columns in each row, and
        // one between the rows in each column.
        Assert.Equal(4, Regex.Matches(pdf.Contents[0], @" re\nf\n").Count);
    }

    [AvaloniaFact]
    public void ListsGetNumbersOrBullets()
    {
        var pdf = Write(DocumentSnapshotBuilder.Create()
            .StartList(TextMarkerStyle.Decimal).AddListItem("one").AddListItem("two").EndList()
            .StartList(TextMarkerStyle.Disc).AddListItem("dot").EndList()
            .Build());

        var text = pdf.TextObjects(0);
        Assert.Equal(new[] { "one", "two", "dot", "1.", "2." }, text);
        var origins = TextOrigins(pdf, 0);
        // Each number stands before its item, on its line.
        Assert.True(origins[3].X < origins[0].X);
        Assert.Equal(origins[0].Y, origins[3].Y, 1);
        // The bullet is a filled ellipse: a path of four curves.
        Assert.Equal(4, Regex.Matches(pdf.Contents[0], @" c\n").Count);
    }

    [AvaloniaFact]
    public void AnImageIsWrittenAsAnImageObjectWithItsTransparency()
    {
        using var image = new SixLabors.ImageSharp.Image<SixLabors.ImageSharp.PixelFormats.Rgba32>(2, 2);
        image[1, 1] = new SixLabors.ImageSharp.PixelFormats.Rgba32(255, 0, 0, 128);
        using var png = new MemoryStream();
        SixLabors.ImageSharp.ImageExtensions.SaveAsPng(image, png);
        var pdf = Write(DocumentSnapshotBuilder.Create().AddParagraph().AddImage(png.ToArray(), "image/png", 40, 40).Build());

        Assert.Contains("/Subtype /Image /Width 2 /Height 2 /ColorSpace /DeviceRGB", pdf.Raw);
        Assert.Contains("/ColorSpace /DeviceGray", pdf.Raw);
        // Drawn at its authored size, 40 DIPs being 30 points.
        Assert.Matches(@"q\n30 0 0 30 [\d.]+ [\d.]+ cm\n/Im1 Do\nQ", pdf.Contents[0]);
    }
}
