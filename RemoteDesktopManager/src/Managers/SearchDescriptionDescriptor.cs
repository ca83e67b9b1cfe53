/*
 * Text search criterion that hands the connection's description to the base text descriptor for
 * matching.
 */
namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchDescriptionDescriptor
    public class SearchDescriptionDescriptor : SearchTextDescriptor
    {
        public SearchDescriptionDescriptor()
        {
            this.SearchItemType = SearchItemType.Description;
        }

        protected override string GetText(Business.Connection connection)
        {
            return connection.Description;
        }
    }
    #endregion
}
