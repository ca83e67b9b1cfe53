/*
 * A Styles set that loads its content from its paired XAML when constructed.
 */
using System;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;

namespace Avalonia.Themes.Fluent;

public class MediaFluentTheme : Styles
{
    public MediaFluentTheme(IServiceProvider? sp = null)
    {
        AvaloniaXamlLoader.Load(sp, this);
    }
}
