namespace Daldevel.RemoteDesktopManager.Mac
{
    /// <summary>
    /// The clipboard service's Linux pieces (the shared part is the macOS program's ClipboardService.cs): GTK's
    /// clipboard. Its changes are counted as its owner changes and as this program sets it.
    /// </summary>
    public partial class ClipboardService
    {
        private static readonly Gtk.Clipboard Clipboard = Gtk.Clipboard.Get(Gdk.Selection.Clipboard);

        private static nint changeCount;

        static ClipboardService()
        {
            Clipboard.OwnerChange += (_, _) => changeCount++;
        }

        private static nint ChangeCount => changeCount;

        public string GetText() => Clipboard.WaitForText() ?? string.Empty;

        /// <summary>
        /// Puts the text on the clipboard as it is.
        /// </summary>
        public bool SetText(string value)
        {
            Clipboard.Text = value ?? string.Empty;
            changeCount++;
            return true;
        }

        private bool Put(string value, bool isSensitive, int delay)
        {
            SetText(value);
            if (delay > 0)
            {
                var copied = changeCount;
                GLib.Timeout.Add((uint)delay * 1000, () =>
                {
                    if (changeCount == copied)
                    {
                        Clipboard.Clear();
                    }

                    return false;
                });
            }

            return true;
        }
    }
}
