/*
 * Base notebook whose native widget is the root object of a builder made from the subclass's
 * source path, after which fields are connected and labels translated.
 */
using System.Runtime.CompilerServices;
using Client.Helpers;

namespace Client.Views.Controls;

public class CustomNotebook : Gtk.Notebook
{
    protected CustomNotebook([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
    {
    }

    private CustomNotebook(Gtk.Builder builder, string path = null) : base(BuilderHelper.GetRootWidget(builder, path))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        Builder = builder;
    }

    protected Gtk.Builder Builder { get; init; }
}
