using System;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// What an entry reads from the program around it: the accessor that knows each kind's host fields, the
    /// variable formatter, and the ID an entry has before it is bound to a data source.
    /// </summary>
    public static class DataSource
    {
        private static readonly ConnectionAccessor accessor = new ConnectionAccessor();

        /// <summary>
        /// Null until the program has registered its connection type service.
        /// </summary>
        public static ConnectionAccessor CurrentAccessor => Kernel.ConnectionTypeService == null ? null : accessor;

        public static VariablesFormatter CurrentVariablesFormatter { get; } = new VariablesFormatter();

        public static class NullDataSource
        {
            public static readonly Guid ID = Guid.Empty;
        }

        public sealed class VariablesFormatter
        {
            public string FormatString(string value, Connection connection) => FormatString(value, false, connection);

            public string FormatString(string value, bool isUri, Connection connection) => VariableManager.FormatAddhoc(value, isUri, connection);
        }
    }
}
