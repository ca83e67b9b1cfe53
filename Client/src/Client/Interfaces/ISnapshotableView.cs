using Android.Views;

namespace Client.Interfaces;

/// <summary>
/// Used to bypass snapshot limitations for some embedded clients that require more abstraction from Avalonia client (e.g. Serial Console)
/// </summary>
public interface ISnapshotableView
{
    /// <summary>
    /// Returns the view whose content should be captured.
    /// </summary>
    public View ViewToSnapshot();
}
