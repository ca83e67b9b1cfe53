/*
 * Service tag search criterion: GetText uses the meta information's ServiceTag, and when that is
 * null or empty falls back to AssetTag, so a connection with only an asset tag still matches.
 */
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers
{
    #region SearchServiceTagDescriptor
    public class SearchServiceTagDescriptor : SearchTextDescriptor
    {
        public SearchServiceTagDescriptor()
        {
            this.SearchItemType = SearchItemType.ServiceTag;
        }

        protected override string GetText(Connection connection)
        {
            if (!string.IsNullOrEmpty(connection.MetaInformation.ServiceTag))
                return connection.MetaInformation.ServiceTag;
            else
                return connection.MetaInformation.AssetTag;
        }
    }
    #endregion
}
