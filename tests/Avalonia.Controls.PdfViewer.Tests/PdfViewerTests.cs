using Avalonia.Controls.Pdf.Services;
using Avalonia.Headless.XUnit;

namespace Avalonia.Controls.Pdf.Tests;

/// <summary>
/// Each job through the viewer control itself, as a host such as the front end's print service
/// calls it: with no licence installed the control's type refuses to initialise, so every job ends
/// at the licence check before any of its work runs.
/// </summary>
public class PdfViewerTests
{
    private static readonly byte[] Pdf = TestPdf.Create(["Hello World"]);

    [AvaloniaTheory]
    [InlineData("open")]
    [InlineData("render")]
    [InlineData("search")]
    [InlineData("annotate")]
    [InlineData("redact")]
    [InlineData("save")]
    [InlineData("print")]
    public async Task Every_job_through_the_viewer_stops_at_the_licence_check(string job)
    {
        Func<Task> run = job switch
        {
            "open" => () => new PdfViewer().LoadDocumentAsync(Pdf),
            "render" => () => new PdfViewer { Source = "document.pdf" }.RenderPageToImageAsync(0),
            "search" => () => new PdfViewer().SearchAsync("Hello"),
            "annotate" => () => new PdfViewer().HighlightSelectionAsync(),
            "redact" => () => new PdfViewer().RedactSelectionAsync(),
            "save" => () => new PdfViewer().SaveDocumentAsync(new MemoryStream()),
            _ => () => new PdfViewer().PrintAsync(new PrintOptions { Title = "Report" }),
        };

        var refusal = await Assert.ThrowsAsync<TypeInitializationException>(run);
        var licence = Assert.IsType<LicenseException>(refusal.InnerException);
        Assert.Equal(CynoNor.Licensing.Strings.CommercialControlNoLicense, licence.Message);
    }
}
