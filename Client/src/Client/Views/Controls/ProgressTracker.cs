using GLib;

namespace Client.Views.Controls;

/// <summary>
/// Busy indicator of the migration panel, bound from its layout beside the progress bar.
/// </summary>
[TypeName("ProgressTracker")]
public class ProgressTracker : Gtk.Spinner
{
    /// <summary>
    /// Registered so that the layout can create it (BuilderHelper runs this before any layout loads).
    /// </summary>
    public new static GType GType { get; } = RegisterGType(typeof(ProgressTracker));

    public ProgressTracker(nint raw) : base(raw)
    {
    }
}
