/*
 * Base status bar built from the subclass's builder file, located through its source path, then
 * autoconnected, translated, and left with its builder.
 */
using System.Runtime.CompilerServices;
using Client.Helpers;

namespace Client.Views.Controls;

public class CustomStatusBar : Gtk.Statusbar
{
    protected CustomStatusBar([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
    {
    }

    private CustomStatusBar(Gtk.Builder builder, string path = null) : base(BuilderHelper.GetRootWidget(builder, path))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        Builder = builder;
    }

    protected Gtk.Builder Builder { get; init; }
}
