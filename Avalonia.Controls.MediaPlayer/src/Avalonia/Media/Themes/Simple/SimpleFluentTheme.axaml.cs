/*
 * A style collection whose styles come from its paired XAML file, loaded when the object is
 * constructed through the optional service provider.
 */
using System;
using Avalonia.Styling;
using Avalonia.Markup.Xaml;
using Avalonia.Controls;

namespace Avalonia.Media.Themes.Simple
{
    public class SimpleFluentTheme : global::Avalonia.Styling.Styles
    {
        public SimpleFluentTheme(IServiceProvider? sp = null)
        {
            AvaloniaXamlLoader.Load(sp, this);
        }
    }
}
