/*
 * Declares three collapse modes: ExcludeRoots 0, ExcludeSessionsRootOnly 1 and Full 2. Their
 * Descriptions hold text keys rather than display text.
 */
using System.ComponentModel;

namespace Daldevel.RemoteDesktopManager
{
    public enum CollapseAllMode
    {
        [Description("!!!MAIN_MENU_CONNECTION_SORT_SUBMENU_COLLAPSEALL_MODE_EXCLUDEROOTS")]
        ExcludeRoots,
        [Description("!!!MAIN_MENU_CONNECTION_SORT_SUBMENU_COLLAPSEALL_MODE_EXCLUDESESSIONROOT")]
        ExcludeSessionsRootOnly,
        [Description("!!!MAIN_MENU_CONNECTION_SORT_SUBMENU_COLLAPSEALL_MODE_FULL")]
        Full
    }
}
