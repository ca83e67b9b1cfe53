using System.Text;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Native;
using Avalonia.Headless.XUnit;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

namespace Avalonia.Controls.Pdf.Tests;

/// <summary>
/// The jobs beneath the viewer, through the adapter the viewer creates (PdfAdapterFactory) and the
/// PDFium library.
/// </summary>
public class PdfiumAdapterTests
{
    private static readonly byte[] Pdf = TestPdf.Create(["Hello World", "Secret plan"], ["Second page"]);

    private static async Task<(PdfiumAdapter Adapter, PdfDocumentAdapter Document)> OpenAsync(byte[] bytes)
    {
        var adapter = (PdfiumAdapter)PdfAdapterFactory.CreateAdapter();
        var document = (PdfDocumentAdapter)await adapter.LoadDocumentAsync((ReadOnlyMemory<byte>)bytes);
        return (adapter, document);
    }

    private static async Task<byte[]> SaveAsync(PdfiumAdapter adapter, IPdfDocument document)
    {
        using var stream = new MemoryStream();
        await adapter.SaveToStreamAsync(document, stream);
        return stream.ToArray();
    }

    [Fact]
    public async Task Open_reads_pages_metadata_and_text_from_memory_and_from_a_file()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        Assert.Equal(2, document.PageCount);
        Assert.Equal((612d, 792d), document.GetPageSize(0));
        Assert.Equal("Test document", document.Metadata.Title);
        Assert.Equal("1.7", document.Version);
        using (var page = document.GetPage(1))
            Assert.Equal("Second page", await adapter.ExtractTextAsync(page));
        document.Dispose();

        var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
        await File.WriteAllBytesAsync(path, Pdf);
        try
        {
            using var fromFile = await adapter.LoadDocumentAsync(path);
            Assert.Contains("Secret plan", await adapter.ExtractPageTextAsync(fromFile, 0));
        }
        finally
        {
            File.Delete(path);
        }
    }

    [Fact]
    public async Task Open_maps_native_load_errors_to_exceptions()
    {
        var adapter = PdfAdapterFactory.CreateAdapter();
        await Assert.ThrowsAsync<PdfFormatException>(() => adapter.LoadDocumentAsync((ReadOnlyMemory<byte>)"not a pdf"u8.ToArray()));
        await Assert.ThrowsAsync<FileNotFoundException>(() => adapter.LoadDocumentAsync(Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf")));
    }

    [AvaloniaFact]
    public async Task Render_draws_the_page_at_the_requested_scale()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        using var page = document.GetPage(0);
        using var bitmap = await adapter.RenderPageAsync(page, 0.5);
        Assert.Equal(new PixelSize(306, 396), bitmap.PixelSize);

        var pixels = new byte[bitmap.PixelSize.Width * bitmap.PixelSize.Height * 4];
        unsafe
        {
            fixed (byte* p = pixels)
                bitmap.CopyPixels(new PixelRect(bitmap.PixelSize), (nint)p, pixels.Length, bitmap.PixelSize.Width * 4);
        }
        byte Green(int x, int y) => pixels[(y * bitmap.PixelSize.Width + x) * 4 + 1];
        // The square fills x 400-500, y 700-800 in PDF space: (225, 25) at half scale.
        Assert.True(Green(225, 25) < 40);
        Assert.True(Green(20, 380) > 215);
        document.Dispose();
    }

    [Fact]
    public async Task Search_finds_matches_with_their_places_and_honours_match_case()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        var results = await adapter.SearchAsync(document, "secret");
        var match = Assert.Single(results);
        Assert.Equal(0, match.PageIndex);
        Assert.Equal(6, match.CharCount);
        Assert.NotEmpty(match.Bounds);

        Assert.Empty(await adapter.SearchAsync(document, "secret", new SearchOptions { MatchCase = true }));
        Assert.Equal(2, (await adapter.SearchAsync(document, "e", new SearchOptions { MaxResults = 2 })).Count);
        Assert.Single(await adapter.SearchAsync(document, "page", new SearchOptions { StartPage = 1 }));
        document.Dispose();
    }

    [Fact]
    public async Task Annotate_adds_a_highlight_and_an_ink_stroke_that_survive_saving()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        var yellow = new PdfAnnotationColor(255, 255, 0, 255);
        using (var page = document.GetPage(0))
        {
            Assert.True(await adapter.AddHighlightByCharsAsync(page, 0, 5, yellow) >= 0);
            IReadOnlyList<FloatExtent> stroke = [new FloatExtent { Width = 100, Height = 100 }, new FloatExtent { Width = 200, Height = 150 }];
            Assert.True(await adapter.AddInkAnnotationAsync(page, [stroke], new PdfAnnotationColor(255, 0, 0, 255), 3f) >= 0);
        }

        var (again, reopened) = await OpenAsync(await SaveAsync(adapter, document));
        using var saved = reopened.GetPage(0);
        var annotations = await again.GetPageObjectsAsync(saved);
        var highlight = Assert.Single(annotations, a => a.AnnotationType == OperationCode.Code9);
        Assert.Equal(yellow, highlight.Color);
        var ink = Assert.Single(annotations, a => a.AnnotationType == OperationCode.Code15);
        Assert.Equal(2, Assert.Single(ink.InkStrokes!).Count);
        document.Dispose();
        reopened.Dispose();
    }

    [Fact]
    public async Task A_redrawn_free_text_box_keeps_its_new_font_size_and_colour()
    {
        var (_, document) = await OpenAsync(Pdf);
        var rect = new FloatRect { Left = 100, Bottom = 500, Right = 300, Top = 400 };
        var red = new PdfAnnotationColor(255, 0, 0, 255);
        using (var page = (PdfiumPage)document.GetPage(0))
        {
            var info = PdfiumAdapter.RunGated(() =>
            {
                int index = PdfAnnotationHelper.CreateFreeTextAnnotation(page.PageHandle, 0, rect, "Note", "Helvetica", 12f, FontAttributes.None, new PdfAnnotationColor(0, 0, 0, 255));
                PdfAnnotationHelper.WriteMultilineText(page, index, rect, "Note", [("Note", 40f)], "Courier", 20f, FontAttributes.None, TextAnnotationAlignment.Left, red, null, null, 0f);
                return PdfAnnotationHelper.LoadAnnotations(page.PageHandle, 0).Single(a => a.AnnotationIndex == index);
            });
            Assert.Equal(20f, info.FontSize);
            Assert.Equal("Courier", info.FontName);
            Assert.Equal(red, info.TextColor);
        }
        document.Dispose();
    }

    [Fact]
    public async Task Redact_removes_the_text_under_the_area_and_keeps_the_rest()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        var match = Assert.Single(await adapter.SearchAsync(document, "Secret"));
        RedactionResult result;
        using (var page = document.GetPage(0))
            result = (await adapter.RedactAsync(document, page, match.CharIndex, match.CharCount, new PdfAnnotationColor(0, 0, 0, 255)))!;

        Assert.NotNull(result);
        Assert.Single(result.Areas);
        var (_, redacted) = await OpenAsync(result.DocumentBytes);
        Assert.Empty(await adapter.SearchAsync(redacted, "Secret"));
        Assert.Single(await adapter.SearchAsync(redacted, "Hello"));
        Assert.Single(await adapter.SearchAsync(redacted, "plan"));
        Assert.Equal(2, redacted.PageCount);

        var (_, original) = await OpenAsync(result.OriginalBytes);
        Assert.Single(await adapter.SearchAsync(original, "Secret"));
        foreach (var d in new[] { document, redacted, original })
            d.Dispose();
    }

    [Fact]
    public async Task Save_writes_a_document_that_reopens_with_its_user_bookmarks()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        Assert.Empty(document.GetUserBookmarks());
        var bookmark = new PdfUserBookmark(1);
        document.UserBookmarks = [bookmark];

        var (_, reopened) = await OpenAsync(await SaveAsync(adapter, document));
        Assert.Equal(2, reopened.PageCount);
        var read = Assert.Single(reopened.GetUserBookmarks());
        Assert.Equal(1, read.PageIndex);
        Assert.Equal(bookmark.Uuid, read.Uuid);
        document.Dispose();
        reopened.Dispose();
    }

    [Fact]
    public async Task Print_exports_the_document_to_the_file_a_print_service_opens()
    {
        var (adapter, document) = await OpenAsync(Pdf);
        var path = await PdfExportHelper.SaveToTempFileAsync(document, "Report");
        try
        {
            Assert.EndsWith(".pdf", path);
            using var printed = await adapter.LoadDocumentAsync(path);
            Assert.Equal(2, printed.PageCount);
        }
        finally
        {
            File.Delete(path);
        }
        await Assert.ThrowsAsync<ArgumentException>(() => PdfExportHelper.ExportPdfBytesAsync(new ForeignDocument()));
        document.Dispose();
    }

    [Fact]
    public void Parse_reports_a_truncated_object_or_a_huge_stream_length_as_a_format_error()
    {
        Assert.Throws<PdfException2>(() => PdfObjectParser.ParseIndirectObject("12"u8, 0));
        Assert.Throws<PdfException2>(() => PdfObjectParser.ParseIndirectObject("12"u8, 2));

        var parsed = PdfObjectParser.ParseIndirectObject("1 0 obj\n<< /Length 2147483647 >>\nstream\nabc\nendstream\nendobj"u8, 0);
        var stream = Assert.IsType<PdfStream>(parsed.Value);
        Assert.Equal(3, stream.StreamEnd - stream.ContentStart);
    }

    [Fact]
    public void Save_writes_a_name_above_latin1_as_utf8_and_keeps_a_parsed_latin1_name()
    {
        using var output = new MemoryStream();
        var writer = new PdfObjectWriter(output, ReadOnlyMemory<byte>.Empty);
        writer.WriteValue(new PdfName { Value = "A\u03A9" });
        writer.WriteValue(new PdfName { Value = "Caf\u00E9" });
        Assert.Equal("/A#CE#A9/Caf#E9", Encoding.ASCII.GetString(output.ToArray()));
    }

    [Fact]
    public void The_native_gate_stays_held_while_its_holder_takes_and_releases_another_lock()
    {
        var gate = new AsyncLock();
        var other = new AsyncLock();
        gate.Acquire();
        try
        {
            other.Acquire();
            Assert.True(gate.IsHeld);
            other.Release();
            Assert.True(gate.IsHeld);
        }
        finally
        {
            gate.Release();
        }
    }

    [Fact]
    public void A_font_whose_table_offset_and_length_overflow_is_not_loaded()
    {
        var font = new byte[70];
        font[1] = 1;
        font[5] = 3;
        void Entry(int i, string tag, uint offset, uint length)
        {
            Encoding.ASCII.GetBytes(tag).CopyTo(font, 12 + i * 16);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(font.AsSpan(12 + i * 16 + 8), offset);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(font.AsSpan(12 + i * 16 + 12), length);
        }
        Entry(0, "cmap", 0x7FFFFFF0, 0x7FFFFFF0);
        Entry(1, "hmtx", 60, 4);
        Entry(2, "maxp", 64, 6);
        font[69] = 1;

        Assert.Null(TrueTypeFont.Load(font));
    }

    private sealed class ForeignDocument : IPdfDocument
    {
        public int PageCount => 0;
        public IPdfPage GetPage(int index) => throw new NotSupportedException();
        public (double Width, double Height) GetPageSize(int index) => default;
        public PdfMetadata Metadata => new();
        public bool IsPasswordProtected => false;
        public uint Permissions => 0;
        public string Version => "";
        public IReadOnlyList<PdfBookmark> GetOutline() => [];
        public IReadOnlyList<PdfUserBookmark> GetUserBookmarks() => [];
        public void Dispose() { }
    }
}
