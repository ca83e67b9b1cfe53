/*
 * Text search criterion on the IP address stored in the connection's meta information, passed to
 * the base text descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchIPAddressDescriptor
    public class SearchIPAddressDescriptor : SearchTextDescriptor
    {
        public SearchIPAddressDescriptor()
        {
            this.SearchItemType = SearchItemType.IP;
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.MetaInformation.IP;
        }
    }
    #endregion
}
