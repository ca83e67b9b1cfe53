using System;
using Client.Windows.Select;
using Core;
using Gtk;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// UIManager's keyboard layout picker as the GTK preference views call it (a static extension
    /// member of the core UIManager), moved from the GTK UIManager copy that stays out.
    /// </summary>
    internal static class UIManagerKeyboardSelector
    {
        extension(UIManager)
        {
            public static bool ShowKeyboardSelector(out string keyboardLayout)
            {
                keyboardLayout = null;

                // Layouts are sorted by Name, ignoring case, before they are listed.
                var dt = Kernel.RDPService.GetKeyboardLayoutDataTable();

                dt.Rows.Sort(new Comparison<DataRow>((x, y) => string.Compare((string)x["Name"], (string)y["Name"], StringComparison.OrdinalIgnoreCase)));
                var window = new KeyboardSelectionWindow(dt);
                var dialogResult = window.Run();

                // Ok returns the chosen LayoutCode and None returns an empty string, and both return
                // true. Other responses leave null and return false.
                if (dialogResult == (int) ResponseType.Ok)
                {
                    keyboardLayout = (string)window.Keyboard["LayoutCode"];
                }
                else if (dialogResult == (int) ResponseType.None)
                {
                    keyboardLayout = string.Empty;
                }

                window.Dispose();
                return keyboardLayout != null;
            }
        }
    }
}
