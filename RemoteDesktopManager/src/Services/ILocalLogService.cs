/*
 * Declares a service contract with one operation that records a message in the local log under a
 * given log type.
 */
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Localizations;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Business.Connectors.Results;

namespace Daldevel.RemoteDesktopManager.Services
{
	/// <summary>
	/// Writes entries to the local log.
	/// </summary>
	public interface ILocalLogService : IService
	{
        /// <summary>
        /// Returns nothing, so callers get no sign of whether the write succeeded.
        /// </summary>
        void InsertLog(LocalLogType logType, string logMessage);
    }
}
