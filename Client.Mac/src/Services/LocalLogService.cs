using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The local log service Kernel hands out: application log lines written by LocalLogManager.
    /// </summary>
    public class LocalLogService : ILocalLogService
    {
        public string ServiceName => "LocalLogService";

        public void InsertLog(LocalLogType logType, string logMessage) => LocalLogManager.InsertLog(logType, logMessage);
    }
}
