/*
 * Delegate type for callbacks that receive one log message string.
 */
namespace Daldevel.RemoteDesktopManager.Business.Ssh
{
    public delegate void WriteLogHandler(string message);
}
