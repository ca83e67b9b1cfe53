using Avalonia;
using Avalonia.Headless;

[assembly: AvaloniaTestApplication(typeof(Avalonia.Controls.MediaPlayer.Tests.TestApp))]

namespace Avalonia.Controls.MediaPlayer.Tests;

/// <summary>A headless application that draws with Skia, so tests can read the rendered frame.</summary>
public class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });
}
