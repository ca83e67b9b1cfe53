/*
 * Search criterion on host domain: both the choice list and the matching text come from
 * ConnectionTypeManager.GetHostDomain with false as the second argument, so choices and matches
 * use the same value.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchDomainDescriptor
    public class SearchDomainDescriptor : SearchTextDescriptor
    {
        public SearchDomainDescriptor()
        {
            this.SearchItemType = SearchItemType.Domain;
        }

        public static string[] GetComboBoxContent()
        {
            List<string> content = new List<string>();
            foreach (Connection connection in ConnectionManager.Connections)
            {
                var text = ConnectionTypeManager.GetHostDomain(connection, false);
                // Null or empty domains are dropped and repeats skipped, so each domain appears
                // once before sorting.
                if (!string.IsNullOrEmpty(text) && !content.Contains(text))
                    content.Add(text);
            }

            content.Sort();
            return content.ToArray();
        }

        protected override string GetText(Connection connection)
        {
            return ConnectionTypeManager.GetHostDomain(connection, false);
        }
    }
    #endregion
}
