/*
 * Text search criterion on the PONumber field of the connection's meta information, compared by
 * the base text descriptor.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchPONumberDescriptor
    public class SearchPONumberDescriptor : SearchTextDescriptor
    {
        public SearchPONumberDescriptor()
        {
            this.SearchItemType = SearchItemType.PONumber;
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.MetaInformation.PONumber;
        }
    }
    #endregion
}
