/*
 * Ways of copying terminal text: the default, plain text, or the terminal text buffer.
 */
namespace Daldevel.RemoteDesktopManager
{
    public enum TerminalCopyMode
    {
        Default,
        PlainText,
        CopyTerminalTextBuffer,
    }
}
