/*
 * Declares four clipboard access levels, from None (0) to All (3). Each Description holds a text
 * key instead of display text.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum ClipboardAccess
    {
        [Description("!!!MAIN_MENU_TEXT_CONNECTION_FIELD_VALUE_CLIPBOARD_ACCESS_NONE")]
        None,
        [Description("!!!MAIN_MENU_TEXT_CONNECTION_FIELD_VALUE_CLIPBOARD_ACCESS_ADMIN")]
        Admin,
        [Description("!!!MAIN_MENU_TEXT_CONNECTION_FIELD_VALUE_CLIPBOARD_ACCESS_EDITOR")]
        Editor,
        [Description("!!!MAIN_MENU_TEXT_CONNECTION_FIELD_VALUE_CLIPBOARD_ACCESS_ALL")]
        All
    }
}
