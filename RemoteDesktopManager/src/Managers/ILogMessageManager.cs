/*
 * Fetches server log messages matching a given filter.
 */
namespace Daldevel.RemoteDesktopManager.Managers;

using Business;
using Business.Entities;

public interface ILogMessageManager
{
    LogMessageEntity[] GetServerLogs(LogServerFilter filter);

}
