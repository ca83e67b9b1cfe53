using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Simple;

[assembly: AvaloniaTestApplication(typeof(Avalonia.Controls.Pdf.Tests.TestApp))]

namespace Avalonia.Controls.Pdf.Tests;

/// <summary>A headless application that draws with Skia, so rendered pages are real bitmaps.</summary>
public class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public override void Initialize() => Styles.Add(new SimpleTheme());
}
