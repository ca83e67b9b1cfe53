/*
 * Declares three execution modes: Default 0, KeepOpen 1 and Capture 2.
 */
namespace Daldevel.RemoteDesktopManager
{
    [SharedModel]
    public enum CommandLineExecutionMode
    {
        Default,
        KeepOpen,
        Capture
    }
}
