using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade over ClipboardService; each tuple in the array overload is passed to the service
    /// unchanged.
    /// </summary>
    internal static class ClipboardManager
    {
        internal static bool SetText(string text)
        {
            return ClipboardService.SetText(text);
        }

        /// <summary>
        /// The Undefined method lets the service pick how to copy.
        /// </summary>
        internal static bool Copy(string value, bool isSensitive = false, bool showEmptyMessage = false,
            ClipboardCopyMethod forceMethod = ClipboardCopyMethod.Undefined)
        {
            return ClipboardService.Copy(value, isSensitive, showEmptyMessage, forceMethod);
        }

        internal static bool Copy((string, bool)[] properties, bool showEmptyMessage = false)
        {
            return ClipboardService.Copy(properties, showEmptyMessage);
        }

        /// <summary>
        /// Copies values marked as sensitive.
        /// </summary>
        internal static bool CopySecure(string value, bool showEmptyMessage = false)
        {
            return ClipboardService.Copy(value, true, showEmptyMessage);
        }

        internal static bool CopySecure(string[] values, bool showEmptyMessage = false)
        {
            return ClipboardService.Copy(System.Array.ConvertAll(values, value => (value, true)), showEmptyMessage);
        }

        internal static string GetText()
        {
            return ClipboardService.GetText();
        }
    }
}
