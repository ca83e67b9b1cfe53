/*
 * Search criterion on contact reference: GetText reads the connection's contact reference, and
 * GetComboBoxContent lists the names of all contact connections as choices.
 */
using Daldevel.RemoteDesktopManager.Business;
using System.Collections.Generic;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchContactReferenceDescriptor
    public class SearchContactReferenceDescriptor : SearchTextDescriptor
    {
        public SearchContactReferenceDescriptor()
        {
            this.SearchItemType = SearchItemType.ContactReference;
        }

        public static string[] GetComboBoxContent()
        {
            List<string> content = new List<string>();
            // Every contact's name is added, so equal names appear more than once; the list is
            // then sorted.
            foreach (Connection connection in ConnectionManager.Connections)
                if (connection.ConnectionType == ConnectionType.Contact)
                    content.Add(connection.Name);
            content.Sort();
            return content.ToArray();
        }

        protected override string GetText(Connection connection)
        {
            return connection.GetContactReference();
        }
    }
    #endregion
}
