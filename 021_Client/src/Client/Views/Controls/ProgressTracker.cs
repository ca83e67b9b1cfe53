namespace Client.Views.Controls;

/// <summary>
/// Busy indicator of the migration panel, bound from its layout beside the progress bar.
/// </summary>
public class ProgressTracker : Gtk.Spinner
{
    public ProgressTracker(nint raw) : base(raw)
    {
    }
}
