/*
 * Connection type criterion for multi-vault search; its choice list is the shared
 * MultiVaultAdvancedSearchManager.ConnectionTypes array, and a connection's selection is its
 * ConnectionType enum value rather than a type name.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchConnectionTypeDescriptor
    public class SearchMultiVaultConnectionTypeDescriptor : MultiVaultSearchDescriptor
    {
        public SearchMultiVaultConnectionTypeDescriptor()
        {
            this.SearchItemType = SearchItemType.ConnectionType;
        }

        protected static ConnectionType[] GetComboBoxContent()
        {
            return MultiVaultAdvancedSearchManager.ConnectionTypes;
        }

        protected static ConnectionType GetSelectedConnectionType(Connection connection)
        {
            return connection.ConnectionType;
        }
    }
    #endregion
}
