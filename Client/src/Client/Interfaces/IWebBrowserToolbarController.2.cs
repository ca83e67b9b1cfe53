/*
 * Lets a toolbar drive a browser view. The Can and Support flags tell which commands apply, and
 * the methods handle navigation, find, zoom, reload, typing macros and login autofill.
 */
namespace Client.Interfaces
{
    public interface IWebBrowserToolbarController
    {
        bool CanFind { get; }

        bool CanGoBack { get; }

        bool CanGoForward { get; }

        bool SupportAutoFillLogin { get; }

        bool SupportTypingMacro { get; }

        void ExecuteTypingMacro();

        /// <summary>
        /// Because submited is an out parameter, every implementation must assign it before
        /// returning.
        /// </summary>
        void FillAutoLogin(bool alreadySubmitedValue, out bool submited);

        void Find();

        void GoBack();

        void GoForward();

        void Navigate();

        void NavigateHome();

        void RefreshPage();

        void Stop();

        void Zoom(double factor);
    }
}
