/*
 * Two enums of modes for application shortcuts and ignored key combinations.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum ApplicationShortcutMode
    {
        Default,
        Custom,
        None,
        System,
    }

    public enum IgnoredKeyCombinationMode
    {
        Custom,
        Shortcut
    }
}
