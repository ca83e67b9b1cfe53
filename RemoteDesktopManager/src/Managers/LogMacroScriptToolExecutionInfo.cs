/*
 * Log entry whose message and comment come straight from the caller, with an optional second
 * connection kept in Target; Target stays null when omitted.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public class LogMacroScriptToolExecutionInfo : LogConnectionInfo
    {
        public Connection Target { get; private set; }

        public LogMacroScriptToolExecutionInfo(Connection connection, string dataSourceId, string repositoryId, string message,  string comment, Connection target = null) : base(connection, dataSourceId, repositoryId)
        {
            Message = message;
            this.Comment = comment;
            this.Target = target;
        }
    }
}
