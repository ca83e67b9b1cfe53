using Avalonia;
using Avalonia.Headless;
using Avalonia.Themes.Simple;

[assembly: AvaloniaTestApplication(typeof(Avalonia.Controls.Charts.Tests.TestApp))]

namespace Avalonia.Controls.Charts.Tests;

/// <summary>A headless application that draws with Skia, so tests can read the rendered frame.</summary>
public class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public override void Initialize() => Styles.Add(new SimpleTheme());
}
