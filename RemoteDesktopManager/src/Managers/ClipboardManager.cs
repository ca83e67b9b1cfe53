using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Facade over ClipboardService; each tuple in the array overload is passed to the service
    /// unchanged.
    /// </summary>
    internal static class ClipboardManager
    {
        /// <summary>
        /// Hear each new text of the local clipboard (the sessions forward it to their remote end);
        /// the front end's clipboard reports a change through OnClipboardChanged.
        /// </summary>
        internal static event EventHandler<string> Listeners;

        internal static void OnClipboardChanged(object sender, string text) => Listeners?.Invoke(sender, text);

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

        /// <summary>
        /// The clipboard a text goes to or comes from: the regular one, or the primary selection of
        /// desktops that have one.
        /// </summary>
        internal enum Selection
        {
            Clipboard,
            Primary
        }

        /// <summary>
        /// The clipboard service holds a single clipboard, so both selections read it.
        /// </summary>
        internal static string GetText(Selection selection)
        {
            return GetText();
        }

        /// <summary>
        /// The clipboard service holds a single clipboard, so both selections write it.
        /// </summary>
        internal static bool SetText(string text, Selection selection)
        {
            return SetText(text);
        }

        /// <summary>
        /// True when the text is a role list as the permission editors copy it: role names on one
        /// line, separated by tabs, none of them blank.
        /// </summary>
        internal static bool IsContentUserRole(string text)
        {
            return !string.IsNullOrEmpty(text) && text.IndexOfAny(new[] { '\r', '\n' }) < 0
                && System.Array.TrueForAll(text.Split('\t'), role => !string.IsNullOrWhiteSpace(role));
        }
    }
}
