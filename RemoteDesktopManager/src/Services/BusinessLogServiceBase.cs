using System;

namespace Daldevel.RemoteDesktopManager.Services
{
    /// <summary>
    /// The base a front end's log service derives from to take BusinessManager.LogService (ServiceInitializer
    /// sets it): the core's service with the error entry carrying a title and a context. Its other members are the
    /// core service's virtual members.
    /// </summary>
    public abstract class BusinessLogServiceBase : BusinessLogService
    {
        public abstract void LogError(string title, string message, LogMessageCategory category, Guid? contextId);
    }
}
