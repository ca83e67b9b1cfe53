using Avalonia;
using System;
using Avalonia.Headless;
using Avalonia.Markup.Xaml.Styling;
using Avalonia.Themes.Simple;

[assembly: AvaloniaTestApplication(typeof(Avalonia.Controls.Documents.Tests.TestApp))]

namespace Avalonia.Controls.Documents.Tests;

/// <summary>A headless application that draws with Skia, for the views.</summary>
public class TestApp : Application
{
    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<TestApp>()
        .UseSkia()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public override void Initialize()
    {
        Styles.Add(new SimpleTheme());
        // The theme's compiled XAML is looked up among the loaded assemblies, so the document
        // assembly is loaded first.
        System.Runtime.CompilerServices.RuntimeHelpers.RunModuleConstructor(typeof(FlowDocument).Assembly.ManifestModule.ModuleHandle);
        Resources.MergedDictionaries.Add(new ResourceInclude(new Uri("avares://Avalonia.Controls.Documents/"))
        {
            Source = new Uri("avares://Avalonia.Controls.Documents/src/Themes/DocumentThemes.axaml"),
        });
    }
}
