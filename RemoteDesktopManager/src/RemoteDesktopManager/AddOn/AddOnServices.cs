using Daldevel.RemoteDesktopManager.Managers;

namespace RemoteDesktopManager.AddOn
{
    /// <summary>
    /// The application's services as the add-on API hands them to add-ons.
    /// </summary>
    public static class AddOnServices
    {
        /// <summary>Puts the text on the clipboard; false when it couldn't.</summary>
        public static bool SetClipboardText(string text) => ClipboardManager.SetText(text);
    }
}
