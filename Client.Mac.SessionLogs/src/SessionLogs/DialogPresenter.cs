using Client;

namespace SessionLogs
{
    /// <summary>
    /// Shows the session pages' dialogs (their DialogBase controllers) the way this version runs a controller as a
    /// dialog: <see cref="BaseViewController.ShowDialog"/>, which answers the button that closed it.
    /// </summary>
    public static class DialogPresenter
    {
        public static System.Windows.Forms.DialogResult ShowDialog(BaseViewController controller) => controller.ShowDialog();

        public static System.Windows.Forms.DialogResult ShowModal(BaseViewController controller) => controller.ShowDialog();
    }
}
