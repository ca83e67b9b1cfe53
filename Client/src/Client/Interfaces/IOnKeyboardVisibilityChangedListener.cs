namespace Client.Interfaces;

/// <summary>
/// Told when the soft keyboard is shown or hidden.
/// </summary>
public interface IOnKeyboardVisibilityChangedListener
{
    void OnKeyboardVisibilityChanged(bool isVisible);
}
