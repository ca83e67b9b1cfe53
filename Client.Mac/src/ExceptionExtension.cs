using AppKit;
using Daldevel.RemoteDesktopManager.Managers;

namespace Client
{
    /// <summary>
    /// Reports a message the editors' checks stop on: written to the local log as an error, or shown to
    /// the user as one.
    /// </summary>
    public static class ExceptionExtension
    {
        public static void LogException(string message)
        {
            LogManager.LogError(message);
        }

        public static bool ShowError(string message, string informativeText, NSWindow window)
        {
            return MessageBox.Error(message, informativeText, window);
        }
    }
}
