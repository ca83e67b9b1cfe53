using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// A share of an entry through Daldevel Send: the Hub logs it once per recipient.
    /// </summary>
    public abstract class LogConnectionDaldevelSendBase : LogConnectionInfo
    {
        protected LogConnectionDaldevelSendBase(Connection connection, string dataSourceId, string repositoryId, string[] recipients = null) : base(connection, dataSourceId, repositoryId)
        {
            Recipients = recipients ?? [];
        }

        public string[] Recipients { get; }
    }
}
