/*
 * Text search criterion on the MAC address in the connection's meta information, handed to the
 * base text descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchMacAddressDescriptor
    public class SearchMacAddressDescriptor : SearchTextDescriptor
    {
        public SearchMacAddressDescriptor()
        {
            this.SearchItemType = SearchItemType.MAC;
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.MetaInformation.MAC;
        }
    }
    #endregion
}
