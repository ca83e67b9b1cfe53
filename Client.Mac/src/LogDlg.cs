namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// The log's error dialog, as the recorder reports errors through it: hands on to the application's UI service.
    /// </summary>
    public sealed class LogDlg
    {
        public static LogDlg Current { get; } = new LogDlg();

        public bool ShowErrorMessage(string message)
        {
            return Kernel.UIService.ShowErrorMessage(message);
        }
    }
}
