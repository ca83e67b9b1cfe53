/*
 * Host search criterion: matching uses the connection's HostFull, and GetComboBoxContent offers
 * every distinct non-empty HostFull among all connections, sorted.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchHostDescriptor
    public class SearchHostDescriptor : SearchTextDescriptor
    {
        public SearchHostDescriptor()
        {
            this.SearchItemType = SearchItemType.Host;
        }

        public static string[] GetComboBoxContent()
        {
            List<string> content = new List<string>();
            foreach (Connection connection in ConnectionManager.Connections)
                if (!content.Contains(connection.HostFull) && !string.IsNullOrEmpty(connection.HostFull))
                    content.Add(connection.HostFull);

            content.Sort();
            return content.ToArray();
        }

        protected override string GetText(Connection connection)
        {
            return connection.HostFull;
        }
    }
    #endregion
}
