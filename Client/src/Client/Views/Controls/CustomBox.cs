/*
 * Base box whose widget tree is loaded by a builder created from the calling subclass's source
 * path, then wired to this instance's fields and handlers and translated.
 */
using System.Runtime.CompilerServices;
using Client.Helpers;

namespace Client.Views.Controls;

public abstract class CustomBox : Gtk.Box
{
    /// <summary>
    /// Wraps an existing native widget without a builder, so Builder stays null.
    /// </summary>
    protected CustomBox(nint raw) : base(raw)
    {
    }

    protected CustomBox([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
    {
    }

    private CustomBox(Gtk.Builder builder, string path = null) : base(BuilderHelper.GetRootWidget(builder, path))
    {
        // Autoconnect runs first because it fills the subclass's builder-bound fields and
        // handlers, and Translate and later code rely on them.
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        Builder = builder;
    }

    protected Gtk.Builder Builder { get; init; }
}
