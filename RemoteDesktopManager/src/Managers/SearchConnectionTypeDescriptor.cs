/*
 * Search criterion on connection type name: GetText supplies the name for matching, and
 * GetComboBoxContent builds the choice list from the current UI engine's connections and
 * sub-connections.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchConnectionTypeDescriptor
    public class SearchConnectionTypeDescriptor : SearchTextDescriptor
    {
        public SearchConnectionTypeDescriptor()
        {
            this.SearchItemType = SearchItemType.ConnectionType;
        }

        public static string[] GetComboBoxContent()
        {
            List<string> content = new List<string>();
            // Repeated names are skipped, so the list holds each type name once, then it is sorted
            // with the default string order.
            foreach (Connection connection in EngineCurrencyManager.CurrentUIEngine.ConnectionWithSubConnections)
                if (!content.Contains(connection.ConnectionTypeName))
                    content.Add(connection.ConnectionTypeName);

            content.Sort();
            return content.ToArray();
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.ConnectionTypeName;
        }
    }
    #endregion

}
