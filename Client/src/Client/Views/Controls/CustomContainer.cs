/*
 * Base container that builds itself from a builder found through the subclass's source file path,
 * then connects fields and signals and translates its text.
 */
using System.Runtime.CompilerServices;
using Client.Helpers;

namespace Client.Views.Controls;

public class CustomContainer : Gtk.Container
{
    /// <summary>
    /// [CallerFilePath] takes the derived class's source path when its constructor calls this one
    /// without an argument.
    /// </summary>
    protected CustomContainer([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
    {
    }

    private CustomContainer(Gtk.Builder builder, string path = null) : base(BuilderHelper.GetRootWidget(builder, path))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        Builder = builder;
    }

    protected Gtk.Builder Builder { get; init; }
}
