using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RemoteCommandManager
    {
        /// <summary>
        /// An empty command name returns default(T) without dispatching.
        /// </summary>
        public static T Execute<T, U>(Connection connection, string commandName, ConnectionContext context, U parameter)
        {
            return string.IsNullOrEmpty(commandName)
                ? default
                : RemoteCommandDispatcher.ExecuteCommand<T, U>(commandName, context, parameter, true);
        }

        /// <summary>
        /// For commands that take no parameter.
        /// </summary>
        public static T Execute<T, U>(Connection connection, string commandName, ConnectionContext context)
        {
            return Execute<T, U>(connection, commandName, context, default);
        }

        /// <summary>
        /// Whether remote commands can run for the entry here: through the current data source, when it runs them.
        /// </summary>
        public static bool SupportsRemoteCommands(Connection connection)
            => connection != null && (EngineCurrencyManager.DataSourceEngine?.DataSource?.SupportRemoteCommandsThroughDataSource ?? false);

        public static void ExecuteRemoteCommands(Connection connection, RemoteCommandBatchContext batch)
        {
            // A null batch runs nothing.
            batch?.ExecuteAll(true);
        }
    }
}
