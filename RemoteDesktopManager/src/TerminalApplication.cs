/*
 * Lists terminal applications; Terminal is 0, so it is the enum's default value.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalApplication
    {
        Terminal,
        iTerm2,
        ITerm,
    }
}
