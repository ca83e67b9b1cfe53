using System;
using static Daldevel.RemoteDesktopManager.Kernel;

namespace Daldevel.RemoteDesktopManager.Business
{
    /// <summary>
    /// Reads and writes an entry's host fields through its kind's descriptor, orders entries and splits an entry's ;-separated folders.
    /// </summary>
    public sealed class ConnectionAccessor
    {
        /// <summary>
        /// Folders first, then by name, ignoring case.
        /// </summary>
        public int Compare(Connection x, Connection y)
        {
            int byKind = (y.ConnectionType == ConnectionType.Group).CompareTo(x.ConnectionType == ConnectionType.Group);
            return byKind != 0 ? byKind : string.Compare(x.Name, y.Name, StringComparison.CurrentCultureIgnoreCase);
        }

        public string GetDefaultOS(ConnectionType connectionType, string connectionSubType) => ConnectionTypeService.GetDefaultOS(connectionType, connectionSubType);

        public string[] SplitGroupName(string group) => Managers.GroupConnectionTypeManager.GetMultiGroups(group);

        public string GetHost(Connection connection) => ConnectionTypeService.GetHost(connection);

        public void SetHost(Connection connection, string host) => ConnectionTypeService.SetHost(connection, host);

        public string GetHostDomain(Connection connection, bool resolving) => ConnectionTypeService.GetHostDomain(connection, resolving);

        public void SetHostDomain(Connection connection, string domain) => ConnectionTypeService.SetHostDomain(connection, domain);
    }
}
