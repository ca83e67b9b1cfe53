/*
 * Web browser contract for a toolbar: capability flags it can query, plus navigation, find, stop,
 * zoom, autofill and typing-macro actions.
 */
namespace Client.Interfaces;

public interface IWebBrowserToolbarController
{
    bool CanFind { get; }
    bool CanGoBack { get; }
    bool CanGoForward { get; }
    bool SupportAutoFillLogin { get; }
    bool SupportTypingMacro { get; }

    void ExecuteTypingMacro();
    void FillAutoLogin(bool alreadySubmitedValue);
    void Find();
    void GoBack();
    void GoForward();
    void Navigate();
    void NavigateHome();
    void RefreshPage();
    void Stop();
    void Zoom(double factor);
}
