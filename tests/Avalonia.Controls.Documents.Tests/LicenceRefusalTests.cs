using System;
using System.IO;
using System.Text;
using Avalonia.Controls.Documents.Serialization.Html;
using Avalonia.Controls.Documents.Serialization.PlainText;
using Avalonia.Controls.Documents.Serialization.Xaml;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Headless.XUnit;

namespace Avalonia.Controls.Documents.Tests;

/// <summary>
/// No licence key exists, so every product of the suite refuses to start: each job is followed
/// through its real entry point up to that refusal.
/// </summary>
public class LicenceRefusalTests
{
    private static void AssertRefused(Action start)
    {
        var error = Assert.Throws<TypeInitializationException>(start);
        var licence = Assert.IsType<LicenseException>(error.InnerException);
        Assert.Equal(CynoNor.Licensing.Strings.MissingCynoNorLicenseKey, licence.Message);
    }

    [AvaloniaFact]
    public void TheTextModelRefusesToStart() => AssertRefused(() => new TextDocument());

    [AvaloniaFact]
    public void LoadingADocumentReachesTheRefusal()
    {
        // The plain-text serializer reads the stream; building the live document is refused.
        using var stream = new MemoryStream(Encoding.UTF8.GetBytes("Hello\nworld"));
        AssertRefused(() => FlowDocument.Load(stream, new PlainTextSerializer()));
    }

    [AvaloniaFact]
    public void TheXamlSerializerRefusesToStart() => AssertRefused(() => new XamlSerializer());

    [AvaloniaFact]
    public void TheRtfSerializerRefusesToStart() => AssertRefused(() => new Serialization.Rtf.RtfSerializer());

    [AvaloniaFact]
    public void TheHtmlSerializerRefusesToStart() => AssertRefused(() => new HtmlSerializer());

    [AvaloniaFact]
    public void TheMarkdownSerializerRefusesToStart() =>
        AssertRefused(() => new Serialization.Markdown.MarkdownSerializer().Deserialize("# Title"));

    [AvaloniaFact]
    public void TheDocxSerializerRefusesToStart() =>
        AssertRefused(() => new Serialization.Docx.DocxSerializer());

    [AvaloniaFact]
    public void ExportingAsPdfReachesTheRefusal()
    {
        var snapshot = Serialization.Snapshot.DocumentSnapshotBuilder.Create().AddParagraph("Hello").Build();
        AssertRefused(() => new Serialization.Pdf.PdfSerializer().Serialize(snapshot, new MemoryStream()));
    }

    [AvaloniaFact]
    public void EditingInTheRichTextEditorReachesTheRefusal() =>
        // Typing, formatting, tables and undo all run in the editor shown in a window, whose own
        // licence check refuses it first.
        AssertRefused(() => new Window { Content = new RichTextEditor() }.Show());

    [AvaloniaFact]
    public void HighlightingCodeReachesTheRefusal() =>
        AssertRefused(() => new TextMateHighlighter().HighlightLine("var x = 1;", "cs"));

    [AvaloniaFact]
    public void ViewingPagesReachesTheRefusal()
    {
        // The viewer's theme gives it a paged text view, which opens the document's text model.
        var viewer = new FlowDocumentPageViewer { Document = new FlowDocument() };
        var window = new Window { Content = viewer, Width = 800, Height = 600 };

        Exception error;
        try
        {
            error = Assert.ThrowsAny<Exception>(() =>
            {
                window.Show();
                window.UpdateLayout();
            });
        }
        finally
        {
            viewer.Document = null;
            window.Close();
        }

        while (error is not TypeInitializationException && error.InnerException is { } inner)
            error = inner;
        Assert.IsType<LicenseException>(Assert.IsType<TypeInitializationException>(error).InnerException);
    }

    [AvaloniaFact]
    public void PrintingADocumentReachesTheRefusal() =>
        AssertRefused(() => DocumentPrintJob.FromDocument(new FlowDocument()));
}
