/*
 * Base flow box child whose native widget is the builder's root widget, resolved from the
 * subclass's source path; it autoconnects, translates, and keeps the builder.
 */
using System.Runtime.CompilerServices;
using Client.Helpers;

namespace Client.Views.Controls;

public class CustomFlowBoxChild : Gtk.FlowBoxChild
{
    protected CustomFlowBoxChild([CallerFilePath] string path = null) : this(BuilderHelper.CreateBuilder(path), path)
    {
    }

    /// <summary>
    /// The builder must exist before the base constructor, hence the chained private constructor
    /// that receives it.
    /// </summary>
    private CustomFlowBoxChild(Gtk.Builder builder, string path = null) : base(BuilderHelper.GetRootWidget(builder, path))
    {
        builder.Autoconnect(this);
        BuilderHelper.Translate(this);
        Builder = builder;
    }

    protected Gtk.Builder Builder { get; init; }
}
