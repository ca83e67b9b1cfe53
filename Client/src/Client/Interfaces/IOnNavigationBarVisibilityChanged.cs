namespace Client.Interfaces;

/// <summary>
/// Told when the system navigation bar is shown or hidden.
/// </summary>
public interface IOnNavigationBarVisibilityChanged
{
    void OnNavigationBarVisibilityChanged(bool isVisible);
}
