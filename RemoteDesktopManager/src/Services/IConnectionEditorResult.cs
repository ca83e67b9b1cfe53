namespace Daldevel.RemoteDesktopManager.Services;

/// <summary>
/// Whether the entry editor ended with the entry saved.
/// </summary>
public interface IConnectionEditorResult
{
    bool Edited { get; }
}
