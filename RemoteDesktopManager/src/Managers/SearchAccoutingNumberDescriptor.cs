/*
 * Search criterion that matches connections on the accounting number kept in their meta
 * information, supplying the text the base text descriptor tests.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchAccoutingNumberDescriptor
    public class SearchAccoutingNumberDescriptor : SearchTextDescriptor
    {
        public SearchAccoutingNumberDescriptor()
        {
            this.SearchItemType = SearchItemType.AccountingNumber;
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.MetaInformation.AccountingNumber;
        }
    }
    #endregion
}
