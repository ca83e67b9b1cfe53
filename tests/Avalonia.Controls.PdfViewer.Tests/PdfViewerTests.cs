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

    [Fact]
    public void Scrolling_in_the_middle_of_a_continuous_document_turns_no_page()
    {
        var gestures = new PdfGestureController
        {
            ScrollOffset = new Vector(0, 1000),
            ViewportSize = new Size(800, 600),
            ExtentSize = new Size(800, 3000),
        };
        var turns = new List<int>();
        gestures.PageNavigationRequested += turns.Add;

        for (var i = 0; i < 3; i++)
            gestures.HandleScroll(new Avalonia.Input.ScrollGestureEventArgs(1, new Vector(0, -20)), PdfViewMode.Continuous, () => true);
        Assert.Empty(turns);

        gestures.ScrollOffset = new Vector(0, 2400);
        for (var i = 0; i < 2; i++)
            gestures.HandleScroll(new Avalonia.Input.ScrollGestureEventArgs(1, new Vector(0, -20)), PdfViewMode.Continuous, () => true);
        Assert.Equal([1], turns);
    }
}
